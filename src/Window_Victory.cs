/*
 * Shows the end-of-game victory screen through a single static instance. Awake sets up the
 * localized labels and a one-button cursor menu, then hides the window until the static Show is
 * called. Showing it unlocks New Game Plus, disables overmap controls, and fills two stats panels
 * from GameState_Stats, including the combo used most. In New Game Plus mode it also replaces the
 * unlock label with the run time and uploads that timer to a leaderboard. Clicking the button
 * loads the MainMenu scene.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Window_Victory : MonoBehaviour {

    /// <summary>
    /// Set in Awake. The static Show, Hide and IsVisible_Static all go through it, so Awake must
    /// have run past its init check before any of them is called.
    /// </summary>
    private static Window_Victory instance;

    private CursorMenu cursorMenu;

    private MyUtils.DelVoid languageUpdate;

    private void Awake() {
        // Until the main menu has initialised, Awake leaves everything unset, including instance,
        // languageUpdate and cursorMenu. This is why OnDestroy checks languageUpdate for null.
        if (!MainMenuHandler.alreadyInit) {
            return;
        }

        instance = this;

        {
            // Zeroing both offsets makes the window's edges match its anchors, so it fills
            // whatever area the anchors span, whatever layout it was placed in.
            RectTransform rectTransform = transform.GetComponent<RectTransform>();
            rectTransform.anchoredPosition = Vector2.zero;
            rectTransform.offsetMin = Vector2.zero;
            rectTransform.offsetMax = Vector2.zero;
        }

        // Kept in a field so the same delegate can be removed from onChangeLanguage in OnDestroy.
        // Fonts are set before texts so the new strings use the font returned for the current
        // language.
        languageUpdate = delegate () {
            transform.Find("Label_Victory").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("TheEndBtn").Find("Text").GetComponent<Text>().font = Localization.GetFont();

            transform.Find("Text_2").Find("NewGamePlusUnlocked").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Text_2").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Text_2").Find("ThankYou").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Text_2").Find("Label_Stats").GetComponent<Text>().font = Localization.GetFont();

            transform.Find("Label_Victory").GetComponent<Text>().text = Localization.GetString(Localization.Key.Victory).ToUpper();
            transform.Find("TheEndBtn").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.TheEnd).ToUpper();

            // A language change rewrites this label even after Show_Instance has replaced it with
            // the run time in New Game Plus mode.
            transform.Find("Text_2").Find("NewGamePlusUnlocked").GetComponent<Text>().text = Localization.GetString(Localization.Key.Menu_NewGame).ToUpper() + "+ " + Localization.GetString(Localization.Key.Unlocked).ToUpper();
            transform.Find("Text_2").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Congratulations) + "\n" + Localization.GetString(Localization.Key.YouTookBackAllYourLands);
            transform.Find("Text_2").Find("ThankYou").GetComponent<Text>().text = Localization.GetString(Localization.Key.ThankYouForPlaying) + "\n" + Localization.GetString(Localization.Key.IHopeYouEnjoyedIt);
            transform.Find("Text_2").Find("Label_Stats").GetComponent<Text>().text = Localization.GetString(Localization.Key.Stats).ToUpper();
        };
        // Called once directly so the labels are correct before any language change is raised.
        languageUpdate();
        Localization.onChangeLanguage += languageUpdate;

        cursorMenu = new CursorMenu();
        // Registers the only action, for TheEndBtn. It passes two delegates that turn its
        // Background child off and on, plus the click handler. Directions are then set up and the
        // first action selected.
        cursorMenu.AddCursorAction(
            0, -1, -1, -1, -1,
            SetBackgroundVisibility("TheEndBtn", false),
            SetBackgroundVisibility("TheEndBtn", true),
            Click_TheEnd
        );
        cursorMenu.SetupDirections();
        cursorMenu.SelectFirstAction();

        // The window starts inactive, and Update does not run on an inactive object, so the cursor
        // menu takes no input until Show.
        Hide_Instance();
    }

    /// <summary>
    /// Returns a closure instead of acting at once, so the cursor menu can call it later. The child
    /// is looked up again on each call.
    /// </summary>
    private MyUtils.DelVoid SetBackgroundVisibility(string transformName, bool visibility) {
        return delegate () {
            transform.Find(transformName).Find("Background").gameObject.SetActive(visibility);
        };
    }

    private void Click_TheEnd() {
        Loader.Load("MainMenu");
    }

    private void Update() {
        cursorMenu.Update();
    }

    private void OnDestroy() {
        if (languageUpdate != null) {
            Localization.onChangeLanguage -= languageUpdate;
        }
    }

    private void Show_Instance() {
        gameObject.SetActive(true);

        // Runs on every Show, so reaching this screen is what unlocks New Game Plus.
        Options.UnlockNewGamePlus();


        // Stats
        {
            // Turns off overmap input while the victory screen is up.
            OvermapControls.isEnabled = false;

            string favoriteCombo = "Spike";
            // The order of this array must match the switch cases below, from index 0 (Spike) to
            // index 10 (SuperSlash).
            int[] stats_combo = new int[] {
                GameState_Stats.GetStats(GameState_Stats.Type.Combo_Spike),
                GameState_Stats.GetStats(GameState_Stats.Type.Combo_Whirlwind),
                GameState_Stats.GetStats(GameState_Stats.Type.Combo_Healing),
                GameState_Stats.GetStats(GameState_Stats.Type.Combo_Refresh),
                GameState_Stats.GetStats(GameState_Stats.Type.Combo_Flurry),
                GameState_Stats.GetStats(GameState_Stats.Type.Combo_Bolt),
                GameState_Stats.GetStats(GameState_Stats.Type.Combo_Earthshatter),
                GameState_Stats.GetStats(GameState_Stats.Type.Combo_Inspire),
                GameState_Stats.GetStats(GameState_Stats.Type.Combo_Shield),
                GameState_Stats.GetStats(GameState_Stats.Type.Combo_SuperSelf),
                GameState_Stats.GetStats(GameState_Stats.Type.Combo_SuperSlash),
            };
            int favoriteComboIndex = 0;
            // The strict comparison keeps the earliest index on ties. For example, counts 2, 5, 5
            // select index 1 (Whirlwind), and all zeros leave index 0 (Spike).
            for (int i = 1; i < stats_combo.Length; i++) {
                if (stats_combo[i] > stats_combo[favoriteComboIndex]) { favoriteComboIndex = i; }
            }
            // The index is always 0 to 10, so one case always runs and replaces the "Spike"
            // default with its localized name.
            switch (favoriteComboIndex) {
            case 0: favoriteCombo = Localization.GetString(Localization.Key.Combo_Spike); break;
            case 1: favoriteCombo = Localization.GetString(Localization.Key.Combo_Whirlwind); break;
            case 2: favoriteCombo = Localization.GetString(Localization.Key.Combo_Healing); break;
            case 3: favoriteCombo = Localization.GetString(Localization.Key.Combo_Refresh); break;
            case 4: favoriteCombo = Localization.GetString(Localization.Key.Combo_Flurry); break;
            case 5: favoriteCombo = Localization.GetString(Localization.Key.Combo_Bolt); break;
            case 6: favoriteCombo = Localization.GetString(Localization.Key.Combo_Earthshatter); break;
            case 7: favoriteCombo = Localization.GetString(Localization.Key.Combo_Inspire); break;
            case 8: favoriteCombo = Localization.GetString(Localization.Key.Combo_Shield); break;
            case 9: favoriteCombo = Localization.GetString(Localization.Key.Combo_SuperSelf); break;
            case 10: favoriteCombo = Localization.GetString(Localization.Key.Combo_SuperSlash); break;
            }

            // The color tags are rich-text markup for the Text component. These stat labels are
            // fixed English, unlike the localized headers.
            transform.Find("Text_2").Find("Stats").GetComponent<Text>().text =
                "<color=#4286a7>Units Killed:</color> " + GameState_Stats.GetStats(GameState_Stats.Type.PlayerUnitsKilled) +
                "\n<color=#4286a7>Knights Defeated:</color> " + GameState_Stats.GetStats(GameState_Stats.Type.KnightDefeated) +
                "\n<color=#4286a7>Convoys Raided:</color> " + GameState_Stats.GetStats(GameState_Stats.Type.ConvoyRaided) +
                "\n<color=#4286a7>Deaths:</color> " + GameState_Stats.GetStats(GameState_Stats.Type.Deaths)
            ;
            transform.Find("Text_2").Find("Stats_2").GetComponent<Text>().text =
                "<color=#4286a7>Combos Used:</color> " + GameState_Stats.GetStats(GameState_Stats.Type.ComboUsedCount) +
                "\n<color=#4286a7>Favorite Combo:</color> " + favoriteCombo + "(" + stats_combo[favoriteComboIndex] + ")" +
                "\n<color=#4286a7>Battles Won:</color> " + GameState_Stats.GetStats(GameState_Stats.Type.BattleWon) +
                "\n<color=#4286a7>Gold Spent:</color> " + GameState_Stats.GetStats(GameState_Stats.Type.GoldSpent)
            ;

            if (GameState.IsGameMode_NewGamePlus()) {
                // Each output is one character. For example, 0,1,2,3,4,5,6,7,8 join into
                // 01:23:45.678.
                MyUtils.GetTimeCharacterStrings(GameState.overmapTimer, out string h10, out string h, out string m10, out string m, out string s10, out string s, out string ms100, out string ms10, out string ms);
                string time_humanReadable = h10 + h + ":" + m10 + m + ":" + s10 + s + "." + ms100 + ms10 + ms;
                transform.Find("Text_2").Find("NewGamePlusUnlocked").GetComponent<Text>().text = "TIME: " + time_humanReadable;

                // The leaderboard gets the raw timer rounded to the nearest whole number (83.6
                // becomes 84), not the formatted string.
                Steamworks_Stats.UploadLeaderboardScores(Steamworks_Stats.Leaderboard.FastestTimeNewGamePlus, Mathf.RoundToInt(GameState.overmapTimer));
            }
        }

    }


    /// <summary>
    /// Static entry points forward to the single instance and throw a null reference if Awake has
    /// not set it yet.
    /// </summary>
    public static void Hide() {
        instance.Hide_Instance();
    }

    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

    public static void Show() {
        instance.Show_Instance();
    }

    public static bool IsVisible_Static() {
        return instance.IsVisible();
    }

    private bool IsVisible() {
        return gameObject.activeSelf;
    }

}
