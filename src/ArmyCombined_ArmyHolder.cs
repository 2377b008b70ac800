/*
 * Adapts an ArmyCombined to IArmyHolder: it has no map position, is dead once the combined Army is
 * depleted, and reports the summed member maximum.
 */
using UnityEngine;

public class ArmyCombined_ArmyHolder : IArmyHolder {

    public ArmyCombined armyCombined;
    public Army army;
    public bool isEnemy;

    public ArmyCombined_ArmyHolder (ArmyCombined armyCombined, bool isEnemy) {
	this.armyCombined = armyCombined;
	this.isEnemy = isEnemy;
    }

    public void SetArmy(Army army) {
        this.army = army;
    }

    public void ChangeTeamIsEnemy(bool teamIsEnemy) {
	isEnemy = teamIsEnemy;
    }

    public void Update() {

    }

    public Vector3 GetPosition() {
	return Vector3.zero;
    }

    public bool IsEnemy() {
        return isEnemy;
    }

    public bool IsPlayer() {
        // Counts as player when the player's army is a member or is the combined Army itself.
        return armyCombined.ContainsArmy(GameState.playerInfo.army);
    }

    public bool IsDead() {
	return army.IsDepleted();
    }

    public Army GetArmy() {
        return army;
    }

    public int GetSoldierAmountMax() {
        return armyCombined.GetSoldierAmountMax();
    }
}
