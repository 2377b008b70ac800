/*
 * Runs the castle siege as static state: Init reads named map areas, spawns the gates and throne,
 * builds the side-passage table and registers one event listener. The events drive the rest: the
 * first late tick moves the phase from Init to Outside, unit deaths prune the unit lists, and a
 * fallen gate set or throne calls NextState. NextState clears dead gates from the pathfinding
 * graph, moves the phase on one step and gives units new roam targets. Spawning code asks
 * GetDefenderSpawnInfo where to place a defender, then reports the unit back through
 * DefenderSpawned or AttackerSpawned so the counts stay current.
 */
using System.Collections.Generic;
using UnityEngine;
using Pathfinding;

/// <summary>
/// All members are static, so one siege's data is held at a time, and each Init call on a castle
/// node replaces it.
/// </summary>
public static class GameState_CastleSiege {
    
    /// <summary>
    /// Places used both to choose where defenders spawn and to track which end of a side passage
    /// the hero is at; ThroneRoom gets a defender share of 0 in every branch of
    /// GetPercentageDefenders.
    /// </summary>
    public enum Location {
        ThroneRoom,
        OuterCity,
        InnerCity,
        Courtyard,
    }
    
    /// <summary>
    /// Siege phases in the order NextState walks them: Init until the first late tick, Outside
    /// until the outer gates fall, Inside only on Castle_1, then Courtyard, then ThroneRoom.
    /// </summary>
    public enum State {
        Init,
        Outside,
        Inside,
        Courtyard,
        ThroneRoom,
        SiegeOver,
    }
    
    /// <summary>
    /// Set only by Init, true when the current overmap node is a castle.
    /// </summary>
    public static bool active;
    /// <summary>
    /// Set by NextState when the throne falls; once true, GetPercentageDefenders and both move-to
    /// getters give their end-of-siege answers. Init clears it.
    /// </summary>
    public static bool siegeOver;
    
    /// <summary>
    /// Defender spawn points per location; GetDefenderSpawnInfo takes a random entry from one of
    /// these lists.
    /// </summary>
    public static List<Vector3> defenderSpawnCourtyardArea;
    public static List<Vector3> defenderSpawnOuterCityArea;
    /// <summary>
    /// Assigned only on Castle_1, so on other maps it keeps its earlier value; GetDefenderSpawnInfo
    /// never picks InnerCity there.
    /// </summary>
    public static List<Vector3> defenderSpawnInnerCityArea;
    /// <summary>
    /// Roam areas for defenders of each location, and for every tracked unit once the siege ends.
    /// </summary>
    public static List<Vector3> outerCityArea;
    public static List<Vector3> innerCityArea;
    public static List<Vector3> courtyardArea;
    /// <summary>
    /// Attacker targets for each phase, chosen from state by GetAttackerMoveToList.
    /// </summary>
    public static List<Vector3> outerCityAttackArea;
    public static List<Vector3> innerCityAttackArea;
    public static List<Vector3> courtyardAttackArea;
    public static List<Vector3> throneRoomAttackArea;
    
    /// <summary>
    /// Live units for each role, filled by DefenderSpawned and AttackerSpawned and pruned on
    /// UnitDied; their counts drive the spawn choice, and NextState retargets their members.
    /// </summary>
    public static List<Unit> courtyardDefenderList;
    public static List<Unit> innerCityDefenderList;
    public static List<Unit> outerCityDefenderList;
    public static List<Unit> attackerList;

    /// <summary>
    /// Outer gate pair, inner gate pair (empty unless Castle_1) and the single courtyard gate;
    /// NextState replaces dead entries with null, so anything reading these lists must null-check.
    /// </summary>
    static List<Building_Gate> gates_1;
    static List<Building_Gate> gates_2;
    static List<Building_Gate> gates_3;
    static Building_Throne throne;
    
    /// <summary>
    /// The defending side's army, looked up by IsEnemy at Init, with its soldier count taken at
    /// that moment.
    /// </summary>
    static Army defendingArmy;
    static int defendingArmyStartingSoldierAmount;
    
