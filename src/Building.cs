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

    // Each building message starts with its kind and goes with type byte 112 + its kind
    public enum Network_BuildingData_Type {
        Spawn,
        SimpleAction,
        DamagePlayer,
    }

    public struct Network_BuildingSpawn : Network_BuildingData {
        public Building building;
        public Multiplayer.Network_ExtraData extraData;

        // kind, building type, id (2 bytes), position (4 bytes), then the extra data (an upgrade box's upgrade)
        public byte[] Save() {
            List<byte> byteList = new List<byte>() { (byte)Network_BuildingData_Type.Spawn, (byte)building.type };
            byteList.AddRange(MyUtils.Save_ByteUShort(building.uniqueId));
            byteList.AddRange(MyUtils.Save_BytePos(building.GetPosition()));
            if (extraData != null) byteList.AddRange(extraData.Save());
            return byteList.ToArray();
        }

        public byte GetNetworkTypeByte() {
            return 112 + (byte)Network_BuildingData_Type.Spawn;
        }

        public bool DoSendAsReliable() {
            return true;
        }
    }

    public struct Network_BuildingSimpleAction : Network_BuildingData {
        public Building building;
        public Type type;
        public Network_BuildingSimpleAction(Building building, Type type) {
            this.building = building;
            this.type = type;
        }

        // kind, id (2 bytes), action
        public byte[] Save() {
            List<byte> byteList = new List<byte>() { (byte)Network_BuildingData_Type.SimpleAction };
            byteList.AddRange(MyUtils.Save_ByteUShort(building.uniqueId));
            byteList.Add((byte)type);
            return byteList.ToArray();
        }

        public byte GetNetworkTypeByte() {
            return 112 + (byte)Network_BuildingData_Type.SimpleAction;
        }

        public bool DoSendAsReliable() {
            return true;
        }

        public enum Type {
            Demolish,
        }
    }

    /// <summary>
    /// A building the server placed, without the kind byte: an upgrade box with its upgrade, or a
    /// tent (the Defense mode places no other); it keeps the server's id.
    /// </summary>
    public static void SetBuildingSpawn(byte[] byteArr) {
        Vector3 position = MyUtils.Load_BytePos(byteArr, 3);
        Building building;
        if ((Type)byteArr[0] == Type.UpgradeBox) {
            Building_UpgradeBox.Network_ExtraData_UpgradeBoxSpawn extraData = new Building_UpgradeBox.Network_ExtraData_UpgradeBoxSpawn(Multiplayer.Network_ExtraData.StoreByteArr_Static(byteArr, 7));
            building = GameHandlerLogic_Multiplayer_Defense.SpawnUpgradeBox(position, extraData.upgrade, null, false);
        } else {
            building = GameHandlerLogic_Multiplayer_Defense.Client_SpawnTent(position);
        }
        building.uniqueId = MyUtils.Load_ByteUShort(byteArr, 1);
    }

    // Without the kind byte
    public static void SetBuildingSimpleAction(byte[] byteArr) {
        Building building = GetInstanceWithUniqueId(MyUtils.Load_ByteUShort(byteArr, 0));
        if (building == null) return;
        switch ((Network_BuildingSimpleAction.Type)byteArr[2]) {
            case Network_BuildingSimpleAction.Type.Demolish: building.Demolish(); break;
        }
    }


    public static List<Building> instanceList;

    public static void Init_Static() {
        instanceList = new List<Building>();
    }

    public static Building GetInstanceWithUniqueId(ushort uniqueId) {
        foreach (Building building in instanceList) {
            if (building.uniqueId == uniqueId) return building;
        }
        return null;
    }

    public static List<ITargetable> GetTargetsInsideAoeArea_Alive(Vector3 position, float range, bool isEnemy) {
        List<ITargetable> targetList = new List<ITargetable>();
        foreach (Building building in instanceList) {
            if (building.IsDead() || building.IsNeutral() || building.IsEnemy() != isEnemy) continue;
            if (Vector3.Distance(position, building.GetPosition()) < range + building.GetSize()) targetList.Add(building);
        }
        return targetList;
    }

    // Health a sword hit of the player takes, and a combo
    private const int PLAYER_HIT_DAMAGE = 2;
    private const int PLAYER_COMBO_DAMAGE = 10;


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
        uniqueId = GameHandler.GetNextUniqueId_Building();
        if (unitAttackPositionDic == null) unitAttackPositionDic = new Dictionary<Unit, Vector3>();
        damageInfo = new Damage_Info(10, 1, 1, 1, 1, 1);
        maxAttackerCount = 10;
        instanceList.Add(this);
    }

    // A building does nothing by itself; the turrets and the others that act override this
    protected virtual void Update() {
    }

    /// <summary>
    /// Subclasses set healthMax and the like first; SetMaxHealth then fills the health.
    /// </summary>
    public virtual void Setup(bool m_isEnemy) {
        this.m_isEnemy = m_isEnemy;
        dead = false;
        SetMaxHealth();
    }

    protected virtual void SetMaxHealth() {
        health = healthMax;
        UpdateVisualHealth();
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

    /// <summary>
    /// Where a soldier stands to hit it: its own spot on a ring around the building, one of
    /// maxAttackerCount spots.
    /// </summary>
    public Vector3 GetUnitAttackPosition(Unit unit) {
        Vector3 position;
        if (!unitAttackPositionDic.TryGetValue(unit, out position)) {
            int spot = unitAttackPositionDic.Count % Mathf.Max(1, maxAttackerCount);
            float angle = 360f * spot / Mathf.Max(1, maxAttackerCount);
            position = GetPosition() + attackerPositionOffset + Quaternion.Euler(0f, 0f, angle) * new Vector3(GetSize() + 6f, 0f);
            unitAttackPositionDic[unit] = position;
        }
        return position;
    }

    protected virtual void UpdateVisualHealth() {
        transform.Find("HealthBar").localScale = new Vector3(Mathf.Max(0f, GetHealthRatio()), 1f, 1f);
    }

    protected virtual void SetVisualDead() {
        transform.Find("Sprite").gameObject.SetActive(false);
    }

    // Left standing as a ruin: it no longer fights or counts, and Rebuild can bring it back
    protected virtual void DestroySelf() {
        dead = true;
        health = 0;
        SetVisualDead();
    }

    protected virtual void DamagedToDeath() {
        DestroySelf();
        if (capturePoint != null) capturePoint.BuildingDisabled(this);
        if (onDestroyed != null) onDestroyed();
        Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Building_DamagedToDeath, this);
    }

    // Gone for good
    public virtual void Demolish() {
        dead = true;
        instanceList.Remove(this);
        if (capturePoint != null) capturePoint.BuildingDemolished(this);
        if (onDemolished != null) onDemolished();
        Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Building_Demolished, this);
        Destroy(gameObject);
    }

    public void Rebuild(bool isEnemy) {
        m_isEnemy = isEnemy;
        dead = false;
        lastAttacker = null;
        unitAttackPositionDic.Clear();
        transform.Find("Sprite").gameObject.SetActive(true);
        transform.GetComponent<BoxCollider2D>().enabled = true;
        SetMaxHealth();
    }

    public virtual float GetSize() {
        return 10f;
    }

    public virtual int GetPriority() {
        return 50;
    }

    public virtual bool CanBeTargeted() {
        return !dead && !m_isNeutral;
    }

    public virtual bool CanBeTargetedByPlayer() {
        return CanBeTargeted();
    }

    public virtual bool CanBeDamagedBy(ITargetableObject attacker) {
        return !dead;
    }

    public virtual bool CanBeDamagedBy(ITargetable attacker) {
        return !dead && attacker.IsEnemy() != IsEnemy();
    }

    public virtual void Damage(ITargetableObject targetObject, Damage_Info damageInfo) {
        TakeDamage(damageInfo.building, null);
    }

    public virtual void Damage(ITargetable target, Damage_Info damageInfo) {
        TakeDamage(damageInfo.building, target);
    }

    /// <summary>
    /// The player's sword: any button hits a plain building.
    /// </summary>
    public virtual bool Damage(Player.GamepadButton gamepadButton, ITargetable attacker) {
        if (IsDead()) return false;
        TakeDamage(PLAYER_HIT_DAMAGE, attacker);
        return true;
    }

    public virtual bool Damage_Multiplayer(Player.GamepadButton gamepadButton, ITargetable attacker) {
        return Damage(gamepadButton, attacker);
    }

    private void TakeDamage(int amount, ITargetable attacker) {
        if (dead || m_isNeutral) return;
        if (attacker != null) lastAttacker = attacker;
        health -= amount;
        UpdateVisualHealth();
        if (health <= 0) {
            DamagedToDeath();
        }
    }

    public void DamagePlayerCombo(Player.Combo combo) {
        TakeDamage(PLAYER_COMBO_DAMAGE, Player.instance);
    }

    // A plain building has no health buttons: any press hits it
    public virtual List<Player.GamepadButton> GetHealthButtonList() {
        return null;
    }

    // Only the buildings with health buttons have any to highlight
    public virtual void ShowHighlightHealthButtons() {
    }

    public virtual void HideHighlightHealthButtons() {
    }

    // Buildings stand where they were built
    public void Knockback(Vector3 knockbackFrom, float knockbackAmount) {
    }

    public void GetStunned() {
    }

    public Network_BuildingSpawn GetNetwork_BuildingSpawn() {
        Network_BuildingSpawn networkBuildingSpawn = new Network_BuildingSpawn();
        networkBuildingSpawn.building = this;
        return networkBuildingSpawn;
    }

    public Vector3 GetPosition() {
        return transform.position;
    }

    public Vector3 GetMoveVector() {
        return Vector3.zero;
    }

    public float GetMoveSpeed() {
        return 0f;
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
        return false;
    }
}
