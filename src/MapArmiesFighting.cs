using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The two sides' armies in the current battle: the soldiers still in reserve and the heroes in it.
/// </summary>
public class MapArmiesFighting {

    private ArmyCombined armyCombinedPlayer;
    private ArmyCombined armyCombinedEnemy;

    /// <summary>
    /// A battle with no armies behind it (the challenges): both sides hold no soldiers and no
    /// heroes.
    /// </summary>
    public MapArmiesFighting() {
        armyCombinedPlayer = new ArmyCombined(new List<Army>() { new Army(new ArmyCombined_ArmyHolder(null, false), Army.Type.Empty, 0) });
        armyCombinedEnemy = new ArmyCombined(new List<Army>() { new Army(new ArmyCombined_ArmyHolder(null, true), Army.Type.Empty, 0) });
    }

    public MapArmiesFighting(ArmyCombined armyCombinedPlayer, ArmyCombined armyCombinedEnemy) {
        this.armyCombinedPlayer = armyCombinedPlayer;
        this.armyCombinedEnemy = armyCombinedEnemy;
    }

    private ArmyCombined GetArmyCombined(bool isEnemy) {
        return isEnemy ? armyCombinedEnemy : armyCombinedPlayer;
    }

    public int GetSoldierAmount(bool isEnemy) {
        return GetArmy(isEnemy).soldierAmount;
    }

    public void UnitSpawned(bool isEnemy) {
        GetArmy(isEnemy).UnitSpawned();
    }

    public bool IsArmyDepleted(bool isEnemy) {
        return GetArmy(isEnemy).IsDepleted();
    }

    public Army GetArmy(bool isEnemy) {
        return GetArmyCombined(isEnemy).army;
    }

    public Army GetArmyPlayer() {
        return GetArmy(false);
    }

    public Army GetArmyEnemy() {
        return GetArmy(true);
    }

    // An army joining the battle: its soldiers join its side's reserve and its knight the battle
    public void AddArmy(Army army) {
        GetArmyCombined(army.IsEnemy()).AddArmy(army);
    }

    // An army merging into one already in the battle: only its soldiers join the reserve
    public void AddArmySoldierAmount(Army army) {
        GetArmy(army.IsEnemy()).AddSoldierAmount(army.soldierAmount);
    }

    public void AddArmySoldierAmount(bool isEnemy, int amount) {
        GetArmy(isEnemy).AddSoldierAmount(amount);
    }

    public bool ContainsArmy(Army army) {
        return armyCombinedPlayer.ContainsArmy(army) || armyCombinedEnemy.ContainsArmy(army);
    }

    public List<Overmap_Hero> GetHeroesInBattle() {
        List<Overmap_Hero> heroList = armyCombinedPlayer.GetHeroesInArmies();
        heroList.AddRange(armyCombinedEnemy.GetHeroesInArmies());
        return heroList;
    }

    // Hands the surviving soldiers back to the armies that brought them
    public void BattleOver() {
        armyCombinedPlayer.BattleOver();
        armyCombinedEnemy.BattleOver();
    }
}
