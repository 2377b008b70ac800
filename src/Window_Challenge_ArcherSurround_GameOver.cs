/*
 * Results panel for the ArcherSurround challenge. After overmap initialisation, Awake builds a
 * three-entry CursorMenu for Upgrades, Retry and Exit, selects Retry and hides the panel. Show
 * fills the localized labels, score, stats, medal and leaderboard text, plays sounds, runs title,
 * scale, flash and looping glow animations, spawns confetti, and ignores menu input for 0.8
 * seconds. The selected entry's click method leaves for the upgrades screen, restarts the
 * challenge or loads the Challenges scene. UpdateLeaderboardString can replace the leaderboard
 * text later and does nothing when there is no instance.
 */
using UnityEngine;
using UnityEngine.UI;
using myNameSpace;
using System;

public class Window_Challenge_ArcherSurround_GameOver : MonoBehaviour {

    /// <summary>
    /// Set only when Awake gets past the overmap initialisation check; the static Show and
    /// IsVisible read it without a null check.
    /// </summary>
    public static Window_Challenge_ArcherSurround_GameOver instance;

    private CursorMenu cursorMenu;

    private void Awake() {
        // Before overmap initialisation no instance is registered, no menu is built and the panel
        // stays in its scene state.
        if (!Overmap.AlreadyRanInit()) return;
        instance = this;
        transform.localPosition = Vector3.zero;

        cursorMenu = new CursorMenu();
        // Each entry gets its index, four link slots that hold the other entries' indices 0 to 2
        // or -1, one delegate that hides and one that shows its button's background, and the click
        // action.
        cursorMenu.AddCursorAction(0, -1, -1, -1, 1, SetBackgroundVisibility("BtnUpgrades", false), SetBackgroundVisibility("BtnUpgrades", true), () => { Click_Upgrades(); });
        cursorMenu.AddCursorAction(1, -1, -1, 0, 2, SetBackgroundVisibility("BtnRetry", false), SetBackgroundVisibility("BtnRetry", true), () => { Click_Retry(); });
        cursorMenu.AddCursorAction(2, -1, -1, 1, -1, SetBackgroundVisibility("BtnExit", false), SetBackgroundVisibility("BtnExit", true), () => { Click_Exit(); });
        // Called after all three entries are added, so the index links can be resolved.
        cursorMenu.SetupDirections();

        // The panel opens with Retry (index 1) selected.
        cursorMenu.SelectActionIndex(1);

        Hide_Instance();
    }

    private void OnChangeInput() {
    }

    private void Start() {
        InputHandler.onChangeInput += OnChangeInput;
    }

    private void OnDestroy() {
        InputHandler.onChangeInput -= OnChangeInput;
    }

    // Update is called once per frame
    private void Update() {
        // The menu is driven only while the panel is active, because Unity does not call Update on
        // an inactive object.
        cursorMenu.Update();
    }

    private void Click_Upgrades() {
        ChallengesScene.LoadStraightIntoUpgrades(ChallengesMode.Challenge.ArcherSurround);
    }

    private void Click_Retry() {
        GameMode_Challenge_ArcherSurround.BeginGame();
    }

    private void Click_Exit() {
        Loader.Load("Challenges");
    }

    /// <summary>
    /// Returns a deferred delegate rather than changing visibility now; CursorMenu calls it when
    /// its entry's state changes.
    /// </summary>
    private MyUtils.DelVoid SetBackgroundVisibility(string transformName, bool visibility) {
        return MyUtils.SetBackgroundVisibility(transform, transformName, visibility);
    }

    private void UpdateLeaderboardString_Instance(string leaderboardString) {
        transform.Find("Leaderboards").GetComponent<Text>().text = leaderboardString;
    }


