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
}
