using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// One Workshop object: its .ini and .png named name, in the folder parent under
/// Workshop.WORKSHOP_LOC. Subscribed items live in folders named "_" + published id.
/// </summary>
public class Workshop_Base {

    public string parent;
    public string name;

    public Texture2D texture;
    // 0 means no limit.
    public int useCountMax;

    public Workshop_Base(string parent, string name) {
        this.parent = parent;
        this.name = name;
    }

    // Same parent folder and name.
    public override bool Equals(object obj) {
        throw new System.NotImplementedException();
    }

    // Same content, wherever it was found.
    public bool Equals_Deep(Workshop_Base other) {
        throw new System.NotImplementedException();
    }

    public string GetWorkshopName() {
        throw new System.NotImplementedException();
    }

    public string GetWorkshopFileId() {
        throw new System.NotImplementedException();
    }

    public FileInfo GetFileInfo() {
        throw new System.NotImplementedException();
    }

    public bool CanUseFriendly() {
        throw new System.NotImplementedException();
    }

    public bool CanUseEnemy() {
        throw new System.NotImplementedException();
    }
}
