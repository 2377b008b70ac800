/*
 * Runs one side's army in a multiplayer lobby map: it keeps squads, wilderness units and
 * per-capture-point unit lists, and spawns waves of units on a timer. The constructor builds spawn
 * offsets, unit caps and unit-type ratios. After that, Update counts down the wave timer and calls
 * SpawnWildernessUnits, while Event_Callback keeps the lists in step with deaths and recomputes
 * caps. Squad caps and the per-capture-point cap both come from unitsMax. The squad caps are set
 * first, because CalculateUnitsMaxPerCapturePoint subtracts them.
 */
using System.Collections.Generic;
using UnityEngine;
using myNameSpace;

// Used for Multiplayer only
public class Headquarters_Multiplayer_Lobby : IHeadquarters {

    private Vector3 position;
    private bool m_isEnemy;

    /// <summary>
    /// Offsets added to position when placing spawned units, not world positions.
    /// </summary>
    private List<Vector3> spawnPositionList;
    private List<Vector3> idlePositionList;
    public List<Squad> squadList;
    private int nextSpawnPosition;
    
    private List<Unit> wildernessUnitList;
    /// <summary>
    /// One unit list per capture point, keyed by every CapturePoint instance that exists when the
    /// constructor runs.
    /// </summary>
    private Dictionary<CapturePoint, List<Unit>> unitDic;
    private List<Unit> unitIdleList;
    /// <summary>
    /// Share of each unit type, passed to GameHandler.GetNextSpawnType when choosing what to spawn
    /// next.
    /// </summary>
    private Dictionary<Unit.Type, float> dicUnitRatio;

    private int spawnedAmount = 0;
    private int unitsMax = 0;
    private int unitsMaxPerCapturePoint = 0;
    private int unitsPerSpawnWave = 0;
    /// <summary>
    /// Index into squadList for the next GetHeroSquad call.
    /// </summary>
    private int heroSquad = 0;

    private float timerSinceStart = 0f;
    private float capturePointDefendersSpawnTimer = 0;
    /// <summary>
    /// Base wave interval in seconds; Update shortens it depending on how many units are alive.
    /// </summary>
    private float capturePointDefendersSpawnTimerMax = 0;

    public Headquarters_Multiplayer_Lobby(Headquarters.Info info, bool isEnemy) {
        Headquarters.AddInstance(this);
        Event_Speaker.Add_Listener(Event_Callback, "Headquarters");
        position = info.position;
        m_isEnemy = isEnemy;

        spawnPositionList = new List<Vector3>();
        
        // 12 steps on each side give 24 offsets along x: +20, -20, +50, -50, up to +350 and -350.
        int length = 12;
        for(int i=0; i<length; i++) {
            spawnPositionList.Add(new Vector3(20+30*i,0));
            spawnPositionList.Add(new Vector3(-20-30*i,0));
        }
        
        unitsMax = GameHandler.overmapNode.GetUnitsMaxAtOnce(IsEnemy());
        unitsPerSpawnWave = GameHandler.overmapNode.GetUnitsToSpawnPerWave(IsEnemy());
        heroSquad = 0;
        
        nextSpawnPosition = 0;

        squadList = new List<Squad>();
        wildernessUnitList = new List<Unit>();
        unitDic = new Dictionary<CapturePoint, List<Unit>>();
        unitIdleList = new List<Unit>();
        foreach (CapturePoint c in CapturePoint.instanceList) {
            unitDic[c] = new List<Unit>();
        }
        
        dicUnitRatio = new Dictionary<Unit.Type, float>();
        // Enemy and player sides use different sets of three unit types.
        List<Unit.Type> types = IsEnemy()? new List<Unit.Type>{Unit.Type.Minion, Unit.Type.Arrow, Unit.Type.Shielder} :
            new List<Unit.Type>{Unit.Type.FMinion, Unit.Type.FArrow, Unit.Type.FShielder};
        // With three types each one gets 1/3. The ContainsKey guard adds the shares together, so a
        // type listed twice would get a larger share.
        float ratio = 1f / types.Count;
        foreach (Unit.Type t in types) {
            if (!dicUnitRatio.ContainsKey(t)) {
                dicUnitRatio[t] = 0;
            }
            dicUnitRatio[t] += ratio;
        }

        capturePointDefendersSpawnTimerMax = 7f;
        // The timer starts full, so the first timed wave comes 7 seconds after the first Update.
        capturePointDefendersSpawnTimer = capturePointDefendersSpawnTimerMax;
    }

