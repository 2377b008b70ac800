using System.Collections.Generic;
using UnityEngine;

// The overmap news feed: nodes repaired or destroyed, castles taken, units killed.
// Shown by Window_OvermapFeed.
public static class OvermapFeed {

    public static void ResetInit() {
        throw new System.NotImplementedException();
    }

    public static void Init() {
        throw new System.NotImplementedException();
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
