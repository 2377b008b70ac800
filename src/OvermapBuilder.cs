using System.Collections.Generic;
using UnityEngine;

// Builds the per-map overmap data that is not in the node list: map areas and walls.
public static class OvermapBuilder {

    // Fills Overmap_MapAreas.areasDic for the map's regions: for each region i, the area
    // "Region_i_RoamPositions", the positions of the children of the same-named child of the map's
    // MapAreas prefab. The region counts are the ones Overmap.BuildOvermap_Regions builds.
    public static void Build_MapAreas(Overmap.Map map) {
        Transform mapAreas;
        int regionAmount;
        switch (map) {
            default:
            case Overmap.Map.Alpha: mapAreas = SpriteHolder.instance.t_pfOvermap_Map_MapAreas; regionAmount = 9; break;
            case Overmap.Map.Large: mapAreas = SpriteHolder.instance.t_pfOvermap_Map_Large_MapAreas; regionAmount = 33; break;
            case Overmap.Map.Empty: mapAreas = SpriteHolder.instance.t_pfOvermap_Map_Empty_MapAreas; regionAmount = 1; break;
        }

        Overmap_MapAreas.areasDic = new Dictionary<string, List<Vector3>>();
        for (int i = 0; i < regionAmount; i++) {
            string areaName = "Region_" + i + "_RoamPositions";
            List<Vector3> positionList = new List<Vector3>();
            foreach (Transform point in mapAreas.Find(areaName)) {
                Vector3 position = point.position;
                position.z = 0f;
                positionList.Add(position);
            }
            Overmap_MapAreas.areasDic[areaName] = positionList;
        }
    }

    // Places the map's walls in the overmap scene (each scene entry builds them again) and closes
    // the pathfinding cells each wall stands on.
    public static void Build_Walls(Overmap.Map map) {
        Transform pfWalls;
        switch (map) {
            default:
            case Overmap.Map.Alpha: pfWalls = SpriteHolder.instance.t_pfOvermap_Map_Walls; break;
            case Overmap.Map.Large: pfWalls = SpriteHolder.instance.t_pfOvermap_Map_Large_Walls; break;
            case Overmap.Map.Empty: pfWalls = SpriteHolder.instance.t_pfOvermap_Map_Empty_Walls; break;
        }

        Transform walls = Object.Instantiate(pfWalls);
        walls.name = "Walls";
        walls.position = Vector3.zero;
        foreach (Transform wall in walls) {
            MyPathfinding.instance.SetWalkable(wall.position, false);
        }
    }
}
