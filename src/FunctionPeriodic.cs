using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Repeating call: each one lives on its own GameObject and runs its callback every period until
/// its destroy test returns true. Init_Static must run before the first NewFunc.
/// </summary>
public class FunctionPeriodic : MonoBehaviour {

    public delegate bool DelDestroy();
    public delegate void Callback();

    public static void Init_Static() {
        throw new System.NotImplementedException();
    }

    // A null testDestroy never stops.
    public static FunctionPeriodic NewFunc(Callback callback, DelDestroy testDestroy, float timer) {
        throw new System.NotImplementedException();
    }

    public static FunctionPeriodic NewFunc(Callback callback, DelDestroy testDestroy, float timer, string functionName, bool useUnscaledDeltaTime) {
        throw new System.NotImplementedException();
    }

    public static bool IsFuncActive(string functionName) {
        throw new System.NotImplementedException();
    }

    public void SkipTimerTo(float timer) {
        throw new System.NotImplementedException();
    }

    public void destroySelf() {
        throw new System.NotImplementedException();
    }
}
