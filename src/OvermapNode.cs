/*
 * Models one overmap location as an object that an outside loop drives by calling Update. Update
 * dispatches per-type routines for soldier spawning, gold generation, convoys, roamers, repairs
 * and reinforcement requests, and each routine counts down a private timer with Overmap.deltaTime.
 * Level-dependent limits come from overmapNodeInfo: SetOvermapNodeInfo and SetOvermapUpgradeLevel
 * both run SetupOvermapNodeInfo, which derives the gold and army limits and then recomputes convoy
 * and roamer sizes. Team and soldiers live in overmapNodeArmyHolder, so IsEnemy and GetArmy read
 * through it. Save and the string constructor share one field order joined by a separator, and
 * references to other overmap objects are resolved later in a SaveLoad.LinkReferences callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using myNameSpace;

/// <summary>
/// Battle-facing values such as turret, gate and convoy stats are picked from difficulty.
/// GetUnitTypeSpawnLevelArr combines difficulty with region counts to choose enemy unit levels.
/// </summary>
public class OvermapNode {

    /// <summary>
    /// IsTemporaryNode treats Wilderness and Convoy as temporary. Update only handles Castle,
    /// Outpost, Village, Hideout, Convoy and Wilderness, so Tutorial, Multiplayer_Defense and Empty
    /// nodes do nothing there.
    /// </summary>
    public enum Type {
        Hideout,

        Castle,
        Village,
        Outpost,
        Wilderness,
        Convoy,

        Tutorial,

        Multiplayer_Defense, // Multiplayer - Defending Castle

        Empty
    }

    /// <summary>
    /// SetupNodeMap appends each name to "Maps/pfMap_" to find the prefab, and the value is saved
    /// and loaded by name. Renaming a value therefore changes both the prefab path and what older
    /// saves parse to.
    /// </summary>
    public enum NodeMap {
        Village_1,
        Castle_1,

        Castle_Small,
        Castle_Small_2,
        Castle_Small_3,

        Outpost_1,
        Convoy_1,
        Wilderness_1,

        Wilderness_Small,
        Wilderness_Medium,
        Wilderness_Large,

        Tutorial,

        Village_Tutorial,

        Nodes_2_1,
        Nodes_2_2,
        Nodes_2_3,
        Nodes_3_1,
        Nodes_3_2,
        Nodes_4_1,
        Nodes_4_2,
        Nodes_4_3,
        Nodes_4_4,
        Nodes_5_1,

        Castle_Final, // Open world - Finished Map Castle

        Multiplayer_Defense_1,
        Multiplayer_Defense_2,
        Multiplayer_Defense_3,

        Challenge_Bleeding,
        Challenge_ArcherSurround,
        Challenge_ProvideSupport,
        Challenge_SuperSelf
    }

    /// <summary>
    /// SetRandomEnvironment picks one of these with equal chance. SetupOvermapNodeInfo overwrites
    /// it from overmapNodeInfo, and Save does not store it.
    /// </summary>
    public enum Environment {
        Grass,
        Desert,
        Volcano,
    }

    /// <summary>
    /// Castles keep up to this many roamers out at once, and friendly castles one more.
    /// CalculateRoamerArmySize divides armySoldierAmountMax by this value.
    /// </summary>
    public int maxRoamerAmount = 2;
    public int roamerArmySize = 20;
    /// <summary>
    /// Unscaled roamer size. UpgradeRoamerSize multiplies this rather than roamerArmySize, so
    /// repeated upgrades do not compound.
    /// </summary>
    public int roamerArmySizeBase = 20;
    /// <summary>
    /// Both convoy values are replaced by CalculateConvoySize whenever the army or gold limits
    /// change, so these defaults only hold until then.
    /// </summary>
    public int convoyGoldAmount = 30;
    public int convoyArmySize = 20;









    /// <summary>
    /// Only gates a debug log in RoamerReinforced.
    /// </summary>
    public bool TESTING;
    /// <summary>
    /// SetupOvermapNodeInfo does nothing while this is null, which leaves the limits as they were
    /// set elsewhere.
    /// </summary>
    public OvermapNode_Info overmapNodeInfo; // MAIN BASE OF INFORMATION THIS NODE HAS

    /// <summary>
    /// Index into the per-level values of overmapNodeInfo. Changes should go through
    /// SetOvermapUpgradeLevel so that the derived limits follow.
    /// </summary>
    public int upgradeLevel = 0;

    public Type type;
    public Environment environment;
    public Region region;
    public Vector2 position;

    /// <summary>
    /// Taken from overmapNodeInfo for the current upgrade level. The turret, gate and health
    /// getters below treat any value outside 0 to 4 as 0.
    /// </summary>
    public int difficulty;

    public NodeMap nodeMap;
    /// <summary>
    /// Set by SetupNodeMap; the fields below are copied out of this prefab's Info child.
    /// </summary>
    public Transform mapPrefab;
    // Information contained within MapPrefab
    public List<CapturePoint.Info> capturePointInfoList;
    public List<ExtraCapturePoint.Info> extraCapturePointInfoList;
    public Headquarters.Info hqInfoAttacker;
    public Headquarters.Info hqInfoDefender;
    public Vector3 playerStartPosition_Attack;
    public Vector3 playerStartPosition_Defend;
    /// <summary>
    /// Corners of the battle map area, read from the prefab's MapAreas_Min and MapAreas_Max
    /// children.
    /// </summary>
    public Vector2 mapAreasMin;
    public Vector2 mapAreasMax;

    /// <summary>
    /// Owns the army and the team. When this is null, IsEnemy reports true and GetArmy returns
    /// null, so the soldier methods need it set first.
    /// </summary>
    public Overmap_NodeArmyHolder overmapNodeArmyHolder;

    /// <summary>
    /// goldAmountMin is the floor that convoys leave behind, and goldAmountMax is the cap for
    /// HandleGoldGeneration. Only the max scales with upgradeLevel.
    /// </summary>
    public int goldAmount;
    public int goldAmountMin;
    public int goldAmountMax;

    /// <summary>
    /// Garrison bounds: convoys, roamers and decay work against the min, and spawning stops at the
    /// max. armySoldierAmountMaxBase is the unscaled max that UpgradeGarrisonSize multiplies.
    /// </summary>
    public int armySoldierAmountMin;
    public int armySoldierAmountMax;
    public int armySoldierAmountMaxBase;

    /// <summary>
    /// Roamers spawned from this node. HandleRoamerSpawn compares the count with maxRoamerAmount,
    /// and RemoveRoamer or RoamerDead take entries out.
    /// </summary>
    public List<Overmap_Roamer> roamerList;
    /// <summary>
    /// OvermapBattleOver casts this to Overmap_Convoy for Convoy nodes, and NodeRaided passes raids
    /// on to it.
    /// </summary>
    public IOvermapUnit overmapUnit; // Merchant Convoy/Wilderness node

    /// <summary>
    /// When true, the friendly side of a fight here may request roamer reinforcements. The enemy
    /// side requests without it.
    /// </summary>
    public bool playerRequestReinforcements;

    public List<Hero_Info> nodeHeroList; // For player to recruit


    public List<Hero_Recruit_Info> heroRecruitInfoList; // For player to get characters









    // SPAWN
    public OvermapNode() {
        // The lists start empty so SetupNodeMap can append capture points and SetupOvermapNodeInfo
        // can append recruits without null checks.
        capturePointInfoList = new List<CapturePoint.Info>();
        extraCapturePointInfoList = new List<ExtraCapturePoint.Info>();
        roamerList = new List<Overmap_Roamer>();
        nodeHeroList = new List<Hero_Info>();
        heroRecruitInfoList = new List<Hero_Recruit_Info>();

        dead = false;
    }
    /// <summary>
    /// Rebuilds a node from a Save string in several steps. It splits the string on the separator
    /// and applies fixes for each older save version. It then loads overmapNodeInfo and the derived
    /// limits, overwrites them field by field from the saved values, and defers references to other
    /// overmap lists until SaveLoad.LinkReferences runs.
    /// </summary>
    public OvermapNode(string save) {
        string[] content = MyUtils.SplitString(save, "#OVERMAPNODE#");

        // Previous updates
        List<string> previousSaveVersions = GameHandler.GetPreviousSaveVersions();
        // The version fixes edit content in place before the normal load below reads it, so each
        // fix only has to rewrite raw strings.
        foreach (string previousSaveVersion in previousSaveVersions) {
            switch (previousSaveVersion) {
                case "0.01":
                position = MyUtils.Load_Vector2(content[1]);
                // A node saved at exactly this position gets its nodeMap string at index 18
                // rewritten before that string is parsed.
                if (position.x == 525.4f && position.y == 342.2f) {
                    Debug.Log("0.01 - Fix nodeMap, Castle_Small -> Outpost_1");
                    content[18] = "Outpost_1"; // Set nodeMap
                }
                // For hideouts, the stored info at index 22 is decoded, two level-3 timer values
                // are changed, and the info is re-encoded. The normal load further down then picks
                // up the changed timers.
                if (content[0] == "Hideout") {
                    Debug.Log("0.01 - Updating Hideout values");
                    overmapNodeInfo = OvermapNode_Info.Load(content[22]);
                    overmapNodeInfo.goldGenerateTimerMax._3 = 1.5f;
                    overmapNodeInfo.soldierSpawnTimerMax._3 = 0.3f;
                    content[22] = overmapNodeInfo.Save();
                }

                break;
            }
        }



        // Load Save data
        overmapNodeInfo = OvermapNode_Info.Load(content[22]);

        // Load according to score level
        int load_scoreLevel = int.Parse(content[21]);
        // Running setup here fills environment, the timers and the node heroes from the info. The
        // army holder is not loaded yet, so IsEnemy reports true inside setup, and most numbers
        // derived here are replaced by the saved fields next.
        SetOvermapUpgradeLevel(load_scoreLevel);

        // Load backwards compatible
        type = MyUtils.GetEnumFromString<OvermapNode.Type>(content[0]);
        // Indices 0 to 14 must match the order of the array in Save.
        position = MyUtils.Load_Vector2(content[1]);
        difficulty = int.Parse(content[2]);
        goldAmount = int.Parse(content[3]);
        goldAmountMin = int.Parse(content[4]);
        goldAmountMax = int.Parse(content[5]);
        armySoldierAmountMin = int.Parse(content[6]);
        armySoldierAmountMax = int.Parse(content[7]);
        armySoldierAmountMaxBase = int.Parse(content[8]);
        maxRoamerAmount = int.Parse(content[9]);
        roamerArmySize = int.Parse(content[10]);
        roamerArmySizeBase = int.Parse(content[11]);

        // The saved convoy values stay only until the LinkReferences callback recalculates them
        // with the real team.
        convoyGoldAmount = int.Parse(content[12]);
        convoyArmySize = int.Parse(content[13]);
        // Only the string "1" restores a dead node; any other value loads it as alive.
        dead = (content[14] == "1");
        
        // ** Load Maps
        nodeMap = MyUtils.GetEnumFromString<OvermapNode.NodeMap>(content[18]);
        // Reset Collection
        capturePointInfoList = new List<CapturePoint.Info>();
        // This constructor does not run the parameterless one, so these lists start null. They
        // must exist before SetupNodeMap appends capture points.
        extraCapturePointInfoList = new List<ExtraCapturePoint.Info>();
        // Set Info
        SetupNodeMap(nodeMap);


        // Loaded after the maps. Until this point IsEnemy and GetArmy see no holder.
        overmapNodeArmyHolder = Overmap_NodeArmyHolder.Load(content[20]);

        // Save compatibility
        MyUtils.StringArrPushIfIndex(24, ref content, "0");
        // Index 24 carries repair progress, so a dead node resumes its repair after loading.
        repairTimer = MyUtils.Load_Float(content[24]);

        // References to other nodes, roamers and regions are saved as list indices. They can only
        // be resolved once every list is loaded, so this callback keeps content and runs later.
        SaveLoad.LinkReferences += delegate {
            // "-1" marks no linked castle, and GetLinkedCastle looks the castle up again on first
            // use.
            linkedCastle = content[15] == "-1" ? null : MyUtils.Load_Index<OvermapNode>(Overmap.nodeList, content[15]);
            roamerList = MyUtils.Load_Index_List<Overmap_Roamer>(Overmap.roamerList, content[16]);
            // Remove all null roamers
            for (int i = 0; i < roamerList.Count; i++) {
                if (roamerList[i] == null) {
                    roamerList.RemoveAt(i);
                    i--;
                }
            }
            region = MyUtils.Load_Index<Region>(Overmap.regionList, content[17]);

            // The saved heroes replace the preset heroes that SetupOvermapNodeInfo built earlier
            // in this constructor.
            nodeHeroList = MyUtils.Load_List<Hero_Info>(content[19], Hero_Info.Load, "#HEROINFOLIST#");
            heroRecruitInfoList = MyUtils.Load_List<Hero_Recruit_Info>(content[23], Hero_Recruit_Info.Load, "#HERORECRUITINFOLIST#");

            // The army holder is loaded by now, so IsEnemy gives the real team, and convoy and
            // roamer sizes are recomputed over the saved ones.
            CalculateConvoySize();
            CalculateRoamerArmySize();
        };



    }
    /// <summary>
    /// Creates a fresh node with empty lists, sets its type and loads its map prefab. Region,
    /// position, army holder and node info are left for the caller to set.
    /// </summary>
    public static OvermapNode SpawnOvermapNode(OvermapNode.Type type, OvermapNode.NodeMap nodeMap) {
        OvermapNode overmapNode = new OvermapNode();
        overmapNode.type = type;
        overmapNode.SetupNodeMap(nodeMap);
        return overmapNode;
    }

    /// <summary>
    /// Convoy size depends on IsEnemy, so this gives the team-dependent result only once the army
    /// holder is set.
    /// </summary>
    public void Init() {
        CalculateConvoySize();
    }
    /// <summary>
    /// Spawns maxRoamerAmount roamers at once, each of roamerArmySize, and places each at a roam
    /// position straight away. It takes no soldiers from the garrison and needs region to be set.
    /// </summary>
    public void Init_SpawnAllRoamers() {
        // Spawn all roamers
        for (int i = 0; i < maxRoamerAmount; i++) {
            Overmap_Roamer roamer = Overmap.SpawnRoamer_Silent(this, region.roamerAreas, roamerArmySize);
            roamer.TeleportToRoamPosition();
            roamerList.Add(roamer);
        }
    }

    public void RemoveHeroRecruit(Hero_Recruit_Info heroRecruitInfo) {
        heroRecruitInfoList.Remove(heroRecruitInfo);
    }
    public void SetRandomEnvironment() {
        // Enum.GetValues returns every declared value, and Random.Range with ints excludes the
        // upper bound, so each of the three environments can be picked.
        Environment[] environmentValues = (Environment[])Enum.GetValues(typeof(Environment));
        environment = environmentValues[UnityEngine.Random.Range(0, environmentValues.Length)];
    }
    /// <summary>
    /// Assigns the info, starts at its preset level and runs setup with firstTime true. That is the
    /// one pass that takes type, starting gold and a random set of recruitable heroes from the
    /// info.
    /// </summary>
    public void SetOvermapNodeInfo(OvermapNode_Info overmapNodeInfo) {
        this.overmapNodeInfo = overmapNodeInfo;

        upgradeLevel = overmapNodeInfo.presetUpgradeLevel;

        SetupOvermapNodeInfo(true);
    }
    /// <summary>
    /// Rederives every level-dependent limit without touching type, gold or recruits. Load,
    /// upgrades, team changes and the deaths of outposts and villages all go through here.
    /// </summary>
    public void SetOvermapUpgradeLevel(int newUpgradeLevel) {
        upgradeLevel = newUpgradeLevel;
        SetupOvermapNodeInfo(false);
    }
    /// <summary>
    /// The firstTime block adds to heroRecruitInfoList and sets type and gold. Every call, first or
    /// not, rebuilds nodeHeroList from the presets of the current level, which drops any heroes
    /// added before.
    /// </summary>
    public void SetupOvermapNodeInfo(bool firstTime) {
        if (overmapNodeInfo == null) {
            return; // No overmap node info, skip this
        }

        if (firstTime) {
            type = overmapNodeInfo.type;
            goldAmount = overmapNodeInfo.goldAmount;
            OvermapNode_Info.HeroRecruitInfoData heroRecruitInfoData = overmapNodeInfo.heroRecruitInfoData;
            // Each recruit gets stats drawn from the min and max pairs in heroRecruitInfoData. The
            // list is appended to, not cleared.
            for (int i = 0; i < UnityEngine.Random.Range(heroRecruitInfoData.amountMin, heroRecruitInfoData.amountMax); i++) {
                heroRecruitInfoList.Add(new Hero_Recruit_Info(false, UnityEngine.Random.Range(heroRecruitInfoData.levelMin, heroRecruitInfoData.levelMax), UnityEngine.Random.Range(heroRecruitInfoData.healthMin, heroRecruitInfoData.healthMax), UnityEngine.Random.Range(heroRecruitInfoData.defenseMin, heroRecruitInfoData.defenseMax), UnityEngine.Random.Range(heroRecruitInfoData.speedMin, heroRecruitInfoData.speedMax), UnityEngine.Random.Range(heroRecruitInfoData.attackMin, heroRecruitInfoData.attackMax), UnityEngine.Random.Range(heroRecruitInfoData.soldierAmountMin, heroRecruitInfoData.soldierAmountMax), UnityEngine.Random.Range(heroRecruitInfoData.costModifierMin, heroRecruitInfoData.costModifierMax)));
            }
        }
        environment = overmapNodeInfo.environment;
        goldAmountMin = overmapNodeInfo.goldAmountMin;
        goldAmountMax = overmapNodeInfo.goldAmountMax.GetUpgradeLevel(upgradeLevel);
        armySoldierAmountMin = overmapNodeInfo.armySoldierAmountMin;
        armySoldierAmountMax = overmapNodeInfo.armySoldierAmountMax.GetUpgradeLevel(upgradeLevel);
        // UpgradeGarrisonSize scales this base copy, so garrison upgrades restart from the level's
        // value each time setup runs.
        armySoldierAmountMaxBase = armySoldierAmountMax;
        difficulty = overmapNodeInfo.difficulty.GetUpgradeLevel(upgradeLevel);
        maxRoamerAmount = overmapNodeInfo.maxRoamerAmount;
        goldGenerateTimerMax = overmapNodeInfo.goldGenerateTimerMax.GetUpgradeLevel(upgradeLevel);
        soldierSpawnTimerMax = overmapNodeInfo.soldierSpawnTimerMax.GetUpgradeLevel(upgradeLevel);
        nodeHeroList = new List<Hero_Info>();
        foreach (Hero_Info.Preset_Hero preset_Hero in overmapNodeInfo.nodeHeroes.GetUpgradeLevel(upgradeLevel)) {
            // difficulty is set a few lines up, so the preset heroes are built with this level's
            // difficulty.
            AddNodeHero(Hero_Info.GetPresetHero(preset_Hero, difficulty));
        }

        // Both sizes depend on the limits just set, so these calls must come last.
        CalculateConvoySize();
        CalculateRoamerArmySize();
    }
    /// <summary>
    /// Reads the next level's difficulty for display and leaves upgradeLevel unchanged.
    /// </summary>
    public int GetNextUpgradeLevelDifficulty() {
        return overmapNodeInfo.difficulty.GetUpgradeLevel(upgradeLevel + 1);
    }
    /// <summary>
    /// Non-castles always report true. A castle is vulnerable only when every other node in its
    /// region is dead, which includes a castle that is its region's only node.
    /// </summary>
    public bool IsCastleVulnerable() {
        if (type == OvermapNode.Type.Castle) {
            foreach (OvermapNode node in region.nodeList) {
                if (node != this) {
                    if (!node.IsDead()) {
                        return false;
                    }
                }
            }
        }
        return true;
    }
    /// <summary>
    /// Dead nodes cannot be upgraded, and OvermapNode_Info.CanUpgradeLevel decides the level cap.
    /// </summary>
    public bool CanUpgrade() {
        return !IsDead() && OvermapNode_Info.CanUpgradeLevel(upgradeLevel);
    }
    /// <summary>
    /// The cost is looked up at the current level, which makes it the price of moving from this
    /// level to the next.
    /// </summary>
    public int GetUpgradeCost() {
        return overmapNodeInfo.upgradeLevelCost.GetUpgradeLevel(upgradeLevel);
    }
    /// <summary>
    /// After the level rises, achievements are checked only when this node has reached level 3 or
    /// more.
    /// </summary>
    public void IncreaseUpgradeLevel() {
        SetOvermapUpgradeLevel(upgradeLevel + 1);
        // Achievements
        if (upgradeLevel >= 3) {
            // Upgraded
            int upgradeStat_Village = 0;
            int upgradeStat_Outpost = 0;
            int upgradeStat_Castle = 0;
            // - Cycle all nodes
            foreach (OvermapNode node in Overmap.nodeList) {
                // - Check if they're friendly
                if (!node.IsEnemy()) {
                    // - Look for the ones with most number of upgrades
                    if (node.upgradeLevel >= 3) {
                        switch (node.type) {
                            case Type.Village: upgradeStat_Village++; break;
                            case Type.Outpost: upgradeStat_Outpost++; break;
                            case Type.Castle: upgradeStat_Castle++; break;
                        }
                    }
                }
            }
            // The achievement thresholds are one village, three outposts or five castles at that
            // level.
            if (upgradeStat_Village >= 1) {
                Steamworks_Stats.TryAchievement("fullyUpgradeVillage");
            }
            if (upgradeStat_Outpost >= 3) {
                Steamworks_Stats.TryAchievement("fullyUpgrade3Outposts");
            }
            if (upgradeStat_Castle >= 5) {
                Steamworks_Stats.TryAchievement("fullyUpgrade5Castles");
            }
        }
    }

    void CalculateRoamerArmySize() {
        // Enemy nodes share 1.5 times the max garrison among their roamers, and friendly nodes
        // twice the max. Example: max 40 with two roamers gives 30 for an enemy node and 40 for a
        // friendly one. With min 30 the gap of 10 is smaller than the size, so the size becomes 9.
        // Mathf.Max keeps a roamer count of zero from dividing by zero.
        roamerArmySize = Mathf.RoundToInt(armySoldierAmountMax * 1.5f / Mathf.Max(maxRoamerAmount, 1));
        if (!IsEnemy()) {
            roamerArmySize = Mathf.RoundToInt(armySoldierAmountMax * 2f / Mathf.Max(maxRoamerAmount, 1));
        }
        if (armySoldierAmountMax - armySoldierAmountMin < roamerArmySize) {
            // Lower roamer army size due to small difference in min/max armies this node has
            // Roamers will only be half the size min/max difference
            roamerArmySize = (armySoldierAmountMax - armySoldierAmountMin) - 1;
        }
    }

    public void AddNodeHero(Hero_Info heroInfo) {
        nodeHeroList.Add(heroInfo);
    }

    /// <summary>
    /// Spawns one roamer at the given spot, using the region's roam areas and the current
    /// roamerArmySize. No soldiers are taken from the garrison.
    /// </summary>
    public void SpawnRoamer(Vector3 position) {
        Overmap_Roamer roamer = Overmap.SpawnRoamer_Silent(this, region.roamerAreas, roamerArmySize);
        roamer.position = position;
        roamerList.Add(roamer);
    }
    /// <summary>
    /// Same as above, but the caller supplies the roam areas and the size.
    /// </summary>
    public void SpawnRoamer(Vector3 position, List<Vector3> roamerAreas, int roamerArmySize) {
        Overmap_Roamer roamer = Overmap.SpawnRoamer_Silent(this, roamerAreas, roamerArmySize);
        roamer.position = position;
        roamerList.Add(roamer);
    }

    /// <summary>
    /// Counts list entries, which RemoveRoamer and RoamerDead keep in step with live roamers.
    /// </summary>
    public int GetNumberOfLiveRoamers() {
        return roamerList.Count;
    }

    public List<Vector3> GetRegionRoamerAreas() {
        return region.roamerAreas;
    }

    private void CalculateConvoySize() {
        // Convoy soldiers are half the max garrison and convoy gold is twice that, all in integer
        // division; friendly nodes halve the soldiers again after the gold is set. Example: an
        // enemy node with max 20 and min 15 gets 10 soldiers and 20 gold, but 20 minus 10 is under
        // 15, so soldiers drop to 5. Gold is clamped the same way against the gold limits.
        convoyArmySize = armySoldierAmountMax / 2; // Allows up to 10
        convoyGoldAmount = convoyArmySize * 2;
        if (!IsEnemy()) {
            convoyArmySize = convoyArmySize / 2; // Allows up to 5
        }
        if (armySoldierAmountMax - convoyArmySize < armySoldierAmountMin) {
            // Convoy army is too large
            convoyArmySize = armySoldierAmountMax - armySoldierAmountMin;
        }
        if (goldAmountMax - convoyGoldAmount < goldAmountMin) {
            // Convoy gold is too large
            convoyGoldAmount = goldAmountMax - goldAmountMin;
        }
    }


    /// <summary>
    /// Scales from the base value rather than the current max, so a modifier of 1.5 on base 40
    /// gives 60 regardless of earlier upgrades. Only the convoy size is recomputed; the roamer size
    /// stays as it is.
    /// </summary>
    public void UpgradeGarrisonSize(float sizeModifier) {
        armySoldierAmountMax = Mathf.RoundToInt(armySoldierAmountMaxBase * sizeModifier);
        CalculateConvoySize();
    }
    /// <summary>
    /// Scaled from roamerArmySizeBase. Every current roamer is then asked to head back through
    /// TryGoBackToCastle.
    /// </summary>
    public void UpgradeRoamerSize(float newRoamerSizeModifier) {
        roamerArmySize = Mathf.RoundToInt(roamerArmySizeBase * newRoamerSizeModifier);
        foreach (Overmap_Roamer roamer in roamerList) {
            roamer.TryGoBackToCastle();
        }
    }
    public void UpgradeRoamerAmount(int addRoamerAmount) {
    }
    /// <summary>
    /// This and the setters below replace a timer period. The running countdown is not reset, so
    /// the new value applies from the next cycle.
    /// </summary>
    public void UpgradeRecruitSpeed(float newSoldierSpawnTimerMax) {
        soldierSpawnTimerMax = newSoldierSpawnTimerMax;
    }
    public void UpgradeGoldGenerateSpeed(float newGoldGenerateSpeed) {
        goldGenerateTimerMax = newGoldGenerateSpeed;
    }

    public void UpgradeUnitDecaySpeed(float newUnitDecaySpeed) {
        soldierDecayTimerMax = newUnitDecaySpeed;
    }

    /// <summary>
    /// Countdown timers. On going below zero, each handler adds its period back rather than
    /// resetting, so any overshoot carries into the next cycle. roamerSpawnTimer is shared by
    /// castle roamer spawns and hideout reinforcements, and spawnConvoyTimer by village and castle
    /// convoys; Update calls each pair for different node types.
    /// </summary>
    float roamerSpawnTimer = 1f;
    float soldierSpawnTimerMax = .5f;
    float soldierSpawnTimer = 1f;
    float soldierDecayTimer = 1f;
    float soldierDecayTimerMax = 3f;
    float spawnConvoyTimer = 1f;
    float goldGenerateTimerMax = 2f;
    /// <summary>
    /// Starts at 0, so the first call to HandleGoldGeneration pays out at once.
    /// </summary>
    float goldGenerateTimer;
    float goldDecayTimer = 1f;


    /// <summary>
    /// Battles set this for outposts, villages, convoys and wilderness nodes, while castles change
    /// owner instead. Rebuild clears it.
    /// </summary>
    bool dead;

    /// <summary>
    /// Repair progress in overmap time. Friendly nodes need 60 units, and enemy nodes at the 0.6
    /// rate need 100.
    /// </summary>
    float repairTimer, repairTimerMax = 60f;
    /// <summary>
    /// Cache for GetLinkedCastle, saved as an index into Overmap.nodeList.
    /// </summary>
    OvermapNode linkedCastle;
    float emergencyConvoyToCastleTimer;

    /// <summary>
    /// Called once per overmap tick. Dead outposts, and dead villages outside the first region,
    /// advance their repair; other dead nodes do nothing. Castle, outpost and village production
    /// pauses while their army is in any battle, but reinforcement requests run either way.
    /// </summary>
    public void Update() {
        if (IsDead()) {
            // GIS A NODE IS DEAD
            switch (type) {
                case Type.Outpost:
                    HandleNodeRepair();
                    break;
                case Type.Village:
                    // Villages in regionList[0] stay dead.
                    if (region != Overmap.regionList[0]) {
                        HandleNodeRepair();
                    }
                    break;
            }
        } else {
            // GIF A NODE IS ALIVE
            switch (type) {
                case Type.Castle:
                    // Production runs only when neither the overmap nor Overmap_Battle reports
                    // this army as engaged.
                    if (!Overmap.IsCurrentlyEngagedInBattle(GetArmy()) && !Overmap_Battle.IsArmyEngagedInBattle(GetArmy())) {
                        HandleSoldierSpawn(false);
                        HandleRoamerSpawn();
                        if (!IsEnemy()) {
                            // Only friendly castles send gold convoys to the player's hideout.
                            HandleSpawnConvoyToHideout();
                        }
                    } else {
                        // Is Busy
                    }
                    HandleRequestReinforcements();
                    break;
                case Type.Outpost:
                    // Garrison
                    if (!Overmap.IsCurrentlyEngagedInBattle(GetArmy()) && !Overmap_Battle.IsArmyEngagedInBattle(GetArmy())) {
                        HandleSoldierDecay();
                    }
                    HandleRequestReinforcements();
                    break;
                case Type.Village:
                    if (!Overmap.IsCurrentlyEngagedInBattle(GetArmy()) && !Overmap_Battle.IsArmyEngagedInBattle(GetArmy())) {
                        // Has no battles on it
                        HandleSoldierDecay();
                        HandleSpawnConvoy();
                        HandleGoldGeneration();
                    } else {
                        // Has battles on it
                    }
                    HandleRequestReinforcements();
                    break;
                case Type.Hideout:
                    // The hideout spawns soldiers for free and moves all its gold into the global
                    // pool on every tick, so its goldAmount ends each tick at zero.
                    HandleSoldierSpawn(true);
                    HandleGoldGeneration();
                    HandleGoldIntoGlobalGold();

                    HandleHideoutSendReinforcements();
                    break;
                case Type.Convoy:
                    HandleRequestReinforcements();
                    break;
                case Type.Wilderness:
                    HandleRequestReinforcements();
                    break;
            }
            
        }
    }

    /// <summary>
    /// Example: a repairTimer of 30 against a max of 60 gives 0.5.
    /// </summary>
    public float GetRepairTimerNormalized() {
        return repairTimer / repairTimerMax;
    }

    void HandleNodeRepair() {
        // Progress pauses while the region castle's army is in any battle. When the timer fills,
        // it resets to zero and Rebuild revives the node, which is then posted to the feed and the
        // event system. The upgrade level stays at 0, where the node's death left it.
        if (dead && !Overmap.IsCurrentlyEngagedInBattle(region.castle.GetArmy()) && !Overmap_Battle.IsArmyEngagedInBattle(region.castle.GetArmy())) {
            // Is a dead node, so update timer
            if (IsEnemy()) {
                repairTimer += Overmap.deltaTime * .6f;
            } else {
                repairTimer += Overmap.deltaTime;
            }
            if (repairTimer >= repairTimerMax) {
                // Repair Node
                repairTimer = 0;
                Rebuild();
                OvermapFeed.AddEvent_NodeRepaired(this);
                Event_Speaker.Broadcast(Event_Trigger.Overmap_NodeRepaired, this);
            }
        }
    }

    void HandleEmergencyConvoyToCastle() {
        emergencyConvoyToCastleTimer -= Overmap.deltaTime;
        if (emergencyConvoyToCastleTimer < 0f) {
            emergencyConvoyToCastleTimer += 3f;
            if (goldAmount > 0 && GetArmy().soldierAmount > 0) {
                int convoyGoldAmount = this.convoyGoldAmount * 2;
                if (goldAmount < convoyGoldAmount) {
                    // Insufficient gold amount
                    convoyGoldAmount = goldAmount;
                }
                OvermapNode castle = GetLinkedCastle();
                if (castle.goldAmount <= 0) {
                    int convoyArmySize = GetArmy().soldierAmount;
                    goldAmount -= convoyGoldAmount;
                    RemoveSoldiers(convoyArmySize);
                    Overmap.SpawnConvoy(this, convoyArmySize, convoyGoldAmount);
                } else {
                    // Did not successfully send a convoy
                }
            } else {
                // Not enough gold/army, skip
            }
        }
    }

    /// <summary>
    /// Once per unit of overmap time, and only when the hideout holds at least 30 soldiers and
    /// regionList[0] is on its team, this sends out a 30-soldier roamer. The roamer goes to the
    /// region's first node if that node is below its max, otherwise to the region castle if that is
    /// below its max. If both are full, nothing is taken and the check repeats next cycle.
    /// </summary>
    void HandleHideoutSendReinforcements() {
        roamerSpawnTimer -= Overmap.deltaTime;
        if (roamerSpawnTimer < 0f) {
            roamerSpawnTimer += 1f;
            int roamerArmySize = 30;
            int currentArmySize = GetArmy().soldierAmount;
            if (currentArmySize >= roamerArmySize) {
                Region regionPlayer = Overmap.regionList[0];
                if (regionPlayer.IsEnemy() == IsEnemy()) {
                    OvermapNode nodeValidReinforceNode = regionPlayer.nodeList[0];
                    if (nodeValidReinforceNode.GetArmy().soldierAmount < nodeValidReinforceNode.armySoldierAmountMax) {
                        RemoveSoldiers(roamerArmySize);
                        Overmap_Roamer roamer = Overmap.SpawnRoamer(this, regionPlayer.roamerAreas, roamerArmySize);
                        roamer.GoToReinforceNode(nodeValidReinforceNode);
                    } else {
                        OvermapNode castle = regionPlayer.GetCastle();
                        if (castle.GetArmy().soldierAmount < castle.armySoldierAmountMax) {
                            RemoveSoldiers(roamerArmySize);
                            Overmap_Roamer roamer = Overmap.SpawnRoamer(this, regionPlayer.roamerAreas, roamerArmySize);
                            roamer.GoToReinforceNode(castle);
                        } else {
                            // Safehouse or others are both full, try again later
                        }
                    }
                }
            }
        }
    }


    Overmap_Roamer roamerIncomingWithReinforcements;
    Overmap_Roamer roamerIncomingWithReinforcements_Opponent;
    /// <summary>
    /// teamIsEnemy is compared with this node's team: the same side reads the own slot and the
    /// other side reads the opponent slot. The out roamer is null whenever false is returned.
    /// </summary>
    public bool HasRequestedReinforcements(out Overmap_Roamer roamer, bool teamIsEnemy) {
        if (teamIsEnemy == IsEnemy()) {
            if (roamerIncomingWithReinforcements != null) {
                roamer = roamerIncomingWithReinforcements;
                return true;
            } else {
                roamer = null;
                return false;
            }
        } else {
            // Opponent
            if (roamerIncomingWithReinforcements_Opponent != null) {
                roamer = roamerIncomingWithReinforcements_Opponent;
                return true;
            } else {
                roamer = null;
                return false;
            }
        }
    }

    /// <summary>
    /// A castle asks for help at or below its min, or when it has no gold left to pay for spawns
    /// and is below its max. Every other type asks whenever it is below its max.
    /// </summary>
    bool NeedsReinforcements() {
        if (type == Type.Castle) {
            return GetArmy().soldierAmount <= armySoldierAmountMin || (goldAmount <= 0 && GetArmy().soldierAmount < armySoldierAmountMax);
        } else {
            return GetArmy().soldierAmount < armySoldierAmountMax;
        }
    }

    /// <summary>
    /// Keeps at most one pending reinforcement roamer per side. The enemy side requests on its own,
    /// while the friendly side only requests once playerRequestReinforcements is set. That is why
    /// the own slot tests IsEnemy() and the opponent slot tests !IsEnemy().
    /// </summary>
    void HandleRequestReinforcements() {
        // Check to cancel request, if assigned to something else already
        if (roamerIncomingWithReinforcements != null && roamerIncomingWithReinforcements.GetReinforceNode() != this) {
            // Reinforce job may have been taken over by something else, cancel request
            roamerIncomingWithReinforcements = null;
        }
        if (roamerIncomingWithReinforcements_Opponent != null && roamerIncomingWithReinforcements_Opponent.GetReinforceNode() != this) {
            // Reinforce job may have been taken over by something else, cancel request
            roamerIncomingWithReinforcements_Opponent = null;
        }

        // Permanent nodes outside a battle only top up their own garrison. Castles search a range
        // of 150 and other types 100, and a castle with no gold passes true as the last argument.
        if (!IsTemporaryNode()) {
            if (!Overmap.IsCurrentlyEngagedInBattle(GetArmy())) {
                // Request reinforcements if not enough soldiers, keep own team
                if (roamerIncomingWithReinforcements == null && NeedsReinforcements()) {
                    // Not enough soldiers
                    roamerIncomingWithReinforcements = Overmap.RequestRoamerReinforcements(this, IsEnemy(), type == Type.Castle ? 150f : 100f, type == Type.Castle && goldAmount <= 0);
                    if (roamerIncomingWithReinforcements != null) {
                        Event_Speaker.Broadcast(Event_Trigger.OvermapNodeReinforcementsIncoming, this);
                    }
                }
            } else {
                // GIS Overmap Battle
                bool canRecieveUnits = true;
                // During a battle, villages and outposts can only take help while at least one
                // CapturePoint in the scene is still on their team. Castles can always take help.
                switch (type) {
                    case Type.Village:
                    case Type.Outpost:
                        canRecieveUnits = false;
                        // Not Castle, Node cannot recieve units from battle
                        foreach (CapturePoint capturePoint in CapturePoint.instanceList) {
                            if (capturePoint.IsEnemy() == IsEnemy()) {
                                // This again isn't conquered by enemy, can still get units
                                canRecieveUnits = true;
                                break;
                            }
                        }
                        break;
                }

                if (roamerIncomingWithReinforcements == null) {
                    if (IsEnemy() || playerRequestReinforcements) {
                        // Adds the side's reserve on the battle map to its live units and requests
                        // only while the total is below the max garrison. Example: max 50 with 30
                        // in reserve and 15 alive gives 45, so a request is made.
                        int unitCountOvermapBattle = GameHandler.mapArmiesFighting.GetSoldierAmount(IsEnemy()) + GameHandler.GetAliveUnitCount(IsEnemy());
                        if (canRecieveUnits && (unitCountOvermapBattle < armySoldierAmountMax)) {
                            roamerIncomingWithReinforcements = Overmap.RequestRoamerReinforcements(this, IsEnemy(), IsEnemy() ? 100f : 150f, false);
                        }
                        if (roamerIncomingWithReinforcements != null) {
                            Event_Speaker.Broadcast(Event_Trigger.OvermapNodeReinforcementsIncoming, this);
                        }
                    }
                }
                // Request Reinforcement for Opponent
                if (roamerIncomingWithReinforcements_Opponent == null) {
                    if (!IsEnemy() || playerRequestReinforcements) {
                        // The opponent side gets no capacity check.
                        roamerIncomingWithReinforcements_Opponent = Overmap.RequestRoamerReinforcements(this, !IsEnemy(), IsEnemy() ? 100f : 150f, false);
                        if (roamerIncomingWithReinforcements_Opponent != null) {
                            Event_Speaker.Broadcast(Event_Trigger.OvermapNodeReinforcementsIncoming, this);
                        }
                    }
                }
            }
        } else {
            // Temporary node
            // Player node will get reinforcements incoming from enemy battles
            if (roamerIncomingWithReinforcements == null) {
                // Convoy and wilderness nodes skip the out-of-battle garrison logic and the
                // capacity check. Both sides request here under the same team rules as in the
                // battle branch.
                if (IsEnemy() || playerRequestReinforcements) {
                    roamerIncomingWithReinforcements = Overmap.RequestRoamerReinforcements(this, IsEnemy(), IsEnemy() ? 100f : 150f, false);
                    if (roamerIncomingWithReinforcements != null) {
                        Event_Speaker.Broadcast(Event_Trigger.OvermapNodeReinforcementsIncoming, this);
                    }
                }
            }
            // Request Reinforcement for Opponent
            if (roamerIncomingWithReinforcements_Opponent == null) {
                if (!IsEnemy() || playerRequestReinforcements) {
                    roamerIncomingWithReinforcements_Opponent = Overmap.RequestRoamerReinforcements(this, !IsEnemy(), IsEnemy() ? 100f : 150f, false);
                    if (roamerIncomingWithReinforcements_Opponent != null) {
                        Event_Speaker.Broadcast(Event_Trigger.OvermapNodeReinforcementsIncoming, this);
                    }
                }
            }
        }
    }
    /// <summary>
    /// The friendly side is the opponent slot on an enemy node and the own slot on a friendly node,
    /// so only that slot's roamer is recalled.
    /// </summary>
    public void DisablePlayerReinforcements() {
        playerRequestReinforcements = false;
        // Cancel incoming reinforcements
        if (IsEnemy()) {
            if (roamerIncomingWithReinforcements_Opponent != null) {
                roamerIncomingWithReinforcements_Opponent.StopGoingToReinforce();
            }
            roamerIncomingWithReinforcements_Opponent = null;
        } else {
            if (roamerIncomingWithReinforcements != null) {
                roamerIncomingWithReinforcements.StopGoingToReinforce();
            }
            roamerIncomingWithReinforcements = null;
        }
    }
    /// <summary>
    /// Recalls only the own-side roamer and leaves the opponent slot untouched.
    /// </summary>
    public void CancelIncomingReinforcements() {
        if (roamerIncomingWithReinforcements != null) {
            roamerIncomingWithReinforcements.StopGoingToReinforce();
        }
        roamerIncomingWithReinforcements = null;
    }
    public void CancelAllIncomingReinforcements() {
        if (roamerIncomingWithReinforcements != null) {
            roamerIncomingWithReinforcements.StopGoingToReinforce();
        }
        roamerIncomingWithReinforcements = null;

        if (roamerIncomingWithReinforcements_Opponent != null) {
            roamerIncomingWithReinforcements_Opponent.StopGoingToReinforce();
        }
        roamerIncomingWithReinforcements_Opponent = null;
    }

    public bool HasFriendlyRoamerReinforcementsInRange() {
        // Only checks whether some roamer could come, using the same 100 or 150 range rule;
        // nothing is requested.
        return Overmap.CanAnyRoamerGoToReinforce(this, false, IsEnemy() ? 100f : 150f);
    }

    public bool IsRequestingPlayerReinforcements() {
        return playerRequestReinforcements;
    }
    public void EnablePlayerReinforcements() {
        playerRequestReinforcements = true;
    }

    public void RoamerReinforced(Overmap_Roamer roamer) {
        if (TESTING) {
            if (roamerIncomingWithReinforcements != null) {
                Debug.Log(Time.time + " Roamer Reinforced: " + roamer + " " + (roamer != null ? "" + roamer.instanceId : "0"));
            }
        }
        // The slot is cleared only when the arriving roamer is the recorded one, so a late arrival
        // from an older request leaves a newer request standing.
        if (roamerIncomingWithReinforcements == roamer) {
            roamerIncomingWithReinforcements = null;
        }
    }
    public void RoamerReinforced_Opponent(Overmap_Roamer roamer) {
        if (roamerIncomingWithReinforcements_Opponent == roamer) {
            roamerIncomingWithReinforcements_Opponent = null;
        }
    }
    /// <summary>
    /// Clearing the slot lets the next HandleRequestReinforcements make a fresh request.
    /// </summary>
    public void RoamerReinforcementDied(Overmap_Roamer roamer) {
        if (roamer == roamerIncomingWithReinforcements) {
            // This will be reset by the use of HandleRequestReinforce
            roamerIncomingWithReinforcements = null;
            Event_Speaker.Broadcast(Event_Trigger.OvermapNodeReinforcementsDied, this);
        }
        if (roamer == roamerIncomingWithReinforcements_Opponent) {
            // This will be reset by the use of HandleRequestReinforce
            roamerIncomingWithReinforcements_Opponent = null;
            Event_Speaker.Broadcast(Event_Trigger.OvermapNodeReinforcementsDied, this);
        }
    }

    /// <summary>
    /// Runs once per unit of overmap time while the node is below its roamer cap, which is one
    /// higher for friendly castles. A roamer leaves if the soldiers above min cover a full roamer
    /// or the army is at its max. Example: min 20 and roamer size 19 with 40 soldiers gives a
    /// surplus of 20, so 19 soldiers leave as a roamer.
    /// </summary>
    void HandleRoamerSpawn() {
        roamerSpawnTimer -= Overmap.deltaTime;
        if (roamerSpawnTimer < 0f) {
            roamerSpawnTimer += 1f;
            if (roamerList.Count < maxRoamerAmount || (!IsEnemy() && roamerList.Count < maxRoamerAmount + 1)) {
                int currentReinforcementsAmount = GetArmy().soldierAmount - armySoldierAmountMin;
                if (currentReinforcementsAmount >= roamerArmySize || GetArmy().soldierAmount >= armySoldierAmountMax) {
                    RemoveSoldiers(roamerArmySize);
                    Overmap_Roamer roamer = Overmap.SpawnRoamer(this, region.roamerAreas, roamerArmySize);
                    roamerList.Add(roamer);
                }
            }
        }

    }

    /// <summary>
    /// Adds one soldier per period while the army is below its max. Paid spawns cost one gold per
    /// soldier, so a node with no gold adds nothing while its timer keeps running. Enemy nodes use
    /// a doubled period, or one fifth of the base period during the mid-game boost, because a full
    /// period is added and then 0.8 of it taken off.
    /// </summary>
    void HandleSoldierSpawn(bool freeSpawn) {
        soldierSpawnTimer -= Overmap.deltaTime;
        if (soldierSpawnTimer < 0f) {
            soldierSpawnTimer += soldierSpawnTimerMax;
            if (IsEnemy()) {
                if (GameState.IsEnemyMidGameMassiveBoostActive()) {
                    soldierSpawnTimer -= soldierSpawnTimerMax * 0.8f; // Only 20% of the time
                } else {
                    soldierSpawnTimer += soldierSpawnTimerMax; // Slow down wave speed by 2, so 2x more time, effectively 2x fewer soldiers
                }
            }
            // The hideout's period shrinks with player level. The thresholds are checked in rising
            // order, so the highest one reached wins; level 20, for example, gives 0.2. The new
            // period applies from the next cycle, and below level 8 the value from setup stays.
            if (type == Type.Hideout) {
                int level = GameState.playerInfo.level;
                if (level >= 8) soldierSpawnTimerMax = 0.25f;
                if (level >= 16) soldierSpawnTimerMax = 0.2f;
                if (level >= 22) soldierSpawnTimerMax = 0.15f;
                if (level >= 30) soldierSpawnTimerMax = 0.1f;
            }
            int soldierAmountToSpawn = 1;
            if (GetArmy().soldierAmount < armySoldierAmountMax) {
                if (!freeSpawn) {
                    soldierAmountToSpawn = Mathf.Min(armySoldierAmountMax - GetArmy().soldierAmount, soldierAmountToSpawn);
                    int removeGoldAmount = Mathf.Min(goldAmount, soldierAmountToSpawn);
                    goldAmount -= removeGoldAmount;
                    AddReinforcements(removeGoldAmount);
                } else {
                    AddReinforcements(soldierAmountToSpawn);
                }
            } else {
                // No need for supply, army is full
            }
        }
    }

    /// <summary>
    /// Allows filling up to 1.5 times the max; a max of 40, for example, accepts soldiers until the
    /// army reaches 60.
    /// </summary>
    public bool CanReceiveSafehouseReinforcements() {
        return GetArmy().soldierAmount < armySoldierAmountMax * 1.5f;
    }
    public bool CanHireMercenaries() {
        return GetArmy().soldierAmount < armySoldierAmountMax;
    }
    /// <summary>
    /// Adds soldiers without checking the max; CanHireMercenaries is the separate check for that.
    /// </summary>
    public void HireMercenaries(int amount) {
        AddReinforcements(amount);
    }

    /// <summary>
    /// Removes one soldier per soldierDecayTimerMax of overmap time and passes the min to the
    /// army's decay call.
    /// </summary>
    void HandleSoldierDecay() {
        soldierDecayTimer -= Overmap.deltaTime;
        if (soldierDecayTimer < 0f) {
            soldierDecayTimer += soldierDecayTimerMax;
            DecaySoldiers(1);
        }
    }

    /// <summary>
    /// Every 5 units of overmap time, a village sends convoyGoldAmount gold and convoyArmySize
    /// soldiers toward its linked castle. It does so only if it keeps at least its gold and soldier
    /// minimums, the castle is not in battle, and the castle is below its gold cap.
    /// </summary>
    void HandleSpawnConvoy() {
        spawnConvoyTimer -= Overmap.deltaTime;
        if (spawnConvoyTimer < 0f) {
            spawnConvoyTimer += 5f;
            int convoyGoldAmount = this.convoyGoldAmount;
            if (goldAmount - convoyGoldAmount >= goldAmountMin) {
                // Can send convoy, not too much gold
                OvermapNode castle = GetLinkedCastle();
                if (!Overmap.IsCurrentlyEngagedInBattle(castle) && castle.CanReceiveGoldAmount(convoyGoldAmount)) {
                    int convoyArmySize = this.convoyArmySize;
                    if (GetArmy().soldierAmount - convoyArmySize >= armySoldierAmountMin) {
                        // Right ! Spawn convoy
                        goldAmount -= convoyGoldAmount;
                        RemoveSoldiers(convoyArmySize);
                        Overmap.SpawnConvoy(this, convoyArmySize, convoyGoldAmount);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Friendly castles send to the player's hideout under the same minimums, and more than 20 gold
    /// must also remain. Example: 50 gold and a 20-gold convoy leaves 30, which passes.
    /// </summary>
    void HandleSpawnConvoyToHideout() {
        spawnConvoyTimer -= Overmap.deltaTime;
        if (spawnConvoyTimer < 0f) {
            spawnConvoyTimer += 5f;
            int convoyGoldAmount = this.convoyGoldAmount;
            if (goldAmount - convoyGoldAmount >= goldAmountMin && goldAmount - convoyGoldAmount > 20) {
                // Can send convoy, not too much gold
                OvermapNode hideout = Overmap.overmapNodePlayerHideout;
                {
                    int convoyArmySize = this.convoyArmySize;
                    if (GetArmy().soldierAmount - convoyArmySize >= armySoldierAmountMin) {
                        // Right ! Spawn convoy
                        goldAmount -= convoyGoldAmount;
                        RemoveSoldiers(convoyArmySize);
                        Overmap.SpawnConvoy(this, hideout, convoyArmySize, convoyGoldAmount);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Adds 5 gold per period, or 10 for enemy nodes during the mid-game boost, then clamps to the
    /// max. For example, 97 gold with a max of 100 ends at 100. A node already at its max skips the
    /// period.
    /// </summary>
    void HandleGoldGeneration() {
        goldGenerateTimer -= Overmap.deltaTime;
        if (goldGenerateTimer < 0f) {
            goldGenerateTimer += goldGenerateTimerMax;
            if (goldAmount < goldAmountMax) {
                goldAmount += 5;
                if (IsEnemy() && GameState.IsEnemyMidGameMassiveBoostActive()) {
                    goldAmount += 5;
                }
                if (goldAmount > goldAmountMax) {
                    goldAmount = goldAmountMax;
                }
            } else {
                // Max gold lol
            }
        }
    }
    void HandleGoldIntoGlobalGold() {
        if (goldAmount > 0) {
            GameState.AddGold(goldAmount);
            goldAmount = 0;
        }
    }
    void HandleGoldDecay() {
        goldDecayTimer -= Overmap.deltaTime;
        if (goldDecayTimer < 0f) {
            goldDecayTimer += 1f;
            if (goldAmount >= goldAmountMin) {
                goldAmount -= 5;
                if (goldAmount < goldAmountMin) {
                    goldAmount = goldAmountMin;
                }
            }
        }
    }

    public void RemoveRoamer(Overmap_Roamer roamer) {
        roamerList.Remove(roamer);
    }
    public void RoamerDead(Overmap_Roamer roamer) {
        roamerList.Remove(roamer);
    }

    /// <summary>
    /// A gap under 10 reports 0. For example, max 50 with 45 soldiers gives 0, and with 30 soldiers
    /// gives 20.
    /// </summary>
    public int RequestedSoldierReinforcementAmount() {
        int amountNeeded = armySoldierAmountMax - GetArmy().soldierAmount;
        if (amountNeeded < 10) {
            // Don't request anything, too low control
            return 0;
        } else {
            return amountNeeded;
        }
    }

    /// <summary>
    /// Returns how many soldiers were actually added, capped by armySoldierAmountMax.
    /// </summary>
    public int TryAddSoldiersAtMost(int soldierAmount) {
        return GetArmy().TryAddSoldiersAtMost(soldierAmount, armySoldierAmountMax);
    }
    public int TryRemoveSoldiersAtMost(int soldierAmount) {
        return GetArmy().TryRemoveSoldiersAtMost(soldierAmount);
    }

    public void RemoveSoldiers(int soldierAmount) {
        GetArmy().RemoveSoldierAmount(soldierAmount);
    }
    public void AddReinforcements(int soldierAmount) {
        GetArmy().AddSoldierAmount(soldierAmount);
    }
    public void DecaySoldiers(int soldierAmount) {
        GetArmy().DecaySoldierAmount(armySoldierAmountMin, soldierAmount);
    }

    public bool CanUsePlayerSquads() {
        return type != Type.Wilderness && type != Type.Convoy && type != Type.Castle && type != Type.Tutorial;
    }

    public Vector3 GetPosition() {
        return position;
    }

    public bool IsEnemy() {
        if (overmapNodeArmyHolder != null) {
            return overmapNodeArmyHolder.IsEnemy();
        } else {
            return true; // Enemy by default?
        }
    }

    public bool IsAttacking() {
        return IsAttacking(false);
    }
    /// <summary>
    /// A side is attacking when it is not this node's team, and the parameterless overloads ask on
    /// behalf of the friendly side (false). On an enemy node, for example, IsAttacking() returns
    /// true.
    /// </summary>
    public bool IsAttacking(bool isEnemy) {
        return (isEnemy != IsEnemy());
    }

    public bool IsDefending() {
        return IsDefending(false);
    }
    public bool IsDefending(bool isEnemy) {
        return !IsAttacking(isEnemy);
    }

    public Army GetArmy() {
        if (overmapNodeArmyHolder != null) {
            return overmapNodeArmyHolder.GetArmy();
        } else {
            return null;
        }
    }

    public int GetGoldAmount() {
        return goldAmount;
    }
    public void AddGoldAmount(int amount) {
        goldAmount += amount;
    }
    public void RemoveGoldAmount(int amount) {
        goldAmount -= amount;
    }
    public bool CanReceiveGoldAmount(int amount) {
        return goldAmount < goldAmountMax;
    }
    /// <summary>
    /// Empties the node's gold and returns the amount that was there.
    /// </summary>
    public int GetAndRemoveGoldAmount() {
        int removeGoldAmount = goldAmount;
        RemoveGoldAmount(removeGoldAmount);
        return removeGoldAmount;
    }
    public bool IsDead() {
        return dead;
    }

    /// <summary>
    /// Looks the castle up through Overmap only while the cache is null, so the first call after a
    /// load with "-1", or on a fresh node, fills it.
    /// </summary>
    public OvermapNode GetLinkedCastle() {
        if (linkedCastle == null) {
            linkedCastle = Overmap.GetLinkedCastle(this);
        }
        return linkedCastle;
    }

    public bool IsTemporaryNode() {
        return type == Type.Wilderness || type == Type.Convoy;
    }
    /// <summary>
    /// True only for wilderness and convoy nodes that have died.
    /// </summary>
    public bool IsTemporaryNodeFinished() {
        return IsTemporaryNode() && IsDead();
    }

    public void OvermapDamage(int damage) {
        GetArmy().RemoveSoldierAmount(damage);
    }
    /// <summary>
    /// Castles, villages and outposts add twice their difficulty; for example, difficulty 3 gives
    /// 6.
    /// </summary>
    public int GetBonusOvermapBattleDamage() {
        switch (type) {
            case Type.Castle:
            case Type.Village:
            case Type.Outpost:
                return difficulty * 2;
            default:
                return 0;
        }
    }

    /// <summary>
    /// A winning castle, outpost or village left with no soldiers is given one, so the depleted
    /// checks below do not destroy it. Outposts and villages that end depleted die, reset to level
    /// 0 and broadcast here, while depleted castles and all convoy and wilderness nodes go through
    /// NodeRaided. Enemy castles and villages hand their stored gold to the player before it is
    /// zeroed.
    /// </summary>
    public void OvermapBattleOver(bool won) {
        if (type == Type.Outpost || type == Type.Castle || type == Type.Village) {
            if (won && GetArmy().IsDepleted()) {
                // Leave a dude behind
                GetArmy().soldierAmount = 1;
            }
        }
        switch (type) {
            case Type.Outpost:
                if (GetArmy().IsDepleted()) {
                    dead = true;
                    SetOvermapUpgradeLevel(0);
                    OvermapFeed.AddEvent_NodeDestroyed(this);
                    Event_Speaker.Broadcast(Event_Trigger.Overmap_NodeDead, this);
                }
                break;
            case Type.Castle:
                if (GetArmy().IsDepleted()) {
                    if (IsEnemy()) {
                        // Give gold to the player
                        GameState.AddGold(goldAmount);
                    }
                    goldAmount = 0;
                    NodeRaided();
                    Event_Speaker.Broadcast(Event_Trigger.Castle_TakenOver, this);
                }
                break;
            case Type.Village:
                if (GetArmy().IsDepleted()) {
                    if (IsEnemy()) {
                        // Give gold to the player
                        GameState.AddGold(goldAmount);
                    }
                    goldAmount = 0;
                    dead = true;
                    SetOvermapUpgradeLevel(0);
                    OvermapFeed.AddEvent_NodeDestroyed(this);
                    Event_Speaker.Broadcast(Event_Trigger.Overmap_NodeDead, this);
                }
                break;
            case Type.Convoy:
                Overmap_Convoy convoy = (Overmap_Convoy)overmapUnit;
                // Gold goes to the player only when the convoy itself died and was an enemy.
                if (convoy.IsDead() && convoy.IsEnemy()) {
                    GameState.AddGold(convoy.goldAmount);
                }
                NodeRaided();
                break;
            case Type.Wilderness:
                NodeRaided();
                break;
        }

        // Anything changes?
        Overmap.OvermapNodeRaided(this);
    }

    /// <summary>
    /// Castles are never marked dead. A depleted castle is passed to region.CastleTakenOver along
    /// with whether it was friendly before the change. Outposts and villages die only when
    /// depleted, while wilderness and convoy nodes die on every raid and pass it to their overmap
    /// unit. Overmap.NodeRaided is told in every case.
    /// </summary>
    public void NodeRaided() {
        switch (type) {
            case Type.Outpost:
                if (GetArmy().IsDepleted()) {
                    dead = true;
                    SetOvermapUpgradeLevel(0);
                    OvermapFeed.AddEvent_NodeDestroyed(this);
                }
                break;
            case Type.Castle:
                if (GetArmy().IsDepleted()) {
                    bool isFriendly = !IsEnemy();
                    region.CastleTakenOver(isFriendly);
                    OvermapFeed.AddEvent_CastleTaken(this);
                }
                break;
            case Type.Village:
                if (GetArmy().IsDepleted()) {
                    dead = true;
                    SetOvermapUpgradeLevel(0);
                    OvermapFeed.AddEvent_NodeDestroyed(this);
                }
                break;
            case Type.Wilderness:
            case Type.Convoy:
                if (overmapUnit != null) {
                    overmapUnit.NodeRaided();
                }
                dead = true;
                break;
        }
        Overmap.NodeRaided(this);
    }

    /// <summary>
    /// Only clears the dead flag; army, gold and upgrade level stay as they are.
    /// </summary>
    public void Rebuild() {
        dead = false;
    }

    /// <summary>
    /// After flipping the holder and the heroes, the level resets to 0, which reruns setup. When
    /// overmapNodeInfo is set, that rebuilds nodeHeroList from presets, so the heroes flipped here
    /// are replaced.
    /// </summary>
    public void ChangeTeamIsEnemy(bool teamIsEnemy) {
        if (overmapNodeArmyHolder != null) {
            overmapNodeArmyHolder.ChangeTeamIsEnemy(teamIsEnemy);
        }
        foreach (Hero_Info hero in nodeHeroList) {
            hero.isEnemy = teamIsEnemy;
        }
        SetOvermapUpgradeLevel(0);
    }




    public int GetUnitsMaxAtOnce(bool IsEnemy) {
        // Reads the side's soldiers still in reserve on the battle map.
        int armyAmount = GameHandler.mapArmiesFighting.GetSoldierAmount(IsEnemy);
        return GetUnitsMaxAtOnce(armyAmount);
    }
    /// <summary>
    /// Armies under 50 count as 50. Wilderness allows the whole army on the field at once, convoys
    /// a third and other types half. For example, 30 soldiers in a village gives 25, and 120 in a
    /// convoy gives 40.
    /// </summary>
    public int GetUnitsMaxAtOnce(int armyAmount) {
        switch (type) {
            case Type.Wilderness:
                if (armyAmount < 50) {
                    armyAmount = 50;
                }
                return armyAmount;
            case Type.Convoy:
                if (armyAmount < 50) {
                    armyAmount = 50;
                }
                return armyAmount / 3;
            default:
                if (armyAmount < 50) {
                    armyAmount = 50;
                }
                return armyAmount / 2;
        }
    }
    public int GetUnitsToSpawnPerWave(bool IsEnemy) {
        int armyAmount = GameHandler.mapArmiesFighting.GetSoldierAmount(IsEnemy);
        return GetUnitsToSpawnPerWave(armyAmount);
    }
    /// <summary>
    /// Convoys send their whole allowance in one wave, and other types a fifth of it. For example,
    /// 200 soldiers in a village gives 100 at once and 20 per wave.
    /// </summary>
    public int GetUnitsToSpawnPerWave(int armyAmount) {
        switch (type) {
            case Type.Convoy: return GetUnitsMaxAtOnce(armyAmount);
            default: return GetUnitsMaxAtOnce(armyAmount) / 5;
        }
    }

    void GetArmyDifferenceRatio(out float friendlyRatio, out float enemyRatio) {
        if (GameHandler.mapArmiesFighting.GetSoldierAmount(false) > GameHandler.mapArmiesFighting.GetSoldierAmount(true)) {
            // Friendly army has more
            float ratio = GameHandler.mapArmiesFighting.GetSoldierAmount(true) / (float)GameHandler.mapArmiesFighting.GetSoldierAmount(false);
            friendlyRatio = 1f;
            enemyRatio = ratio;
        } else {
            // Enemy army has more
            float ratio = GameHandler.mapArmiesFighting.GetSoldierAmount(false) / (float)GameHandler.mapArmiesFighting.GetSoldierAmount(true);
            enemyRatio = 1f;
            friendlyRatio = ratio;
        }
    }


    /// <summary>
    /// Loads the prefab named after the map and copies the HQ positions, start positions and
    /// map-area corners from its Info child. Only the first case group also reads capture points,
    /// appending one per child of Info/CapturePoints. The lists are appended to, so they must be
    /// emptied before any second call.
    /// </summary>
    public void SetupNodeMap(NodeMap map) {
        nodeMap = map;
        switch (map) {
            case NodeMap.Village_1:
            case NodeMap.Outpost_1:
            case NodeMap.Village_Tutorial:





            case NodeMap.Nodes_2_1:
            case NodeMap.Nodes_2_2:
            case NodeMap.Nodes_2_3:
            case NodeMap.Nodes_3_1:
            case NodeMap.Nodes_3_2:
            case NodeMap.Nodes_4_1:
            case NodeMap.Nodes_4_2:
            case NodeMap.Nodes_4_3:
            case NodeMap.Nodes_4_4:
            case NodeMap.Nodes_5_1:
                mapPrefab = Resource_Loader.Load("Maps/pfMap_" + map);
                // mapPrefabInfo is declared here and reused by the second case group, because a
                // switch block shares one scope.
                Transform mapPrefabInfo = mapPrefab.Find("Info");
                foreach (Transform transform in mapPrefabInfo.Find("CapturePoints")) {
                    CapturePoint_Info capturePointMapInfo = transform.GetComponent<CapturePoint_Info>();
                    // Each capture point keeps its position relative to the prefab plus the name
                    // and links from its CapturePoint_Info component.
                    capturePointInfoList.Add(new CapturePoint.Info(transform.localPosition, capturePointMapInfo.Name, capturePointMapInfo.links));
                }

                hqInfoAttacker = new Headquarters.Info(mapPrefabInfo.Find("HQ_Attacker").localPosition);
                hqInfoDefender = new Headquarters.Info(mapPrefabInfo.Find("HQ_Defender").localPosition);
                playerStartPosition_Attack = mapPrefabInfo.Find("AttackerStart").localPosition;
                playerStartPosition_Defend = mapPrefabInfo.Find("DefenderStart").localPosition;
                mapAreasMin = mapPrefabInfo.Find("MapAreas_Min").localPosition;
                mapAreasMax = mapPrefabInfo.Find("MapAreas_Max").localPosition;
                break;
            case NodeMap.Castle_1:
            case NodeMap.Castle_Small:
            case NodeMap.Castle_Small_2:
            case NodeMap.Castle_Small_3:
            case NodeMap.Convoy_1:
            case NodeMap.Wilderness_1:
            case NodeMap.Wilderness_Small:
            case NodeMap.Wilderness_Medium:
            case NodeMap.Wilderness_Large:
            case NodeMap.Tutorial:
            case NodeMap.Castle_Final:
            case NodeMap.Multiplayer_Defense_1:
            case NodeMap.Multiplayer_Defense_2:
            case NodeMap.Multiplayer_Defense_3:
            case NodeMap.Challenge_Bleeding:
            case NodeMap.Challenge_ArcherSurround:
            case NodeMap.Challenge_ProvideSupport:
            case NodeMap.Challenge_SuperSelf:
                mapPrefab = Resource_Loader.Load("Maps/pfMap_" + map);
                mapPrefabInfo = mapPrefab.Find("Info");
                hqInfoAttacker = new Headquarters.Info(mapPrefabInfo.Find("HQ_Attacker").localPosition);
                hqInfoDefender = new Headquarters.Info(mapPrefabInfo.Find("HQ_Defender").localPosition);
                playerStartPosition_Attack = mapPrefabInfo.Find("AttackerStart").localPosition;
                playerStartPosition_Defend = mapPrefabInfo.Find("DefenderStart").localPosition;
                mapAreasMin = mapPrefabInfo.Find("MapAreas_Min").localPosition;
                mapAreasMax = mapPrefabInfo.Find("MapAreas_Max").localPosition;
                break;
        }
    }

    /// <summary>
    /// Maps at difficulty 0 get no capture point turrets.
    /// </summary>
    public bool ShouldBuildCapturePointTurret() {
        return difficulty > 0;
    }

    /// <summary>
    /// This getter and the ones below are lookup tables over difficulty. The default label shares
    /// case 0, so a negative value or one above 4 gets the level-0 result; difficulty 3, for
    /// example, returns 0.50 here and 100 turret health.
    /// </summary>
    public float GetCapturePointTurretFireRate() {
        switch (difficulty) {
            default:
            case 0: return 0.75f;
            case 1: return 0.75f;
            case 2: return 0.65f;
            case 3: return 0.50f;
            case 4: return 0.40f;
        }
    }
    public int GetCapturePointTurretHealth() {
        switch (difficulty) {
            default:
            case 0: return 50;
            case 1: return 50;
            case 2: return 75;
            case 3: return 100;
            case 4: return 150;
        }
    }
    public float GetCapturePointTurretAttackDistance() {
        switch (difficulty) {
            default:
            case 0: return 100f;
            case 1: return 100f;
            case 2: return 150f;
            case 3: return 170f;
            case 4: return 200f;
        }
    }
    public int GetCapturePointTurretMaxAttackerCount() {
        switch (difficulty) {
            default:
            case 0: return 20;
            case 1: return 20;
            case 2: return 27;
            case 3: return 32;
            case 4: return 40;
        }
    }
    /// <summary>
    /// Convoy health goes from 50 at level 0 to 100 at level 1, then rises by 50 per level, with a
    /// jump to 300 at level 4.
    /// </summary>
    public int GetConvoyHealth() {
        switch (difficulty) {
            default:
            case 0: return 50;
            case 1: return 100;
            case 2: return 150;
            case 3: return 200;
            case 4: return 300;
        }
    }
    public int GetCapturePointTentHealth() {
        switch (difficulty) {
            default:
            case 0: return 40;
            case 1: return 50;
            case 2: return 60;
            case 3: return 80;
            case 4: return 100;
        }
    }
    public int GetCapturePointThroneHealth() {
        switch (difficulty) {
            default:
            case 0: return 100;
            case 1: return 125;
            case 2: return 150;
            case 3: return 175;
            case 4: return 200;
        }
    }
    public int GetOuterGateHealth() {
        switch (difficulty) {
            default:
            case 0: return 60;
            case 1: return 80;
            case 2: return 100;
            case 3: return 120;
            case 4: return 150;
        }
    }
    public int GetOuterGateMaxAttackerCount() {
        switch (difficulty) {
            default:
            case 0: return 25;
            case 1: return 30;
            case 2: return 35;
            case 3: return 40;
            case 4: return 50;
        }
    }
    public int GetCourtyardGateHealth() {
        switch (difficulty) {
            default:
            case 0: return 100;
            case 1: return 140;
            case 2: return 180;
            case 3: return 220;
            case 4: return 300;
        }
    }
    public int GetCourtyardGateMaxAttackerCount() {
        switch (difficulty) {
            default:
            case 0: return 35;
            case 1: return 40;
            case 2: return 50;
            case 3: return 60;
            case 4: return 70;
        }
    }

    /// <summary>
    /// Moves at most 10 soldiers per call from the player's army into the garrison, limited by the
    /// garrison max. It returns true whenever the player had any soldiers, even if none fit.
    /// </summary>
    public bool TryGiveUnits_Player() {
        int amountToGive = GameState.playerInfo.GetArmySoldierAmount();
        if (amountToGive > 0) {
            if (amountToGive > 10) {
                // Do not give more than 10 units at a time
                amountToGive = 10;
            }
            int amountToAdd = TryAddSoldiersAtMost(amountToGive);
            GameState.playerInfo.overmapHero.RemoveSoldierAmount(amountToAdd);
            return true;
        } else {
            // Player has no amount to give
            return false;
        }
    }
    /// <summary>
    /// Takes at most 10 soldiers per call, capped by how many the player can recruit and by what
    /// the garrison can give. The army-size achievement is checked after every transfer.
    /// </summary>
    public bool TryTakeUnits_Player() {
        int amountToGrab = GameState.playerInfo.GetAmountOfSoldiersPlayerCanRecruit();
        if (amountToGrab > 0) {
            if (amountToGrab > 10) {
                // Do not grab more than 10 units at a time
                amountToGrab = 10;
            }
            int amountToGrabLocal = TryRemoveSoldiersAtMost(amountToGrab);
            GameState.playerInfo.overmapHero.AddSoldierAmount(amountToGrabLocal);
            if (GameState.playerInfo.overmapHero.GetArmy().soldierAmount >= 200) {
                // Army Size is now >= 200
                Steamworks_Stats.TryAchievement("getArmy200");
            }
            return true;
        } else {
            // No soldiers to grab from this place
            return false;
        }
    }

    public int TryGiveUnits(int amountToAdd) {
        int amountToTake = TryAddSoldiersAtMost(amountToAdd);
        return amountToTake;
    }
    public int TryTakeUnits(int amountToGrab) {
        int amountGrabbed = TryRemoveSoldiersAtMost(amountToGrab);
        return amountGrabbed;
    }

    public bool IsNodeInFinalRegion() {
        // True only on the large map, and only for regionList[18].
        return Overmap.map == Overmap.Map.Large && region == Overmap.regionList[18];
    }

    /// <summary>
    /// Builds a new dictionary on each call, with keys 0 to 10. GetUnitTypeSpawnLevelArr uses its
    /// count as the upper bound for the keys it picks.
    /// </summary>
    public static Dictionary<int, int[]> GetDifficultyDic() {
        return new Dictionary<int, int[]>() {
            [0] /*  region: 0   */ = new int[] { 1, 0 },
            [1] /*  region: 1   */ = new int[] { 1, 0, 0, 0, 0, 1 },
            [2] /*  region: 2   */ = new int[] { 1, 0, 0, 0, 1, 1 },
            [3] /*  region: 3   */ = new int[] { 1, 0, 0, 1, 1, 1 },
            [4] /*  region: 4   */ = new int[] { 1, 0, 0, 1, 1, 1, 0, 2 },
            [5] /*  region: 5   */ = new int[] { 1, 0, 0, 1, 1, 1, 1, 2 },
            [6] /*  region: 6   */ = new int[] { 1, 0, 0, 1, 1, 1, 1, 2, 2 },
            [7] /*  region: 7   */ = new int[] { 1, 0, 1, 1, 1, 1, 2, 2 },
            [8] /*  region: 8   */ = new int[] { 1, 1, 1, 1, 1, 1, 2, 2 },
            [9] /*  region: 9   */ = new int[] { 1, 1, 1, 1, 1, 2, 2 },
            [10] /* region: 10  */ = new int[] { 1, 1, 1, 1, 2, 2 },
        };
    }

    /// <summary>
    /// Sums the node's difficulty, a region term and a node-type term. The region term is the
    /// region count divided by 3 and rounded down, plus 1 at 10 regions and 1 more at 15. Example:
    /// a castle at difficulty 2 with 12 regions gets region 4+1=5 and node 2+1=3, a total of 10, so
    /// minions use key 10, archers 8 and shielders 7. Each index is clamped to 0..10.
    /// </summary>
    public int[] GetUnitTypeSpawnLevelArr(Unit.Type unitType) {
        Dictionary<int, int[]> dic = GetDifficultyDic();
        int dicLength = dic.Count; // Number of difficulty levels in the dictionary

        int regionAmount = Region.GetControlledRegions(false).Count; // How many regions the enemy has

        int totalRegionDiff = Mathf.FloorToInt(((float)regionAmount / 3f));
        if (regionAmount >= 10) {
            totalRegionDiff += 1;
        }
        if (regionAmount >= 15) {
            totalRegionDiff += 1;
        }

        int nodeDiff = 0;
        switch (type) {
            default:
                nodeDiff = 0;
                break;
            case Type.Wilderness:
            case Type.Convoy:
                // Integer division, so a region term of 5 gives 2.
                nodeDiff = totalRegionDiff / 2;
                break;
            case Type.Village:
                nodeDiff = 0;
                if (regionAmount >= 10) {
                    nodeDiff += 1;
                }
                break;
            case Type.Outpost:
                nodeDiff = 1;
                if (regionAmount >= 10) {
                    nodeDiff += 1;
                }
                break;
            case Type.Castle:
                nodeDiff = 2;
                if (regionAmount >= 10) {
                    nodeDiff += 1;
                }
                if (regionAmount >= 15) {
                    nodeDiff += 1;
                }
                break;
        }

        // Total difficulty
        int difficultyTotal = difficulty + totalRegionDiff + nodeDiff;
        if (unitType == Unit.Type.Minion) {
            Debug.Log("Difficulty Total: " + difficultyTotal + "; Defense: " + difficulty + "; Region: " + totalRegionDiff + "; Node: " + nodeDiff);
        }

        int index_minion = difficultyTotal;
        int index_archer = difficultyTotal - 2;
        int index_shielder = difficultyTotal - 3;

        // Ensure they can't go to return above the permitted index (This is possible)
        if (index_minion < 0) { index_minion = 0; }
        if (index_minion >= dicLength) { index_minion = dicLength - 1; }
        if (index_archer < 0) { index_archer = 0; }
        if (index_archer >= dicLength) { index_archer = dicLength - 1; }
        if (index_shielder < 0) { index_shielder = 0; }
        if (index_shielder >= dicLength) { index_shielder = dicLength - 1; }

        switch (unitType) {
            // Any unit type not listed gets key 0.
            default: return dic[0];
            // Friendly unit types ignore the node and use the player's upgrade levels as keys
            // directly, without clamping.
            case Unit.Type.FMinion: return dic[GameState.overmapUpgrades.GetMinionLevel()];
            case Unit.Type.FArrow: return dic[GameState.overmapUpgrades.GetArrowLevel()];
            case Unit.Type.FShielder: return dic[GameState.overmapUpgrades.GetShielderLevel()];

            case Unit.Type.Minion: return dic[index_minion];
            case Unit.Type.Arrow: return dic[index_archer];
            case Unit.Type.Shielder: return dic[index_shielder];
        }
    }

    public string GetTypeString() {
        return GetTypeString(type);
    }
    /// <summary>
    /// Types without a localization key here, such as Tutorial, Multiplayer_Defense and Empty, fall
    /// back to the enum name.
    /// </summary>
    public static string GetTypeString(Type type) {
        switch (type) {
            default: return "" + type;
            case Type.Castle: return Localization.GetString(Localization.Key.Castle);
            case Type.Village: return Localization.GetString(Localization.Key.Village);
            case Type.Outpost: return Localization.GetString(Localization.Key.Outpost);
            case Type.Hideout: return Localization.GetString(Localization.Key.Hideout);
            case Type.Convoy: return Localization.GetString(Localization.Key.Convoy);
            case Type.Wilderness: return Localization.GetString(Localization.Key.Wilderness);
        }
    }







    public static string Save_Static(OvermapNode single) { return single.Save(); }
    /// <summary>
    /// The field positions here are the indices the string constructor reads, so new fields must go
    /// at the end. References are stored as indices into Overmap's lists, and a missing army holder
    /// as an empty string.
    /// </summary>
    public string Save() {
        string[] stringArr = new string[] {
                "" + type,
                MyUtils.Save_Vector2(position),
                "" + difficulty,
                "" + goldAmount,
                "" + goldAmountMin,
                "" + goldAmountMax,
                "" + armySoldierAmountMin,
                "" + armySoldierAmountMax,
                "" + armySoldierAmountMaxBase,
                "" + maxRoamerAmount,
                "" + roamerArmySize,
                "" + roamerArmySizeBase,
                "" + convoyGoldAmount,
                "" + convoyArmySize,
                dead == true ? "1" : "0",
                "" + MyUtils.Save_Index(Overmap.nodeList, linkedCastle),
                MyUtils.Save_Index_List(Overmap.roamerList, roamerList),
                "" + MyUtils.Save_Index(Overmap.regionList, region),
                "" + nodeMap,
                MyUtils.Save_List(nodeHeroList, Hero_Info.Save_Static, "#HEROINFOLIST#"),
                overmapNodeArmyHolder == null ? "" : overmapNodeArmyHolder.Save(),
                "" + upgradeLevel,
                overmapNodeInfo.Save(),
                MyUtils.Save_List(heroRecruitInfoList, Hero_Recruit_Info.Save_Static, "#HERORECRUITINFOLIST#"),
                MyUtils.Save_Float(repairTimer)
            };
        // No field may contain this separator. Nested lists use their own separators, so they stay
        // inside a single field.
        return string.Join("#OVERMAPNODE#", stringArr);
    }

    public static OvermapNode Load(string save) { return new OvermapNode(save); }
}
