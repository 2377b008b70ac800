using System.Collections.Generic;
using UnityEngine;

// The player's knight: level and experience, personal upgrades, army, look and name. Held by
// GameState.playerInfo and saved inside the GameState save. It holds the player's army, so it is
// the army's holder.
public class PlayerInfo : IArmyHolder {

    // Levels count from 0 (shown as level 1); the last one is 150.
    private const int LEVEL_MAX = 149;

    // Personal upgrades and their top levels, as the upgrades window (Window_PlayerUpgrades_2)
    // shows them.
    private const int UPGRADE_LEVEL_MAX = 3;
    private const int UPGRADE_LEVEL_MAX_COMBO = 4;

    public string playerName;
    public ISkeleton skeleton;
    public Army army;
    public Overmap_Hero overmapHero;

    public int level;
    public int experience;
    public int upgradePoints;

    public int upgradeLevelMovementSpeed;
    public int upgradeLevelHealth;
    public int upgradeLevelDashRecharge;
    public int upgradeLevelSpecialsCounterMax;
    public int upgradeLevelSpecialsBarsMax;
    private int upgradeLevelPassiveCombo;
    private int upgradeLevelStartingCombo;

    // A new knight: level 1, no army, a look of its own until the character creator sets one.
    public PlayerInfo() {
        playerName = string.Empty;
        skeleton = Skeleton.GetNewSkeleton(false, false);
        army = new Army(this, Army.Type.Hero, 0);
    }

    // ------ Army ------

    public Army GetArmy() {
        return army;
    }

    public int GetArmySoldierAmount() {
        return army.soldierAmount;
    }

    // Room left in the army under the army size the overmap upgrades allow.
    public int GetAmountOfSoldiersPlayerCanRecruit() {
        return Mathf.Max(0, GetSoldierAmountMax() - army.soldierAmount);
    }

    public Texture2D GetSkeletonSpriteSheetOvermap() {
        return skeleton.GetSkeletonSpriteSheetOvermap();
    }

    // ------ IArmyHolder ------

    public bool IsEnemy() {
        return false;
    }

    public bool IsPlayer() {
        return true;
    }

    public int GetSoldierAmountMax() {
        return GameState.overmapUpgrades.GetMaxArmy();
    }

    // ------ Level and experience ------

    // Each level gained gives an upgrade point, and every second one a combo point as well.
    // Several levels can be gained at once; the experience past the last level is dropped.
    public void AddExperience(int amount, bool showEffect) {
        if (IsMaxLevel(level)) return;
        experience += amount;
        bool levelUp = false;
        while (!IsMaxLevel(level) && experience >= GetExperienceMax(level)) {
            experience -= GetExperienceMax(level);
            level++;
            levelUp = true;
            upgradePoints++;
            if (level % 2 == 0) {
                GameState.comboInfo.comboPoints++;
            }
        }
        if (IsMaxLevel(level)) {
            experience = 0;
        }
        if (levelUp && showEffect) {
            Sound_Manager.PlaySound(myNameSpace.Sound.Ding);
        }
    }

    // The experience that takes a knight from this level to the next: 100 at the start, 10 more
    // for every level.
    public int GetExperienceMax(int level) {
        return 100 + level * 10;
    }

    public bool IsMaxLevel(int level) {
        return level >= LEVEL_MAX;
    }

    // Sets every personal upgrade to its maximum (New Game Plus).
    public void SetupMaxLevel() {
        upgradeLevelMovementSpeed = UPGRADE_LEVEL_MAX;
        upgradeLevelHealth = UPGRADE_LEVEL_MAX;
        upgradeLevelDashRecharge = UPGRADE_LEVEL_MAX;
        upgradeLevelSpecialsCounterMax = UPGRADE_LEVEL_MAX;
        upgradeLevelSpecialsBarsMax = 3;
        upgradeLevelPassiveCombo = UPGRADE_LEVEL_MAX_COMBO;
        upgradeLevelStartingCombo = UPGRADE_LEVEL_MAX_COMBO;
        upgradePoints = 0;
    }

    // ------ Stats ------

    public virtual float GetCameraOrthographicSize() {
        return 100f;
    }

    // Combo bars the knight can fill: one, two once the two-bar combos unlock (level 11), four
    // once the four-bar ones do (level 19); upgradeLevelSpecialsBarsMax adds bars of its own.
    public virtual int GetSpecialsBarsMax() {
        int levelBars = 1;
        if (level >= 11) levelBars = 2;
        if (level >= 19) levelBars = 4;
        return Mathf.Max(levelBars, 1 + upgradeLevelSpecialsBarsMax);
    }

