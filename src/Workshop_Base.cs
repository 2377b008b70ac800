using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// One Workshop object: its .ini and .png named name, in the folder parent under
/// Workshop.WORKSHOP_LOC. Subscribed items live in folders named "_" + published id.
/// The plain constructor reads nothing, so it also serves as a key for Equals.
/// </summary>
public class Workshop_Base {

    public string parent;
    public string name;

    public Texture2D texture;
    // 0 means no limit.
    public int useCountMax;

    // The .ini's SpawnAs: "F" friendly, "E" enemy, "FE" both; an .ini without it spawns on both sides.
    private string spawnAs = "FE";

    public Workshop_Base(string parent, string name) {
        this.parent = parent;
        this.name = name;
    }

    /// <summary>
    /// Reads the .ini's Key=Value lines (the value is everything after the first '='). SpawnAs and
    /// UseCount are kept here; the keys come back for the subclass. A missing file or a UseCount
    /// that is not a number throws.
    /// </summary>
    protected Dictionary<string, string> LoadIni() {
        Dictionary<string, string> keyValues = new Dictionary<string, string>();
        foreach (string line in File.ReadAllLines(Workshop.WORKSHOP_LOC + parent + "/" + name + ".ini")) {
            int index = line.IndexOf('=');
            if (index == -1) continue;
            keyValues[line.Substring(0, index)] = line.Substring(index + 1);
        }
        if (keyValues.ContainsKey("SpawnAs")) {
            spawnAs = keyValues["SpawnAs"];
        }
        if (keyValues.ContainsKey("UseCount")) {
            useCountMax = int.Parse(keyValues["UseCount"]);
        }
        return keyValues;
    }

    /// <summary>
    /// Loads the .png beside the .ini; throws when it is missing or not of the size the type needs,
    /// as its pixels are later read at fixed places.
    /// </summary>
    protected void LoadTexture(int width, int height) {
        texture = Workshop.LoadTexture(parent + "/" + name + ".png");
        if (texture.width != width || texture.height != height) {
            throw new System.Exception("Workshop " + GetWorkshopName() + ": image is " + texture.width + "x" + texture.height + ", needs " + width + "x" + height);
        }
    }

    // Same parent folder and name.
    public override bool Equals(object obj) {
        Workshop_Base other = obj as Workshop_Base;
        return other != null && other.parent == parent && other.name == name;
    }

    public override int GetHashCode() {
        return (parent + "/" + name).GetHashCode();
    }

    // Same content, wherever it was found: the .ini and the .png hold the same bytes.
    public bool Equals_Deep(Workshop_Base other) {
        return
            Workshop.FileEquals(Workshop.WORKSHOP_LOC + parent + "/" + name + ".ini", Workshop.WORKSHOP_LOC + other.parent + "/" + other.name + ".ini") &&
            Workshop.FileEquals(Workshop.WORKSHOP_LOC + parent + "/" + name + ".png", Workshop.WORKSHOP_LOC + other.parent + "/" + other.name + ".png");
    }

    /// <summary>
    /// The key the sprite catalogue and the saves know the object by: folder and name. An online
    /// item's key starts with '_', as its folder does.
    /// </summary>
    public string GetWorkshopName() {
        return parent + "/" + name;
    }

    // The published id of a subscribed item (folder "_" + id); a local object has none.
    public string GetWorkshopFileId() {
        if (parent[0] == '_') {
            return parent.Substring(1);
        }
        return null;
    }

    // The .ini, written when the object was made.
    public FileInfo GetFileInfo() {
        return new FileInfo(Workshop.WORKSHOP_LOC + parent + "/" + name + ".ini");
    }

    public bool CanUseFriendly() {
        return spawnAs.Contains("F");
    }

    public bool CanUseEnemy() {
        return spawnAs.Contains("E");
    }
}
