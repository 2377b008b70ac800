using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Main-menu window that picks what a new game is: the campaign, New Game+ once it is unlocked, or
/// the challenges.
/// </summary>
public class Window_GameMode : MonoBehaviour, IMainMenuWindow {

    private CursorMenu cursorMenu;
    private MyUtils.DelVoid localizeFunc;

    private void Awake() {
        transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        localizeFunc = delegate () {
            transform.Find("Campaign").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("NewGamePlus").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Challenges").Find("Text").GetComponent<Text>().font = Localization.GetFont();

            transform.Find("Campaign").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Menu_NewGame).ToUpper();
            transform.Find("NewGamePlus").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Menu_NewGame).ToUpper() + "+";
            transform.Find("Challenges").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Challenges).ToUpper();
        };
        localizeFunc();
        Localization.onChangeLanguage += localizeFunc;

        cursorMenu = new CursorMenu();
        // New Game+ is offered only once a campaign was won; otherwise its line is hidden and the
        // ring has two entries.
        if (Options.IsNewGamePlusUnlocked()) {
            cursorMenu.AddCursorAction(0, 2, 1, -1, -1, SetBackgroundVisibility("Campaign", false), SetBackgroundVisibility("Campaign", true), () => Click_Campaign(GameState.GameMode.Campaign));
            cursorMenu.AddCursorAction(1, 0, 2, -1, -1, SetBackgroundVisibility("NewGamePlus", false), SetBackgroundVisibility("NewGamePlus", true), () => Click_Campaign(GameState.GameMode.NewGamePlus));
            cursorMenu.AddCursorAction(2, 1, 0, -1, -1, SetBackgroundVisibility("Challenges", false), SetBackgroundVisibility("Challenges", true), Click_Challenges);
        } else {
            transform.Find("NewGamePlus").gameObject.SetActive(false);
            cursorMenu.AddCursorAction(0, 1, 1, -1, -1, SetBackgroundVisibility("Campaign", false), SetBackgroundVisibility("Campaign", true), () => Click_Campaign(GameState.GameMode.Campaign));
            cursorMenu.AddCursorAction(1, 0, 0, -1, -1, SetBackgroundVisibility("Challenges", false), SetBackgroundVisibility("Challenges", true), Click_Challenges);
        }
        cursorMenu.SetupDirections();
        cursorMenu.SelectFirstAction();
    }

    private void OnDestroy() {
        Localization.onChangeLanguage -= localizeFunc;
    }

    private void Update() {
        cursorMenu.Update();
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
            MainMenuHandler.ActiveWindow_Static(MainMenuHandler.WindowType.Play);
        }
    }

    private void Click_Campaign(GameState.GameMode gameMode) {
        // Set before the scene load: NewGameSettings reads the mode and the Overmap scene builds a
        // new world from these statics.
        GameState.autosave = false;
        OvermapSceneHandler.load = false;
        OvermapSceneHandler.newGame = true;
        OvermapSceneHandler.gameMode = gameMode;
        // The new campaign's first save goes to a new file, not over the last one's.
        Save_Load_Handler.lastSaveName = string.Empty;
        Overmap.ResetInit();
        GameState.SetGameMode(gameMode);
        Loader.Load("NewGameSettings");
    }

    private void Click_Challenges() {
        Loader.Load("Challenges");
    }

    private MyUtils.DelVoid SetBackgroundVisibility(string transformName, bool visibility) {
        return delegate () {
            if (visibility) {
                MyUtils.LeanTweenBubble(transform.Find(transformName).gameObject);
            } else {
                MyUtils.LeanTweenOut(transform.Find(transformName).gameObject);
            }
            transform.Find(transformName).Find("Background").gameObject.SetActive(visibility);
        };
    }

    public void Show() {
        transform.gameObject.SetActive(true);
    }

    public void Hide() {
        transform.gameObject.SetActive(false);
    }
}
