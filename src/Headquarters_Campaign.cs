/*
 * Runs one side's troop spawning during a campaign battle, choosing spawn offsets, unit caps and
 * spawn routines from the current overmap node's type. The constructor builds the spawn offsets
 * and type ratios and registers for events. The First_Tick event then performs the initial spawn,
 * and Update repeats spawning on a timer whose length depends on how many of this side's units are
 * alive. Units live in exactly one of several pools: the idle list at headquarters, a
 * per-capture-point list in unitDic, a squad, or the wilderness list. The Reassign methods move
 * units between these pools in list order. The UnitDied event removes dead units from every pool
 * this class holds.
 */
using System.Collections.Generic;
using UnityEngine;

public class Headquarters_Campaign : IHeadquarters {

    /// <summary>
    /// Headquarters origin; every spawn offset in spawnPositionList is added to it in
    /// GetSquadSpawnPosition.
    /// </summary>
    private Vector3 position;
    private bool m_isEnemy;
    /// <summary>
    /// Offsets relative to position, used in rotation by GetSquadSpawnPosition.
    /// </summary>
    private List<Vector3> spawnPositionList;
    /// <summary>
    /// Supplied from outside through SetIdlePositionList; GetRoamPosition and GetDefenderPosition
    /// pick from it at random for units that have no capture point, so it must be set and non-empty
    /// before they are called.
    /// </summary>
    private List<Vector3> idlePositionList;
    public List<Squad> squadList;
    /// <summary>
    /// Rotating index into spawnPositionList; Update resets it to 0 before and after each wave, so
    /// every wave starts at the first offset.
    /// </summary>
    private int nextSpawnPosition;
    private List<Unit> wildernessUnitList;
    /// <summary>
    /// Holds the units assigned to each capture point; a unit found here is served by that point's
    /// roam and defender positions instead of the idle positions.
    /// </summary>
    private Dictionary<CapturePoint, List<Unit>> unitDic;
    private List<Unit> unitIdleList;
    /// <summary>
    /// Fraction of spawns wanted per unit type, passed to GameHandler.GetNextSpawnType.
    /// </summary>
    private Dictionary<Unit.Type, float> dicUnitRatio;

    /// <summary>
    /// Units spawned in the current wave, compared against unitsPerSpawnWave; it is set to -9999 on
    /// the first tick and reset to 0 in Update.
    /// </summary>
    private int spawnedAmount;
    private int unitsMax;
    /// <summary>
    /// Target size of each capture point's unit list, and of the idle list in the Castle, Convoy
    /// and Tutorial spawners; recomputed by CalculateUnitsMaxPerCapturePoint.
    /// </summary>
    private int unitsMaxPerCapturePoint;
    private int unitsPerSpawnWave;
    /// <summary>
    /// Index of the next squad GetHeroSquad hands out.
    /// </summary>
    private int heroSquad;
    /// <summary>
    /// Seconds since this object started updating; enemy spawn timers are only shortened once it
    /// passes 20.
    /// </summary>
    private float timerSinceStart;

    /// <summary>
    /// Counts down in Update; a spawn wave runs each time it reaches zero.
    /// </summary>
    private float capturePointDefendersSpawnTimer;
    private float capturePointDefendersSpawnTimerMax;