    /// <summary>
    /// Maps each passage name to its own transform, followed by the transform at the opposite end.
    /// </summary>
    static Dictionary<string, Transform[]> sidePassages;
    
    public static State state;

    /// <summary>
    /// Counts Time_Tick events and wraps to 0 on reaching 7, so it cycles through 0 to 6.
    /// </summary>
    static int spawnTicks;

    /// <summary>
    /// Must run at battle start before any other member, because it creates the unit lists and
    /// reads the areas the getters return. On a non-castle node it only clears active and leaves
    /// the other fields as they were.
    /// </summary>
    public static void Init() {
        if (GameHandler.overmapNode.type == OvermapNode.Type.Castle) {
            active = true;
            siegeOver = false;
            state = State.Init;
            
            outerCityArea = MapAreas.specialAreasDic["OuterCity"];
            courtyardArea = MapAreas.specialAreasDic["Courtyard"];
            defenderSpawnCourtyardArea = MapAreas.specialAreasDic["DefenderSpawnCourtyard"];
            defenderSpawnOuterCityArea = MapAreas.specialAreasDic["DefenderSpawnOuterCity"];
            outerCityAttackArea = MapAreas.specialAreasDic["OuterCityAttack"];
            courtyardAttackArea = MapAreas.specialAreasDic["CourtyardAttack"];
            throneRoomAttackArea = MapAreas.specialAreasDic["ThroneRoomAttack"];
            
            // Only Castle_1 reads the inner city areas; other castle maps skip them.
            switch (GameHandler.overmapNode.nodeMap) {
            case OvermapNode.NodeMap.Castle_1:
                innerCityArea = MapAreas.specialAreasDic["InnerCity"];
                defenderSpawnInnerCityArea = MapAreas.specialAreasDic["DefenderSpawnInnerCity"];
                innerCityAttackArea = MapAreas.specialAreasDic["InnerCityAttack"];
                break;
            }
            
            // Fresh lists on each Init, so units from an earlier siege are dropped.
            courtyardDefenderList = new List<Unit>();
            innerCityDefenderList = new List<Unit>();
            outerCityDefenderList = new List<Unit>();
            attackerList = new List<Unit>();
            
            Transform mapSpecialsContainerTransform = GameHandler.GetMapSpecialsContainer();
            
            // Side passages are enabled only when the player defends, and the wall path blockers
            // only when the player attacks.
            mapSpecialsContainerTransform.Find("CastleSidePassages").gameObject.SetActive(GameHandler.overmapNode.IsDefending());
            mapSpecialsContainerTransform.Find("PlayerWallPathBlockers").gameObject.SetActive(GameHandler.overmapNode.IsAttacking());
            
            // Each passage is stored under both of its names, with the queried end first in the
            // array.
            sidePassages = new Dictionary<string, Transform[]>();
            sidePassages["SidePasage_ThroneRoom-Courtyard"] = new Transform[] { 
                mapSpecialsContainerTransform.Find("SidePasage_ThroneRoom-Courtyard"), 
                mapSpecialsContainerTransform.Find("SidePasage_Courtyard-ThroneRoom") 
            };
            sidePassages["SidePasage_Courtyard-ThroneRoom"] = new Transform[] { 
                mapSpecialsContainerTransform.Find("SidePasage_Courtyard-ThroneRoom"),
                mapSpecialsContainerTransform.Find("SidePasage_ThroneRoom-Courtyard") 
            };
            sidePassages["SidePasage_Courtyard-InnerCastle"] = new Transform[] { 
                mapSpecialsContainerTransform.Find("SidePasage_Courtyard-InnerCastle"),
                mapSpecialsContainerTransform.Find("SidePasage_InnerCastle-Courtyard") 
            };
            sidePassages["SidePasage_InnerCastle-Courtyard"] = new Transform[] { 
                mapSpecialsContainerTransform.Find("SidePasage_InnerCastle-Courtyard"),
                mapSpecialsContainerTransform.Find("SidePasage_Courtyard-InnerCastle") 
            };
            sidePassages["SidePasage_InnerCastle-OuterCastle"] = new Transform[] { 
                mapSpecialsContainerTransform.Find("SidePasage_InnerCastle-OuterCastle"),
                mapSpecialsContainerTransform.Find("SidePasage_OuterCastle-InnerCastle") 
            };
            sidePassages["SidePasage_OuterCastle-InnerCastle"] = new Transform[] { 
                mapSpecialsContainerTransform.Find("SidePasage_OuterCastle-InnerCastle"),
                mapSpecialsContainerTransform.Find("SidePasage_InnerCastle-OuterCastle") 
            };
            
            gates_1 = new List<Building_Gate>();
            // Each gate takes its health and attacker cap from the node, and the two gates of a
            // pair are linked as neighbours in both directions.
            gates_1.Add(Building_Gate.Spawn(mapSpecialsContainerTransform.Find("Gate_11").position, GameHandler.overmapNode.IsEnemy(), 0));
            gates_1[gates_1.Count - 1].SetHealthMax(GameHandler.overmapNode.GetOuterGateHealth());
            gates_1[gates_1.Count - 1].SetMaxAttackerCount(GameHandler.overmapNode.GetOuterGateMaxAttackerCount());
            gates_1.Add(Building_Gate.Spawn(mapSpecialsContainerTransform.Find("Gate_12").position, GameHandler.overmapNode.IsEnemy(), 1));
            gates_1[gates_1.Count - 1].SetHealthMax(GameHandler.overmapNode.GetOuterGateHealth());
            gates_1[gates_1.Count - 1].SetMaxAttackerCount(GameHandler.overmapNode.GetOuterGateMaxAttackerCount());
            gates_1[0].SetNeighbourGate(gates_1[gates_1.Count - 1]);
            gates_1[gates_1.Count - 1].SetNeighbourGate(gates_1[0]);
            
            gates_2 = new List<Building_Gate>();
            // Only level 1 has an inner gate
            if (GameHandler.overmapNode.nodeMap == OvermapNode.NodeMap.Castle_1) {
                gates_2.Add(Building_Gate.Spawn(mapSpecialsContainerTransform.Find("Gate_21").position, GameHandler.overmapNode.IsEnemy(), 0));
                gates_2[gates_2.Count - 1].SetHealthMax(GameHandler.overmapNode.GetOuterGateHealth());
                gates_2[gates_2.Count - 1].SetMaxAttackerCount(GameHandler.overmapNode.GetOuterGateMaxAttackerCount());
                gates_2.Add(Building_Gate.Spawn(mapSpecialsContainerTransform.Find("Gate_22").position, GameHandler.overmapNode.IsEnemy(), 1));
                gates_2[gates_2.Count - 1].SetHealthMax(GameHandler.overmapNode.GetOuterGateHealth());
                gates_2[gates_2.Count - 1].SetMaxAttackerCount(GameHandler.overmapNode.GetOuterGateMaxAttackerCount());
                gates_2[0].SetNeighbourGate(gates_2[gates_2.Count - 1]);
                gates_2[gates_2.Count - 1].SetNeighbourGate(gates_2[0]);
            }
            
            gates_3 = new List<Building_Gate>();
            // The courtyard gate stands alone with no neighbour and uses the courtyard values for
            // health and attacker cap.
            gates_3.Add(Building_Gate.Spawn(mapSpecialsContainerTransform.Find("Gate_31").position, GameHandler.overmapNode.IsEnemy(), 2));
            gates_3[gates_3.Count - 1].SetHealthMax(GameHandler.overmapNode.GetCourtyardGateHealth());
            gates_3[gates_3.Count - 1].SetMaxAttackerCount(GameHandler.overmapNode.GetCourtyardGateMaxAttackerCount());
            
            // The throne belongs to the same side as the gates, chosen by IsEnemy.
            throne = Building_Throne.Spawn(mapSpecialsContainerTransform.Find("Throne").position, GameHandler.overmapNode.IsEnemy());
            
            defendingArmy = GameHandler.mapArmiesFighting.GetArmy(GameHandler.overmapNode.IsEnemy());
            defendingArmyStartingSoldierAmount = defendingArmy.soldierAmount;
            
            // Registering last means events can only arrive after the lists, gates and throne
            // above exist.
            Event_Speaker.Add_Listener(Event_Callback, "GameState_CastleSiege");
        } else {
            active = false;
        }
    }