    public virtual float GetMovementSpeed(int level) {
        switch (level) {
            default:
            case 0: return 70f;
            case 1: return 77f;
            case 2: return 84f;
            case 3: return 91f;
        }
    }

    public virtual int GetHealth(int level) {
        switch (level) {
            default:
            case 0: return 100;
            case 1: return 130;
            case 2: return 160;
            case 3: return 200;
        }
    }

    // Seconds for the dash to recharge.
    public virtual float GetDashRecharge(int level) {
        switch (level) {
            default:
            case 0: return 1.5f;
            case 1: return 1.25f;
            case 2: return 1f;
            case 3: return .75f;
        }
    }

    // Hits that fill one combo bar.
    public virtual int GetSpecialsCounterMax(int level) {
        switch (level) {
            default:
            case 0: return 20;
            case 1: return 17;
            case 2: return 14;
            case 3: return 11;
        }
    }

    // Seconds for a combo bar to fill by itself in battle; 0: it never does.
    public virtual float GetPassiveCombo(int level) {
        switch (level) {
            default:
            case 0: return 0f;
            case 1: return 30f;
            case 2: return 25f;
            case 3: return 20f;
            case 4: return 15f;
        }
    }

    // Combo bars full when a battle begins.
    public virtual int GetStartingCombo(int level) {
        switch (level) {
            default:
            case 0: return 0;
            case 1: return 1;
            case 2: return 2;
            case 3: return 3;
            case 4: return 4;
        }
    }

    // ------ Upgrades ------
    // Each costs upgrade points: as many as the level it is bought at, plus one (as the overmap
    // upgrades in GameState cost).

    private int GetUpgradeCost(int upgradeLevel) {
        return upgradeLevel + 1;
    }

    // Pays for the upgrade when there are points for it; false leaves points and level as they
    // were.
    private bool TryPayUpgrade(bool canUpgrade, int upgradeLevel) {
        if (canUpgrade && upgradePoints >= GetUpgradeCost(upgradeLevel)) {
            upgradePoints -= GetUpgradeCost(upgradeLevel);
            return true;
        }
        return false;
    }

    // ------ Upgrades: Movement Speed ------

    public int GetUpgradeLevelMovementSpeed() {
        return upgradeLevelMovementSpeed;
    }

    public bool CanUpgradeMovementSpeed() {
        return upgradeLevelMovementSpeed < UPGRADE_LEVEL_MAX;
    }

    public int GetUpgradeCostMovementSpeed() {
        return GetUpgradeCost(upgradeLevelMovementSpeed);
    }

    public bool TryUpgradeMovementSpeed() {
        if (TryPayUpgrade(CanUpgradeMovementSpeed(), upgradeLevelMovementSpeed)) {
            UpgradeMovementSpeed();
            return true;
        }
        return false;
    }

    public void UpgradeMovementSpeed() {
        if (CanUpgradeMovementSpeed()) {
            upgradeLevelMovementSpeed++;
        }
    }

    // ------ Upgrades: Health ------

    public int GetUpgradeLevelHealth() {
        return upgradeLevelHealth;
    }

    public bool CanUpgradeHealth() {
        return upgradeLevelHealth < UPGRADE_LEVEL_MAX;
    }

    public int GetUpgradeCostHealth() {
        return GetUpgradeCost(upgradeLevelHealth);
    }

    public bool TryUpgradeHealth() {
        if (TryPayUpgrade(CanUpgradeHealth(), upgradeLevelHealth)) {
            UpgradeHealth();
            return true;
        }
        return false;
    }

    public void UpgradeHealth() {
        if (CanUpgradeHealth()) {
            upgradeLevelHealth++;
        }
    }

    // ------ Upgrades: Dash Recharge ------

    public int GetUpgradeLevelDashRecharge() {
        return upgradeLevelDashRecharge;
    }

    public bool CanUpgradeDashRecharge() {
        return upgradeLevelDashRecharge < UPGRADE_LEVEL_MAX;
    }

    public int GetUpgradeCostDashRecharge() {
        return GetUpgradeCost(upgradeLevelDashRecharge);
    }

    public bool TryUpgradeDashRecharge() {
        if (TryPayUpgrade(CanUpgradeDashRecharge(), upgradeLevelDashRecharge)) {
            UpgradeDashRecharge();
            return true;
        }
        return false;
    }