    /// <summary>
    /// Registers in the Headquarters instance registry and subscribes to the "Headquarters" event
    /// channel before any other setup, so the First_Tick callback finds the object ready.
    /// </summary>
    public Headquarters_Campaign(Headquarters.Info info, bool isEnemy) {
        Headquarters.AddInstance(this);
        Event_Speaker.Add_Listener(Event_Callback, "Headquarters");

        this.position = info.position;
        this.m_isEnemy = isEnemy;

        // Default offsets: two on each side of the HQ along x. Castle and Tutorial nodes keep
        // these four.
        this.spawnPositionList = new List<Vector3>() {
                new Vector3(-20, 0),
                new Vector3(+20, 0),
                new Vector3(-60, 0),
                new Vector3(+60, 0)
        };

        // Outpost and Wilderness replace the defaults with pairs mirrored around the HQ, spaced 30
        // apart starting at x = ±20; for example Outpost_1 gives 6 pairs, or 12 offsets, from ±20
        // to ±170.
        switch(GameHandler.overmapNode.type) {
        case OvermapNode.Type.Outpost: 
            spawnPositionList.Clear();
            // Any outpost map other than Outpost_1 gets 12 pairs, or 24 offsets.
            int outpostMax = 12;
            switch(GameHandler.overmapNode.nodeMap) {
                case OvermapNode.NodeMap.Outpost_1: 
                    outpostMax = 6;
                    break;
            }
            for(int i = 0; i < outpostMax; i++) {
                spawnPositionList.Add(new Vector3(20 + 30 * i, 0));
                spawnPositionList.Add(new Vector3(-20 - 30 * i, 0));
            }
            break;
        case OvermapNode.Type.Wilderness: 
            spawnPositionList.Clear();
            // Small, Medium and Large give 5, 9 and 12 pairs (10, 18 and 24 offsets); any other
            // wilderness map falls back to 12 pairs.
            int spawnMax = 12;
            switch(GameHandler.overmapNode.nodeMap) {
                case OvermapNode.NodeMap.Wilderness_Small: 
                    spawnMax = 5;
                    break;
                case OvermapNode.NodeMap.Wilderness_Medium: 
                    spawnMax = 9;
                    break;
                case OvermapNode.NodeMap.Wilderness_Large: 
                    spawnMax = 12;
                    break;
            }
            for(int i = 0; i < spawnMax; i++) {
                spawnPositionList.Add(new Vector3(20 + 30 * i, 0));
                spawnPositionList.Add(new Vector3(-20 - 30 * i, 0));
            }
            break;
        case OvermapNode.Type.Convoy: 
                // An attacking convoy side spawns on a ring: 30 points at radius 450, each rotated
                // 12 further than the last by MyUtils.ApplyRotationToVector (360 / 30 = 12).
                if (IsAttacking()) {
                    spawnPositionList.Clear();
                    int howMany = 30;
                    Vector3 basePosition = new Vector3(0, 1);
                    int degree = 360 / howMany;
                    for(int i = 0; i < howMany; i++) {
                        Vector3 rotated = MyUtils.ApplyRotationToVector(basePosition, degree * i);
                        Vector3 spawnPos = rotated * 450;
                        spawnPositionList.Add(spawnPos);
                    }
                } else {
                    // A defending convoy side spawns from nine fixed offsets, grouped into three
                    // clusters of three.
                    spawnPositionList.Clear();
                    spawnPositionList.Add(new Vector3(-53, -15));
                    spawnPositionList.Add(new Vector3(-53, -3));
                    spawnPositionList.Add(new Vector3(-58, -7.5f));
                    spawnPositionList.Add(new Vector3(50, 53));
                    spawnPositionList.Add(new Vector3(50, 64));
                    spawnPositionList.Add(new Vector3(45, 57));
                    spawnPositionList.Add(new Vector3(92, -60));
                    spawnPositionList.Add(new Vector3(92, -47));
                    spawnPositionList.Add(new Vector3(87, -54));
                }
            break;
        case OvermapNode.Type.Castle:
            if (IsAttacking()) {
            } else {
            }
            break;
        case OvermapNode.Type.Tutorial:
            break;
        }

        // Both caps come from the node and depend on which side this is; ReCalculateUnitsMax can
        // raise them later.
        unitsMax = GameHandler.overmapNode.GetUnitsMaxAtOnce(IsEnemy());
        unitsPerSpawnWave = GameHandler.overmapNode.GetUnitsToSpawnPerWave(IsEnemy());

        heroSquad = 0;
        nextSpawnPosition = 0;
        squadList = new List<Squad>();
        wildernessUnitList = new List<Unit>();
        unitDic = new Dictionary<CapturePoint, List<Unit>>();
        unitIdleList = new List<Unit>();

        // Creates a list for every capture point that exists now. The event handler indexes
        // unitDic for each entry of CapturePoint.instanceList, so every capture point in that list
        // must already exist when this constructor runs.
        foreach(CapturePoint capturePoint in CapturePoint.instanceList) {
            unitDic[capturePoint] = new List<Unit>();
        }

        // Sets equal ratios over the side's three unit types: 1/3 each. The ContainsKey check lets
        // a type listed twice add up its shares.
        dicUnitRatio = new Dictionary<Unit.Type, float>();
        List<Unit.Type> unitTypeRatios;
        if(IsEnemy()) {
            unitTypeRatios = new List<Unit.Type>() {
                Unit.Type.Minion, Unit.Type.Arrow, Unit.Type.Shielder
            };
        } else {
            unitTypeRatios = new List<Unit.Type>() {
                Unit.Type.FMinion, Unit.Type.FArrow, Unit.Type.FShielder
            };
        }

        float typeRatio = 1f / unitTypeRatios.Count;
        foreach(Unit.Type type in unitTypeRatios) {
            if(!dicUnitRatio.ContainsKey(type)) {
                dicUnitRatio[type] = 0;
            }
            dicUnitRatio[type] += typeRatio;
        }

        // First wave fires 7 seconds in; the ExtraCapturePoint_Destroyed event can later change
        // this maximum for the enemy side.
        capturePointDefendersSpawnTimerMax = 7;
        capturePointDefendersSpawnTimer = capturePointDefendersSpawnTimerMax;
    }