    static void Event_Callback(myNameSpace.Event_Trigger trigger, object obj) {
        switch (trigger) {
        // Ending Init here makes GetPercentageDefenders use the Outside tables from the first late
        // tick onward.
        case myNameSpace.Event_Trigger.First_Tick_Late:
            StateInitComplete();
            break;
        case myNameSpace.Event_Trigger.Time_Tick:
            spawnTicks++;
            if (spawnTicks >= 7) { 
                spawnTicks = 0;
            }
            break;
        // Removing the unit from all four lists needs no record of its role; List.Remove returns
        // false where the unit is absent.
        case myNameSpace.Event_Trigger.UnitDied:
            Unit unit = (Unit)obj;
            
            courtyardDefenderList.Remove(unit);
            innerCityDefenderList.Remove(unit);
            outerCityDefenderList.Remove(unit);
            attackerList.Remove(unit);
            break;
        case myNameSpace.Event_Trigger.Building_DamagedToDeath:
            // Gate destroyed
            
            if (obj is Building_Gate) {
                // The phase picks which gate set must be fully dead; Init, ThroneRoom and
                // SiegeOver fall to default and check the outer gates.
                List<Building_Gate> gateList;
                switch (state) {
                default:
                case State.Outside: gateList = gates_1; break;
                case State.Inside: gateList = gates_2; break;
                case State.Courtyard: gateList = gates_3; break;
                }
            
                // Entries already nulled by NextState count as dead, and an empty list counts as
                // all dead. Example: on Castle_1 in Outside, the first outer gate dying leaves its
                // partner alive, so nothing happens; when the second dies the loop finds no live
                // gate and NextState runs.
                bool allGatesDead = true;
                foreach (Building_Gate gate in gateList) {
                    if (gate != null && !gate.IsDead()) {
                        allGatesDead = false;
                    }
                }
                
                if (allGatesDead) {
                    NextState();
                }
            }
            
            
            // Throne destroyed!
            if (obj is Building_Throne) {
                Debug.Log("Throne destroyed!");
                NextState();
            }
            break;
        }
    }
    
