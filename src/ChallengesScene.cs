/*
 * Runs the Challenges scene menu. Awake sends the player to the controller screen unless the main
 * menu has initialised, loads challenge progress and the leaderboard, wires localized labels and a
 * five-entry cursor menu, then opens one of three starting views. A static flag set by
 * LoadStraightIntoUpgrades outlives the scene load and sends Awake into a challenge's upgrades;
 * otherwise the workshop question shows while Options.b_AlreadySawAutoSubWorkshopQuestionDialog is
 * false, else the list. Both panels are handed ShowMain as their way back, so medals, bests and
 * tokens are redrawn each time the list returns.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Root of the Challenges scene: the challenge list, the detail and upgrade panels and the DLC
/// notice.
/// </summary>
public class ChallengesScene : MonoBehaviour {

    /// <summary>
    /// Set in Awake, even when it redirects; the static ShowDLCNotOwned reaches the scene only
    /// through it, so it needs a woken instance.
    /// </summary>
    private static ChallengesScene instance;

    // Set before the scene loads and read once it is up, so it outlives the scene switch.
    private static bool loadStraightIntoUpgrades;
    private static ChallengesMode.Challenge loadStraightIntoUpgradesChallenge;

    public ChallengesScene_Challenge challengesSceneChallenge;
    public ChallengesScene_AutoSubWorkshop challengesSceneAutoSubWorkshop;

    private CursorMenu cursorMenu;
    private Transform containerMain;
    private MyUtils.DelVoid refreshLabels;

    /// <summary>
    /// The notice text is fixed English; only its font follows the current language.
    /// </summary>
    public static void ShowDLCNotOwned() {
        Transform dlcNotOwned = instance.transform.Find("DLCNotOwned");
        dlcNotOwned.gameObject.SetActive(true);
        dlcNotOwned.Find("Text").GetComponent<Text>().font = Localization.GetFont();
        dlcNotOwned.Find("Text").GetComponent<Text>().text = "CHALLENGES DLC NOT OWNED";
    }

    // Loads the Challenges scene and opens the upgrades of this challenge once it is up.
    public static void LoadStraightIntoUpgrades(ChallengesMode.Challenge challenge) {
        // Awake clears this after using it, so the jump happens on one load only.
        loadStraightIntoUpgrades = true;
        loadStraightIntoUpgradesChallenge = challenge;
        Loader.Load("Challenges");
    }

    private void Awake() {
        instance = this;
        // The scene runs on what the main menu set up (the options, the Steam wrapper).
        if (!MainMenuHandler.alreadyInit) {
            Loader.Load("ControllerRecommended");
            return;
        }

        // Progress is read from challenges.chb before any list, panel or battle reads it.
        ChallengesMode.Init();
        ChallengeLeaderboard.Init(null);

        containerMain = transform.Find("Container_Main");
        // The notice starts hidden, and ShowMain hides it again each time the list returns.
        transform.Find("DLCNotOwned").gameObject.SetActive(false);

        // Kept in a field so OnDestroy can remove this same delegate; a new lambda there would not
        // match, and the handler would stay on the event.
        refreshLabels = () => {
            transform.Find("Label_Title").GetComponent<Text>().font = Localization.GetFont();
            containerMain.Find("BtnBack").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            containerMain.Find("BtnSuperSelf").Find("Label").GetComponent<Text>().font = Localization.GetFont();
            containerMain.Find("BtnProvideSupport").Find("Label").GetComponent<Text>().font = Localization.GetFont();
            containerMain.Find("BtnBleeding").Find("Label").GetComponent<Text>().font = Localization.GetFont();
            containerMain.Find("BtnArcherSurround").Find("Label").GetComponent<Text>().font = Localization.GetFont();

            transform.Find("Label_Title").GetComponent<Text>().text = Localization.GetString(Localization.Key.Challenges).ToUpper();
            containerMain.Find("BtnBack").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Back).ToUpper();
            containerMain.Find("BtnSuperSelf").Find("Label").GetComponent<Text>().text = GameMode_Challenge_SuperSelf.GetChallengeName().ToUpper();
            containerMain.Find("BtnProvideSupport").Find("Label").GetComponent<Text>().text = GameMode_Challenge_ProvideSupport.GetChallengeName().ToUpper();
            containerMain.Find("BtnBleeding").Find("Label").GetComponent<Text>().text = GameMode_Challenge_Bleeding.GetChallengeName().ToUpper();
            containerMain.Find("BtnArcherSurround").Find("Label").GetComponent<Text>().text = GameMode_Challenge_ArcherSurround.GetChallengeName().ToUpper();
        };
        // Once now for the current language, then again on every language change.
        refreshLabels();
        Localization.onChangeLanguage += refreshLabels;

        // The four challenges in a column, Back below them.
        cursorMenu = new CursorMenu();
        // The second and third numbers link each entry to the one before and after it, -1 where
        // there is none, chaining SuperSelf down to Back; the last two are -1 for every entry.
        // Each entry gets one delegate that hides its button's background and one that shows it.
        cursorMenu.AddCursorAction(0, -1, 1, -1, -1, SetBackgroundVisibility("BtnSuperSelf", false), SetBackgroundVisibility("BtnSuperSelf", true), () => ShowChallenge(ChallengesMode.Challenge.SuperSelf));
        cursorMenu.AddCursorAction(1, 0, 2, -1, -1, SetBackgroundVisibility("BtnProvideSupport", false), SetBackgroundVisibility("BtnProvideSupport", true), () => ShowChallenge(ChallengesMode.Challenge.ProvideSupport));
        cursorMenu.AddCursorAction(2, 1, 3, -1, -1, SetBackgroundVisibility("BtnBleeding", false), SetBackgroundVisibility("BtnBleeding", true), () => ShowChallenge(ChallengesMode.Challenge.Bleeding));
        cursorMenu.AddCursorAction(3, 2, 4, -1, -1, SetBackgroundVisibility("BtnArcherSurround", false), SetBackgroundVisibility("BtnArcherSurround", true), () => ShowChallenge(ChallengesMode.Challenge.ArcherSurround));
        cursorMenu.AddCursorAction(4, 3, -1, -1, -1, SetBackgroundVisibility("BtnBack", false), SetBackgroundVisibility("BtnBack", true), Click_Back);
        cursorMenu.SetupDirections();
        cursorMenu.SelectFirstAction();

        // The panels wake when first shown, with their callbacks in place.
        challengesSceneChallenge.Init(ShowMain, RefreshUpgradeTokenCount);
        challengesSceneChallenge.Hide();
        challengesSceneAutoSubWorkshop.Init(ShowMain);
        challengesSceneAutoSubWorkshop.Hide();

        // Drawn here as well as in ShowMain, because the upgrades and workshop paths below never
        // call ShowMain.
        RefreshChallengesInfo();
        RefreshUpgradeTokenCount();

        if (loadStraightIntoUpgrades) {
            loadStraightIntoUpgrades = false;
            ShowChallenge(loadStraightIntoUpgradesChallenge);
            challengesSceneChallenge.GoIntoUpgrades();
        } else if (!Options.b_AlreadySawAutoSubWorkshopQuestionDialog) {
            // The list and its cursor are switched off so only the workshop question takes input;
            // ShowMain, handed to it in Init, brings them back.
            containerMain.gameObject.SetActive(false);
            cursorMenu.active = false;
            challengesSceneAutoSubWorkshop.Show();
        } else {
            ShowMain();
        }
    }

    private void OnDestroy() {
        Localization.onChangeLanguage -= refreshLabels;
    }

    private void Update() {
        cursorMenu.Update();
    }

    /// <summary>
    /// Hides both panels and the notice, redraws the list's progress and gives input back to the
    /// list.
    /// </summary>
    private void ShowMain() {
        challengesSceneChallenge.Hide();
        challengesSceneAutoSubWorkshop.Hide();
        transform.Find("DLCNotOwned").gameObject.SetActive(false);
        containerMain.gameObject.SetActive(true);
        RefreshChallengesInfo();
        RefreshUpgradeTokenCount();
        cursorMenu.active = true;
    }

    /// <summary>
    /// The token count is refreshed after Show, so the panel's copy matches the list's.
    /// </summary>
    private void ShowChallenge(ChallengesMode.Challenge challenge) {
        containerMain.gameObject.SetActive(false);
        cursorMenu.active = false;
        challengesSceneChallenge.Show(challenge);
        RefreshUpgradeTokenCount();
    }

    private void Click_Back() {
        Loader.Load("MainMenu");
    }

    private void RefreshUpgradeTokenCount() {
        // The token count shows on the list and on the detail panel's upgrades.
        containerMain.Find("UpgradeText").GetComponent<Text>().text = "" + ChallengesMode.GetUpgradeTokens();
        challengesSceneChallenge.transform.Find("BtnUpgrades").Find("UpgradeText").GetComponent<Text>().text = "" + ChallengesMode.GetUpgradeTokens();
    }

    private void RefreshChallengesInfo() {
        RefreshChallengeInfo(containerMain.Find("BtnSuperSelf"), GameMode_Challenge_SuperSelf.Score.instance, GameMode_Challenge_SuperSelf.GetBestString());
        RefreshChallengeInfo(containerMain.Find("BtnProvideSupport"), GameMode_Challenge_ProvideSupport.Score.instance, GameMode_Challenge_ProvideSupport.GetBestString());
        RefreshChallengeInfo(containerMain.Find("BtnBleeding"), GameMode_Challenge_Bleeding.Score.instance, GameMode_Challenge_Bleeding.GetBestString());
        RefreshChallengeInfo(containerMain.Find("BtnArcherSurround"), GameMode_Challenge_ArcherSurround.Score.instance, GameMode_Challenge_ArcherSurround.GetBestString());
    }

    /// <summary>
    /// Each medal is white once reached before and black otherwise; the best string comes from the
    /// game mode and is shown as given.
    /// </summary>
    private void RefreshChallengeInfo(Transform btnChallenge, ChallengesMode.Score score, string bestString) {
        btnChallenge.Find("Best").GetComponent<Text>().text = bestString;
        btnChallenge.Find("MedalBronze").GetComponent<Image>().color = score.ReachedBronzeBefore() ? new Color(1, 1, 1) : new Color(0, 0, 0);
        btnChallenge.Find("MedalSilver").GetComponent<Image>().color = score.ReachedSilverBefore() ? new Color(1, 1, 1) : new Color(0, 0, 0);
        btnChallenge.Find("MedalGold").GetComponent<Image>().color = score.ReachedGoldBefore() ? new Color(1, 1, 1) : new Color(0, 0, 0);
    }

    /// <summary>
    /// Returns a delegate to run later, so each cursor entry can toggle its button's background;
    /// the button itself is looked up under containerMain now, when the menu is built.
    /// </summary>
    private MyUtils.DelVoid SetBackgroundVisibility(string transformName, bool visibility) {
        return MyUtils.SetBackgroundVisibility(containerMain.Find(transformName), visibility);
    }
}
