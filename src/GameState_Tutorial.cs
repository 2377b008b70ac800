using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The battle tutorial: while active it places the units Headquarters_Campaign spawns and limits
/// the combo buttons.
/// </summary>
public static class GameState_Tutorial {

    public static bool active;

    public static void Init() {
        throw new System.NotImplementedException();
    }

    public static void Update() {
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
