using UnityEngine;

/// <summary>
/// A health-button hit on a building, sent so the other side applies it with Damage_Multiplayer.
/// </summary>
public struct Network_BuildingDamagePlayer : Building.Network_BuildingData {
    public Building building;
    public ITargetable attacker;
    public Network_BuildingDamagePlayer(Building building, ITargetable attacker) {
        this.building = building;
        this.attacker = attacker;
    }

    public byte[] Save() {
        throw new System.NotImplementedException();
    }

    public byte GetNetworkTypeByte() {
        throw new System.NotImplementedException();
    }

    public bool DoSendAsReliable() {
        throw new System.NotImplementedException();
    }
}
