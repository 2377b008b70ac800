using UnityEngine;

/// <summary>
/// The village tutorial, begun from GameState; while active it decides when the map may close.
/// </summary>
public static class GameState_TutorialVillage {

    public static bool active;

    public static void Begin() {
        throw new System.NotImplementedException();
    }

    // Begin turns it on, after this
    public static void Init() {
        active = false;
    }

    public static void Update() {
        if (!active) return;
        throw new System.NotImplementedException();
    }

    public static bool IsActive() {
        return active;
    }

    public static bool CanPlayerCloseMap() {
        throw new System.NotImplementedException();
    }
}
