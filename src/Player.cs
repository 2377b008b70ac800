using System.Collections.Generic;
using UnityEngine;

/*
 * The battle player: movement, dash, attacks, parry, combos
 * Lives in GameScene; GameHandler calls Init with the player and combo info
**/
public class Player : MonoBehaviour, ITargetable {

    public enum GamepadButton {
        X,
        Y,
        A,
        B,
        All,
    }

    public enum Combo {
        Spike,
        Whirlwind,
        Healing,
        Shield,
        Flurry,
        Inspire,
        Earthshatter,
        Refresh,
        Bolt,
        SuperSlash,
        SuperSelf,
    }

    /// <summary>
    /// A player message sent with Multiplayer_Both.Send_PlayerData; the receivers use type bytes
    /// 16-23.
    /// </summary>
    public interface Network_PlayerData {
        byte[] Save();
        byte GetNetworkTypeByte();
        bool DoSendAsReliable();
    }

    public struct Network_PlayerFullState : Network_PlayerData {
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

    public delegate void DelOnPlayerDeath(object sender);
    public delegate void DelOnPlayerComboComplete(object sender, Combo? combo);
    public delegate void DelOnPlayerComboKill(object sender, Combo combo, int killCount);
    public delegate void DelOnPlayerHealed(Player player, int amount);
    public delegate void DelOnJuicyComboCounter_Add(int amount);

    public static Player instance;

    public static void StopSoundFootsteps() {
        throw new System.NotImplementedException();
    }

    public static void RefreshPlayerInfoUpgrades() {
        throw new System.NotImplementedException();
    }

    public static Network_PlayerFullState GetNetwork_PlayerFullState() {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Window_Combo calls this after four buttons, with null when no combo matched or it can't be
    /// activated.
    /// </summary>
    public static void ComboCompleted(Combo? combo) {
        throw new System.NotImplementedException();
    }


    // Set by the challenges: false keeps SecondChance from reviving the player
    public MyUtils.DelBool CanTriggerSecondChance;
    public DelOnPlayerDeath OnPlayerDeath;
    public DelOnPlayerComboComplete OnPlayerComboComplete;
    public DelOnPlayerComboKill OnPlayerComboKill;
    public DelOnPlayerHealed OnPlayerHealed;
    public DelOnJuicyComboCounter_Add OnJuicyComboCounter_Add;

    private ushort uniqueId;

    public void Init(PlayerInfo playerInfo, ComboInfo comboInfo) {
        throw new System.NotImplementedException();
    }

    public void TeleportTo(Vector3 position) {
        throw new System.NotImplementedException();
    }

    public void Damage(Damage_Info damageInfo) {
        throw new System.NotImplementedException();
    }

    public float GetHealthRatio() {
        throw new System.NotImplementedException();
    }

    public int GetSpecialsBars() {
        throw new System.NotImplementedException();
    }

    public void TestEnoughComboBars(Combo combo) {
        throw new System.NotImplementedException();
    }

    public bool CanActivateCombo(Combo combo) {
        throw new System.NotImplementedException();
    }

    public void SuperSlash_Slide(Vector3 dir) {
        throw new System.NotImplementedException();
    }

    public void SuperSlash_BackToInitialPosition() {
        throw new System.NotImplementedException();
    }

    public void SuperSlash_EnemiesDamaged() {
        throw new System.NotImplementedException();
    }

    public void Combo_SuperSelf_End() {
        throw new System.NotImplementedException();
    }


    /* BEGIN: ITargetable */
    public Vector3 GetPosition() {
        return transform.position;
    }

    public Vector3 GetMoveVector() {
        throw new System.NotImplementedException();
    }

    public float GetMoveSpeed() {
        throw new System.NotImplementedException();
    }

    public Transform GetTransform() {
        return transform;
    }

    public ushort GetUniqueId() {
        return uniqueId;
    }

    public bool IsPlayer() {
        return true;
    }

    public bool IsEnemy() {
        return false;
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

    public void DamagePlayerCombo(Combo combo) {
        throw new System.NotImplementedException();
    }

    public List<GamepadButton> GetHealthButtonList() {
        throw new System.NotImplementedException();
    }

    public void GetStunned() {
        throw new System.NotImplementedException();
    }

    public void Knockback(Vector3 knockbackFrom, float knockbackAmount) {
        throw new System.NotImplementedException();
    }
    /* END: ITargetable */
}
