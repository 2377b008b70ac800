using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The Large map's scene data (its nodes, region areas, roam points and the colour areas the
// pathfinding grid is read from) is not here, and on blank placeholders Overmap.Init stops at the
// first region without a castle. The tests hand the overmap a small map of their own in its place,
// as the scene would: when the Overmap scene is built (Placeholders.SceneData), SpriteHolder's map
// prefabs get nodes, roam points and region textures. 33 regions in a grid of squares, each with a
// castle and two roam points; region 0 (x 600-900, y 0-200) holds the hideout and the player's
// start as the code puts them, a friendly village and its castle. Everything outside the squares
// is black on the colour areas, so the grid closes it.
public static class TestMap
{
    public const int REGION_COUNT = 33;
    public static readonly Vector2 VillagePosition = new Vector2(744.5f, 110f);

    // Castles of these regions are the player's; the rest are the enemy's.
    private static HashSet<int> friendlyRegions;
    // The garrison of each enemy castle (its soldier maximum, which it starts with); the player's
    // castles hold 40.
    private static int enemyCastleSoldiers;

    public static void Use(int enemyCastleSoldiers, params int[] friendlyRegions)
    {
        TestMap.enemyCastleSoldiers = enemyCastleSoldiers;
        TestMap.friendlyRegions = new HashSet<int>(friendlyRegions);
        Placeholders.SceneData = mb =>
        {
            SpriteHolder spriteHolder = mb as SpriteHolder;
            if (spriteHolder != null && SceneManager.GetActiveScene().name == "Overmap") Fill(spriteHolder);
        };
    }

    public static Rect GetRegionRect(int i)
    {
        if (i == 0) return new Rect(600f, 0f, 300f, 200f);
        int column = (i - 1) % 8;
        int row = (i - 1) / 8;
        return new Rect(150f * column, 200f + 150f * row, 150f, 150f);
    }

    public static Vector2 GetCastlePosition(int i)
    {
        if (i == 0) return new Vector2(850f, 150f);
        return GetRegionRect(i).center;
    }

    private static List<Vector2> GetRoamPositions(int i)
    {
        // Regions 1 and 2 roam along their shared border, so their roamers meet.
        if (i == 0) return new List<Vector2>() { new Vector2(850f, 170f), new Vector2(870f, 120f) };
        if (i == 1) return new List<Vector2>() { new Vector2(135f, 260f), new Vector2(140f, 290f) };
        if (i == 2) return new List<Vector2>() { new Vector2(165f, 270f), new Vector2(160f, 290f) };
        Vector2 center = GetRegionRect(i).center;
        return new List<Vector2>() { center + new Vector2(-30f, 20f), center + new Vector2(30f, -20f) };
    }

    private static void Fill(SpriteHolder spriteHolder)
    {
        Texture2D colorAreas = spriteHolder.tex_RegionsColorAreas_Large;
        Transform nodes = spriteHolder.t_pfOvermap_Map_Large.Find("Nodes");
        Transform mapAreas = spriteHolder.t_pfOvermap_Map_Large_MapAreas;
        for (int i = 0; i < REGION_COUNT; i++)
        {
            Rect rect = GetRegionRect(i);
            int pixelX = Mathf.RoundToInt(rect.x / .7f);
            int pixelY = Mathf.RoundToInt(rect.y / .7f);
            int pixelWidth = Mathf.RoundToInt(rect.width / .7f);
            int pixelHeight = Mathf.RoundToInt(rect.height / .7f);
            Color[] block = new Color[pixelWidth * pixelHeight];
            for (int p = 0; p < block.Length; p++) block[p] = new Color(1f, 0f, 0f, 1f);

            Texture2D regionArea = new Texture2D(pixelWidth, pixelHeight);
            regionArea.SetPixels(block);
            spriteHolder.map_Large_MapRegionInfoArr[i].regionArea = regionArea;
            spriteHolder.map_Large_MapRegionInfoArr[i].regionAreaPixelsOrigin = new Vector2(pixelX, pixelY);
            colorAreas.SetPixels(pixelX, pixelY, pixelWidth, pixelHeight, block);

            bool isFriendly = friendlyRegions.Contains(i);
            AddNode(nodes, "Castle_" + i, GetCastlePosition(i), NodeInfo(OvermapNode.Type.Castle, !isFriendly, isFriendly ? 40 : enemyCastleSoldiers));
            if (i == 0) AddNode(nodes, "Village_0", VillagePosition, NodeInfo(OvermapNode.Type.Village, false, 20));

            Transform area = new GameObject("Region_" + i + "_RoamPositions").transform;
            area.SetParent(mapAreas, false);
            foreach (Vector2 position in GetRoamPositions(i))
            {
                Transform point = new GameObject("Point").transform;
                point.SetParent(area, false);
                point.position = position;
            }
        }
    }

