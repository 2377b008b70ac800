using System.Collections.Generic;
using UnityEngine;

// The player's knight: level and experience, personal upgrades, army, look and name. Held by
// GameState.playerInfo and saved inside the GameState save.
public class PlayerInfo {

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

    public PlayerInfo() {
        throw new System.NotImplementedException();
    }

    // ------ Army ------

    public Army GetArmy() {
        return army;
    }

    public int GetArmySoldierAmount() {
        return army.soldierAmount;
    }

    public int GetAmountOfSoldiersPlayerCanRecruit() {
        throw new System.NotImplementedException();
    }

    public Texture2D GetSkeletonSpriteSheetOvermap() {
        return skeleton.GetSkeletonSpriteSheetOvermap();
    }

    // ------ Level and experience ------

    public void AddExperience(int amount, bool showEffect) {
        throw new System.NotImplementedException();
    }

    public int GetExperienceMax(int level) {
        throw new System.NotImplementedException();
    }

    public bool IsMaxLevel(int level) {
        throw new System.NotImplementedException();
    }

    // Sets every personal upgrade to its maximum (New Game Plus).
    public void SetupMaxLevel() {
        throw new System.NotImplementedException();
    }

    // ------ Stats ------

    public float GetCameraOrthographicSize() {
        throw new System.NotImplementedException();
    }

    public int GetSpecialsBarsMax() {
        throw new System.NotImplementedException();
    }

    public float GetMovementSpeed(int level) {
        throw new System.NotImplementedException();
    }

    public int GetHealth(int level) {
        throw new System.NotImplementedException();
    }

    public float GetDashRecharge(int level) {
        throw new System.NotImplementedException();
    }

    public int GetSpecialsCounterMax(int level) {
        throw new System.NotImplementedException();
    }

    public float GetPassiveCombo(int level) {
        throw new System.NotImplementedException();
    }

    public int GetStartingCombo(int level) {
        throw new System.NotImplementedException();
    }

    // ------ Upgrades: Movement Speed ------

    public int GetUpgradeLevelMovementSpeed() {
        return upgradeLevelMovementSpeed;
    }

    public bool CanUpgradeMovementSpeed() {
        throw new System.NotImplementedException();
    }

    public int GetUpgradeCostMovementSpeed() {
        throw new System.NotImplementedException();
    }

    public bool TryUpgradeMovementSpeed() {
        throw new System.NotImplementedException();
    }

    public void UpgradeMovementSpeed() {
        throw new System.NotImplementedException();
    }

    // ------ Upgrades: Health ------

    public int GetUpgradeLevelHealth() {
        return upgradeLevelHealth;
    }

    public bool CanUpgradeHealth() {
        throw new System.NotImplementedException();
    }

    public int GetUpgradeCostHealth() {
        throw new System.NotImplementedException();
    }

    public bool TryUpgradeHealth() {
        throw new System.NotImplementedException();
    }

    public void UpgradeHealth() {
        throw new System.NotImplementedException();
    }

    // ------ Upgrades: Dash Recharge ------

    public int GetUpgradeLevelDashRecharge() {
        return upgradeLevelDashRecharge;
    }

    public bool CanUpgradeDashRecharge() {
        throw new System.NotImplementedException();
    }

    public int GetUpgradeCostDashRecharge() {
        throw new System.NotImplementedException();
    }

    public bool TryUpgradeDashRecharge() {
        throw new System.NotImplementedException();
    }

    public void UpgradeDashRecharge() {
        throw new System.NotImplementedException();
    }

    // ------ Upgrades: Specials Counter Max ------

    public int GetUpgradeLevelSpecialsCounterMax() {
        return upgradeLevelSpecialsCounterMax;
    }

    public bool CanUpgradeSpecialsCounterMax() {
        throw new System.NotImplementedException();
    }

    public int GetUpgradeCostSpecialsCounterMax() {
        throw new System.NotImplementedException();
    }

    public bool TryUpgradeSpecialsCounterMax() {
        throw new System.NotImplementedException();
    }

    public void UpgradeSpecialsCounterMax() {
        throw new System.NotImplementedException();
    }

    // ------ Upgrades: Passive Combo ------

    public int GetUpgradeLevelPassiveCombo() {
        throw new System.NotImplementedException();
    }

    public bool CanUpgradePassiveCombo() {
        throw new System.NotImplementedException();
    }

    public int GetUpgradeCostPassiveCombo() {
        throw new System.NotImplementedException();
    }

    public bool TryUpgradePassiveCombo() {
        throw new System.NotImplementedException();
    }

    // ------ Upgrades: Starting Combo ------

    public int GetUpgradeLevelStartingCombo() {
        throw new System.NotImplementedException();
    }

    public bool CanUpgradeStartingCombo() {
        throw new System.NotImplementedException();
    }

    public int GetUpgradeCostStartingCombo() {
        throw new System.NotImplementedException();
    }

    public bool TryUpgradeStartingCombo() {
        throw new System.NotImplementedException();
    }

    // ------ Save/Load ------

    public string Save() {
        throw new System.NotImplementedException();
    }

    public static PlayerInfo Load(string save) {
        throw new System.NotImplementedException();
    }
}
