using Host;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Save from the pause menu, Continue, Load Game, the autosave, a save that
// cannot be read and one of an older version, the main menu's key migration; from the start (boot,
// main menu, Play, New Game, campaign, the character creator), on the host's map (OvermapMap), with
// region 1 the player's.
public class SaveLoadTests : GameTest
{
    // Keys: Space select, Z back, C take soldiers, arrows move, F runs the map's time, Escape the
    // pause menu, Delete the buildings.

    // Main menu (after "press to begin" on the first visit) -> Play.
    private void ToPlayWindow()
    {
        if (Find("Window_PressAnyButton").activeSelf) Press("Space");
        Press("Space");
        Assert.True(Find("Window_Play").activeSelf);
    }

    // Main menu -> Play -> New Game (below Continue when there is a save) -> campaign ->
    // NewGameSettings.
    private void ToNewGameSettings()
    {
        ToPlayWindow();
        if (Save_Load_Handler.CanContinue()) Press("DownArrow");
        Press("Space");
        Assert.True(Find("Window_GameMode").activeSelf);
        Press("Space");
        Assert.True(RunUntil(() => ActiveScene == "NewGameSettings", 5));
        Frames(1);
    }

    // From the main menu, a campaign with every default sprite, on the overmap.
    private void NewCampaign()
    {
        ToNewGameSettings();
        // Use defaults
        Press("Space");
        Assert.True(RunUntil(() => ActiveScene == "Overmap", 5));
        Frames(2);
        CloseCharacterCreator();
    }

    // From the main menu, a campaign that leaves out Default Friendly Weapon 8 (as the new
    // campaign tests customize it), on the overmap.
    private void NewCampaignWithoutFriendlyWeapon8()
    {
        ToNewGameSettings();
        Press("LeftArrow");
        Press("Space");
        // New Game -> Knights -> Helmet -> Weapon container, leave out its first cell, back to New
        // Game.
        Press("UpArrow");
        Press("UpArrow");
        Press("UpArrow");
        Press("Space");
        Press("C");
        Press("Z");
        Press("DownArrow");
        Press("DownArrow");
        Press("DownArrow");
        Press("RightArrow");
        Press("Space");
        Assert.True(RunUntil(() => ActiveScene == "Overmap", 5));
        Frames(2);
        CloseCharacterCreator();
    }

    private void Boot()
    {
        ListenForExceptions();
        OvermapMap.PlayerRegions.Add(1);
        BootToMainMenu();
    }

    // Pause menu -> Save; the info dialog stays up.
    private void SaveFromPauseMenu()
    {
        Press("Escape");
        Assert.True(Find("Window_OvermapMenu").activeSelf);
        Press("DownArrow");
        Press("Space");
    }

    // Pause menu -> Main menu -> Yes.
    private void QuitToMainMenu()
    {
        Press("Escape");
        Press("UpArrow");
        Press("Space");
        Press("LeftArrow");
        Press("Space");
        Assert.True(RunUntil(() => ActiveScene == "MainMenu", 5));
        Frames(2);
    }

    // Main menu -> Play -> Continue (the first row when there is a save).
    private void Continue()
    {
        ToPlayWindow();
        Press("Space");
        Assert.True(RunUntil(() => ActiveScene == "Overmap", 5));
        Frames(2);
    }

    private static string[] SaveFiles()
    {
        return Directory.Exists(Save_Load_Handler.SAVE_LOC) ? Directory.GetFiles(Save_Load_Handler.SAVE_LOC, "*.sav") : new string[0];
    }

    // What a save of the running game holds, after its version line.
    private static string SaveContent()
    {
        return string.Join("#SAVELOAD#", new string[] { GameSettings.Save(), GameState.Save(), Overmap.Save(), GameState_Stats.Save() });
    }

    private static string FileContent(string file)
    {
        return File.ReadAllText(file).Split(new char[] { '\n' }, 2)[1];
    }

    private static List<string> WeaponNames()
    {
        List<string> names = new List<string>();
        foreach (GameSettings.SpriteStruct spriteStruct in GameSettings.GetSpriteArr(GameSettings.SpriteType.Weapon)) names.Add(spriteStruct.name);
        return names;
    }

