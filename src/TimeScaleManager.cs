using UnityEngine;

/// <summary>
/// Effects that slow or stop game time; while several are active they combine into
/// Time.timeScale. GetDeltaTime gives the delta time a timer of the given type counts with.
/// </summary>
public static class TimeScaleManager {

    public enum Effect {
        Window_Map,
        Player_Dead,
        Combo_Slowdown,
        Combo_SuperSelf,
        Hero_Intro,
    }

    public enum TimeType {
        Combo_SuperSelfTimer,
        Combo_RefreshTimer,
        Hero_Intro,
    }

    public static void AddEffect(Effect effect) {
        throw new System.NotImplementedException();
    }

    // setTimeScale: whether Time.timeScale changes at once.
    public static void AddEffect(Effect effect, bool setTimeScale) {
        throw new System.NotImplementedException();
    }

    public static void RemoveEffect(Effect effect) {
        throw new System.NotImplementedException();
    }

    public static void ResetEffects() {
        throw new System.NotImplementedException();
    }

    public static float GetDeltaTime(TimeType timeType) {
        throw new System.NotImplementedException();
    }
}
