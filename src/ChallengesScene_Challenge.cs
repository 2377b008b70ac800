/*
 * Shows one challenge's detail panel: its name, description, best result, earned medals and a list
 * of upgrades that can be bought with tokens. The panel has two sub-menus, Main and Upgrades, each
 * driven by its own CursorMenu, and Update forwards input only to the one that is active. In Main,
 * the back button calls the Init callback. In Upgrades, it returns to Main. Show must run before
 * the upgrades sub-menu is used, because the upgrades CursorMenu is only created when a
 * challenge's content is built. Begin checks DLC ownership before starting the matching game mode.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ChallengesScene_Challenge : MonoBehaviour {

    /// <summary>
    /// Selects which CursorMenu receives input in Update. The field starts as Main, its default
    /// value.
    /// </summary>
    private enum Sub {
        Main,
        Upgrades,
    }

    private CursorMenu cursorMenu;
    /// <summary>
    /// Rebuilt from scratch by ShowContainerChallenge for every challenge shown, so it is null
    /// until Show runs.
    /// </summary>
    private CursorMenu challengeUpgradesCursorMenu;

    private ChallengesMode.Challenge activeChallenge;
    private MyUtils.DelVoid funcBack;
    /// <summary>
    /// Called after each successful upgrade purchase, before the rows are refreshed and progress is
    /// saved.
    /// </summary>
    private MyUtils.DelVoid onUpgradeTokensChanged;
    private MyUtils.DelVoid onChangeLanguage;

    /// <summary>
    /// Instantiated once per upgrade row under the BtnUpgrades container.
    /// </summary>
    public Transform pfChallenges_Upgrade_Single;

    /// <summary>
    /// Lets one layout loop handle all four challenge-specific Upgrades types. Each delegate calls
    /// back into the live upgrades instance, so level, cost and affordability are read fresh each
    /// time they are invoked.
    /// </summary>
    private struct ChallengeUpgradeInfo {
        public ChallengesMode.ChallengeState unlockChallengeState;
        public string upgradeName;
        public MyUtils.DelString getLevel;
        public MyUtils.DelString getUpgradeCost;
        public MyUtils.DelBool canIncreaseUpgradeLevel;
        public MyUtils.DelBool tryUpgrade;
    }

    private Sub sub;

    /// <summary>
    /// Awake runs Setup first so cursorMenu exists before anything else touches it.
    /// </summary>
    private void Awake() {
        Setup();

        // Kept in a field because removing a lambda from the event needs the same delegate
        // instance that was added in Awake.
        onChangeLanguage = () => {
            transform.Find("BtnBegin").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("BtnBack").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("BtnUpgrades").Find("Label_Upgrades").GetComponent<Text>().font = Localization.GetFont();

            transform.Find("BtnBegin").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Begin).ToUpper();
            transform.Find("BtnBack").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Back).ToUpper();
            transform.Find("BtnUpgrades").Find("Label_Upgrades").GetComponent<Text>().text = Localization.GetString(Localization.Key.Upgrades).ToUpper();
        };
        onChangeLanguage();
        Localization.onChangeLanguage += onChangeLanguage;
    }

    private void OnDestroy() {
        Localization.onChangeLanguage -= onChangeLanguage;
    }

    private void Update() {
        switch (sub) {
        case Sub.Main:
            cursorMenu.Update();

            if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
                funcBack();
            }
            break;
        case Sub.Upgrades:
            challengeUpgradesCursorMenu.Update();

            if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
                SetSub(Sub.Main);
            }
            break;
        }
    }

    /// <summary>
    /// Both callbacks are invoked without null checks, so Init must be called before input reaches
    /// this panel.
    /// </summary>
    public void Init(MyUtils.DelVoid funcBack, MyUtils.DelVoid onUpgradeTokensChanged) {
        this.funcBack = funcBack;
        this.onUpgradeTokensChanged = onUpgradeTokensChanged;
    }

    public void Hide() {
        gameObject.SetActive(false);
    }

    public void Show(ChallengesMode.Challenge challenge) {
        gameObject.SetActive(true);

        activeChallenge = challenge;
        // This must come before SetSub, because SetSub calls into challengeUpgradesCursorMenu,
        // which ShowContainerChallenge creates.
        ShowContainerChallenge(challenge);
        SetSub(Sub.Main);

        cursorMenu.SelectFirstAction();
    }

    /// <summary>
    /// Used to open the panel straight into the upgrade list. It relies on Show having already
    /// built the upgrades menu.
    /// </summary>
    public void GoIntoUpgrades() {
        Click_Challenge_Upgrades();
    }

    /// <summary>
    /// Switching clears the highlight of the menu being left before selecting in the other one.
    /// Returning to Main restores the button that was last chosen there, not the first one.
    /// </summary>
    private void SetSub(Sub sub) {
        this.sub = sub;
        switch (sub) {
        case Sub.Main:
            challengeUpgradesCursorMenu.TriggerDeselectFunc();
            cursorMenu.SelectPreviouslySelectedIndex();
            break;
        case Sub.Upgrades:
            cursorMenu.TriggerDeselectFunc();
            challengeUpgradesCursorMenu.SelectFirstAction();
            break;
        }
    }

    private void Setup() {
        cursorMenu = new CursorMenu();

        // Each button gets a background-hidden delegate and a background-shown delegate for the
        // same transform, plus its click handler.
        cursorMenu.AddCursorAction(0, -1, 1, -1, -1, SetBackgroundVisibility(transform.Find("BtnBegin"), false), SetBackgroundVisibility(transform.Find("BtnBegin"), true), this.Click_Challenge_Begin);
        cursorMenu.AddCursorAction(1, 0, 2, -1, -1, SetBackgroundVisibility(transform.Find("BtnUpgrades"), false), SetBackgroundVisibility(transform.Find("BtnUpgrades"), true), this.Click_Challenge_Upgrades);
        cursorMenu.AddCursorAction(2, 1, -1, -1, -1, SetBackgroundVisibility(transform.Find("BtnBack"), false), SetBackgroundVisibility(transform.Find("BtnBack"), true), this.Click_Challenge_Back);

        cursorMenu.SetupDirections();

        cursorMenu.SelectFirstAction();
    }

    private void Click_Challenge_Begin() {
        // A result of -1 means no DLC is needed. Any other value is checked against Steam
        // ownership.
        int requiredDLCAppId = ChallengesMode.GetDLCAppId(activeChallenge);
        if (requiredDLCAppId == -1) {
            // No DLC Required
        } else {
            // If the DLC is not owned, the player sees the not-owned message and the store
            // overlay, and no game mode starts.
            if (!SteamManager.DoesOwnDLC(requiredDLCAppId)) {
                // Doesn't own required DLC
                Analytics.CustomEvent("triedToPlayUnownedDLC_" + requiredDLCAppId);
                ChallengesScene.ShowDLCNotOwned();
                SteamManager.OpenDLCStorePageOverlay(requiredDLCAppId);
                return;
            }
        }

        // This switch has no default, so a challenge value not listed here does nothing when Begin
        // is pressed.
        switch (activeChallenge) {
        case ChallengesMode.Challenge.SuperSelf:
            GameMode_Challenge_SuperSelf.BeginGame();
            break;
        case ChallengesMode.Challenge.ProvideSupport:
            GameMode_Challenge_ProvideSupport.BeginGame();
            break;
        case ChallengesMode.Challenge.Bleeding:
            GameMode_Challenge_Bleeding.BeginGame();
            break;
        case ChallengesMode.Challenge.ArcherSurround:
            GameMode_Challenge_ArcherSurround.BeginGame();
            break;
        }
    }

    private void Click_Challenge_Upgrades() {
        SetSub(Sub.Upgrades);
    }

    private void Click_Challenge_Back() {
        funcBack();
    }

    /// <summary>
    /// Rebuilds everything that depends on the chosen challenge. Old upgrade rows are destroyed and
    /// a new upgrades CursorMenu replaces the old one, so no cursor action refers to a destroyed
    /// row. The upgrades menu's matrix, directions and first selection are set up only after all
    /// rows are added.
    /// </summary>
    private void ShowContainerChallenge(ChallengesMode.Challenge challenge) {
        Transform containerUpgradesTrans = transform.Find("BtnUpgrades").Find("Container");
        MyUtils.DestroyChildren(containerUpgradesTrans);

        challengeUpgradesCursorMenu = new CursorMenu();
        

        // Title, Description and Scores
        Transform containerChallengeTrans = transform.Find("BtnChallenge");
        int upgradeGridPositionIndex = 0;
        // A multicast delegate that gains one updater per unlocked row. Running it refreshes every
        // unlocked row together.
        MyUtils.DelVoid refreshUpgradeLevels = null;
        ChallengesMode.Score score;
        switch (challenge) {
        case ChallengesMode.Challenge.SuperSelf:
        // Any unlisted challenge falls back to SuperSelf, which also guarantees that score is
        // assigned before its first use below.
        default:
            containerChallengeTrans.Find("Label").GetComponent<Text>().text = GameMode_Challenge_SuperSelf.GetChallengeName().ToUpper();
            containerChallengeTrans.Find("ChallengeText").GetComponent<Text>().text = GameMode_Challenge_SuperSelf.GetChallengeDescription();
            containerChallengeTrans.Find("Best").GetComponent<Text>().text = GameMode_Challenge_SuperSelf.GetBestString();
            score = GameMode_Challenge_SuperSelf.Score.instance;
            break;
        case ChallengesMode.Challenge.ProvideSupport:
            containerChallengeTrans.Find("Label").GetComponent<Text>().text = GameMode_Challenge_ProvideSupport.GetChallengeName().ToUpper();
            containerChallengeTrans.Find("ChallengeText").GetComponent<Text>().text = GameMode_Challenge_ProvideSupport.GetChallengeDescription();
            containerChallengeTrans.Find("Best").GetComponent<Text>().text = GameMode_Challenge_ProvideSupport.GetBestString();
            score = GameMode_Challenge_ProvideSupport.Score.instance;
            break;
        case ChallengesMode.Challenge.Bleeding:
            containerChallengeTrans.Find("Label").GetComponent<Text>().text = GameMode_Challenge_Bleeding.GetChallengeName().ToUpper();
            containerChallengeTrans.Find("ChallengeText").GetComponent<Text>().text = GameMode_Challenge_Bleeding.GetChallengeDescription();
            containerChallengeTrans.Find("Best").GetComponent<Text>().text = GameMode_Challenge_Bleeding.GetBestString();
            score = GameMode_Challenge_Bleeding.Score.instance;
            break;
        case ChallengesMode.Challenge.ArcherSurround:
            containerChallengeTrans.Find("Label").GetComponent<Text>().text = GameMode_Challenge_ArcherSurround.GetChallengeName().ToUpper();
            containerChallengeTrans.Find("ChallengeText").GetComponent<Text>().text = GameMode_Challenge_ArcherSurround.GetChallengeDescription();
            containerChallengeTrans.Find("Best").GetComponent<Text>().text = GameMode_Challenge_ArcherSurround.GetBestString();
            score = GameMode_Challenge_ArcherSurround.Score.instance;
            break;
        }


        // Upgrades
        List <ChallengeUpgradeInfo> challengeUpgradeInfoList = new List<ChallengeUpgradeInfo>();
        switch (challenge) {
        case ChallengesMode.Challenge.SuperSelf:
        default:
            GameMode_Challenge_SuperSelf.Upgrades upgrades = GameMode_Challenge_SuperSelf.Upgrades.instance;
            foreach (GameMode_Challenge_SuperSelf.Upgrades.Type upgradeType in upgrades.GetTypeArr()) {
                // Each lambda captures its own upgradeType, because the foreach variable is a new
                // variable on every iteration.
                ChallengeUpgradeInfo challengeUpgradeInfo = new ChallengeUpgradeInfo {
                    unlockChallengeState = upgrades.GetUnlockChallengeState(upgradeType),
                    upgradeName = upgrades.GetUpgradeName(upgradeType),
                    getLevel = () => "" + upgrades.GetLevel(upgradeType),
                    getUpgradeCost = () => "-" + upgrades.GetUpgradeCost(upgradeType),
                    canIncreaseUpgradeLevel = () => upgrades.CanIncreaseUpgradeLevel(upgradeType),
                    tryUpgrade = () => upgrades.TryUpgrade(upgradeType),
                };
                challengeUpgradeInfoList.Add(challengeUpgradeInfo);
            }
            break;
        case ChallengesMode.Challenge.ProvideSupport:
            GameMode_Challenge_ProvideSupport.Upgrades upgrades2 = GameMode_Challenge_ProvideSupport.Upgrades.instance;
            foreach (GameMode_Challenge_ProvideSupport.Upgrades.Type upgradeType in upgrades2.GetTypeArr()) {
                ChallengeUpgradeInfo challengeUpgradeInfo = new ChallengeUpgradeInfo {
                    unlockChallengeState = upgrades2.GetUnlockChallengeState(upgradeType),
                    upgradeName = upgrades2.GetUpgradeName(upgradeType),
                    getLevel = () => "" + upgrades2.GetLevel(upgradeType),
                    getUpgradeCost = () => "-" + upgrades2.GetUpgradeCost(upgradeType),
                    canIncreaseUpgradeLevel = () => upgrades2.CanIncreaseUpgradeLevel(upgradeType),
                    tryUpgrade = () => upgrades2.TryUpgrade(upgradeType),
                };
                challengeUpgradeInfoList.Add(challengeUpgradeInfo);
            }
            break;
        case ChallengesMode.Challenge.Bleeding:
            GameMode_Challenge_Bleeding.Upgrades upgrades3 = GameMode_Challenge_Bleeding.Upgrades.instance;
            foreach (GameMode_Challenge_Bleeding.Upgrades.Type upgradeType in upgrades3.GetTypeArr()) {
                ChallengeUpgradeInfo challengeUpgradeInfo = new ChallengeUpgradeInfo {
                    unlockChallengeState = upgrades3.GetUnlockChallengeState(upgradeType),
                    upgradeName = upgrades3.GetUpgradeName(upgradeType),
                    getLevel = () => "" + upgrades3.GetLevel(upgradeType),
                    getUpgradeCost = () => "-" + upgrades3.GetUpgradeCost(upgradeType),
                    canIncreaseUpgradeLevel = () => upgrades3.CanIncreaseUpgradeLevel(upgradeType),
                    tryUpgrade = () => upgrades3.TryUpgrade(upgradeType),
                };
                challengeUpgradeInfoList.Add(challengeUpgradeInfo);
            }
            break;
        case ChallengesMode.Challenge.ArcherSurround:
            GameMode_Challenge_ArcherSurround.Upgrades upgradesASMode = GameMode_Challenge_ArcherSurround.Upgrades.instance;
            foreach (GameMode_Challenge_ArcherSurround.Upgrades.Type upgradeType in upgradesASMode.GetTypeArr()) {
                ChallengeUpgradeInfo challengeUpgradeInfo = new ChallengeUpgradeInfo {
                    unlockChallengeState = upgradesASMode.GetUnlockChallengeState(upgradeType),
                    upgradeName = upgradesASMode.GetUpgradeName(upgradeType),
                    getLevel = () => "" + upgradesASMode.GetLevel(upgradeType),
                    getUpgradeCost = () => "-" + upgradesASMode.GetUpgradeCost(upgradeType),
                    canIncreaseUpgradeLevel = () => upgradesASMode.CanIncreaseUpgradeLevel(upgradeType),
                    tryUpgrade = () => upgradesASMode.TryUpgrade(upgradeType),
                };
                challengeUpgradeInfoList.Add(challengeUpgradeInfo);
            }
            break;
        }
        

        foreach (ChallengeUpgradeInfo challengeUpgradeInfo in challengeUpgradeInfoList) {

            // Passing false to SetParent keeps the prefab's local layout instead of preserving its
            // world position.
            Transform upgradeTrans = Instantiate(pfChallenges_Upgrade_Single);
            upgradeTrans.SetParent(containerUpgradesTrans, false);

            // Rows stack downward 45 units apart: index 0 sits at y 0 and index 2 at y -90. The
            // index also advances for locked rows, so they keep their slot.
            Vector2 upgradeEntryPosition = new Vector2(0, -45f * upgradeGridPositionIndex);
            upgradeTrans.GetComponent<RectTransform>().anchoredPosition = upgradeEntryPosition;

            upgradeTrans.Find("Text").GetComponent<Text>().text = challengeUpgradeInfo.upgradeName;

            // A row is unlocked once the best result for this challenge reaches the medal state
            // the upgrade requires.
            if (score.IsChallengeStateEqualOrBetter(challengeUpgradeInfo.unlockChallengeState)) {
                // Left
                Destroy(upgradeTrans.Find("Locked").gameObject);
                // Shows the level out of 3 and the cost, and hides the cost once
                // canIncreaseUpgradeLevel reports false.
                refreshUpgradeLevels += () => {
                    upgradeTrans.Find("Level").GetComponent<Text>().text = challengeUpgradeInfo.getLevel() + " / 3";
                    upgradeTrans.Find("Cost").GetComponent<Text>().text = challengeUpgradeInfo.getUpgradeCost();
                    upgradeTrans.Find("Cost").gameObject.SetActive(challengeUpgradeInfo.canIncreaseUpgradeLevel());
                };

                // On a successful purchase, the token callback runs first, then all unlocked rows
                // are refreshed, then progress is saved. A failed tryUpgrade changes nothing.
                challengeUpgradesCursorMenu.AddCursorAction(SetBackgroundVisibility(upgradeTrans, false), SetBackgroundVisibility(upgradeTrans, true), delegate {
                    if (challengeUpgradeInfo.tryUpgrade()) {
                        onUpgradeTokensChanged();
                        // The lambda captures the variable refreshUpgradeLevels, not its value
                        // when the row was added. By the time a click happens, it holds the
                        // updaters for every unlocked row, so a purchase also updates the costs
                        // shown on the other rows.
                        refreshUpgradeLevels();

                        ChallengesMode.SaveAll();
                    }
                });
            } else {
                // Left - locked - Add lock image
                upgradeTrans.Find("Locked").Find("Medal").GetComponent<Image>().sprite = ChallengesMode.GetMedalSprite(challengeUpgradeInfo.unlockChallengeState);

                // Right - Clear up these placeholder entries
                upgradeTrans.Find("Level").GetComponent<Text>().text = string.Empty;
                upgradeTrans.Find("Cost").GetComponent<Text>().text = string.Empty;
            }
            upgradeGridPositionIndex++;
        }

        // Refresh
        refreshUpgradeLevels();

        // Complete Medals
        containerChallengeTrans.Find("MedalBronze").GetComponent<Image>().color = score.ReachedBronzeBefore() ? new Color(1, 1, 1) : new Color(0, 0, 0);
        containerChallengeTrans.Find("MedalSilver").GetComponent<Image>().color = score.ReachedSilverBefore() ? new Color(1, 1, 1) : new Color(0, 0, 0);
        containerChallengeTrans.Find("MedalGold").GetComponent<Image>().color = score.ReachedGoldBefore() ? new Color(1, 1, 1) : new Color(0, 0, 0);

        // The matrix and directions are set only after every unlocked row has been added, so
        // navigation covers the whole list.
        challengeUpgradesCursorMenu.SetupCursorMatrix_UpDown();
        challengeUpgradesCursorMenu.SetupDirections();
        challengeUpgradesCursorMenu.SelectFirstAction();
    }

    private MyUtils.DelVoid SetBackgroundVisibility(string transformName, bool visibility) {
        return MyUtils.SetBackgroundVisibility(transform.Find(transformName), visibility);
    }

    /// <summary>
    /// The parameter hides the component's own transform property, so the target is always the row
    /// passed in.
    /// </summary>
    private MyUtils.DelVoid SetBackgroundVisibility(Transform transform, bool visibility) {
        return MyUtils.SetBackgroundVisibility(transform, visibility);
    }
}
