/*
 * Main-menu window with a localized thank-you and review request, plus two buttons: open the store
 * review page or quit. Awake centers the panel, fills the texts and builds a two-action CursorMenu
 * whose delegates show or hide each button's background. Update drives the menu each frame, and
 * Show also hides worldLogo.
 */
using UnityEngine;
using UnityEngine.UI;

public class Window_ReviewMessage : MonoBehaviour, IMainMenuWindow {

    private CursorMenu cursorMenu;
    public GameObject worldLogo;
    /// <summary>
    /// Stored so that OnDestroy can unsubscribe the same delegate.
    /// </summary>
    private MyUtils.DelVoid refreshLanguage;

    private void Awake () {
        GetComponent<RectTransform>().anchoredPosition=Vector2.zero;
        refreshLanguage=delegate () {
            transform.Find("OpenSteamPage").Find("Text").GetComponent<Text>().font=Localization.GetFont();
            transform.Find("Quit").Find("Text").GetComponent<Text>().font=Localization.GetFont();
            transform.Find("ReviewTextRelease").GetComponent<Text>().font=Localization.GetFont();
            transform.Find("OpenSteamPage").Find("Text").GetComponent<Text>().text=Localization.GetString(Localization.Key.OpenSteamPage).ToUpper();
            transform.Find("Quit").Find("Text").GetComponent<Text>().text=Localization.GetString(Localization.Key.Menu_Quit).ToUpper();
            // The body is five localized strings joined with blank lines between them.
            transform.Find("ReviewTextRelease").GetComponent<Text>().text=Localization.GetString(Localization.Key.Howdy)+"\n\n"+
            Localization.GetString(Localization.Key.ImTheDeveloper)+
            "\n\n"+
            Localization.GetString(Localization.Key.TheGameWasSignificantlyImproved)+
            "\n\n"+
            Localization.GetString(Localization.Key.SoIdLikeToGiveABigThankYou)+
            "\n\n"+
            Localization.GetString(Localization.Key.ManyThanks);
        };
        refreshLanguage();
        Localization.onChangeLanguage+=refreshLanguage;
        cursorMenu=new CursorMenu();
        
        // Each action takes the button's background-hide and background-show delegates, then its
        // click handler.
        cursorMenu.AddCursorAction(0,
                                   -1,1,-1,-1,
                                   SetBackgroundVisibility("OpenSteamPage",false),
                                   SetBackgroundVisibility("OpenSteamPage",true),
                                   Click_OpenSteamPage);
        
        cursorMenu.AddCursorAction(1,
                                   0,0,-1,-1,
                                   SetBackgroundVisibility("Quit",false),
                                   SetBackgroundVisibility("Quit",true),
                                   Click_Quit);
        
        // Both actions are added before directions are set up and the first action is selected.
        cursorMenu.SetupDirections();
        cursorMenu.SelectFirstAction();
    }

    private void Update () {
        cursorMenu.Update();
    }

    private void OnDestroy () {
        Localization.onChangeLanguage-=refreshLanguage;
    }

    private void Click_OpenSteamPage () {
        // After the analytics event, runInBackground keeps the game updating while the browser has
        // focus, so the 0.5 s timer can still reach Application.Quit.
        Analytics.CustomEvent("mainMenu_Review");
        Application.runInBackground=true;
        Application.OpenURL ("http://store.steampowered.com/recommended/recommendgame/597150");
        FunctionTimer.NewTimer(Application.Quit,0.5f);
    }

    private void Click_Quit () {
        Application.Quit();
    }
    
    /// <summary>
    /// Returns a closure over the name and flag: it plays a bubble tween when showing, an out tween
    /// when hiding, and toggles the button's Background child.
    /// </summary>
    private MyUtils.DelVoid SetBackgroundVisibility (string transformName,bool visibility) {
        return delegate() {
            if (visibility) {
                MyUtils.LeanTweenBubble(transform.Find(transformName).gameObject);
            } else {
                MyUtils.LeanTweenOut(transform.Find(transformName).gameObject);
            }
            transform.Find(transformName).Find("Background").gameObject.SetActive(visibility);
        };
    }
    
    public void Show () {
        gameObject.SetActive(true);
        worldLogo.SetActive(false);
    }
    
    public void Hide () {
        gameObject.SetActive(false);
    }
}
