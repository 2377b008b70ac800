/*
 * Shows a one-button OK dialog with a text line and an optional callback. It is driven by a
 * CursorMenu holding a single action whose highlight is the OK button's Background child. Awake
 * registers the instance, localizes the button, and hides the dialog. Show sets the text and
 * callback and reselects OK. Confirming runs the callback and then hides the dialog.
 */
using UnityEngine;
using UnityEngine.UI;

public class Window_InfoDialog : MonoBehaviour {

    private static Window_InfoDialog instance;

    private CursorMenu cursorMenu;
    private MyUtils.DelVoid clickFunc;
    private MyUtils.DelVoid localizationFunc;

    private Text uiText;

    private void Awake() {
        instance = this;

        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        localizationFunc = () => {
            transform.Find("Ok").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Ok").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Ok).ToUpper();
        };
        localizationFunc();
        Localization.onChangeLanguage += localizationFunc;

        cursorMenu = new CursorMenu();
        // A single action with id 0 and -1 for all four neighbour links. Its callbacks hide the
        // highlight, show it, and handle the click.
        cursorMenu.AddCursorAction(0, -1, -1, -1, -1, SetBackgroundVisibility("Ok", false), SetBackgroundVisibility("Ok", true), Click_Ok);
        cursorMenu.SetupDirections();
        cursorMenu.SelectFirstAction();

        uiText = transform.Find("Text").GetComponent<Text>();

        Hide_Instance();
    }

    private MyUtils.DelVoid SetBackgroundVisibility(string transformName, bool visibility) {
        return () => {
            transform.Find(transformName).Find("Background").gameObject.SetActive(visibility);
        };
    }

    void Click_Ok() {
        // The callback runs before the hide. Each Show replaces the stored callback, and null
        // means the click only closes the dialog.
        if (clickFunc != null) {
            clickFunc();
        }
        Hide_Instance();
    }

    private void Update() {
        cursorMenu.Update();
    }

    private void OnDestroy() {
        if (localizationFunc != null) {
            Localization.onChangeLanguage -= localizationFunc;
        }
    }

    private void Show_Instance(string text, MyUtils.DelVoid clickFunc) {
        gameObject.SetActive(true);
        uiText.font = Localization.GetFont();
        uiText.text = text;
        // Reselecting on each show puts the highlight back on OK.
        cursorMenu.SelectFirstAction();
        this.clickFunc = clickFunc;
    }

    public static void Hide() {
        instance.Hide_Instance();
    }

    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

    public static void Show(string text, MyUtils.DelVoid clickFunc) {
        instance.Show_Instance(text, clickFunc);
    }

    public static bool IsVisible_Static() {
        return instance.IsVisible();
    }

    private bool IsVisible() {
        return gameObject.activeSelf;
    }

}
