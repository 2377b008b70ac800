/*
 * Runs one roaming army on the overmap: it starts at its home node (castle), wanders between roam
 * points, chases and starts battles with nearby units of the other side, and walks to nodes it is
 * sent to reinforce. Update drives a four-state machine, and the battle and raid callbacks move it
 * between those states from outside. An Overmap_Movement object moves the unit by reading and
 * writing the position field through delegates. A saved roamer gets its castle, roam points and
 * speed penalty only when SaveLoad runs its LinkReferences and LinkReferences_Late callbacks.
 */
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;
using System;
using Path = System.Collections.Generic.List<MapPos>;

public class Overmap_Roamer : IArmyHolder, IOvermapUnit, IOvermapBattleable, IGoingToReinforce {

    /// <summary>
    /// Each value selects one branch of Update; EngagedInOvermapBattle does nothing there, so the
    /// roamer stays put until EndOvermapBattle or a reinforce call changes the state.
    /// </summary>
    public enum State {
        Roaming,
        GoingToReinforceNode,
        ChasingTarget,
        EngagedInOvermapBattle,
    }

    public OvermapNode castle;
    public bool isEnemy;
    public Army army;
    public Vector2 position;
    /// <summary>
    /// The integer overload of Random.Range excludes its upper bound, so ids fall in 10000..98999.
    /// </summary>
    public int instanceId = UnityEngine.Random.Range(10000, 99000);

    /// <summary>
    /// Candidate points near the castle. SetupNewRoamPosition picks one uniformly, so the list must
    /// hold at least one point or the index access throws.
    /// </summary>
    private List<Vector3> roamPositionList;
    Vector3 roamPosition;
    /// <summary>
    /// Counts down only while the roamer stands at its roam point. It starts at 0, so the first
    /// arrival picks a new point at once.
    /// </summary>
    float roamTimer;

    OvermapNode reinforceNode;
    IOvermapBattleable target;
    /// <summary>
    /// The random start staggers target scans between roamers. After each scan the timer resets to
    /// 0.2 seconds.
    /// </summary>
    float findTargetTimer = UnityEngine.Random.Range(0f, 0.2f);
    Overmap_Battle overmapBattle;
    /// <summary>
    /// Reported as the maximum by GetSoldierAmountMax, and used as the base of the half-strength
    /// retreat check in EndOvermapBattle.
    /// </summary>
    int initialSoldierAmount;

    Overmap_Movement overmapMovement;
    float speed = 8f;

    public State state;

    /// <summary>
    /// Speed is set before Overmap_Movement is built so that the movement starts with 6 or 10.
    /// TestBoostPenalty runs last because SetSpeed needs overmapMovement to exist.
    /// </summary>
    public Overmap_Roamer(OvermapNode castle, List<Vector3> roamPositionList, int soldierAmount) {
        this.castle = castle;
        this.roamPositionList = roamPositionList;
        position = castle.GetPosition();
        isEnemy = castle.IsEnemy();
        state = State.Roaming;
        initialSoldierAmount = soldierAmount;
        army = new Army(this, Army.Type.Roamers, soldierAmount);
        SetupNewRoamPosition();
        speed = IsEnemy() ? 6 : 10;
        // The setter delegate lets Overmap_Movement move the roamer by writing position directly.
        overmapMovement = new Overmap_Movement(GetPosition, delegate (Vector3 set) {
            position = set;
        }, speed);
        TestBoostPenalty();
    }

    /// <summary>
    /// Field order matches Save: 0 side flag, 1 position, 2 initial soldiers, 3 castle index, 4
    /// current soldiers. The army is rebuilt with the current count, not the initial one.
    /// </summary>
    public Overmap_Roamer(string save) {
        string[] content = MyUtils.SplitString(save, "#OVERMAPROAMER#");
        isEnemy = content[0] == "1";
        position = MyUtils.Load_Vector2(content[1], 1000f);
        initialSoldierAmount = int.Parse(content[2]);
        state = State.Roaming;
        army = new Army(this, Army.Type.Roamers, int.Parse(content[4]));
        speed = IsEnemy() ? 6 : 10;
        overmapMovement = new Overmap_Movement(GetPosition, delegate (Vector3 set) {
            position = set;
        }, speed);
        // The castle is resolved by its index in Overmap.nodeList only when LinkReferences fires.
        // Roam points and the speed penalty need that castle, so they wait for
        // LinkReferences_Late.
        SaveLoad.LinkReferences += delegate () {
            castle = MyUtils.Load_Index(Overmap.nodeList, content[3]) as OvermapNode;
        };
        SaveLoad.LinkReferences_Late += delegate () {
            roamPositionList = castle.GetRegionRoamerAreas();
            SetupNewRoamPosition();
            TestBoostPenalty();
        };
    }

