using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Switches scenes. Load goes straight to the scene; LoadAsync loads it in the background while
/// LoadingUI shows GetLoadingProgress, and Loader_Callback reports the arrival through LevelLoaded.
/// </summary>
public static class Loader {

    public static bool loadAsync;

    // The background load LoadAsync started, until the scene reports through LevelLoaded.
    private static AsyncOperation asyncOperation;

    public static void Load(string sceneName) {
        loadAsync = false;
        asyncOperation = null;
        ClearSceneHandlers();
        SceneManager.LoadScene(sceneName);
    }

    // onLoaded runs once the scene has loaded; the scene is activated only when canActivate
    // returns true.
    public static void LoadAsync(string sceneName, MyUtils.DelVoid onLoaded, MyUtils.DelBool canActivate) {
        loadAsync = true;
        ClearSceneHandlers();
        // Static code has no object of its own to run the coroutine; the persistent one hosts it.
        Dont_Destroy_Creator.instance.StartCoroutine(LoadAsyncRoutine(sceneName, onLoaded, canActivate));
    }

    private static IEnumerator LoadAsyncRoutine(string sceneName, MyUtils.DelVoid onLoaded, MyUtils.DelBool canActivate) {
        AsyncOperation operation = SceneManager.LoadSceneAsync(sceneName);
        operation.allowSceneActivation = false;
        asyncOperation = operation;
        // Held back from activation, a load stops at 0.9 until it is allowed.
        while (operation.progress < .9f) {
            yield return null;
        }
        onLoaded();
        while (!canActivate()) {
            yield return null;
        }
        operation.allowSceneActivation = true;
    }

    // From 0 to 1; 0 when no background load runs.
    public static float GetLoadingProgress() {
        if (asyncOperation == null) return 0f;
        return Mathf.Clamp01(asyncOperation.progress / .9f);
    }

    // The new scene has arrived (Loader_Callback's Start, after every Awake of the scene).
    public static void LevelLoaded() {
        loadAsync = false;
        asyncOperation = null;
    }

    public static string GetActiveScene() {
        return SceneManager.GetActiveScene().name;
    }

    // The scene's objects subscribe to the input-change and language-change calls and never
    // leave them; they go with the scene, so their handlers are dropped before the switch.
    private static void ClearSceneHandlers() {
        InputHandler.ClearChangeInputFuncs();
        Localization.onChangeLanguage = null;
    }
}