    [Fact]
    public void SaveFromThePauseMenuWritesTheFileConfirmsAndShowsTheLastSave()
    {
        if (RunFresh()) return;
        Boot();
        NewCampaign();
        Assert.Empty(SaveFiles());

        Press("Escape");
        // Nothing saved yet: no last save.
        Assert.Equal("", Find("Window_OvermapMenu/LastSave").GetComponent<Text>().text);
        Press("DownArrow");
        string savedAt = System.DateTime.Now.ToString("HH:mm");
        Press("Space");
        Assert.False(Find("Window_OvermapMenu").activeSelf);
        Assert.True(Shows("Window_InfoDialog/Text: GameSaved..."));
        Assert.False(OvermapControls.isEnabled);

        string file = Assert.Single(SaveFiles());
        Assert.StartsWith(Save_Load_Handler.SAVE_LOC + "Save_", file);
        Assert.Equal(GameHandler.version, File.ReadAllLines(file)[0]);
        Assert.Equal(SaveContent(), FileContent(file));

        // OK: back on the map; the menu now tells of the save.
        Press("Space");
        Assert.True(OvermapControls.isEnabled);
        Press("Escape");
        string lastSave = "Window_OvermapMenu/LastSave: Last Save: " + Path.GetFileNameWithoutExtension(file) + " at ";
        Assert.True(Shows(lastSave + savedAt) || Shows(lastSave + System.DateTime.Now.ToString("HH:mm")));
        NoExceptions();
    }