    private void Event_Callback(Event_Trigger trigger, object obj) {
        switch (trigger) {
        case Event_Trigger.First_Tick:
            // Per-point caps are calculated here rather than in the constructor.
            CalculateUnitsMaxPerCapturePoint();
            spawnedAmount = -9999;
            if (Multiplayer.CanSpawnUnits()) {
                SpawnWildernessUnits();
            }
            Window_Info.RefreshReinforcementAmount();
            break;
        case Event_Trigger.UnitDied:
            Unit unit = (Unit) obj;
            // A dead unit is removed from every list it could be in, so later assignment lookups
            // never return it.
            wildernessUnitList.Remove(unit);
            unitIdleList.Remove(unit);
            foreach (CapturePoint c in CapturePoint.instanceList) {
                unitDic[c].Remove(unit);
            }
            break;
        case Event_Trigger.CapturePointTaken:
            // Taking a point can change which points are linked to the opponent, and that changes
            // the divisor used for the per-point cap.
            CalculateUnitsMaxPerCapturePoint();
            break;
        }
    }

    // ------------------------------------------
    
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
    /// Feeds the side's remaining soldiers plus its alive units into the cap formula. The cap is
    /// only ever raised, never lowered, and the per-point cap is redone when it rises.
    /// </summary>
    public void ReCalculateUnitsMax() {
        int soldierAmount = GameHandler.mapArmiesFighting.GetSoldierAmount(IsEnemy()) 
                          + GameHandler.GetAliveUnitCount(IsEnemy());
        int newUnitsMax = GameHandler.overmapNode.GetUnitsMaxAtOnce(soldierAmount);
        if (newUnitsMax > unitsMax) {
            Debug.Log("Updated units max: "+unitsMax+" -> "+newUnitsMax);
            unitsMax = newUnitsMax;
            unitsPerSpawnWave = GameHandler.overmapNode.GetUnitsToSpawnPerWave(soldierAmount);
            CalculateUnitsMaxPerCapturePoint();
        }
    }

    /// <summary>
    /// Takes the squad caps out of unitsMax and splits the rest across this side's points that are
    /// linked to the opponent. For example, unitsMax 40 with squad caps 10 and 8 leaves 22, which
    /// gives 11 each over two linked points. If no point is linked, the divisor becomes 1 so it
    /// never divides by zero. The result is negative if the squad caps add up to more than
    /// unitsMax.
    /// </summary>
    private void CalculateUnitsMaxPerCapturePoint() {
        int capturePointsWithLink = 0;
        foreach (CapturePoint c in CapturePoint.instanceList) {
            if (c.IsEnemy() == IsEnemy() && c.IsLinkedToOpponent()) {
                capturePointsWithLink++;
            }
        }
        if (capturePointsWithLink == 0) capturePointsWithLink = 1;
        int unitsLeftMax = unitsMax;
        foreach (Squad s in squadList) {
            unitsLeftMax -= s.GetSquadMaxAmount();
        }
        unitsMaxPerCapturePoint = unitsLeftMax / capturePointsWithLink;
    }

    private void SetMaxUnitsPerSquad(int unitsMaxSquad, int remaining) {
        foreach (Squad squad in squadList) {
            squad.SetSquadMaxAmount(unitsMaxSquad);
        }

        if (squadList.Count > 0) {
            // The remainder from the even split goes to the last squad, so the caps add up to
            // exactly unitsMax.
            squadList[squadList.Count - 1].SetSquadMaxAmount(unitsMaxSquad + remaining);
        }
        CalculateUnitsMaxPerCapturePoint();
    }
    