    private static void AddNode(Transform nodes, string name, Vector2 position, OvermapNode_Info info)
    {
        GameObject node = new GameObject(name);
        node.transform.SetParent(nodes, false);
        node.transform.position = position;
        node.AddComponent<OvermapNode_InfoHolder>().overmapNodeInfo = info;
    }

    private static OvermapNode_Info NodeInfo(OvermapNode.Type type, bool isEnemy, int soldiers)
    {
        OvermapNode_Info info = new OvermapNode_Info();
        info.type = type;
        info.nodeMap = type == OvermapNode.Type.Castle ? OvermapNode.NodeMap.Castle_1 : OvermapNode.NodeMap.Village_1;
        info.environment = OvermapNode.Environment.Grass;
        info.goldAmount = 50;
        info.goldAmountMin = 0;
        info.armySoldierAmountMin = soldiers / 4;
        info.isEnemy = isEnemy;
        info.maxRoamerAmount = 1;
        info.goldAmountMax = new OvermapNode_Info.UpgradeInfoInt { _0 = 100, _1 = 150, _2 = 200, _3 = 250 };
        info.armySoldierAmountMax = new OvermapNode_Info.UpgradeInfoInt { _0 = soldiers, _1 = soldiers + 10, _2 = soldiers + 20, _3 = soldiers + 30 };
        info.difficulty = new OvermapNode_Info.UpgradeInfoInt { _0 = 0, _1 = 1, _2 = 2, _3 = 3 };
        info.goldGenerateTimerMax = new OvermapNode_Info.UpgradeInfoFloat { _0 = 2f, _1 = 1.75f, _2 = 1.5f, _3 = 1.25f };
        info.soldierSpawnTimerMax = new OvermapNode_Info.UpgradeInfoFloat { _0 = .5f, _1 = .4f, _2 = .3f, _3 = .2f };
        info.presetUpgradeLevel = 0;
        info.nodeHeroes = new OvermapNode_Info.UpgradeInfoHeroes { _All = new List<Hero_Info.Preset_Hero>() };
        info.upgradeLevelCost = new OvermapNode_Info.UpgradeLevelCost { _0_1 = 100, _1_2 = 200, _2_3 = 300 };
        return info;
    }
}

// Issue 6, jobs 2 to 7: the overmap of a new campaign, from the start (boot, main menu, Play, New
// Game, campaign, Use defaults, the character creator), on the test map.
public class OvermapTests : GameTest
{
    // Keys: Space select, Z back, C/X take/give, arrows move, F runs the map's time, Escape the
    // pause menu, Backspace the upgrades, Delete the buildings, PageDown the next tab.

    // What the game threw on its frames (the engine logs it and goes on).
    private readonly List<string> exceptions = new List<string>();