    [Fact]
    public void ContinueLoadsTheNewestSaveWithTheSameState()
    {
        if (RunFresh()) return;
        OvermapMap.PlayerRegions.Add(5);
        Boot();
        NewCampaignWithoutFriendlyWeapon8();

        // A campaign under way: levels and upgrades, soldiers taken from the hideout, a knight
        // hired and one for hire, gold, an upgraded village, a trebuchet, a rock on its way to the
        // region's castle, a gold convoy, a stat.
        PlayerInfo playerInfo = GameState.playerInfo;
        playerInfo.AddExperience(3610, false);
        Assert.True(GameState.overmapUpgrades.TryUpgradeSquads());
        Assert.True(GameState.overmapUpgrades.TryUpgradeMaxArmy());
        OvermapNode hideout = Overmap.overmapNodePlayerHideout;
        // Two knights to hire at a castle of the player's, in place of its own.
        OvermapNode ownCastle = Overmap.regionList[5].castle;
        ownCastle.heroRecruitInfoList.Clear();
        ownCastle.heroRecruitInfoList.Add(new Hero_Recruit_Info(false, 1, 0, 0, 0, 0, 20, .5f));
        ownCastle.heroRecruitInfoList.Add(new Hero_Recruit_Info(false, 2, 1, 0, 0, 0, 20, .5f));
        WalkTo(new Vector2(744.5f, 45f));
        RunTimeUntil(() => GameState.GetGold() >= 300 && hideout.GetArmy().soldierAmount >= 30, 1500);
        Press("Space");
        Press("C");
        Press("C");
        Press("Z");
        // At the castle, the next tab: the knights for hire; the first one is hired.
        WalkTo((Vector2)ownCastle.GetPosition() + new Vector2(10f, 0f));
        Press("Space");
        Press("PageDown");
        Assert.True(Find("Window_RecruitHero").activeSelf);
        Press("Space");
        Overmap_Hero knight = Assert.Single(Overmap.heroList.FindAll(hero => !hero.IsPlayer()));
        Assert.Single(ownCastle.heroRecruitInfoList);
        // The village, the player's (as when taken), upgraded.
        OvermapNode village = Overmap.regionList[0].nodeList[0];
        village.ChangeTeamIsEnemy(false);
        WalkTo((Vector2)village.GetPosition() + new Vector2(0f, -10f));
        Press("Space");
        Press("Space");
        Press("Z");
        Assert.Equal(1, village.upgradeLevel);
        WalkTo(new Vector2(700f, 60f));
        Press("Delete");
        Press("Space");
        Overmap_Building trebuchet = Assert.Single(Overmap.buildingList);
        OvermapNode castle = Overmap.regionList[0].castle;
        Overmap.SpawnRock(trebuchet.position, castle.overmapNodeArmyHolder, 20);
        Overmap.SpawnConvoy(Overmap.regionList[1].castle, hideout, 20, 30);
        GameState_Stats.AddStats(GameState_Stats.Type.TrebuchetOvermapKills, 7);

        int gold = GameState.GetGold();
        int level = playerInfo.level;
        int upgradePoints = playerInfo.upgradePoints;
        int hideoutSoldiers = hideout.GetArmy().soldierAmount;
        int castleSoldiers = castle.GetArmy().soldierAmount;
        int army = playerInfo.GetArmy().soldierAmount;
        Vector3 position = OvermapPlayerPosition;
        int roamers = Overmap.roamerList.Count;
        List<int> convoySoldiersMax = Overmap.convoyList.ConvertAll(convoy => convoy.GetSoldierAmountMax());
        List<string> weapons = WeaponNames();
        Assert.DoesNotContain("d_Weapon_7_F", weapons);
        SaveFromPauseMenu();
        Press("Space");
        string file = Assert.Single(SaveFiles());
        string saved = FileContent(file);

        // Another campaign meanwhile, with every default, not saved.
        QuitToMainMenu();
        NewCampaign();
        Assert.True(GameState.GetGold() < 20);
        Assert.Contains("d_Weapon_7_F", WeaponNames());
        QuitToMainMenu();

        Continue();
        Assert.False(Find("Window_LoadFailed").activeSelf);
        Assert.Equal(saved, SaveContent());
        Assert.Equal(weapons, WeaponNames());
        Assert.Equal(gold, GameState.GetGold());
        Assert.Equal(1, GameState.overmapUpgrades.squadsLevel);
        Assert.Equal(2, GameState.playerSquadList.Count);
        playerInfo = GameState.playerInfo;
        Assert.Equal(level, playerInfo.level);
        Assert.Equal(upgradePoints, playerInfo.upgradePoints);
        Assert.Equal(army, playerInfo.GetArmy().soldierAmount);
        Assert.Equal(position, OvermapPlayerPosition);
        Assert.Same(Overmap.overmapPlayer, playerInfo.overmapHero);
        Assert.Same(playerInfo.GetArmy(), Overmap.overmapPlayer.GetArmy());
        hideout = Overmap.overmapNodePlayerHideout;
        Assert.Equal(OvermapNode.Type.Hideout, hideout.type);
        Assert.Equal(hideoutSoldiers, hideout.GetArmy().soldierAmount);
        Assert.Equal(1, Overmap.regionList[0].nodeList[0].upgradeLevel);
        castle = Overmap.regionList[0].castle;
        Assert.Equal(castleSoldiers, castle.GetArmy().soldierAmount);
        Assert.True(Overmap.regionList[0].IsEnemy());
        Assert.False(Overmap.regionList[1].IsEnemy());
        Assert.Equal(roamers, Overmap.roamerList.Count);
        Overmap_Hero loadedKnight = Assert.Single(Overmap.heroList.FindAll(hero => !hero.IsPlayer()));
        Assert.Equal(knight.heroInfo.GetName(), loadedKnight.heroInfo.GetName());
        Assert.Same(loadedKnight, loadedKnight.heroInfo.overmapHero);
        Assert.Equal(knight.heroInfo.level, loadedKnight.heroInfo.level);
        Assert.Equal(knight.GetMaxSoldierAmount(), loadedKnight.GetMaxSoldierAmount());
        Assert.Equal(knight.heroInfo.actionInfoList.ConvertAll(action => action.type), loadedKnight.heroInfo.actionInfoList.ConvertAll(action => action.type));
        Assert.IsType<Hero_ActionInfo_FovAttack>(loadedKnight.heroInfo.actionInfoList[0]);
        Assert.Equal(2, Assert.Single(Overmap.regionList[5].castle.heroRecruitInfoList).heroInfo.level);
        Assert.Equal(Overmap_Building.Type.Trebuchet, Assert.Single(Overmap.buildingList).type);
        Assert.Equal(convoySoldiersMax, Overmap.convoyList.ConvertAll(convoy => convoy.GetSoldierAmountMax()));
        Assert.Contains(Overmap.convoyList, convoy => convoy.from == Overmap.regionList[1].castle && convoy.to == hideout && convoy.GetSoldierAmountMax() == 40);
        Assert.Same(castle.overmapNodeArmyHolder, Assert.Single(Overmap.rockList).target);
        Assert.Equal(7, GameState_Stats.GetStats(GameState_Stats.Type.TrebuchetOvermapKills));

        // The campaign goes on: the map's time runs and the gold grows.
        int goldBefore = GameState.GetGold();
        RunTimeUntil(() => GameState.GetGold() > goldBefore, 300);
        NoExceptions();
    }

