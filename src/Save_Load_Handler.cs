using System.Collections.Generic;
using System.IO;
using UnityEngine;

// The save files on disk: which files exist, which one Continue picks, which one was saved last.
// A save file is SAVE_LOC + name + SAVE_EXTENSION, and its first line is the game version that
// wrote it.
public static class Save_Load_Handler {

    public const string SAVE_EXTENSION = ".sav";

    // Folder of the save files, ending in "/".
    public static string SAVE_LOC {
        get { return Application.dataPath + "/Saves/"; }
    }

    // "" when nothing has been saved yet.
    public static string lastSaveName = "";
    public static string lastSaveTime = "";

    public static bool CanContinue() {
        return GetLoadFileCount() > 0;
    }

    // Picks the most recent save for loading.
    public static void Continue() {
        Load(GetLoadFileList()[0]);
    }

    // Version of the save Continue would load, "-1" when there is none.
    public static string GetContinueVersion() {
        if (!CanContinue()) return "-1";
        using (StreamReader reader = new StreamReader(SAVE_LOC + GetLoadFileList()[0])) {
            return reader.ReadLine();
        }
    }

    // Picks the named save for loading.
    public static void Load(string fileName) {
        SaveLoad.loadFile = fileName;
    }

    // File names, the most recently written first.
    public static string[] GetLoadFileList() {
        if (!Directory.Exists(SAVE_LOC)) return new string[0];
        List<FileInfo> fileList = new List<FileInfo>(new DirectoryInfo(SAVE_LOC).GetFiles("*" + SAVE_EXTENSION));
        fileList.Sort((a, b) => b.LastWriteTimeUtc.CompareTo(a.LastWriteTimeUtc));
        return fileList.ConvertAll(file => file.Name).ToArray();
    }

    public static int GetLoadFileCount() {
        return GetLoadFileList().Length;
    }
}
