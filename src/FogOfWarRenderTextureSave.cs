using System.Collections.Generic;
using UnityEngine;

// Keeps the overmap fog-of-war render texture: reset for a new or loaded game, saved and restored
// around the options window.
public static class FogOfWarRenderTextureSave {

    public static void Init() {
        throw new System.NotImplementedException();
    }

    public static void Save() {
        throw new System.NotImplementedException();
    }

    public static void Load() {
        throw new System.NotImplementedException();
    }
}