    private void CalculateMaxUnitsPerHeroSquad(int unitsMax) {
        // When there are fewer than 5 units per squad, the cap is split evenly. For example, 13
        // across 3 squads gives 4, 4 and 5.
        if (unitsMax < squadList.Count * 5) {
            int unitsMaxPerSquad = unitsMax / squadList.Count;
            int remaining = unitsMax - squadList.Count * unitsMaxPerSquad;
            SetMaxUnitsPerSquad(unitsMaxPerSquad, remaining);
        }
        else {
            // Otherwise, each hero squad starts at its hero's cap and other squads start at 0.
            List<int> unitsMaxList = new List<int>();
            foreach (Squad s in squadList) {
                if (s.IsHeroSquad()) {
                    unitsMaxList.Add(s.GetHero().GetSquadUnitMaxAmount());
                }
                else {
                    unitsMaxList.Add(0);
                }
            }
            int totalUnitMax = 0;
            foreach (int i in unitsMaxList) {
                totalUnitMax += i;
            }

            int first = 0;
            // Trims the caps round-robin, one at a time, never taking any below 5, until the total
            // fits. For example, with unitsMax 15 and caps [10, 8], the trims go 9 then 7 then 8,
            // giving [8, 7]. This branch needs unitsMax to be at least 5 per squad, so trimming to
            // 5 always fits and the loop ends.
            while (totalUnitMax > unitsMax) {
                if (unitsMaxList[first] > 5) {
                    unitsMaxList[first]--;
                    totalUnitMax--;
                }
                first = (first + 1) % unitsMaxList.Count;
            }
            
            for (int i = 0; i < squadList.Count; i++) {
                squadList[i].SetSquadMaxAmount(unitsMaxList[i]);
            }
            CalculateUnitsMaxPerCapturePoint();
        }
    }

    public Vector3 GetPosition() {
        return position;
    }
    
    public List<Vector3> GetWildernessRoamPositionList() {
        return MapAreas.specialAreasDic["RoamPositions"];
    }

    public Vector3 GetWildernessPosition(Unit unit) {
        IHeadquarters oppositeHeadquarters = Headquarters.GetHeadquarters(!IsEnemy());
        // factor becomes the sign of the opponent's y minus the unit's y. For example, with
        // opponent y 500 and unit y 120, factor is 1, so the result keeps the unit's x at y 400,
        // which is 100 short of the opponent on the unit's side.
        float factor = oppositeHeadquarters.GetPosition().y - unit.GetPosition().y;
        factor /= Mathf.Abs(factor);
        return new Vector3(unit.GetPosition().x,
            oppositeHeadquarters.GetPosition().y - factor * 100f);
    }
    
    private void SpawnWildernessUnits() {
        // The count is checked both before and during the wave. It can pass unitsMax by one,
        // because the check runs only after each add.
        if (wildernessUnitList.Count > unitsMax) {
            return;
        }

        if (GameHandler.mapArmiesFighting.GetSoldierAmount(IsEnemy()) <= 0) {
            return;
        }
        
        for (int i=0; i<unitsPerSpawnWave; i++) {
            Unit.Type type = GameHandler.GetNextSpawnType(wildernessUnitList, dicUnitRatio);
            int level = GameHandler.GetNextSpawnLevel(type);
            Unit unit = GameHandler.SpawnUnit(type, GetSquadSpawnPosition(), Unit.BehaviourType.Wilderness, level);
            unit.DestroySquadIcon();
            wildernessUnitList.Add(unit);

            // Reports each spawn to the army tracker, then checks it again. Running out of
            // soldiers broadcasts Army_Depleted and ends the wave.
            GameHandler.mapArmiesFighting.UnitSpawned(IsEnemy());
            if (GameHandler.mapArmiesFighting.GetSoldierAmount(IsEnemy()) <= 0) {
                Event_Speaker.Broadcast(Event_Trigger.Army_Depleted);
                return;
            }
            if (wildernessUnitList.Count > unitsMax) {
                return;
            }
        }
    }
    
