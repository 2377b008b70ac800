using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Repeating call: each one lives on its own GameObject and runs its callback every period until
/// its destroy test returns true. Init_Static must run before the first NewFunc.
/// </summary>
public class FunctionPeriodic : MonoBehaviour
{
    private static List<FunctionPeriodic> FuncList;

    /// <summary>
    /// Must run before any NewFunc, since FuncList is null until then.
    /// </summary>
    public static void Init_Static()
    {
        FuncList = new List<FunctionPeriodic>();
    }

    public delegate bool DelDestroy();
    public delegate void Callback();

    private Callback callback;
    private DelDestroy testDestroy;
    private float baseTimer;
    private float timer;
    private string functionName;
    private bool useUnscaledDeltaTime;

    // A null testDestroy never stops.
    public static FunctionPeriodic NewFunc(Callback callback, DelDestroy testDestroy, float timer) { return NewFunc(callback, testDestroy, timer, string.Empty, false); }

    public static FunctionPeriodic NewFunc(Callback callback, DelDestroy testDestroy, float timer, string functionName, bool useUnscaledDeltaTime)
    {
        // The component is created with the object, so GetComponent finds it right away and Update
        // starts on the next frame.
        GameObject gameObject = new GameObject("FunctionPeriodic Object " + functionName, typeof(FunctionPeriodic));
        FunctionPeriodic functionPeriodic = gameObject.GetComponent<FunctionPeriodic>();
        functionPeriodic.callback = callback;
        functionPeriodic.testDestroy = testDestroy;
        functionPeriodic.baseTimer = timer;
        functionPeriodic.timer = timer;
        functionPeriodic.functionName = functionName;
        functionPeriodic.useUnscaledDeltaTime = useUnscaledDeltaTime;
        FuncList.Add(functionPeriodic);
        return functionPeriodic;
    }

    // True while a periodic function of this name runs.
    public static bool IsFuncActive(string functionName)
    {
        foreach (FunctionPeriodic functionPeriodic in FuncList)
        {
            // Unity's null check: a function whose object went with its scene no longer runs.
            if (functionPeriodic != null && functionPeriodic.functionName == functionName) return true;
        }
        return false;
    }

    /// <summary>
    /// Sets the time left until the next call; 0 calls at the next Update. Later periods are the
    /// full timer again.
    /// </summary>
    public void SkipTimerTo(float timer)
    {
        this.timer = timer;
    }

    private void Update()
    {
        // The stop test runs first each frame, so a call that makes it true is the last one.
        if (testDestroy != null && testDestroy())
        {
            destroySelf();
            return;
        }
        if (useUnscaledDeltaTime)
        {
            timer -= Time.unscaledDeltaTime;
        }
        else
        {
            timer -= Time.deltaTime;
        }
        if (timer <= 0)
        {
            // Counts on from the overshoot, so the calls keep to the period on average.
            timer += baseTimer;
            callback();
        }
    }

    public void destroySelf()
    {
        FuncList.Remove(this);
        Destroy(this.gameObject);
    }
}
