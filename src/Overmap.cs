/*
 * Holds the whole overmap world as shared static state: the chosen map, the region and node lists,
 * the lists of roamers, convoys, heroes, buildings and rocks, and the player's hero and hideout
 * node. Init builds this state fresh for a game mode, and Load rebuilds it from a string made by
 * Save. Both are guarded by one flag that only ResetInit clears, so whichever runs first after a
 * reset does the work and the other returns at once. Update is then called with each frame's delta
 * time. It steps every region, node and unit in a fixed order and drops units that report dead.
 * The other methods spawn, remove, find or link units, route reinforcements and convoys, and turn
 * references into indexed strings for saving.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

using Steamworks;

using myNameSpace;

/// <summary>
/// Every member is static, so all callers share one world. The lists below stay null until Init or
/// Load assigns them.
/// </summary>
public static class Overmap {
    /// <summary>
    /// Save writes the member's name into the save string and Load parses it back from that name,
    /// so renaming a member changes what old saves resolve to.
    /// </summary>
    public enum Map { Alpha, Large, Empty }

    /// <summary>
    /// Set by Init or Load and cleared only by ResetInit. While it is true, both Init and Load
    /// return without doing anything.
    /// </summary>
    private static bool isInit = false;
    public static bool AlreadyRanInit() {
        return isInit;
    }

    /// <summary>
    /// Assigned by Init from the game mode, or by Load from the saved name. It picks which
    /// textures, region counts, node prefab and hero layout are used.
    /// </summary>
    public static Map map;
    /// <summary>
    /// Assigned in both Init and Load. SaveMapAlphaPNGs tints region lines with these two colours,
    /// so they must be set before it runs.
    /// </summary>
    public static Color colorFriendly;
    public static Color colorEnemy;
    public static Texture2D texRegionVisibleAreas;
    public static Sprite spriteRegionVisibleAreas;

    /// <summary>
    /// The index carries meaning. Region i pairs with Region.regionColors[i], with the i-th entry
    /// of the map's region info array and with the area key Region_i_RoamPositions. Region 0 also
    /// holds the player's hideout.
    /// </summary>
    public static List<Region> regionList;
    /// <summary>
    /// Holds every node built from the map prefab plus the hideout. Saves refer to nodes by their
    /// position in this list, so the order at Save time must be rebuilt exactly at Load time.
    /// </summary>
    public static List<OvermapNode> nodeList;
    /// <summary>
    /// Saved references to roamers, convoys, heroes and buildings are positions in these lists, so
    /// removing an entry shifts the indices of every later entry.
    /// </summary>
    public static List<Overmap_Roamer> roamerList;
    public static List<Overmap_Convoy> convoyList;
    public static List<Overmap_Hero> heroList;
    public static List<Overmap_Building> buildingList;
    public static List<Overmap_Rock> rockList;
    public static OvermapNode overmapNodePlayerHideout;
    /// <summary>
    /// After a Load, this is assigned only when SaveLoad.LinkReferences fires, because it is stored
    /// as an index into heroList.
    /// </summary>
    public static Overmap_Hero overmapPlayer;

    /// <summary>
    /// A single extra node that Update steps each frame. LoadedOvermap unlinks it from every region
    /// and clears it. It is kept apart from temporaryNodeList.
    /// </summary>
    public static OvermapNode temporaryNode;
    /// <summary>
    /// Holds nodes that live until IsTemporaryNodeFinished returns true. Update then unlinks each
    /// finished node from every region and drops it from this list.
    /// </summary>
    public static List<OvermapNode> temporaryNodeList;

    /// <summary>
    /// Copy of the last value passed to Update. It can be read by anything that runs after Update
    /// in the same frame.
    /// </summary>
    public static float deltaTime;

    /// <summary>
    /// Raised by Init and Load. Nothing in this class lowers it.
    /// </summary>
    public static bool fogOfWarRenderTextureClear = false;

    #region Roamers Off/On Map // Convoys // Hero // Buildings
    /// <summary>
    /// Clears the guard here and in GameState and OvermapFeed, so the next Init or Load rebuilds
    /// everything. The static lists keep their old contents until that rebuild replaces them.
    /// </summary>
    public static void ResetInit() {
        isInit = false;
        GameState.ResetInit();
        OvermapFeed.ResetInit();
        GameState_Stats.Init();
    }

    /// <summary>
    /// Builds a new world for the given mode. Campaign, NewGamePlus and both multiplayer modes
    /// build the Large map on a 144 by 144 pathfinding grid. Any other mode builds the Empty map on
    /// a 10 by 10 grid. Each branch follows the same order: map assets, region and node lists, roam
    /// areas, hideout, unit lists and player hero. Only the first two branches then spawn roamers
    /// at each castle.
    /// </summary>
    public static void Init(GameState.GameMode gameMode) {
        // A second call after a successful Init or Load does nothing until ResetInit runs.
        if (isInit) { return; }
        fogOfWarRenderTextureClear = true;
        isInit = true;

        colorFriendly = MyUtils.GetColor255(0f, 149f, 255f, 255f);
        colorEnemy = MyUtils.GetColor255(214f, 36f, 36f, 255f);

        #region Init Regions and Nodes
        // Campaign and NewGamePlus share one case body, and Multiplayer_Lobby and
        // Multiplayer_Defense share the other.
        switch (gameMode) {
            case GameState.GameMode.Campaign:
            case GameState.GameMode.NewGamePlus:
            #region Campaign SinglePlayer
            map = Map.Large;
            SteamManager.SetupUsableFriendsList();
            // The local is not read again. Only constructing it with the Large grid size and the
            // Large region colour texture matters here.
            MyPathfinding instance_Campaign = new MyPathfinding(144, 144, SpriteHolder.instance.tex_RegionsColorAreas_Large);
            Region.Init_RegionColors();
            Overmap_Battle.Init_Static();
            // Map areas are built before the roam loop below, which reads
            // Overmap_MapAreas.areasDic.
            OvermapBuilder.Build_MapAreas(map);
            Region.Init_Static(map);
            OvermapFeed.Init();
            // GameState.Init runs before the player hero is built, because that step reads
            // GameState.playerInfo.
            GameState.Init(gameMode);
            regionList = new List<Region>();
            nodeList = new List<OvermapNode>();
            temporaryNodeList = new List<OvermapNode>();
            // Regions must exist before nodes are built. BuildOvermap_Nodes looks up each node's
            // region by position and attaches the node to it.
            BuildOvermap_Regions(map);
            BuildOvermap_Nodes(map);
            // Each region i needs the key Region_i_RoamPositions in the area dictionary. For
            // example, the Large map builds 33 regions, so keys Region_0_RoamPositions through
            // Region_32_RoamPositions must exist.
            for (int i = 0; i < regionList.Count; i++) {
                regionList[i].SetRoamerAreas(Overmap_MapAreas.areasDic["Region_" + i + "_RoamPositions"]);
            }

            #region Spawn Player's Hideout
            overmapNodePlayerHideout = new OvermapNode();
            // The hideout sits at x 744.5 on Large and x 385.5 on Alpha, with y 32.8 in both
            // cases.
            if (map == Map.Alpha) {
                overmapNodePlayerHideout.position = new Vector2(385.5f, 32.8f);
            } else if (map == Map.Large) {
                overmapNodePlayerHideout.position = new Vector2(744.5f, 32.8f);
            }
            overmapNodePlayerHideout.type = OvermapNode.Type.Hideout;
            // The hideout holds 0 to 50 soldiers and 0 to 100000 gold. The Base field keeps a copy
            // of the starting maximum of 50.
            overmapNodePlayerHideout.armySoldierAmountMin = 0;
            overmapNodePlayerHideout.armySoldierAmountMax = 50;
            overmapNodePlayerHideout.armySoldierAmountMaxBase = overmapNodePlayerHideout.armySoldierAmountMax;
            overmapNodePlayerHideout.goldAmountMin = 0;
            overmapNodePlayerHideout.goldAmountMax = 100000;
            // The hideout's holder gets the arguments false and 0. Map nodes in BuildOvermap_Nodes
            // pass their info's isEnemy and -1 instead.
            overmapNodePlayerHideout.overmapNodeArmyHolder = new Overmap_NodeArmyHolder(overmapNodePlayerHideout, false, 0);
            #endregion Spawn Player's Hideout

            // The hideout is tied to region 0 directly rather than found by position. It is added
            // to nodeList but not to the region's own node set.
            overmapNodePlayerHideout.region = regionList[0];
            overmapNodePlayerHideout.SetOvermapNodeInfo(OvermapNode_Info.GetHideoutNodeInfo());
            overmapNodePlayerHideout.Init();
            // It is added after all prefab nodes, so its index in nodeList equals the prefab node
            // count. Save stores that index, and Load uses it to find the hideout again.
            nodeList.Add(overmapNodePlayerHideout);

            roamerList = new List<Overmap_Roamer>();
            convoyList = new List<Overmap_Convoy>();
            heroList = new List<Overmap_Hero>();
            buildingList = new List<Overmap_Building>();
            rockList = new List<Overmap_Rock>();

            #region Spawn Player
            // The player starts 22.2 units above the hideout: y 55 against the hideout's 32.8, on
            // the same x.
            Overmap_Hero player = null;
            if (map == Map.Alpha) {
                player = new Overmap_Hero(new Vector2(385.5f, 55f), GameState.playerInfo.army, GameState.playerInfo.skeleton);
            } else if (map == Map.Large) {
                player = new Overmap_Hero(new Vector2(744.5f, 55f), GameState.playerInfo.army, GameState.playerInfo.skeleton);
            }
            overmapPlayer = player;
            // Both references point to the same hero, so GameState and this class agree on who the
            // player is.
            GameState.playerInfo.overmapHero = player;
            // The player is the first entry in heroList after Init.
            heroList.Add(player);
            #endregion Spawn Player

            // Roamers spawn last. By then roamerList exists and BuildOvermap_Nodes has set each
            // region's castle.
            foreach (Region region in regionList) {
                region.castle.Init_SpawnAllRoamers();
            }
            #endregion Campaign SinglePlayer
            break;
            // Same steps as the campaign branch, with the Large positions written in directly.
            case GameState.GameMode.Multiplayer_Lobby:
            case GameState.GameMode.Multiplayer_Defense:
            #region MultiPlayer
            map = Map.Large;
            SteamManager.SetupUsableFriendsList();
            MyPathfinding instance_Multi = new MyPathfinding(144, 144, SpriteHolder.instance.tex_RegionsColorAreas_Large);
            Region.Init_RegionColors();
            Overmap_Battle.Init_Static();
            OvermapBuilder.Build_MapAreas(map);
            Region.Init_Static(map);
            OvermapFeed.Init();
            GameState.Init(gameMode);
            regionList = new List<Region>();
            nodeList = new List<OvermapNode>();
            temporaryNodeList = new List<OvermapNode>();
            BuildOvermap_Regions(map);
            BuildOvermap_Nodes(map);
            for (int i = 0; i < regionList.Count; i++) {
                regionList[i].SetRoamerAreas(Overmap_MapAreas.areasDic["Region_" + i + "_RoamPositions"]);
            }

            #region Spawn Player's Hideout
            overmapNodePlayerHideout = new OvermapNode();
            overmapNodePlayerHideout.position = new Vector2(744.5f, 32.8f);
            overmapNodePlayerHideout.type = OvermapNode.Type.Hideout;
            overmapNodePlayerHideout.armySoldierAmountMin = 0;
            overmapNodePlayerHideout.armySoldierAmountMax = 50;
            overmapNodePlayerHideout.armySoldierAmountMaxBase = overmapNodePlayerHideout.armySoldierAmountMax;
            overmapNodePlayerHideout.goldAmountMin = 0;
            overmapNodePlayerHideout.goldAmountMax = 100000;
            overmapNodePlayerHideout.overmapNodeArmyHolder = new Overmap_NodeArmyHolder(overmapNodePlayerHideout, false, 0);
            #endregion Spawn Player's Hideout

            overmapNodePlayerHideout.region = regionList[0];
            overmapNodePlayerHideout.SetOvermapNodeInfo(OvermapNode_Info.GetHideoutNodeInfo());
            overmapNodePlayerHideout.Init();
            nodeList.Add(overmapNodePlayerHideout);

            roamerList = new List<Overmap_Roamer>();
            convoyList = new List<Overmap_Convoy>();
            heroList = new List<Overmap_Hero>();
            buildingList = new List<Overmap_Building>();
            rockList = new List<Overmap_Rock>();

            #region Spawn Player
            Overmap_Hero player_M2 = null;
            // Same spot as the Large campaign start: 22.2 units above the hideout.
            player_M2 = new Overmap_Hero(new Vector2(744.5f, 55f), GameState.playerInfo.army, GameState.playerInfo.skeleton);
            overmapPlayer = player_M2;
            GameState.playerInfo.overmapHero = player_M2;
            heroList.Add(player_M2);
            #endregion Spawn Player

            foreach (Region region in regionList) {
                region.castle.Init_SpawnAllRoamers();
            }
            #endregion MultiPlayer
            break;

            #region Invalid Params
            // Any other mode builds the Empty map. It gets a hideout of type Empty with no
            // position or limits set, puts the player at the origin and spawns no roamers.
            default:
            Map mapSel = Map.Empty;

            map = mapSel;
            SteamManager.SetupUsableFriendsList();
            MyPathfinding instance_DefaultEmpty = new MyPathfinding(10, 10, SpriteHolder.instance.tex_RegionsColorAreas_Empty);
            Region.Init_RegionColors();
            Overmap_Battle.Init_Static();
            OvermapBuilder.Build_MapAreas(map);
            Region.Init_Static(map);
            OvermapFeed.Init();
            GameState.Init(gameMode);
            regionList = new List<Region>();
            nodeList = new List<OvermapNode>();
            temporaryNodeList = new List<OvermapNode>();
            // On Empty, BuildOvermap_Regions creates exactly one region, because the total there
            // is 0 and the loop runs total + 1 times. That is why regionList[0] below exists.
            BuildOvermap_Regions(map);
            BuildOvermap_Nodes(map);
            for (int i = 0; i < regionList.Count; i++) {
                regionList[i].SetRoamerAreas(Overmap_MapAreas.areasDic["Region_" + i + "_RoamPositions"]);
            }

            #region Spawn Player's Hideout
            // No position or army limits are set here, so the hideout keeps whatever a new
            // OvermapNode starts with.
            overmapNodePlayerHideout = new OvermapNode();
            overmapNodePlayerHideout.type = OvermapNode.Type.Empty;
            overmapNodePlayerHideout.overmapNodeArmyHolder = new Overmap_NodeArmyHolder(overmapNodePlayerHideout, false, 0);
            #endregion Spawn Player's Hideout

            overmapNodePlayerHideout.region = regionList[0];
            overmapNodePlayerHideout.SetOvermapNodeInfo(OvermapNode_Info.GetHideoutNodeInfo());
            overmapNodePlayerHideout.Init();
            nodeList.Add(overmapNodePlayerHideout);

            roamerList = new List<Overmap_Roamer>();
            convoyList = new List<Overmap_Convoy>();
            heroList = new List<Overmap_Hero>();
            buildingList = new List<Overmap_Building>();
            rockList = new List<Overmap_Rock>();

            #region Spawn Player
            // The player is placed at the origin because the Empty map has no hideout position to
            // offset from.
            Overmap_Hero player_DefaultEmpty = new Overmap_Hero(new Vector2(0f, 0f), GameState.playerInfo.army, GameState.playerInfo.skeleton);
            overmapPlayer = player_DefaultEmpty;
            GameState.playerInfo.overmapHero = overmapPlayer;
            heroList.Add(player_DefaultEmpty);
            #endregion Spawn Player
            break;
            #endregion
        }

        #endregion Init Regions and Nodes
    }
    /// <summary>
    /// Adds a fixed set of enemy heroes for the given map. Init does not call it, so it must run
    /// after Init or Load has built regionList. The Large entries also read roamerAreas[0], which
    /// needs the roam areas set. Each entry passes a position, true, a number, a home region and
    /// another number.
    /// </summary>
    public static void SpawnInitialHeroes(Overmap.Map map) {
        switch (map) {
            case Map.Alpha:
            // Alpha entries reach regionList[8], the last of the nine regions built for Alpha.
            heroList.Add(new Overmap_Hero(new Vector2(380f, 350f), true, 50, regionList[1], 0));
            heroList.Add(new Overmap_Hero(new Vector2(380f, 500f), true, 50, regionList[3], 2));
            heroList.Add(new Overmap_Hero(new Vector2(400f, 500f), true, 40, regionList[2], 1));
            heroList.Add(new Overmap_Hero(new Vector2(380f, 500f), true, 50, regionList[7], 4));
            heroList.Add(new Overmap_Hero(new Vector2(380f, 600f), true, 60, regionList[4], 5));
            heroList.Add(new Overmap_Hero(new Vector2(380f, 600f), true, 80, regionList[6], 5));
            heroList.Add(new Overmap_Hero(new Vector2(380f, 600f), true, 50, regionList[8], 3));
            heroList.Add(new Overmap_Hero(new Vector2(380f, 600f), true, 40, regionList[6], 3));
            heroList.Add(new Overmap_Hero(new Vector2(380f, 600f), true, 40, regionList[5], 4));
            break;
            case Map.Large:
            // The first three Large heroes use fixed positions. The rest start at the first roam
            // point of their home region.
            heroList.Add(new Overmap_Hero(new Vector2(780f, 350f), true, 50, regionList[1], 0));
            heroList.Add(new Overmap_Hero(new Vector2(780f, 350f), true, 50, regionList[3], 2));
            heroList.Add(new Overmap_Hero(new Vector2(780f, 350f), true, 40, regionList[2], 1));
            // Indices up to 32 require the 33 regions of the Large map.
            heroList.Add(new Overmap_Hero(regionList[26].roamerAreas[0], true, 50, regionList[26], 4));
            heroList.Add(new Overmap_Hero(regionList[4].roamerAreas[0], true, 60, regionList[4], 5));
            heroList.Add(new Overmap_Hero(regionList[9].roamerAreas[0], true, 80, regionList[9], 5));
            heroList.Add(new Overmap_Hero(regionList[30].roamerAreas[0], true, 50, regionList[30], 3));
            heroList.Add(new Overmap_Hero(regionList[6].roamerAreas[0], true, 40, regionList[6], 3));
            heroList.Add(new Overmap_Hero(regionList[11].roamerAreas[0], true, 40, regionList[11], 4));
            heroList.Add(new Overmap_Hero(regionList[19].roamerAreas[0], true, 100, regionList[19], 5));
            heroList.Add(new Overmap_Hero(regionList[23].roamerAreas[0], true, 100, regionList[23], 5));
            heroList.Add(new Overmap_Hero(regionList[25].roamerAreas[0], true, 100, regionList[25], 5));
            heroList.Add(new Overmap_Hero(regionList[10].roamerAreas[0], true, 80, regionList[10], 4));
            heroList.Add(new Overmap_Hero(regionList[28].roamerAreas[0], true, 80, regionList[28], 4));
            heroList.Add(new Overmap_Hero(regionList[29].roamerAreas[0], true, 100, regionList[29], 5));
            heroList.Add(new Overmap_Hero(regionList[32].roamerAreas[0], true, 100, regionList[32], 5));
            // Regions 32 and 18 each receive two identical entries.
            heroList.Add(new Overmap_Hero(regionList[32].roamerAreas[0], true, 100, regionList[32], 5));
            heroList.Add(new Overmap_Hero(regionList[14].roamerAreas[0], true, 80, regionList[14], 4));
            heroList.Add(new Overmap_Hero(regionList[18].roamerAreas[0], true, 100, regionList[18], 5));
            heroList.Add(new Overmap_Hero(regionList[18].roamerAreas[0], true, 100, regionList[18], 5));
            break;
            case Map.Empty:
            //No Heroes yet on empty maps, just need player free spawn
            break;
        }
    }

    /// <summary>
    /// Rebuilds the world from a Save string. The string is split on #OVERMAP# into sections read
    /// by fixed index: 0 roamers, 1 player index, 2 regions, 3 nodes, 4 convoys, 5 heroes, 6
    /// hideout index, 7 map name, 8 buildings and 9 rocks. This matches the order Save writes.
    /// Unlike Init, it does not call GameState.Init.
    /// </summary>
    public static void Load(string save) {
        if (isInit) { return; }
        fogOfWarRenderTextureClear = true;
        isInit = true;
        colorFriendly = MyUtils.GetColor255(0f, 149f, 255f, 255f);
        colorEnemy = MyUtils.GetColor255(214f, 36f, 36f, 255f);

        #region Load Regions and Nodes
        string[] content = MyUtils.SplitString(save, "#OVERMAP#");
        // This call runs before content[7] is read, with Alpha as the default value. Sections 8
        // and 9 get the same treatment further down, with an empty default.
        MyUtils.StringArrPushIfIndex(7, ref content, "Alpha");
        map = MyUtils.GetEnumFromString<Map>(content[7]);
        SteamManager.SetupUsableFriendsList();
        Texture2D texRegionColorsChosen;
        int instance_regionPathfindingChosenWidth, instance_regionPathfindingChosenHeight;
        // An unparsed or unknown value lands on the Alpha settings, because default shares its
        // case. That gives a 72 by 72 grid and the Alpha colour texture.
        switch (map) {
            default:
            case Map.Alpha:
            texRegionColorsChosen = SpriteHolder.instance.tex_RegionsColorAreas;
            instance_regionPathfindingChosenWidth = 72;
            instance_regionPathfindingChosenHeight = 72;
            break;
            case Map.Large:
            texRegionColorsChosen = SpriteHolder.instance.tex_RegionsColorAreas_Large;
            instance_regionPathfindingChosenWidth = 144;
            instance_regionPathfindingChosenHeight = 144;
            break;
            case Map.Empty:
            texRegionColorsChosen = SpriteHolder.instance.tex_RegionsColorAreas_Empty;
            instance_regionPathfindingChosenWidth = 10;
            instance_regionPathfindingChosenHeight = 10;
            break;
        }
        // The local is not read again. Only constructing it with the chosen grid size and texture
        // matters here.
        MyPathfinding instance_Load = new MyPathfinding(instance_regionPathfindingChosenWidth, instance_regionPathfindingChosenHeight, texRegionColorsChosen);

        Region.Init_RegionColors();
        Overmap_Battle.Init_Static();
        OvermapBuilder.Build_MapAreas(map);
        Region.Init_Static(map);
        OvermapFeed.Init();
        // Regions are first rebuilt from assets in asset order. Region.LoadAll then applies saved
        // section 2 to those existing objects.
        regionList = new List<Region>();
        BuildOvermap_Regions(map);
        Region.LoadAll(content[2]);
        // Roam areas are set after LoadAll, from the same dictionary keys Init uses.
        for (int i = 0; i < regionList.Count; i++) {
            regionList[i].SetRoamerAreas(Overmap_MapAreas.areasDic["Region_" + i + "_RoamPositions"]);
        }

        // Each list is parsed from its own section, using the inner marker that Save wrote for
        // that list.
        roamerList = MyUtils.Load_List<Overmap_Roamer>(content[0], Overmap_Roamer.Load, "#OVERMAPROAMERLIST#");
        convoyList = MyUtils.Load_List<Overmap_Convoy>(content[4], Overmap_Convoy.Load, "#OVERMAPCONVOYLIST#");
        heroList = MyUtils.Load_List<Overmap_Hero>(content[5], Overmap_Hero.Load, "#OVERMAPHEROLIST#");

        MyUtils.StringArrPushIfIndex(8, ref content, string.Empty);
        buildingList = MyUtils.Load_List<Overmap_Building>(content[8], Overmap_Building.Load, "#OVERMAPBUILDINGLIST#");
        MyUtils.StringArrPushIfIndex(9, ref content, string.Empty);
        rockList = MyUtils.Load_List<Overmap_Rock>(content[9], Overmap_Rock.Load, "#OVERMAPROCKLIST#");

        // The player is resolved later, when SaveLoad.LinkReferences is invoked, from the heroList
        // index in section 1. The closure keeps the content array alive until then, and each Load
        // adds another handler.
        SaveLoad.LinkReferences += delegate() {
            overmapPlayer = MyUtils.Load_Index<Overmap_Hero>(heroList, content[1]);
        };

        // Nodes load after the unit lists. temporaryNodeList starts empty, because temporary nodes
        // are not saved.
        nodeList = MyUtils.Load_List<OvermapNode>(content[3], OvermapNode.Load, "#OVERMAPNODELIST#");
        temporaryNodeList = new List<OvermapNode>();
        // The hideout is resolved at once from section 6, unlike the player, which waits for
        // LinkReferences.
        overmapNodePlayerHideout = MyUtils.Load_Index<OvermapNode>(nodeList, content[6]);
        #endregion Load Regions and Nodes
    }

    /// <summary>
    /// Creates regionTotal + 1 regions: 9 for Alpha, 33 for Large and 1 for Empty. Region i takes
    /// the i-th colour and the i-th entry of the map's region info array, so both arrays need at
    /// least that many entries. An unknown map falls to the Alpha values.
    /// </summary>
    static void BuildOvermap_Regions(Map map) {
        int regionTotal;
        switch (map) {
            default:
            case Map.Alpha: regionTotal = 8; break;
            case Map.Large: regionTotal = 32; break;
            case Map.Empty: regionTotal = 0; break;
        }

        for (int i = 0; i < regionTotal + 1; i++) {
            Region region = new Region();
            // The region is appended before its fields are filled. regionList must already exist,
            // and both Init and Load create it first.
            regionList.Add(region);
            region.regionColor = Region.regionColors[i];

            switch (map) {
                default:
                case Map.Alpha:
                region.regionArea = SpriteHolder.instance.map_Alpha_MapRegionInfoArr[i].regionArea;
                region.regionAreaPixelsOrigin = SpriteHolder.instance.map_Alpha_MapRegionInfoArr[i].regionAreaPixelsOrigin;
                region.regionLines = SpriteHolder.instance.map_Alpha_MapRegionInfoArr[i].regionLines;
                region.regionLinesSprite = SpriteHolder.instance.map_Alpha_MapRegionInfoArr[i].regionLinesSprite;
                region.regionLinesSpriteBlue = SpriteHolder.instance.map_Alpha_MapRegionInfoArr[i].regionLinesSpriteBlue;
                region.regionLinesSpriteRed = SpriteHolder.instance.map_Alpha_MapRegionInfoArr[i].regionLinesSpriteRed;
                break;
                case Map.Large:
                region.regionArea = SpriteHolder.instance.map_Large_MapRegionInfoArr[i].regionArea;
                region.regionAreaPixelsOrigin = SpriteHolder.instance.map_Large_MapRegionInfoArr[i].regionAreaPixelsOrigin;
                region.regionLines = SpriteHolder.instance.map_Large_MapRegionInfoArr[i].regionLines;
                region.regionLinesSprite = SpriteHolder.instance.map_Large_MapRegionInfoArr[i].regionLinesSprite;
                region.regionLinesSpriteBlue = SpriteHolder.instance.map_Large_MapRegionInfoArr[i].regionLinesSpriteBlue;
                region.regionLinesSpriteRed = SpriteHolder.instance.map_Large_MapRegionInfoArr[i].regionLinesSpriteRed;
                break;
                case Map.Empty:
                region.regionArea = SpriteHolder.instance.map_Empty_MapRegionInfoArr[i].regionArea;
                region.regionAreaPixelsOrigin = SpriteHolder.instance.map_Empty_MapRegionInfoArr[i].regionAreaPixelsOrigin;
                region.regionLines = SpriteHolder.instance.map_Empty_MapRegionInfoArr[i].regionLines;
                region.regionLinesSprite = SpriteHolder.instance.map_Empty_MapRegionInfoArr[i].regionLinesSprite;
                region.regionLinesSpriteBlue = SpriteHolder.instance.map_Empty_MapRegionInfoArr[i].regionLinesSpriteBlue;
                region.regionLinesSpriteRed = SpriteHolder.instance.map_Empty_MapRegionInfoArr[i].regionLinesSpriteRed;
                break;
            }
        }
    }

    /// <summary>
    /// For each region, finds the pixels whose colour in the region colour texture lies within 5 of
    /// that region's colour. It copies the line texture's pixels at those spots into a plain layer,
    /// a red-tinted layer and a blue-tinted layer. It then crops each layer to the region's
    /// bounding box and writes three PNG files to the working directory. The switch is on the
    /// constant Map.Large, so the Large textures and 33 regions are used.
    /// </summary>
    static void SaveMapAlphaPNGs() {
        Texture2D texRegionLines, texRegionColorsChosen;
        int regionTotal;
        switch (Map.Large) {
            default:
            case Map.Alpha:
            texRegionLines = SpriteHolder.instance.tex_Regions_Lines;
            texRegionColorsChosen = SpriteHolder.instance.tex_RegionsColorAreas;
            regionTotal = 8;
            break;
            case Map.Large:
            texRegionLines = SpriteHolder.instance.tex_Regions_Lines_Large;
            texRegionColorsChosen = SpriteHolder.instance.tex_RegionsColorAreas_Large;
            regionTotal = 32;
            break;
            case Map.Empty:
            texRegionLines = SpriteHolder.instance.tex_Regions_Lines_Empty;
            texRegionColorsChosen = SpriteHolder.instance.tex_RegionsColorAreas_Empty;
            regionTotal = 1;
            break;
        }

        Color transparent = new Color(0f, 0f, 0f, 0f);
        Color lineColor = new Color(0f, 0f, 0f, 1f);

        // Builds an opaque black base for the RGB24 texture and a fully transparent base for the
        // three line layers, both sized from the colour texture. SetPixels expects an array that
        // matches the block size, so the line texture has to match the colour texture's size.
        Color[] defaultColorArr = new Color[texRegionColorsChosen.width * texRegionColorsChosen.height];
        for (int i = 0; i < defaultColorArr.Length; i++) {
            defaultColorArr[i] = lineColor;
        }
        Color[] transparentColorArr = new Color[texRegionColorsChosen.width * texRegionColorsChosen.height];
        for (int i = 0; i < transparentColorArr.Length; i++) {
            transparentColorArr[i] = transparent;
        }
        for (int r = 0; r < regionTotal + 1; r++) {
            Region region = new Region();
            // Also appends a new Region to regionList for every index it processes.
            regionList.Add(region);
            region.regionColor = Region.regionColors[r];
            Texture2D tex = new Texture2D(texRegionColorsChosen.width, texRegionColorsChosen.height, TextureFormat.RGB24, false);
            Texture2D texRegionLinesTmp = new Texture2D(texRegionLines.width, texRegionLines.height, TextureFormat.ARGB32, false);
            Texture2D texRegionLinesTmpRed = new Texture2D(texRegionLines.width, texRegionLines.height, TextureFormat.ARGB32, false);
            Texture2D texRegionLinesTmpBlue = new Texture2D(texRegionLines.width, texRegionLines.height, TextureFormat.ARGB32, false);

            tex.SetPixels(0, 0, texRegionColorsChosen.width, texRegionColorsChosen.height, defaultColorArr);
            texRegionLinesTmp.SetPixels(0, 0, texRegionLines.width, texRegionLines.height, transparentColorArr);
            texRegionLinesTmpRed.SetPixels(0, 0, texRegionLines.width, texRegionLines.height, transparentColorArr);
            texRegionLinesTmpBlue.SetPixels(0, 0, texRegionLines.width, texRegionLines.height, transparentColorArr);

            // These start values are above any expected pixel index, so the first matching pixel
            // replaces them. The maximums start at 0.
            int findMaxX_minX = 2040;
            int findMaxY_minY = 2048;
            int findMaxX = 0;
            int findMaxY = 0;
            for (int i = 0; i < texRegionColorsChosen.width; i++) {
                for (int h = 0; h < texRegionColorsChosen.height; h++) {
                    Color tCol = texRegionColorsChosen.GetPixel(i, h);
                    // A tolerance of 5 lets pixels slightly off the exact region colour still
                    // count toward the bounding box and the copied lines.
                    if (MyUtils.IsColorSimilar255(tCol, region.regionColor, 5)) {
                        if (i < findMaxX_minX) { findMaxX_minX = i; }
                        if (h < findMaxY_minY) { findMaxY_minY = h; }
                        if (i > findMaxX) { findMaxX = i; }
                        if (h > findMaxY) { findMaxY = h; }

                        texRegionLinesTmp.SetPixel(i, h, texRegionLines.GetPixel(i, h));

                        // The same line pixel is tinted with the enemy colour for the red layer
                        // and the friendly colour for the blue layer.
                        texRegionLinesTmpRed.SetPixel(i, h, MyUtils.TintColor(texRegionLines.GetPixel(i, h), Overmap.colorEnemy));
                        texRegionLinesTmpBlue.SetPixel(i, h, MyUtils.TintColor(texRegionLines.GetPixel(i, h), Overmap.colorFriendly));
                    }
                }
            }
            // Width and height are the maximum minus the minimum. For example, matching columns 10
            // to 20 give a width of 10 starting at column 10.
            int writeXLength = findMaxX - findMaxX_minX;
            int writeYLength = findMaxY - findMaxY_minY;

            // Apply pushes the edited pixels to the GPU copy. GetPixels below reads the CPU copy,
            // starting at the bounding box's lower corner.
            texRegionLinesTmp.Apply();
            texRegionLinesTmpRed.Apply();
            texRegionLinesTmpBlue.Apply();

            Debug.Log("Region: " + r + " ## " + findMaxX_minX + ", " + findMaxY_minY);

            Texture2D regionLineOnly = new Texture2D(writeXLength, writeYLength, TextureFormat.ARGB32, false);
            regionLineOnly.SetPixels(texRegionLinesTmp.GetPixels(findMaxX_minX, findMaxY_minY, writeXLength, writeYLength));
            byte[] bytes = regionLineOnly.EncodeToPNG();
            // The file name carries the region index r, and the red and blue variants add a suffix
            // to it. The path is relative to the working directory.
            System.IO.File.WriteAllBytes("Map_Large_RegionLines_" + r + ".png", bytes);

            Texture2D regionLineRun = new Texture2D(writeXLength, writeYLength, TextureFormat.ARGB32, false);
            regionLineRun.SetPixels(texRegionLinesTmpRed.GetPixels(findMaxX_minX, findMaxY_minY, writeXLength, writeYLength));
            byte[] bytesR = regionLineRun.EncodeToPNG();
            System.IO.File.WriteAllBytes("Map_Large_RegionLines_" + r + "_Red.png", bytesR);

            Texture2D regionLinePlayer = new Texture2D(writeXLength, writeYLength, TextureFormat.ARGB32, false);
            regionLinePlayer.SetPixels(texRegionLinesTmpBlue.GetPixels(findMaxX_minX, findMaxY_minY, writeXLength, writeYLength));
            byte[] bytesB = regionLinePlayer.EncodeToPNG();
            System.IO.File.WriteAllBytes("Map_Large_RegionLines_" + r + "_Blue.png", bytesB);
        }
    }

    /// <summary>
    /// Turns each child of the map prefab's Nodes transform into an OvermapNode. Each child must
    /// carry an OvermapNode_InfoHolder, whose info supplies the node map and the army side. After
    /// Init, castles become their region's castle and every other node is added to the region's
    /// node set.
    /// </summary>
    static void BuildOvermap_Nodes(Map map) {
        Transform tf;
        switch (map) {
            default:
            case Map.Alpha: tf = SpriteHolder.instance.t_pfOvermap_Map; break;
            case Map.Large: tf = SpriteHolder.instance.t_pfOvermap_Map_Large; break;
            case Map.Empty: tf = SpriteHolder.instance.t_pfOvermap_Map_Empty; break;
        }
        foreach (Transform child in tf.Find("Nodes")) {
            OvermapNode overmapNode = new OvermapNode();
            // Uses the child's world position with z dropped.
            overmapNode.position = (Vector2)child.position;

            #region OvermapNode_Info Init
            OvermapNode_Info overmapNodeInfo = child.GetComponent<OvermapNode_InfoHolder>().overmapNodeInfo;
            overmapNode.SetOvermapNodeInfo(overmapNodeInfo);
            overmapNode.SetupNodeMap(overmapNodeInfo.nodeMap);
            // The -1 here differs from the 0 the hideout passes to the same constructor.
            overmapNode.overmapNodeArmyHolder = new Overmap_NodeArmyHolder(overmapNode, overmapNodeInfo.isEnemy, -1);
            #endregion

            nodeList.Add(overmapNode);
            // The region is found by position, which needs regionList to be fully built before
            // this runs.
            Region r = Region.GetRegionWithPosition(overmapNode.position);
            overmapNode.region = r;
            // Init runs after the region is assigned and before the type check below.
            overmapNode.Init();
            if (overmapNode.type == OvermapNode.Type.Castle) {
                r.SetCastle(overmapNode);
            } else {
                r.AddNode(overmapNode);
            }
        }
    }
    #endregion Roamers Off/On Map // Convoys // Hero // Buildings

    /// <summary>
    /// Returns false for a null or empty name, or if the name is already used by a hero on the map,
    /// by a recruitable hero offered by any node, or by the player. Lists that are still null
    /// before Init are skipped.
    /// </summary>
    public static bool IsHeroNameUnique(string Name) {
        if (Name == null || Name == string.Empty) {
            return false;
        }
        if (heroList != null) {
            foreach (Overmap_Hero hero in heroList) {
                if (hero.heroInfo != null) {
                    if (hero.heroInfo.NameEquals(Name)) {
                        return false;
                    }
                }
            }
        }

        if (nodeList != null) {
            foreach (OvermapNode node in nodeList) {
                foreach (Hero_Recruit_Info hri in node.heroRecruitInfoList) {
                    if (hri.heroInfo.NameEquals(Name)) {
                        return false;
                    }
                }
            }
        }

        // The player check compares GetName with plain ==, while the two checks above go through
        // NameEquals.
        if (overmapPlayer != null && overmapPlayer.heroInfo != null && overmapPlayer.GetName() == Name) {
            return false;
        }


        return true;
    }

    /// <summary>
    /// Scores progress in region 0 and maps the score to a rate. The Empty map returns 0.1.
    /// Otherwise a point is scored if region 0's first node is not enemy or is dead, and another if
    /// its castle is not enemy. A third is scored if the castle is not enemy and at least two
    /// regions are friendly. For example, a dead node, a friendly castle and 3 friendly regions
    /// score 3, giving 0.13; a score of 0 gives 0.04.
    /// </summary>
    public static float GetOvermapTimerModifier() {
        if (map == Map.Empty) { return 0.1f; }
        #region Check South East for win state
        Region regSE = regionList[0];
        int countWinStateMet = 0;
        // Reads nodeList[0] of region 0, so that region must hold at least one node.
        if (!regSE.nodeList[0].IsEnemy() || regSE.nodeList[0].IsDead()) { countWinStateMet++; }
        if (!regSE.castle.IsEnemy()) {
            countWinStateMet++;
            // This check sits inside the castle check, so the friendly region count adds nothing
            // while the castle is enemy.
            if (GetFriendlyRegionAmount() >= 2) { countWinStateMet++; }
        }
        #endregion

        #region Change Overmap Timer Modifier
        switch (countWinStateMet) {
            case 0: return 0.04f;
            case 1: return 0.06f;
            case 2: return 0.09f;
            default: return 0.13f;
        }
        #endregion
    }

    /// <summary>
    /// If the Overmap scene is active, the flash plays at once, passing whether the region is now
    /// friendly. Otherwise the flash is queued. The region tint refresh runs in both cases.
    /// </summary>
    public static void RegionTakenOver(Region region) {
        if (SceneManager.GetActiveScene().name == "Overmap") {
            OvermapSceneHandler.instance.FlashRegionTaken(region, !region.IsEnemy());
        } else {
            OvermapSceneHandler.EnqueueFlashRegionTaken(region);
        }
        OvermapHandler.instance.ShowTintedRegions();
    }

    /// <summary>
    /// Tidies state when the overmap is shown. It unlinks the single temporary node from every
    /// region and removes dead roamers and convoys. Dead roamers are also removed from their
    /// castle. Finally it lets Overmap_Battle handle battle endings.
    /// </summary>
    public static void LoadedOvermap() {
        #region Reset Temp
        if (temporaryNode != null) {
            foreach (Region r in regionList) {
                r.RemoveTemporaryNode(temporaryNode);
            }
            temporaryNode = null;
        }
        #endregion

        #region Check for Dead Roamers
        for (int i = 0; i < roamerList.Count; i++) {
            Overmap_Roamer roamer = roamerList[i];
            if (roamer.IsDead()) {
                roamer.castle.RemoveRoamer(roamer);
                // After RemoveAt, the next element shifts into slot i, so i is stepped back to
                // avoid skipping it.
                roamerList.RemoveAt(i); i--;
            }
        }
        #endregion Check for Dead Roamers

        #region Check for Dead Convoy
        for (int i = 0; i < convoyList.Count; i++) {
            Overmap_Convoy convoy = convoyList[i];
            if (convoy.IsDead()) {
                convoyList.RemoveAt(i); i--;
            }
        }
        #endregion Check for Dead Convoy

        #region Check for Battle Ending
        Overmap_Battle.LoadedOvermap();
        #endregion Check for Battle Ending
    }

    /// <summary>
    /// Advances the world by one frame. It adds deltaTime to GameState.overmapTimer, then updates
    /// regions, nodes, roamers, convoys, heroes, buildings, rocks and temporary nodes in that
    /// order. Battles are updated last.
    /// </summary>
    public static void Update(float deltaTime) {
        Overmap.deltaTime = deltaTime;
        GameState.overmapTimer += Overmap.deltaTime;

        #region Update All Regions
        for (int i = 0; i < regionList.Count; i++) {
            regionList[i].Update();
        }
        #endregion

        #region Update All Nodes
        for (int i = 0; i < nodeList.Count; i++) {
            nodeList[i].Update();
        }
        #endregion

        #region Update All Roamers
        // Iterating a copy lets roamerList change inside the loop without breaking iteration. A
        // dead roamer is removed from the real list right after its own update.
        List<Overmap_Roamer> roamerListToLoop = new List<Overmap_Roamer>(roamerList);
        for (int i = 0; i < roamerListToLoop.Count; i++) {
            Overmap_Roamer roamer = roamerListToLoop[i];
            roamer.Update();
            if (roamer.IsDead()) {
                roamerList.Remove(roamer);
            }
        }
        #endregion

        #region Update All Convoys
        foreach (Overmap_Convoy convoy in new List<Overmap_Convoy>(convoyList)) {
            convoy.Update();
            if (convoy.IsDead()) {
                convoyList.Remove(convoy);
            }
        }
        #endregion

        #region Update All Heroes
        // A plain index loop, so a hero added during the loop is also updated this frame. Dead
        // heroes are not removed here.
        for (int i = 0; i < heroList.Count; i++) {
            heroList[i].Update();
        }
        #endregion

        #region Update All Buildings
        foreach (Overmap_Building building in new List<Overmap_Building>(buildingList)) {
            building.Update();
            if (building.IsDead()) {
                buildingList.Remove(building);
            }
        }
        #endregion

        #region Update All Rocks
        // Rocks are updated but not removed here. DestroyRock takes them out of the list.
        foreach (Overmap_Rock rock in new List<Overmap_Rock>(rockList)) {
            rock.Update();
        }
        #endregion

        #region Update All Temporary Nodes
        // A finished node is unlinked from every region and dropped, with i stepped back. An
        // unfinished node is updated instead, so a finished node gets no final update.
        for (int i = 0; i < temporaryNodeList.Count; i++) {
            OvermapNode a_TempNode = temporaryNodeList[i];
            if (a_TempNode.IsTemporaryNodeFinished()) {
                foreach (Region r in regionList) {
                    r.RemoveTemporaryNode(a_TempNode);
                }
                temporaryNodeList.RemoveAt(i); i--;
            } else {
                a_TempNode.Update();
            }
        }
        // The single temporary node is updated separately and is not checked for being finished.
        if (temporaryNode != null) { temporaryNode.Update(); }
        #endregion

        Overmap_Battle.Update_Static(deltaTime);
    }

    /// <summary>
    /// Adds to the list only. No region is touched here, unlike removal, which unlinks the node
    /// from every region.
    /// </summary>
    public static void AddTemporaryNode(OvermapNode overmapNode) {
        temporaryNodeList.Add(overmapNode);
    }

    public static void RemoveTemporaryNode(OvermapNode overmapNode) {
        foreach (Region r in regionList) {
            r.RemoveTemporaryNode(overmapNode);
        }
        temporaryNodeList.Remove(overmapNode);
    }

    /// <summary>
    /// Collects every roamer, convoy, hero and building, then each node's army holder rather than
    /// the node itself. Rocks are not included.
    /// </summary>
    public static List<IOvermapBattleable> GetOvermapBattleableList() {
        List<IOvermapBattleable> list = new List<IOvermapBattleable>();
        foreach (Overmap_Roamer roamer in roamerList) {
            list.Add(roamer);
        }
        foreach (Overmap_Convoy convoy in convoyList) {
            list.Add(convoy);
        }
        foreach (Overmap_Hero hero in heroList) {
            list.Add(hero);
        }
        foreach (Overmap_Building building in buildingList) {
            list.Add(building);
        }
        foreach (OvermapNode node in nodeList) {
            list.Add(node.overmapNodeArmyHolder);
        }
        return list;
    }

    /// <summary>
    /// The distance must be strictly below range, so a unit exactly at range is left out. Nodes
    /// again contribute their army holder.
    /// </summary>
    public static List<IOvermapBattleable> GetOvermapBattleableListWithinRange(Vector2 position, float range) {
        List<IOvermapBattleable> list = new List<IOvermapBattleable>();
        foreach (Overmap_Roamer roamer in roamerList) {
            if (Vector3.Distance(position, roamer.GetPosition()) < range) { list.Add(roamer); }
        }
        foreach (Overmap_Convoy convoy in convoyList) {
            if (Vector3.Distance(position, convoy.GetPosition()) < range) { list.Add(convoy); }
        }
        foreach (Overmap_Hero hero in heroList) {
            if (Vector3.Distance(position, hero.GetPosition()) < range) { list.Add(hero); }
        }
        foreach (Overmap_Building building in buildingList) {
            if (Vector3.Distance(position, building.GetPosition()) < range) { list.Add(building); }
        }
        foreach (OvermapNode node in nodeList) {
            if (Vector3.Distance(position, node.GetPosition()) < range) { list.Add(node.overmapNodeArmyHolder); }
        }
        return list;
    }

    /// <summary>
    /// Filters the range list down to the given side, stepping i back after each removal.
    /// </summary>
    public static List<IOvermapBattleable> GetOvermapBattleableListWithinRange(Vector2 position, float range, bool isEnemy) {
        List<IOvermapBattleable> list = GetOvermapBattleableListWithinRange(position, range);
        for (int i = 0; i < list.Count; i++) {
            if (list[i].IsEnemy() != isEnemy) {
                list.RemoveAt(i); i--;
            }
        }
        return list;
    }

    /// <summary>
    /// A unit counts as alive while it is still in its list. Any other kind of unit, such as a
    /// building, returns false.
    /// </summary>
    public static bool OvermapUnitStillAlive(IOvermapUnit unit) {
        if (unit is Overmap_Roamer) {
            return roamerList.IndexOf((Overmap_Roamer)unit) != -1;
        } else if (unit is Overmap_Convoy) {
            return convoyList.IndexOf((Overmap_Convoy)unit) != -1;
        } else if (unit is Overmap_Hero) {
            return heroList.IndexOf((Overmap_Hero)unit) != -1;
        } else {
            return false;
        }
    }

    /// <summary>
    /// Applies the same filters as RequestRoamerReinforcements, except the region check. It returns
    /// true at the first roamer that passes, without sending it anywhere.
    /// </summary>
    public static bool CanAnyRoamerGoToReinforce(OvermapNode overmapNode, bool teamIsEnemy, float maxDistance = 100f) {
        foreach (Overmap_Roamer roamer in roamerList) {
            if (!roamer.CanReinforceNode(overmapNode)) { continue; }
            if (roamer.IsEnemy() != teamIsEnemy) { continue; }
            if (IsCurrentlyEngagedInBattle(roamer.GetArmy())) { continue; }
            float distanceToOvermapNode = Vector3.Distance(overmapNode.GetPosition(), roamer.GetPosition());
            if (distanceToOvermapNode >= maxDistance) { continue; }
            return true;
        }
        return false;
    }

    /// <summary>
    /// Picks the nearest roamer on the given side that can reinforce the node, is not in the active
    /// battle and is closer than maxDistance. If asked, it also skips roamers whose castle is in
    /// the node's own region. The chosen roamer is sent and returned; null means none qualified.
    /// For example, if roamers at 40 and 70 qualify, the one at 40 is sent.
    /// </summary>
    public static Overmap_Roamer RequestRoamerReinforcements(OvermapNode overmapNode, bool teamIsEnemy, float maxDistance = 100f, bool ignoreFromThisRegion = false) {
        Overmap_Roamer terget = null;
        for (int i = 0; i < roamerList.Count; i++) {
            Overmap_Roamer roamer = roamerList[i];
            if (!roamer.CanReinforceNode(overmapNode)) { continue; }
            if (roamer.IsEnemy() != teamIsEnemy) { continue; }
            if (IsCurrentlyEngagedInBattle(roamer.GetArmy())) { continue; }
            float distanceToOvermapNode = Vector3.Distance(overmapNode.GetPosition(), roamer.GetPosition());
            if (distanceToOvermapNode >= maxDistance) { continue; }
            if (ignoreFromThisRegion && roamer.castle.region == overmapNode.region) { continue; }
            if (terget == null) { terget = roamer; }
            else {
                // Only a strictly shorter distance replaces the current pick, so on a tie the
                // earlier roamer in the list is kept.
                if (distanceToOvermapNode < Vector3.Distance(terget.GetPosition(), overmapNode.GetPosition())) {
                    terget = roamer;
                }
            }
        }
        if (terget != null) {
            terget.GoToReinforceNode(overmapNode);
        }
        return terget;
    }

    public static void SpawnConvoy(Vector2 fromPos, bool isEnemy, OvermapNode to, int soldierAmount, int goldAmount) {
        Overmap_Convoy convoy = new Overmap_Convoy(fromPos, isEnemy, to, soldierAmount, goldAmount);
        convoyList.Add(convoy);
        Event_Speaker.Broadcast(Event_Trigger.Overmap_ConvoySpawned, convoy);
    }

    /// <summary>
    /// The destination is the castle of the region holding from. GetLinkedCastle returns null if no
    /// region claims that node.
    /// </summary>
    public static void SpawnConvoy(OvermapNode from, int soldierAmount, int goldAmount) {
        OvermapNode castle = GetLinkedCastle(from);
        Overmap_Convoy convoy = new Overmap_Convoy(from, castle, soldierAmount, goldAmount);
        convoyList.Add(convoy);
        Event_Speaker.Broadcast(Event_Trigger.Overmap_ConvoySpawned, convoy);
    }

    public static void SpawnConvoy(OvermapNode from, OvermapNode to, int soldierAmount, int goldAmount) {
        Overmap_Convoy convoy = new Overmap_Convoy(from, to, soldierAmount, goldAmount);
        convoyList.Add(convoy);
        Event_Speaker.Broadcast(Event_Trigger.Overmap_ConvoySpawned, convoy);
    }

    /// <summary>
    /// Delivers the convoy's gold and soldiers to its destination node, then removes the convoy
    /// from convoyList before the broadcast.
    /// </summary>
    public static void ConvoyReachedDestination(Overmap_Convoy overmapConvoy) {
        OvermapNode toCastle = overmapConvoy.to;
        toCastle.AddGoldAmount(overmapConvoy.goldAmount);
        toCastle.AddReinforcements(overmapConvoy.army.soldierAmount);
        convoyList.Remove(overmapConvoy);
        Event_Speaker.Broadcast(Event_Trigger.Overmap_ConvoyReachedDestination, overmapConvoy);
    }

    public static Overmap_Building SpawnBuilding(Vector2 position, bool isEnemy, Overmap_Building.Type buildingType) {
        Overmap_Building building = new Overmap_Building(position, isEnemy, buildingType);
        buildingList.Add(building);
        Event_Speaker.Broadcast(Event_Trigger.Overmap_BuildingSpawned, building);
        return building;
    }

    public static void BuildingDiedInOvermapBattle(Overmap_Building overmapBuilding) {
        buildingList.Remove(overmapBuilding);
        Event_Speaker.Broadcast(Event_Trigger.Overmap_BuildingDiedInOvermapBattle, overmapBuilding);
    }

    public static Overmap_Rock SpawnRock(Vector2 position, IOvermapBattleable target, int damage) {
        Overmap_Rock rock = new Overmap_Rock(position, target, damage);
        rockList.Add(rock);
        Event_Speaker.Broadcast(Event_Trigger.Overmap_RockSpawned, rock);
        return rock;
    }
    public static void DestroyRock(Overmap_Rock overmapRock) {
        rockList.Remove(overmapRock);
        Event_Speaker.Broadcast(Event_Trigger.Overmap_RockDestroyed, overmapRock);
    }

    /// <summary>
    /// Same as SpawnRoamer, but without the Overmap_RoamerSpawned broadcast.
    /// </summary>
    public static Overmap_Roamer SpawnRoamer_Silent(OvermapNode castle, List<Vector3> roamPositionList, int soldierAmount) {
        Overmap_Roamer roamer = new Overmap_Roamer(castle, roamPositionList, soldierAmount);
        roamerList.Add(roamer);
        return roamer;
    }
    public static Overmap_Roamer SpawnRoamer(OvermapNode castle, List<Vector3> roamPositionList, int soldierAmount) {
        Overmap_Roamer roamer = new Overmap_Roamer(castle, roamPositionList, soldierAmount);
        roamerList.Add(roamer);
        Event_Speaker.Broadcast(Event_Trigger.Overmap_RoamerSpawned, roamer);
        return roamer;
    }

    /// <summary>
    /// First tells the node, choosing the friendly or the opponent path by whether the two sides
    /// match. If the node's army is in the active battle, the roamer's army joins it, either merged
    /// or as a separate army. Otherwise the roamer joins the node's overmap battle. If that battle
    /// is missing, its soldiers are added to the node and merging is forced. A merged roamer leaves
    /// roamerList.
    /// </summary>
    public static void RoamerReinforcedNode(Overmap_Roamer overmapRoamer, OvermapNode destinationNode, bool mergeIntoDestinationNode) {
        if (overmapRoamer.IsEnemy() == destinationNode.IsEnemy()) {
            destinationNode.RoamerReinforced(overmapRoamer);
        } else {
            destinationNode.RoamerReinforced_Opponent(overmapRoamer);
        }

        if (IsCurrentlyEngagedInBattle(destinationNode)) {
            if (mergeIntoDestinationNode) {
                //Merge into current armySoldierAmount
                GameHandler.mapArmiesFighting.AddArmySoldierAmount(overmapRoamer.GetArmy());
            } else {
                GameHandler.mapArmiesFighting.AddArmy(overmapRoamer.GetArmy());
            }
        } else {
            Overmap_Battle battle = Overmap_Battle.GetBattleWithNode(destinationNode);
            if (battle == null) {
                //Get into battle now, by reinforcing node
                destinationNode.AddReinforcements(overmapRoamer.army.soldierAmount);
                // Forcing the merge here makes the roamer be removed below, since its soldiers now
                // live in the node.
                mergeIntoDestinationNode = true;
            } else {
                if (mergeIntoDestinationNode) {
                    battle.ReceiveReinforcements(overmapRoamer.IsEnemy(), overmapRoamer.GetArmy().soldierAmount);
                } else {
                    battle.AddUnit(overmapRoamer);
                }
            }
        }

        if (mergeIntoDestinationNode) {
            roamerList.Remove(overmapRoamer);
        }
        Event_Speaker.Broadcast(Event_Trigger.Overmap_RoamerReinforcedNode, overmapRoamer);
    }

    /// <summary>
    /// Follows the same routing as RoamerReinforcedNode, without the side check up front. Unlike a
    /// roamer, the hero is not removed from heroList here, even when merged.
    /// </summary>
    public static void HeroReinforcedNode(Overmap_Hero overmapHero, OvermapNode destinationNode, bool mergeIntoDestinationNode) {
        if (IsCurrentlyEngagedInBattle(destinationNode)) {
            if (mergeIntoDestinationNode) {
                //Merge into current armySoldierAmount
                GameHandler.mapArmiesFighting.AddArmySoldierAmount(overmapHero.GetArmy());
            } else {
                GameHandler.mapArmiesFighting.AddArmy(overmapHero.GetArmy());
            }
        } else {
            Overmap_Battle battle = Overmap_Battle.GetBattleWithNode(destinationNode);
            if (battle == null) {
                Debug.LogError("BUG! HERO CANNOT REINFORCE EMPTYNESS");
                // The soldiers are added to the node and merging is forced, as in the roamer case.
                destinationNode.AddReinforcements(overmapHero.army.soldierAmount);
                mergeIntoDestinationNode = true;
            } else {
                if (mergeIntoDestinationNode) {
                    battle.ReceiveReinforcements(overmapHero.IsEnemy(), overmapHero.GetArmy().soldierAmount);
                } else {
                    battle.AddUnit(overmapHero);
                }
            }
        }
        // Checked again after joining, so a hero that has entered the active battle is reported to
        // GameHandler.
        if (IsCurrentlyEngagedInBattle(destinationNode)) {
            GameHandler.HeroJoinedBattle(overmapHero);
        }
        Event_Speaker.Broadcast(Event_Trigger.Overmap_HeroReinforcedNode, overmapHero);
    }

    public static void RoamerDiedInOvermapBattle(Overmap_Roamer overmapRoamer) {
        roamerList.Remove(overmapRoamer);
        Event_Speaker.Broadcast(Event_Trigger.Overmap_RoamerDiedInOvermapBattle, overmapRoamer);
    }
    public static void ConvoyDiedInOvermapBattle(Overmap_Convoy overmapConvoy) {
        convoyList.Remove(overmapConvoy);
        Event_Speaker.Broadcast(Event_Trigger.Overmap_ConvoyDiedInOvermapBattle, overmapConvoy);
    }

    /// <summary>
    /// Returns the castle of the first region that reports the node as its own, or null if none
    /// does.
    /// </summary>
    public static OvermapNode GetLinkedCastle(OvermapNode from) {
        foreach (Region r in regionList) {
            if (r.IsNodeInRegion(from)) {
                return r.castle;
            }
        }
        return null;
    }

    /// <summary>
    /// Builds a node at the unit's position, with Wilderness type and map, the environment of the
    /// region at that spot, and an army holder around the unit's own army. Its maximum is the
    /// unit's soldier count at that moment. The node is not added to nodeList or to any region.
    /// </summary>
    public static OvermapNode GenerateWildernessNode(IOvermapUnit overmapUnit) {
        OvermapNode pNode = new OvermapNode();
        pNode.position = overmapUnit.GetPosition();
        pNode.type = OvermapNode.Type.Wilderness;
        pNode.environment = Region.GetRegionEnvironment(pNode.position);
        pNode.overmapUnit = overmapUnit;
        pNode.SetupNodeMap(OvermapNode.NodeMap.Wilderness_1);
        pNode.overmapNodeArmyHolder = new Overmap_NodeArmyHolder(pNode, overmapUnit.GetArmy());
        pNode.armySoldierAmountMax = overmapUnit.GetArmy().soldierAmount;
        pNode.armySoldierAmountMaxBase = pNode.armySoldierAmountMax;
        return pNode;
    }

    /// <summary>
    /// Same as the wilderness node, but with Convoy type and map and a difficulty of 0.
    /// </summary>
    public static OvermapNode GenerateConvoyNode(IOvermapUnit overmapUnit) {
        OvermapNode pNode = new OvermapNode();
        pNode.position = overmapUnit.GetPosition();
        pNode.environment = Region.GetRegionEnvironment(pNode.position);
        pNode.type = OvermapNode.Type.Convoy;
        pNode.overmapUnit = overmapUnit;
        pNode.SetupNodeMap(OvermapNode.NodeMap.Convoy_1);
        pNode.difficulty = 0;
        pNode.overmapNodeArmyHolder = new Overmap_NodeArmyHolder(pNode, overmapUnit.GetArmy());
        pNode.armySoldierAmountMax = overmapUnit.GetArmy().soldierAmount;
        pNode.armySoldierAmountMaxBase = pNode.armySoldierAmountMax;
        return pNode;
    }

    /// <summary>
    /// Built like a wilderness node, but no overmapUnit is set, because a building is passed
    /// instead of a unit.
    /// </summary>
    public static OvermapNode GenerateOvermapBuildingNode(Overmap_Building overmapBuilding) {
        OvermapNode pNode = new OvermapNode();
        pNode.position = overmapBuilding.GetPosition();
        pNode.type = OvermapNode.Type.Wilderness;
        pNode.environment = Region.GetRegionEnvironment(pNode.position);
        pNode.SetupNodeMap(OvermapNode.NodeMap.Wilderness_1);
        pNode.overmapNodeArmyHolder = new Overmap_NodeArmyHolder(pNode, overmapBuilding.GetArmy());
        pNode.armySoldierAmountMax = overmapBuilding.GetArmy().soldierAmount;
        pNode.armySoldierAmountMaxBase = pNode.armySoldierAmountMax;
        return pNode;
    }

    /// <summary>
    /// Collects the castles on the given side and sorts them nearest first. Each pass swaps any
    /// later castle that is nearer than the one at index i. For example, distances 30, 10, 20
    /// become 10, 30, 20 after i = 0, then 10, 20, 30. The hideout is not included.
    /// </summary>
    public static List<OvermapNode> GetCastleListSortedByClosest(Vector3 position, bool teamIsEnemy) {
        List<OvermapNode> castleList = new List<OvermapNode>();
        foreach (Region r in regionList) {
            if (r.castle.IsEnemy() == teamIsEnemy) {
                castleList.Add(r.castle);
            }
        }
        for (int i = 0; i < castleList.Count; i++) {
            for (int j = i + 1; j < castleList.Count; j++) {
                if (Vector3.Distance(position, castleList[j].GetPosition()) < Vector3.Distance(position, castleList[i].GetPosition())) {
                    OvermapNode tmp = castleList[i];
                    castleList[i] = castleList[j];
                    castleList[j] = tmp;
                }
            }
        }
        return castleList;
    }

    /// <summary>
    /// For the player side (teamIsEnemy false), the hideout also counts. It wins if it is nearer or
    /// if there is no friendly castle. For the enemy side, the result is null when no enemy castle
    /// exists.
    /// </summary>
    public static OvermapNode GetClosestCastle(Vector3 position, bool teamIsEnemy) {
        OvermapNode closest = null;
        foreach (Region r in regionList) {
            if (r.castle.IsEnemy() != teamIsEnemy) { continue; }
            if (closest == null) {
                closest = r.castle;
            } else if (Vector3.Distance(position, r.castle.GetPosition()) < Vector3.Distance(position, closest.GetPosition())) {
                closest = r.castle;
            }
        }
        if (!teamIsEnemy) {
            if (closest == null) {
                closest = overmapNodePlayerHideout;
            } else if (Vector3.Distance(position, overmapNodePlayerHideout.GetPosition()) < Vector3.Distance(position, closest.GetPosition())) {
                closest = overmapNodePlayerHideout;
            }
        }
        return closest;
    }

    public static bool IsCurrentlyEngagedInBattle(OvermapNode overmapNode) {
        return IsCurrentlyEngagedInBattle(overmapNode.GetArmy());
    }
    /// <summary>
    /// Returns false whenever no battle is active, whatever army is passed.
    /// </summary>
    public static bool IsCurrentlyEngagedInBattle(Army army) {
        if (GameHandler.IsBattleActive()) {
            return GameHandler.mapArmiesFighting.ContainsArmy(army);
        }
        return false;
    }

    /// <summary>
    /// Adds the offset to the distance and divides by speed. During an active battle, speed is
    /// first scaled by GameHandler.overmapTimerModifier. For example, distance 90, offset 10 and
    /// speed 5 give 20; with a modifier of 0.1 the same inputs give 200.
    /// </summary>
    public static float GetTimeToTravel(Vector3 startPos, Vector3 endPos, float speed, float distanceOffset) {
        float dist = Vector3.Distance(startPos, endPos) + distanceOffset;
        if (GameHandler.IsBattleActive()) {
            return dist / (speed * GameHandler.overmapTimerModifier);
        } else {
            return dist / speed;
        }
    }

    /// <summary>
    /// Lets every roamer react to the raided node.
    /// </summary>
    public static void NodeRaided(OvermapNode overmapNode) {
        foreach (Overmap_Roamer roamer in roamerList) {
            roamer.NodeRaided(overmapNode);
        }
    }

    /// <summary>
    /// Does the same as NodeRaided.
    /// </summary>
    public static void OvermapNodeRaided(OvermapNode overmapNode) {
        foreach (Overmap_Roamer roamer in roamerList) {
            roamer.NodeRaided(overmapNode);
        }
    }

    /// <summary>
    /// Adds the hero, then counts non-enemy heroes with the player included. At 10 or more, the
    /// achievement is tried again on every call.
    /// </summary>
    public static void NewFriendlyHero(Overmap_Hero overmapHero) {
        heroList.Add(overmapHero);
        int heroFriendlyAmount = 0;
        foreach (Overmap_Hero hero in heroList) {
            if (hero.IsEnemy()) { continue; }
            heroFriendlyAmount++;
        }
        if (heroFriendlyAmount >= 10) { Steamworks_Stats.TryAchievement("recruit10Knights"); }
        Event_Speaker.Broadcast(Event_Trigger.Overmap_HeroSpawned, overmapHero);
    }

    /// <summary>
    /// Unlike the count in NewFriendlyHero, this one skips the player.
    /// </summary>
    public static int GetFriendlyHeroAmount() {
        int heroFriendlyAmount = 0;
        foreach (Overmap_Hero hero in heroList) {
            if (hero.IsPlayer()) { continue; }
            if (hero.IsEnemy()) { continue; }
            heroFriendlyAmount++;
        }
        return heroFriendlyAmount;
    }

    public static int GetFriendlyRegionAmount() { /* 0 - 8 or larger maps */
        int regionFriendlyAmount = 0;
        foreach (Region r in regionList) {
            if (r.IsEnemy()) { continue; }
            regionFriendlyAmount++;
        }
        return regionFriendlyAmount;
    }

    #region Save/Load

    /// <summary>
    /// Encodes a reference as a type letter plus a list index. N is used for nodes, and a node's
    /// army holder is saved as its node's index. R, C, H and B stand for roamers, convoys, heroes
    /// and buildings. Anything else, null included, becomes 0. An item missing from its list
    /// encodes as -1, for example R-1.
    /// </summary>
    public static string Save_Index_IOvermapBattleable(IOvermapBattleable overmapBattleable) {
        if (overmapBattleable is OvermapNode) {
            return "N" + nodeList.IndexOf(overmapBattleable as OvermapNode);
        } else if (overmapBattleable is Overmap_NodeArmyHolder) {
            return "N" + nodeList.IndexOf((overmapBattleable as Overmap_NodeArmyHolder).overmapNode);
        } else if (overmapBattleable is Overmap_Roamer) {
            return "R" + roamerList.IndexOf(overmapBattleable as Overmap_Roamer);
        } else if (overmapBattleable is Overmap_Convoy) {
            return "C" + convoyList.IndexOf(overmapBattleable as Overmap_Convoy);
        } else if (overmapBattleable is Overmap_Hero) {
            return "H" + heroList.IndexOf(overmapBattleable as Overmap_Hero);
        } else if (overmapBattleable is Overmap_Building) {
            return "B" + buildingList.IndexOf(overmapBattleable as Overmap_Building);
        }
        return "0";
    }
    /// <summary>
    /// Reverses Save_Index_IOvermapBattleable. N returns the node's army holder, not the node. A -1
    /// index, an unparsable number or an unknown letter gives null. The lists must already be
    /// loaded, and an index past the end of its list throws.
    /// </summary>
    public static IOvermapBattleable Load_Index_IOvermapBattleable(string save) {
        if (save == "0") { return null; }
        int index;
        if (save[0] == 'N') {
            if (int.TryParse(save.Substring(1), out index) && index != -1) {
                return nodeList[index].overmapNodeArmyHolder;
            }
        } else if (save[0] == 'R') {
            if (int.TryParse(save.Substring(1), out index) && index != -1) {
                return roamerList[index];
            }
        } else if (save[0] == 'C') {
            if (int.TryParse(save.Substring(1), out index) && index != -1) {
                return convoyList[index];
            }
        } else if (save[0] == 'H') {
            if (int.TryParse(save.Substring(1), out index) && index != -1) {
                return heroList[index];
            }
        } else if (save[0] == 'B') {
            if (int.TryParse(save.Substring(1), out index) && index != -1) {
                return buildingList[index];
            }
        }
        return null;
    }


    /// <summary>
    /// Builds ten sections in the fixed order that Load reads by index. The player and hideout are
    /// stored as indices into heroList and nodeList, and the map as its enum name.
    /// </summary>
    public static string Save() {
        string[] saveSuperSpecialReductionToOldOvermap = new string[] {
            /* ROAMER */ MyUtils.Save_List<Overmap_Roamer>(roamerList, Overmap_Roamer.Save_Static, "#OVERMAPROAMERLIST#") ,
            /* PLAYER */ string.Empty + MyUtils.Save_Index<Overmap_Hero>(heroList, overmapPlayer),
            /* REGIONS */ Region.SaveAll(),
            /* NODES */ MyUtils.Save_List<OvermapNode>(nodeList, OvermapNode.Save_Static, "#OVERMAPNODELIST#"),
            /* CONVOY */ MyUtils.Save_List<Overmap_Convoy>(convoyList, Overmap_Convoy.Save_Static, "#OVERMAPCONVOYLIST#"),
            /* HERO */ MyUtils.Save_List<Overmap_Hero>(heroList, Overmap_Hero.Save_Static, "#OVERMAPHEROLIST#"),
            /* HOMENODE */ string.Empty + MyUtils.Save_Index<OvermapNode>(nodeList, overmapNodePlayerHideout),
            /* MAP */ ""+map,
            /* BUILDING */ MyUtils.Save_List<Overmap_Building>(buildingList, Overmap_Building.Save_Static, "#OVERMAPBUILDINGLIST#"),
            /* ROCK */ MyUtils.Save_List<Overmap_Rock>(rockList, Overmap_Rock.Save_Static, "#OVERMAPROCKLIST#")
        };
        // Joins the sections with the marker that Load splits on. Each list section already uses
        // its own inner marker.
        return string.Join("#OVERMAP#", saveSuperSpecialReductionToOldOvermap);
    }
    #endregion

}
