/*
 * Runs the results screen at the end of the bleeding challenge. It fills in localized labels, the
 * kill count, the leaderboard text, the medal, the upgrade-token reward and four totals. It then
 * plays a victory effect of sound, a title colour change, a scale pulse, a white flash, looping
 * background glows and confetti. A three-entry CursorMenu built in Awake handles the upgrades,
 * retry and exit choices; Update polls it each frame, and it is marked inactive for the first 0.8
 * s after Show. The static Show, IsVisible and UpdateLeaderboardString reach the single instance
 * stored in Awake.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class Window_Challenge_Bleeding_GameOver : MonoBehaviour
{
    public static Window_Challenge_Bleeding_GameOver instance;

    private CursorMenu cursorMenu;

    private void Awake() {
        // If Overmap reports that its init has not run, Awake stops here. The instance stays
        // unset, no menu is built and the window is not hidden, and UpdateLeaderboardString then
        // does nothing.
        if (!Overmap.AlreadyRanInit()) {
            return;
        }

        instance = this;

        transform.localPosition = Vector3.zero;

        // Each entry gets an index, four numbers, a pair of delegates from SetBackgroundVisibility
        // for the named button (false first, then true) and a click handler. The last two numbers
        // hold the previous and next index, with -1 at the ends, which links 0, 1 and 2 in order.
        // The first two numbers are -1 for all three entries.
        cursorMenu = new CursorMenu();
        cursorMenu.AddCursorAction( 0, -1, -1, -1, 1, SetBackgroundVisibility("BtnUpgrades", false), SetBackgroundVisibility("BtnUpgrades", true), Click_Upgrades );
        cursorMenu.AddCursorAction( 1, -1, -1, 0, 2, SetBackgroundVisibility("BtnRetry", false), SetBackgroundVisibility("BtnRetry", true), Click_Retry );
        cursorMenu.AddCursorAction( 2, -1, -1, 1, -1, SetBackgroundVisibility("BtnExit", false), SetBackgroundVisibility("BtnExit", true), Click_Exit );
        cursorMenu.SetupDirections();
        // The menu starts on index 1, the retry entry, rather than on the first entry.
        cursorMenu.SelectActionIndex(1);

        Hide_Instance();
    }

    void OnChangeInput() {
    }

    void Start() {
        InputHandler.onChangeInput += OnChangeInput;
    }

    private void OnDestroy() {
        InputHandler.onChangeInput -= OnChangeInput;
    }

    void Update() {
        cursorMenu.Update();
    }

    private void Click_Upgrades() {
        ChallengesScene.LoadStraightIntoUpgrades( ChallengesMode.Challenge.Bleeding );
    }

    private void Click_Retry() {
        // Retry restarts through the game mode's BeginGame; this handler does not hide the window
        // itself.
        GameMode_Challenge_Bleeding.BeginGame();
    }

    private void Click_Exit() {
        Loader.Load("Challenges");
    }

    /// <summary>
    /// Wraps MyUtils.SetBackgroundVisibility for a child of this window, looked up by name, so each
    /// menu entry gets its own pair of delegates.
    /// </summary>
    private MyUtils.DelVoid SetBackgroundVisibility(string transformName, bool visibility) {
        return MyUtils.SetBackgroundVisibility(transform, transformName, visibility);
    }

    private void UpdateLeaderboardString_Instance(string leaderboardString) {
        transform.Find("Leaderboards").GetComponent<Text>().text = leaderboardString;
    }

    private void Show_Instance(float killCount, bool newPersonalBest, string leaderboardString, Sprite medalSprite, int addUpgradeTokens, int refreshCount, int friendlyKills, int healCount, int knightsKilled) {
        OnChangeInput();
        gameObject.SetActive(true);

        Sound_Manager.PlaySound( myNameSpace.Sound.Open_Map );

        transform.Find("TitleText").GetComponent<Text>().font = Localization.GetFont();
        transform.Find("NewPersonalBest").GetComponent<Text>().font = Localization.GetFont();
        transform.Find("TotalStats").Find("Label_RefreshCount").GetComponent<Text>().font = Localization.GetFont();
        transform.Find("TotalStats").Find("Label_FriendlyKills").GetComponent<Text>().font = Localization.GetFont();
        transform.Find("TotalStats").Find("Label_HealCount").GetComponent<Text>().font = Localization.GetFont();
        transform.Find("TotalStats").Find("Label_KnightsKilled").GetComponent<Text>().font = Localization.GetFont();

        transform.Find("TitleText").GetComponent<Text>().text = Localization.GetString( Localization.Key.ChallengeComplete ).ToUpper();
        transform.Find("NewPersonalBest").GetComponent<Text>().text = Localization.GetString( Localization.Key.NewPersonalBest ).ToUpper();
        transform.Find("TotalStats").Find("Label_RefreshCount").GetComponent<Text>().text = Localization.GetString( Localization.Key.RefreshCount );
        transform.Find("TotalStats").Find("Label_FriendlyKills").GetComponent<Text>().text = Localization.GetString( Localization.Key.FriendlyKills );
        transform.Find("TotalStats").Find("Label_HealCount").GetComponent<Text>().text = Localization.GetString( Localization.Key.HealCount );
        transform.Find("TotalStats").Find("Label_KnightsKilled").GetComponent<Text>().text = Localization.GetString( Localization.Key.KnightsKilled );

        transform.Find("BtnUpgrades").Find("Text").GetComponent<Text>().font = Localization.GetFont();
        transform.Find("BtnRetry").Find("Text").GetComponent<Text>().font = Localization.GetFont();
        transform.Find("BtnExit").Find("Text").GetComponent<Text>().font = Localization.GetFont();

        transform.Find("BtnUpgrades").Find("Text").GetComponent<Text>().text = Localization.GetString( Localization.Key.Upgrades ).ToUpper();
        transform.Find("BtnRetry").Find("Text").GetComponent<Text>().text = Localization.GetString( Localization.Key.Retry ).ToUpper();
        transform.Find("BtnExit").Find("Text").GetComponent<Text>().text = Localization.GetString( Localization.Key.Exit ).ToUpper();

        if (newPersonalBest) {
            transform.Find("NewPersonalBest").gameObject.SetActive(true);
        } else {
            transform.Find("NewPersonalBest").gameObject.SetActive(false);
        }

        transform.Find("KillCount").GetComponent<Text>().text = "" + killCount;

        UpdateLeaderboardString_Instance(leaderboardString);

        // The token count gets a plus sign prefix, so 3 shows as +3 and 0 as +0.
        transform.Find("UpgradeTokenText").GetComponent<Text>().text = "+" + addUpgradeTokens;

        transform.Find("Medal").GetComponent<Image>().sprite = medalSprite;
        // A null sprite means no medal. Alpha is set to 0 to hide the empty image, and set back to
        // opaque when a medal is shown.
        if (medalSprite == null) {
            transform.Find("Medal").GetComponent<Image>().color = new Color(1, 1, 1, 0);
        } else {
            transform.Find("Medal").GetComponent<Image>().color = new Color(1, 1, 1, 1);
        }

        Transform totalStats = transform.Find("TotalStats");

        totalStats.Find("RefreshCount").GetComponent<Text>().text = "" + refreshCount;
        totalStats.Find("FriendlyKills").GetComponent<Text>().text = "" + friendlyKills;
        totalStats.Find("HealCount").GetComponent<Text>().text = "" + healCount;
        totalStats.Find("KnightsKilled").GetComponent<Text>().text = "" + knightsKilled;

        Player.StopSoundFootsteps();
        Sound_Manager.PlaySound( myNameSpace.Sound.Victory );

        Text textTitleText = transform.Find("TitleText").GetComponent<Text>();
        // The title is reset to white on every Show. After a 0.5 s delay it tweens over 0.5 s to
        // the reward colour (0, 149, 255), ending 1 s after Show.
        Color textColor = MyUtils.GetColor255(255, 255, 255);
        Color textColorReward = MyUtils.GetColor255(0, 149, 255);
        textTitleText.color = textColor;
        LeanTween.textColor(textTitleText.GetComponent<RectTransform>(), textColorReward, .5f).setDelay(0.5f);

        // Three scale tweens, chained by delays, pulse the whole window. It goes to (1, 1.3) over
        // 0 to 0.03 s, then to (1.3, 1.15) over 0.03 to 0.06 s, then back to (1, 1) with
        // easeOutQuint, finishing at 0.16 s.
        LeanTween.scale( gameObject, new Vector3(1, 1.3f), .03f).setEase( LeanTweenType.linear );
        LeanTween.scale( gameObject, new Vector3(1.3f, 1.15f), .03f).setEase( LeanTweenType.linear ).setDelay(.03f);
        LeanTween.scale( gameObject, new Vector3(1, 1), .1f).setEase( LeanTweenType.easeOutQuint ).setDelay(.06f);

        transform.Find("BackgroundWhite").gameObject.SetActive(true);
        // The white flash is 15 larger than Background on each axis. It fades from opaque to clear
        // over 0.3 s, starting 0.1 s in, so it is gone by 0.4 s.
        transform.Find("BackgroundWhite").GetComponent<RectTransform>().sizeDelta = transform.Find("Background").GetComponent<RectTransform>().sizeDelta + new Vector2(15, 15);

        Color colorToReduceAlpha = new Color(1, 1, 1, 0);
        Color colorToIncreaseAlpha = new Color(1, 1, 1, 1);
        LeanTween.value(gameObject, colorToIncreaseAlpha, colorToReduceAlpha, .3f).setDelay(0.1f).setOnUpdateColor( delegate(Color c) {
            transform.Find("BackgroundWhite").GetComponent<Image>().color = c;
        });

        SetupBackgroundGlow();

        SpawnConfetti();

        // The menu is marked inactive until a timer sets it active again 0.8 s later. That is
        // after both the 0.16 s pulse and the flash that ends at 0.4 s.
        cursorMenu.active = false;
        FunctionTimer.NewFunc(delegate() {
            cursorMenu.active = true;
        }, .8f);
    }

    private void SpawnConfetti() {
        Window_Confetti.Show();
    }

    private void SetupBackgroundGlow() {
        transform.Find("BackgroundGlow").gameObject.SetActive(true);
        // The glow container is 130 wider and 135 taller than Background.
        transform.Find("BackgroundGlow").GetComponent<RectTransform>().sizeDelta = transform.Find("Background").GetComponent<RectTransform>().sizeDelta + new Vector2(130, 135);

        // The eight glows form four pairs, and each pair shares its start and end positions and
        // angles. The first glow of a pair passes 0 to SkipTimerTo and the second passes 1.5,
        // which is half of the 3 used as the FunctionPeriodic timing value below.
        SetupBackgroundGlowSingle(transform.Find("BackgroundGlow").Find("Glow_1"), 0f, new Vector2(231, -96), new Vector2(305, -149), 60, 30);
        SetupBackgroundGlowSingle(transform.Find("BackgroundGlow").Find("Glow_2"), 1.5f, new Vector2(231, -96), new Vector2(305, -149), 60, 30);
        SetupBackgroundGlowSingle(transform.Find("BackgroundGlow").Find("Glow_3"), 0f, new Vector2(-307, -156), new Vector2(-257, -93), 150, 120);
        SetupBackgroundGlowSingle(transform.Find("BackgroundGlow").Find("Glow_4"), 1.5f, new Vector2(-307, -156), new Vector2(-257, -93), 150, 120);
        SetupBackgroundGlowSingle(transform.Find("BackgroundGlow").Find("Glow_5"), 0f, new Vector2(305, 143), new Vector2(262, 95), 330, 300);
        SetupBackgroundGlowSingle(transform.Find("BackgroundGlow").Find("Glow_6"), 1.5f, new Vector2(305, 143), new Vector2(262, 95), 330, 300);
        SetupBackgroundGlowSingle(transform.Find("BackgroundGlow").Find("Glow_7"), 0f, new Vector2(-255, 95), new Vector2(-309, 143), 250, 220);
        SetupBackgroundGlowSingle(transform.Find("BackgroundGlow").Find("Glow_8"), 1.5f, new Vector2(-255, 95), new Vector2(-309, 143), 250, 220);
    }

    private void SetupBackgroundGlowSingle(Transform glow, float skipTimerTo, Vector2 posStart, Vector2 posEnd, float angleStart, float angleEnd) {
        // euler and color are captured by the tween delegates and reused on every run. Only the z
        // rotation and the alpha change, so each glow keeps the RGB its Image had when this ran.
        Vector3 euler = Vector3.zero;
        Color color = glow.GetComponent<Image>().color;
        RectTransform rectTransform = glow.GetComponent<RectTransform>();

        // Each run starts four tweens. Position moves from posStart to posEnd and the z angle from
        // angleStart to angleEnd, both over 2 s. Alpha rises from 0 to 1 over 0.8 s and falls from
        // 1 to 0 over 0.8 s after a 1.2 s delay. The glow is therefore fully visible from 0.8 s to
        // 1.2 s and clear again at 2 s, inside the 3 passed to FunctionPeriodic.
        var p = FunctionPeriodic.NewFunc(() => {
            LeanTween.value(this.gameObject, posStart, posEnd, 2).setOnUpdateVector2(delegate(Vector2 vec) {
                rectTransform.anchoredPosition = vec;
            });
            LeanTween.value(this.gameObject, angleStart, angleEnd, 2).setOnUpdate(delegate(float _f) {
                euler.z = _f;
                glow.localEulerAngles = euler;
            });
            LeanTween.value(this.gameObject, 0f, 1f, .8f).setOnUpdate(delegate(float _f) {
                color.a = _f;
                glow.GetComponent<Image>().color = color;
            });
            LeanTween.value(this.gameObject, 1f, 0f, .8f).setDelay(1.2f).setOnUpdate(delegate(float _f) {
                color.a = _f;
                glow.GetComponent<Image>().color = color;
            });
        }, (FunctionPeriodic.DelDestroy)null, 3f);
        p.SkipTimerTo(skipTimerTo);
    }

    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// time is passed on as the killCount parameter of Show_Instance and written as text into
    /// KillCount.
    /// </summary>
    public static void Show(float time, bool newPersonalBest, string leaderboardsString, Sprite medalSprite, int addUpgradeTokens, int refreshCount, int friendlyKills, int healCount, int knightsKilled) {
        instance.Show_Instance(time, newPersonalBest, leaderboardsString, medalSprite, addUpgradeTokens, refreshCount, friendlyKills, healCount, knightsKilled);
    }

    public static bool IsVisible() {
        // Needs the instance set in Awake. It reports activeSelf, which Show sets to true and
        // Hide_Instance sets to false.
        return instance.gameObject.activeSelf;
    }

    public static void UpdateLeaderboardString(string leaderboardString) {
        // This is guarded, unlike Show and IsVisible, so it does nothing when Awake stopped early.
        // After Show, it replaces the leaderboard text in place.
        if (instance != null) {
            instance.UpdateLeaderboardString_Instance(leaderboardString);
        }
    }
}