    private void ReassignUnitsToSquads() {
        foreach (Squad s in squadList) {
            if (!s.NeedsUnits()) {
                continue;
            }
            CapturePoint closestCapturePoint = null;
            foreach (CapturePoint c in CapturePoint.instanceList) {
                if(c.IsEnemy() == IsEnemy() && unitDic[c].Count > 0) {
                    if (closestCapturePoint == null) {
                        closestCapturePoint = c;
                    } else if (Vector3.Distance(s.GetPosition(), c.GetPosition())
                               < Vector3.Distance(s.GetPosition(), closestCapturePoint.GetPosition())) {
                        closestCapturePoint = c;
                    }
                }
            }
            if (closestCapturePoint != null) {
                while (s.NeedsUnits() && unitDic[closestCapturePoint].Count > 0) {
                    Unit u = unitDic[closestCapturePoint][0];
                    unitDic[closestCapturePoint].Remove(u);
                    s.ReceiveReassignedUnit(u);
                }
            }
            else {
                while (s.NeedsUnits() && unitIdleList.Count > 0) {
                    Unit u = unitIdleList[0];
                    unitIdleList.Remove(u);
                    s.ReceiveReassignedUnit(u);
                }
            }
        }
    }
    
    private void ReassignUnitsToCapturePoints() {
        foreach (CapturePoint c in CapturePoint.instanceList) {
            if (c.IsEnemy() == IsEnemy()) {
                CapturePoint closestCapturePoint = null;
                for(int i=0; i<CapturePoint.instanceList.Count; i++) {
                    CapturePoint c2 = CapturePoint.instanceList[i];
                    if (c == c2) {
                        continue;
                    }
                    if (c2.IsEnemy() == IsEnemy()) {
                        if (closestCapturePoint == null) {
                            closestCapturePoint = c2;
                        } else if (Vector3.Distance(c.GetPosition(), c2.GetPosition())
                                   < Vector3.Distance(c.GetPosition(), closestCapturePoint.GetPosition())) {
                            closestCapturePoint = c2;
                        }
                    }
                }
                if (closestCapturePoint != null) {
                    while (unitDic[c].Count < unitsMaxPerCapturePoint && unitDic[closestCapturePoint].Count > 0) {
                        Unit u = unitDic[closestCapturePoint][0];
                        unitDic[closestCapturePoint].Remove(u);
                        unitDic[c].Add(u);
                    }
                } else {
                    while (unitDic[c].Count < unitsMaxPerCapturePoint && unitIdleList.Count > 0) {
                        Unit u = unitIdleList[0];
                        unitIdleList.Remove(u);
                        unitDic[c].Add(u);
                    }
                }
            }
        }
    }

    public Vector3 GetSquadSpawnPosition() {
        // The modulo cycles through the 24 offsets. Update resets the index, so each wave starts
        // at the front of the freshly shuffled list.
        Vector3 pos = position + spawnPositionList[nextSpawnPosition % spawnPositionList.Count];
        nextSpawnPosition++;
        return pos;
    }
    
    public Vector3 GetHeroSpawnPosition() {
        return position;
    }
    
    public void AddSquad(Squad squad) {
        squadList.Add(squad);
        squad.SetHeadquarters(this);
    }
    
    public Squad GetHeroSquad() {
        // Hands out squads in turn and wraps around. It needs at least one squad, or the index is
        // out of range.
        Squad s = squadList[heroSquad];
        heroSquad = (heroSquad + 1) % squadList.Count;
        return s;
    }

    public bool IsEnemy() {
        return m_isEnemy;
    }

    public Vector3 GetRoamPosition(Unit unit, bool firstRequest) {
        CapturePoint c = GetCapturePointFromUnit(unit);
        if (c == null) {
            // Units that are not assigned to a capture point get a random idle position. This
            // needs SetIdlePositionList to have supplied a non-empty list first. Random.Range with
            // ints never returns the upper bound.
            return idlePositionList[Random.Range(0, idlePositionList.Count)];
        }
        return c.GetRoamPosition(unit, firstRequest);
    }

    public Vector3 GetDefenderPosition(Unit unit) {
        CapturePoint c = GetCapturePointFromUnit(unit);
        if (c == null) {
            return idlePositionList[Random.Range(0, idlePositionList.Count)];
        }
        return c.GetDefenderPosition(unit);
    }