    public static bool PlayerTryUseSidePassage(Vector3 playerPosition, out Vector3 newPlayerPosition)
    {
        if (active && GameHandler.overmapNode.IsDefending())
        {
            newPlayerPosition = Vector3.zero;
            return false;
        }
        else
        {
            newPlayerPosition = Vector3.zero;
            return false;
        }
    }

    /// <summary>
    /// Clears every dead gate first, then moves the phase one step and gives the tracked units new
    /// roam targets.
    /// </summary>
    static void NextState() {
        // Each bounds is read before DestroyBoxCollider, while the collider still exists, and the
        // graphs are updated only after every collider is gone, so the A* rescan no longer finds
        // them there.
        List<Bounds> bounds = new List<Bounds>();
        
        for (int i = 0; i < gates_1.Count; i++) {
            Building_Gate gate = (Building_Gate) gates_1[i];
            if (gate != null && gate.IsDead()) {
                bounds.Add(gate.GetBoxColliderBounds());
                gate.DestroyBoxCollider();
                // Nulling the slot stops later calls from clearing this gate a second time.
                gates_1[i] = null;
            }
        }
        
        for (int i = 0; i < gates_2.Count; i++) {
            Building_Gate gate = (Building_Gate) gates_2[i];
            if (gate != null && gate.IsDead()) {
                bounds.Add(gate.GetBoxColliderBounds());
                gate.DestroyBoxCollider();
                gates_2[i] = null;
            }
        }
        
        for (int i = 0; i < gates_3.Count; i++) {
            Building_Gate gate = (Building_Gate) gates_3[i];
            if (gate != null && gate.IsDead()) {
                bounds.Add(gate.GetBoxColliderBounds());
                gate.DestroyBoxCollider();
                gates_3[i] = null;
            }
        }
        
        // One graph update for each gate cleared above, limited to that gate's bounds.
        foreach (Bounds bound in bounds) {
            AstarPath.active.UpdateGraphs(bound);
        }
        
        Debug.Log("Siege State: " + state);
        switch (state) {
        case State.Outside:
            // Castle_1 goes from Outside to Inside; maps without an inner city go straight to
            // Courtyard. Each attacker then gets the new phase's attack area.
            if (NodeMapHasStateInside()) {
                state = State.Inside;
            } else {
                state = State.Courtyard;
            }
            foreach (Unit unit in attackerList) {
                unit.SetRoamPositionList(GetAttackerMoveToList(), true);
            }
            break;
        case State.Inside:
            state = State.Courtyard;
            foreach (Unit unit in attackerList) {
                unit.SetRoamPositionList(GetAttackerMoveToList(), true);
            }
            break;
        case State.Courtyard:
            state = State.ThroneRoom;
            foreach (Unit unit in attackerList) {
                unit.SetRoamPositionList(GetAttackerMoveToList(), true);
            }
            break;
        // A fall in ThroneRoom ends the siege; state stays ThroneRoom and only the flag changes.
        case State.ThroneRoom:
        case State.SiegeOver:
            siegeOver = true;
            // Move all units towards the innercity or courtyard
            List<Vector3> areaToGet = innerCityArea;
            if (!NodeMapHasStateInside()) {
                // No inner castle state for this node
                areaToGet = courtyardArea;
            }
            foreach (Unit unit in attackerList) {
                unit.SetRoamPositionList(areaToGet);
            }
            foreach (Unit unit in courtyardDefenderList) {
                unit.SetRoamPositionList(areaToGet);
            }
            foreach (Unit unit in innerCityDefenderList) {
                unit.SetRoamPositionList(areaToGet);
            }
            foreach (Unit unit in outerCityDefenderList) {
                unit.SetRoamPositionList(areaToGet);
            }
            break;
        }
        Debug.Log("Siege State: -> " + state);
    }
    
