using UnityEngine;
using UnityEngine.UI;

/*
 * Window that tells player to press any button to navigate Main Menu
 * */
public class Window_PressAnyButton : MonoBehaviour, IMainMenuWindow {

    /*
     * Function called at setup
     * */
    private void Awake() {
        // Until the main menu handler has initialised, the window skips all setup, so no language
        // or blink subscriptions are made on that pass.
        if(!MainMenuHandler.alreadyInit) {
            return;
        }

        transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        // The key sprite is fetched once here and is not refreshed when bindings change; only the
        // Icon is refreshed in OnChangeInput.
        transform.Find("Key").GetComponent<Image>().sprite = SpriteHolder.GetSprite(Options.K_Menu_Select);

        //Set Text
        MyUtils.DelVoid func = delegate () {
            transform.Find("TextContainer").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("TextContainer").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Menu_PressToBegin_1).ToUpper() + " " + Localization.GetString(Localization.Key.Menu_PressToBegin_2).ToUpper();
            // Runs after the text is set, so the icon is placed against the new string rather than
            // the old one.
            Localization.LocateTransformInTextPosition(transform.Find("TextContainer").Find("Text"), transform.Find("TextContainer").Find("Icon"), true);
        };
        func();
        //Keep track of when the language is changed and update accordingly
        changeLanguageFunc = func;
        Localization.onChangeLanguage += func;

        //Blink scale animation
        FunctionPeriodic.NewFunc(delegate () {
            LeanTween.scale(transform.Find("TextContainer").gameObject, new Vector3(1f, 1.8f), 0.05f).setEase(LeanTweenType.easeOutExpo);
            // The three tweens are chained by delays of 0, 0.05 and 0.1 seconds, giving a 0.2
            // second squash-and-settle per blink.
            LeanTween.scale(transform.Find("TextContainer").gameObject, new Vector3(1.2f, 1.4f), 0.05f).setEase(LeanTweenType.easeInOutSine).setDelay(0.05f);
            LeanTween.scale(transform.Find("TextContainer").gameObject, new Vector3(1f, 1f), 0.1f).setEase(LeanTweenType.easeInOutSine).setDelay(0.1f);
        }, delegate () {
            // Returning false each tick means the blink repeats every second for as long as
            // FunctionPeriodic keeps calling it.
            return false;
        }, 1f);

        FunctionTimer.NewFunc(delegate () {
            return;
        }, 0.1f);

    }

    /*
     * Function called when current bindings are changed
     * */
    private void OnChangeInput() {
        transform.Find("TextContainer").Find("Icon").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Select);
    }

    /*
     * Function called at first frame
     * */
    private void Start() {
        //Subscribe function to delegate that triggers whenever the current bindings are changed - so we can update them accordingly
        InputHandler.onChangeInput += OnChangeInput;
        OnChangeInput();
        //Skip to MainMenu if need be
        if(skipToMainMenu) {
            // skipToMainMenu is static, so it is true on every Start after the first and the
            // prompt goes straight to the main menu.
            LoadMainMenu();
        }
        skipToMainMenu = true;
    }

    /*
     * Update is called once per frame
     * */
    void Update() {
        //press select button to start
        if(InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Select)) {
            LoadMainMenu();
        }
    }

    /*
     * Function that will activate the MainMenu
     * */
    private void LoadMainMenu() {
        MainMenuHandler.ActiveWindow_Static(MainMenuHandler.WindowType.Main);
        CalneVelWidget.carouselActive = true;
        Window_WorkshopShowcase.Show();
    }
    public void Show() {
        transform.gameObject.SetActive(true);
    }

    public void Hide() {
        transform.gameObject.SetActive(false);
        // Resets the widget's anchored position to zero on each hide.
        widget.anchoredPosition = Vector2.zero;
    }

    private void OnDestroy() {
        if(changeLanguageFunc != null) {
            Localization.onChangeLanguage -= changeLanguageFunc;
        }
        InputHandler.onChangeInput -= OnChangeInput;
    }

    public RectTransform widget;
    private static bool skipToMainMenu = false;
    private MyUtils.DelVoid changeLanguageFunc;
}