    private CapturePoint GetCapturePointFromUnit(Unit unit) {
        // Returns the first point whose list contains the unit, or null if none does.
        foreach(CapturePoint c in unitDic.Keys) {
            if (unitDic[c].IndexOf(unit)!=-1) {
                return c;
            }
        }
        return null;
    }
    
    public List<CapturePoint> GetCapturePointList() {
        List<CapturePoint> list = new List<CapturePoint>();
        foreach(CapturePoint c in CapturePoint.instanceList) {
            if(c.IsEnemy() == IsEnemy()) {
                list.Add(c);
            }
        }

        return list;
    }
    
    private List<CapturePoint> GetCapturePointListLinkedToOpponent() {
        List<CapturePoint> list = new List<CapturePoint>();
        foreach(CapturePoint c in CapturePoint.instanceList) {
            if(c.IsEnemy() == IsEnemy() && c.IsLinkedToOpponent()) {
                list.Add(c);
            }
        }

        return list;
    }

    public void Update() {
        timerSinceStart += Time.deltaTime;
        
        capturePointDefendersSpawnTimer -= Time.deltaTime;
        if (capturePointDefendersSpawnTimer <= 0) {
            float defendersSpawnWaveTimer = capturePointDefendersSpawnTimerMax;
            // The enemy keeps the full interval for its first 20 seconds, and any side already at
            // unitsMax alive units keeps it too.
            if (!IsEnemy() || (IsEnemy() && timerSinceStart > 20f)) {
                if (GameHandler.GetAliveUnitCount(IsEnemy()) < unitsMax) {
                    // The interval scales with the alive count over unitsMax, with a floor of one
                    // unit. For example, 7 * 10/30 gives about 2.33 seconds, or 3.5 for the enemy.
                    // With 0 alive, 7/30 is clamped up to 1 second.
                    defendersSpawnWaveTimer = capturePointDefendersSpawnTimerMax *
                                              (Mathf.Max(1, GameHandler.GetAliveUnitCount(IsEnemy())) / (1f * unitsMax));
                    if (IsEnemy()) {
                        defendersSpawnWaveTimer *= 1.5f;
                    }
                    if (defendersSpawnWaveTimer > capturePointDefendersSpawnTimerMax)
                        defendersSpawnWaveTimer = capturePointDefendersSpawnTimerMax;
                    if (defendersSpawnWaveTimer < 1f)
                        defendersSpawnWaveTimer = 1f;
                }
            }
            // The interval is added rather than assigned, so any time past zero carries over to
            // the next wave.
            capturePointDefendersSpawnTimer += defendersSpawnWaveTimer;
            nextSpawnPosition = 0;
            spawnedAmount = 0;
            // The timer and index are still reset when the map is over, but nothing spawns.
            if (GameHandler.IsMapOver()) {
                return;
            }
            if (Multiplayer.CanSpawnUnits()) {
                ShuffleSpawnPositionList();
                SpawnWildernessUnits();
                Window_Info.RefreshReinforcementAmount();
            }
            nextSpawnPosition = 0;
        }
    }

    private void ShuffleSpawnPositionList() {
        // Swaps each slot with a random slot anywhere in the list.
        for (int i = 0; i < spawnPositionList.Count; i++) {
            int random = Random.Range(0, spawnPositionList.Count);
            if (random == i) continue;
            Vector3 origin = spawnPositionList[random];
            spawnPositionList[random] = spawnPositionList[i];
            spawnPositionList[i] = origin;
        }
    }

    public void RefreshSquadUnits(int unitxMax) {
        if (!IsEnemy()) { // Player army
            // The player side splits unitsMax evenly, with the remainder going to the last squad.
            // For example, 23 across 3 squads gives 7, 7 and 9. Max(1, …) keeps the division safe
            // when there are no squads.
            int squads = Mathf.Max(1, squadList.Count);
            int unitsMaxSquad = unitsMax / squads;
            int remaining = unitsMax - squads * unitsMaxSquad;
            SetMaxUnitsPerSquad(unitsMaxSquad, remaining);
        }
        else { // Enemy AI
            // The enemy side instead sizes squads by their heroes' caps.
            CalculateMaxUnitsPerHeroSquad(unitsMax);
        }
    }
}
