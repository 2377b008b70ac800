/*
 * Models a capture point on the map. The constructor registers the point in the shared
 * instanceList. It spawns four outpost tents at the corners of a square around pos, plus either a
 * central turret or a fire pit. It then hands each listed building the owner side and this point.
 * Once all points exist, SetupLinks turns each point's comma-separated sLinks text into link
 * objects, and Static_Update ticks every point each frame. When no inner building is left alive,
 * Update runs a two-second timer and then calls GetCaptured, which flips ownership, may rebuild
 * tents and broadcasts the capture.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using CodeMonkey.Utils;
using myNameSpace;

public class CapturePoint : ICapturePointLink {

    /// <summary>
    /// Shared registry of every constructed point. Init_Static must create it before any
    /// constructor runs, because the constructor adds to it without a null check.
    /// </summary>
    public static List<CapturePoint> instanceList;


    /// <summary>
    /// Plain construction data for a point: its position, its name, and the comma-separated link
    /// text that SetupLinks parses later.
    /// </summary>
    public class Info {
        public Vector3 pos;
        public string Name;
        public string links;
        public Info(Vector3 pos, string Name) {
            this.pos = pos;
            this.Name = Name;
            links = string.Empty;
        }
        public Info(Vector3 pos, string Name, string links) {
            this.pos = pos;
            this.Name = Name;
            this.links = links;
        }
    }

    public Vector3 pos;
    public bool enemyControlled;
    public string Name;
    public string sLinks;
    /// <summary>
    /// Filled only by SetupLinks. It may hold other CapturePoints or fixed-side CapturePointLink
    /// objects, and IsLinkedToOpponent compares this point's side against each one.
    /// </summary>
    public List<ICapturePointLink> links;
    public List<Building> innerBuildingList;
    public List<Vector3> roamPositions;
    /// <summary>
    /// True once every inner building reports dead. While it is set, Update counts captureTimer
    /// down toward GetCaptured.
    /// </summary>
    private bool allBuildingsDisabled;
    private float captureTimer;
    /// <summary>
    /// Set only when the fire pit variant is built instead of a turret. It stays null otherwise,
    /// which is why GetCaptured checks it first.
    /// </summary>
    private Effect_FirePit effectFirePit;
    /// <summary>
    /// Caches one defender spot per unit, so repeated calls from the same unit return the same
    /// spot.
    /// </summary>
    private Dictionary<Unit, Vector3> defenderPositionDic;

    public CapturePoint(Info info, bool isEnemy) {

        instanceList.Add(this);
        this.pos = info.pos;
        enemyControlled = isEnemy;
        this.Name = info.Name;
        sLinks = info.links;
        links = new List<ICapturePointLink>();
        innerBuildingList = new List<Building>();
        allBuildingsDisabled = false;
        defenderPositionDic = new Dictionary<Unit, Vector3>();
        
        // Half the side of the square holding the tents, so each tent sits at (±60, ±60) from pos.
        float buildingRadius = 60f;


        Transform building_Transform = Transform.Instantiate(GameHandler.pfBuilding_OutpostTent, pos + new Vector3(buildingRadius, buildingRadius), Quaternion.identity);
        innerBuildingList.Add(building_Transform.GetComponent<Building>());
        
        building_Transform = Transform.Instantiate(GameHandler.pfBuilding_OutpostTent, pos + new Vector3(buildingRadius, -buildingRadius), Quaternion.identity);
        innerBuildingList.Add(building_Transform.GetComponent<Building>());
        
        building_Transform = Transform.Instantiate(GameHandler.pfBuilding_OutpostTent, pos + new Vector3(-buildingRadius, buildingRadius), Quaternion.identity);
        // The two tents on the negative-x side are set to face right; the positive-x tents keep
        // their default facing.
        building_Transform.GetComponent<Building_OutpostTent>().SetDirRight(true);
        innerBuildingList.Add(building_Transform.GetComponent<Building>());
        
        building_Transform = Transform.Instantiate(GameHandler.pfBuilding_OutpostTent, pos + new Vector3(-buildingRadius, -buildingRadius), Quaternion.identity);
        building_Transform.GetComponent<Building_OutpostTent>().SetDirRight(true);
        innerBuildingList.Add(building_Transform.GetComponent<Building>());
        
        // Only the turret is added to innerBuildingList. The fire pit is a separate object that
        // takes no part in NeedsDefending or the capture check.
        if (GameHandler.overmapNode.ShouldBuildCapturePointTurret()) {
            // Turret
            Transform towerTransform = Transform.Instantiate(GameHandler.pfBuilding_Turret, pos, Quaternion.identity);
            innerBuildingList.Add(towerTransform.GetComponent<Building>());
        } else {
            // Fire Pit
            Transform dumbBuilding = Transform.Instantiate(SpriteHolder.instance.t_pfBuildingDumb_FirePit, pos, Quaternion.identity);
            effectFirePit = dumbBuilding.Find("ParticleContainer").GetComponent<Effect_FirePit>();
        }
        

        // Every listed building gets the owner side and a back-reference to this point.
        foreach(Building inner in innerBuildingList) {
            inner.Setup(enemyControlled);
            inner.SetCapturePoint(this);
        }
    }

    public static void Init_Static() {
        instanceList = new List<CapturePoint>();
    }

    /// <summary>
    /// Must run after all points are constructed, because name lookups only see points already in
    /// instanceList. For each token, "HA" adds a link whose side is the opposite of IsAttacking,
    /// and "HD" adds one equal to it. Any other token links to every other point with exactly that
    /// Name, so an unmatched name adds nothing and a duplicated name adds several links.
    /// </summary>
    public static void SetupLinks() {
        foreach (CapturePoint item in instanceList) {
            
            // Set Links
            string[] split = MyUtils.SplitString(item.sLinks, ",");
            foreach (string linkStr in split) {
                switch (linkStr) {
                    // Harder Faction
                    case "HA": bool valueA = !GameHandler.overmapNode.IsAttacking(); item.AddLink(new CapturePointLink(valueA)); break;
                    // Defender Faction
                    case "HD": bool valueD = GameHandler.overmapNode.IsAttacking(); item.AddLink(new CapturePointLink(valueD)); break;
                    // Default: try to link to specific CapturePoint by name
                    default:
                        for (int i=0; i<instanceList.Count; i++) {
                            if (instanceList[i] == item) continue; // Can't link with yourself
                            if (instanceList[i].Name == linkStr) item.AddLink(instanceList[i]);
                        }
                    break;
                }
            }
        }
    }

    private void AddLink(ICapturePointLink capturePointLink) {
        links.Add(capturePointLink);
    }

    /// <summary>
    /// True when any link's side differs from this point's. For example, an enemy-held point with
    /// an "HD" link while not attacking has a link side of false, so it returns true. A point with
    /// no links returns false.
    /// </summary>
    public bool IsLinkedToOpponent() {
        bool isEnemy = IsEnemy();
        foreach (ICapturePointLink link in links) {
            if (link.IsEnemy() != isEnemy) return true;
        }
        return false;
    }

    /// <summary>
    /// Returns true as soon as a turret is below 70% health, or after the loop if at least one
    /// building is dead. A turret at 0.69 health returns true even when nothing has died.
    /// </summary>
    public bool NeedsDefending() {
        int deadCount = 0;
        foreach (Building building in innerBuildingList) {
            // Damaged Turret
            if (building is Building_Turret && building.GetHealthRatio() < 0.7f) return true;
            if (building.IsDead()) deadCount++;
        }
        
        if (deadCount >= 1) return true;

        return false;
    }

    /// <summary>
    /// Keeps the caller's list itself rather than a copy, and removes from it every position within
    /// 70 units of pos. The index steps back after each removal so the element shifted into that
    /// slot is still checked.
    /// </summary>
    public void SetRoamPositions(List<Vector3> roamPositions) {
        this.roamPositions = roamPositions;
        
        // Check for positions too close to CapturePoint
        for (int i=0; i<roamPositions.Count; i++) {
            if (Vector3.Distance(pos, roamPositions[i]) < 70f) {
                roamPositions.RemoveAt(i);
                i--;
            }
        }
    }

    public static void Static_Update() {
        foreach (CapturePoint item in instanceList) {
            item.Update();
        }
    }

    /// <summary>
    /// Counts down only while all buildings are down. GetCaptured clears the flag, so each timer
    /// leads to a single capture.
    /// </summary>
    public void Update() {
        if (allBuildingsDisabled) {
            captureTimer -= Time.deltaTime;
            if (captureTimer <= 0f) {
                GetCaptured();
            }
        }
    }

    public bool IsEnemy() {
        return enemyControlled;
    }

    /// <summary>
    /// On a first request it prefers roam spots within 130 units of pos, falling back to any spot
    /// when none is that close; later requests pick from all spots. roamPositions must be set and
    /// non-empty, since Random.Range(0, 0) returns 0 and indexing an empty list throws.
    /// </summary>
    public Vector3 GetRoamPosition(Unit unit, bool firstRequest) {
        if (firstRequest) {
            List<Vector3> closePositions = new List<Vector3>();
            foreach (Vector3 pos in roamPositions) {
                if (Vector3.Distance(this.pos, pos) < 130f) closePositions.Add(pos);
            }
            if (closePositions.Count == 0) return roamPositions[Random.Range(0, roamPositions.Count)];
            return closePositions[Random.Range(0, closePositions.Count)];
        } else {
            return roamPositions[Random.Range(0, roamPositions.Count)];
        }
    }

    /// <summary>
    /// On a unit's first call it picks a random direction at a distance of 45 to 65 from pos, then
    /// reuses that spot. For example, direction (0.6, 0.8) times 50 gives pos + (30, 40).
    /// </summary>
    public Vector3 GetDefenderPosition(Unit unit) {
        Vector3 defenderPosition = GetPosition();
        if (!defenderPositionDic.TryGetValue(unit, out defenderPosition)) {
            defenderPosition = pos + new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f)).normalized * Random.Range(45f, 65f);
            defenderPositionDic[unit] = defenderPosition;
        }
        return defenderPosition;
    }

    public Vector3 GetPosition() {
        return pos;
    }

    public void BuildingDemolished(Building building) {
    }

    /// <summary>
    /// Ignores which building was passed and rechecks the whole list. The two-second capture timer
    /// starts only when no inner building is alive; otherwise the flag is cleared.
    /// </summary>
    public void BuildingDisabled(Building building) {
        allBuildingsDisabled = true;
        foreach (Building inner in innerBuildingList) {
            if (!inner.IsDead()) {
                allBuildingsDisabled = false;
                break;
            }
        }
        if (allBuildingsDisabled) {
            captureTimer = 2f;
            // All Buildings Disabled / Destroyed
        }
    }

    /// <summary>
    /// Flips ownership and clears the disabled flag so that Update stops calling this method.
    /// Turrets are skipped in the rebuild, and on Village and Outpost maps nothing is rebuilt at
    /// all. A fire pit, if present, is marked dead, and both event channels are told this point was
    /// taken.
    /// </summary>
    public void GetCaptured() {
        enemyControlled = !enemyControlled;
        allBuildingsDisabled = false;
        
        if (GameHandler.overmapNode.type != OvermapNode.Type.Village && GameHandler.overmapNode.type != OvermapNode.Type.Outpost) {
            // Rebuild Buildings
            foreach (Building inner in innerBuildingList) {
                if (inner is Building_Turret) continue;
                inner.Rebuild(enemyControlled);
            }
        }
        if (effectFirePit != null) effectFirePit.dead = true;

        Event_Speaker.Broadcast(Event_Trigger.CapturePointTaken, this);
        Scenario_Event.Trigger(Scenario_Event.TriggerType.CapturePoint_Taken, this, false);
    }

    private Building_Spawner BuildSpawner(Vector3 pos) {
        Transform buildingSpawnerT = Transform.Instantiate(GameHandler.pfBuilding_Spawner, pos, Quaternion.identity);
        Building_Spawner buildingSpawner = buildingSpawnerT.GetComponent<Building_Spawner>();
        
        return buildingSpawner;
    }

}