    public void UpgradeDashRecharge() {
        if (CanUpgradeDashRecharge()) {
            upgradeLevelDashRecharge++;
        }
    }

    // ------ Upgrades: Specials Counter Max ------

    public int GetUpgradeLevelSpecialsCounterMax() {
        return upgradeLevelSpecialsCounterMax;
    }

    public bool CanUpgradeSpecialsCounterMax() {
        return upgradeLevelSpecialsCounterMax < UPGRADE_LEVEL_MAX;
    }

    public int GetUpgradeCostSpecialsCounterMax() {
        return GetUpgradeCost(upgradeLevelSpecialsCounterMax);
    }

    public bool TryUpgradeSpecialsCounterMax() {
        if (TryPayUpgrade(CanUpgradeSpecialsCounterMax(), upgradeLevelSpecialsCounterMax)) {
            UpgradeSpecialsCounterMax();
            return true;
        }
        return false;
    }

    public void UpgradeSpecialsCounterMax() {
        if (CanUpgradeSpecialsCounterMax()) {
            upgradeLevelSpecialsCounterMax++;
        }
    }

    // ------ Upgrades: Passive Combo ------

    public int GetUpgradeLevelPassiveCombo() {
        return upgradeLevelPassiveCombo;
    }

    public bool CanUpgradePassiveCombo() {
        return upgradeLevelPassiveCombo < UPGRADE_LEVEL_MAX_COMBO;
    }

    public int GetUpgradeCostPassiveCombo() {
        return GetUpgradeCost(upgradeLevelPassiveCombo);
    }

    public bool TryUpgradePassiveCombo() {
        if (TryPayUpgrade(CanUpgradePassiveCombo(), upgradeLevelPassiveCombo)) {
            upgradeLevelPassiveCombo++;
            return true;
        }
        return false;
    }

    // ------ Upgrades: Starting Combo ------

    public int GetUpgradeLevelStartingCombo() {
        return upgradeLevelStartingCombo;
    }

    public bool CanUpgradeStartingCombo() {
        return upgradeLevelStartingCombo < UPGRADE_LEVEL_MAX_COMBO;
    }

    public int GetUpgradeCostStartingCombo() {
        return GetUpgradeCost(upgradeLevelStartingCombo);
    }

    public bool TryUpgradeStartingCombo() {
        if (TryPayUpgrade(CanUpgradeStartingCombo(), upgradeLevelStartingCombo)) {
            upgradeLevelStartingCombo++;
            return true;
        }
        return false;
    }

    // ------ Save/Load ------

    // Fields are read back by their place. The overmap hero is the map's to save; Overmap links
    // it back.
    public string Save() {
        string[] content = new string[] {
            playerName,
            skeleton.SaveSkeleton(),
            "" + army.soldierAmount,
            "" + level,
            "" + experience,
            "" + upgradePoints,
            "" + upgradeLevelMovementSpeed,
            "" + upgradeLevelHealth,
            "" + upgradeLevelDashRecharge,
            "" + upgradeLevelSpecialsCounterMax,
            "" + upgradeLevelSpecialsBarsMax,
            "" + upgradeLevelPassiveCombo,
            "" + upgradeLevelStartingCombo
        };
        return string.Join("#PLAYERINFO#", content);
    }

    public static PlayerInfo Load(string save) {
        string[] content = MyUtils.SplitString(save, "#PLAYERINFO#");
        PlayerInfo playerInfo = new PlayerInfo(content);
        return playerInfo;
    }

    private PlayerInfo(string[] content) {
        playerName = content[0];
        if (GameHandler.IsOldOrEqualVersion(VersionInfo.versionLoaded, "1.04c")) {
            content[1] = Skeleton.FixOldSkeletonSaves_V014c(content[1]);
        }
        skeleton = Skeleton.LoadSkeleton(content[1]);
        army = new Army(this, Army.Type.Hero, int.Parse(content[2]));
        level = int.Parse(content[3]);
        experience = int.Parse(content[4]);
        upgradePoints = int.Parse(content[5]);
        upgradeLevelMovementSpeed = int.Parse(content[6]);
        upgradeLevelHealth = int.Parse(content[7]);
        upgradeLevelDashRecharge = int.Parse(content[8]);
        upgradeLevelSpecialsCounterMax = int.Parse(content[9]);
        upgradeLevelSpecialsBarsMax = int.Parse(content[10]);
        upgradeLevelPassiveCombo = int.Parse(content[11]);
        upgradeLevelStartingCombo = int.Parse(content[12]);
    }
}
