using System.Collections.Generic;
using UnityEngine;

/*
 * Base of every battle building: health, side, attackers and damage
 * Subclasses set healthMax and the like before calling base.Setup
**/
public class Building : MonoBehaviour, ITargetable {

    public enum Type {
        Pickup_ComboBar,
        UpgradeBox,
    }

    /// <summary>
    /// A building message sent with Multiplayer_Both.Send_BuildingData.
    /// </summary>
    public interface Network_BuildingData {
        byte[] Save();
        byte GetNetworkTypeByte();
        bool DoSendAsReliable();
    }

    public struct Network_BuildingSpawn : Network_BuildingData {
        public Multiplayer.Network_ExtraData extraData;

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

    public struct Network_BuildingSimpleAction : Network_BuildingData {
        public Building building;
        public Type type;
        public Network_BuildingSimpleAction(Building building, Type type) {
            this.building = building;
            this.type = type;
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

        public enum Type {
            Demolish,
        }
    }


    public static List<Building> instanceList;

    public static void Init_Static() {
        instanceList = new List<Building>();
    }

    public static Building GetInstanceWithUniqueId(ushort uniqueId) {
        throw new System.NotImplementedException();
    }

    public static List<ITargetable> GetTargetsInsideAoeArea_Alive(Vector3 position, float range, bool isEnemy) {
        throw new System.NotImplementedException();
    }


    protected int health;
    protected int healthMax;
    protected bool m_isEnemy;
    protected bool m_isNeutral;
    protected bool dead;
    protected Type type;
    public Damage_Info damageInfo;
    public ITargetable lastAttacker;
    protected Vector3 attackerPositionOffset;
    protected Dictionary<Unit, Vector3> unitAttackPositionDic;
    private int maxAttackerCount;
    private CapturePoint capturePoint;
    private ushort uniqueId;

    public MyUtils.DelVoid onDestroyed;
    public MyUtils.DelVoid onDemolished;

    protected virtual void Awake() {
        throw new System.NotImplementedException();
    }

    protected virtual void Update() {
        throw new System.NotImplementedException();
    }

    public virtual void Setup(bool m_isEnemy) {
        throw new System.NotImplementedException();
    }

    protected virtual void SetMaxHealth() {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Also refills health to the new maximum.
    /// </summary>
    public void SetMaxHealth(int healthMax) {
        this.healthMax = healthMax;
        health = healthMax;
        UpdateVisualHealth();
    }

    public void SetMaxAttackerCount(int maxAttackerCount) {
        this.maxAttackerCount = maxAttackerCount;
    }

    public void SetCapturePoint(CapturePoint capturePoint) {
        this.capturePoint = capturePoint;
    }

    protected virtual void UpdateVisualHealth() {
        throw new System.NotImplementedException();
    }

    protected virtual void SetVisualDead() {
        throw new System.NotImplementedException();
    }

    protected virtual void DestroySelf() {
        throw new System.NotImplementedException();
    }

    protected virtual void DamagedToDeath() {
        throw new System.NotImplementedException();
    }

    public virtual void Demolish() {
        throw new System.NotImplementedException();
    }

    public void Rebuild(bool isEnemy) {
        throw new System.NotImplementedException();
    }

    public virtual float GetSize() {
        throw new System.NotImplementedException();
    }

    public virtual int GetPriority() {
        throw new System.NotImplementedException();
    }

    public virtual bool CanBeTargeted() {
        throw new System.NotImplementedException();
    }

    public virtual bool CanBeTargetedByPlayer() {
        throw new System.NotImplementedException();
    }

    public virtual bool CanBeDamagedBy(ITargetableObject attacker) {
        throw new System.NotImplementedException();
    }

    public virtual bool CanBeDamagedBy(ITargetable attacker) {
        throw new System.NotImplementedException();
    }

    public virtual void Damage(ITargetableObject targetObject, Damage_Info damageInfo) {
        throw new System.NotImplementedException();
    }

    public virtual void Damage(ITargetable target, Damage_Info damageInfo) {
        throw new System.NotImplementedException();
    }

    public virtual bool Damage(Player.GamepadButton gamepadButton, ITargetable attacker) {
        throw new System.NotImplementedException();
    }

    public virtual bool Damage_Multiplayer(Player.GamepadButton gamepadButton, ITargetable attacker) {
        throw new System.NotImplementedException();
    }

    public void DamagePlayerCombo(Player.Combo combo) {
        throw new System.NotImplementedException();
    }

    public virtual List<Player.GamepadButton> GetHealthButtonList() {
        throw new System.NotImplementedException();
    }

    public virtual void ShowHighlightHealthButtons() {
        throw new System.NotImplementedException();
    }

    public virtual void HideHighlightHealthButtons() {
        throw new System.NotImplementedException();
    }

    public void Knockback(Vector3 knockbackFrom, float knockbackAmount) {
        throw new System.NotImplementedException();
    }

    public void GetStunned() {
        throw new System.NotImplementedException();
    }

    public Network_BuildingSpawn GetNetwork_BuildingSpawn() {
        throw new System.NotImplementedException();
    }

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

    public float GetHealthRatio() {
        return (float)health / healthMax;
    }

    public bool IsDead() {
        return dead;
    }

    public bool IsEnemy() {
        return m_isEnemy;
    }

    public bool IsNeutral() {
        return m_isNeutral;
    }

    public bool IsPlayer() {
        throw new System.NotImplementedException();
    }
}
