using System.Collections.Generic;
using UnityEngine;

// Named lists of overmap positions, e.g. "Region_0_RoamPositions"; filled by OvermapBuilder.
public static class Overmap_MapAreas {

    public static Dictionary<string, List<Vector3>> areasDic;
}