    [Fact]
    public void LoadGameListsTheSavesNewestFirstAndLoadsTheChosenOne()
    {
        if (RunFresh()) return;
        Boot();
        // Two campaigns, each saved: the first with gold, the second without.
        NewCampaign();
        RunTimeUntil(() => GameState.GetGold() > 0, 300);
        int gold = GameState.GetGold();
        string name = GameState.playerInfo.playerName;
        SaveFromPauseMenu();
        Press("Space");
        string first = Path.GetFileNameWithoutExtension(Assert.Single(SaveFiles()));
        QuitToMainMenu();
        NewCampaign();
        SaveFromPauseMenu();
        Press("Space");
        Assert.Equal(2, SaveFiles().Length);
        string second = Save_Load_Handler.lastSaveName;
        Assert.NotEqual(first, second);
        QuitToMainMenu();

        // Play -> Load Game: the second campaign's save on top.
        ToPlayWindow();
        Press("DownArrow");
        Press("DownArrow");
        Press("Space");
        Assert.True(Find("Window_LoadGame").activeSelf);
        Transform container = Find("Window_LoadGame/Mask/Container").transform;
        Assert.Equal(2, container.childCount);
        Assert.Equal(second + ".sav", container.GetChild(0).Find("Text").GetComponent<Text>().text);
        Assert.Equal(first + ".sav", container.GetChild(1).Find("Text").GetComponent<Text>().text);

        // The first campaign, chosen, goes on where it was saved; its next save goes to its file.
        Press("DownArrow");
        Press("Space");
        Assert.True(RunUntil(() => ActiveScene == "Overmap", 5));
        Frames(2);
        Assert.Equal(gold, GameState.GetGold());
        Assert.Equal(name, GameState.playerInfo.playerName);
        Assert.Equal(first, Save_Load_Handler.lastSaveName);
        SaveFromPauseMenu();
        Press("Space");
        Assert.Equal(2, SaveFiles().Length);
        NoExceptions();
    }

    [Fact]
    public void BackOnTheOvermapAfterABattleTheGameAutosaves()
    {
        if (RunFresh()) return;
        Boot();
        NewCampaign();
        Command("hold F 60");
        // A battle's end sets the flag (GameHandler); here the way back to the map is the
        // pause menu's Customize and its OK.
        GameState.autosave = true;
        Press("Escape");
        for (int i = 0; i < 4; i++) Press("DownArrow");
        Press("Space");
        Assert.True(RunUntil(() => ActiveScene == "EditGameSettings", 5));
        Frames(1);
        Assert.Empty(SaveFiles());
        Press("UpArrow");
        Press("Space");
        Assert.True(RunUntil(() => ActiveScene == "Overmap", 5));
        Frames(2);

        string file = Assert.Single(SaveFiles());
        Assert.Equal(Save_Load_Handler.SAVE_LOC + "Autosave.sav", file);
        Assert.Equal(SaveContent(), FileContent(file));
        // The autosave is not the player's own save: the menu still tells of none, and Save
        // writes a file of its own.
        Press("Escape");
        Assert.Equal("", Find("Window_OvermapMenu/LastSave").GetComponent<Text>().text);
        Press("DownArrow");
        Press("Space");
        Press("Space");
        Assert.Equal(2, SaveFiles().Length);
        NoExceptions();
    }