    /// <summary>
    /// Handles game events for this side. First_Tick runs the initial spawn routine for the node
    /// type. UnitDied purges the dead unit from every pool. The capture-point events recompute the
    /// per-point cap.
    /// </summary>
    private void Event_Callback(myNameSpace.Event_Trigger trigger, object obj) {
        switch(trigger) {
            case myNameSpace.Event_Trigger.First_Tick:
                // Every node type computes the per-point cap first and sets spawnedAmount to
                // -9999, so the wave limit spawnedAmount < unitsPerSpawnWave does not stop the
                // initial spawn.
                switch(GameHandler.overmapNode.type) {
                    default:
                        CalculateUnitsMaxPerCapturePoint();
                        spawnedAmount = -9999;
                        // Order matters in the default path. Roamers fill capture points, or fill
                        // the idle list up to unitsMax when no own point is linked. Squads then
                        // get new units. Every idle and capture-point unit is teleported into
                        // place. Finally, leftover squad needs are filled from the nearest pools.
                        SpawnRoamers(true);
                        SpawnInitialSquadUnits();
                        foreach(Unit unit in unitIdleList) {
                            unit.TeleportToBehaviourPosition();
                        }
                        foreach(CapturePoint capturePoint in CapturePoint.instanceList) {
                            foreach(Unit unit in unitDic[capturePoint]) {
                                unit.TeleportToBehaviourPosition();
                            }
                        }
                        ReassignUnitsToSquads();
                        break;
                    case OvermapNode.Type.Wilderness:
                        CalculateUnitsMaxPerCapturePoint();
                        spawnedAmount = -9999;
                        SpawnWildernessUnits();
                        break;
                    case OvermapNode.Type.Convoy:
                        CalculateUnitsMaxPerCapturePoint();
                        spawnedAmount = -9999;
                        SpawnConvoyUnits();
                        break;
                    case OvermapNode.Type.Castle:
                        CalculateUnitsMaxPerCapturePoint();
                        spawnedAmount = -9999;
                        SpawnCastleUnits();
                        // Attacking units are teleported using the idle positions as their roam
                        // targets, and then sent toward the siege's attacker targets, so they
                        // start at headquarters and move out.
                        if (IsAttacking()) {
                            foreach(Unit unit in unitIdleList) {
                                unit.SetRoamPositionList(idlePositionList, true);
                                unit.TeleportToBehaviourPosition();
                                unit.SetRoamPositionList(GameState_CastleSiege.GetAttackerMoveToList(), true);
                            }
                        } else {
                            foreach(Unit unit in unitIdleList) {
                                unit.TeleportToBehaviourPosition();
                            }
                        }
                        break;
                    case OvermapNode.Type.Tutorial:
                        // The tutorial overrides the node's caps with 50 for all three limits
                        // after computing the per-point cap.
                        CalculateUnitsMaxPerCapturePoint();
                        unitsMax = 50;
                        unitsPerSpawnWave = 50;
                        unitsMaxPerCapturePoint = 50;
                        spawnedAmount = -9999;
                        SpawnTutorialUnits();
                        break;
                }
                Window_Info.RefreshReinforcementAmount();
                break;
            case myNameSpace.Event_Trigger.SquadReinforcementsSpawn:
                break;
            case myNameSpace.Event_Trigger.SquadReinforcementsSpawn_Late:
                break;
            case myNameSpace.Event_Trigger.CapturePointDefendersSpawn:
                break;
            case myNameSpace.Event_Trigger.CapturePointDefendersSpawn_Late:
                break;
            case myNameSpace.Event_Trigger.UnitDied:
                // A unit is removed from every pool; List.Remove does nothing for a pool that does
                // not hold it.
                Unit deadUnit = (Unit)obj;
                wildernessUnitList.Remove(deadUnit);
                unitIdleList.Remove(deadUnit);
                foreach(CapturePoint capturePoint in CapturePoint.instanceList) {
                    unitDic[capturePoint].Remove(deadUnit);
                }
                break;
            case myNameSpace.Event_Trigger.ExtraCapturePoint_Destroyed:
                // For the enemy, each destroyed extra capture point lengthens the wave interval by
                // 5 seconds: for example, 2 destroyed gives 15 + 5 × 2 = 25.
                if(IsEnemy()) {
                    int destroyedExtraCapturePoints = 0;
                    foreach(ExtraCapturePoint extraCapturePoint in ExtraCapturePoint.instanceList) {
                        if(extraCapturePoint.IsDead()) {
                            destroyedExtraCapturePoints++;
                        }
                    }
                    capturePointDefendersSpawnTimerMax = 15 + 5 * destroyedExtraCapturePoints;
                }
                CalculateUnitsMaxPerCapturePoint();
                break;
            case myNameSpace.Event_Trigger.CapturePointTaken:
                CalculateUnitsMaxPerCapturePoint();
                break;
        }
    }

    private bool IsAttacking() {
        return GameHandler.overmapNode.IsAttacking(IsEnemy());
    }

    private bool IsDefending() {
        return !IsAttacking();
    }

    public void SetIdlePositionList(List<Vector3> idlePositionList) {
        this.idlePositionList = idlePositionList;
    }

    public List<Vector3> GetIdlePositionList() {
        return idlePositionList;
    }

    /// <summary>
    /// Raises the caps when the combined reserve and alive soldier count allows a larger unitsMax;
    /// it never lowers them.
    /// </summary>
    public void ReCalculateUnitsMax() {
        int soldierAmount = GameHandler.mapArmiesFighting.GetSoldierAmount(IsEnemy()) + GameHandler.GetAliveUnitCount(IsEnemy());
        int unitsMaxNew = GameHandler.overmapNode.GetUnitsMaxAtOnce(soldierAmount);
        if(unitsMaxNew > unitsMax) {
            Debug.Log("Updated units max: " + unitsMax + " -> " + unitsMaxNew);
            unitsMax = unitsMaxNew;
            unitsPerSpawnWave = GameHandler.overmapNode.GetUnitsToSpawnPerWave(soldierAmount);
            CalculateUnitsMaxPerCapturePoint();
        }
    }

