using UnityEngine;

/// <summary>
/// Runs the main menu: shows one window (IMainMenuWindow) at a time. alreadyInit tells the other
/// scenes that the game went through the menu's start-up; scenes reached without it send the
/// player back to "ControllerRecommended".
/// </summary>
public class MainMenuHandler : MonoBehaviour {

    public enum WindowType {
        Main,
        Play,
        Options,
        Credits,
        ReviewMessage,
        GameMode,
        LoadGame,
    }

    public static bool alreadyInit;

    public static void ActiveWindow_Static(WindowType windowType) {
        throw new System.NotImplementedException();
    }
}
