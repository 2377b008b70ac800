/*
 * Runs the challenges menu screen. Awake localises the labels, caches the two panel containers and
 * builds fixed cursor menus for the main list, the main-upgrade list and the challenge detail
 * panel. Start then fills in upgrade levels, token counts, best scores and medals. Update passes
 * input only to the cursor menu of the current Menu value, and SelectMenu is the one place that
 * changes that value, hiding the old highlight and showing the new one. Choosing a challenge
 * rebuilds the detail panel and a fresh cursor menu of upgrade rows made from prefab instances,
 * and every successful upgrade purchase refreshes its labels and then calls
 * ChallengesMode.SaveAll.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Collections.Generic;

/// <summary>
/// Finds all of its UI by child name at runtime, so the hierarchy must contain Label_Title,
/// Container_Main and Container_Challenge with the button children named in Awake; renaming any of
/// them breaks the Find chains.
/// </summary>
public class Challenges_Legacy : MonoBehaviour {
    
    /// <summary>
    /// Prefab for one challenge-upgrade row; it must have children named Text, Level, Cost,
    /// Background and Locked (with a Medal child), because ShowContainerChallenge looks each of
    /// them up by name.
    /// </summary>
    public Transform pfChallenges_Upgrade_Single;

    /// <summary>
    /// Starts as Main because that is the enum's first (default) value; only SelectMenu assigns it
    /// afterwards.
    /// </summary>
    private Menu activeMenu;
    /// <summary>
    /// Main panel menu: entry 0 opens main upgrades, 1 goes back to the main menu scene, and 2 to 5
    /// are the four challenge buttons.
    /// </summary>
    private CursorMenu cursorMenu;

    /// <summary>
    /// Cursor over the four main-upgrade rows inside Container_Main; it receives input only while
    /// activeMenu is MainUpgrades.
    /// </summary>
    private CursorMenu mainUpgradesCursorMenu;

    /// <summary>
    /// Cursor over Begin, Upgrades and Back on the challenge panel; it is built once and keeps its
    /// last index between visits.
    /// </summary>
    private CursorMenu challengeCursorMenu;
    /// <summary>
    /// Replaced by a new instance each time ShowContainerChallenge runs, so it is null until the
    /// first challenge is opened and always matches the rows currently shown.
    /// </summary>
    private CursorMenu challengeUpgradesCursorMenu;
    private Transform containerMain;
    private Transform containerChallenge;

    /// <summary>
    /// Chooses which challenge's data ShowContainerChallenge shows and which game
    /// Click_Challenge_Begin starts; SelectMenu sets it before the panel is rebuilt.
    /// </summary>
    private ChallengesMode.Challenge activeChallenge;
    /// <summary>
    /// Holds the same delegate instance that was added to Localization.onChangeLanguage, so
    /// OnDestroy can remove exactly that subscription.
    /// </summary>
    private MyUtils.DelVoid refreshLabelsHandler;

    private void Awake() {
        // When the main menu has not initialised yet, loads the ControllerRecommended scene and
        // stops, leaving every field unset; OnDestroy guards on refreshLabelsHandler being null
        // for this case.
        if (!MainMenuHandler.alreadyInit) {
            Loader.Load("ControllerRecommended");
            return;
        }
        Debug.Log("Challenges_Legacy.Awake();");

        // Sets the font on every static label first, then its text, so that a language switch that
        // changes the font is also applied; the same lambda runs now and on each language change.
        MyUtils.DelVoid refreshLabels = () => {
            transform.Find("Label_Title").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Container_Main").Find("BtnMainUpgrades").Find("Label_MainUpgrades").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Container_Main").Find("BtnMainUpgrades").Find("MovementSpeed").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Container_Main").Find("BtnMainUpgrades").Find("Health").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Container_Main").Find("BtnMainUpgrades").Find("DashRecharge").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Container_Main").Find("BtnMainUpgrades").Find("PassiveCombo").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Container_Main").Find("BtnBack").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Container_Challenge").Find("BtnBegin").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Container_Challenge").Find("BtnBack").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Container_Challenge").Find("BtnUpgrades").Find("Label_Upgrades").GetComponent<Text>().font = Localization.GetFont();

            transform.Find("Container_Main").Find("BtnSuperSelf").Find("Label").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Container_Main").Find("BtnProvideSupport").Find("Label").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Container_Main").Find("BtnBleeding").Find("Label").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Container_Main").Find("BtnArcherSurround").Find("Label").GetComponent<Text>().font = Localization.GetFont();

            // Localised captions are upper-cased here, while the four main-upgrade names below are
            // shown as GetUpgradeName returns them.
            transform.Find("Label_Title").GetComponent<Text>().text = Localization.GetString(Localization.Key.Challenges).ToUpper();
            transform.Find("Container_Main").Find("BtnMainUpgrades").Find("Label_MainUpgrades").GetComponent<Text>().text = Localization.GetString(Localization.Key.MainUpgrades).ToUpper();
            transform.Find("Container_Main").Find("BtnBack").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Back).ToUpper();

            transform.Find("Container_Main").Find("BtnMainUpgrades").Find("MovementSpeed").Find("Text").GetComponent<Text>().text = ChallengesMode.MainUpgrades.instance.GetUpgradeName(ChallengesMode.MainUpgrades.Type.MovementSpeed);
            transform.Find("Container_Main").Find("BtnMainUpgrades").Find("Health").Find("Text").GetComponent<Text>().text = ChallengesMode.MainUpgrades.instance.GetUpgradeName(ChallengesMode.MainUpgrades.Type.HealthMax);
            transform.Find("Container_Main").Find("BtnMainUpgrades").Find("DashRecharge").Find("Text").GetComponent<Text>().text = ChallengesMode.MainUpgrades.instance.GetUpgradeName(ChallengesMode.MainUpgrades.Type.DashTimer);
            transform.Find("Container_Main").Find("BtnMainUpgrades").Find("PassiveCombo").Find("Text").GetComponent<Text>().text = ChallengesMode.MainUpgrades.instance.GetUpgradeName(ChallengesMode.MainUpgrades.Type.PassiveCombo);

            transform.Find("Container_Challenge").Find("BtnBegin").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Begin).ToUpper();
            transform.Find("Container_Challenge").Find("BtnBack").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Back).ToUpper();
            transform.Find("Container_Challenge").Find("BtnUpgrades").Find("Label_Upgrades").GetComponent<Text>().text = Localization.GetString(Localization.Key.Upgrades).ToUpper();

            transform.Find("Container_Main").Find("BtnSuperSelf").Find("Label").GetComponent<Text>().text = Localization.GetString(Localization.Key.Combo_SuperSelf).ToUpper();
            transform.Find("Container_Main").Find("BtnProvideSupport").Find("Label").GetComponent<Text>().text = Localization.GetString(Localization.Key.Challenge_ProvideSupport).ToUpper();
            transform.Find("Container_Main").Find("BtnBleeding").Find("Label").GetComponent<Text>().text = Localization.GetString(Localization.Key.Challenge_Bleeding).ToUpper();
            transform.Find("Container_Main").Find("BtnArcherSurround").Find("Label").GetComponent<Text>().text = Localization.GetString(Localization.Key.Challenge_ArcherSurround).ToUpper();
        };
        // Run once immediately so the labels are right before the first frame, then subscribe so
        // that later language changes repeat it.
        refreshLabels();
        Localization.onChangeLanguage += refreshLabels;
        refreshLabelsHandler = refreshLabels;

        // Cached because SetBackgroundVisibility, the refresh methods and ShowContainerMain below
        // all use them; they must be set before ShowContainerMain runs.
        this.containerMain = transform.Find("Container_Main");
        this.containerChallenge = transform.Find("Container_Challenge");

        // Shows the main panel and hides the challenge panel, matching activeMenu's default of
        // Main.
        ShowContainerMain();

        // Each entry takes its own index, four neighbour indices (-1 for none) and three
        // delegates: hide highlight, show highlight and click. The links are paired: entry 0 names
        // 1 and entry 1 names 0 in the opposite slot, and likewise for 2 and 3.
        cursorMenu = new CursorMenu();
        cursorMenu.AddCursorAction(0, -1, 1, 2, -1,    SetBackgroundVisibility(containerMain.Find("BtnMainUpgrades"), false), SetBackgroundVisibility(containerMain.Find("BtnMainUpgrades"), true), Click_MainUpgrades);
        cursorMenu.AddCursorAction(1, 0, -1, -1, -1,    SetBackgroundVisibility(containerMain.Find("BtnBack"), false), SetBackgroundVisibility(containerMain.Find("BtnBack"), true), Click_Back);
        cursorMenu.AddCursorAction(2, -1, 3, -1, 0,    SetBackgroundVisibility(containerMain.Find("BtnSuperSelf"), false), SetBackgroundVisibility(containerMain.Find("BtnSuperSelf"), true), Click_SuperSelf);
        cursorMenu.AddCursorAction(3, 2, 4, -1, 0,     SetBackgroundVisibility(containerMain.Find("BtnProvideSupport"), false), SetBackgroundVisibility(containerMain.Find("BtnProvideSupport"), true), Click_ProvideSupport);
        cursorMenu.AddCursorAction(4, 3, 5, -1, 0,     SetBackgroundVisibility(containerMain.Find("BtnBleeding"), false), SetBackgroundVisibility(containerMain.Find("BtnBleeding"), true), Click_Bleeding);
        cursorMenu.AddCursorAction(5, 4, -1, -1, 0,    SetBackgroundVisibility(containerMain.Find("BtnArcherSurround"), false), SetBackgroundVisibility(containerMain.Find("BtnArcherSurround"), true), Click_ArcherSurround);

        // Called after all entries are added, since the neighbour indices refer to entries that
        // must already exist.
        cursorMenu.SetupDirections();
        // The first challenge button (index 2, SuperSelf) starts highlighted instead of Main
        // Upgrades.
        cursorMenu.SelectActionIndex(2);

        mainUpgradesCursorMenu = new CursorMenu();
        Transform transBtnMainUpgrades = containerMain.Find("BtnMainUpgrades");
        mainUpgradesCursorMenu.AddCursorAction(0, -1, 1, -1, -1,   SetBackgroundVisibility(transBtnMainUpgrades.Find("MovementSpeed"),false), SetBackgroundVisibility(transBtnMainUpgrades.Find("MovementSpeed"),true), Click_MainUpgrades_MovementSpeed);
        mainUpgradesCursorMenu.AddCursorAction(1, 0, 2, -1, -1,   SetBackgroundVisibility(transBtnMainUpgrades.Find("Health"),false), SetBackgroundVisibility(transBtnMainUpgrades.Find("Health"),true), Click_MainUpgrades_Health);
        mainUpgradesCursorMenu.AddCursorAction(2, 1, 3, -1, -1,    SetBackgroundVisibility(transBtnMainUpgrades.Find("DashRecharge"),false), SetBackgroundVisibility(transBtnMainUpgrades.Find("DashRecharge"),true), Click_MainUpgrades_DashRecharge);
        mainUpgradesCursorMenu.AddCursorAction(3, 2, -1, -1, -1,   SetBackgroundVisibility(transBtnMainUpgrades.Find("PassiveCombo"),false), SetBackgroundVisibility(transBtnMainUpgrades.Find("PassiveCombo"),true), Click_MainUpgrades_PassiveCombo);

        mainUpgradesCursorMenu.SetupDirections();
        // Selecting and then deselecting gives the menu a current entry but hides its highlight,
        // so no upgrade row looks active while the main list has the cursor.
        mainUpgradesCursorMenu.SelectFirstAction();
        mainUpgradesCursorMenu.TriggerDeselectFunc();

        challengeCursorMenu = new CursorMenu();
        challengeCursorMenu.AddCursorAction(0, -1, 1, -1, -1,   SetBackgroundVisibility(containerChallenge.Find("BtnBegin"), false), SetBackgroundVisibility(containerChallenge.Find("BtnBegin"), true), Click_Challenge_Begin);
        challengeCursorMenu.AddCursorAction(1, 0, 2, -1, -1,   SetBackgroundVisibility(containerChallenge.Find("BtnUpgrades"), false), SetBackgroundVisibility(containerChallenge.Find("BtnUpgrades"), true), Click_Challenge_Upgrades);
        challengeCursorMenu.AddCursorAction(2, 1, -1, -1, -1,   SetBackgroundVisibility(containerChallenge.Find("BtnBack"), false), SetBackgroundVisibility(containerChallenge.Find("BtnBack"), true), Click_Challenge_Back);
        challengeCursorMenu.SetupDirections();
        // No deselect follows, since this highlight sits inside Container_Challenge, which stays
        // hidden until a challenge is opened.
        challengeCursorMenu.SelectFirstAction();
    }

    /// <summary>
    /// Subscribed in Start and called once there, then removed in OnDestroy; its body is empty.
    /// </summary>
    private void OnChangeInput() {
        
    }

    /// <summary>
    /// Removes both event subscriptions so the static events do not call back into a destroyed
    /// object; removing a handler that was never added has no effect.
    /// </summary>
    private void OnDestroy() {
        if (refreshLabelsHandler != null) {
            Localization.onChangeLanguage -= refreshLabelsHandler;
        }
        InputHandler.onChangeInput -= OnChangeInput;
    }

    /// <summary>
    /// Runs after Awake, so the containers are cached before the refresh methods look inside them.
    /// </summary>
    private void Start() {
        InputHandler.onChangeInput += OnChangeInput;
        OnChangeInput();

        RefreshMainUpgradeLevels();
        RefreshUpgradeTokenCount();
        RefreshChallengesInfo();

        Debug.Log("##### INIT CHALLENGE");
    }

    /// <summary>
    /// Resolves the named child relative to this object each time the delegate runs, not when the
    /// delegate is created.
    /// </summary>
    private MyUtils.DelVoid SetBackgroundVisibility(string transformName, bool visibility) {
        return () => {
            transform.Find(transformName).Find("Background").gameObject.SetActive(visibility);
        };
    }
    /// <summary>
    /// Captures the given transform directly; the delegate toggles that transform's child named
    /// Background.
    /// </summary>
    private MyUtils.DelVoid SetBackgroundVisibility(Transform backgroundParent, bool visibility) {
        return () => {
            backgroundParent.Find("Background").gameObject.SetActive(visibility);
        };
    }

    /// <summary>
    /// Rewrites the level, cost and cost visibility for all four main upgrades from
    /// ChallengesMode.MainUpgrades.instance. It is called from Start and after each successful
    /// purchase.
    /// </summary>
    private void RefreshMainUpgradeLevels() {
        containerMain.Find("BtnMainUpgrades").Find("MovementSpeed").Find("Level").GetComponent<Text>().text = "" + ChallengesMode.MainUpgrades.instance.GetLevel(ChallengesMode.MainUpgrades.Type.MovementSpeed);
        containerMain.Find("BtnMainUpgrades").Find("Health").Find("Level").GetComponent<Text>().text =         "" + ChallengesMode.MainUpgrades.instance.GetLevel(ChallengesMode.MainUpgrades.Type.HealthMax);
        containerMain.Find("BtnMainUpgrades").Find("DashRecharge").Find("Level").GetComponent<Text>().text =    "" + ChallengesMode.MainUpgrades.instance.GetLevel(ChallengesMode.MainUpgrades.Type.DashTimer);
        containerMain.Find("BtnMainUpgrades").Find("PassiveCombo").Find("Level").GetComponent<Text>().text =    "" + ChallengesMode.MainUpgrades.instance.GetLevel(ChallengesMode.MainUpgrades.Type.PassiveCombo);

        // The cost is shown with a leading minus, so a cost of 3 shows as "-3".
        containerMain.Find("BtnMainUpgrades").Find("MovementSpeed").Find("Cost").GetComponent<Text>().text = "-" + ChallengesMode.MainUpgrades.instance.GetUpgradeCost(ChallengesMode.MainUpgrades.Type.MovementSpeed);
        containerMain.Find("BtnMainUpgrades").Find("Health").Find("Cost").GetComponent<Text>().text =         "-" + ChallengesMode.MainUpgrades.instance.GetUpgradeCost(ChallengesMode.MainUpgrades.Type.HealthMax);
        containerMain.Find("BtnMainUpgrades").Find("DashRecharge").Find("Cost").GetComponent<Text>().text =    "-" + ChallengesMode.MainUpgrades.instance.GetUpgradeCost(ChallengesMode.MainUpgrades.Type.DashTimer);
        containerMain.Find("BtnMainUpgrades").Find("PassiveCombo").Find("Cost").GetComponent<Text>().text =    "-" + ChallengesMode.MainUpgrades.instance.GetUpgradeCost(ChallengesMode.MainUpgrades.Type.PassiveCombo);

        // The cost label is hidden when CanIncreaseUpgradeLevel is false for that upgrade, so
        // nothing is shown as buyable when it cannot be raised.
        containerMain.Find("BtnMainUpgrades").Find("MovementSpeed").Find("Cost").gameObject.SetActive(ChallengesMode.MainUpgrades.instance.CanIncreaseUpgradeLevel(ChallengesMode.MainUpgrades.Type.MovementSpeed));
        containerMain.Find("BtnMainUpgrades").Find("Health").Find("Cost").gameObject.SetActive(ChallengesMode.MainUpgrades.instance.CanIncreaseUpgradeLevel(ChallengesMode.MainUpgrades.Type.HealthMax));
        containerMain.Find("BtnMainUpgrades").Find("DashRecharge").Find("Cost").gameObject.SetActive(ChallengesMode.MainUpgrades.instance.CanIncreaseUpgradeLevel(ChallengesMode.MainUpgrades.Type.DashTimer));
        containerMain.Find("BtnMainUpgrades").Find("PassiveCombo").Find("Cost").gameObject.SetActive(ChallengesMode.MainUpgrades.instance.CanIncreaseUpgradeLevel(ChallengesMode.MainUpgrades.Type.PassiveCombo));
    }

    /// <summary>
    /// Writes the same token count into both panels, so the hidden panel is already correct when it
    /// is shown.
    /// </summary>
    private void RefreshUpgradeTokenCount() {
        containerMain.Find("BtnMainUpgrades").Find("UpgradeText").GetComponent<Text>().text = "" + ChallengesMode.GetUpgradeTokens();
        containerChallenge.Find("BtnUpgrades").Find("UpgradeText").GetComponent<Text>().text = "" + ChallengesMode.GetUpgradeTokens();
    }

    /// <summary>
    /// Fills each of the four challenge buttons on the main panel with its best-score string, medal
    /// tint and upgrade progress.
    /// </summary>
    private void RefreshChallengesInfo() {
        ChallengesMode.Score superSelfScore = GameMode_Challenge_SuperSelf.Score.instance;
        containerMain.Find("BtnSuperSelf").Find("Best").GetComponent<Text>().text = GameMode_Challenge_SuperSelf.GetBestString();
        // Each medal shows white if it has been reached before and black otherwise; Color(r, g, b)
        // keeps alpha at 1, so an unearned medal shows as a black shape.
        containerMain.Find("BtnSuperSelf").Find("MedalBronze").GetComponent<Image>().color = superSelfScore.ReachedBronzeBefore() ? new Color(1, 1, 1) : new Color(0, 0, 0);
        containerMain.Find("BtnSuperSelf").Find("MedalSilver").GetComponent<Image>().color = superSelfScore.ReachedSilverBefore() ? new Color(1, 1, 1) : new Color(0, 0, 0);
        containerMain.Find("BtnSuperSelf").Find("MedalGold").GetComponent<Image>().color = superSelfScore.ReachedGoldBefore() ? new Color(1, 1, 1) : new Color(0, 0, 0);
        // Shows progress as the localised Upgrades word, a colon, the summed levels and the summed
        // maximums, for example "Upgrades: 3/12".
        containerMain.Find("BtnSuperSelf").Find("Upgrades").GetComponent<Text>().text = Localization.GetString(Localization.Key.Upgrades) + ": " + GameMode_Challenge_SuperSelf.Upgrades.instance.GetTotalUpgradeLevels() + "/" + GameMode_Challenge_SuperSelf.Upgrades.instance.GetTotalMaxUpgradeLevels();

        ChallengesMode.Score provideSupportScore = GameMode_Challenge_ProvideSupport.Score.instance;
        containerMain.Find("BtnProvideSupport").Find("Best").GetComponent<Text>().text = GameMode_Challenge_ProvideSupport.GetBestString();
        containerMain.Find("BtnProvideSupport").Find("MedalBronze").GetComponent<Image>().color = provideSupportScore.ReachedBronzeBefore() ? new Color(1, 1, 1) : new Color(0, 0, 0);
        containerMain.Find("BtnProvideSupport").Find("MedalSilver").GetComponent<Image>().color = provideSupportScore.ReachedSilverBefore() ? new Color(1, 1, 1) : new Color(0, 0, 0);
        containerMain.Find("BtnProvideSupport").Find("MedalGold").GetComponent<Image>().color = provideSupportScore.ReachedGoldBefore() ? new Color(1, 1, 1) : new Color(0, 0, 0);
        containerMain.Find("BtnProvideSupport").Find("Upgrades").GetComponent<Text>().text = Localization.GetString(Localization.Key.Upgrades) + ": " + GameMode_Challenge_ProvideSupport.Upgrades.instance.GetTotalUpgradeLevels() + "/" + GameMode_Challenge_ProvideSupport.Upgrades.instance.GetTotalMaxUpgradeLevels();

        ChallengesMode.Score bleedingScore = GameMode_Challenge_Bleeding.Score.instance;
        containerMain.Find("BtnBleeding").Find("Best").GetComponent<Text>().text = GameMode_Challenge_Bleeding.GetBestString();
        containerMain.Find("BtnBleeding").Find("MedalBronze").GetComponent<Image>().color = bleedingScore.ReachedBronzeBefore() ? new Color(1, 1, 1) : new Color(0, 0, 0);
        containerMain.Find("BtnBleeding").Find("MedalSilver").GetComponent<Image>().color = bleedingScore.ReachedSilverBefore() ? new Color(1, 1, 1) : new Color(0, 0, 0);
        containerMain.Find("BtnBleeding").Find("MedalGold").GetComponent<Image>().color = bleedingScore.ReachedGoldBefore() ? new Color(1, 1, 1) : new Color(0, 0, 0);
        containerMain.Find("BtnBleeding").Find("Upgrades").GetComponent<Text>().text = Localization.GetString(Localization.Key.Upgrades) + ": " + GameMode_Challenge_Bleeding.Upgrades.instance.GetTotalUpgradeLevels() + "/" + GameMode_Challenge_Bleeding.Upgrades.instance.GetTotalMaxUpgradeLevels();

        ChallengesMode.Score archerSurroundScore = GameMode_Challenge_ArcherSurround.Score.instance;
        containerMain.Find("BtnArcherSurround").Find("Best").GetComponent<Text>().text = GameMode_Challenge_ArcherSurround.GetBestString();
        containerMain.Find("BtnArcherSurround").Find("MedalBronze").GetComponent<Image>().color = archerSurroundScore.ReachedBronzeBefore() ? new Color(1, 1, 1) : new Color(0, 0, 0);
        containerMain.Find("BtnArcherSurround").Find("MedalSilver").GetComponent<Image>().color = archerSurroundScore.ReachedSilverBefore() ? new Color(1, 1, 1) : new Color(0, 0, 0);
        containerMain.Find("BtnArcherSurround").Find("MedalGold").GetComponent<Image>().color = archerSurroundScore.ReachedGoldBefore() ? new Color(1, 1, 1) : new Color(0, 0, 0);
        containerMain.Find("BtnArcherSurround").Find("Upgrades").GetComponent<Text>().text = Localization.GetString(Localization.Key.Upgrades) + ": " + GameMode_Challenge_ArcherSurround.Upgrades.instance.GetTotalUpgradeLevels() + "/" + GameMode_Challenge_ArcherSurround.Upgrades.instance.GetTotalMaxUpgradeLevels();
    }
    
    /// <summary>
    /// Main panel entry 0; the upgrade rows live inside Container_Main, so no panel switch takes
    /// place.
    /// </summary>
    private void Click_MainUpgrades() {
        SelectMenu(Menu.MainUpgrades);
    }
    /// <summary>
    /// Leaves this scene for MainMenu; OnDestroy then removes the event subscriptions.
    /// </summary>
    private void Click_Back() {
        Loader.Load("MainMenu");
    }
    /// <summary>
    /// Each challenge button passes its own Challenge value, which SelectMenu stores in
    /// activeChallenge before building the detail panel.
    /// </summary>
    private void Click_SuperSelf() {
        SelectMenu(Menu.Challenge, ChallengesMode.Challenge.SuperSelf);
    }
    private void Click_ProvideSupport() {
        SelectMenu(Menu.Challenge, ChallengesMode.Challenge.ProvideSupport);
    }
    private void Click_Bleeding() {
        SelectMenu(Menu.Challenge, ChallengesMode.Challenge.Bleeding);
    }
    private void Click_ArcherSurround() {
        SelectMenu(Menu.Challenge, ChallengesMode.Challenge.ArcherSurround);
    }
    
    /// <summary>
    /// TryUpgrade returns whether the purchase happened; only then are the labels and token counts
    /// redrawn and the progress saved, so a refused purchase changes nothing on screen.
    /// </summary>
    private void Click_MainUpgrades_MovementSpeed() {
        if (ChallengesMode.MainUpgrades.instance.TryUpgrade(ChallengesMode.MainUpgrades.Type.MovementSpeed)) {
            RefreshMainUpgradeLevels();
            RefreshUpgradeTokenCount();
            ChallengesMode.SaveAll();
        }
    }
    private void Click_MainUpgrades_Health() {
        if (ChallengesMode.MainUpgrades.instance.TryUpgrade(ChallengesMode.MainUpgrades.Type.HealthMax)) {
            RefreshMainUpgradeLevels();
            RefreshUpgradeTokenCount();
            ChallengesMode.SaveAll();
        }
    }
    private void Click_MainUpgrades_DashRecharge() {
        if (ChallengesMode.MainUpgrades.instance.TryUpgrade(ChallengesMode.MainUpgrades.Type.DashTimer)) {
            RefreshMainUpgradeLevels();
            RefreshUpgradeTokenCount();
            ChallengesMode.SaveAll();
        }
    }
    private void Click_MainUpgrades_PassiveCombo() {
        if (ChallengesMode.MainUpgrades.instance.TryUpgrade(ChallengesMode.MainUpgrades.Type.PassiveCombo)) {
            RefreshMainUpgradeLevels();
            RefreshUpgradeTokenCount();
            ChallengesMode.SaveAll();
        }
    }

    /// <summary>
    /// Starts the game for activeChallenge; there is no default case, so a value not listed here
    /// does nothing.
    /// </summary>
    private void Click_Challenge_Begin() {
        switch (activeChallenge) {
        case ChallengesMode.Challenge.SuperSelf: GameMode_Challenge_SuperSelf.BeginGame(); break;
        case ChallengesMode.Challenge.ProvideSupport: GameMode_Challenge_ProvideSupport.BeginGame(); break;
        case ChallengesMode.Challenge.Bleeding: GameMode_Challenge_Bleeding.BeginGame(); break;
        case ChallengesMode.Challenge.ArcherSurround: GameMode_Challenge_ArcherSurround.BeginGame(); break;
        }
    }
    /// <summary>
    /// Passes activeChallenge on so the challenge is kept, although SelectMenu uses the argument
    /// only for Menu.Challenge.
    /// </summary>
    private void Click_Challenge_Upgrades() {
        SelectMenu(Menu.ChallengeUpgrades, activeChallenge);
    }
    private void Click_Challenge_Back() {
        SelectMenu(Menu.Main);
    }

    /// <summary>
    /// Only the active menu's CursorMenu is updated each frame, so navigation and clicks reach one
    /// list at a time.
    /// </summary>
    private void Update() {
        switch (activeMenu) {
        case Menu.Main:
            cursorMenu.Update();
            break;
        case Menu.MainUpgrades:
            mainUpgradesCursorMenu.Update();
            // In the sub-menus the back button returns to the main list; the main list itself has
            // no back handling here and relies on its BtnBack entry.
            if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
                SelectMenu(Menu.Main);
            }
            break;
        case Menu.Challenge:
            challengeCursorMenu.Update();
            if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
                SelectMenu(Menu.Main);
            }
            break;
        case Menu.ChallengeUpgrades:
            challengeUpgradesCursorMenu.Update();
            if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
                // Returning from the upgrade rows goes through Menu.Challenge, which rebuilds the
                // challenge panel and its upgrade rows from scratch.
                SelectMenu(Menu.Challenge, activeChallenge);
            }
            break;
        }
    }

    /// <summary>
    /// The challenge argument is read only when menu is Challenge; other menus ignore its SuperSelf
    /// default.
    /// </summary>
    private void SelectMenu(Menu menu, ChallengesMode.Challenge challenge = ChallengesMode.Challenge.SuperSelf) {
        // The exit step for the menu being left: only MainUpgrades hides its highlight here, while
        // the other menus' highlights are hidden by the entry cases below.
        switch (activeMenu) {
        case Menu.Main:
            break;
        case Menu.MainUpgrades:
            mainUpgradesCursorMenu.TriggerDeselectFunc();
            break;
        case Menu.Challenge:
            break;
        case Menu.ChallengeUpgrades:
            break;
        }

        // Set before the entry steps so that Update sends the next frame's input to the new menu.
        activeMenu = menu;
        switch (menu) {
        // Restores the main panel and puts the cursor back on the entry it was on before leaving.
        case Menu.Main:
            ShowContainerMain();
            cursorMenu.SelectPreviouslySelectedIndex();
            break;
        case Menu.MainUpgrades:
            // Hides the main-list highlight and moves the cursor to the first main-upgrade row;
            // Container_Main stays visible because these rows are part of it.
            cursorMenu.TriggerDeselectFunc();
            mainUpgradesCursorMenu.SelectFirstAction();
            break;
        case Menu.Challenge:
            cursorMenu.TriggerDeselectFunc();
            challengeCursorMenu.SelectPreviouslySelectedIndex();
            // Must be assigned before ShowContainerChallenge, which switches on activeChallenge to
            // choose the texts, score and upgrade rows.
            activeChallenge = challenge;
            ShowContainerChallenge();
            // ShowContainerChallenge has just created and selected the new upgrade-row menu, so
            // its highlight is hidden afterwards, leaving only the Begin/Upgrades/Back cursor
            // visible.
            challengeUpgradesCursorMenu.TriggerDeselectFunc();
            break;
        case Menu.ChallengeUpgrades:
            // Moves the highlight from the challenge buttons into the upgrade rows created by the
            // last ShowContainerChallenge.
            challengeCursorMenu.TriggerDeselectFunc();
            challengeUpgradesCursorMenu.SelectFirstAction();
            break;
        }
    }

    /// <summary>
    /// The two panels are mutually exclusive: each Show method turns one on and the other off.
    /// </summary>
    private void ShowContainerMain() {
        containerMain.gameObject.SetActive(true);
        containerChallenge.gameObject.SetActive(false);
    }
    /// <summary>
    /// Besides swapping panels, this rebuilds everything that depends on activeChallenge: title,
    /// description, best score, medals and one row per upgrade.
    /// </summary>
    private void ShowContainerChallenge() {
        containerMain.gameObject.SetActive(false);
        containerChallenge.gameObject.SetActive(true);

        Transform upgradeParent = containerChallenge.Find("BtnUpgrades").Find("Container");
        // Old rows are destroyed and a new CursorMenu is made, so no delegate from a previously
        // shown challenge stays reachable.
        MyUtils.DestroyChildren(upgradeParent);
        challengeUpgradesCursorMenu = new CursorMenu();

        Transform challengeTrans = containerChallenge.Find("BtnChallenge");
        // Counts every row, locked or not, so that it sets each row's vertical slot.
        int indexUpgrade = 0;
        // Composed with += for each unlocked row in the loop below, so one call redraws all
        // unlocked rows.
        MyUtils.DelVoid refreshUpgradeLevels = null;
        ChallengesMode.Score score;
        switch (activeChallenge) {
        // Sharing the default label with SuperSelf means every path assigns score, which the
        // compiler needs before score is used after the switch.
        default:
        case ChallengesMode.Challenge.SuperSelf: 
            challengeTrans.Find("Label").GetComponent<Text>().text = GameMode_Challenge_SuperSelf.GetChallengeName().ToUpper();
            challengeTrans.Find("ChallengeText").GetComponent<Text>().text = GameMode_Challenge_SuperSelf.GetChallengeDescription();
            challengeTrans.Find("Best").GetComponent<Text>().text = GameMode_Challenge_SuperSelf.GetBestString();
            score = GameMode_Challenge_SuperSelf.Score.instance;
            break;
        case ChallengesMode.Challenge.ProvideSupport: 
            challengeTrans.Find("Label").GetComponent<Text>().text = GameMode_Challenge_ProvideSupport.GetChallengeName().ToUpper();
            challengeTrans.Find("ChallengeText").GetComponent<Text>().text = GameMode_Challenge_ProvideSupport.GetChallengeDescription();
            challengeTrans.Find("Best").GetComponent<Text>().text = GameMode_Challenge_ProvideSupport.GetBestString();
            score = GameMode_Challenge_ProvideSupport.Score.instance;
            break;
        case ChallengesMode.Challenge.Bleeding: 
            challengeTrans.Find("Label").GetComponent<Text>().text = GameMode_Challenge_Bleeding.GetChallengeName().ToUpper();
            challengeTrans.Find("ChallengeText").GetComponent<Text>().text = GameMode_Challenge_Bleeding.GetChallengeDescription();
            challengeTrans.Find("Best").GetComponent<Text>().text = GameMode_Challenge_Bleeding.GetBestString();
            score = GameMode_Challenge_Bleeding.Score.instance;
            break;
        case ChallengesMode.Challenge.ArcherSurround: 
            challengeTrans.Find("Label").GetComponent<Text>().text = GameMode_Challenge_ArcherSurround.GetChallengeName().ToUpper();
            challengeTrans.Find("ChallengeText").GetComponent<Text>().text = GameMode_Challenge_ArcherSurround.GetChallengeDescription();
            challengeTrans.Find("Best").GetComponent<Text>().text = GameMode_Challenge_ArcherSurround.GetBestString();
            score = GameMode_Challenge_ArcherSurround.Score.instance;
            break;
        }

        // Collects delegates over the four unrelated Upgrades types so that one loop can build the
        // rows whichever challenge is active.
        List<ChallengeUpgradeInfo> challengeUpgradeInfoList = new List<ChallengeUpgradeInfo>();
        switch (activeChallenge) {
        default:
        case ChallengesMode.Challenge.SuperSelf:
            GameMode_Challenge_SuperSelf.Upgrades superSelfUpgrades = GameMode_Challenge_SuperSelf.Upgrades.instance;
            foreach (var type in superSelfUpgrades.GetTypeArr()) {
                // Each lambda captures its own copy of the upgrade type, so every row acts on its
                // own upgrade.
                var typeFinal = type;
                // Declared without new, so all six fields must be assigned before the struct can
                // be added to the list.
                ChallengeUpgradeInfo challengeUpgradeInfo;
                challengeUpgradeInfo.unlockChallengeState = superSelfUpgrades.GetUnlockChallengeState(typeFinal);
                challengeUpgradeInfo.upgradeName = superSelfUpgrades.GetUpgradeName(typeFinal);
                // Level and cost are wrapped in delegates, so each refresh reads the current
                // values instead of those present when the row was built.
                challengeUpgradeInfo.getLevel = () => "" + superSelfUpgrades.GetLevel(typeFinal);
                challengeUpgradeInfo.getUpgradeCost = () => "-" + superSelfUpgrades.GetUpgradeCost(typeFinal);
                challengeUpgradeInfo.canIncreaseUpgradeLevel = () => superSelfUpgrades.CanIncreaseUpgradeLevel(typeFinal);
                challengeUpgradeInfo.tryUpgrade = () => superSelfUpgrades.TryUpgrade(typeFinal);
                challengeUpgradeInfoList.Add(challengeUpgradeInfo);
            }
            break;
        case ChallengesMode.Challenge.ProvideSupport:
            GameMode_Challenge_ProvideSupport.Upgrades provideSupportUpgrades = GameMode_Challenge_ProvideSupport.Upgrades.instance;
            foreach (var type in provideSupportUpgrades.GetTypeArr()) {
                var typeFinal = type;
                ChallengeUpgradeInfo challengeUpgradeInfo;
                challengeUpgradeInfo.unlockChallengeState = provideSupportUpgrades.GetUnlockChallengeState(typeFinal);
                challengeUpgradeInfo.upgradeName = provideSupportUpgrades.GetUpgradeName(typeFinal);
                challengeUpgradeInfo.getLevel = () => "" + provideSupportUpgrades.GetLevel(typeFinal);
                challengeUpgradeInfo.getUpgradeCost = () => "-" + provideSupportUpgrades.GetUpgradeCost(typeFinal);
                challengeUpgradeInfo.canIncreaseUpgradeLevel = () => provideSupportUpgrades.CanIncreaseUpgradeLevel(typeFinal);
                challengeUpgradeInfo.tryUpgrade = () => provideSupportUpgrades.TryUpgrade(typeFinal);
                challengeUpgradeInfoList.Add(challengeUpgradeInfo);
            }
            break;
        case ChallengesMode.Challenge.Bleeding:
            GameMode_Challenge_Bleeding.Upgrades bleedingUpgrades = GameMode_Challenge_Bleeding.Upgrades.instance;
            foreach (var type in bleedingUpgrades.GetTypeArr()) {
                var typeFinal = type;
                ChallengeUpgradeInfo challengeUpgradeInfo;
                challengeUpgradeInfo.unlockChallengeState = bleedingUpgrades.GetUnlockChallengeState(typeFinal);
                challengeUpgradeInfo.upgradeName = bleedingUpgrades.GetUpgradeName(typeFinal);
                challengeUpgradeInfo.getLevel = () => "" + bleedingUpgrades.GetLevel(typeFinal);
                challengeUpgradeInfo.getUpgradeCost = () => "-" + bleedingUpgrades.GetUpgradeCost(typeFinal);
                challengeUpgradeInfo.canIncreaseUpgradeLevel = () => bleedingUpgrades.CanIncreaseUpgradeLevel(typeFinal);
                challengeUpgradeInfo.tryUpgrade = () => bleedingUpgrades.TryUpgrade(typeFinal);
                challengeUpgradeInfoList.Add(challengeUpgradeInfo);
            }
            break;
        case ChallengesMode.Challenge.ArcherSurround:
            GameMode_Challenge_ArcherSurround.Upgrades archerSurroundUpgrades = GameMode_Challenge_ArcherSurround.Upgrades.instance;
            foreach (var type in archerSurroundUpgrades.GetTypeArr()) {
                var typeFinal = type;
                ChallengeUpgradeInfo challengeUpgradeInfo;
                challengeUpgradeInfo.unlockChallengeState = archerSurroundUpgrades.GetUnlockChallengeState(typeFinal);
                challengeUpgradeInfo.upgradeName = archerSurroundUpgrades.GetUpgradeName(typeFinal);
                challengeUpgradeInfo.getLevel = () => "" + archerSurroundUpgrades.GetLevel(typeFinal);
                challengeUpgradeInfo.getUpgradeCost = () => "-" + archerSurroundUpgrades.GetUpgradeCost(typeFinal);
                challengeUpgradeInfo.canIncreaseUpgradeLevel = () => archerSurroundUpgrades.CanIncreaseUpgradeLevel(typeFinal);
                challengeUpgradeInfo.tryUpgrade = () => archerSurroundUpgrades.TryUpgrade(typeFinal);
                challengeUpgradeInfoList.Add(challengeUpgradeInfo);
            }
            break;
        }
        // Builds one row per upgrade in GetTypeArr order; unlocked rows become cursor entries, and
        // locked rows only show the medal needed.
        foreach (var challengeUpgradeInfoLoop in challengeUpgradeInfoList) {
            // Gives each row's lambdas their own copy of the struct to capture.
            var challengeUpgradeInfo = challengeUpgradeInfoLoop;
            Transform upgradeTrans = Instantiate(pfChallenges_Upgrade_Single);
            upgradeTrans.SetParent(upgradeParent, false);
            // Rows are stacked 45 units apart going down: index 0 at y 0 and index 2 at y -90.
            // Locked rows keep their slot.
            upgradeTrans.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -45 * indexUpgrade);
            upgradeTrans.Find("Text").GetComponent<Text>().text = challengeUpgradeInfo.upgradeName;
            // A row is unlocked when the challenge's score state is at least the state that the
            // upgrade requires.
            if (score.IsChallengeStateEqualOrBetter(challengeUpgradeInfo.unlockChallengeState)) {
                // Unlocked
                Destroy(upgradeTrans.Find("Locked").gameObject);
                
                // upgradeTrans is declared inside the loop, so each added lambda updates its own
                // row.
                refreshUpgradeLevels += () => {
                    upgradeTrans.Find("Level").GetComponent<Text>().text = challengeUpgradeInfo.getLevel();
                    upgradeTrans.Find("Cost").GetComponent<Text>().text = challengeUpgradeInfo.getUpgradeCost();
                    upgradeTrans.Find("Cost").gameObject.SetActive(challengeUpgradeInfo.canIncreaseUpgradeLevel());
                };
                // AddCursorAction is used here without indices, and SetupCursorMatrix_UpDown and
                // SetupDirections run after the loop, once all rows are known. Locked rows are
                // never added, so the cursor skips them.
                challengeUpgradesCursorMenu.AddCursorAction(SetBackgroundVisibility(upgradeTrans, false), SetBackgroundVisibility(upgradeTrans, true), new MyUtils.DelVoid(() => {
                    // refreshUpgradeLevels is a captured variable, so when clicked this reads the
                    // fully composed delegate and redraws every unlocked row, not only the rows
                    // added before this one.
                    if (challengeUpgradeInfo.tryUpgrade()) {
                        RefreshUpgradeTokenCount();
                        refreshUpgradeLevels();
                        ChallengesMode.SaveAll();
                    }
                }));
            } else {
                // Locked
                upgradeTrans.Find("Locked").Find("Medal").GetComponent<Image>().sprite = ChallengesMode.GetMedalSprite(challengeUpgradeInfo.unlockChallengeState);
                upgradeTrans.Find("Level").GetComponent<Text>().text = "";
                upgradeTrans.Find("Cost").GetComponent<Text>().text = "";
            }
            indexUpgrade++;
        }
        // Fills the level and cost labels of every unlocked row once, before any purchase.
        refreshUpgradeLevels();


        // Medal tint follows the same rule as the main panel: white if reached before, black
        // otherwise.
        challengeTrans.Find("MedalBronze").GetComponent<Image>().color = score.ReachedBronzeBefore() ? new Color(1, 1, 1) : new Color(0, 0, 0);
        challengeTrans.Find("MedalSilver").GetComponent<Image>().color = score.ReachedSilverBefore() ? new Color(1, 1, 1) : new Color(0, 0, 0);
        challengeTrans.Find("MedalGold").GetComponent<Image>().color = score.ReachedGoldBefore() ? new Color(1, 1, 1) : new Color(0, 0, 0);


        // Set up only after all unlocked rows have been added, then the first row is selected;
        // SelectMenu hides that highlight when it opens the challenge panel.
        challengeUpgradesCursorMenu.SetupCursorMatrix_UpDown(true);
        challengeUpgradesCursorMenu.SetupDirections();
        challengeUpgradesCursorMenu.SelectFirstAction();
    }

    
    /// <summary>
    /// One upgrade of the active challenge, turned into plain values and delegates that call back
    /// into that challenge's Upgrades instance.
    /// </summary>
    private struct ChallengeUpgradeInfo {
        /// <summary>
        /// The challenge state the score must reach before the row can be bought; it is also passed
        /// to GetMedalSprite for locked rows.
        /// </summary>
        public ChallengesMode.ChallengeState unlockChallengeState;
        public string upgradeName;
        /// <summary>
        /// Return ready-made display strings: the level as plain digits and the cost with a leading
        /// minus.
        /// </summary>
        public MyUtils.DelString getLevel;
        public MyUtils.DelString getUpgradeCost;
        /// <summary>
        /// tryUpgrade returns true only when the purchase happened, and the row's click handler
        /// refreshes and saves only in that case.
        /// </summary>
        public MyUtils.DelBool canIncreaseUpgradeLevel;
        public MyUtils.DelBool tryUpgrade;
    }

    /// <summary>
    /// Screens handled by Update and SelectMenu; Main and MainUpgrades share Container_Main, and
    /// Challenge and ChallengeUpgrades share Container_Challenge.
    /// </summary>
    private enum Menu {
        Main,
        MainUpgrades,
        Challenge,
        ChallengeUpgrades,
    }

}
