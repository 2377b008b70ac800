using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Steam Cloud files; Options keeps its save string in the file "options".
/// </summary>
public static class Steamworks_Cloud {

    public static void Init() {
        throw new System.NotImplementedException();
    }

    public static bool Save(string fileName, string data) {
        throw new System.NotImplementedException();
    }

    // Options.Cloud_Load treats "-1" as nothing loaded.
    public static string Load(string fileName) {
        throw new System.NotImplementedException();
    }
}
