using UnityEngine;

/// <summary>
/// Switches scenes. Load goes straight to the scene; LoadAsync loads it in the background while
/// LoadingUI shows GetLoadingProgress, and Loader_Callback reports the arrival through LevelLoaded.
/// </summary>
public static class Loader {

    public static bool loadAsync;

    public static void Load(string sceneName) {
        throw new System.NotImplementedException();
    }

    // onLoaded runs once the scene has loaded; the scene is activated only when canActivate
    // returns true.
    public static void LoadAsync(string sceneName, MyUtils.DelVoid onLoaded, MyUtils.DelBool canActivate) {
        throw new System.NotImplementedException();
    }

    // From 0 to 1.
    public static float GetLoadingProgress() {
        throw new System.NotImplementedException();
    }

    public static void LevelLoaded() {
        throw new System.NotImplementedException();
    }

    public static string GetActiveScene() {
        throw new System.NotImplementedException();
    }
}
