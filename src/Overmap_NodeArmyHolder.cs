using System.Collections.Generic;
using UnityEngine;

// The garrison of an OvermapNode: holds the node's army and lets the node fight in Overmap_Battles.
public class Overmap_NodeArmyHolder : IArmyHolder, IOvermapBattleable {

    public OvermapNode overmapNode;
    private bool isEnemy;
    private Army army;

    // soldierAmount -1 for nodes built from the map's node list, 0 for the hideout and single-battle
    // nodes. -1 starts the garrison full: at the node's soldier maximum, which SetOvermapNodeInfo
    // has set by then.
    public Overmap_NodeArmyHolder(OvermapNode overmapNode, bool isEnemy, int soldierAmount) {
        this.overmapNode = overmapNode;
        this.isEnemy = isEnemy;
        if (soldierAmount < 0) {
            soldierAmount = overmapNode.armySoldierAmountMax;
        }
        army = new Army(this, Army.Type.Building, soldierAmount);
    }

    // Load: the node is linked once every node has loaded.
    private Overmap_NodeArmyHolder(bool isEnemy, int soldierAmount) {
        this.isEnemy = isEnemy;
        army = new Army(this, Army.Type.Building, soldierAmount);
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

    // A destroyed village or outpost; a castle's garrison never dies, it changes hands.
    public bool IsDead() {
        return overmapNode.IsDead();
    }

    public Army GetArmy() {
        return army;
    }

    public int GetSoldierAmountMax() {
        return overmapNode.armySoldierAmountMax;
    }

    public bool CanBeAttacked() {
        return !overmapNode.IsDead();
    }

    // As a roamer's, one for every 20 soldiers, and the node's defence bonus on top (villages,
    // outposts and castles: twice their difficulty).
    public int GetOvermapBattleDamage() {
        return Mathf.RoundToInt(GetArmy().soldierAmount / 20f) + overmapNode.GetBonusOvermapBattleDamage();
    }

    // A trebuchet rock: the garrison loses soldiers. What becomes of the node is settled when it is
    // attacked.
    public void OvermapDamage(int damage) {
        overmapNode.OvermapDamage(damage);
    }

    // A garrison stays in its node: nothing changes for it when a battle there begins or ends.
    // The battle is fought at the node itself and Overmap_Battle hands the outcome to the node
    // (OvermapBattleOver).
    public void BeginOvermapBattle(Overmap_Battle overmapBattle) {
    }

    public void EndOvermapBattle() {
    }

    public OvermapNode GetDefendingOvermapNode() {
        return overmapNode;
    }

    // ------ Save/Load ------

    // Team, soldiers and the node's index in Overmap.nodeList.
    public string Save() {
        string[] content = new string[] {
            isEnemy ? "1" : "0",
            "" + army.soldierAmount,
            "" + MyUtils.Save_Index(Overmap.nodeList, overmapNode)
        };
        return string.Join("#OVERMAPNODEARMYHOLDER#", content);
    }

    // OvermapNode.Save writes an empty string for a node without a garrison, which loads as none.
    public static Overmap_NodeArmyHolder Load(string save) {
        if (save == string.Empty) return null;
        string[] content = MyUtils.SplitString(save, "#OVERMAPNODEARMYHOLDER#");
        Overmap_NodeArmyHolder overmapNodeArmyHolder = new Overmap_NodeArmyHolder(content[0] == "1", int.Parse(content[1]));
        SaveLoad.LinkReferences += delegate {
            overmapNodeArmyHolder.overmapNode = MyUtils.Load_Index(Overmap.nodeList, content[2]);
        };
        return overmapNodeArmyHolder;
    }
}
