using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The two sides' armies in the current battle: the soldiers still in reserve and the heroes in it.
/// </summary>
public class MapArmiesFighting {

    private ArmyCombined armyCombinedPlayer;
    private ArmyCombined armyCombinedEnemy;

    public MapArmiesFighting() {
        throw new System.NotImplementedException();
    }

    public MapArmiesFighting(ArmyCombined armyCombinedPlayer, ArmyCombined armyCombinedEnemy) {
        this.armyCombinedPlayer = armyCombinedPlayer;
        this.armyCombinedEnemy = armyCombinedEnemy;
    }

    public int GetSoldierAmount(bool isEnemy) {
        throw new System.NotImplementedException();
    }

    public void UnitSpawned(bool isEnemy) {
        throw new System.NotImplementedException();
    }

    public bool IsArmyDepleted(bool isEnemy) {
        throw new System.NotImplementedException();
    }

    public Army GetArmy(bool isEnemy) {
        throw new System.NotImplementedException();
    }

    public Army GetArmyPlayer() {
        throw new System.NotImplementedException();
    }

    public Army GetArmyEnemy() {
        throw new System.NotImplementedException();
    }

    public void AddArmy(Army army) {
        throw new System.NotImplementedException();
    }

    public void AddArmySoldierAmount(Army army) {
        throw new System.NotImplementedException();
    }

    public void AddArmySoldierAmount(bool isEnemy, int amount) {
        throw new System.NotImplementedException();
    }

    public bool ContainsArmy(Army army) {
        throw new System.NotImplementedException();
    }

    public List<Overmap_Hero> GetHeroesInBattle() {
        throw new System.NotImplementedException();
    }

    public void BattleOver() {
        throw new System.NotImplementedException();
    }
}
