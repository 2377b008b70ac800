using System.Collections.Generic;
using UnityEngine;

// Saves and loads the whole campaign (GameState, Overmap). While loading, objects add callbacks to
// LinkReferences to resolve saved list indices once every list is loaded; LinkReferences_Late runs
// after them.
public static class SaveLoad {

    public static MyUtils.DelVoid LinkReferences;
    public static MyUtils.DelVoid LinkReferences_Late;

    // Version of the save being loaded.
    public static string saveVersion;
    // Name of the save file being loaded.
    public static string loadFile;

    // null: save under the current save name.
    public static void Save(string saveName) {
        throw new System.NotImplementedException();
    }

    public static void AutoSave() {
        throw new System.NotImplementedException();
    }

    public static void LoadFirst() {
        throw new System.NotImplementedException();
    }

    public static void Load() {
        throw new System.NotImplementedException();
    }
}
