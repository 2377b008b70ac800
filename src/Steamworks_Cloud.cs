using System.Text;
using UnityEngine;
using Steamworks;

/// <summary>
/// Steam Cloud files; Options keeps its save string in the file "options".
/// </summary>
public static class Steamworks_Cloud {

    /// <summary>
    /// Runs once Steam is up: the options saved in the cloud, from this or another computer, replace
    /// the local ones.
    /// </summary>
    public static void Init() {
        if (!SteamRemoteStorage.IsCloudEnabledForAccount() || !SteamRemoteStorage.IsCloudEnabledForApp()) {
            Debug.Log("Steam Cloud disabled");
            return;
        }
        Options.Cloud_Load();
    }

    // False when Steam did not store the file.
    public static bool Save(string fileName, string data) {
        byte[] bytes = Encoding.UTF8.GetBytes(data);
        return SteamRemoteStorage.FileWrite(fileName, bytes, bytes.Length);
    }

    // Options.Cloud_Load treats "-1" as nothing loaded.
    public static string Load(string fileName) {
        if (!SteamRemoteStorage.FileExists(fileName)) {
            return "-1";
        }
        int size = SteamRemoteStorage.GetFileSize(fileName);
        byte[] bytes = new byte[size];
        int read = SteamRemoteStorage.FileRead(fileName, bytes, size);
        if (size <= 0 || read != size) {
            return "-1";
        }
        return Encoding.UTF8.GetString(bytes);
    }
}