    /// <summary>
    /// Splits the units not reserved by squads evenly across this side's capture points that are
    /// linked to the opponent, with at least one divisor. Example: unitsMax 60, squad maxima 20 and
    /// 15, two linked points gives (60 - 35) / 2 = 12 by integer division. If the squad maxima add
    /// up to more than unitsMax, the result is negative.
    /// </summary>
    private void CalculateUnitsMaxPerCapturePoint() {
        int capturePointBases = 0;
        foreach(CapturePoint capturePoint in CapturePoint.instanceList) {
            if(capturePoint.IsEnemy() == IsEnemy() && capturePoint.IsLinkedToOpponent()) {
                capturePointBases++;
            }
        }
        if(capturePointBases == 0) {
            capturePointBases = 1;
        }

        int squadUnits = unitsMax;
        foreach(Squad squad in squadList) {
            squadUnits -= squad.GetSquadMaxAmount();
        }
        unitsMaxPerCapturePoint = squadUnits / capturePointBases;
    }

    /// <summary>
    /// Gives every squad the same maximum and adds the remainder to the last squad. Example:
    /// unitsMax 23 over 4 squads gives 5, 5, 5 and 8.
    /// </summary>
    public void SetMaxUnitsPerSquad(int unitsMaxSquad, int remaining) {
        foreach(Squad squad in squadList) {
            squad.SetSquadMaxAmount(unitsMaxSquad);
        }
        if(squadList.Count > 0) {
            squadList[squadList.Count - 1].SetSquadMaxAmount(unitsMaxSquad + remaining);
        }
        
        CalculateUnitsMaxPerCapturePoint();
    }

    /// <summary>
    /// Used for the enemy side. Below 5 units per squad, the units are shared evenly. Otherwise
    /// each hero squad starts from its hero's own maximum and each other squad starts from 0.
    /// </summary>
    public void CalculateMaxUnitsPerHeroSquad(int unitsMax) {
        if(unitsMax < squadList.Count * 5) {
            //Divide a lot
            int unitsMaxSquad = unitsMax / squadList.Count;
            SetMaxUnitsPerSquad(unitsMaxSquad, unitsMax - (squadList.Count * unitsMaxSquad));
        } else {
            List<int> unitMaxList = new List<int>();
            foreach(Squad squad in squadList) {
                if(squad.IsHeroSquad()) {
                    unitMaxList.Add(squad.GetHero().GetSquadUnitMaxAmount());
                } else {
                    unitMaxList.Add(0);
                }
            }
            int sum = 0;
            foreach(int unitMax in unitMaxList) {
                sum += unitMax;
            }
            int i = 0;
            // Takes one unit at a time from each squad in turn, skipping any at 5 or below, until
            // the total fits. Example: maxima 12 and 8 with unitsMax 15 end at 9 and 6.
            while(sum > unitsMax) {
                if(unitMaxList[i] > 5) {
                    unitMaxList[i]--;
                    sum--;
                }
                i = (i + 1) % unitMaxList.Count;
            }
            for(int i2=0;i2<squadList.Count;i2++) {
                squadList[i2].SetSquadMaxAmount(unitMaxList[i2]);
            }
            CalculateUnitsMaxPerCapturePoint();
        }
    }

    public Vector3 GetPosition() {
        return this.position;
    }

    /// <summary>
    /// Reads the shared "RoamPositions" area from MapAreas; the result does not depend on this
    /// side.
    /// </summary>
    public List<Vector3> GetWildernessRoamPositionList() {
        return MapAreas.specialAreasDic["RoamPositions"];
    }

    /// <summary>
    /// Keeps the unit's x and puts y 100 short of the opponent's HQ on the unit's side. The sign of
    /// the y gap picks the side. Example: opponent y 300 and unit y 50 give y 200.
    /// </summary>
    public Vector3 GetWildernessPosition(Unit unit) {
        IHeadquarters opponent = Headquarters.GetHeadquarters(!IsEnemy());
        float yDifference = (opponent.GetPosition().y - unit.GetPosition().y);
        yDifference /= Mathf.Abs(yDifference);
        Vector3 returnPosition = new Vector3(
            unit.GetPosition().x,
            opponent.GetPosition().y - yDifference * 100
        );
        return returnPosition;
    }

