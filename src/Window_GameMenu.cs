/*
 * Pauses a battle and offers Resume, Options, Retreat and a quit to the main menu. Awake localizes
 * the labels, shows Retreat only in campaign, new game plus and multiplayer, and builds a cursor
 * menu of three or four rows. Show_Instance saves Time.timeScale, sets it to 0 and turns off
 * GameHandler controls; Hide_Instance restores both. Options and the quit question only deactivate
 * this object, so the pause holds while they are up, and they come back through Show_Instance.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The pause menu of a battle.
/// </summary>
public class Window_GameMenu : MonoBehaviour {

    public Window_Options window_Options;

    private static Window_GameMenu instance;

    private CursorMenu cursorMenu;
    /// <summary>
    /// Set by the first Show_Instance and cleared only by Hide_Instance, so re-showing after
    /// Options or the question dialog does not save the scale again.
    /// </summary>
    private bool paused;
    /// <summary>
    /// Example: a battle at timeScale 2 opens the menu, which saves 2 and sets 0; coming back from
    /// Options, paused is already true, so the 0 is not saved over the 2.
    /// </summary>
    private float timeScaleBeforePause;
    private MyUtils.DelVoid localizeFunc;

    private void Awake() {
        if (!MainMenuHandler.alreadyInit) {
            return;
        }

        instance = this;
        transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        // Kept in a field so OnDestroy removes the same delegate that Awake added.
        localizeFunc = delegate () {
            transform.Find("Label_Menu").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Resume").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Options").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Retreat").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("QuitMainMenu").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("ControlledDisconnectedMessage").GetComponent<Text>().font = Localization.GetFont();

            transform.Find("Label_Menu").GetComponent<Text>().text = Localization.GetString(Localization.Key.Menu).ToUpper();
            transform.Find("Resume").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Resume).ToUpper();
            transform.Find("Options").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Menu_Options).ToUpper();
            transform.Find("Retreat").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Retreat).ToUpper();
            transform.Find("QuitMainMenu").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.MainMenu).ToUpper();
            transform.Find("ControlledDisconnectedMessage").GetComponent<Text>().text = Localization.GetString(Localization.Key.ControllerDisconnected).ToUpper();
        };
        localizeFunc();
        Localization.onChangeLanguage += localizeFunc;

        // Retreat leaves a campaign or multiplayer battle lost; a challenge has none
        bool canRetreat = GameState.IsGameMode_Campaign() || GameState.IsGameMode_NewGamePlus() || GameState.IsGameMode_Multiplayer();
        transform.Find("Retreat").gameObject.SetActive(canRetreat);

        cursorMenu = new CursorMenu();
        // Without Retreat there are only three rows, so QuitMainMenu takes index 2 and links back
        // to Resume at 0.
        if (canRetreat) {
            cursorMenu.AddCursorAction(0, 3, 1, -1, -1, SetBackgroundVisibility("Resume", false), SetBackgroundVisibility("Resume", true), Click_Resume);
            cursorMenu.AddCursorAction(1, 0, 2, -1, -1, SetBackgroundVisibility("Options", false), SetBackgroundVisibility("Options", true), Click_Options);
            cursorMenu.AddCursorAction(2, 1, 3, -1, -1, SetBackgroundVisibility("Retreat", false), SetBackgroundVisibility("Retreat", true), Click_Retreat);
            cursorMenu.AddCursorAction(3, 2, 0, -1, -1, SetBackgroundVisibility("QuitMainMenu", false), SetBackgroundVisibility("QuitMainMenu", true), Click_QuitMainMenu);
        } else {
            cursorMenu.AddCursorAction(0, 2, 1, -1, -1, SetBackgroundVisibility("Resume", false), SetBackgroundVisibility("Resume", true), Click_Resume);
            cursorMenu.AddCursorAction(1, 0, 2, -1, -1, SetBackgroundVisibility("Options", false), SetBackgroundVisibility("Options", true), Click_Options);
            cursorMenu.AddCursorAction(2, 1, 0, -1, -1, SetBackgroundVisibility("QuitMainMenu", false), SetBackgroundVisibility("QuitMainMenu", true), Click_QuitMainMenu);
        }
        cursorMenu.SetupDirections();
        cursorMenu.SelectFirstAction();

        // Closing Options comes back to this menu
        window_Options.SetBackFunc(delegate () {
            Show_Instance();
        });

        // Hidden directly, not through Hide_Instance, which would set Time.timeScale to the
        // unsaved timeScaleBeforePause of 0 and freeze the battle.
        gameObject.SetActive(false);
    }

    private void OnDestroy() {
        Localization.onChangeLanguage -= localizeFunc;
    }

    private MyUtils.DelVoid SetBackgroundVisibility(string transformName, bool visibility) {
        return delegate () {
            transform.Find(transformName).Find("Background").gameObject.SetActive(visibility);
        };
    }

    private void Click_Resume() {
        Hide_Instance();
    }

    private void Click_Options() {
        // The battle stays paused while Options is open; its back function calls Show_Instance to
        // bring this menu back.
        gameObject.SetActive(false);
        window_Options.Show();
    }

    private void Click_Retreat() {
        Hide_Instance();
        // The default case covers campaign and new game plus.
        switch (GameState.GetGameMode()) {
            default:
                GameHandlerLogic_Campaign.Retreat();
                break;
            case GameState.GameMode.Multiplayer_Lobby:
                GameHandlerLogic_Multiplayer_Lobby.Retreat();
                break;
            case GameState.GameMode.Multiplayer_Defense:
                GameHandlerLogic_Multiplayer_Defense.Retreat();
                break;
        }
    }

    private void Click_QuitMainMenu() {
        gameObject.SetActive(false);
        Window_QuestionDialog.Show(Localization.GetString(Localization.Key.QuitToMainMenu), Window_QuestionDialog.Buttons.YesNo, delegate () {
            // The menu left the time scale at 0, and Time.timeScale is global, so it is set back
            // to 1 before the main menu loads.
            Time.timeScale = 1f;
            // A match is left as its game-over window leaves it
            if (Multiplayer.IsActive()) Multiplayer_Both.Send_Disconnect();
            Loader.Load("MainMenu");
        }, delegate () {
            // No returns to the paused menu; paused is still true, so the saved scale is kept.
            Show_Instance();
        }, 1);
    }

    private void Update() {
        cursorMenu.Update();
        // Start or Back closes it, unless Options or the question dialog has the input
        if (!Window_Options.IsVisible() && !Window_QuestionDialog.IsVisible_Static()) {
            if (InputHandler.GetButtonDown(InputHandler.ButtonAction.StartButton) || InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
                Hide_Instance();
            }
        }
    }

    // The battle stands still while the menu is open
    private void Show_Instance() {
        if (!paused) {
            paused = true;
            timeScaleBeforePause = Time.timeScale;
            Time.timeScale = 0f;
            GameHandler.activeControls = false;
        }
        gameObject.SetActive(true);
        cursorMenu.SelectFirstAction();
    }

    private void Hide_Instance() {
        // Each close turns the controller message off, so a later opening by the player does not
        // still show it.
        transform.Find("ControlledDisconnectedMessage").gameObject.SetActive(false);
        gameObject.SetActive(false);
        paused = false;
        Time.timeScale = timeScaleBeforePause;
        GameHandler.activeControls = true;
    }

    public static void Show() {
        // Ignored while the menu is already showing.
        if (instance.gameObject.activeSelf) return;
        instance.Show_Instance();
    }

    public static void ShowControllerDisconnectedMessage() {
        // Only turns on the message; it is seen while the menu is open, and the next Hide_Instance
        // turns it off.
        instance.transform.Find("ControlledDisconnectedMessage").gameObject.SetActive(true);
    }
}
