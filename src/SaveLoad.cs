using System.IO;
using UnityEngine;

// Saves and loads the whole campaign (GameState, Overmap). While loading, objects add callbacks to
// LinkReferences to resolve saved list indices once every list is loaded; LinkReferences_Late runs
// after them.
// A save file holds the game version on its first line, then the game settings, the game state,
// the overmap and the stats joined by "#SAVELOAD#".
public static class SaveLoad {

    public static MyUtils.DelVoid LinkReferences;
    public static MyUtils.DelVoid LinkReferences_Late;

    // Version of the save being loaded.
    public static string saveVersion;
    // Name of the save file being loaded.
    public static string loadFile;

    private const string AUTOSAVE_NAME = "Autosave";
    private static string[] loadContent;

    // null: save under the current save name.
    public static void Save(string saveName) {
        if (saveName == null) {
            saveName = Save_Load_Handler.lastSaveName;
        }
        if (saveName == string.Empty) {
            saveName = "Save_" + System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss");
            // A new campaign's first save never writes over another campaign saved in the same
            // second.
            string dateName = saveName;
            for (int i = 2; File.Exists(Save_Load_Handler.SAVE_LOC + saveName + Save_Load_Handler.SAVE_EXTENSION); i++) {
                saveName = dateName + "_" + i;
            }
        }
        string[] saveArray = new string[] {
            GameSettings.Save(), GameState.Save(), Overmap.Save(), GameState_Stats.Save(),
        };
        Directory.CreateDirectory(Save_Load_Handler.SAVE_LOC);
        File.WriteAllText(Save_Load_Handler.SAVE_LOC + saveName + Save_Load_Handler.SAVE_EXTENSION, GameHandler.version + "\n" + string.Join("#SAVELOAD#", saveArray));

        Save_Load_Handler.lastSaveName = saveName;
        Save_Load_Handler.lastSaveTime = System.DateTime.Now.ToString("HH:mm");
        Debug.Log("Saved: " + saveName);
    }

    // Kept apart from the player's own saves, so an autosave never writes over one of them.
    public static void AutoSave() {
        string lastSaveName = Save_Load_Handler.lastSaveName;
        string lastSaveTime = Save_Load_Handler.lastSaveTime;
        Save(AUTOSAVE_NAME);
        // The player's next save goes to their own file again, and the pause menu still tells
        // of that one.
        Save_Load_Handler.lastSaveName = lastSaveName;
        Save_Load_Handler.lastSaveTime = lastSaveTime;
    }

    // Reads the file picked by Save_Load_Handler and the game settings, which the rest needs
    // first.
    public static void LoadFirst() {
        try {
            string[] lines = File.ReadAllText(Save_Load_Handler.SAVE_LOC + loadFile).Split(new char[] { '\n' }, 2);
            saveVersion = lines[0];
            VersionInfo.versionLoaded = saveVersion;
            loadContent = MyUtils.SplitString(lines[1], "#SAVELOAD#");
            LinkReferences = null;
            LinkReferences_Late = null;
            GameSettings.Load(loadContent[0]);
        } catch {
            DropWorld();
            throw;
        }
    }

    public static void Load() {
        try {
            GameState.Load(loadContent[1]);
            Overmap.Load(loadContent[2]);
            GameState_Stats.Load(loadContent[3]);

            if (LinkReferences != null) LinkReferences();
            if (LinkReferences_Late != null) LinkReferences_Late();
            LinkReferences = null;
            LinkReferences_Late = null;
            // Overmap.Init sets this for a new world; the player's node window gives and takes
            // soldiers through it.
            GameState.playerInfo.overmapHero = Overmap.overmapPlayer;
        } catch {
            DropWorld();
            throw;
        }

        // Saving again goes back to the same file.
        string name = Path.GetFileNameWithoutExtension(loadFile);
        Save_Load_Handler.lastSaveName = name == AUTOSAVE_NAME ? string.Empty : name;
    }

    // A save that cannot be read leaves no world behind, neither the last campaign's nor a part
    // of its own: the Overmap scene then stops as it does with no world at all, before it hides
    // its load-failed notice (OvermapSceneHandler.Start).
    private static void DropWorld() {
        LinkReferences = null;
        LinkReferences_Late = null;
        Overmap.regionList = null;
        Overmap.nodeList = null;
        Overmap.roamerList = null;
        Overmap.convoyList = null;
        Overmap.heroList = null;
        Overmap.buildingList = null;
        Overmap.rockList = null;
        Overmap.overmapNodePlayerHideout = null;
        Overmap.overmapPlayer = null;
    }
}
