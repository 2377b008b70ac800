using UnityEngine;

// Whatever owns an Army: the player, heroes, roamers, convoys, buildings, node garrisons and the
// combined army.
public interface IArmyHolder {

    bool IsEnemy();
    bool IsPlayer();
    int GetSoldierAmountMax();
}