    [Fact]
    public void ASaveThatCannotBeReadLeavesTheLoadFailedNoticeUp()
    {
        if (RunFresh()) return;
        Boot();
        NewCampaign();
        SaveFromPauseMenu();
        Press("Space");
        QuitToMainMenu();
        // The save is cut off halfway (its overmap part).
        string file = Assert.Single(SaveFiles());
        string text = File.ReadAllText(file);
        File.WriteAllText(file, text.Substring(0, text.Length / 2));

        // Neither the campaign played before nor a part of the save is put on the map: the notice
        // stays up.
        Continue();
        Assert.True(Find("Window_LoadFailed").activeSelf);
        Assert.True(Shows("Window_LoadFailed/Container/Text: LOAD FAILED\nPLEASE EMAIL ME THE SAVE LOCATED AT " + file));
        Assert.Null(Overmap.overmapPlayer);
    }

    [Fact]
    public void ASaveOfAnOlderVersionIsBroughtUpToDate()
    {
        if (RunFresh()) return;
        Boot();
        NewCampaign();
        GameState.playerInfo.AddExperience(3610, false);
        Assert.True(GameState.overmapUpgrades.TryUpgradeSquads());
        Assert.True(GameState.overmapUpgrades.TryUpgradeSquads());
        string skeleton = GameState.playerInfo.skeleton.SaveSkeleton();
        SaveFromPauseMenu();
        Press("Space");
        QuitToMainMenu();

        // As version 0.01 wrote it: skeletons without their kind (1.04c and older), the green
        // squad with the wrong colour (0.02 and older).
        string file = Assert.Single(SaveFiles());
        string content = FileContent(file);
        Assert.Contains("A#SQUADINFO#85C137", content);
        content = content.Replace("A#SQUADINFO#85C137", "A#SQUADINFO#00FF00").Replace(Skeleton.SAVE_KIND + Skeleton.SEPARATOR_DEFAULT, "");
        File.WriteAllText(file, "0.01\n" + content);

        Continue();
        Assert.Equal("0.01", SaveLoad.saveVersion);
        Assert.Equal(skeleton, GameState.playerInfo.skeleton.SaveSkeleton());
        Assert.Equal(skeleton, Overmap.overmapPlayer.skeleton.SaveSkeleton());
        Assert.Equal(MyUtils.GetColor255(133f, 193f, 55f, 255f), GameState.playerSquadList[2].squadColor);

        // Saved again, it is a save of this version.
        SaveFromPauseMenu();
        Press("Space");
        Assert.Equal(GameHandler.version, File.ReadAllLines(file)[0]);
        Assert.Equal(SaveContent(), FileContent(file));
        NoExceptions();
    }

    [Fact]
    public void TheMainMenuMovesTheOldKeyDefaultsOnForASaveOf016OrOlder()
    {
        if (RunFresh()) return;
        Boot();
        // A player of 0.16: its save, and its keys for select and back.
        Directory.CreateDirectory(Save_Load_Handler.SAVE_LOC);
        File.WriteAllText(Save_Load_Handler.SAVE_LOC + "Old.sav", "0.16\n");
        Options.K_Menu_Select = KeyCode.Return;
        Options.K_Menu_Back = KeyCode.Backspace;
        Options.Save(true);

        // The game starts again, up to the main menu.
        Start(Scenes.Boot);
        Press("Escape");
        Assert.True(RunUntil(() => ActiveScene == "MainMenu", 900));
        Frames(2);
        Assert.Equal(KeyCode.Space, Options.K_Menu_Select);
        Assert.Equal(KeyCode.Z, Options.K_Menu_Back);
        Assert.Equal("Space", PlayerPrefs.GetString("K_Menu_Select"));
        Assert.Equal("Z", PlayerPrefs.GetString("K_Menu_Back"));
        // Space selects again.
        ToPlayWindow();
        NoExceptions();
    }
}
