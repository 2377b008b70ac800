using System.Collections.Generic;
using UnityEngine;

// The garrison of an OvermapNode: holds the node's army and lets the node fight in Overmap_Battles.
public class Overmap_NodeArmyHolder : IArmyHolder, IOvermapBattleable {

    public OvermapNode overmapNode;
    private bool isEnemy;
    private Army army;

    // soldierAmount -1 for nodes built from the map's node list, 0 for the hideout and single-battle
    // nodes.
    public Overmap_NodeArmyHolder(OvermapNode overmapNode, bool isEnemy, int soldierAmount) {
        throw new System.NotImplementedException();
    }

    // Temporary battle node around a unit or building: the node fights with that army.
    public Overmap_NodeArmyHolder(OvermapNode overmapNode, Army army) {
        this.overmapNode = overmapNode;
        this.army = army;
        isEnemy = army.IsEnemy();
    }

    public void ChangeTeamIsEnemy(bool teamIsEnemy) {
        isEnemy = teamIsEnemy;
    }

    // ------ IArmyHolder / IOvermapBattleable ------

    public Vector3 GetPosition() {
        return overmapNode.GetPosition();
    }

    public bool IsEnemy() {
        return isEnemy;
    }

    public bool IsPlayer() {
        return false;
    }

    public bool IsDead() {
        throw new System.NotImplementedException();
    }

    public Army GetArmy() {
        return army;
    }

    public int GetSoldierAmountMax() {
        throw new System.NotImplementedException();
    }

    public bool CanBeAttacked() {
        throw new System.NotImplementedException();
    }

    public int GetOvermapBattleDamage() {
        throw new System.NotImplementedException();
    }

    public void OvermapDamage(int damage) {
        throw new System.NotImplementedException();
    }

    public void BeginOvermapBattle(Overmap_Battle overmapBattle) {
        throw new System.NotImplementedException();
    }

    public void EndOvermapBattle() {
        throw new System.NotImplementedException();
    }

    public OvermapNode GetDefendingOvermapNode() {
        return overmapNode;
    }

    // ------ Save/Load ------

    public string Save() {
        throw new System.NotImplementedException();
    }

    public static Overmap_NodeArmyHolder Load(string save) {
        throw new System.NotImplementedException();
    }
}
