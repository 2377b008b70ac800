using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Another player in an online match, moved by the player data that player sends.
/// </summary>
public class RemotePlayer : MonoBehaviour, ITargetable {

    public static List<RemotePlayer> instanceList;

    public Player.DelOnPlayerDeath OnPlayerDeath;

    private ushort uniqueId;

    public static void Init_Static() {
        instanceList = new List<RemotePlayer>();
    }

    public static RemotePlayer GetInstanceWithUniqueId(ushort uniqueId) {
        throw new System.NotImplementedException();
    }

    public void Init(PlayerInfo playerInfo, ComboInfo comboInfo) {
        throw new System.NotImplementedException();
    }

    public void SetUniqueId(ushort uniqueId) {
        this.uniqueId = uniqueId;
    }

    public void SetSkeletonSpriteSheet(Texture2D spriteSheet) {
        throw new System.NotImplementedException();
    }

    public void RefreshPlayerInfoUpgrades() {
        throw new System.NotImplementedException();
    }

    // ITargetable
    public Vector3 GetPosition() {
        throw new System.NotImplementedException();
    }

    public Vector3 GetMoveVector() {
        throw new System.NotImplementedException();
    }

    public float GetMoveSpeed() {
        throw new System.NotImplementedException();
    }

    public Transform GetTransform() {
        throw new System.NotImplementedException();
    }

    public ushort GetUniqueId() {
        return uniqueId;
    }

    public bool IsPlayer() {
        throw new System.NotImplementedException();
    }

    public bool IsEnemy() {
        throw new System.NotImplementedException();
    }

    public bool IsDead() {
        throw new System.NotImplementedException();
    }

    public bool CanBeTargeted() {
        throw new System.NotImplementedException();
    }

    public bool CanBeDamagedBy(ITargetableObject attacker) {
        throw new System.NotImplementedException();
    }

    public void Damage(ITargetableObject attacker, Damage_Info damageInfo) {
        throw new System.NotImplementedException();
    }

    public void DamagePlayerCombo(Player.Combo combo) {
        throw new System.NotImplementedException();
    }

    public List<Player.GamepadButton> GetHealthButtonList() {
        throw new System.NotImplementedException();
    }

    public void GetStunned() {
        throw new System.NotImplementedException();
    }

    public void Knockback(Vector3 knockbackFrom, float knockbackAmount) {
        throw new System.NotImplementedException();
    }

    // Player data handlers (types 16-22), set up through Multiplayer_Player.SetupGameSceneDelegates.
    public void SetNetworkPlayerFullState(byte[] byteArr) {
        throw new System.NotImplementedException();
    }

    public void SetNetworkPlayerDash(byte[] byteArr) {
        throw new System.NotImplementedException();
    }

    public void SetNetworkPlayerAttack(byte[] byteArr) {
        throw new System.NotImplementedException();
    }

    public void SetNetworkPlayerCombo(byte[] byteArr) {
        throw new System.NotImplementedException();
    }

    public void SetNetworkPlayerDamage(byte[] byteArr) {
        throw new System.NotImplementedException();
    }

    public void SetNetworkPlayerSimpleAction(byte[] byteArr) {
        throw new System.NotImplementedException();
    }

    public void SetNetworkPlayerAttackTarget(byte[] byteArr) {
        throw new System.NotImplementedException();
    }
}