    /// <summary>
    /// Castle waves keep the idle list at unitsMaxPerCapturePoint, with at most unitsPerSpawnWave
    /// spawns per wave. Defenders take their spawn point and roam route from the siege state;
    /// attackers use the rotating HQ offsets and the siege's attacker route.
    /// </summary>
    private void SpawnCastleUnits() {
        // Skips the wave once the idle list is already above unitsMax.
        if (unitIdleList.Count > unitsMax) {
            return;
        }

        // No spawning when this side's army reserve is empty.
        if(GameHandler.mapArmiesFighting.GetSoldierAmount(IsEnemy()) <= 0) {
            return;
        }

        for (int i = 0; i < unitsPerSpawnWave; i++ ) {
            while(unitIdleList.Count < unitsMaxPerCapturePoint && spawnedAmount < unitsPerSpawnWave) {
                Unit newUnit;
                if(IsDefending()) {
                    Vector3 pos;
                    List<Vector3> roamPositionList;
                    GameState_CastleSiege.Location location;
                    GameState_CastleSiege.GetDefenderSpawnInfo(unitsMaxPerCapturePoint, out location, out pos, out roamPositionList);

                    Unit.Type type = GameHandler.GetNextSpawnType(unitIdleList, dicUnitRatio);
                    int level = GameHandler.GetNextSpawnLevel(type);
                    newUnit = GameHandler.SpawnUnit(type, pos, Unit.BehaviourType.Roamer, level);
                    newUnit.SetRoamPositionList(roamPositionList, true);
                    GameState_CastleSiege.DefenderSpawned(newUnit, location);
                } else {
                    Vector3 pos = GetSquadSpawnPosition();
                    Unit.Type type = GameHandler.GetNextSpawnType(unitIdleList, dicUnitRatio);
                    int level = GameHandler.GetNextSpawnLevel(type);
                    newUnit = GameHandler.SpawnUnit(type, pos, Unit.BehaviourType.Roamer, level);
                    newUnit.SetRoamPositionList(GameState_CastleSiege.GetAttackerMoveToList(), true);
                    GameState_CastleSiege.AttackerSpawned(newUnit);
                }

                unitIdleList.Add(newUnit);
                spawnedAmount++;
                // Each spawn is reported to the army tally. When the reserve hits zero,
                // Army_Depleted is broadcast and the wave stops.
                GameHandler.mapArmiesFighting.UnitSpawned(IsEnemy());
                if(GameHandler.mapArmiesFighting.GetSoldierAmount(IsEnemy()) <= 0) {
                    Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Army_Depleted);
                    return;
                }
            }
            if (unitIdleList.Count > unitsMax) {
                return;
            }
        }
    }

    /// <summary>
    /// Same fill rule as the castle spawner, but spawn points and routes come from the tutorial
    /// state, and no army reserve is checked or drawn from.
    /// </summary>
    private void SpawnTutorialUnits() {
        if (unitIdleList.Count > unitsMax) {
            return;
        }
        for (int i = 0; i < unitsPerSpawnWave; i++ ) {
            while(unitIdleList.Count < unitsMaxPerCapturePoint && spawnedAmount < unitsPerSpawnWave) {
                Vector3 pos;
                List<Vector3> roamPositionList;
                GameState_Tutorial.GetSpawnInfo(IsEnemy(), out pos, out roamPositionList);

                Unit.Type type = GameHandler.GetNextSpawnType(unitIdleList, dicUnitRatio);
                int level = GameHandler.GetNextSpawnLevel(type);
                Unit newUnit = GameHandler.SpawnUnit(type, pos, Unit.BehaviourType.Roamer, level);
                newUnit.SetRoamPositionList(roamPositionList, true);
                GameState_Tutorial.UnitSpawned(newUnit);

                unitIdleList.Add(newUnit);
                spawnedAmount++;
            }
            if (unitIdleList.Count > unitsMax) {
                return;
            }
        }
    }

    /// <summary>
    /// Convoy waves fill the idle list like the castle spawner, but from the rotating HQ offsets,
    /// which Update shuffles first.
    /// </summary>
    private void SpawnConvoyUnits() {
        if (unitIdleList.Count > unitsMax) {
            return;
        }

        if(GameHandler.mapArmiesFighting.GetSoldierAmount(IsEnemy()) <= 0) {
            return;
        }

        for (int i = 0; i < unitsPerSpawnWave; i++ ) {
            while(unitIdleList.Count < unitsMaxPerCapturePoint && spawnedAmount < unitsPerSpawnWave) {
                Vector3 pos = GetSquadSpawnPosition();

                Unit.Type type = GameHandler.GetNextSpawnType(unitIdleList, dicUnitRatio);
                int level = GameHandler.GetNextSpawnLevel(type);
                Unit newUnit = GameHandler.SpawnUnit(type, pos, Unit.BehaviourType.Roamer, level);
                // Delays each unit by the number of full passes made through the offsets. Because
                // the index was already advanced, with 4 offsets the 4th unit waits 1 and the 8th
                // waits 2.
                newUnit.Wait(1 * Mathf.Floor(nextSpawnPosition / spawnPositionList.Count));
                // Defenders are sent 30 to the right of their spawn point.
                if (IsDefending()) {
                    newUnit.ForceMoveTo(pos + new Vector3(30, 0), "MovingAwayFromBuilding");
                }

                unitIdleList.Add(newUnit);
                spawnedAmount++;
                GameHandler.mapArmiesFighting.UnitSpawned(IsEnemy());
                if(GameHandler.mapArmiesFighting.GetSoldierAmount(IsEnemy()) <= 0) {
                    Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Army_Depleted);
                    return;
                }
            }
            if (unitIdleList.Count > unitsMax) {
                return;
            }
        }
    }

    /// <summary>
    /// Spawns up to unitsPerSpawnWave wilderness units per wave, ignoring spawnedAmount. The cap
    /// check runs after each add, so the list can end one above unitsMax.
    /// </summary>
    private void SpawnWildernessUnits() {
        if (wildernessUnitList.Count > unitsMax) {
            return;
        }

        if(GameHandler.mapArmiesFighting.GetSoldierAmount(IsEnemy()) <= 0) {
            return;
        }

        for (int i = 0; i < unitsPerSpawnWave; i++ ) {
            Unit.Type type = GameHandler.GetNextSpawnType(wildernessUnitList, dicUnitRatio);
            int level = GameHandler.GetNextSpawnLevel(type);
            Unit newUnit = GameHandler.SpawnUnit(type, GetSquadSpawnPosition(), Unit.BehaviourType.Wilderness, level);
            // Wilderness units have their squad icon removed.
            newUnit.DestroySquadIcon();
            wildernessUnitList.Add(newUnit);
            GameHandler.mapArmiesFighting.UnitSpawned(IsEnemy());
            if(GameHandler.mapArmiesFighting.GetSoldierAmount(IsEnemy()) <= 0) {
                Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Army_Depleted);
                return;
            }

            if(wildernessUnitList.Count > unitsMax) {
                return;
            }
        }
    }

    /// <summary>
    /// Tops up each squad that needs units while this side's alive count stays below unitsMax. Each
    /// unit is spawned at the squad's position and appended to the idle list. Then the oldest idle
    /// unit, which may be an earlier roamer rather than the new one, is handed to the squad and
    /// teleported.
    /// </summary>
    private void SpawnInitialSquadUnits() {
        if(GameHandler.mapArmiesFighting.GetSoldierAmount(IsEnemy()) <= 0) {
            return;
        }

        foreach(Squad squad in squadList) {
            if(!squad.NeedsUnits()) {
                continue;
            }
            while(squad.NeedsUnits() && GameHandler.GetAliveUnitCount(IsEnemy()) < unitsMax) {
                Unit.Type type = GameHandler.GetNextSpawnType(GameHandler.GetAliveUnitList(IsEnemy()), dicUnitRatio);
                int level = GameHandler.GetNextSpawnLevel(type);
                Unit unit = GameHandler.SpawnUnit(type, squad.GetPosition(), Unit.BehaviourType.Roamer, level);
                unit.Wait(1 * Mathf.Floor(nextSpawnPosition / spawnPositionList.Count));
                unitIdleList.Add(unit);
                spawnedAmount++;
                GameHandler.mapArmiesFighting.UnitSpawned(IsEnemy());
                // The reserve check comes before the handover, so the last unit spawned when the
                // army runs out stays in the idle list.
                if(GameHandler.mapArmiesFighting.GetSoldierAmount(IsEnemy()) <= 0) {
                    Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Army_Depleted);
                    return;
                }
                
                Unit extractedUnit = unitIdleList[0];
                unitIdleList.Remove(extractedUnit);
                squad.ReceiveReassignedUnit(extractedUnit);
                extractedUnit.TeleportToBehaviourPosition();
            }
        }
    }

    /// <summary>
    /// Fills each own capture point linked to the opponent up to unitsMaxPerCapturePoint. If no
    /// such point exists, it spawns into the HQ idle list instead. The idle list is filled up to
    /// unitsMax when spawnFullAmountIgnoreSquadNeeds is true, and up to unitsMaxPerCapturePoint
    /// otherwise.
    /// </summary>
    private void SpawnRoamers(bool spawnFullAmountIgnoreSquadNeeds) {
        if(GameHandler.mapArmiesFighting.GetSoldierAmount(IsEnemy()) <= 0) {
            return;
        }

        //First try to spawn units at AWAY capturePoints
        //If capturePoints are not away, callback to spawning units to the squads or to the idle HQ list
        bool spawningAtHQ = true;
        foreach(CapturePoint capturePoint in CapturePoint.instanceList) {
            if(capturePoint.IsEnemy() == IsEnemy() && capturePoint.IsLinkedToOpponent()) {
                spawningAtHQ = false;
                while(unitDic[capturePoint].Count < unitsMaxPerCapturePoint && spawnedAmount < unitsPerSpawnWave) {
                    Unit.Type type = GameHandler.GetNextSpawnType(unitDic[capturePoint], dicUnitRatio);
                    int level = GameHandler.GetNextSpawnLevel(type);
                    Unit newUnit = GameHandler.SpawnUnit(type, GetSquadSpawnPosition(), Unit.BehaviourType.Roamer, level);
                    newUnit.Wait(1 * Mathf.Floor(nextSpawnPosition / spawnPositionList.Count));
                    unitDic[capturePoint].Add(newUnit);
                    spawnedAmount++;
                    GameHandler.mapArmiesFighting.UnitSpawned(IsEnemy());
                    if(GameHandler.mapArmiesFighting.GetSoldierAmount(IsEnemy()) <= 0) {
                        Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Army_Depleted);
                        return;
                    }
                }
            }
        }

        if(spawningAtHQ) {
            // The && operators bind tighter than ||, so the inner part picks the limit matching
            // the flag; the wave limit applies either way.
            while((spawnFullAmountIgnoreSquadNeeds && unitIdleList.Count < unitsMax || !spawnFullAmountIgnoreSquadNeeds && unitIdleList.Count < unitsMaxPerCapturePoint) && spawnedAmount < unitsPerSpawnWave) {
                Unit.Type type = GameHandler.GetNextSpawnType(unitIdleList, dicUnitRatio);
                int level = GameHandler.GetNextSpawnLevel(type);
                Unit newUnit = GameHandler.SpawnUnit(type, GetSquadSpawnPosition(), Unit.BehaviourType.Roamer, level);
                newUnit.Wait(1 * Mathf.Floor(nextSpawnPosition / spawnPositionList.Count));
                unitIdleList.Add(newUnit);
                spawnedAmount++;
                GameHandler.mapArmiesFighting.UnitSpawned(IsEnemy());
                if(GameHandler.mapArmiesFighting.GetSoldierAmount(IsEnemy()) <= 0) {
                    Event_Speaker.Broadcast(myNameSpace.Event_Trigger.Army_Depleted);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// For each squad that needs units, finds the nearest own capture point that has units and
    /// takes units from the front of that point's list. Without such a point, the squad draws from
    /// the idle list. Only one source is used per squad per call.
    /// </summary>
    private void ReassignUnitsToSquads() {
        foreach(Squad squad in squadList) {
            if(!squad.NeedsUnits()) {
                continue;
            }

            CapturePoint closestCapturePoint = null;
            foreach(CapturePoint capturePoint in CapturePoint.instanceList) {
                if(capturePoint.IsEnemy() == IsEnemy() && unitDic[capturePoint].Count > 0) {
                    if(closestCapturePoint == null) {
                        closestCapturePoint = capturePoint;
                    } else if(Vector3.Distance(squad.GetPosition(), capturePoint.GetPosition())
                            < Vector3.Distance(squad.GetPosition(), closestCapturePoint.GetPosition())) {
                        closestCapturePoint = capturePoint;
                    }
                }
            }

            if(closestCapturePoint != null) {
                while(squad.NeedsUnits() && unitDic[closestCapturePoint].Count > 0) {
                    Unit unitToReassign = unitDic[closestCapturePoint][0];
                    unitDic[closestCapturePoint].Remove(unitToReassign);
                    squad.ReceiveReassignedUnit(unitToReassign);
                }
            } else {
                while(squad.NeedsUnits() && unitIdleList.Count > 0) {
                    Unit unitToReassign = unitIdleList[0];
                    unitIdleList.Remove(unitToReassign);
                    squad.ReceiveReassignedUnit(unitToReassign);
                }
            }
        }
    }

    /// <summary>
    /// For each own capture point, pulls units from the nearest other own point until it reaches
    /// unitsMaxPerCapturePoint. With no other own point, it pulls from the idle list. Points are
    /// handled in list order, so a later point may take units back from an earlier one.
    /// </summary>
    private void ReassignUnitsToCapturePoints() {
        foreach(CapturePoint capturePoint in CapturePoint.instanceList) {
            if(capturePoint.IsEnemy() == IsEnemy()) {
                CapturePoint closestCapturePoint = null;
                for(int i2 = 0; i2 < CapturePoint.instanceList.Count; i2++) {
                    CapturePoint capturePoint2 = CapturePoint.instanceList[i2];
                    if(capturePoint == capturePoint2) {
                        continue;
                    }
                    if(capturePoint2.IsEnemy() == IsEnemy()) {
                        if(closestCapturePoint == null) {
                            closestCapturePoint = capturePoint2;
                        } else if(Vector3.Distance(capturePoint.GetPosition(), capturePoint2.GetPosition())
                                < Vector3.Distance(capturePoint.GetPosition(), closestCapturePoint.GetPosition())) {
                            closestCapturePoint = capturePoint2;
                        }
                    }
                }

                if(closestCapturePoint != null) {
                    while(unitDic[capturePoint].Count < unitsMaxPerCapturePoint && unitDic[closestCapturePoint].Count > 0) {
                        Unit unitToReassign = unitDic[closestCapturePoint][0];
                        unitDic[closestCapturePoint].Remove(unitToReassign);
                        unitDic[capturePoint].Add(unitToReassign);
                    }
                } else {
                    while(unitDic[capturePoint].Count < unitsMaxPerCapturePoint && unitIdleList.Count > 0) {
                        Unit unitToReassign = unitIdleList[0];
                        unitIdleList.Remove(unitToReassign);
                        unitDic[capturePoint].Add(unitToReassign);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns the HQ position plus the next offset, wrapping with modulo. Example: 4 offsets and
    /// index 5 gives offset 1. It advances the index as a side effect.
    /// </summary>
    public Vector3 GetSquadSpawnPosition() {
        Vector3 position = this.position + this.spawnPositionList[nextSpawnPosition % this.spawnPositionList.Count];
        nextSpawnPosition++;
        return position;
    }

    public Vector3 GetHeroSpawnPosition() {
        return this.position;
    }

    public void AddSquad(Squad squad) {
        squadList.Add(squad);
        squad.SetHeadquarters(this);
    }

    /// <summary>
    /// Hands out squads round-robin; it needs at least one squad, or the index and modulo fail.
    /// </summary>
    public Squad GetHeroSquad() {
        Squad squad = squadList[heroSquad];
        heroSquad = (heroSquad + 1) % (squadList.Count);
        return squad;
    }

    public bool IsEnemy() {
        return this.m_isEnemy;
    }

    /// <summary>
    /// A unit in a capture point's list gets that point's roam position; any other unit gets a
    /// random idle position.
    /// </summary>
    public Vector3 GetRoamPosition(Unit unit, bool firstRequest) {
        CapturePoint capturePoint = GetCapturePointFromUnit(unit);
        if(capturePoint == null) {
            return idlePositionList[Random.Range(0, idlePositionList.Count)];
        } else {
            return capturePoint.GetRoamPosition(unit, firstRequest);
        }
    }

    public Vector3 GetDefenderPosition(Unit unit) {
        CapturePoint capturePoint = GetCapturePointFromUnit(unit);
        if(capturePoint == null) {
            return idlePositionList[Random.Range(0, idlePositionList.Count)];
        } else {
            return capturePoint.GetDefenderPosition(unit);
        }
    }

    /// <summary>
    /// Linear search of every capture point's list; null means the unit belongs to no capture
    /// point.
    /// </summary>
    private CapturePoint GetCapturePointFromUnit(Unit unit) {
        foreach(CapturePoint capturePoint in unitDic.Keys) {
            if(unitDic[capturePoint].IndexOf(unit) != -1) {
                return capturePoint;
            }
        }
        return null;
    }

    public List<CapturePoint> GetCapturePointList() {
        List<CapturePoint> capturePointList = new List<CapturePoint>();
        foreach(CapturePoint capturePoint in CapturePoint.instanceList) {
            if(capturePoint.IsEnemy() == IsEnemy()) {
                capturePointList.Add(capturePoint);
            }
        }
        return capturePointList;
    }

    public List<CapturePoint> GetCapturePointListLinkedToOpponent() {
        List<CapturePoint> capturePointList = new List<CapturePoint>();
        foreach(CapturePoint capturePoint in CapturePoint.instanceList) {
            if(capturePoint.IsEnemy() == IsEnemy() && capturePoint.IsLinkedToOpponent()) {
                capturePointList.Add(capturePoint);
            }
        }
        return capturePointList;
    }

    /// <summary>
    /// Counts down the wave timer. The friendly side, and the enemy after 20 seconds, gets an
    /// interval scaled by the share of unitsMax alive, clamped between 1 and the maximum. Example:
    /// max 7, 10 alive of 50 gives 1.4; the enemy's ×1.5 makes it 2.1.
    /// </summary>
    public void Update() {
        timerSinceStart += Time.deltaTime;
        capturePointDefendersSpawnTimer -= Time.deltaTime;
        if(capturePointDefendersSpawnTimer <= 0) {
            float newTimer = capturePointDefendersSpawnTimerMax;
            // When the alive count is at or above unitsMax, or the enemy is still in its first 20
            // seconds, the full maximum is used.
            if(!IsEnemy() || (IsEnemy() && timerSinceStart > 20)) {
                if(GameHandler.GetAliveUnitCount(IsEnemy()) < unitsMax) {
                    newTimer = capturePointDefendersSpawnTimerMax * (Mathf.Max(1, GameHandler.GetAliveUnitCount(IsEnemy())) / (1f * unitsMax));
                    if(IsEnemy()) {
                        newTimer *= 1.5f;
                    }
                    if(newTimer > capturePointDefendersSpawnTimerMax) {
                        newTimer = capturePointDefendersSpawnTimerMax;
                    }
                    if(newTimer < 1) {
                        newTimer = 1;
                    }
                }
            }
            // Adds to the timer instead of setting it, so time overshot past zero is carried into
            // the next interval.
            capturePointDefendersSpawnTimer += newTimer;
            this.nextSpawnPosition = 0;
            // Starts a new wave budget; squads and roamers share it through the ref parameter.
            spawnedAmount = 0;
            if(GameHandler.IsMapOver()) {
            } else {
                switch(GameHandler.overmapNode.type) {
                    default:
                        // The default path moves existing units into squads and capture points
                        // first. Squad reinforcements then spend the wave budget, and roamers use
                        // whatever remains.
                        ReassignUnitsToSquads();
                        ReassignUnitsToCapturePoints();
                        foreach(Squad squad in squadList) {
                            squad.TriggerSpawnSquadReinforcements(unitsPerSpawnWave, ref spawnedAmount);
                        }
                        SpawnRoamers(false);
                        Window_Info.RefreshReinforcementAmount();
                        break;
                    case OvermapNode.Type.Wilderness:
                        // Wilderness and convoy waves shuffle the offsets, so each wave starts
                        // from a different spawn point.
                        ShuffleSpawnPositionList();
                        SpawnWildernessUnits();
                        Window_Info.RefreshReinforcementAmount();
                        break;
                    case OvermapNode.Type.Convoy:
                        ShuffleSpawnPositionList();
                        SpawnConvoyUnits();
                        Window_Info.RefreshReinforcementAmount();
                        break;
                    case OvermapNode.Type.Castle:
                        SpawnCastleUnits();
                        Window_Info.RefreshReinforcementAmount();
                        break;
                    case OvermapNode.Type.Tutorial:
                        SpawnTutorialUnits();
                        break;
                }
            }
            this.nextSpawnPosition = 0;
        }
    }

    /// <summary>
    /// Swaps each index with a randomly chosen one; the loop leaves the list's contents unchanged
    /// and only reorders them.
    /// </summary>
    private void ShuffleSpawnPositionList() {
        for(int i = 0; i < spawnPositionList.Count; i++) {
            int rand = Random.Range(0, spawnPositionList.Count);
            if(rand == i) {
                continue;
            }
            Vector3 temp = spawnPositionList[rand];
            spawnPositionList[rand] = spawnPositionList[i];
            spawnPositionList[i] = temp;
        }
    }

    public void RefreshSquadUnits(int unitsMax) {
        // The friendly side splits the given maximum evenly, with the remainder going to the last
        // squad; the enemy side uses the hero-based split.
        if(!IsEnemy()) {
            // The divisor is at least 1, so an empty squad list does not divide by zero. The
            // parameter unitsMax is used here, not the field.
            int num = Mathf.Max(1, squadList.Count);
            int unitsMaxSquad = unitsMax / num;
            SetMaxUnitsPerSquad(unitsMaxSquad, unitsMax - num * unitsMaxSquad);
        } else {
            CalculateMaxUnitsPerHeroSquad(unitsMax);
        }
    }
}
