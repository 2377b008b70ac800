using System.Collections.Generic;
using UnityEngine;

// The save files on disk: which files exist, which one Continue picks, which one was saved last.
public static class Save_Load_Handler {

    // Folder of the save files, ending in "/".
    public static string SAVE_LOC {
        get { return Application.dataPath + "/Saves/"; }
    }

    // "" when nothing has been saved yet.
    public static string lastSaveName = "";
    public static string lastSaveTime = "";

    public static bool CanContinue() {
        throw new System.NotImplementedException();
    }

    // Picks the most recent save for loading.
    public static void Continue() {
        throw new System.NotImplementedException();
    }

    // Version of the save Continue would load, "-1" when there is none.
    public static string GetContinueVersion() {
        throw new System.NotImplementedException();
    }

    // Picks the named save for loading.
    public static void Load(string fileName) {
        throw new System.NotImplementedException();
    }

    public static string[] GetLoadFileList() {
        throw new System.NotImplementedException();
    }

    public static int GetLoadFileCount() {
        throw new System.NotImplementedException();
    }
}
