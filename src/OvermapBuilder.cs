using System.Collections.Generic;
using UnityEngine;

// Builds the per-map overmap data that is not in the node list: map areas and walls.
public static class OvermapBuilder {

    // Fills Overmap_MapAreas.areasDic for the map's regions.
    public static void Build_MapAreas(Overmap.Map map) {
        throw new System.NotImplementedException();
    }

    public static void Build_Walls(Overmap.Map map) {
        throw new System.NotImplementedException();
    }
}