    private void NoExceptions()
    {
        Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));
    }

    private void StartCampaign(int enemyCastleSoldiers, params int[] friendlyRegions)
    {
        Debug.MessageLogged += (message, type) => { if (type == LogType.Exception) exceptions.Add(message); };
        TestMap.Use(enemyCastleSoldiers, friendlyRegions);
        BootToMainMenu();
        Press("Space");
        Press("Space");
        Press("Space");
        Assert.True(Find("Window_GameMode").activeSelf);
        Press("Space");
        Assert.True(RunUntil(() => ActiveScene == "NewGameSettings", 5));
        Frames(1);
        // Use defaults
        Press("Space");
        Assert.True(RunUntil(() => ActiveScene == "Overmap", 5));
        Frames(2);
    }

    // The character creator's last row is OK.
    private void CloseCharacterCreator()
    {
        Assert.True(Find("Window_CharacterCreator").activeSelf);
        Press("UpArrow");
        Press("Space");
        Frames(1);
        Assert.False(Find("Window_CharacterCreator").activeSelf);
    }

    private static Vector3 PlayerPosition { get { return Overmap.overmapPlayer.GetPosition(); } }

    // Walks the hero with the arrow keys, one axis at a time, until it is within a unit of the
    // target (at 30 units a second, a unit a frame).
    private void WalkTo(Vector2 target)
    {
        for (int i = 0; i < 100 && Vector2.Distance(PlayerPosition, target) > 1f; i++)
        {
            Vector2 difference = target - (Vector2)PlayerPosition;
            if (Mathf.Abs(difference.x) > .5f) Command("hold " + (difference.x > 0 ? "RightArrow" : "LeftArrow") + " " + Mathf.Max(1, Mathf.FloorToInt(Mathf.Abs(difference.x))));
            difference = target - (Vector2)PlayerPosition;
            if (Mathf.Abs(difference.y) > .5f) Command("hold " + (difference.y > 0 ? "UpArrow" : "DownArrow") + " " + Mathf.Max(1, Mathf.FloorToInt(Mathf.Abs(difference.y))));
        }
        Assert.True(Vector2.Distance(PlayerPosition, target) <= 1f);
    }

    // Holds the sim key until the condition holds: the map's time runs three times as fast.
    private void RunTimeUntil(System.Func<bool> condition, int maxFrames)
    {
        for (int i = 0; i < maxFrames && !condition(); i += 10) Command("hold F 10");
        Assert.True(condition());
    }

    private float FlashAlpha(string path)
    {
        return Find(path).GetComponent<Image>().color.a;
    }

    [Fact]
    public void NewCampaignShowsTheCreatorThenThePlayerAtTheHideout()
    {
        if (RunFresh()) return;
        StartCampaign(40, 1);
        Assert.False(OvermapControls.isEnabled);
        CloseCharacterCreator();
        Assert.True(OvermapControls.isEnabled);

        Assert.Equal(new Vector3(744.5f, 55f), PlayerPosition);
        OvermapNode hideout = Overmap.overmapNodePlayerHideout;
        Assert.Equal(OvermapNode.Type.Hideout, hideout.type);
        Assert.Equal(new Vector3(744.5f, 32.8f), hideout.GetPosition());
        Assert.Same(Overmap.regionList[0], hideout.region);
        Assert.Equal(TestMap.REGION_COUNT, Overmap.regionList.Count);
        Assert.True(Overmap.regionList[0].IsEnemy());
        Assert.False(Overmap.regionList[1].IsEnemy());
        // The map shows the player and the nodes around the start, the hideout among them.
        Assert.NotNull(Find("OvermapHandler").GetComponentInChildren<OvermapHandler_Player>());
        Assert.NotNull(OvermapHandler.GetOvermapHandlerNode(hideout));
        Assert.NotNull(OvermapHandler.GetOvermapHandlerNode(Overmap.regionList[0].castle));
        NoExceptions();
    }

    [Fact]
    public void ArrowsMoveTheHeroOverTheGridWhileTheMapsTimeRuns()
    {
        if (RunFresh()) return;
        StartCampaign(40, 1);
        CloseCharacterCreator();

        // Standing still, the map's time stands still.
        float time = GameState.overmapTimer;
        Frames(30);
        Assert.Equal(time, GameState.overmapTimer);
        Assert.Equal(OvermapSceneHandler.OvermapSimState.Paused, OvermapControls.overmapSimState);

        // Walking: 30 units a second (the overmap speed upgrade's first level), and time runs as
        // the hero walks.
        Command("hold RightArrow 30");
        Assert.Equal(774.5f, PlayerPosition.x, 0);
        Assert.Equal(55f, PlayerPosition.y, 3);
        Assert.Equal(time + 1f, GameState.overmapTimer, 1);

        // The region ends at y 0; the grid's cells stop there, and so does the hero.
        Command("hold DownArrow 90");
        Assert.InRange(PlayerPosition.y, 0f, 2f);
        Assert.Equal(774.5f, PlayerPosition.x, 3);

        // The sim key runs time three times as fast, the hero standing.
        Vector3 position = PlayerPosition;
        time = GameState.overmapTimer;
        Command("hold F 30");
        Assert.Equal(OvermapSceneHandler.OvermapSimState.Fast, OvermapControls.overmapSimState);
        Assert.Equal(time + 3f, GameState.overmapTimer, 0);
        Assert.Equal(position, PlayerPosition);
        NoExceptions();
    }

    [Fact]
    public void NodeWindowHiresForGoldTakesAndGivesSoldiersAndUpgrades()
    {
        if (RunFresh()) return;
        StartCampaign(40, 1);
        CloseCharacterCreator();
        OvermapNode hideout = Overmap.overmapNodePlayerHideout;

        // Next to the hideout, the select key opens its window; the map waits meanwhile.
        WalkTo(new Vector2(744.5f, 45f));
        Press("Space");
        Assert.True(Find("Window_NodeInfo").activeSelf);
        Assert.True(Shows("Window_NodeInfo/Type: Hideout"));
        Assert.False(OvermapControls.isEnabled);

        // Ten mercenaries cost 20 gold; with less the gold flashes and nothing is hired.
        int gold = GameState.GetGold();
        Assert.True(gold < 20);
        int hideoutSoldiers = hideout.GetArmy().soldierAmount;
        Press("Space");
        Assert.Equal(hideoutSoldiers, hideout.GetArmy().soldierAmount);
        Assert.Equal(gold, GameState.GetGold());
        Assert.True(FlashAlpha("OvermapWindow_Info/GoldFlash") > 0f);
        Press("Z");
        Assert.False(Find("Window_NodeInfo").activeSelf);
        Assert.True(OvermapControls.isEnabled);

        // Time runs: the hideout fills with soldiers and earns gold.
        RunTimeUntil(() => GameState.GetGold() >= 120 && hideout.GetArmy().soldierAmount >= 40, 900);
        Press("Space");

        // Take and give: ten soldiers at a time.
        Army army = GameState.playerInfo.GetArmy();
        hideoutSoldiers = hideout.GetArmy().soldierAmount;
        Press("C");
        Assert.Equal(10, army.soldierAmount);
        Press("C");
        Press("C");
        Assert.Equal(30, army.soldierAmount);
        Assert.Equal(hideoutSoldiers - 30, hideout.GetArmy().soldierAmount);
        Press("X");
        Assert.Equal(20, army.soldierAmount);
        Assert.Equal(hideoutSoldiers - 20, hideout.GetArmy().soldierAmount);
        Assert.True(Shows("OvermapWindow_Info/Army: 20/50"));

        // With room in the hideout and the gold, the hire goes through.
        gold = GameState.GetGold();
        Press("Space");
        Assert.Equal(gold - 20, GameState.GetGold());
        Assert.Equal(hideoutSoldiers - 10, hideout.GetArmy().soldierAmount);
        Press("Z");

        // The village up the road: its upgrade costs 100 gold and raises its defence.
        OvermapNode village = Overmap.regionList[0].nodeList[0];
        WalkTo(TestMap.VillagePosition + new Vector2(0f, -10f));
        Press("Space");
        Assert.True(Shows("Window_NodeInfo/Type: Village"));
        Assert.True(Shows("Window_NodeInfo/UpgradeWindow/ButtonUpgrade/Text: UPGRADE (100)"));
        gold = GameState.GetGold();
        Press("Space");
        Assert.Equal(gold - 100, GameState.GetGold());
        Assert.Equal(1, village.upgradeLevel);
        Assert.True(Shows("Window_NodeInfo/Defense: 2"));
        NoExceptions();
    }

    [Fact]
    public void PauseMenuResumesOpensOptionsAndQuitsToTheMainMenuAfterAsking()
    {
        if (RunFresh()) return;
        StartCampaign(40, 1);
        CloseCharacterCreator();

        Press("Escape");
        Assert.True(Find("Window_OvermapMenu").activeSelf);
        Assert.False(OvermapControls.isEnabled);
        // Resume
        Press("Space");
        Assert.False(Find("Window_OvermapMenu").activeSelf);
        Assert.True(OvermapControls.isEnabled);

        // Options, and back to the menu
        Press("Escape");
        Press("DownArrow");
        Press("DownArrow");
        Press("Space");
        Assert.True(Window_Options.IsVisible());
        Assert.False(Find("Window_OvermapMenu").activeSelf);
        Press("Z");
        Assert.False(Window_Options.IsVisible());
        Assert.True(Find("Window_OvermapMenu").activeSelf);

        // Main menu asks first; No (the default) goes back to the map.
        Press("UpArrow");
        Press("Space");
        Assert.True(Shows("QuitToMainMenu"));
        Press("Space");
        Assert.False(Shows("QuitToMainMenu"));
        Assert.True(OvermapControls.isEnabled);
        Assert.Equal("Overmap", ActiveScene);

        Press("Escape");
        Press("UpArrow");
        Press("Space");
        Press("LeftArrow");
        Press("Space");
        Assert.True(RunUntil(() => ActiveScene == "MainMenu", 5));
        NoExceptions();
    }

    [Fact]
    public void TrebuchetIsPlacedForGoldBuiltOverTimeThrowsRocksAndUpgrades()
    {
        if (RunFresh()) return;
        StartCampaign(40, 1);
        CloseCharacterCreator();

        // Buildings come with level 19.
        Press("Delete");
        Assert.False(Find("Window_OvermapBuilding").activeSelf);
        GameState.playerInfo.AddExperience(3610, false);
        Assert.Equal(19, GameState.playerInfo.level);

        // A building is attacked by its neighbours and used only by a player with soldiers: take
        // some from the hideout first.
        WalkTo(new Vector2(744.5f, 45f));
        RunTimeUntil(() => Overmap.overmapNodePlayerHideout.GetArmy().soldierAmount >= 20, 300);
        Press("Space");
        Press("C");
        Press("Z");
        WalkTo(new Vector2(700f, 60f));

        // The trebuchet costs 100 gold: without it the window says so.
        Press("Delete");
        Assert.True(Find("Window_OvermapBuilding").activeSelf);
        Assert.True(Shows("Window_OvermapBuilding/Text: BUILDING_TREBUCHET"));
        Assert.True(GameState.GetGold() < 100);
        Press("Space");
        Assert.True(Shows("Window_OvermapBuilding/Warning: NOTENOUGHGOLD"));
        Assert.Empty(Overmap.buildingList);
        Press("Z");

        RunTimeUntil(() => GameState.GetGold() >= 200, 900);
        int gold = GameState.GetGold();
        Press("Delete");
        Press("Space");
        Assert.False(Find("Window_OvermapBuilding").activeSelf);
        Assert.Equal(gold - 100, GameState.GetGold());
        Overmap_Building trebuchet = Assert.Single(Overmap.buildingList);
        Assert.Equal(Overmap_Building.Type.Trebuchet, trebuchet.type);
        Assert.Equal(PlayerPosition, trebuchet.GetPosition());
        Assert.False(trebuchet.IsBuilt());

        // A second one within its range is refused.
        Press("Delete");
        Press("Space");
        Assert.True(Shows("Window_OvermapBuilding/Warning: CANNOTBUILD\nTOOCLOSETOOTHERBUILDING BUILDING_TREBUCHET"));
        Press("Z");

        // Its window builds it: while building, time runs at building speed, 30 seconds of it.
        Press("Space");
        Assert.True(Find("Window_BuildingInfo").activeSelf);
        Press("Space");
        Assert.Same(trebuchet, OvermapSceneHandler.activeBuilding);
        Frames(2);
        Assert.Equal(OvermapSceneHandler.OvermapSimState.Building, OvermapControls.overmapSimState);
        float time = GameState.overmapTimer;
        Assert.True(RunUntil(() => trebuchet.IsBuilt(), 400));
        Assert.InRange(GameState.overmapTimer - time, 29f, 31f);
        Frames(1);
        Assert.Null(OvermapSceneHandler.activeBuilding);
        Assert.True(Shows("Window_BuildingInfo/UpgradeWindow/ButtonUpgrade/Text: Upgrade (100)"));

        // Built, it throws rocks at the enemies in its range: the castle up the road or its roamer.
        Press("Z");
        RunTimeUntil(() => GameState_Stats.GetStats(GameState_Stats.Type.TrebuchetOvermapKills) >= 15, 300);

        // And it upgrades for gold.
        Press("Space");
        gold = GameState.GetGold();
        Press("Space");
        Assert.Equal(1, trebuchet.upgradeLevel);
        Assert.Equal(gold - 100, GameState.GetGold());
        NoExceptions();
    }

    [Fact]
    public void TimeRunsNodesEarnRoamersAndConvoysMoveArmiesFightAndTheFeedTells()
    {
        if (RunFresh()) return;
        StartCampaign(40, 1);
        CloseCharacterCreator();

        List<myNameSpace.Event_Trigger> events = new List<myNameSpace.Event_Trigger>();
        Event_Speaker.Add_Listener((trigger, obj) => events.Add(trigger), "OvermapTests");
        Overmap_Roamer enemyRoamer = Overmap.roamerList.Find(roamer => roamer.castle == Overmap.regionList[5].castle);
        Vector3 enemyRoamerStart = enemyRoamer.GetPosition();

        // The friendly castle of region 1 and the enemy one of region 2 roam along their border;
        // their roamers meet and fight it out on the map.
        RunTimeUntil(() => events.Contains(myNameSpace.Event_Trigger.Overmap_RoamerDiedInOvermapBattle), 1200);
        Assert.Contains(myNameSpace.Event_Trigger.Overmap_Battle_Start, events);
        Assert.Contains(myNameSpace.Event_Trigger.Overmap_Battle_End, events);
        Assert.Contains(OvermapFeed.GetEventList(), line => line.Contains("Roamers defeated"));
        Assert.True(Shows("Roamers defeated"));

        // Meanwhile the hideout raised soldiers and gold, the friendly castle sent it convoys, and
        // the roamers walked their regions.
        Assert.True(GameState.overmapTimer > 0f);
        Assert.True(GameState.GetGold() > 0);
        Assert.True(Overmap.overmapNodePlayerHideout.GetArmy().soldierAmount > 0);
        Assert.Contains(myNameSpace.Event_Trigger.Overmap_ConvoySpawned, events);
        RunTimeUntil(() => events.Contains(myNameSpace.Event_Trigger.Overmap_ConvoyReachedDestination), 600);
        Assert.NotEqual(enemyRoamerStart, enemyRoamer.GetPosition());
        NoExceptions();
    }

    [Fact]
    public void UpgradesShopSpendsUpgradePointsOnlyWhenThereAreEnough()
    {
        if (RunFresh()) return;
        StartCampaign(40, 1);
        CloseCharacterCreator();
        PlayerInfo playerInfo = GameState.playerInfo;

        Press("Backspace");
        Assert.True(Find("Window_PlayerUpgrades_2").activeSelf);
        Assert.False(OvermapControls.isEnabled);
        Assert.True(Shows("Window_PlayerUpgrades_2/UpgradePoints: 0"));
        // Speed, the first row, costs 1 point: with none, the points flash and nothing changes.
        Press("Space");
        Assert.Equal(0, playerInfo.GetUpgradeLevelMovementSpeed());
        Assert.True(FlashAlpha("Window_PlayerUpgrades_2/CantAffordUpgradePoints") > 0f);
        Press("Backspace");
        Assert.False(Find("Window_PlayerUpgrades_2").activeSelf);
        Assert.True(OvermapControls.isEnabled);

        // A level brings a point; speed level 1 then costs 2.
        playerInfo.AddExperience(playerInfo.GetExperienceMax(0), false);
        Assert.Equal(1, playerInfo.upgradePoints);
        Press("Backspace");
        Press("Space");
        Assert.Equal(1, playerInfo.GetUpgradeLevelMovementSpeed());
        Assert.Equal(0, playerInfo.upgradePoints);
        Assert.Equal(2, playerInfo.GetUpgradeCostMovementSpeed());
        Assert.True(Shows("Window_PlayerUpgrades_2/UpgradePoints: 0"));

        // The next tab: the knights' orders, with no knights yet.
        Press("PageDown");
        Assert.True(Find("Window_HeroOrders").activeSelf);
        Assert.True(Shows("NOFRIENDLYKNIGHTS"));
        Press("Z");
        Assert.False(Find("Window_HeroOrders").activeSelf);
        Assert.True(OvermapControls.isEnabled);
        NoExceptions();
    }

    [Fact]
    public void TakingTheLastEnemyRegionShowsVictoryAndUnlocksNewGamePlus()
    {
        if (RunFresh()) return;
        int[] friendlyRegions = new int[TestMap.REGION_COUNT - 1];
        for (int i = 0; i < friendlyRegions.Length; i++) friendlyRegions[i] = i;
        // Region 32's castle holds 4 soldiers.
        StartCampaign(4, friendlyRegions);
        CloseCharacterCreator();
        Assert.False(Find("Window_Victory").activeSelf);
        Assert.False(Options.IsNewGamePlusUnlocked());

        // A roamer of the castle next door attacks it.
        OvermapNode lastCastle = Overmap.regionList[32].castle;
        Overmap_Roamer roamer = Overmap.roamerList.Find(r => r.castle == Overmap.regionList[31].castle);
        Assert.NotNull(Overmap_Battle.BeginBattle(roamer, lastCastle.overmapNodeArmyHolder));
        RunTimeUntil(() => Find("Window_Victory").activeSelf, 300);

        Assert.False(Overmap.regionList[32].IsEnemy());
        Assert.True(Shows("Window_FlashRegionTaken/Text: Region Taken!"));
        Assert.Contains(OvermapFeed.GetEventList(), line => line.Contains("taken by the Friendly"));
        Assert.True(Options.IsNewGamePlusUnlocked());
        Assert.False(OvermapControls.isEnabled);

        // The end: back to the main menu, where a new game now offers New Game+.
        Press("Space");
        Assert.True(RunUntil(() => ActiveScene == "MainMenu", 5));
        Frames(2);
        Press("Space");
        Press("Space");
        Assert.True(Find("Window_GameMode/NewGamePlus").activeSelf);
        NoExceptions();
    }
}
