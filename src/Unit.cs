/*
 * Runs one battle soldier: it finds the closest target of the other side, walks to it along an A*
 * path, and strikes or shoots it. With no target it follows its behaviour: a squad point, a
 * defender or wilderness spot, a custom behaviour, or roaming. Static lists of the living units of
 * each side are filled in Awake, emptied on death or destroy, and used by target search and area
 * lookups. Health is a list of gamepad buttons: damage removes them from the front, and the unit
 * dies at none. In multiplayer the side with authority runs the logic and sends spawn, state,
 * target, move, attack and death messages, which the static Set appliers replay on clients.
 */
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;
using myNameSpace;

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

    /// <summary>
    /// Chooses where a unit without a target walks in GetBehaviourPosition. Roamer and
    /// CustomBehaviour units also pick a new roam point after arriving, unless MoveTo pinned the
    /// point.
    /// </summary>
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

    // Each unit message starts with its kind and goes with type byte 48 + its kind (49, the full state, unreliable)
    public enum Network_UnitData_Type {
        Spawn,
        FullState,
        Death,
        SimpleAction,
        Target,
        MoveTo,
        TeleportTo,
        TargetAttack,
    }

    /// <summary>
    /// Carries the whole button list, so a client's unit shows the same random buttons as the
    /// server's.
    /// </summary>
    public struct Network_UnitSpawn : Network_UnitData {
        public Type type;
        public ushort uniqueId;
        public Vector3 position;
        public int level;
        public List<Player.GamepadButton> healthButtonList;

        // kind, type, level, id (2 bytes), position (4 bytes), then one byte a health button
        public byte[] Save() {
            // The level goes as one byte, so only levels 0 to 255 arrive unchanged.
            List<byte> byteList = new List<byte>() { (byte)Network_UnitData_Type.Spawn, (byte)type, (byte)level };
            byteList.AddRange(MyUtils.Save_ByteUShort(uniqueId));
            byteList.AddRange(MyUtils.Save_BytePos(position));
            foreach (Player.GamepadButton gamepadButton in healthButtonList) {
                byteList.Add((byte)gamepadButton);
            }
            return byteList.ToArray();
        }

        // Without the kind byte
        public static Network_UnitSpawn Load(byte[] byteArr) {
            Network_UnitSpawn networkUnitSpawn = new Network_UnitSpawn();
            // Offsets are one less than in Save because the kind byte is gone: type 0, level 1, id
            // 2-3, position 4-7, buttons from 8 on.
            networkUnitSpawn.type = (Type)byteArr[0];
            networkUnitSpawn.level = byteArr[1];
            networkUnitSpawn.uniqueId = MyUtils.Load_ByteUShort(byteArr, 2);
            networkUnitSpawn.position = MyUtils.Load_BytePos(byteArr, 4);
            networkUnitSpawn.healthButtonList = new List<Player.GamepadButton>();
            // Every byte after the position is one button, so 11 bytes give three buttons.
            for (int i = 8; i < byteArr.Length; i++) {
                networkUnitSpawn.healthButtonList.Add((Player.GamepadButton)byteArr[i]);
            }
            return networkUnitSpawn;
        }

        public byte GetNetworkTypeByte() {
            return 48;
        }

        public bool DoSendAsReliable() {
            return true;
        }
    }

    public struct Network_UnitFullState : Network_UnitData {
        public ushort uniqueId;
        public Vector3 position;
        public byte healthButtons;

        // kind, id (2 bytes), position (4 bytes), health buttons left
        public byte[] Save() {
            List<byte> byteList = new List<byte>() { (byte)Network_UnitData_Type.FullState };
            byteList.AddRange(MyUtils.Save_ByteUShort(uniqueId));
            byteList.AddRange(MyUtils.Save_BytePos(position));
            byteList.Add(healthButtons);
            return byteList.ToArray();
        }

        // Without the kind byte
        public static Network_UnitFullState Load(byte[] byteArr) {
            Network_UnitFullState networkUnitFullState = new Network_UnitFullState();
            networkUnitFullState.uniqueId = MyUtils.Load_ByteUShort(byteArr, 0);
            networkUnitFullState.position = MyUtils.Load_BytePos(byteArr, 2);
            // The byte after the id (0-1) and the position (2-5).
            networkUnitFullState.healthButtons = byteArr[6];
            return networkUnitFullState;
        }

        public byte GetNetworkTypeByte() {
            return 49;
        }

        public bool DoSendAsReliable() {
            // Unreliable, unlike the spawn and action messages.
            return false;
        }
    }

    /// <summary>
    /// What a unit of the server does: dies (target: its killer), is stunned (SimpleAction), takes a
    /// target, walks to or is put at a position, attacks its target.
    /// </summary>
    public struct Network_UnitAction : Network_UnitData {
        /// <summary>
        /// Also picks the network type byte, so one struct serves every action kind.
        /// </summary>
        public Network_UnitData_Type type;
        public Unit unit;
        public ITargetable target;
        public Vector3 position;

        public Network_UnitAction(Network_UnitData_Type type, Unit unit, ITargetable target, Vector3 position) {
            this.type = type;
            this.unit = unit;
            this.target = target;
            this.position = position;
        }

        // kind, unit id (2 bytes), target id (2 bytes, 0 for none), position (4 bytes, where it walks or is put)
        public byte[] Save() {
            List<byte> byteList = new List<byte>() { (byte)type };
            byteList.AddRange(MyUtils.Save_ByteUShort(unit.GetUniqueId()));
            // No target is sent as id 0.
            byteList.AddRange(MyUtils.Save_ByteUShort(target != null ? target.GetUniqueId() : 0));
            byteList.AddRange(MyUtils.Save_BytePos(position));
            return byteList.ToArray();
        }

        // Without the kind byte; unit is null when this game has no unit with that id
        public static Network_UnitAction Load(Network_UnitData_Type type, byte[] byteArr) {
            // The target id is resolved by GameHandler among all targetables, not only units.
            return new Network_UnitAction(type, GetUnitWithUniqueId(MyUtils.Load_ByteUShort(byteArr, 0)), GameHandler.GetITargetableWithUniqueId(MyUtils.Load_ByteUShort(byteArr, 2)), MyUtils.Load_BytePos(byteArr, 4));
        }

        public byte GetNetworkTypeByte() {
            // Death gives 50, MoveTo 53, TargetAttack 55.
            return (byte)(48 + (int)type);
        }

        public bool DoSendAsReliable() {
            return true;
        }
    }

    /// <summary>
    /// Target search and chase distances, tuned per unit by the challenges.
    /// </summary>
    public struct UnitParameters {
        public float maxFindTargetDistance;
        public float distTargetIsTooFar;
        public float distTooFarToContinueAttack;

        /// <summary>
        /// Once set, the unit keeps a target at any distance; maxFindTargetDistance still limits
        /// the search for new ones.
        /// </summary>
        public void NeverTargetTooFar() {
            distTargetIsTooFar = float.MaxValue;
            distTooFarToContinueAttack = float.MaxValue;
        }
    }

    /// <summary>
    /// Ranged attack distances of the archer kinds (Enemy_Arrow, Friendly_Arrow).
    /// </summary>
    public struct BehaviourParameters {
        /// <summary>
        /// Read only when IsArcher is true, so a melee unit's all-zero defaults never matter.
        /// </summary>
        public float distAttack;
        public float distTargetTooFarMoveCloser;
        public float distTooFarCancelAttack;
        public bool runAway;

        public void SetAttackDistance(float distAttack) {
            this.distAttack = distAttack;
        }

        public void NeverCancelAttack() {
            distTooFarCancelAttack = float.MaxValue;
        }

        public void NeverRunAway() {
            runAway = false;
        }
    }

    public delegate void DelOnStateDead(Unit unit);
    public delegate void DelOnKilledBy(Unit unit, ITargetable attacker);
    public delegate void DelOnKilledByObject(Unit unit, ITargetableObject attackerObject);
    public delegate bool DelValidateTarget(Unit unit, ITargetable target);

    /// <summary>
    /// Dead is final: Update returns at once, and IsDead makes the unit untargetable.
    /// </summary>
    private enum State {
        Normal,
        Attacking,
        Stunned,
        Dead,
    }

    // Reach of a sword swing, and the time between swings
    private const float MELEE_ATTACK_DISTANCE = 14f;
    private const float MELEE_ATTACK_TIME = 1.2f;
    /// <summary>
    /// Seconds between arrows, used instead of the swing time for archers.
    /// </summary>
    private const float ARROW_ATTACK_TIME = 2f;
    /// <summary>
    /// Seconds a stun lasts, counted down only while the state is Stunned.
    /// </summary>
    private const float STUN_TIME = 2f;
    // A path is asked for again when the destination moved this far
    private const float REPATH_DISTANCE = 15f;


    /// <summary>
    /// Living units of each side; Init_Static creates them for every battle.
    /// </summary>
    public static List<Unit> friendlyList;
    public static List<Unit> enemyList;

    /// <summary>
    /// Must run before any unit's Awake, which adds the unit to these lists.
    /// </summary>
    public static void Init_Static() {
        friendlyList = new List<Unit>();
        enemyList = new List<Unit>();
    }

    public static Transform GetPrefab(Type type) {
        switch (type) {
            default:
            // A value outside the enum falls through default to the enemy minion prefab.
            case Type.Minion: return GameHandler.pfEnemy_Minion;
            case Type.Shielder: return GameHandler.pfEnemy_Shielder;
            case Type.Arrow: return GameHandler.pfEnemy_Arrow;
            case Type.FMinion: return GameHandler.pfFriendly_Minion;
            case Type.FShielder: return GameHandler.pfFriendly_Shielder;
            case Type.FArrow: return GameHandler.pfFriendly_Arrow;
        }
    }

    public static Unit GetUnitWithUniqueId(ushort uniqueId) {
        // A linear search over both side lists. A unit that died is no longer listed, so its id
        // gives null.
        foreach (Unit unit in GetFullUnitList()) {
            if (unit.uniqueId == uniqueId) return unit;
        }
        return null;
    }

    public static List<Unit> GetFullUnitList() {
        // A new list, so units removed from the side lists while a caller walks it stay in it.
        List<Unit> unitList = new List<Unit>(friendlyList);
        unitList.AddRange(enemyList);
        return unitList;
    }

    /// <summary>
    /// The units of the isEnemy side within range of the position.
    /// </summary>
    public static List<ITargetable> GetUnitsInsideAoeArea(Vector3 position, float range, bool isEnemy) {
        List<ITargetable> targetList = new List<ITargetable>();
        foreach (Unit unit in isEnemy ? enemyList : friendlyList) {
            if (unit.IsDead()) continue;
            // Strictly inside the range; a unit exactly at range is left out.
            if (Vector3.Distance(position, unit.GetPosition()) < range) {
                targetList.Add(unit);
            }
        }
        return targetList;
    }

    /// <summary>
    /// A target on the enemy side for a friendly searcher; the callers pass null and false for
    /// the optional arguments.
    /// </summary>
    public static ITargetable GetEnemyTarget(Vector3 position, float range, Unit searcher = null, bool prioritizeUnits = false, ITargetable ignoreTarget = null) {
        // The closest enemy unit comes first; with prioritizeUnits set, a hit ends the search
        // here.
        ITargetable closestUnit = GetClosest(new List<ITargetable>(enemyList.ToArray()), position, range, searcher, ignoreTarget);
        if (prioritizeUnits && closestUnit != null) return closestUnit;

        // Otherwise that unit competes with enemy heroes and non-neutral enemy buildings, and the
        // closest in range wins: a knight at 40 beats a unit at 60.
        List<ITargetable> targetList = new List<ITargetable>();
        if (closestUnit != null) targetList.Add(closestUnit);
        foreach (Hero hero in Hero.instanceList) {
            if (hero.IsEnemy()) targetList.Add(hero);
        }
        foreach (Building building in Building.instanceList) {
            if (building.IsEnemy() && !building.IsNeutral()) targetList.Add(building);
        }
        return GetClosest(targetList, position, range, searcher, ignoreTarget);
    }

    /// <summary>
    /// A target on the friendly side for an enemy searcher, units before the player.
    /// </summary>
    public static ITargetable GetFriendlyTargetPrioritizeUnits(Vector3 position, float range, Unit searcher = null) {
        // Friendly units, heroes and buildings compete first; the players are only a fallback. An
        // enemy with a friendly soldier at 90 ignores a player at 20, as long as both are within
        // range.
        List<ITargetable> targetList = new List<ITargetable>(friendlyList.ToArray());
        foreach (Hero hero in Hero.instanceList) {
            if (!hero.IsEnemy()) targetList.Add(hero);
        }
        foreach (Building building in Building.instanceList) {
            if (!building.IsEnemy() && !building.IsNeutral()) targetList.Add(building);
        }
        ITargetable closest = GetClosest(targetList, position, range, searcher, null);
        if (closest != null) return closest;

        targetList = new List<ITargetable>();
        targetList.Add(Player.instance);
        foreach (RemotePlayer remotePlayer in RemotePlayer.instanceList) {
            targetList.Add(remotePlayer);
        }
        return GetClosest(targetList, position, range, searcher, null);
    }

    private static ITargetable GetClosest(List<ITargetable> targetList, Vector3 position, float range, Unit searcher, ITargetable ignoreTarget) {
        ITargetable closest = null;
        // Starting at range means only targets strictly closer are taken; an empty list, or none
        // in range, gives null.
        float closestDistance = range;
        foreach (ITargetable target in targetList) {
            // Null entries, the ignored target, dead targets and untargetable ones are skipped.
            // The searcher's ValidateTarget_Unit can also veto any candidate.
            if (target == null || target == ignoreTarget || target.IsDead() || !target.CanBeTargeted()) continue;
            if (searcher != null && searcher.ValidateTarget_Unit != null && !searcher.ValidateTarget_Unit(searcher, target)) continue;
            float distance = Vector3.Distance(position, target.GetPosition());
            if (distance < closestDistance) {
                closest = target;
                closestDistance = distance;
            }
        }
        return closest;
    }

    // Network appliers for the unit messages (type bytes 48-55), handed to
    // Multiplayer_Match.SetupGameSceneDelegates: a client's units follow the server's
    public static void SetUnitSpawn(byte[] byteArr) {
        Network_UnitSpawn networkUnitSpawn = Network_UnitSpawn.Load(byteArr);
        Unit unit = GameHandler.SpawnUnit(networkUnitSpawn.type, networkUnitSpawn.position, BehaviourType.Roamer, networkUnitSpawn.level);
        // The server's id replaces the one Awake drew, so later messages for this unit find it.
        unit.uniqueId = networkUnitSpawn.uniqueId;
        // The server's buttons replace the random ones SetLevel drew in Awake.
        unit.healthButtonList = networkUnitSpawn.healthButtonList;
    }

    // Put where the server has it, with as many health buttons as it has there
    public static void SetUnitFullState(byte[] byteArr) {
        Network_UnitFullState networkUnitFullState = Network_UnitFullState.Load(byteArr);
        Unit unit = GetUnitWithUniqueId(networkUnitFullState.uniqueId);
        if (unit == null) return;
        unit.transform.position = networkUnitFullState.position;
        // Buttons go from the front, as damage takes them: with 3 here and 1 on the server, two
        // are removed. This never adds buttons.
        while (unit.healthButtonList.Count > networkUnitFullState.healthButtons) {
            unit.healthButtonList.RemoveAt(0);
        }
    }

    // Its dead body comes from the server (GameHandler.SetGameFlyingDeadBody)
    public static void SetUnitDeath(byte[] byteArr) {
        Network_UnitAction action = Network_UnitAction.Load(Network_UnitData_Type.Death, byteArr);
        if (action.unit == null) return;
        // Cleared so Die spawns no body here; Die still counts the death and fires its events on
        // this side.
        action.unit.spawnStaticDeadBody = false;
        action.unit.Die(action.target, null);
    }

    public static void SetUnitSimpleAction(byte[] byteArr) {
        Network_UnitAction action = Network_UnitAction.Load(Network_UnitData_Type.SimpleAction, byteArr);
        if (action.unit != null) action.unit.GetStunned();
    }

    public static void SetUnitTarget(byte[] byteArr) {
        Network_UnitAction action = Network_UnitAction.Load(Network_UnitData_Type.Target, byteArr);
        // Only the target is set; Update_Client then walks the unit toward it.
        if (action.unit != null) action.unit.target = action.target;
    }

    public static void SetUnitMoveTo(byte[] byteArr) {
        Network_UnitAction action = Network_UnitAction.Load(Network_UnitData_Type.MoveTo, byteArr);
        // MoveTo pins the point, so the client's unit walks there instead of roaming on its own.
        if (action.unit != null) action.unit.MoveTo(action.position);
    }

    public static void SetUnitTeleportTo(byte[] byteArr) {
        Network_UnitAction action = Network_UnitAction.Load(Network_UnitData_Type.TeleportTo, byteArr);
        if (action.unit == null) return;
        action.unit.transform.position = action.position;
        // The old path starts elsewhere, so it is dropped and MoveTowards asks for a new one.
        action.unit.pathList.Clear();
    }

    // The attack lands here only on what this game runs itself: its player and its buildings
    public static void SetUnitTargetAttack(byte[] byteArr) {
        Network_UnitAction action = Network_UnitAction.Load(Network_UnitData_Type.TargetAttack, byteArr);
        if (action.unit == null || action.target == null) return;
        Unit unit = action.unit;
        // The unit faces its target on every attack message, whatever the target is.
        unit.moveVector = (action.target.GetPosition() - unit.GetPosition()).normalized;
        // An archer deals no damage here; its arrow comes through the arrow spawn message that
        // Attack also sends.
        if (unit.IsArcher()) return;
        if (action.target == (ITargetable)Player.instance) {
            if (Player.instance.CanBeDamagedBy((ITargetableObject)null)) Player.instance.Damage(unit.damageInfo);
        } else if (action.target is Building) {
            (action.target as Building).Damage(unit, unit.damageInfo);
        }
    }


    public Type type;
    /// <summary>
    /// Comes from the prefab or the spawning code; Awake puts in a default only when none is set.
    /// </summary>
    public Damage_Info damageInfo;
    public UnitParameters unitParameters;

    /// <summary>
    /// Runs in Start, after the Seeker is fetched, so spawning code can set it right after the unit
    /// is made.
    /// </summary>
    public MyUtils.DelVoid onStart;
    public DelOnStateDead OnStateDead;
    public DelOnKilledBy OnKilledBy;
    public DelOnKilledByObject OnKilledByObject;
    /// <summary>
    /// When set, GetClosest asks it about every candidate during this unit's search; false rules
    /// the candidate out.
    /// </summary>
    public DelValidateTarget ValidateTarget_Unit;

    /// <summary>
    /// Drawn in Awake; a client's spawned unit takes the server's id instead.
    /// </summary>
    private ushort uniqueId;
    private State state;
    private int level;
    /// <summary>
    /// The unit's health: its count is the hit points, and the front button is the next one to be
    /// taken.
    /// </summary>
    protected List<Player.GamepadButton> healthButtonList;
    private BehaviourType behaviourType;
    private BehaviourUnit behaviourUnit;
    private Squad squad;
    private List<Vector3> roamPositionList;
    private Vector3 behaviourPosition;
    /// <summary>
    /// False makes GetBehaviourPosition pick a new point; keepBehaviourPosition stops
    /// HandleBehaviour from clearing it on arrival.
    /// </summary>
    private bool hasBehaviourPosition;
    private bool keepBehaviourPosition;
    /// <summary>
    /// True only until the first roam point is asked of the headquarters.
    /// </summary>
    private bool firstRoamRequest;
    private float roamWaitTimer;

    private ITargetable target;
    private float findTargetTimer;
    /// <summary>
    /// Starts at 0, so a new unit attacks as soon as it is in reach.
    /// </summary>
    private float attackTimer;
    private bool stopFindTarget;

    private float baseSpeed;
    private float baseFrameRateMod;
    /// <summary>
    /// The direction of the last move or attack, zero while standing still. TakeDamage uses it as
    /// the blood direction for a hit by an object.
    /// </summary>
    private Vector3 moveVector;
    private float waitTimer;
    private float stunTimer;
    private Vector3 knockbackVector;
    private bool forceMove;
    private Vector3 forceMovePosition;
    private bool spawnStaticDeadBody;
    private bool dieFromCombo;
    private bool suicide;

    private Seeker seeker;
    /// <summary>
    /// The seeker's waypoints, walked from pathIndex. pathDestination is the point the path was
    /// asked for, and pathRequested blocks a second request until the answer comes.
    /// </summary>
    private List<Vector3> pathList;
    private int pathIndex;
    private Vector3 pathDestination;
    private bool pathRequested;
    // What the server last told the clients of this unit
    private ITargetable sentTarget;
    private Vector3 sentBehaviourPosition;

    /// <summary>
    /// Reads type and the Enemy subclass, so both must come from the prefab; values set after
    /// spawning are too late for the speed and the list.
    /// </summary>
    private void Awake() {
        uniqueId = GameHandler.GetNextUniqueId_Unit();
        healthButtonList = new List<Player.GamepadButton>();
        roamPositionList = new List<Vector3>();
        pathList = new List<Vector3>();
        spawnStaticDeadBody = true;
        firstRoamRequest = true;
        baseFrameRateMod = 1f;
        state = State.Normal;

        switch (type) {
            default:
            case Type.Minion:
            case Type.FMinion:
                // Base speeds per kind: minion 45, archer 42, shielder 38.
                baseSpeed = 45f;
                break;
            case Type.Shielder:
            case Type.FShielder:
                baseSpeed = 38f;
                break;
            case Type.Arrow:
            case Type.FArrow:
                baseSpeed = 42f;
                break;
        }
        if (damageInfo == null) {
            damageInfo = new Damage_Info(8, 1, 1, 1, 1, 1);
        }
        // Defaults for every unit: search within 100, drop a target beyond 160, or beyond 200 once
        // attacking.
        unitParameters.maxFindTargetDistance = 100f;
        unitParameters.distTargetIsTooFar = 160f;
        unitParameters.distTooFarToContinueAttack = 200f;

        // The side comes from the Enemy subclass, not from type.
        if (IsEnemy()) {
            enemyList.Add(this);
        } else {
            friendlyList.Add(this);
        }
        // Level 0: one button, or two for a shielder.
        SetLevel(0);
    }

    private void Start() {
        // Without a Seeker, MoveTowards never asks for a path and walks straight to the
        // destination.
        seeker = GetComponent<Seeker>();
        if (onStart != null) onStart();
    }

    public void SetBehaviourType(BehaviourType behaviourType) {
        this.behaviourType = behaviourType;
        // The next GetBehaviourPosition picks a fresh point; a point pinned by MoveTo stays
        // pinned.
        hasBehaviourPosition = false;
    }

    public void SetBehaviourUnit(BehaviourUnit behaviourUnit) {
        this.behaviourUnit = behaviourUnit;
    }

    public void SetSquad(Squad squad) {
        this.squad = squad;
        SetBehaviourType(BehaviourType.Squad);
    }

    /// <summary>
    /// The level sets the health buttons: a minion or archer has one more than its level, a
    /// shielder two more.
    /// </summary>
    public void SetLevel(int level) {
        this.level = level;
        int buttonAmount = level + 1;
        // Level 2 gives a minion or archer 3 buttons and a shielder 4.
        if (type == Type.Shielder || type == Type.FShielder) {
            buttonAmount++;
        }
        // SetHealth draws new random buttons, so a level change also reshuffles them.
        SetHealth(buttonAmount);
    }

    public int GetLevel() {
        return level;
    }

    public void SetHealth(int health) {
        healthButtonList.Clear();
        for (int i = 0; i < health; i++) {
            // Each button is X or Y at even odds.
            healthButtonList.Add(Random.Range(0, 2) == 0 ? Player.GamepadButton.X : Player.GamepadButton.Y);
        }
    }

    public void SetBaseSpeed(float baseSpeed) {
        this.baseSpeed = baseSpeed;
    }

    public float GetBaseSpeed() {
        return baseSpeed;
    }

    public void SetBaseFrameRateMod(float baseFrameRateMod) {
        this.baseFrameRateMod = baseFrameRateMod;
    }

    public void SetStopFindTarget(bool stopFindTarget) {
        this.stopFindTarget = stopFindTarget;
        // A current target is dropped at once, and no new search starts.
        if (stopFindTarget) target = null;
    }

    public void SetRoamPositionList(List<Vector3> roamPositionList, bool randomStart = false) {
        this.roamPositionList = roamPositionList;
        hasBehaviourPosition = false;
        if (roamPositionList.Count > 0) {
            // randomStart picks any point of the list, otherwise the first.
            behaviourPosition = randomStart ? roamPositionList[Random.Range(0, roamPositionList.Count)] : roamPositionList[0];
            hasBehaviourPosition = true;
        }
    }

    public void TeleportToBehaviourPosition() {
        Vector3 position = GetBehaviourPosition();
        position.z = 0f;
        transform.position = position;
        pathList.Clear();
        // Sent so each client puts its copy of the unit at the same spot.
        Multiplayer_Both.Send_UnitData_ServerOnly(new Network_UnitAction(Network_UnitData_Type.TeleportTo, this, null, position));
    }

    // Walks there and stays, roamer or not
    public void MoveTo(Vector3 position) {
        // Takes effect only where GetBehaviourPosition falls back on this point: roamers, a custom
        // behaviour without its own point, or a behaviour missing its squad or headquarters.
        // Update_Client always walks to it. It also cancels a force move.
        behaviourPosition = position;
        hasBehaviourPosition = true;
        keepBehaviourPosition = true;
        forceMove = false;
    }

    /// <summary>
    /// Walks there before anything else, ignoring targets on the way.
    /// </summary>
    public void ForceMoveTo(Vector3 position, string reason) {
        // Checked in Update before targets and behaviour, and ended once the unit is within 4 of
        // the point.
        forceMove = true;
        forceMovePosition = position;
    }

    public void Wait(float time) {
        // Knockback still moves the unit meanwhile, and a stun holds this timer until the stun
        // ends.
        waitTimer = time;
    }

    public void DestroySquadIcon() {
        Transform squadIcon = transform.Find("SquadIcon");
        if (squadIcon != null) Destroy(squadIcon.gameObject);
    }

    public void SetSpawnStaticDeadBody(bool spawnStaticDeadBody) {
        this.spawnStaticDeadBody = spawnStaticDeadBody;
    }

    public void ChangeLayerToEffectsCamera(bool set = true) {
        transform.Find("Sprite").gameObject.layer = set ? 13 : 0;
    }

    public void ChangeHealthButtonsLayerToEffectsCamera(bool set) {
        transform.Find("HealthButtons").gameObject.layer = set ? 13 : 0;
    }

    // A combo is about to kill this unit: it stops where it is
    public void PrepareToDieFromCombo() {
        // Update stops before any move or attack while this is set; nothing in this class clears
        // it again.
        dieFromCombo = true;
        target = null;
    }

    // Dies on its next frame: the callers walk the unit lists while they order it
    public void Suicide() {
        // Update checks this first, before stun or wait, and calls Die with no attacker, so the
        // death is counted and a body spawns.
        suicide = true;
    }

    // Gone without a trace: no events, no dead body; it leaves the lists as it goes (the callers
    // walk the lists while they order it)
    public void SuicideVisual() {
        if (IsDead()) return;
        // Marked dead first, so lookups skip it until Unity destroys it at the end of the frame.
        state = State.Dead;
        Destroy(gameObject);
    }

    private void OnDestroy() {
        // Also runs after Die, which already removed the unit; List.Remove does nothing when the
        // item is missing.
        RemoveFromLists();
    }

    public Network_UnitSpawn GetNetwork_UnitSpawn() {
        Network_UnitSpawn networkUnitSpawn = new Network_UnitSpawn();
        networkUnitSpawn.type = type;
        networkUnitSpawn.uniqueId = uniqueId;
        networkUnitSpawn.position = GetPosition();
        networkUnitSpawn.level = level;
        networkUnitSpawn.healthButtonList = healthButtonList;
        return networkUnitSpawn;
    }

    public Network_UnitFullState GetNetwork_UnitFullState() {
        Network_UnitFullState networkUnitFullState = new Network_UnitFullState();
        networkUnitFullState.uniqueId = uniqueId;
        networkUnitFullState.position = GetPosition();
        // Only the count is sent; a client trims its own list to it and keeps the buttons it
        // already shows.
        networkUnitFullState.healthButtons = (byte)healthButtonList.Count;
        return networkUnitFullState;
    }

    /// <summary>
    /// Subclasses that return true shoot arrows instead of striking, and use their
    /// BehaviourParameters for range.
    /// </summary>
    protected virtual bool IsArcher() {
        return false;
    }

    private float GetAttackDistance() {
        if (IsArcher()) return GetBehaviourParameters().distAttack;
        // Buildings add their size to the reach, so a building of size 20 is hit from 34.
        if (target is Building) return MELEE_ATTACK_DISTANCE + (target as Building).GetSize();
        return MELEE_ATTACK_DISTANCE;
    }

    protected virtual BehaviourParameters GetBehaviourParameters() {
        return new BehaviourParameters();
    }

    protected virtual Object_Arrow.BehaviourParameters GetArrowParameters() {
        return Object_Arrow.BehaviourParameters.NewDefault(level);
    }

    /// <summary>
    /// The order of checks sets precedence: death and suicide, then knockback, stun, wait, combo
    /// hold and force move, then client or server logic.
    /// </summary>
    private void Update() {
        if (state == State.Dead) return;
        if (suicide) {
            Die(null, null);
            return;
        }
        float deltaTime = Time.deltaTime;
        if (behaviourUnit != null) behaviourUnit.Update();

        if (knockbackVector != Vector3.zero) {
            // At 60 fps a sixth of the remaining push is applied and removed each frame, so a push
            // of 3 falls below .1 after about 19 frames.
            transform.position += knockbackVector * Mathf.Min(1f, 10f * deltaTime);
            knockbackVector -= knockbackVector * Mathf.Min(1f, 10f * deltaTime);
            if (knockbackVector.magnitude < .1f) knockbackVector = Vector3.zero;
        }

        if (state == State.Stunned) {
            stunTimer -= deltaTime;
            if (stunTimer <= 0f) state = State.Normal;
            // A stunned unit does nothing else, and the stun ends in Normal, which drops an
            // Attacking state.
            return;
        }
        if (waitTimer > 0f) {
            waitTimer -= deltaTime;
            return;
        }
        if (dieFromCombo) return;

        if (forceMove) {
            if (MoveTowards(forceMovePosition, deltaTime)) forceMove = false;
            return;
        }
        // Clients do not choose targets or attack; they only walk as the server's messages tell
        // them.
        if (!Multiplayer.InactiveOrHasAuthority()) {
            Update_Client(deltaTime);
            return;
        }

        // baseFrameRateMod speeds up attacks as it does movement in GetMoveSpeed.
        attackTimer -= deltaTime * baseFrameRateMod;
        findTargetTimer -= deltaTime;

        // A target that got away is let go: sooner when the fight has not begun yet
        if (target != null && (target.IsDead() || !target.CanBeTargeted() || Vector3.Distance(GetPosition(), target.GetPosition()) > (state == State.Attacking ? unitParameters.distTooFarToContinueAttack : unitParameters.distTargetIsTooFar))) {
            // Back to Normal as well, so the next target is judged by distTargetIsTooFar again.
            target = null;
            state = State.Normal;
        }
        if (findTargetTimer <= 0f && !stopFindTarget) {
            // Searches every .3 seconds, not every frame.
            findTargetTimer = .3f;
            ITargetable newTarget = FindTarget();
            // Switches only to a target at least 10 closer: with the current one at 50, a new one
            // at 45 is ignored and one at 38 is taken.
            if (newTarget != null && (target == null || Vector3.Distance(GetPosition(), newTarget.GetPosition()) < Vector3.Distance(GetPosition(), target.GetPosition()) - 10f)) {
                target = newTarget;
            }
        }

        // Archers also drop a target beyond distTooFarCancelAttack.
        if (target != null && IsArcher() && Vector3.Distance(GetPosition(), target.GetPosition()) > GetBehaviourParameters().distTooFarCancelAttack) {
            target = null;
        }
        // Only changes are sent, so a target held for many frames costs one message.
        if (target != sentTarget) {
            sentTarget = target;
            Multiplayer_Both.Send_UnitData_ServerOnly(new Network_UnitAction(Network_UnitData_Type.Target, this, target, Vector3.zero));
        }
        if (target != null) {
            float distance = Vector3.Distance(GetPosition(), target.GetPosition());
            // A runAway archer backs off when the target is within 28, twice the sword reach,
            // instead of shooting.
            if (IsArcher() && GetBehaviourParameters().runAway && distance < MELEE_ATTACK_DISTANCE * 2f) {
                // Too close to shoot: step back first
                MoveTowards(GetPosition() + (GetPosition() - target.GetPosition()).normalized * 30f, deltaTime);
            } else if (distance <= GetAttackDistance()) {
                // The Attacking state widens the distance at which the target is let go to
                // distTooFarToContinueAttack.
                state = State.Attacking;
                moveVector = Vector3.zero;
                if (attackTimer <= 0f) {
                    Attack(target);
                }
            } else {
                // A gate gives each unit its own attack point; any other target is approached at
                // its position.
                MoveTowards(GetAttackPosition(target), deltaTime);
            }
        } else {
            HandleBehaviour(deltaTime);
        }
    }

    // A client's unit walks after the target or to the place the server gave it
    private void Update_Client(float deltaTime) {
        // A dead target is ignored here; the server's next Target message replaces it.
        if (target != null && !target.IsDead()) {
            if (Vector3.Distance(GetPosition(), target.GetPosition()) > GetAttackDistance()) {
                MoveTowards(GetAttackPosition(target), deltaTime);
            } else {
                moveVector = Vector3.zero;
            }
        } else if (hasBehaviourPosition) {
            MoveTowards(behaviourPosition, deltaTime);
        }
    }

    private ITargetable FindTarget() {
        if (IsEnemy()) {
            return GetFriendlyTargetPrioritizeUnits(GetPosition(), unitParameters.maxFindTargetDistance, this);
        } else {
            return GetEnemyTarget(GetPosition(), unitParameters.maxFindTargetDistance, this, false, null);
        }
    }

    private Vector3 GetAttackPosition(ITargetable target) {
        Building_Gate gate = target as Building_Gate;
        if (gate != null) {
            // The second argument tells whether the gate belongs to the other side.
            return gate.GetUnitAttackPosition(this, IsEnemy() != gate.IsEnemy());
        }
        return target.GetPosition();
    }

    private void Attack(ITargetable target) {
        // The timer is reset first, so the next attack waits 1.2 seconds for a sword or 2 for an
        // arrow.
        attackTimer = IsArcher() ? ARROW_ATTACK_TIME : MELEE_ATTACK_TIME;
        moveVector = (target.GetPosition() - GetPosition()).normalized;
        // Sent before the hit so clients replay it in SetUnitTargetAttack.
        Multiplayer_Both.Send_UnitData_ServerOnly(new Network_UnitAction(Network_UnitData_Type.TargetAttack, this, target, Vector3.zero));
        if (IsArcher()) {
            Object_Arrow arrow = Object_Arrow.Spawn(this, target, GetArrowParameters(), damageInfo);
            Multiplayer_Both.Send_GameData_ServerOnly(new GameHandler.Network_GameObjectArrowSpawn(arrow.GetUniqueId(), this, target, level, damageInfo));
            return;
        }
        // Only this game's own player is hit through Player.Damage; a target of none of the listed
        // kinds falls to the last branch with no attacker.
        if (target.IsPlayer() && target == (ITargetable)Player.instance) {
            if (Player.instance.CanBeDamagedBy((ITargetableObject)null)) {
                Player.instance.Damage(damageInfo);
            }
        } else if (target is Building) {
            (target as Building).Damage(this, damageInfo);
        } else if (target is Unit) {
            (target as Unit).Damage(this, damageInfo);
        } else if (target is Hero) {
            (target as Hero).Damage(this, damageInfo);
        } else {
            target.Damage(null, damageInfo);
        }
    }

    private void HandleBehaviour(float deltaTime) {
        if (roamWaitTimer > 0f) {
            roamWaitTimer -= deltaTime;
            // Resting: standing, with no path walked.
            moveVector = Vector3.zero;
            return;
        }
        Vector3 position = GetBehaviourPosition();
        // Sent only when the point changes, not every frame.
        if (position != sentBehaviourPosition) {
            sentBehaviourPosition = position;
            Multiplayer_Both.Send_UnitData_ServerOnly(new Network_UnitAction(Network_UnitData_Type.MoveTo, this, null, position));
        }
        // MoveTowards is true within 4 of the point; only roamers and custom behaviours react to
        // arriving.
        if (MoveTowards(position, deltaTime)) {
            switch (behaviourType) {
                case BehaviourType.Roamer:
                case BehaviourType.CustomBehaviour:
                    if (keepBehaviourPosition) break;
                    // Arrived: rest a moment, then roam on to another place
                    roamWaitTimer = Random.Range(1f, 3f);
                    // The next GetBehaviourPosition picks a new roam point once the rest ends.
                    hasBehaviourPosition = false;
                    break;
            }
        }
    }

    private Vector3 GetBehaviourPosition() {
        // The headquarters of the unit's own side; it can be null.
        IHeadquarters headquarters = Headquarters.GetHeadquarters(IsEnemy());
        switch (behaviourType) {
            case BehaviourType.Squad:
                if (squad != null) return squad.GetMoveTo() + GetSquadOffset();
                break;
            case BehaviourType.FollowFollowable:
                // Follows the squad's hero while it lives, otherwise the squad's move point.
                if (squad != null && squad.GetHero() != null && !squad.GetHero().IsDead()) return squad.GetHero().GetPosition() + GetSquadOffset();
                if (squad != null) return squad.GetMoveTo() + GetSquadOffset();
                break;
            case BehaviourType.Defender:
            case BehaviourType.ExtraCapturePointDefender:
                if (headquarters != null) return headquarters.GetDefenderPosition(this);
                break;
            case BehaviourType.Wilderness:
                if (headquarters != null) return headquarters.GetWildernessPosition(this);
                break;
            case BehaviourType.CustomBehaviour:
                Vector3 moveToPosition;
                if (behaviourUnit != null && behaviourUnit.GetMoveToPosition(out moveToPosition)) return moveToPosition;
                break;
        }
        // Each behaviour whose own point is missing falls back here, as does Roamer.
        if (!hasBehaviourPosition) {
            if (roamPositionList.Count > 0) {
                behaviourPosition = roamPositionList[Random.Range(0, roamPositionList.Count)];
            } else if (headquarters != null) {
                // The headquarters is told only once that this is the unit's first roam request.
                behaviourPosition = headquarters.GetRoamPosition(this, firstRoamRequest);
                firstRoamRequest = false;
            } else {
                // With nowhere to roam, the unit stays where it stands.
                behaviourPosition = GetPosition();
            }
            hasBehaviourPosition = true;
        }
        return behaviourPosition;
    }

    // A spot of its own around the squad's point, so the squad does not stand in one place
    private Vector3 GetSquadOffset() {
        // For uniqueId 5 the angle is 235 and the distance 8 + 1 * 6 = 14. The distance is always
        // one of 8, 14, 20 or 26.
        float angle = (uniqueId * 47) % 360;
        float distance = 8f + (uniqueId % 4) * 6f;
        return Quaternion.Euler(0f, 0f, angle) * new Vector3(distance, 0f);
    }

    /// <summary>
    /// Walks toward the position along the A* path; true once there.
    /// </summary>
    private bool MoveTowards(Vector3 destination, float deltaTime) {
        destination.z = 0f;
        // Within 4 counts as arrived, so the unit stops and MoveTowards reports arrival.
        if (Vector3.Distance(GetPosition(), destination) < 4f) {
            moveVector = Vector3.zero;
            return true;
        }
        // A new path is asked for when none is held or the destination has drifted more than 15
        // from the one asked. Only one request is out at a time.
        if (seeker != null && !pathRequested && (pathList.Count == 0 || Vector3.Distance(pathDestination, destination) > REPATH_DISTANCE)) {
            pathRequested = true;
            pathDestination = destination;
            seeker.StartPath(GetPosition(), destination, OnPathComplete);
        }
        // Until a path arrives, the unit walks straight at the destination.
        Vector3 nextPosition = destination;
        // Waypoints already within 4 are skipped, so several can pass in one frame.
        while (pathIndex < pathList.Count && Vector3.Distance(GetPosition(), pathList[pathIndex]) < 4f) {
            pathIndex++;
        }
        if (pathIndex < pathList.Count) {
            nextPosition = pathList[pathIndex];
        } else if (pathList.Count > 0 && Vector3.Distance(pathList[pathList.Count - 1], pathDestination) > 1f) {
            // The path ends short of a destination out of reach, behind a wall or a gate: it waits
            moveVector = Vector3.zero;
            return false;
        }
        moveVector = (nextPosition - GetPosition()).normalized;
        // Capped at the distance left, so the unit does not overshoot the waypoint.
        float moveDistance = Mathf.Min(GetMoveSpeed() * deltaTime, Vector3.Distance(GetPosition(), nextPosition));
        transform.position += moveVector * moveDistance;
        return false;
    }

    private void OnPathComplete(Path path) {
        pathRequested = false;
        // The new path replaces the old one and is walked from its first point.
        pathList = path.vectorPath;
        pathIndex = 0;
    }

    /// <summary>
    /// Hit by someone standing next to it: a soldier, a knight, the player.
    /// </summary>
    public void Damage(ITargetable attacker, Damage_Info damageInfo) {
        // Does nothing where Multiplayer.CanDamageUnits is false; the side that runs the units
        // applies the hit and sends the result.
        if (Multiplayer.CanDamageUnits()) TakeDamage(GetDamageAmount(damageInfo), attacker, null);
    }

    /// <summary>
    /// damageInfo holds one amount per kind, and this unit's kind picks which amount it takes.
    /// </summary>
    private int GetDamageAmount(Damage_Info damageInfo) {
        switch (type) {
            default:
            case Type.Minion:
            case Type.FMinion:
                return damageInfo.minion;
            case Type.Shielder:
            case Type.FShielder:
                return damageInfo.shielder;
            case Type.Arrow:
            case Type.FArrow:
                return damageInfo.arrow;
        }
    }

    private void TakeDamage(int amount, ITargetable attacker, ITargetableObject attackerObject) {
        if (IsDead()) return;
        // Removes up to amount buttons from the front: 3 damage on 2 buttons leaves none.
        for (int i = 0; i < amount && healthButtonList.Count > 0; i++) {
            healthButtonList.RemoveAt(0);
        }
        // Blood flies away from the attacker, or along moveVector for an object hit; with neither,
        // its direction is zero.
        Vector3 fromPosition = attacker != null ? attacker.GetPosition() : attackerObject != null ? GetPosition() - moveVector : GetPosition();
        Blood_Handler.SpawnBlood(GetPosition(), (GetPosition() - fromPosition).normalized);
        // Every hit sends the full state, so clients trim their buttons to match.
        Multiplayer_Both.Send_UnitData_ServerOnly(GetNetwork_UnitFullState());
        if (healthButtonList.Count <= 0) {
            // A client's unit dies when the server's does
            if (Multiplayer.CanDamageUnits()) Die(attacker, attackerObject);
        } else if (attacker != null) {
            // A surviving unit is pushed 3 away from an attacker; object hits push nothing.
            Knockback(attacker.GetPosition(), 3f);
        }
    }

    /// <summary>
    /// The player's sword: a press of the first health button (or All) takes it; false for a
    /// wrong button.
    /// </summary>
    public bool DamageButton(Player.GamepadButton gamepadButton, ITargetable attacker) {
        if (IsDead() || healthButtonList.Count == 0) return false;
        // With X in front, X or All takes it and Y misses; an All button in front is taken by any
        // press.
        if (healthButtonList[0] != gamepadButton && healthButtonList[0] != Player.GamepadButton.All && gamepadButton != Player.GamepadButton.All) {
            return false;
        }
        // A client's hit counts where the units are run: the server takes it too
        if (!Multiplayer.CanDamageUnits()) Multiplayer_Both.Send_PlayerData(new Player.Network_PlayerAction(Player.Network_PlayerData_Type.AttackTarget, this, Vector3.zero, (int)gamepadButton));
        // One button per correct press, whatever damageInfo holds.
        TakeDamage(1, attacker, null);
        return true;
    }

    private void Die(ITargetable attacker, ITargetableObject attackerObject) {
        // Guarded so a second call, from a suicide, a network death or a hit, does nothing. The
        // unit leaves the lists before the callbacks below run.
        if (IsDead()) return;
        state = State.Dead;
        healthButtonList.Clear();
        RemoveFromLists();
        Multiplayer_Both.Send_UnitData_ServerOnly(new Network_UnitAction(Network_UnitData_Type.Death, this, attacker, Vector3.zero));

        // Each death is counted for both sides: a death for its own and a kill for the other.
        if (IsEnemy()) {
            Window_Info.AddDeadEnemy();
            MapResults.enemyDeaths++;
            MapResults.friendlyKills++;
            GameState_Stats.AddStats(GameState_Stats.Type.UnitsKilled);
        } else {
            Window_Info.AddDeadFriendly();
            MapResults.friendlyDeaths++;
            MapResults.enemyKills++;
            GameState_Stats.AddStats(GameState_Stats.Type.UnitsLost);
        }

        // Callbacks run in this order: any death, then a kill by an attacker, then a kill by an
        // object.
        if (OnStateDead != null) OnStateDead(this);
        if (attacker != null && OnKilledBy != null) OnKilledBy(this, attacker);
        if (attackerObject != null && OnKilledByObject != null) OnKilledByObject(this, attackerObject);

        Event_Speaker.Broadcast(Event_Trigger.UnitDied, this);
        if (attacker != null && (attacker.IsPlayer())) {
            Event_Speaker.Broadcast(Event_Trigger.UnitDied_ByPlayer, new object[] { this, attacker });
        }
        // Counts only kills by this game's own player.
        if (attacker == (ITargetable)Player.instance) GameHandlerLogic_Multiplayer_Defense.AddPlayerKill_One(1);
        if (attacker is Hero) {
            Event_Speaker.Broadcast(Event_Trigger.UnitDied_ByHero, new object[] { this, attacker });
        }

        if (spawnStaticDeadBody) {
            // The body is thrown away from the killer, or with no direction when there is none.
            Vector3 fromPosition = attacker != null ? attacker.GetPosition() : GetPosition();
            GameHandler.SpawnUnit_DeadBody(type, GetPosition(), level, fromPosition);
        }
        Destroy(gameObject);
    }

    private void RemoveFromLists() {
        friendlyList.Remove(this);
        enemyList.Remove(this);
        // The squad frees the place, so NeedsUnits can call for a reinforcement.
        if (squad != null) squad.RemoveUnit(this);
    }


    /* BEGIN: ITargetable */
    public Vector3 GetPosition() {
        return transform.position;
    }

    public Vector3 GetMoveVector() {
        return moveVector;
    }

    public float GetMoveSpeed() {
        // A minion with a mod of 1.2 moves 54 per second.
        return baseSpeed * baseFrameRateMod;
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
        // The side comes from the Enemy subclass, not from type.
        return this is Enemy;
    }

    public bool IsDead() {
        return state == State.Dead;
    }

    public bool CanBeTargeted() {
        return !IsDead();
    }

    public bool CanBeDamagedBy(ITargetableObject attacker) {
        return !IsDead();
    }

    public void Damage(ITargetableObject attacker, Damage_Info damageInfo) {
        // An object hit carries no attacker, so it gives no knockback and no attacker callback.
        if (Multiplayer.CanDamageUnits()) TakeDamage(GetDamageAmount(damageInfo), null, attacker);
    }

    /// <summary>
    /// A combo kills a soldier outright.
    /// </summary>
    public void DamagePlayerCombo(Player.Combo combo) {
        if (!Multiplayer.CanDamageUnits()) Multiplayer_Both.Send_PlayerData(new Player.Network_PlayerAction(Player.Network_PlayerData_Type.Combo, this, Vector3.zero, (int)combo));
        // Takes every remaining button with the local player as attacker, so Die counts it as that
        // player's kill. On a client the buttons go, but the death waits for the server.
        TakeDamage(healthButtonList.Count, Player.instance, null);
    }

    public List<Player.GamepadButton> GetHealthButtonList() {
        return healthButtonList;
    }

    public void GetStunned() {
        if (IsDead()) return;
        // A stun replaces any Attacking state and stops the unit where it stands.
        state = State.Stunned;
        stunTimer = STUN_TIME;
        moveVector = Vector3.zero;
        GameState_Stats.AddStats(GameState_Stats.Type.UnitsStunned);
        Multiplayer_Both.Send_UnitData_ServerOnly(new Network_UnitAction(Network_UnitData_Type.SimpleAction, this, null, Vector3.zero));
    }

    public void Knockback(Vector3 knockbackFrom, float knockbackAmount) {
        Vector3 dir = (GetPosition() - knockbackFrom).normalized;
        // Pushes add up, and Update applies and decays their sum.
        knockbackVector += dir * knockbackAmount;
    }
    /* END: ITargetable */
}
