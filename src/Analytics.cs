using System.Collections.Generic;

/// <summary>
/// Records named game events, some with extra data.
/// </summary>
public static class Analytics {

    public static void CustomEvent(string eventName) {
        throw new System.NotImplementedException();
    }

    public static void CustomEvent(string eventName, Dictionary<string, object> eventData) {
        throw new System.NotImplementedException();
    }
}
