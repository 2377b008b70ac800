using UnityEngine;

/// <summary>
/// Lives through every scene. Its instance hosts coroutines for static code; updateFunc and
/// lateUpdateFunc run every frame; mainThreadCaller lets other threads queue a call for the next
/// frame on the main thread.
/// </summary>
public class Dont_Destroy_Creator : MonoBehaviour {

    public static Dont_Destroy_Creator instance;

    public static MyUtils.DelVoid updateFunc;
    public static MyUtils.DelVoid lateUpdateFunc;
    public static MyUtils.DelVoid mainThreadCaller;

    /// <summary>
    /// Every scene holds one; the first to wake stays for the whole run and starts input and the
    /// options, the copies in later scenes remove themselves.
    /// </summary>
    private void Awake() {
        if (instance != null) {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);

        FunctionTimer.Init_Static();
        FunctionUpdater.Init_Static();
        FunctionPeriodic.Init_Static();
        // Options pushes the key bindings into the input player, so input starts first.
        InputHandler.Init();
        Options.init();
    }

    private void Update() {
        // Taken and cleared in one step, so a call another thread queues meanwhile waits for the
        // next frame instead of being lost.
        MyUtils.DelVoid calls = System.Threading.Interlocked.Exchange(ref mainThreadCaller, null);
        if (calls != null) calls();

        if (updateFunc != null) updateFunc();
    }

    private void LateUpdate() {
        if (lateUpdateFunc != null) lateUpdateFunc();
    }
}