    private void Show_Instance(int arrowsDodged, bool newPersonalBest, string leaderboardString, Sprite medalSprite, int addUpgradeTokens, int boltsFired, int knightsKilled, int shieldsDeployed, int highestHitCounter) {
        OnChangeInput();
        gameObject.SetActive(true);
        Sound_Manager.PlaySound(Sound.Open_Map);
        // Setup fonts
        transform.Find("TitleText").GetComponent<Text>().font = Localization.GetFont();
        transform.Find("NewPersonalBest").GetComponent<Text>().font = Localization.GetFont();
        transform.Find("TotalStats").Find("Label_BoltsFired").GetComponent<Text>().font = Localization.GetFont();
        transform.Find("TotalStats").Find("Label_KnightsKilled").GetComponent<Text>().font = Localization.GetFont();
        transform.Find("TotalStats").Find("Label_ShieldsDeployed").GetComponent<Text>().font = Localization.GetFont();
        transform.Find("TotalStats").Find("Label_HighestHitCounter").GetComponent<Text>().font = Localization.GetFont();


        transform.Find("TitleText").GetComponent<Text>().text = Localization.GetString(Localization.Key.ChallengeComplete).ToUpper();
        transform.Find("NewPersonalBest").GetComponent<Text>().text = Localization.GetString(Localization.Key.NewPersonalBest).ToUpper();
        transform.Find("TotalStats").Find("Label_BoltsFired").GetComponent<Text>().text = Localization.GetString(Localization.Key.BoltsFired);
        transform.Find("TotalStats").Find("Label_KnightsKilled").GetComponent<Text>().text = Localization.GetString(Localization.Key.KnightsKilled);
        transform.Find("TotalStats").Find("Label_ShieldsDeployed").GetComponent<Text>().text = Localization.GetString(Localization.Key.ShieldsDeployed);
        transform.Find("TotalStats").Find("Label_HighestHitCounter").GetComponent<Text>().text = Localization.GetString(Localization.Key.HighestHitCounter);

        transform.Find("BtnUpgrades").Find("Text").GetComponent<Text>().font = Localization.GetFont();
        transform.Find("BtnRetry").Find("Text").GetComponent<Text>().font = Localization.GetFont();
        transform.Find("BtnExit").Find("Text").GetComponent<Text>().font = Localization.GetFont();

        transform.Find("BtnUpgrades").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Upgrades).ToUpper();
        transform.Find("BtnRetry").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Retry).ToUpper();
        transform.Find("BtnExit").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Exit).ToUpper();

        // New Personal Best
        if (newPersonalBest) {
            transform.Find("NewPersonalBest").gameObject.SetActive(true);
        } else {
            transform.Find("NewPersonalBest").gameObject.SetActive(false);
        }
        // Prefixing an empty string turns the integer into its decimal text.
        transform.Find("ArrowsDodged").GetComponent<Text>().text = "" + arrowsDodged;

        // Leaderboards String
        UpdateLeaderboardString_Instance(leaderboardString);

        // Upgrade Token
        transform.Find("UpgradeTokenText").GetComponent<Text>().text = "+" + addUpgradeTokens;

        // Medal
        transform.Find("Medal").GetComponent<Image>().sprite = medalSprite;
        if (medalSprite == null) {
            // With no medal, the image is made fully transparent instead of showing an empty
            // sprite. The alpha is set back to 1 when a medal is shown.
            transform.Find("Medal").GetComponent<Image>().color = new Color(1, 1, 1, 0);
        } else {
            transform.Find("Medal").GetComponent<Image>().color = new Color(1, 1, 1, 1);
        }

        // Total Stats
        Transform totalStats = transform.Find("TotalStats");
        totalStats.Find("BoltsFired").GetComponent<Text>().text = "" + boltsFired;
        totalStats.Find("KnightsKilled").GetComponent<Text>().text = "" + knightsKilled;
        totalStats.Find("ShieldsDeployed").GetComponent<Text>().text = "" + shieldsDeployed;
        totalStats.Find("HighestHitCounter").GetComponent<Text>().text = "" + highestHitCounter;

        // Footsteps are stopped before the victory sound so they don't play over it.
        Player.StopSoundFootsteps();
        Sound_Manager.PlaySound(Sound.Victory);

        Text titleText = transform.Find("TitleText").GetComponent<Text>();
        Color textColor;
        Color textColorAlpha0;


        // Despite its name, this colour is fully opaque here; the variable is set again to
        // transparent white for the flash below.
        textColorAlpha0 = MyUtils.GetColor255(0, 149, 255, 255);
        textColor = MyUtils.GetColor255(255, 255, 255, 255);
        titleText.color = textColor;


        // The title starts white and, after 0.5 s, tweens over 0.5 s to the (0, 149, 255, 255)
        // colour. The panel scale then runs in three chained steps: to (1, 1.3) over 0.03 s, to
        // (1.3, 1.15) over the next 0.03 s, then back to 1 from 0.06 s over 0.1 s with
        // easeOutQuint.
        LeanTween.textColor(titleText.GetComponent<RectTransform>(), textColorAlpha0, .5f).setDelay(.4f + .1f);

        // Animate background
        const float ANI_TIME = .03f;
        // Enlarge
        LeanTween.scale(gameObject, new Vector3(1f, 1.3f), ANI_TIME).setEase(LeanTweenType.linear);
        // Bigger
        LeanTween.scale(gameObject, new Vector3(1.3f, 1.15f), ANI_TIME).setEase(LeanTweenType.linear).setDelay(ANI_TIME);
        // Return
        LeanTween.scale(gameObject, new Vector3(1f, 1f), .1f).setEase(LeanTweenType.easeOutQuint).setDelay(ANI_TIME * 2);

        // Background White
        transform.Find("BackgroundWhite").gameObject.SetActive(true);
        // The white flash is 15 units wider and taller than Background and fades from opaque to
        // transparent over 0.3 s, starting 0.1 s in.
        transform.Find("BackgroundWhite").GetComponent<RectTransform>().sizeDelta = transform.Find("Background").GetComponent<RectTransform>().sizeDelta + new Vector2(15, 15);
        textColorAlpha0 = new Color(1f, 1f, 1f, 0f);
        Color whiteColor = new Color(1f, 1f, 1f, 1);
        LeanTween.value(gameObject, whiteColor, textColorAlpha0, .3f).setDelay(.1f).setOnUpdateColor((Color c) => {
            transform.Find("BackgroundWhite").GetComponent<Image>().color = c;
        });


        // Background Glow
        SetupBackgroundGlow();

        // Spawn Confetti
        SpawnConfetti();


        // The menu ignores input until the timer switches it back on 0.8 s after showing.
        cursorMenu.active = false;
        FunctionTimer.NewFunc(() => {
            cursorMenu.active = true;
        }, .4f + .4f);
    }

    // Confetti
    private void SpawnConfetti() {
        Window_Confetti.Show();
    }


    // Background Glow
    private void SetupBackgroundGlow() {
        transform.Find("BackgroundGlow").gameObject.SetActive(true);
        // The glow area is Background's size plus 130 by 135 units.
        transform.Find("BackgroundGlow").GetComponent<RectTransform>().sizeDelta = transform.Find("Background").GetComponent<RectTransform>().sizeDelta + new Vector2(130, 135);
        // The glows come in pairs on the same path and angles, and each pair's second glow is
        // given 1.5, half of the 3f timer passed in SetupBackgroundGlowSingle.
        SetupBackgroundGlowSingle(transform.Find("BackgroundGlow").Find("Glow_1"), 0, new Vector2(231, -96), new Vector2(305, -149), 60, 30);
        SetupBackgroundGlowSingle(transform.Find("BackgroundGlow").Find("Glow_2"), 1.5f, new Vector2(231, -96), new Vector2(305, -149), 60, 30);

        SetupBackgroundGlowSingle(transform.Find("BackgroundGlow").Find("Glow_3"), 0, new Vector2(-307, -156), new Vector2(-257, -93), 150, 120);
        SetupBackgroundGlowSingle(transform.Find("BackgroundGlow").Find("Glow_4"), 1.5f, new Vector2(-307, -156), new Vector2(-257, -93), 150, 120);

        SetupBackgroundGlowSingle(transform.Find("BackgroundGlow").Find("Glow_5"), 0, new Vector2(305, 143), new Vector2(262, 95), 330, 300);
        SetupBackgroundGlowSingle(transform.Find("BackgroundGlow").Find("Glow_6"), 1.5f, new Vector2(305, 143), new Vector2(262, 95), 330, 300);

        SetupBackgroundGlowSingle(transform.Find("BackgroundGlow").Find("Glow_7"), 0, new Vector2(-255, 95), new Vector2(-309, 143), 250, 220);
        SetupBackgroundGlowSingle(transform.Find("BackgroundGlow").Find("Glow_8"), 1.5f, new Vector2(-255, 95), new Vector2(-309, 143), 250, 220);
    }
    /// <summary>
    /// Each run of the FunctionPeriodic callback moves the glow from posStart to posEnd and rotates
    /// it from angleStart to angleEnd over 2 s. Alpha rises 0 to 1 in 0.8 s, stays full until 1.2 s
    /// and falls to 0 by 2 s.
    /// </summary>
    private void SetupBackgroundGlowSingle(Transform glow, float skipTimerTo, Vector2 posStart, Vector2 posEnd, float angleStart, float angleEnd) {
        Vector3 euler = Vector3.zero;
        // The colour is read once and captured by the alpha closures, so only alpha changes and
        // the image keeps its original RGB.
        Color color = glow.GetComponent<Image>().color;
        RectTransform rectTransform = glow.GetComponent<RectTransform>();

        // The euler and color locals are shared by every run of this callback for this one glow.
        FunctionPeriodic functionPeriodic = FunctionPeriodic.NewFunc(() => {
            // Pos Animation
            LeanTween.value(gameObject, posStart, posEnd, 2f).setOnUpdateVector2((Vector2 vec) => {
                rectTransform.anchoredPosition = vec;
            });
            // Angle Animation
            LeanTween.value(gameObject, angleStart, angleEnd, 2f).setOnUpdate((float _f) => {
                euler.z = _f;
                glow.localEulerAngles = euler;
            });

            // Alpha Fade In
            LeanTween.value(gameObject, 0, 1, .8f).setOnUpdate((float _f) => {
                // The captured copy is changed and then written back, since Image.color is a
                // struct property.
                color.a = _f;
                glow.GetComponent<Image>().color = color;
            });


            // Alpha Fade Out
            LeanTween.value(gameObject, 1, 0, .8f).setDelay(1.2f).setOnUpdate((float _f) => {
                color.a = _f;
                glow.GetComponent<Image>().color = color;
            });
        }, null, 3f);

        // Skip timer FunctionPeriodic nto middle
        functionPeriodic.SkipTimerTo(skipTimerTo);
    }


    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

    public static void Show(int arrowsDodged, bool newPersonalBest, string leaderboardsString, Sprite medalSprite, int addUpgradeTokens, int boltsFired, int knightsKilled, int shieldsDeployed, int highestHitCounter) {
        // Show_Instance needs the menu built in Awake, so the instance must exist before this is
        // called.
        instance.Show_Instance(arrowsDodged, newPersonalBest, leaderboardsString, medalSprite, addUpgradeTokens, boltsFired, knightsKilled, shieldsDeployed, highestHitCounter);
    }

    public static bool IsVisible() {
        return instance.gameObject.activeSelf;
    }

    public static void UpdateLeaderboardString(string leaderboardString) {
        // Unlike Show and IsVisible, this can be called safely before or without an instance and
        // just returns.
        if (instance == null) return;
        instance.UpdateLeaderboardString_Instance(leaderboardString);
    }

}
