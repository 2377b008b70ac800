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

    private static MainMenuHandler instance;

    public Window_PressAnyButton window_PressAnyButton;
    public Window_MainMenu window_MainMenu;
    public Window_Play window_Play;
    public Window_Options window_Options;
    public GameObject window_Credits;
    public Window_ReviewMessage window_ReviewMessage;
    public Window_GameMode window_GameMode;
    public Window_LoadGame window_LoadGame;

    private WindowType activeWindowType;

    /// <summary>
    /// Runs before the menu windows wake, so they see alreadyInit set.
    /// </summary>
    private void Awake() {
        instance = this;
        if (!alreadyInit) {
            // The sprite catalogue is built once, after SpriteHolder woke in this scene.
            GameSettings.Global_Init();
            alreadyInit = true;
        }
    }

    private void Start() {
        window_Options.SetBackFunc(() => ActiveWindow(WindowType.Main));
        // The menu opens on the press-to-begin prompt; it moves on to the main window itself.
        HideAll();
        window_PressAnyButton.Show();
    }

    private void Update() {
        // The credits are a plain window of the scene, so the way back is read here.
        if (activeWindowType == WindowType.Credits && window_Credits.activeSelf && InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
            ActiveWindow(WindowType.Main);
        }
    }

    public static void ActiveWindow_Static(WindowType windowType) {
        instance.ActiveWindow(windowType);
    }

    private void ActiveWindow(WindowType windowType) {
        HideAll();
        activeWindowType = windowType;
        switch (windowType) {
            case WindowType.Main:           window_MainMenu.Show(); break;
            case WindowType.Play:           window_Play.Show(); break;
            case WindowType.Options:        window_Options.Show(); break;
            case WindowType.Credits:        window_Credits.SetActive(true); break;
            case WindowType.ReviewMessage:  window_ReviewMessage.Show(); break;
            case WindowType.GameMode:       window_GameMode.Show(); break;
            case WindowType.LoadGame:       window_LoadGame.Show(); break;
        }
    }

    private void HideAll() {
        window_PressAnyButton.Hide();
        window_MainMenu.Hide();
        window_Play.Hide();
        window_Options.Hide();
        window_Credits.SetActive(false);
        window_ReviewMessage.Hide();
        window_GameMode.Hide();
        window_LoadGame.Hide();
    }
}
