/*
 * Game-over results window for the SuperSelf challenge. Awake registers the scene's single
 * instance, builds a three-entry cursor menu (Upgrades, Retry, Exit) and hides the window. The
 * static Show call then fills in localized labels, the time, the stats, the leaderboard text, the
 * medal and the upgrade-token count, and plays the entry effects. Menu picks go to upgrades,
 * restart the challenge, or load the "Challenges" scene. The static Show and IsVisible use the
 * instance field without a null check, so Awake must have passed its Overmap check first.
 * UpdateLeaderboardString can arrive after the window is open and replaces only the leaderboard
 * text.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using myNameSpace;

/*
 * Visible when the game is over
 * */
public class Window_Challenge_SuperSelf_GameOver : MonoBehaviour {


    /// <summary>
    /// Assigned in Awake only after the Overmap init check passes; until then every static member
    /// sees null.
    /// </summary>
    public static Window_Challenge_SuperSelf_GameOver instance;

    //Cursor Menu
    private CursorMenu cursorMenu;

    /*
     * Awake
     * */
    private void Awake() {

        // Without Overmap initialisation Awake returns before anything is set up, so instance and
        // cursorMenu stay unassigned for this object.
        if (!Overmap.AlreadyRanInit()) {
            return;
        }

        instance = this;

        // Centres the window on its parent regardless of where it was placed in the editor.
        this.transform.localPosition = Vector3.zero;

        // Entry 0 is Upgrades. In each entry the fourth and fifth arguments hold the previous and
        // next entry indices, chaining 0↔1↔2 with -1 at both ends. The two SetBackgroundVisibility
        // delegates hide and show that button's background.
        cursorMenu = new CursorMenu();
        /*Add Cursor Actions*/
        cursorMenu.AddCursorAction
        (0, -1, -1, -1, 1,
         SetBackgroundVisibility("BtnUpgrades", false), SetBackgroundVisibility("BtnUpgrades", true),
         new MyUtils.DelVoid(Click_Upgrades));
        // Entry 1 (Retry) links back to 0 and forward to 2; it is the entry selected by default
        // below.
        cursorMenu.AddCursorAction
        (1, -1, -1, 0, 2,
         SetBackgroundVisibility("BtnRetry", false), SetBackgroundVisibility("BtnRetry", true),
         new MyUtils.DelVoid(Click_Retry));
        // Entry 2 (Exit) links back to 1 and has no next entry (-1).
        cursorMenu.AddCursorAction
        (2, -1, -1, 1, -1,
         SetBackgroundVisibility("BtnExit", false), SetBackgroundVisibility("BtnExit", true),
         new MyUtils.DelVoid(Click_Exit));
        /*Setup Cursor Directions*/
        cursorMenu.SetupDirections();
        //Start with option "Retry" selected
        cursorMenu.SelectActionIndex(1);

        //So cursorMenu doesn't get invoked when starting the game
        Hide_Instance();
    }


    private void OnChangeInput() { }
    /*
     * Start
     * */
    private void Start() {

        // Pairs with the unsubscribe in OnDestroy so the static event does not keep calling a
        // destroyed window.
        InputHandler.onChangeInput += OnChangeInput;
    }

    private void OnDestroy() {
        InputHandler.onChangeInput -= OnChangeInput;
    }

    /*
	 * Update
	 * */
    private void Update() {

        // Update cursorMenu
        cursorMenu.Update();
    }

    /*
     * Button Upgrades
     * */
    private void Click_Upgrades() {

        // Opens the challenges scene directly on the upgrades screen for the SuperSelf challenge.
        ChallengesScene.LoadStraightIntoUpgrades(ChallengesMode.Challenge.SuperSelf);
    }

    /*
     * Button Retry
     * */
    private void Click_Retry() {

        // Restarts the same challenge through its game mode rather than reloading a scene.
        GameMode_Challenge_SuperSelf.BeginGame();
    }

    /*
     * Button Exit
     * */
    private void Click_Exit() {

        // Leaves to the scene named "Challenges" through Loader.
        Loader.Load("Challenges");
    }


    /*
     * SetBackgroundVisibility
     * */
    private MyUtils.DelVoid SetBackgroundVisibility(string transformName, bool visibility) {

        // Builds and returns a delegate instead of changing visibility now; the cursor menu calls
        // it later when the selection moves.
        return MyUtils.SetBackgroundVisibility(this.transform, transformName, visibility);
    }


