using System.Collections.Generic;
using UnityEngine;

// Player input on the overmap: moves the player's hero, interacts, opens the overmap menus and
// switches the simulation speed. Windows turn it off while they are open.
public static class OvermapControls {

    public static bool isEnabled;
    public static OvermapSceneHandler.OvermapSimState overmapSimState;

    // Called every frame by OvermapSceneHandler.
    public static void Update() {
        throw new System.NotImplementedException();
    }
}