    /// <summary>
    /// Only enemy roamers change speed. With 0 to 2 friendly regions they crawl at 2. Otherwise
    /// they move at 14 while the mid-game boost is active, else at 6. Friendly roamers keep their
    /// speed.
    /// </summary>
    public void TestBoostPenalty() {
        if (IsEnemy()) {
            switch (Overmap.GetFriendlyRegionAmount()) {
                default:
                    if (GameState.IsEnemyMidGameMassiveBoostActive()) {
                        SetSpeed(14);
                    } else {
                        SetSpeed(6);
                    }
                    break;
                case 2:
                case 1:
                case 0:
                    SetSpeed(2);
                    break;
            }
        }
    }

    private void SetSpeed(float newSpeed) {
        speed = newSpeed;
        overmapMovement.SetSpeed(speed);
    }

    private void SetupNewRoamPosition() {
        roamPosition = roamPositionList[UnityEngine.Random.Range(0, roamPositionList.Count)];
    }

    /// <summary>
    /// The Vector2 is widened to a Vector3 with z = 0.
    /// </summary>
    public void SetRoamPosition(Vector2 pos) {
        roamPosition = pos;
    }

    /// <summary>
    /// Assigning the Vector3 to the Vector2 field drops z.
    /// </summary>
    public void TeleportToRoamPosition() {
        position = roamPosition;
    }

    public void Update() {
        // No Movement
        if (Overmap.deltaTime == 0) {
            return;
        }

        // Engaged in battle
        if (Overmap.IsCurrentlyEngagedInBattle(GetArmy())) {
            return;
        }

        // Movement is advanced before the state logic, so a MoveTo or StopMoving issued below
        // takes effect on the next Update.
        overmapMovement.Update();

        switch (state) {
            case State.Roaming:
                // Revalidates the current target on every call, but scans for new targets only
                // every 0.2 seconds.
                FindRoamerTarget();
                // Found target, go attack it
                if (target != null) {
                    state = State.ChasingTarget;
                    return;
                }

                // Move to roam position
                if (Vector3.Distance(GetPosition(), roamPosition) > 5f) {
                    MoveTo(roamPosition);
                } else {
                    StopMoving();
                    roamTimer -= Overmap.deltaTime;
                    if (roamTimer < 0f) {
                        // Adding to the timer instead of assigning it keeps the overshoot below
                        // zero, and the next wait is 3 to 8 seconds.
                        roamTimer += UnityEngine.Random.Range(3f, 8f);
                        SetupNewRoamPosition();
                    }
                }
                break;

            case State.GoingToReinforceNode:
                // A finished temporary node can no longer be reinforced, so the roamer drops it
                // and goes back to roaming.
                if (reinforceNode.IsTemporaryNode() && reinforceNode.IsTemporaryNodeFinished()) {
                    Debug.Log("Finished");
                    reinforceNode = null;
                    state = State.Roaming;
                    return;
                }

                if (Vector3.Distance(GetPosition(), reinforceNode.GetPosition()) > 5f) {
                    MoveTo(reinforceNode.GetPosition());
                    
                } else {
                    StopMoving();
                    // A roamer reaching a node of its own side joins that node as a temporary army
                    // and leaves its castle's roamer list. An opposite-side node or any Wilderness
                    // node puts the roamer into battle instead. For example, an enemy roamer
                    // reaching an enemy convoy gets true, and a friendly roamer reaching an enemy
                    // village gets false. The default and Convoy branches use the same test.
                    bool isTemporaryArmy;
                    switch (reinforceNode.type) {
                        default:
                            isTemporaryArmy = (IsEnemy() == reinforceNode.IsEnemy());
                            break;
                        case OvermapNode.Type.Wilderness:
                            isTemporaryArmy = false;
                            break;
                        case OvermapNode.Type.Convoy:
                            isTemporaryArmy = (IsEnemy() == reinforceNode.IsEnemy());
                            break;
                    }
                    if (isTemporaryArmy) {
                        castle.RemoveRoamer(this);
                    } else {
                        state = State.EngagedInOvermapBattle;
                    }
                    Overmap.RoamerReinforcedNode(this, reinforceNode, isTemporaryArmy);
                }
                break;

            case State.ChasingTarget:
                FindRoamerTarget();
                if (target != null) {
                    // While a forced village attack is on, a player target is dropped, and the
                    // next check returns the roamer to Roaming.
                    if (target.IsPlayer()) {
                        if (GameState.ShouldForceAttackVillage()) {
                            target = null;
                        }
                    }
                }
                if (target == null) {
                    state = State.Roaming;
                } else {
                    // Move to target
                    if (Vector3.Distance(GetPosition(), target.GetPosition()) > 10f) {
                        MoveTo(target.GetPosition());
                        
                    } else {
                        StopMoving();
                        // If the target is already fighting, the roamer stays in ChasingTarget and
                        // checks again on the next frame.
                        if (Overmap.IsCurrentlyEngagedInBattle(target.GetArmy())) {
                            return;
                        }
                        Overmap_Battle.BeginBattle(this, target);
                    }
                }
                break;

            case State.EngagedInOvermapBattle:
                break;
        }
    }

