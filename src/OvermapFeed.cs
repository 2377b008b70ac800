using System.Collections.Generic;
using UnityEngine;

// The overmap news feed: nodes repaired or destroyed, castles taken, units killed.
// Shown by Window_OvermapFeed.
public static class OvermapFeed {

    // What happened, oldest first; null until Init after a ResetInit (a new or loaded game).
    private static List<string> eventList;

    public static void ResetInit() {
        eventList = null;
    }

    // Every entry to the overmap calls this; only the first after ResetInit starts an empty feed.
    public static void Init() {
        if (eventList != null) return;
        eventList = new List<string>();
    }

    public static void AddEvent_NodeRepaired(OvermapNode overmapNode) {
        throw new System.NotImplementedException();
    }

    public static void AddEvent_NodeDestroyed(OvermapNode overmapNode) {
        throw new System.NotImplementedException();
    }

    public static void AddEvent_CastleTaken(OvermapNode overmapNode) {
        throw new System.NotImplementedException();
    }

    public static void AddEvent_UnitDied(IOvermapBattleable unit, List<IOvermapBattleable> killerList) {
        throw new System.NotImplementedException();
    }
}
