/*
 * Builds and runs the end-of-match results window for the multiplayer defense mode: a single scene
 * instance registers itself as a static singleton, and callers reach it through Show and
 * IsVisible. Awake builds a four-action cursor menu (Chat, Leaderboards, Retry, Exit) and hides
 * the window. Show_Instance fills in the localized labels, the totals and per-player stats, then
 * starts the title, scale, flash, glow and confetti effects. Retry works as a network handshake:
 * one side sends RetryQuestion, the other answers through Retry_Question, and the reply arrives
 * through Retry_Yes or Retry_No. The menu's active flag is cleared while a dialog or keyboard is
 * open and set again when it closes.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Window_Multiplayer_Defense_GameOver : MonoBehaviour {

    /// <summary>
    /// Set in Awake and used by every static method here, so none of them may be called before
    /// Awake has run with Overmap initialized.
    /// </summary>
    public static Window_Multiplayer_Defense_GameOver instance;

    public Transform pfWindow_MapResults_Hero;
    public Transform pfUIPopup;



    /// <summary>
    /// Handles gamepad and keyboard navigation over the four buttons; Update advances it every
    /// frame.
    /// </summary>
    private CursorMenu cursorMenu;

    // Use this for initialization
    private void Awake() {
        // Only when Overmap.AlreadyRanInit() is true does Awake register the instance, build the
        // menu and hide the window; otherwise it does nothing.
        if(!Overmap.AlreadyRanInit()) { return; }

        instance = this;

        transform.localPosition = (Vector3.zero);

        // Cursor
        this.cursorMenu = new CursorMenu();
        // Each action takes its own index, then four other action indices (-1 meaning none), a
        // delegate that hides and one that shows the named button's background, and a click
        // callback.
        this.cursorMenu.AddCursorAction(0, -1, 3, -1, 1, this.SetBackgroundVisibility("BtnChat", false), this.SetBackgroundVisibility("BtnChat", true), this.Click_Chat);
        this.cursorMenu.AddCursorAction(1, -1, 3, 0, 2, this.SetBackgroundVisibility("BtnLeaderboards", false), this.SetBackgroundVisibility("BtnLeaderboards", true), this.Click_Leaderboards);
        this.cursorMenu.AddCursorAction(2, -1, 3, 1, -1, this.SetBackgroundVisibility("BtnRetry", false), this.SetBackgroundVisibility("BtnRetry", true), this.Click_Retry);
        this.cursorMenu.AddCursorAction(3, 1, -1, -1, -1, this.SetBackgroundVisibility("BtnExit", false), this.SetBackgroundVisibility("BtnExit", true), this.Click_Exit);
        // SetupDirections runs only after all four actions are added, and SelectFirstAction only
        // after that, so the first action starts selected.
        this.cursorMenu.SetupDirections();
        this.cursorMenu.SelectFirstAction();

        // The window starts hidden; Show makes it active again.
        Hide_Instance();
    }



    private void OnChangeInput() {
    }

    // Use this for initialization
    private void Start() {
        // Subscribes to a static event, so OnDestroy must unsubscribe to stop the event from
        // holding a destroyed component.
        InputHandler.onChangeInput += OnChangeInput;
    }

    private void OnDestroy() {
        InputHandler.onChangeInput -= OnChangeInput;
    }

    // Update is called once per frame
    private void Update() {
        cursorMenu.Update();
    }



    // Button Callbacks
    private void Click_Chat() {
        // Turns off menu input while the on-screen keyboard is open; the keyboard callback sends
        // the chat text and turns it back on.
        this.cursorMenu.active = false;
        Window_GamepadKeyboard.Show("Text", String.Empty, delegate (string str) {
            Multiplayer_Both.Send_Chat(str);
            this.cursorMenu.active = true;
        }, 30, false, false, false, true);
    }
    private void Click_Leaderboards() {
        Steamworks_Stats.Leaderboard leaderboard;
        // Builds a key from the mode prefix and the player count. If GetPrefix returned "def" and
        // GetString returned "2", the key would be "mp_def2". Any key that is not listed falls
        // through default to the one-player board.
        switch ("mp_" + Multiplayer.GetPrefix(Multiplayer.gameMode) + Multiplayer.GetString(Multiplayer.playerCount)) {
            default:
            case "mp_def1": leaderboard = Steamworks_Stats.Leaderboard.Multiplayer_Defense_P1; break;
            case "mp_def2": leaderboard = Steamworks_Stats.Leaderboard.Multiplayer_Defense_P2; break;
            case "mp_def4": leaderboard = Steamworks_Stats.Leaderboard.Multiplayer_Defense_P4; break;
        }
        // Opens the overlay page that matches the chosen leaderboard, with the one-player page as
        // the fallback.
        switch (leaderboard) {
            default:
            case Steamworks_Stats.Leaderboard.Multiplayer_Defense_P1: SteamManager.OpenOverlayURL("http://steamcommunity.com//stats/STEAM_APP_ID/leaderboards/LEADERBOARD_ID_P1"); break;
            case Steamworks_Stats.Leaderboard.Multiplayer_Defense_P2: SteamManager.OpenOverlayURL("http://steamcommunity.com//stats/STEAM_APP_ID/leaderboards/LEADERBOARD_ID_P2"); break;
            case Steamworks_Stats.Leaderboard.Multiplayer_Defense_P4: SteamManager.OpenOverlayURL("http://steamcommunity.com//stats/STEAM_APP_ID/leaderboards/LEADERBOARD_ID_P4"); break;
        }
    }
    private void Click_Retry() {
        // Branches on how many players are in the match: one player restarts at once with no
        // network exchange, and two players ask the other side first.
        switch (Multiplayer_Match.GetPlayerCount()) {
            // Host Only
            case 1:
                Multiplayer.BeginGame();
                break;

            // Host
            case 2:
                // Input stays off until the loading window's callback turns it back on. The other
                // side answers through Retry_Question, and its reply arrives in Retry_Yes or
                // Retry_No.
                cursorMenu.active = false;
                Multiplayer_Both.Send_GameData(new GameHandler.Network_GameSimpleAction(GameHandler.Network_GameSimpleAction.Type.RetryQuestion, null));
                Window_LoadingMessages.Show(Localization.GetString(Localization.Key.WaitingForResponse), delegate { 
                    cursorMenu.active = true; 
                });
                break;

            // Client
            case 4:
                break;
        }
    }

    // Server
    public static void Retry_Question() {
        // Runs on the side that received RetryQuestion; it blocks menu input while the Ok/Cancel
        // dialog is open.
        instance.cursorMenu.active = false;
        Window_QuestionDialog.Show(Localization.GetString(Localization.Key.OtherPlayerWantsToPlayAgain), Window_QuestionDialog.Buttons.OkCancel, delegate {
            // Ok sends RetryYes before starting the game here, so the asking side starts as well
            // through Retry_Yes.
            Multiplayer_Both.Send_GameData(new GameHandler.Network_GameSimpleAction(GameHandler.Network_GameSimpleAction.Type.RetryYes, null));
            Multiplayer.BeginGame();
        },
        delegate {
            // Cancel sends RetryNo, which reaches Retry_No on the asking side, and gives input
            // back to the menu here.
            Multiplayer_Both.Send_GameData(new GameHandler.Network_GameSimpleAction(GameHandler.Network_GameSimpleAction.Type.RetryNo, null));
            instance.cursorMenu.active = true;
        }, 0);
    }
    public static void Retry_Yes() {
        Multiplayer.BeginGame();
    }
    public static void Retry_No() {
        // Replaces the waiting message that Click_Retry opened with the declined notice.
        Window_LoadingMessages.FinalMessage(Localization.GetString(Localization.Key.OtherPlayerDeclined));
    }

    private void Click_Exit() {
        // Sends the disconnect and loads the main menu only while a multiplayer session is active;
        // otherwise the click does nothing.
        if (Multiplayer.IsActive()) { // Double-safety
            Multiplayer_Both.Send_Disconnect();
            Loader.Load("MainMenu");
        }
    }



    // Helpers
    private MyUtils.DelVoid SetBackgroundVisibility(string transformName, bool visibility) {
        // Wraps MyUtils.SetBackgroundVisibility for a named child of this window, so it returns a
        // delegate and does not change visibility when called.
        return MyUtils.SetBackgroundVisibility(transform, transformName, visibility);
    }



    /// <summary>
    /// The list arguments run in parallel: index i of each one belongs to player i. Every list must
    /// have at least pNameList.Count entries.
    /// </summary>
    private void Show_Instance(int score, bool newPersonalBest, string leaderboardsString, int wavesSurvived, float time, int highestHitCounterTotal, List<string> pNameList, List<int> unitsKilled, List<int> upgrades, List<int> highestHitCounter, List<string> favoriteCombo) {
        OnChangeInput();
        gameObject.SetActive(true);

        Sound_Manager.PlaySound(myNameSpace.Sound.Open_Map);

        transform.Find("TitleText").GetComponent<Text>().font = Localization.GetFont();
        transform.Find("NewPersonalBest").GetComponent<Text>().font = Localization.GetFont();
        transform.Find("TotalStats").Find("Label_WavesSurvived").GetComponent<Text>().font = Localization.GetFont();
        transform.Find("TotalStats").Find("Label_Time").GetComponent<Text>().font = Localization.GetFont();
        transform.Find("TotalStats").Find("Label_HighestHitCounter").GetComponent<Text>().font = Localization.GetFont();

        transform.Find("TitleText").GetComponent<Text>().text = Localization.GetString(Localization.Key.GameOver).ToUpper();
        transform.Find("NewPersonalBest").GetComponent<Text>().text = Localization.GetString(Localization.Key.NewPersonalBest).ToUpper();
        transform.Find("TotalStats").Find("Label_WavesSurvived").GetComponent<Text>().text = Localization.GetString(Localization.Key.WavesSurvived);
        transform.Find("TotalStats").Find("Label_Time").GetComponent<Text>().text = Localization.GetString(Localization.Key.Time);
        transform.Find("TotalStats").Find("Label_HighestHitCounter").GetComponent<Text>().text = Localization.GetString(Localization.Key.HighestHitCounter);

        #region Player Stats
        Transform pStatsT;
        // Exactly one per-player stats panel (for 1, 2 or 4 players) is shown, and pStatsT points
        // to it. Any other count falls through default to the one-player layout.
        switch (Multiplayer.playerCount) {
            default:
            case Multiplayer.PlayerCount._1:
                pStatsT = transform.Find("PlayerStats_P1");
                transform.Find("PlayerStats_P1").gameObject.SetActive(true);
                transform.Find("PlayerStats_P2").gameObject.SetActive(false);
                transform.Find("PlayerStats_P4").gameObject.SetActive(false);
                break;
            case Multiplayer.PlayerCount._2:
                pStatsT = transform.Find("PlayerStats_P2");
                transform.Find("PlayerStats_P1").gameObject.SetActive(false);
                transform.Find("PlayerStats_P2").gameObject.SetActive(true);
                transform.Find("PlayerStats_P4").gameObject.SetActive(false);
                break;
            case Multiplayer.PlayerCount._4:
                pStatsT = transform.Find("PlayerStats_P4");
                transform.Find("PlayerStats_P1").gameObject.SetActive(false);
                transform.Find("PlayerStats_P2").gameObject.SetActive(false);
                transform.Find("PlayerStats_P4").gameObject.SetActive(true);
                break;
        }

        pStatsT.Find("UnitsKilled").Find("Text").GetComponent<Text>().font = Localization.GetFont();
        pStatsT.Find("Upgrades").Find("Text").GetComponent<Text>().font = Localization.GetFont();
        pStatsT.Find("HighestHitCounter").Find("Text").GetComponent<Text>().font = Localization.GetFont();
        pStatsT.Find("FavoriteCombo").Find("Text").GetComponent<Text>().font = Localization.GetFont();

        transform.Find("BtnChat").Find("Text").GetComponent<Text>().font = Localization.GetFont();
        transform.Find("BtnLeaderboards").Find("Text").GetComponent<Text>().font = Localization.GetFont();
        transform.Find("BtnRetry").Find("Text").GetComponent<Text>().font = Localization.GetFont();
        transform.Find("BtnExit").Find("Text").GetComponent<Text>().font = Localization.GetFont();

        pStatsT.Find("UnitsKilled").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.UnitsKilled);
        pStatsT.Find("Upgrades").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Upgrades);
        pStatsT.Find("HighestHitCounter").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.HighestHitCounter);
        pStatsT.Find("FavoriteCombo").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.FavoriteCombo);
        
        transform.Find("BtnChat").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Controls_Chat).ToUpper();
        transform.Find("BtnLeaderboards").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Leaderboards).ToUpper();
        transform.Find("BtnRetry").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Retry).ToUpper();
        transform.Find("BtnExit").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Exit).ToUpper();
        #endregion

        Player.StopSoundFootsteps();

        Sound_Manager.PlaySound(myNameSpace.Sound.Victory);



        // TitleText
        Text titleText = transform.Find("TitleText").GetComponent<Text>();
        // The title is set to white and then turns blue over 0.5 s, starting after a 0.5 s delay.
        Color titleTextColorStart = MyUtils.GetColor255(255, 255, 255, 255);
        Color titleTextColorEnd = MyUtils.GetColor255(0, 149, 255, 255);

        titleText.color = titleTextColorStart;
        LeanTween.textColor(titleText.GetComponent<RectTransform>(), titleTextColorEnd, .5f).setDelay(.5f);

        // Three chained scale tweens give a squash-and-stretch: (1, 1.3) over 0–0.03 s, then (1.3,
        // 1.15) over 0.03–0.06 s, then an ease back to (1, 1) that ends at 0.16 s.
        LeanTween.scale(gameObject, new Vector3(1, 1.3f), .03f).setEase(LeanTweenType.linear);
        LeanTween.scale(gameObject, new Vector3(1.3f, 1.15f), .03f).setEase(LeanTweenType.linear).setDelay(.03f);
        LeanTween.scale(gameObject, new Vector3(1f, 1f), .1f).setEase(LeanTweenType.easeOutQuint).setDelay(.06f);



        // The personal-best banner is shown or hidden on every call, so a banner left from an
        // earlier result does not stay visible.
        if (newPersonalBest) {
            transform.Find("NewPersonalBest").gameObject.SetActive(true);
        }
        else {
            transform.Find("NewPersonalBest").gameObject.SetActive(false);
        }



        // Grid
        transform.Find("Score").GetComponent<Text>().text = "" + score;

        transform.Find("Leaderboards").GetComponent<Text>().text = leaderboardsString;

        Transform totalStatsT = transform.Find("TotalStats");
        totalStatsT.Find("WavesSurvived").GetComponent<Text>().text = "" + wavesSurvived;

        string hours10, hours, minutes10, minutes, seconds10, seconds, milliseconds100, milliseconds10, milliseconds;
        MyUtils.GetTimeCharacterStrings(time, out hours10, out hours, out minutes10, out minutes, out seconds10, out seconds, out milliseconds100, out milliseconds10, out milliseconds);
        // Minutes and seconds, two digits each, from the digits GetTimeCharacterStrings returns.
        totalStatsT.Find("Time").GetComponent<Text>().text = minutes10 + minutes + ":" + seconds10 + seconds;

        totalStatsT.Find("HighestHitCounter").GetComponent<Text>().text = "" + highestHitCounterTotal;

        // Each player row is filled from index i of every list into children named "Player_" + i,
        // so the active panel must have a child for each index up to pNameList.Count - 1.
        for (int i = 0; i < pNameList.Count; i++) {
            pStatsT.Find("Player_" + i).GetComponent<Text>().font = Localization.GetFont();
            pStatsT.Find("UnitsKilled").Find("Player_" + i).GetComponent<Text>().font = Localization.GetFont();
            pStatsT.Find("Upgrades").Find("Player_" + i).GetComponent<Text>().font = Localization.GetFont();
            pStatsT.Find("HighestHitCounter").Find("Player_" + i).GetComponent<Text>().font = Localization.GetFont();
            pStatsT.Find("FavoriteCombo").Find("Player_" + i).GetComponent<Text>().font = Localization.GetFont();

            pStatsT.Find("Player_" + i).GetComponent<Text>().text = pNameList[i];
            pStatsT.Find("UnitsKilled").Find("Player_" + i).GetComponent<Text>().text = "" + unitsKilled[i];
            pStatsT.Find("Upgrades").Find("Player_" + i).GetComponent<Text>().text = "" + upgrades[i];
            pStatsT.Find("HighestHitCounter").Find("Player_" + i).GetComponent<Text>().text = "" + highestHitCounter[i];
            pStatsT.Find("FavoriteCombo").Find("Player_" + i).GetComponent<Text>().text = favoriteCombo[i];
        }



        transform.Find("BackgroundWhite").gameObject.SetActive(true);
        // The white flash overlay is made 15 units larger than Background in both width and
        // height.
        transform.Find("BackgroundWhite").GetComponent<RectTransform>().sizeDelta = transform.Find("Background").GetComponent<RectTransform>().sizeDelta + new Vector2(15, 15);

        // titleTextColorEnd is reused here as the flash's end color, which is transparent white;
        // the flash fades from opaque over 0.3 s after a 0.1 s delay.
        titleTextColorEnd = new Color(1, 1, 1, 0);
        Color colorStart = new Color(1, 1, 1, 1);

        LeanTween.value(gameObject, colorStart, titleTextColorEnd, .3f).setDelay(.1f).setOnUpdateColor(delegate (Color c) {
            transform.Find("BackgroundWhite").GetComponent<Image>().color = c;
        });



        SetupBackgroundGlow();



        SpawnConfetti();
    }

    private void SpawnConfetti() {
        Window_Confetti.Show();
    }

    private void SetupBackgroundGlow() {
        transform.Find("BackgroundGlow").gameObject.SetActive(true);
        // The glow container is made larger than Background by 130 in width and 135 in height.
        transform.Find("BackgroundGlow").GetComponent<RectTransform>().sizeDelta = transform.Find("Background").GetComponent<RectTransform>().sizeDelta + new Vector2(130, 135);

        // Corner Top Right
        SetupBackgroundGlowSingle(transform.Find("BackgroundGlow").Find("Glow_1"), 0f, new Vector2(231, -96), new Vector2(305, -149), 60, 30);
        // Each corner has a pair of glows that are set up alike. One gets SkipTimerTo(0) and the
        // other SkipTimerTo(1.5), half of the 3f passed to NewFunc, so their timers are offset by
        // half.
        SetupBackgroundGlowSingle(transform.Find("BackgroundGlow").Find("Glow_2"), 1.5f, new Vector2(231, -96), new Vector2(305, -149), 60, 30);

        // Corner Bottom Right
        SetupBackgroundGlowSingle(transform.Find("BackgroundGlow").Find("Glow_3"), 0f, new Vector2(-307, -156), new Vector2(-257, -93), 150, 120);
        SetupBackgroundGlowSingle(transform.Find("BackgroundGlow").Find("Glow_4"), 1.5f, new Vector2(-307, -156), new Vector2(-257, -93), 150, 120);

        // Corner Top Left
        SetupBackgroundGlowSingle(transform.Find("BackgroundGlow").Find("Glow_5"), 0f, new Vector2(305, 143), new Vector2(262, 95), 330, 300);
        SetupBackgroundGlowSingle(transform.Find("BackgroundGlow").Find("Glow_6"), 1.5f, new Vector2(305, 143), new Vector2(262, 95), 330, 300);

        // Corner Bottom Left
        SetupBackgroundGlowSingle(transform.Find("BackgroundGlow").Find("Glow_7"), 0f, new Vector2(-255, 95), new Vector2(-309, 143), 250, 220);
        SetupBackgroundGlowSingle(transform.Find("BackgroundGlow").Find("Glow_8"), 1.5f, new Vector2(-255, 95), new Vector2(-309, 143), 250, 220);
    }

    /// <summary>
    /// Each call of the periodic delegate moves the glow from posStart to posEnd and turns its z
    /// angle from angleStart to angleEnd over 2 s. It fades in over 0–0.8 s and fades out over
    /// 1.2–2.0 s, so the glow is invisible again when the movement ends.
    /// </summary>
    private void SetupBackgroundGlowSingle(Transform glow, float skipTimerTo, Vector2 posStart, Vector2 posEnd, float angleStart, float angleEnd) {
        Vector3 euler = Vector3.zero;
        // Only the alpha of c is changed later, so the glow keeps the RGB of its Image color. The
        // captured euler and c are shared by every call of the delegate.
        Color c = glow.GetComponent<Image>().color;
        RectTransform glowRect = glow.GetComponent<RectTransform>();

        FunctionPeriodic fp = FunctionPeriodic.NewFunc(delegate {
            LeanTween.value(gameObject, posStart, posEnd, 2f).setOnUpdateVector2(delegate (Vector2 vec) {
                glowRect.anchoredPosition = vec;
            });
            LeanTween.value(gameObject, angleStart, angleEnd, 2f).setOnUpdate(delegate (float f) {
                euler.z = f;
                glow.localEulerAngles = euler;
            });

            LeanTween.value(gameObject, 0f, 1f, .8f).setOnUpdate(delegate (float f) {
                c.a = f;
                glow.GetComponent<Image>().color = c;
            });
            LeanTween.value(gameObject, 1f, 0f, .8f).setDelay(1.2f).setOnUpdate(delegate (float f) {
                c.a = f;
                glow.GetComponent<Image>().color = c;
            });
        }, null, 3f);

        fp.SkipTimerTo(skipTimerTo);
    }



    private void Hide_Instance() {
        gameObject.SetActive(false);
    }



    // Static
    public static void Show(int score, bool newPersonalBest, string leaderboardsString, int wavesSurvived, float time, int highestHitCounterTotal, List<string> pNameList, List<int> unitsKilled, List<int> upgrades, List<int> highestHitCounter, List<string> favoriteCombo) {
        // Forwards to the singleton; instance must already be set by Awake.
        instance.Show_Instance(score, newPersonalBest, leaderboardsString, wavesSurvived, time, highestHitCounterTotal, pNameList, unitsKilled, upgrades, highestHitCounter, favoriteCombo);
    }

    public static bool IsVisible() {
        // Uses activeSelf, which reads this object's own active flag whether or not its parents
        // are active.
        return instance.gameObject.activeSelf;
    }
}
