using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Scripted events of the battle, fired by triggers such as a capture point being taken.
/// </summary>
public class Scenario_Event {

    public enum TriggerType {
        CapturePoint_Taken,
    }

    // No battle map scripts events of its own, so there is nothing to set up and a trigger
    // starts nothing
    public static void Init() {
    }

    public static void Trigger(TriggerType triggerType, object obj, bool flag) {
    }
}
