// Stand-in for Unity's Application: data folder from GAME_DATA (default ./GameData), Quit ends the host's loop after the frame, OpenURL logs.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static bool runInBackground;

        // The player this stand-in runs as: a Linux build, not the editor.
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
        public static bool isEditor { get { return false; } }

        public static string dataPath { get { return DataFolder(); } }
        public static string persistentDataPath { get { return DataFolder(); } }

        public static string DataFolder()
        {
            string path = Environment.GetEnvironmentVariable("GAME_DATA");
            if (string.IsNullOrEmpty(path)) path = Path.Combine(Directory.GetCurrentDirectory(), "GameData");
            path = Path.GetFullPath(path);
            Directory.CreateDirectory(path);
            return path;
        }

        public static void Quit() { EngineLoop.QuitRequested = true; }

        public static void OpenURL(string url) { Debug.Log("OpenURL: " + url); }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0,
        OSXPlayer = 1,
        WindowsPlayer = 2,
        OSXDashboardPlayer = 4,
        WindowsEditor = 7,
        LinuxPlayer = 13
    }
}
