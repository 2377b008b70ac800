using System.Collections.Generic;
using UnityEngine;

/*
 * Battle soldier: a minion, shielder or archer on either side
 * Enemy and Friendly are its two sides; the arrow kinds fire Object_Arrow
**/
public class Unit : MonoBehaviour, ITargetable {

    /// <summary>
    /// Sent over the network as one byte (GameHandler.Network_GameFlyingDeadBody), so the values
    /// must stay below 256. The F kinds are the friendly side.
    /// </summary>
    public enum Type {
        Minion,
        Shielder,
        Arrow,
        FMinion,
        FShielder,
        FArrow,
    }

    public enum BehaviourType {
        CustomBehaviour,
        Defender,
        Roamer,
        ExtraCapturePointDefender,
        FollowFollowable,
        Squad,
        Wilderness,
    }

    /// <summary>
    /// A unit message sent with Multiplayer_Both.Send_UnitData; the receivers use type bytes 48-55.
    /// </summary>
    public interface Network_UnitData {
        byte[] Save();
        byte GetNetworkTypeByte();
        bool DoSendAsReliable();
    }

    public struct Network_UnitSpawn : Network_UnitData {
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

    public struct Network_UnitFullState : Network_UnitData {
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

    /// <summary>
    /// Target search and chase distances, tuned per unit by the challenges.
    /// </summary>
    public struct UnitParameters {
        public float maxFindTargetDistance;
        public float distTargetIsTooFar;
        public float distTooFarToContinueAttack;

        public void NeverTargetTooFar() {
            throw new System.NotImplementedException();
        }
    }

    /// <summary>
    /// Ranged attack distances of the archer kinds (Enemy_Arrow, Friendly_Arrow).
    /// </summary>
    public struct BehaviourParameters {
        public float distAttack;
        public float distTargetTooFarMoveCloser;
        public float distTooFarCancelAttack;

        public void SetAttackDistance(float distAttack) {
            throw new System.NotImplementedException();
        }

        public void NeverCancelAttack() {
            throw new System.NotImplementedException();
        }

        public void NeverRunAway() {
            throw new System.NotImplementedException();
        }
    }

    public delegate void DelOnStateDead(Unit unit);
    public delegate void DelOnKilledBy(Unit unit, ITargetable attacker);
    public delegate void DelOnKilledByObject(Unit unit, ITargetableObject attackerObject);
    public delegate bool DelValidateTarget(Unit unit, ITargetable target);


    /// <summary>
    /// Living units of each side; Init_Static creates them for every battle.
    /// </summary>
    public static List<Unit> friendlyList;
    public static List<Unit> enemyList;

    public static void Init_Static() {
        friendlyList = new List<Unit>();
        enemyList = new List<Unit>();
    }

    public static Transform GetPrefab(Type type) {
        throw new System.NotImplementedException();
    }

    public static Unit GetUnitWithUniqueId(ushort uniqueId) {
        throw new System.NotImplementedException();
    }

    public static List<Unit> GetFullUnitList() {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// The units of the isEnemy side within range of the position.
    /// </summary>
    public static List<ITargetable> GetUnitsInsideAoeArea(Vector3 position, float range, bool isEnemy) {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// A target on the enemy side for a friendly searcher; the callers pass null and false for
    /// the optional arguments.
    /// </summary>
    public static ITargetable GetEnemyTarget(Vector3 position, float range, Unit searcher = null, bool prioritizeUnits = false, ITargetable ignoreTarget = null) {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// A target on the friendly side for an enemy searcher, units before the player.
    /// </summary>
    public static ITargetable GetFriendlyTargetPrioritizeUnits(Vector3 position, float range, Unit searcher = null) {
        throw new System.NotImplementedException();
    }

    // Network appliers for the unit messages (type bytes 48-55), handed to
    // Multiplayer_Match.SetupGameSceneDelegates
    public static void SetUnitSpawn(byte[] byteArr) {
        throw new System.NotImplementedException();
    }

    public static void SetUnitFullState(byte[] byteArr) {
        throw new System.NotImplementedException();
    }

    public static void SetUnitDeath(byte[] byteArr) {
        throw new System.NotImplementedException();
    }

    public static void SetUnitSimpleAction(byte[] byteArr) {
        throw new System.NotImplementedException();
    }

    public static void SetUnitTarget(byte[] byteArr) {
        throw new System.NotImplementedException();
    }

    public static void SetUnitMoveTo(byte[] byteArr) {
        throw new System.NotImplementedException();
    }

    public static void SetUnitTeleportTo(byte[] byteArr) {
        throw new System.NotImplementedException();
    }

    public static void SetUnitTargetAttack(byte[] byteArr) {
        throw new System.NotImplementedException();
    }


    public Type type;
    public Damage_Info damageInfo;
    public UnitParameters unitParameters;

    public MyUtils.DelVoid onStart;
    public DelOnStateDead OnStateDead;
    public DelOnKilledBy OnKilledBy;
    public DelOnKilledByObject OnKilledByObject;
    public DelValidateTarget ValidateTarget_Unit;

    private ushort uniqueId;

    public void SetBehaviourType(BehaviourType behaviourType) {
        throw new System.NotImplementedException();
    }

    public void SetBehaviourUnit(BehaviourUnit behaviourUnit) {
        throw new System.NotImplementedException();
    }

    public void SetLevel(int level) {
        throw new System.NotImplementedException();
    }

    public void SetHealth(int health) {
        throw new System.NotImplementedException();
    }

    public void SetBaseSpeed(float baseSpeed) {
        throw new System.NotImplementedException();
    }

    public float GetBaseSpeed() {
        throw new System.NotImplementedException();
    }

    public void SetBaseFrameRateMod(float baseFrameRateMod) {
        throw new System.NotImplementedException();
    }

    public void SetStopFindTarget(bool stopFindTarget) {
        throw new System.NotImplementedException();
    }

    public void SetRoamPositionList(List<Vector3> roamPositionList, bool randomStart = false) {
        throw new System.NotImplementedException();
    }

    public void TeleportToBehaviourPosition() {
        throw new System.NotImplementedException();
    }

    public void MoveTo(Vector3 position) {
        throw new System.NotImplementedException();
    }

    public void ForceMoveTo(Vector3 position, string reason) {
        throw new System.NotImplementedException();
    }

    public void Wait(float time) {
        throw new System.NotImplementedException();
    }

    public void DestroySquadIcon() {
        throw new System.NotImplementedException();
    }

    public void SetSpawnStaticDeadBody(bool spawnStaticDeadBody) {
        throw new System.NotImplementedException();
    }

    public void ChangeLayerToEffectsCamera(bool set = true) {
        throw new System.NotImplementedException();
    }

    public void ChangeHealthButtonsLayerToEffectsCamera(bool set) {
        throw new System.NotImplementedException();
    }

    public void PrepareToDieFromCombo() {
        throw new System.NotImplementedException();
    }

    public void Suicide() {
        throw new System.NotImplementedException();
    }

    public void SuicideVisual() {
        throw new System.NotImplementedException();
    }

    public Network_UnitSpawn GetNetwork_UnitSpawn() {
        throw new System.NotImplementedException();
    }

    public Network_UnitFullState GetNetwork_UnitFullState() {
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
        return false;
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
    /* END: ITargetable */
}
