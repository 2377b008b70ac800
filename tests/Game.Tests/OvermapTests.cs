using System.Collections.Generic;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The overmap of a new campaign, from the start (boot, main menu, Play, New
// Game, campaign, Use defaults, the character creator), on the host's map (stubs/Host/OvermapMap.cs:
// 33 square regions with a castle and roam points each; region 0, x 600-900 and y 0-200, holds the
// hideout, the start and a village). A new campaign starts with every region the enemy's; most tests
// start with some regions the player's (OvermapMap.PlayerRegions).
public class OvermapTests : GameTest
{
    // Keys: Space select, Z back, C/X take/give, arrows move, F runs the map's time, Escape the
    // pause menu, Backspace the upgrades, Delete the buildings, PageDown the next tab.

    private void StartCampaign(params int[] playerRegions)
    {
        ListenForExceptions();
        OvermapMap.PlayerRegions.UnionWith(playerRegions);
        BootToMainMenu();
        NewCampaignWithDefaults();
    }

    private float FlashAlpha(string path)
    {
        return Find(path).GetComponent<Image>().color.a;
    }

    [Fact]
    public void NewCampaignFromTheProgramsStartOpensTheMapAndItsTimeRuns()
    {
        if (RunFresh()) return;
        StartCampaign();
        Assert.False(Find("Window_LoadFailed").activeSelf);
        CloseCharacterCreator();
        Assert.Same(Overmap.regionList[0], Region.GetRegionWithPosition(OvermapPlayerPosition));
        Command("hold F 30");
        Assert.True(GameState.overmapTimer > 2f);
        NoExceptions();
    }

    [Fact]
    public void NewCampaignShowsTheCreatorThenThePlayerAtTheHideout()
    {
        if (RunFresh()) return;
        StartCampaign(1);
        Assert.False(OvermapControls.isEnabled);
        CloseCharacterCreator();
        Assert.True(OvermapControls.isEnabled);

        Assert.Equal(new Vector3(744.5f, 55f), OvermapPlayerPosition);
        OvermapNode hideout = Overmap.overmapNodePlayerHideout;
        Assert.Equal(OvermapNode.Type.Hideout, hideout.type);
        Assert.Equal(new Vector3(744.5f, 32.8f), hideout.GetPosition());
        Assert.Same(Overmap.regionList[0], hideout.region);
        Assert.Equal(33, Overmap.regionList.Count);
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
        StartCampaign(1);
        CloseCharacterCreator();

        // Standing still, the map's time stands still.
        float time = GameState.overmapTimer;
        Frames(30);
        Assert.Equal(time, GameState.overmapTimer);
        Assert.Equal(OvermapSceneHandler.OvermapSimState.Paused, OvermapControls.overmapSimState);

        // Walking: 30 units a second (the overmap speed upgrade's first level), and time runs as
        // the hero walks.
        Command("hold RightArrow 30");
        Assert.Equal(774.5f, OvermapPlayerPosition.x, 0);
        Assert.Equal(55f, OvermapPlayerPosition.y, 3);
        Assert.Equal(time + 1f, GameState.overmapTimer, 1);

        // The region ends at y 0; the grid's cells stop there, and so does the hero.
        Command("hold DownArrow 90");
        Assert.InRange(OvermapPlayerPosition.y, 0f, 2f);
        Assert.Equal(774.5f, OvermapPlayerPosition.x, 3);

        // The sim key runs time three times as fast, the hero standing.
        Vector3 position = OvermapPlayerPosition;
        time = GameState.overmapTimer;
        Command("hold F 30");
        Assert.Equal(OvermapSceneHandler.OvermapSimState.Fast, OvermapControls.overmapSimState);
        Assert.Equal(time + 3f, GameState.overmapTimer, 0);
        Assert.Equal(position, OvermapPlayerPosition);
        NoExceptions();
    }

    [Fact]
    public void NodeWindowHiresForGoldTakesAndGivesSoldiersAndUpgrades()
    {
        if (RunFresh()) return;
        StartCampaign(1);
        CloseCharacterCreator();
        OvermapNode hideout = Overmap.overmapNodePlayerHideout;

        // Next to the hideout, the select key opens its window; the map waits meanwhile.
        WalkTo(new Vector2(744.5f, 45f));
        Press("Space");
        Assert.True(Find("Window_NodeInfo").activeSelf);
        Assert.True(Shows("Window_NodeInfo/Type: Hideout"));
        Assert.False(OvermapControls.isEnabled);
        // Knights are hired at castles only: here the next tab stays shut.
        Press("PageDown");
        Assert.True(Find("Window_NodeInfo").activeSelf);
        Assert.False(Find("Window_RecruitHero").activeSelf);

        // Give and take: ten soldiers at a time (the tutorial left the hero 50).
        Army army = GameState.playerInfo.GetArmy();
        Assert.Equal(50, army.soldierAmount);
        int hideoutSoldiers = hideout.GetArmy().soldierAmount;
        Press("X");
        Assert.Equal(40, army.soldierAmount);
        Press("X");
        Press("X");
        Assert.Equal(20, army.soldierAmount);
        Assert.Equal(hideoutSoldiers + 30, hideout.GetArmy().soldierAmount);
        Press("C");
        Assert.Equal(30, army.soldierAmount);
        Assert.Equal(hideoutSoldiers + 20, hideout.GetArmy().soldierAmount);
        Assert.True(Shows("OvermapWindow_Info/Army: 30/50"));

        // Ten mercenaries cost 20 gold; with less the gold flashes and nothing is hired.
        int gold = GameState.GetGold();
        Assert.True(gold < 20);
        hideoutSoldiers = hideout.GetArmy().soldierAmount;
        Press("Space");
        Assert.Equal(hideoutSoldiers, hideout.GetArmy().soldierAmount);
        Assert.Equal(gold, GameState.GetGold());
        Assert.True(FlashAlpha("OvermapWindow_Info/GoldFlash") > 0f);
        Press("Z");
        Assert.False(Find("Window_NodeInfo").activeSelf);
        Assert.True(OvermapControls.isEnabled);

        // Time runs: the hideout earns gold and fills with soldiers; taking ten makes room.
        RunTimeUntil(() => GameState.GetGold() >= 120, 900);
        Press("Space");
        Press("C");
        Assert.Equal(40, army.soldierAmount);
        hideoutSoldiers = hideout.GetArmy().soldierAmount;

        // With room in the hideout and the gold, the hire goes through.
        gold = GameState.GetGold();
        Press("Space");
        Assert.Equal(gold - 20, GameState.GetGold());
        Assert.Equal(hideoutSoldiers + 10, hideout.GetArmy().soldierAmount);
        Press("Z");

        // The village up the road, the player's (as when taken): its upgrade costs 100 gold and
        // raises its defence.
        OvermapNode village = Overmap.regionList[0].nodeList[0];
        village.ChangeTeamIsEnemy(false);
        WalkTo((Vector2)village.GetPosition() + new Vector2(0f, -10f));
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
        StartCampaign(1);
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
        StartCampaign(1);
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
        Assert.Equal(OvermapPlayerPosition, trebuchet.GetPosition());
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
        StartCampaign(1);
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
        StartCampaign(1);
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
        // Regions 1 to 31 start as the player's; region 0 is the tutorial's, taken after it.
        int[] playerRegions = new int[31];
        for (int i = 0; i < playerRegions.Length; i++) playerRegions[i] = i + 1;
        // Region 32's castle holds 4 soldiers.
        OvermapMap.EnemyCastleSoldiers = 4;
        StartCampaign(playerRegions);
        CloseCharacterCreator();
        Overmap.regionList[0].CastleTakenOver(false);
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
