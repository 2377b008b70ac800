using UnityEngine;

/// <summary>
/// Scripted events of the battle, fired by triggers such as a capture point being taken.
/// </summary>
public class Scenario_Event {

    public enum TriggerType {
        CapturePoint_Taken,
    }

    public static void Init() {
        throw new System.NotImplementedException();
    }

    public static void Trigger(TriggerType triggerType, object obj, bool flag) {
        throw new System.NotImplementedException();
    }
}
