/*
 * Builds the game's main menu and routes its five entries (play, options, newsletter, credits,
 * quit) to other windows or to a web page. Awake localizes the labels, registers the entries with
 * a CursorMenu that Update drives every frame, and remaps two old keyboard defaults for players
 * whose continue save is old enough. Each entry gets a pair of callbacks that tween its button and
 * toggle its background, plus a click handler. The window registers a handler on the static
 * language-change event and removes it in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeControl;
using Steamworks;
public class Window_MainMenu : MonoBehaviour, IMainMenuWindow
{
    public GameObject window_KeyboardDefaultsChanged;
    private CursorMenu cursorMenu;
    private MyUtils.DelVoid SetFontText;

    /// <summary>
    /// Sets up labels, cursor navigation and the key remap in one pass; the remap comes last so the
    /// notice window opens over a fully built menu.
    /// </summary>
    private void Awake()
    {
        transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        // Kept in a field rather than written inline so the same delegate instance can be both
        // added to and later removed from Localization.onChangeLanguage.
        SetFontText = () =>
        {
            transform.Find("Play").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Options").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Newsletter").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Newsletter").Find("Text2").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Credits").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Quit").Find("Text").GetComponent<Text>().font = Localization.GetFont();

            transform.Find("Play").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Menu_Play).ToUpper();
            transform.Find("Options").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Menu_Options).ToUpper();
            transform.Find("Newsletter").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Menu_Newsletter).ToUpper();
            transform.Find("Newsletter").Find("Text2").GetComponent<Text>().text = Localization.GetString(Localization.Key.NewsletterSignUp);
            transform.Find("Credits").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Menu_Credits).ToUpper();
            transform.Find("Quit").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Menu_Quit).ToUpper();
        };
        // Runs once now for the current language; the subscription below reruns it on every later
        // language change.
        SetFontText();
        // The static event holds this delegate, and through it the window, until OnDestroy removes
        // it.
        Localization.onChangeLanguage += SetFontText;
        cursorMenu = new CursorMenu();
        // The second and third numbers link each entry to the ones before and after it, wrapping
        // from 4 back to 0, so the five entries form a ring in list order.
        cursorMenu.AddCursorAction(0, 4, 1, -1, -1, SetBackgroundVisibility("Play", false), SetBackgroundVisibility("Play", true), Click_Play);
        cursorMenu.AddCursorAction(1, 0, 2, -1, -1, SetBackgroundVisibility("Options", false), SetBackgroundVisibility("Options", true), Click_Options);
        // The newsletter entry has hand-written callbacks because, unlike SetBackgroundVisibility,
        // they also show and hide the extra Text2 line.
        cursorMenu.AddCursorAction(2, 1, 3, -1, -1, () =>
        {
            MyUtils.LeanTweenOut(transform.Find("Newsletter").gameObject);
            transform.Find("Newsletter").Find("Background").gameObject.SetActive(false);
            transform.Find("Newsletter").Find("Text2").gameObject.SetActive(false);
        }, () =>
        {
            MyUtils.LeanTweenBubble(transform.Find("Newsletter").gameObject);
            transform.Find("Newsletter").Find("Background").gameObject.SetActive(true);
            transform.Find("Newsletter").Find("Text2").gameObject.SetActive(true);
        }, Click_Newsletter);
        cursorMenu.AddCursorAction(3, 2, 4, -1, -1, SetBackgroundVisibility("Credits", false), SetBackgroundVisibility("Credits", true), Click_Credits);
        cursorMenu.AddCursorAction(4, 3, 0, -1, -1, SetBackgroundVisibility("Quit", false), SetBackgroundVisibility("Quit", true), Click_Quit);
        // Runs once every entry is registered, then the first entry (Play) is selected.
        cursorMenu.SetupDirections();
        cursorMenu.SelectFirstAction();
        string continueVersion = Save_Load_Handler.GetContinueVersion();
        // A continue version of "-1" skips the remap entirely.
        if (continueVersion != "-1")
        {
            // For saves at version 0.16 or older, Return and Backspace are moved to Space and Z,
            // but only while they still hold those values, so keys the player picked are kept.
            if (GameHandler.IsOldOrEqualVersion(continueVersion, "0.16"))
            {
                if (Options.K_Menu_Select == KeyCode.Return)
                {
                    Options.K_Menu_Select = KeyCode.Space;
                }
                if (Options.K_Menu_Back == KeyCode.Backspace)
                {
                    Options.K_Menu_Back = KeyCode.Z;
                }
                // Saves the options, tells listeners the input changed so button prompts refresh,
                // and opens the notice window.
                Options.Save(true);
                InputHandler.TriggerOnChangeInput();
                window_KeyboardDefaultsChanged.SetActive(true);
            }
        }
    }

    private void OnDestroy()
    {
        // Without this, a later language change would run SetFontText against this destroyed
        // window.
        Localization.onChangeLanguage -= SetFontText;
    }

    private void Update()
    {
        cursorMenu.Update();
    }

    private void Click_Play()
    {
        MainMenuHandler.ActiveWindow_Static(MainMenuHandler.WindowType.Play);
    }

    /// <summary>
    /// Logs an analytics event, then opens the newsletter page in the Steam overlay instead of
    /// leaving the game.
    /// </summary>
    private void Click_Newsletter()
    {
        Analytics.CustomEvent("mainMenu_Newsletter");
        SteamFriends.ActivateGameOverlayToWebPage("http://www.game-site.example/newsletter.html");
    }

    private void Click_Credits()
    {
        Analytics.CustomEvent("mainMenu_Credits");
        MainMenuHandler.ActiveWindow_Static(MainMenuHandler.WindowType.Credits);
    }

    private void Click_Options()
    {
        MainMenuHandler.ActiveWindow_Static(MainMenuHandler.WindowType.Options);
    }

    /// <summary>
    /// Hides the menu while the yes/no dialog is up; Yes moves to the review-message window and No
    /// shows the menu again.
    /// </summary>
    private void Click_Quit()
    {
        gameObject.SetActive(false);
        Window_QuestionDialog.Show(
            Localization.GetString(Localization.Key.QuitQuestion),
            Window_QuestionDialog.Buttons.YesNo,
            () =>
            {
                MainMenuHandler.ActiveWindow_Static(MainMenuHandler.WindowType.ReviewMessage);
            }, ()=>
            {
                gameObject.SetActive(true);
            }, 1);
    }

    /// <summary>
    /// Returns a closure rather than acting at once, so CursorMenu can run it whenever the entry's
    /// state changes; the child is looked up by name on every call.
    /// </summary>
    private MyUtils.DelVoid SetBackgroundVisibility(string transformName, bool visibility)
    {
        return () =>
        {
            if (visibility)
            {
                MyUtils.LeanTweenBubble(transform.Find(transformName).gameObject);
            }
            else
            {
                MyUtils.LeanTweenOut(transform.Find(transformName).gameObject);
            }

            transform.Find(transformName).Find("Background").gameObject.SetActive(visibility);
        };
    }

    /// <summary>
    /// Show and Hide only toggle the GameObject; all setup stays in Awake.
    /// </summary>
    public void Show()
    {
        transform.gameObject.SetActive(true);
    }

    public void Hide()
    {
        transform.gameObject.SetActive(false);
    }
}
