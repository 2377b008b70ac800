/*
 * Sets up the Multiplayer scene and switches between its main button column and three sub-menus.
 * Awake starts Multiplayer, puts localized text and font on the Create, Join and Back buttons, and
 * builds a cursor menu over them. SetActiveSub hides the main column and every sub-menu, then
 * shows the one asked for. The cursor menu is updated only while Main is shown, and sub-menus can
 * switch it on or off through SetCursorMenuActive.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Root of the Multiplayer scene: starts Multiplayer, offers Create, Join and Back to the main menu,
/// and switches between its main buttons and the create, join and lobby sub-menus.
/// </summary>
public class MultiplayerScene : MonoBehaviour {

    public static MultiplayerScene instance;

    public enum Sub {
        Main,
        CreateGame,
        JoinGame,
        Lobby,
    }

    public MultiplayerScene_Menu_CreateGame menuCreateGame;
    public MultiplayerScene_Menu_JoinGame menuJoinGame;
    public MultiplayerScene_Menu_Lobby menuLobby;

    private Sub activeSub;
    private CursorMenu cursorMenu;
    private MyUtils.DelVoid SetTranslationText;

    private void Awake() {
        instance = this;
        Multiplayer.Init();

        // Kept in a field so that OnDestroy can remove the same delegate instance from
        // onChangeLanguage; a new lambda there would not match and would stay subscribed.
        SetTranslationText = delegate () {
            transform.Find("Main").Find("BtnCreate").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Main").Find("BtnJoin").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Main").Find("BtnBack").Find("Text").GetComponent<Text>().font = Localization.GetFont();

            transform.Find("Main").Find("BtnCreate").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Create).ToUpper();
            transform.Find("Main").Find("BtnJoin").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Join).ToUpper();
            transform.Find("Main").Find("BtnBack").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Back).ToUpper();
        };
        // Run once now so the buttons show the current language before any change; the
        // subscription below covers later changes.
        SetTranslationText();
        Localization.onChangeLanguage += SetTranslationText;

        // Create, Join and Back form one column.
        cursorMenu = new CursorMenu();
        // Each button passes a delegate that hides its Background child, one that shows it, and
        // its click handler.
        cursorMenu.AddCursorAction(0, -1, 1, -1, -1, SetBackgroundVisibility("BtnCreate", false), SetBackgroundVisibility("BtnCreate", true), Click_Create);
        cursorMenu.AddCursorAction(1, 0, 2, -1, -1, SetBackgroundVisibility("BtnJoin", false), SetBackgroundVisibility("BtnJoin", true), Click_Join);
        cursorMenu.AddCursorAction(2, 1, -1, -1, -1, SetBackgroundVisibility("BtnBack", false), SetBackgroundVisibility("BtnBack", true), Click_Back);
        cursorMenu.SetupDirections();
        cursorMenu.SelectFirstAction();
    }

    private void OnDestroy() {
        // The event is reached through the Localization type, so without this it would keep
        // calling into a destroyed scene, where transform.Find throws.
        Localization.onChangeLanguage -= SetTranslationText;
    }

    private void Start() {
        // Every sub-menu has woken by now; only the main buttons stay.
        SetActiveSub(Sub.Main);
    }

    private void Update() {
        // Only the main column reads cursor input, so input given inside a sub-menu does not also
        // move or click the main buttons.
        if (activeSub == Sub.Main) {
            cursorMenu.Update();
        }
    }

    public void SetActiveSub(Sub sub) {
        // Everything is hidden first so exactly one of Main and the sub-menus is visible
        // afterwards.
        transform.Find("Main").gameObject.SetActive(false);
        menuCreateGame.Hide();
        menuJoinGame.Hide();
        menuLobby.Hide();

        activeSub = sub;

        switch (activeSub) {
            case Sub.Main:
                transform.Find("Main").gameObject.SetActive(true);
                // Only Main turns the cursor menu back on; the other subs leave the flag as it
                // was, but Update ignores it outside Main.
                cursorMenu.active = true;
                break;
            case Sub.CreateGame:    menuCreateGame.Show();  break;
            case Sub.JoinGame:      menuJoinGame.Show();    break;
            case Sub.Lobby:         menuLobby.Show();       break;
        }
    }

    public void SetCursorMenuActive(bool active) {
        cursorMenu.active = active;
    }

    private void Click_Create() {
        SetActiveSub(Sub.CreateGame);
    }

    private void Click_Join() {
        SetActiveSub(Sub.JoinGame);
    }

    private void Click_Back() {
        Loader.Load("MainMenu");
    }

    private MyUtils.DelVoid SetBackgroundVisibility(string transformName, bool visibility) {
        // Find runs each time the delegate is called, not when it is made, so it always reaches
        // the current child under Main.
        return delegate () {
            transform.Find("Main").Find(transformName).Find("Background").gameObject.SetActive(visibility);
        };
    }
}
