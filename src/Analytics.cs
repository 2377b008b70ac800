using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Records named game events, some with extra data.
/// </summary>
public static class Analytics {

    // There is no analytics service: the event is logged.
    public static void CustomEvent(string eventName) {
        Debug.Log("Analytics.CustomEvent: " + eventName);
    }

    public static void CustomEvent(string eventName, Dictionary<string, object> eventData) {
        string text = "Analytics.CustomEvent: " + eventName;
        foreach (KeyValuePair<string, object> pair in eventData) {
            text += "; " + pair.Key + ": " + pair.Value;
        }
        Debug.Log(text);
    }
}
