using System.Collections.Generic;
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

    // kind, building id (2 bytes), attacker id (2 bytes)
    public byte[] Save() {
        List<byte> byteList = new List<byte>() { (byte)Building.Network_BuildingData_Type.DamagePlayer };
        byteList.AddRange(MyUtils.Save_ByteUShort(building.GetUniqueId()));
        byteList.AddRange(MyUtils.Save_ByteUShort(attacker != null ? attacker.GetUniqueId() : 0));
        return byteList.ToArray();
    }

    public byte GetNetworkTypeByte() {
        return 112 + (byte)Building.Network_BuildingData_Type.DamagePlayer;
    }

    public bool DoSendAsReliable() {
        return true;
    }

    // Without the kind byte. The attacker's game took the button its own building showed, so any button counts here.
    public static void SetBuildingDamagePlayer(byte[] byteArr) {
        Building building = Building.GetInstanceWithUniqueId(MyUtils.Load_ByteUShort(byteArr, 0));
        if (building != null) building.Damage_Multiplayer(Player.GamepadButton.All, GameHandler.GetITargetableWithUniqueId(MyUtils.Load_ByteUShort(byteArr, 2)));
    }
}