    /// <summary>
    /// Only Castle_1 has the Inside phase, the inner gates and the inner city areas.
    /// </summary>
    public static bool NodeMapHasStateInside() {
        return GameHandler.overmapNode.nodeMap == OvermapNode.NodeMap.Castle_1;
    }
    
    public static bool IsSiegeOver() {
        return siegeOver;
    }
    
    /// <summary>
    /// Called on First_Tick_Late to move from Init to Outside.
    /// </summary>
    public static void StateInitComplete() {
        state = State.Outside;
    }
    
    /// <summary>
    /// Picks the location whose defender count falls furthest below its share of totalMaxUnits.
    /// Example: Castle_1 in Outside with 20 max units gives targets of 2 courtyard, 12 inner and 6
    /// outer; with 1, 5 and 6 alive the gaps are 1, 7 and 0, so InnerCity is chosen.
    /// </summary>
    public static void GetDefenderSpawnInfo(int totalMaxUnits, out Location spawnLocation, out Vector3 spawnPosition, out List<Vector3> moveToArea) {
        int maxCourtyardUnits = Mathf.RoundToInt(totalMaxUnits * GetPercentageDefenders(Location.Courtyard));
        int maxInnerCityUnits = Mathf.RoundToInt(totalMaxUnits * GetPercentageDefenders(Location.InnerCity));
        int maxOuterCityUnits = Mathf.RoundToInt(totalMaxUnits * GetPercentageDefenders(Location.OuterCity));
        
        int differenceCourtyardUnits = maxCourtyardUnits - courtyardDefenderList.Count;
        // int.MinValue makes sure InnerCity can never win on maps without an inner city, where its
        // spawn list may not be set.
        int differenceInnerCityUnits = NodeMapHasStateInside() ? maxInnerCityUnits - innerCityDefenderList.Count : int.MinValue;
        int differenceOuterCityUnits = maxOuterCityUnits - outerCityDefenderList.Count;
        
        // Courtyard needs a strict lead over both others, so a tie at the top never goes to
        // Courtyard; a tie between InnerCity and OuterCity goes to OuterCity.
        if (differenceCourtyardUnits > differenceInnerCityUnits && differenceCourtyardUnits > differenceOuterCityUnits) {
            spawnLocation = Location.Courtyard;
        } else if (differenceInnerCityUnits > differenceOuterCityUnits) {
            spawnLocation = Location.InnerCity;
        } else {
            spawnLocation = Location.OuterCity;
        }
        
        List<Vector3> spawnPositionList = GetDefenderSpawnPositionList(spawnLocation);
        
        // Random.Range with int arguments excludes the upper bound, so the index stays within the
        // list; an empty spawn list would give index 0 and throw.
        spawnPosition = spawnPositionList[Random.Range(0, spawnPositionList.Count)];
        moveToArea = GetDefenderMoveToList(spawnLocation);
    }
    