    private void MoveTo(Vector3 pos) {
        overmapMovement.MoveTo1s(pos);
    }

    private void StopMoving() {
        overmapMovement.StopMoving();
    }

    /// <summary>
    /// A chain of checks first clears the current target if it is depleted, on the same enemy side,
    /// too strong, a dead overmap unit, or already fighting. A timed scan then keeps the nearest
    /// valid opposing unit within range. A scan that finds nothing leaves a still-valid target in
    /// place, even if that target is far away.
    /// </summary>
    private void FindRoamerTarget() {
        // Target alive check
        if (target != null) {
            if (target.GetArmy().IsDepleted()) {
                target = null;
            }
        }

        // Check if Enemy vs Enemy
        if (target != null) {
            if (target.IsEnemy() && IsEnemy()) {
                target = null;
            }
        }

        // Check if Target is not dead
        if (target != null) {
            if (!ShouldAttack(target)) {
                target = null;
            }
        }

        // Check if Target is an overmap unit
        if (target != null) {
            if (target is IOvermapUnit) {
                if (!Overmap.OvermapUnitStillAlive((IOvermapUnit)target)) {
                    target = null;
                }
            }
        }


        // Check if Target is already engaged in battle
        if (target != null) {
            if (Overmap.IsCurrentlyEngagedInBattle(target.GetArmy()) || Overmap_Battle.IsArmyEngagedInBattle(target.GetArmy())) {
                target = null;
            }
        }

        // Find target timer
        findTargetTimer -= Overmap.deltaTime;
        if (findTargetTimer > 0f) {
            return;
        }
        findTargetTimer = 0.2f;

        // Enemy roamers search 65 units and friendly roamers search 80.
        float searchDistance = IsEnemy() ? 65f : 80f;

        // Loop all Overmap Battleables
        foreach (IOvermapBattleable unit in Overmap.GetOvermapBattleableList()) {
            // Itself?
            if (this == unit) {
                continue;
            }

            // Is Dead?
            if (unit.GetArmy().IsDepleted()) {
                continue;
            }

            // Player in invincible state?
            if (unit.IsPlayer()) {
                if (GameState.ShouldForceAttackVillage()) {
                    continue;
                }
            }

            // Enemy vs Enemy
            if (IsEnemy() == unit.IsEnemy()) {
                continue;
            }

            // Already engaged in battle
            if (Overmap.IsCurrentlyEngagedInBattle(unit.GetArmy())) {
                continue;
            }

            // Already engaged in battle (not detected as being battling)
            if (Overmap_Battle.IsArmyEngagedInBattle(unit.GetArmy())) {
                continue;
            }

            // Should attack unit at all?
            if (!ShouldAttack(unit)) {
                continue;
            }

            // If Player explosion defence is on and it's not yet effective
            if (!unit.CanBeAttacked()) {
                continue;
            }

            if (unit is Overmap_NodeArmyHolder) {
                // Roamers should Not attack node holders (Inside a castle/village)
                continue;
            }
            // The nearest unit wins. With the current target 50 away and a candidate 30 away, the
            // candidate replaces it.
            if (Vector3.Distance(GetPosition(), unit.GetPosition()) < searchDistance) {
                // Found target
                if (target == null) {
                    target = unit;
                } else {
                    if (Vector3.Distance(GetPosition(), unit.GetPosition()) < Vector3.Distance(GetPosition(), target.GetPosition())) {
                        target = unit;
                    }
                }
            }
        }
    }

