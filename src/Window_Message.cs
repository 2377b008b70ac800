/*
 * Shows a single modal message box through static calls on the one instance registered in Awake.
 * Show sizes the background and places the continue button from the full text's preferred height,
 * then hands the text to Text_Writer. While the box is visible, Update closes it and runs the
 * stored click callback. It closes either when the player presses Menu_Select or, if an auto-close
 * predicate was given, on the first frame that predicate returns true.
 */
using UnityEngine;
using UnityEngine.UI;

public class Window_Message : MonoBehaviour {

    private static Window_Message instance;

    Text uiText;
    /// <summary>
    /// When non-null, Update polls this each frame instead of waiting for input, and Show hides the
    /// continue button.
    /// </summary>
    MyUtils.DelBool autoClickFunc;
    MyUtils.DelVoid clickFunc;

    private void Awake() {
        instance = this;

        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        uiText = transform.Find("Text").GetComponent<Text>();
        autoClickFunc = null;
        clickFunc = null;
        // Starts hidden, so the GameObject is inactive and Unity delays Start, and with it the
        // onChangeInput subscription, until the first Show.
        Hide_Instance();
    }

    /// <summary>
    /// Returns a closure that sets the Background child of the named child active or inactive; both
    /// lookups happen when the closure runs.
    /// </summary>
    MyUtils.DelVoid SetBackgroundVisibility(string transformName, bool visibility) {
        return () => { transform.Find(transformName).Find("Background").gameObject.SetActive(visibility); };
    }

    void OnChangeInput() {
        transform.Find("Button").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Select);
    }

    private void Start() {
        InputHandler.onChangeInput += OnChangeInput;
    }

    private void OnDestroy() {
        InputHandler.onChangeInput -= OnChangeInput;
    }

    private void Update() {
        if (autoClickFunc == null) {
            if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Select)) {
                // Hiding before the callback lets clickFunc call Show again without the new box
                // being closed afterwards.
                Hide_Instance();
                clickFunc();
            }
        } else {
            if (autoClickFunc()) {
                // Cleared before the callback so that a predicate set by a Show inside clickFunc
                // is not wiped out.
                autoClickFunc = null;
                Hide_Instance();
                clickFunc();
            }
        }
    }

    public static void Show(string text, MyUtils.DelVoid clickFunc, MyUtils.DelBool autoClickFunc = null) {
        instance.Show_Instance(text, clickFunc, autoClickFunc);
    }

    private void Show_Instance(string text, MyUtils.DelVoid clickFunc, MyUtils.DelBool autoClickFunc) {

        // Sets the button sprite directly, because Start and its input-change subscription may not
        // have run yet.
        OnChangeInput();

        gameObject.SetActive(true);

        this.autoClickFunc = autoClickFunc;
        this.clickFunc = clickFunc;

        uiText.font = Localization.GetFont();
        uiText.text = text;

        // The full text is assigned first so the measured height is final; for example, a height
        // of 100 gives a 340 by 150 background and puts the button at (-33, -277).
        float textHeight = LayoutUtility.GetPreferredHeight(transform.Find("Text").GetComponent<RectTransform>());

        transform.Find("Background").GetComponent<RectTransform>().sizeDelta = new Vector2(340, 50 + textHeight);
        transform.Find("Button").GetComponent<RectTransform>().anchoredPosition = new Vector2(-33, -177 - textHeight);
        transform.Find("Button").gameObject.SetActive(autoClickFunc == null);

        // Emptied after measuring and handed to Text_Writer with the full text, so the box already
        // has the size of the finished message.
        uiText.text = string.Empty;
        Text_Writer.ClearWriter(uiText);
        Text_Writer.AddWriter(uiText, text, .02f, true, false, null);
    }

    public static void Hide() {
        instance.Hide_Instance();
    }
    
    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

    public static bool IsVisible_Static() {
        return instance.IsVisible();
    }

    private bool IsVisible() {
        return gameObject.activeSelf;
    }

}