    /// <summary>
    /// Callers pass the location GetDefenderSpawnInfo chose so that the counts stay right;
    /// ThroneRoom and any other value land in the courtyard list.
    /// </summary>
    public static void DefenderSpawned(Unit unit, Location location) {
        switch (location) {
        default:
        case Location.Courtyard: courtyardDefenderList.Add(unit); break;
        case Location.InnerCity: innerCityDefenderList.Add(unit); break;
        case Location.OuterCity: outerCityDefenderList.Add(unit); break;
        }
    }
    public static void AttackerSpawned(Unit unit) {
        attackerList.Add(unit);
    }

    /// <summary>
    /// Returns the share of the defender total wanted at a location for this map and phase;
    /// OuterCity has no case of its own and takes each table's default. Once the siege is over, all
    /// defenders are wanted in the courtyard.
    /// </summary>
    public static float GetPercentageDefenders(Location defenderLocation) {
        if (IsSiegeOver()) {
            switch (defenderLocation) {
            default:                    return 0f;
            case Location.InnerCity:    return 0f;
            case Location.Courtyard:    return 1f;
            case Location.ThroneRoom:   return 0f;
            }
        }
        
        // Maps not listed here use the Castle_1 tables.
        switch (GameHandler.overmapNode.nodeMap) {
        default:
        case OvermapNode.NodeMap.Castle_1:
            // Init, Outside and Inside have their own tables; ThroneRoom and SiegeOver use the
            // Courtyard table.
            switch (state) {
            case State.Init:
                switch (defenderLocation) {
                default:                 return 0.75f;
                case Location.InnerCity:  return 0.25f;
                case Location.Courtyard:  return 0.1f;
                case Location.ThroneRoom: return 0f;
                }
            case State.Outside:
                switch (defenderLocation) {
                default:                 return 0.3f;
                case Location.InnerCity:  return 0.6f;
                case Location.Courtyard:  return 0.1f;
                case Location.ThroneRoom: return 0f;
                }
            case State.Inside:
                switch (defenderLocation) {
                default:                 return 0.2f;
                case Location.InnerCity:  return 0.5f;
                case Location.Courtyard:  return 0.3f;
                case Location.ThroneRoom: return 0f;
                }
            default:
            case State.Courtyard:
                switch (defenderLocation) {
                default:                 return 0.1f;
                case Location.InnerCity:  return 0.2f;
                case Location.Courtyard:  return 0.7f;
                case Location.ThroneRoom: return 0f;
                }
            }
        case OvermapNode.NodeMap.Castle_Small:
        case OvermapNode.NodeMap.Castle_Small_2:
        case OvermapNode.NodeMap.Castle_Small_3:
        case OvermapNode.NodeMap.Castle_Final:
            // Same phase grouping as Castle_1, but with InnerCity held at 0 in every phase except
            // Inside.
            switch (state) {
            case State.Init:
                switch (defenderLocation) {
                default:                 return 0.75f;
                // The small maps have no inner city, so its target stays 0 and GetDefenderSpawnInfo
                // never chooses it there.
                case Location.InnerCity:  return 0f;
                case Location.Courtyard:  return 0.25f;
                case Location.ThroneRoom: return 0f;
                }
            case State.Outside:
                switch (defenderLocation) {
                default:                 return 0.5f;
                case Location.InnerCity:  return 0f;
                case Location.Courtyard:  return 0.5f;
                case Location.ThroneRoom: return 0f;
                }
            case State.Inside:
                switch (defenderLocation) {
                default:                 return 0.9f;
                case Location.InnerCity:  return 0.9f;
                case Location.Courtyard:  return 0.9f;
                case Location.ThroneRoom: return 0f;
                }
            default:
            case State.Courtyard:
                switch (defenderLocation) {
                default:                 return 0.2f;
                case Location.InnerCity:  return 0f;
                case Location.Courtyard:  return 0.8f;
                case Location.ThroneRoom: return 0f;
                }
            }
        }
    }
    
