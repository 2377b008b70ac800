/*
 * Runs a gamepad chat menu for multiplayer defense, with three quick-chat buttons, a free-text
 * chat button and a back button, all navigated through a CursorMenu built once in Awake. Opening
 * the menu turns GameHandler.activeControls off and refreshes fonts and localized labels; closing
 * it turns the controls back on. The chat button hands off to Window_GamepadKeyboard.
 */
using UnityEngine;
using UnityEngine.UI;

public class Window_Multiplayer_Defense_ChatMenu : MonoBehaviour {
  
    public static Window_Multiplayer_Defense_ChatMenu instance;
    CursorMenu cursorMenu;

    private void Awake() {
        instance = this;
        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        GetComponent<RectTransform>().sizeDelta = Vector2.zero;

        cursorMenu = new CursorMenu();
        // Each action gets an index, four other indices or -1, closures from
        // MyUtils.SetBackgroundVisibility for the button with false and true, and a click handler;
        // indices 0 to 2 are the quick-chat buttons.
        cursorMenu.AddCursorAction(0, 4, 3, 1, 2,
            MyUtils.SetBackgroundVisibility(transform, "BtnQuickChat_CrateHere", false),
            MyUtils.SetBackgroundVisibility(transform, "BtnQuickChat_CrateHere", true),
            Click_QuickChat_CrateHere);
        cursorMenu.AddCursorAction(1, 4, 3, -1, 0,
            MyUtils.SetBackgroundVisibility(transform, "BtnQuickChat_NeedHelp", false),
            MyUtils.SetBackgroundVisibility(transform, "BtnQuickChat_NeedHelp", true),
            Click_QuickChat_NeedHelp);
        cursorMenu.AddCursorAction(2, 4, 3, 0, -1,
            MyUtils.SetBackgroundVisibility(transform, "BtnQuickChat_Thanks", false),
            MyUtils.SetBackgroundVisibility(transform, "BtnQuickChat_Thanks", true),
            Click_QuickChat_Thanks);

        // The counter carries numbering on after the quick-chat entries, giving BtnChat index 3
        // and BtnBack index 4, the indices the earlier entries refer to.
        int i = 3;
        cursorMenu.AddCursorAction(i++, 0, 4, -1, -1,
            MyUtils.SetBackgroundVisibility(transform, "BtnChat", false),
            MyUtils.SetBackgroundVisibility(transform, "BtnChat", true),
            Click_Chat);
        cursorMenu.AddCursorAction(i++, 3, 0, -1, -1,
            MyUtils.SetBackgroundVisibility(transform, "BtnBack", false),
            MyUtils.SetBackgroundVisibility(transform, "BtnBack", true),
            Click_Back); ;

        // Directions are set up only after all five actions exist.
        cursorMenu.SetupDirections();
        cursorMenu.SelectFirstAction();

        // Hiding here also sets GameHandler.activeControls to true when the object wakes.
        Hide_Instance();
    }

    private void Update() {
        cursorMenu.Update();
    }

    private void Click_QuickChat_CrateHere() {
        // Sends this fixed string, whatever localized label the button shows.
        Multiplayer_Both.Send_Chat("Crate here!");
        Hide();
    }
    private void Click_QuickChat_NeedHelp() {
        Multiplayer_Both.Send_Chat("Need help!");
        Hide();
    }
    private void Click_QuickChat_Thanks() {
        Multiplayer_Both.Send_Chat("Thanks!");
        Hide();
    }
    private void Click_Chat() {
        // Stops the menu from reacting while the keyboard window is open; Show_Instance sets it
        // back to true on the next opening.
        cursorMenu.active = false;
        Window_GamepadKeyboard.Show("Text", string.Empty, (string str) => {
            // Runs only when the keyboard window calls back with a string; closing the menu also
            // restores game controls.
            Multiplayer_Both.Send_Chat(str);
            Hide();
        }, 30, false, false, false, true);
    }
    private void Click_Back() {
        Hide();
    }

    private void Show_Instance() {
        GameHandler.activeControls = false;

        gameObject.SetActive(true);
        cursorMenu.active = true;

        // Fonts and labels are reapplied on every opening, so a language change shows up the next
        // time the menu opens.
        transform.Find("Label_QuickChat").GetComponent<Text>().font = Localization.GetFont();
        transform.Find("BtnQuickChat_CrateHere").Find("Text").GetComponent<Text>().font = Localization.GetFont();
        transform.Find("BtnQuickChat_NeedHelp").Find("Text").GetComponent<Text>().font = Localization.GetFont();
        transform.Find("BtnQuickChat_Thanks").Find("Text").GetComponent<Text>().font = Localization.GetFont();
        transform.Find("BtnChat").Find("Text").GetComponent<Text>().font = Localization.GetFont();
        transform.Find("BtnBack").Find("Text").GetComponent<Text>().font = Localization.GetFont();

        transform.Find("Label_QuickChat").GetComponent<Text>().text = Localization.GetString(Localization.Key.QuickChat).ToUpper();
        // Quick-chat labels are wrapped in quotation marks, while the other labels are
        // upper-cased.
        transform.Find("BtnQuickChat_CrateHere").Find("Text").GetComponent<Text>().text = "\"" + Localization.GetString(Localization.Key.CrateHere) + "\"";
        transform.Find("BtnQuickChat_NeedHelp").Find("Text").GetComponent<Text>().text = "\"" + Localization.GetString(Localization.Key.NeedHelp) + "\"";
        transform.Find("BtnQuickChat_Thanks").Find("Text").GetComponent<Text>().text = "\"" + Localization.GetString(Localization.Key.Thanks) + "\"";
        transform.Find("BtnChat").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Controls_Chat).ToUpper();
        transform.Find("BtnBack").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Back).ToUpper();
    }

    public static void Hide() {
        instance.Hide_Instance();
    }
    private void Hide_Instance() {
        GameHandler.activeControls = true;

        gameObject.SetActive(false);
    }

    public static void Show() {
        instance.Show_Instance();
    }


    public static void ToggleShow() {
        instance.ToggleShow_Instance();
    }

    public static bool IsVisible_Static() {
        return instance.IsVisible();
    }

    private bool IsVisible() {
        return gameObject.activeSelf;
    }

    /// <summary>
    /// Visibility comes from activeSelf, so toggling follows the panel's own flag, not its
    /// parents'.
    /// </summary>
    private void ToggleShow_Instance() {
        if (IsVisible()) Hide_Instance();
        else Show_Instance();
    }
}