    /*
     * Update Leaderboard String
     * */
    private void UpdateLeaderboardString_Instance(string leaderboardString) {

        // Reached both from Show_Instance and from the static UpdateLeaderboardString, so the text
        // can be replaced while the window is already open.
        this.transform.Find("Leaderboards").GetComponent<Text>().text = leaderboardString;
    }

    /*
	 * Show the Window
     * Set Time Value
	 * */
    private void Show_Instance(float time, bool newPersonalBest, string leaderboardString, Sprite medalSprite, int superSelfCount, int unitsKilled, int highestHitCounterTotal, int pickupsGrabbed, int arrowsDodged, int addUpgradeTokens) {

        //Setup Input Mode
        OnChangeInput();

        //Set gameObject active
        this.gameObject.SetActive(true);

        // Plays before the Victory sound played later in Show_Instance.
        Sound_Manager.PlaySound(Sound.Open_Map);


        //Apply Font
        this.transform.Find("TitleText").GetComponent<Text>().font = Localization.GetFont();
        // Fonts and strings are fetched again on every Show, so a language change made since the
        // previous showing takes effect.
        this.transform.Find("NewPersonalBest").GetComponent<Text>().font = Localization.GetFont();
        this.transform.Find("TotalStats").Find("Label_SuperSelfCount").GetComponent<Text>().font = Localization.GetFont();
        this.transform.Find("TotalStats").Find("Label_Kills").GetComponent<Text>().font = Localization.GetFont();
        this.transform.Find("TotalStats").Find("Label_HighestHitCounter").GetComponent<Text>().font = Localization.GetFont();
        this.transform.Find("TotalStats").Find("Label_PickupsGrabbed").GetComponent<Text>().font = Localization.GetFont();
        this.transform.Find("TotalStats").Find("Label_ArrowsDodged").GetComponent<Text>().font = Localization.GetFont();


        //Assign Strings
        this.transform.Find("TitleText").GetComponent<Text>().text = Localization.GetString(Localization.Key.ChallengeComplete).ToUpper();
        this.transform.Find("NewPersonalBest").GetComponent<Text>().text = Localization.GetString(Localization.Key.NewPersonalBest).ToUpper();
        this.transform.Find("TotalStats").Find("Label_SuperSelfCount").GetComponent<Text>().text = Localization.GetString(Localization.Key.SuperSelfCount);
        this.transform.Find("TotalStats").Find("Label_Kills").GetComponent<Text>().text = Localization.GetString(Localization.Key.UnitsKilled);
        this.transform.Find("TotalStats").Find("Label_HighestHitCounter").GetComponent<Text>().text = Localization.GetString(Localization.Key.HighestHitCounter);
        this.transform.Find("TotalStats").Find("Label_PickupsGrabbed").GetComponent<Text>().text = Localization.GetString(Localization.Key.Powerups);
        this.transform.Find("TotalStats").Find("Label_ArrowsDodged").GetComponent<Text>().text = Localization.GetString(Localization.Key.ArrowsDodged);

        //Apply Fonts
        this.transform.Find("BtnUpgrades").Find("Text").GetComponent<Text>().font = Localization.GetFont();
        this.transform.Find("BtnRetry").Find("Text").GetComponent<Text>().font = Localization.GetFont();
        this.transform.Find("BtnExit").Find("Text").GetComponent<Text>().font = Localization.GetFont();

        //Assign Strings
        this.transform.Find("BtnUpgrades").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Upgrades).ToUpper();
        this.transform.Find("BtnRetry").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Retry).ToUpper();
        this.transform.Find("BtnExit").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Exit).ToUpper();

        //New Personal Best?
        if (newPersonalBest) {
            //Show "New Personal Best"
            this.transform.Find("NewPersonalBest").gameObject.SetActive(true);
        }
        else {
            //Hide "New Personal Best"
            this.transform.Find("NewPersonalBest").gameObject.SetActive(false);
        }

        //Assign Time Text
        this.transform.Find("Time").GetComponent<Text>().text = MyUtils.GetTimeHMS(time);

        //Assign Leaderboard String
        UpdateLeaderboardString_Instance(leaderboardString);

        //Assign "x upgrade token(s) gained + text"
        this.transform.Find("UpgradeTokenText").GetComponent<Text>().text = "+" + addUpgradeTokens;

        //Show or hide "medal or empty medal"
        Image img_completeMedal = this.transform.Find("Medal").GetComponent<Image>();
        /*Assign sprite (or empty)*/
        img_completeMedal.sprite = medalSprite;
        // The colour is set to transparent without a medal and back to opaque with one.
        if (medalSprite == null) {
            /*Hide sprite (multiply alpha by 0)*/
            img_completeMedal.color = new Color(1, 1, 1, 0);
        } else {
            img_completeMedal.color = new Color(1, 1, 1, 1);
        }

        //Assign Stats
        Transform obj_totalStats = this.transform.Find("TotalStats");
        // Each integer stat becomes text by concatenating it onto an empty string.
        obj_totalStats.Find("SuperSelfCount").GetComponent<Text>().text = "" + superSelfCount;
        obj_totalStats.Find("Kills").GetComponent<Text>().text = "" + unitsKilled;
        obj_totalStats.Find("HighestHitCounter").GetComponent<Text>().text = "" + highestHitCounterTotal;
        obj_totalStats.Find("PickupsGrabbed").GetComponent<Text>().text = "" + pickupsGrabbed;
        obj_totalStats.Find("ArrowsDodged").GetComponent<Text>().text = "" + arrowsDodged;

        //Stop Player Sounds
        Player.StopSoundFootsteps();
        //Play Victory Sound
        Sound_Manager.PlaySound(Sound.Victory);


        //FX
        Text txt_titleText = this.transform.Find("TitleText").GetComponent<Text>();
        // GetColor255 takes 0–255 channels. The title is reset to white on each show and, after a
        // 0.5 s delay, tweens to this blue over 0.5 s, finishing 1.0 s after Show.
        Color completeColor = MyUtils.GetColor255(0, 149, 255, 255);
        txt_titleText.color = MyUtils.GetColor255(255, 255, 255, 255);
        LeanTween.textColor(txt_titleText.GetComponent<RectTransform>(), completeColor, 0.5f).setDelay(0.5f);

        // Squash-and-stretch bounce: the first 0.03 s go to (1, 1.30) and the next 0.03 s to
        // (1.30, 1.15). From 0.06 s the scale eases back to (1, 1), ending at 0.16 s.
        LeanTween.scale(this.gameObject, new Vector3(1f, 1.30f), 0.03f).setEase(LeanTweenType.linear);
        LeanTween.scale(this.gameObject, new Vector3(1.30f, 1.15f), 0.03f).setEase(LeanTweenType.linear).setDelay(0.03f);
        LeanTween.scale(this.gameObject, new Vector3(1f, 1f), 0.1f).setEase(LeanTweenType.easeOutQuint).setDelay(0.06f);

        // A white flash panel is sized 15 units wider and taller than Background. It stays opaque
        // for 0.1 s, then fades to transparent over 0.3 s, so it is gone 0.4 s after Show.
        this.transform.Find("BackgroundWhite").gameObject.SetActive(true);
        this.transform.Find("BackgroundWhite").GetComponent<RectTransform>().sizeDelta = this.transform.Find("Background").GetComponent<RectTransform>().sizeDelta + new Vector2(15, 15);
        Color transColor = new Color(1, 1, 1, 0);
        Color visibleColor = new Color(1, 1, 1, 1);
        LeanTween.value(this.gameObject, visibleColor, transColor, 0.3f).setDelay(0.1f).setOnUpdateColor((Color c) => {
            // The child is looked up again on every tween update rather than cached.
            this.transform.Find("BackgroundWhite").GetComponent<Image>().color = c;
        });




        //SetupBackgroundGlow So it moves together with the case!
        SetupBackgroundGlow();


        SpawnConfetti();



        /*After 0.8s, able to use the cursorMenu*/
        cursorMenu.active = false;
        // Input is ignored for the first 0.8 s, while the scale bounce and flash play.
        FunctionTimer.NewFunc(() => {
            cursorMenu.active = true;
        }, .8f);
    }


    /*
     * Spawn Confetti
     * */
    private void SpawnConfetti() {

        Window_Confetti.Show();
    }

    /*
     * Setup Background Glow
     * */
    private void SetupBackgroundGlow() {

        // The glow container is 130 units wider and 135 taller than Background, so the glows
        // extend past the panel edges.
        transform.Find("BackgroundGlow").gameObject.SetActive(true);
        transform.Find("BackgroundGlow").GetComponent<RectTransform>().sizeDelta = transform.Find("Background").GetComponent<RectTransform>().sizeDelta + new Vector2(130f, 135f);

        // Eight glows in four pairs; both members of a pair share a path and rotation range. The
        // second member is offset by 1.5 s, half the 3 s period, so the pair alternates instead of
        // pulsing together.
        SetupBackgroundGlowSingle(transform.Find("BackgroundGlow").Find("Glow_1"), 0f, new Vector2(231.0f, -96.0f), new Vector2(305.0f, -149.0f), 60f, 30f);
        SetupBackgroundGlowSingle(transform.Find("BackgroundGlow").Find("Glow_2"), 1.5f, new Vector2(231.0f, -96.0f), new Vector2(305.0f, -149.0f), 60f, 30f);
        SetupBackgroundGlowSingle(transform.Find("BackgroundGlow").Find("Glow_3"), 0f, new Vector2(-307.0f, -156.0f), new Vector2(-257.0f, -93.0f), 150f, 120f);
        SetupBackgroundGlowSingle(transform.Find("BackgroundGlow").Find("Glow_4"), 1.5f, new Vector2(-307.0f, -156.0f), new Vector2(-257.0f, -93.0f), 150f, 120f);
        SetupBackgroundGlowSingle(transform.Find("BackgroundGlow").Find("Glow_5"), 0f, new Vector2(305f, 143f), new Vector2(262f, 95f), 330f, 300f);
        SetupBackgroundGlowSingle(transform.Find("BackgroundGlow").Find("Glow_6"), 1.5f, new Vector2(305f, 143f), new Vector2(262f, 95f), 330f, 300f);
        SetupBackgroundGlowSingle(transform.Find("BackgroundGlow").Find("Glow_7"), 0f, new Vector2(-255f, 95f), new Vector2(-309f, 143f), 250f, 220f);
        SetupBackgroundGlowSingle(transform.Find("BackgroundGlow").Find("Glow_8"), 1.5f, new Vector2(-255f, 95f), new Vector2(-309f, 143f), 250f, 220f);
    }

    /*
     * Setup Background Glow Single
     * */
    private void SetupBackgroundGlowSingle(Transform glow, float skipTimerTo, Vector2 posStart, Vector2 posEnd, float angleStart, float angleEnd) {

        // euler and color are captured by the tween lambdas and reused every cycle; only color's
        // alpha changes, keeping the Image's own RGB.
        Vector3 euler = Vector3.zero;
        Color color = glow.GetComponent<Image>().color;
        RectTransform rectTransform = glow.GetComponent<RectTransform>();

        // Each 3 s cycle moves posStart→posEnd and rotates angleStart→angleEnd over 2 s. Alpha
        // fades 0→1 over 0.8 s, then 1→0 from 1.2 s to 2.0 s, leaving the glow invisible for the
        // last second.
        FunctionPeriodic funcPeriodic = FunctionPeriodic.NewFunc(() => {

            LeanTween.value(gameObject, posStart, posEnd, 2f).setOnUpdateVector2((Vector2 vec) => {
                rectTransform.anchoredPosition = vec;
            });
            LeanTween.value(gameObject, angleStart, angleEnd, 2f).setOnUpdate((float _f) => {
                euler.z = _f;
                glow.localEulerAngles = euler;
            });
            LeanTween.value(gameObject, 0f, 1f, 0.8f).setOnUpdate((float _f) => {
                color.a = _f;
                glow.GetComponent<Image>().color = color;
            });
            LeanTween.value(gameObject, 1f, 0f, 0.8f).setDelay(1.2f).setOnUpdate((float _f) => {
                color.a = _f;
                glow.GetComponent<Image>().color = color;
            });
        }, null, 3f);

        // Applies the phase offset (0 or 1.5 s) chosen in SetupBackgroundGlow.
        funcPeriodic.SkipTimerTo(skipTimerTo);
    }

    /*
	 * Hide the Window
	 * */
    private void Hide_Instance() {

        this.gameObject.SetActive(false);
    }


    /*
     * Static version
     * */
    public static void Show(float time, bool newPersonalBest, string leaderboardsString, Sprite medalSprite, int superSelfCount, int unitsKilled, int highestHitCounterTotal, int pickupsGrabbed, int arrowsDodged, int addUpgradeTokens) {
        //Load instance
        instance.Show_Instance(time, newPersonalBest, leaderboardsString, medalSprite, superSelfCount, unitsKilled, highestHitCounterTotal, pickupsGrabbed, arrowsDodged, addUpgradeTokens);
    }
    /*
     * is visible
     * */
    public static bool IsVisible() {
        // activeSelf reads this object's own flag; a hidden parent does not make this return
        // false.
        return instance.gameObject.activeSelf;
    }
    /*
     * Update Leaderboard String
     * */
    public static void UpdateLeaderboardString(string leaderboardString) {

        // Unlike Show and IsVisible, this tolerates a missing instance and then does nothing.
        if (instance != null) {
            //Load instance
            instance.UpdateLeaderboardString_Instance(leaderboardString);
        }
    }
}