    /// <summary>
    /// ThroneRoom defenders spawn in the courtyard spawn area.
    /// </summary>
    public static List<Vector3> GetDefenderSpawnPositionList(Location location) {
        switch (location) {
        default: 
        case Location.ThroneRoom:
        case Location.Courtyard:     return defenderSpawnCourtyardArea;
        case Location.InnerCity:      return defenderSpawnInnerCityArea;
        case Location.OuterCity:      return defenderSpawnOuterCityArea;
        }
    }
    
    /// <summary>
    /// Once siegeOver is set, defenders from any location head to the courtyard attack area.
    /// </summary>
    public static List<Vector3> GetDefenderMoveToList(Location location) {
        if (IsSiegeOver()) {
            return courtyardAttackArea;
        }
        switch (location) {
        default:
        case Location.ThroneRoom:
        case Location.Courtyard:  return courtyardArea;
        case Location.InnerCity:  return innerCityArea;
        case Location.OuterCity:  return outerCityArea;
        }
    }

    /// <summary>
    /// Init and Outside both target the outer city; SiegeOver and any unlisted value use the
    /// courtyard attack area.
    /// </summary>
    public static List<Vector3> GetAttackerMoveToList() {
        if (IsSiegeOver()) {
            return courtyardAttackArea;
        }
        switch (state) {
        default:
        case State.SiegeOver:   return courtyardAttackArea;
        case State.ThroneRoom:  return throneRoomAttackArea;
        case State.Courtyard:   return courtyardAttackArea;
        case State.Inside:      return innerCityAttackArea;
        case State.Init: 
        case State.Outside:     return outerCityAttackArea;
        }
    }
    
    /// <summary>
    /// Attacking heroes start in the outer city; defending heroes start in the throne room.
    /// </summary>
    public static Location GetHeroStartingLocation(bool isAttacking) {
        if (isAttacking) {
            return Location.OuterCity;
        } else {
            return Location.ThroneRoom;
        }
    }

    /// <summary>
    /// Fixed trigger points for the hero's passage entrances; any location other than Courtyard
    /// gets the throne room point.
    /// </summary>
    public static Vector3 GetHeroSidePassagePosition(Location from)
    {
        switch (from) { 
            default:
            case Location.ThroneRoom:   return new Vector3(-167.7f, 1432.4f);
            case Location.Courtyard:    return new Vector3(-325.7f, 1136.4f);
        }
    }
    
    /// <summary>
    /// Teleports only when the hero is within 35 units of the passage point for heroLocation.
    /// Example: from ThroneRoom the hero moves to that point plus (-40, 0), which is 40 units away
    /// and outside the 35 radius, so the same point does not fire again, and heroLocation becomes
    /// Courtyard; from Courtyard it becomes OuterCity. Other locations return false.
    /// </summary>
    public static bool TryTeleportHeroThroughSidePassage(ref Location heroLocation, Hero hero) {
        Vector3 heroSidePassagePosFrom = GetHeroSidePassagePosition(heroLocation);
        if (Vector3.Distance(heroSidePassagePosFrom, hero.GetPosition()) < 35) {
            switch (heroLocation) {
            default:
                break;
            case Location.ThroneRoom:
                hero.TeleportTo(heroSidePassagePosFrom + new Vector3(-40, 0)); // Move away from trigger
                heroLocation = Location.Courtyard; // Switch
                return true;
            case Location.Courtyard:
                hero.TeleportTo(heroSidePassagePosFrom + new Vector3(-40, 0)); // Move away from trigger
                heroLocation = Location.OuterCity; // Switch
                return true;
            }
        }
        return false;
    }
}