    public bool IsGoingToReinforce(OvermapNode overmapNode) {
        return state == State.GoingToReinforceNode && GetReinforceNode() == overmapNode;
    }

    /// <summary>
    /// The RoamerRaided stat is counted only when the battle left the army depleted.
    /// </summary>
    public void BattleOver() {
        EndOvermapBattle();

        if (IsDead()) {
            GameState_Stats.AddStats(GameState_Stats.Type.RoamerRaided);
        }
    }

    /// <summary>
    /// Damage is one point per 20 soldiers, rounded. 100 soldiers deal 5, and 9 soldiers deal 0.
    /// </summary>
    public int GetOvermapBattleDamage() {
        return Mathf.RoundToInt(GetArmy().soldierAmount / 20f);
    }

    public void OvermapDamage(int damage) {
        GetArmy().RemoveSoldierAmount(damage);
        // Inside a battle, death is handled by EndOvermapBattle. Only damage taken outside a
        // battle, such as from a rock, removes the roamer here.
        if (overmapBattle == null) {
            // Not engaged in battle
            if (IsDead()) {
                // Destroy
                castle.RoamerDead(this);
                Overmap.RoamerDiedInOvermapBattle(this);
            }
        }
    }

    /// <summary>
    /// The roamer refuses fights against more than 1.3 times its own size. With 100 soldiers it
    /// attacks 130 but not 131.
    /// </summary>
    private bool ShouldAttack(IOvermapBattleable unit) {
        // Too may enemies
        if (unit.GetArmy().soldierAmount > GetArmy().soldierAmount * 1.3f) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// A roamer has no node of its own, so a wilderness node is generated to stand in as the
    /// defending node in a battle.
    /// </summary>
    public OvermapNode GetDefendingOvermapNode() {
        return Overmap.GenerateWildernessNode(this);
    }

    public void BeginOvermapBattle(Overmap_Battle overmapBattle) {
        this.StopMoving();
        state = State.EngagedInOvermapBattle;
        this.overmapBattle = overmapBattle;
    }

    /// <summary>
    /// Survivors below half strength head back to their castle. The division is integer division,
    /// so with 25 initial soldiers the threshold is 12: 11 retreats and 12 keeps roaming.
    /// </summary>
    public void EndOvermapBattle() {
        target = null;
        if (IsDead()) {
            // Destroy
            castle.RoamerDead(this);
            Overmap.RoamerDiedInOvermapBattle(this);
        } else {
            overmapBattle = null;
            if (GetArmy().soldierAmount < initialSoldierAmount / 2) {
                GoToReinforceNode(castle);
            } else {
                state = State.Roaming;
            }
        }
    }

    /// <summary>
    /// A roaming unit is always available. A chasing unit is available only if the node is closer
    /// than its current target. In any other state the answer is false.
    /// </summary>
    public bool CanReinforceNode(OvermapNode node) {
        switch (state) {
            case State.Roaming:
                // Yes because it's guarding the castle
                return true;
            case State.ChasingTarget:
                // Check if the Reinforce node is closer than the Target
                if (Vector3.Distance(GetPosition(), node.GetPosition()) < Vector3.Distance(GetPosition(), target.GetPosition())) {
                    return true;
                } else {
                    return false;
                }
        }
        return false;
    }

    public bool IsRoaming() {
        return state == State.Roaming;
    }

    public void GoToReinforceNode(OvermapNode reinforceNode) {
        this.reinforceNode = reinforceNode;
        state = State.GoingToReinforceNode;
    }

    public OvermapNode GetReinforceNode() {
        return reinforceNode;
    }

    /// <summary>
    /// Returns -1 when there is no reinforce node. The 5 units kept off the node match the arrival
    /// radius used in Update.
    /// </summary>
    public float GetTimeToArriveAtReinforceNode() {
        if (reinforceNode == null) {
            // No reinforce node
            return -1f;
        }
        float distToKeep = 5f;
        return Overmap.GetTimeToTravel(GetPosition(), reinforceNode.GetPosition(), speed, -distToKeep);
    }

    /// <summary>
    /// Same estimate as GetTimeToArriveAtReinforceNode, rounded to whole seconds, and -1 when there
    /// is no node.
    /// </summary>
    public int GetSecondsToArriveAtReinforceNode() {
        if (reinforceNode == null) {
            // No reinforce node
            return -1;
        }
        float distToKeep = 5f;
        return Mathf.RoundToInt(Overmap.GetTimeToTravel(GetPosition(), reinforceNode.GetPosition(), speed, -distToKeep));
    }

    /// <summary>
    /// Only idle roamers are recalled; chasing, travelling or fighting roamers ignore the call.
    /// </summary>
    public void TryGoBackToCastle() {
        if (state == State.Roaming) {
            GoToReinforceNode(castle);
        }
    }

    /// <summary>
    /// Reacts only in Roaming and GoingToReinforceNode. A raid during a chase or a battle leaves
    /// the state unchanged.
    /// </summary>
    public void NodeRaided(OvermapNode overmapNode) {
        switch (state) {
            case State.Roaming:
                if (overmapNode == castle) {
                    FindNewCastle();
                }
                break;
            case State.GoingToReinforceNode:
                if (reinforceNode == overmapNode) {
                    // Node died first
                    switch (overmapNode.type) {
                        case OvermapNode.Type.Wilderness:
                        case OvermapNode.Type.Convoy:
                            // Temporary node died, don't care
                            reinforceNode = null;
                            state = State.Roaming;
                            break;
                        case OvermapNode.Type.Village:
                        case OvermapNode.Type.Outpost:
                            // Can't reinforce, go back to roaming
                            reinforceNode = null;
                            state = State.Roaming;
                            break;
                        case OvermapNode.Type.Castle:
                            // Find a new castle to reinforce
                            FindNewCastle();
                            break;
                    }
                }
                break;
        }
    }

    public void StopGoingToReinforce() {
        reinforceNode = null;
        state = State.Roaming;
    }

    /// <summary>
    /// When no castle of this side is found, the state and reinforce node stay as they were.
    /// </summary>
    private void FindNewCastle() {
        OvermapNode closestCastle = Overmap.GetClosestCastle(GetPosition(), IsEnemy());
        if (closestCastle != null) {
            GoToReinforceNode(closestCastle);
        }
    }

    /// <summary>
    /// Acts only if the army is depleted. It tells the node being reinforced, if any, and the home
    /// castle that this roamer died.
    /// </summary>
    public void NodeRaided() {
        // Check to see if it's time to die (revive or not)
        if (IsDead()) {
            // Ran out of soldiers here, add to dead list
            if (reinforceNode != null) {
                reinforceNode.RoamerReinforcementDied(this);
            }

            // Dead in battle
            castle.RoamerDead(this);
        }
    }

    public Vector3 GetPosition() {
        return position;
    }

    public bool IsEnemy() {
        return isEnemy;
    }

    public bool IsPlayer() {
        return false;
    }

    public bool IsDead() {
        return army.IsDepleted();
    }

    public Army GetArmy() {
        return army;
    }

    public bool CanBeAttacked() {
        return true;
    }

    public int GetSoldierAmountMax() {
        return initialSoldierAmount;
    }

    #region SAVE_LOAD
    /// <summary>
    /// Wrapper in the shape used for static save callbacks.
    /// </summary>
    public static string Save_Static(Overmap_Roamer single) {
        return single.Save();
    }
    /// <summary>
    /// Field order must match the indices read in the load constructor. The castle is stored as its
    /// index in Overmap.nodeList, and the position uses the same 1000 factor as Load_Vector2.
    /// </summary>
    public string Save() {
        string[] content = new[] {
            isEnemy ? "1" : "0",
            MyUtils.Save_Vector2(position, 1000f),
            "" + initialSoldierAmount,
            "" + MyUtils.Save_Index(Overmap.nodeList, castle),
            "" + army.soldierAmount
        };
        return string.Join("#OVERMAPROAMER#", content);
    }
    public static Overmap_Roamer Load(string save) {
        return new Overmap_Roamer(save);
    }
    #endregion
}
