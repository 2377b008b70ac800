using UnityEngine;
using UnityEngine.UI;

/*
 * Window that will bring about a question. The window will deliver one of two callbacks depending
 * on if the player picks Yes or No
 * */
public class Window_QuestionDialog : MonoBehaviour {

    /*
     * Enum of the buttons to choose from
     * */
    public enum Buttons{ YesNo, OkCancel };

    private static Window_QuestionDialog instance;

    private CursorMenu cursorMenu;
    private MyUtils.DelVoid yesFunc;
    private MyUtils.DelVoid noFunc;
    private Text uiText;

    /*
     * Function called at setup
     * */
    private void Awake() {
        // The last window to wake becomes the target of every static call, so only one dialog
        // should exist.
        instance = this;
        transform.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;

        //Initiate the cursor menu for this window
        cursorMenu = new CursorMenu();
        // Arguments 0 and 1 are the indices, and the four numbers after them are neighbour indices
        // with -1 meaning none; Yes links to index 1 and No back to index 0.
        cursorMenu.AddCursorAction(0, -1, -1, -1, 1, SetBackgroundVisibility("Yes", false), SetBackgroundVisibility("Yes", true), Click_Yes);
        cursorMenu.AddCursorAction(1, -1, -1, 0, -1, SetBackgroundVisibility("No", false), SetBackgroundVisibility("No", true), Click_No);
        cursorMenu.SetupDirections();
        // Selection is made before Hide_Instance deactivates the object, so the cursor menu starts
        // in a known state.
        cursorMenu.SelectFirstAction();

        uiText = transform.Find("Text").GetComponent<Text>();

        // The dialog stays hidden until Show is called; the static methods assume Awake has run,
        // or instance is null.
        Hide_Instance();
    }

    /*
     * Function that returns a delegate that sets the visibility of either of the two buttons
     * */
    private MyUtils.DelVoid SetBackgroundVisibility(string transformName, bool visibility) {
        return delegate () {
            transform.Find(transformName).Find("Background").gameObject.SetActive(visibility);

        };
    }

    /*
     * Function called whenever the Yes-Button is selected - or triggered - depending on input method
     * */
    private void Click_Yes() {
        // The dialog hides before the callback runs, so a callback that calls Show again leaves
        // the new dialog visible.
        Hide_Instance();
        if(yesFunc != null) {
            yesFunc();
        }
    }

    /*
     * Function called whenever the No-Button is selected - or triggered - depending on input method
     * */
    private void Click_No() {
        Hide_Instance();
        if(noFunc != null) {
            noFunc();
        }
    }

    /*
     * Update is called once per frame
     * */
    void Update() {
        //Update cursor
        cursorMenu.Update();
    }

    /*
     * API function to show Window
     * */
    private void Show_Instance(string text, Buttons buttons, MyUtils.DelVoid yesFunc, MyUtils.DelVoid noFunc, int defaultSelectedIndex = 0) {
        // Activated first so the Find lookups and the cursor selection below operate on a live
        // hierarchy.
        gameObject.SetActive(true);

        transform.Find("Yes").Find("Text").GetComponent<Text>().font = Localization.GetFont();
        transform.Find("No").Find("Text").GetComponent<Text>().font = Localization.GetFont();

        switch(buttons) {
            case Buttons.YesNo:
                transform.Find("Yes").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Yes).ToUpper();
                transform.Find("No").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.No).ToUpper();
            break;
            case Buttons.OkCancel:
                transform.Find("Yes").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Ok).ToUpper();
                transform.Find("No").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Cancel).ToUpper();
            break;
        }

        uiText.font = Localization.GetFont();
        uiText.text = text;

        // The default index must be 0 (Yes) or 1 (No), the only actions registered.
        cursorMenu.SelectActionIndex(defaultSelectedIndex);

        // Callbacks are stored last and replace any earlier pair, so only the most recent Show's
        // callbacks can fire.
        this.yesFunc = yesFunc;
        this.noFunc = noFunc;
    }

    /*
     * API function to hide Window
     * */
    public static void Hide() {
        instance.Hide_Instance();
    }


    /*
     * Instance EF to hide Window
     * */
    private void Hide_Instance () {
        gameObject.SetActive(false);
    }

    /*
     * API function to show Window
     * */
    public static void Show(string text, Buttons buttons, MyUtils.DelVoid yesFunc, MyUtils.DelVoid noFunc, int defaultSelectedIndex = 0) {
        instance.Show_Instance(text, buttons, yesFunc, noFunc, defaultSelectedIndex);
    }

    /*
     * API function that returns if the window is visible
     * */
    public static bool IsVisible_Static() {
        return instance.IsVisible();
    }

    /*
     * Function that returns if the window is visible
     * */
    private bool IsVisible() {
        return gameObject.activeSelf;
    }
}
