using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The battle tutorial: while active it places the units Headquarters_Campaign spawns and limits
/// the combo buttons.
/// </summary>
public static class GameState_Tutorial {

    public static bool active;

    // Active on a tutorial node's battle only
    public static void Init() {
        active = GameHandler.overmapNode.type == OvermapNode.Type.Tutorial;
    }

    public static void Update() {
        if (!active) return;
        throw new System.NotImplementedException();
    }

    public static bool IsActive() {
        return active;
    }

    public static void GetSpawnInfo(bool isEnemy, out Vector3 spawnPosition, out List<Vector3> roamPositionList) {
        throw new System.NotImplementedException();
    }

    public static void UnitSpawned(Unit unit) {
        throw new System.NotImplementedException();
    }
}
