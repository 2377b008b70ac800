using System.Collections.Generic;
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

    // Game time while an effect that slows it is on: a tenth of real time. Several slowing
    // effects do not slow it further.
    private const float SLOW_TIME_SCALE = .1f;

    // The active effects; true for those that slow Time.timeScale.
    private static Dictionary<Effect, bool> activeEffectDic = new Dictionary<Effect, bool>();

    public static void AddEffect(Effect effect) {
        AddEffect(effect, true);
    }

    // setTimeScale: whether Time.timeScale changes at once. An effect added without it is kept
    // (and removed) like the others but leaves game time as it is.
    public static void AddEffect(Effect effect, bool setTimeScale) {
        activeEffectDic[effect] = setTimeScale;
        Refresh();
    }

    public static void RemoveEffect(Effect effect) {
        activeEffectDic.Remove(effect);
        Refresh();
    }

    // No effect is left and game time runs at normal speed.
    public static void ResetEffects() {
        activeEffectDic.Clear();
        Refresh();
    }

    private static void Refresh() {
        Time.timeScale = GetTimeScale(null);
    }

    // The time scale of the slowing effects, leaving out ignoreEffect.
    private static float GetTimeScale(Effect? ignoreEffect) {
        foreach (KeyValuePair<Effect, bool> pair in activeEffectDic) {
            if (pair.Value && pair.Key != ignoreEffect) {
                return SLOW_TIME_SCALE;
            }
        }
        return 1f;
    }

    // A timer counts in real time slowed by every active effect except the one it belongs to, so
    // the Super Self timer runs on through the Super Self effect, the Refresh combo's timer
    // through the combo slowdown, and the knight intro's timer through the intro's own slowdown.
    public static float GetDeltaTime(TimeType timeType) {
        Effect ownEffect;
        switch (timeType) {
            default:
            case TimeType.Combo_SuperSelfTimer: ownEffect = Effect.Combo_SuperSelf; break;
            case TimeType.Combo_RefreshTimer:   ownEffect = Effect.Combo_Slowdown; break;
            case TimeType.Hero_Intro:           ownEffect = Effect.Hero_Intro; break;
        }
        return Time.unscaledDeltaTime * GetTimeScale(ownEffect);
    }
}
