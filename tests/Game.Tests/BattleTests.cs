using System.Collections.Generic;
using UnityEngine;
using Xunit;

// A campaign battle from the start: a new campaign on the host's map, its tutorial battle,
// the village attacked, the battle fought and its results taken back to the overmap.
public abstract class BattleTest : GameTest
{
    // Keys: arrows move, Space dash (and select in menus), C and X the X and Y sword buttons, Z the
    // counter (and back in menus), F the combo key (the map's cursor), Backspace the map, Escape
    // the pause menu.

    // A new campaign with defaults, the character creator closed, the tutorial done, soldierTens
    // tens of soldiers kept (the rest left in the hideout), the hero at the village with its battle
    // window open.
    protected void ToVillageBattleWindow(int soldierTens = 4)
    {
        // The same fight on every run: the battle's chances come from the engine's seeded Random.
        Random.InitState(1);
        ListenForExceptions();
        BootToMainMenu();
        NewCampaignWithDefaults();
        CloseCharacterCreator();

        // The tutorial leaves the player 50 soldiers; the rest stay in the hideout.
        Assert.Equal(50, GameState.playerInfo.GetArmy().soldierAmount);
        WalkTo(new Vector2(744.5f, 40f));
        Press("Space");
        for (int i = soldierTens; i < 5; i++) Press("X");
        Press("Z");
        Assert.Equal(10 * soldierTens, GameState.playerInfo.GetArmy().soldierAmount);

        WalkTo(new Vector2(744.5f, 100f));
        // The village's convoys set out past it: the map's time runs until none is by the hero.
        for (int i = 0; i < 60 && Overmap.convoyList.Exists(c => Vector3.Distance(c.GetPosition(), OvermapPlayerPosition) < 25f); i++) Command("hold F 10");
        Press("Space");
        Frames(1);
        Assert.True(Find("OvermapWindow_Battle").activeSelf);
    }

    protected void ToVillageBattle(int soldierTens = 4)
    {
        ToVillageBattleWindow(soldierTens);
        Press("Space");
        Assert.True(RunUntil(() => ActiveScene == "GameScene", 5));
        Frames(2);
        // The enemy knight's intro, where one comes into view, goes on with the dash key.
        RunUntil(() => Hero_Intro.IsActive(), 30);
        if (Hero_Intro.IsActive()) {
            Frames(10);
            Press("Space");
        }
    }

    // Walks the player up to the target (within reach), striking nothing on the way.
    protected bool WalkToTarget(ITargetable target, float reach, int maxSteps)
    {
        for (int i = 0; i < maxSteps && !target.IsDead(); i++)
        {
            if (Hero_Intro.IsActive()) { Frames(10); Press("Space"); continue; }
            Vector3 difference = target.GetPosition() - Player.instance.GetPosition();
            if (difference.magnitude < reach) return true;
            if (Mathf.Abs(difference.x) > Mathf.Abs(difference.y)) Command("hold " + (difference.x > 0 ? "RightArrow" : "LeftArrow") + " 2");
            else Command("hold " + (difference.y > 0 ? "UpArrow" : "DownArrow") + " 2");
        }
        return !target.IsDead() && Vector3.Distance(target.GetPosition(), Player.instance.GetPosition()) < reach;
    }

}

public class BattleTests : BattleTest
{
    [Fact]
    public void TheBattleWindowShowsTheVillageAndFightLoadsBothArmies()
    {
        if (RunFresh()) return;
        ToVillageBattleWindow();
        Assert.True(Shows("OvermapWindow_Battle/Type: Village"));
        Assert.True(Shows("OvermapWindow_Battle/Defense: 1"));
        Assert.True(Shows("OvermapWindow_Battle/FriendlyArmy: 40"));
        OvermapNode village = Overmap.nodeList.Find(n => n.type == OvermapNode.Type.Village);
        Assert.True(Shows("OvermapWindow_Battle/EnemyArmy: " + village.GetArmy().soldierAmount));

        // Back returns to the map; the window opens again on the same press.
        Press("Z");
        Assert.False(Find("OvermapWindow_Battle").activeSelf);
        Assert.True(OvermapControls.isEnabled);
        Press("Space");
        Frames(1);
        Press("Space");
        Assert.True(RunUntil(() => ActiveScene == "GameScene", 5));
        Assert.Same(village, GameHandler.overmapNode);
        Frames(3);
        // Both sides took their first units out of their reserves; the village holds its points.
        Assert.True(Unit.friendlyList.Count > 0 && Unit.enemyList.Count > 0);
        Assert.Equal(40, MapResults.friendlyArmyStart);
        Assert.Equal(40, GameHandler.mapArmiesFighting.GetSoldierAmount(false) + Unit.friendlyList.Count + MapResults.friendlyDeaths);
        Assert.Equal(2, CapturePoint.instanceList.Count);
        Assert.True(CapturePoint.instanceList.TrueForAll(c => c.IsEnemy()));
        NoExceptions();
    }

    // The map's walls go into one mesh, a quad a wall, and lose their sprites.
    [Fact]
    public void TheBattlesWallsAreBuiltIntoOneMesh()
    {
        if (RunFresh()) return;
        ToVillageBattle();
        Transform walls = Find("GameHandler/WallContainer").transform;
        Assert.Equal(4, walls.childCount);
        foreach (Transform wall in walls) Assert.Null(wall.GetComponent<SpriteRenderer>());
        Mesh mesh = GameObject.Find("Mesh_Wall").GetComponent<MeshFilter>().mesh;
        Assert.Equal(4 * 4, mesh.vertices.Length);
        Assert.Equal(4 * 6, mesh.triangles.Length);
        NoExceptions();
    }

    [Fact]
    public void ThePlayerMovesDashesAndKillsBySwordButtons()
    {
        if (RunFresh()) return;
        // Few soldiers of the player's own, so the enemy's last a while.
        ToVillageBattle(1);
        Vector3 start = Player.instance.GetPosition();
        Command("hold RightArrow 15");
        Vector3 moved = Player.instance.GetPosition();
        Assert.True(moved.x - start.x > 20f);
        // The dash goes on the way the player last moved, faster than walking.
        Press("Space");
        Frames(6);
        Assert.True(Player.instance.GetPosition().x - moved.x > 40f);

        // The right buttons kill a soldier, counting the hits.
        Unit unit = null;
        for (int i = 0; i < 10 && unit == null; i++)
        {
            List<Unit> enemies = new List<Unit>(Unit.enemyList);
            enemies.Sort((a, b) => Vector3.Distance(a.GetPosition(), Player.instance.GetPosition()).CompareTo(Vector3.Distance(b.GetPosition(), Player.instance.GetPosition())));
            unit = enemies.Count > 0 ? enemies[0] : null;
            if (unit == null || !WalkToTarget(unit, 20f, 300)) unit = null;
        }
        Assert.NotNull(unit);
        int taken = 0;
        for (int i = 0; i < 100 && !unit.IsDead(); i++)
        {
            // Another soldier come closer is the one the sword takes.
            if (ClosestEnemy(true) is Unit && ClosestEnemy(true) != unit && Vector3.Distance(ClosestEnemy(true).GetPosition(), Player.instance.GetPosition()) < 15f) unit = (Unit)ClosestEnemy(true);
            if (WalkToTarget(unit, 15f, 100) && ClosestEnemy(true) == unit)
            {
                int before = unit.GetHealthButtonList().Count;
                Press(Key(unit.GetHealthButtonList()[0]));
                if (unit.IsDead() || unit.GetHealthButtonList().Count < before) taken++;
            }
            else Frames(3);
        }
        Assert.True(unit.IsDead());
        Assert.True(taken > 0);

        // On the captain, whom only the sword's buttons touch: a right button takes one and counts
        // a hit, a wrong one takes nothing and breaks the run of hits.
        Hero captain = Hero.instanceList.Find(h => h.IsEnemy());
        for (int i = 0; i < 20 && !(WalkToTarget(captain, 20f, 100) && ClosestEnemy(true) == captain); i++) Frames(10);
        Assert.Same(captain, ClosestEnemy(true));
        int buttons = captain.GetHealthButtonList().Count;
        Player.GamepadButton first = captain.GetHealthButtonList()[0];
        Press(Key(first));
        // The last button of a row brings up the next row.
        Assert.Equal(buttons > 1 ? buttons - 1 : captain.heroInfo.heroHealthSize, captain.GetHealthButtonList().Count);
        Assert.False(Shows("Window_HitCounter/HitCounterText: 0"));
        buttons = captain.GetHealthButtonList().Count;
        first = captain.GetHealthButtonList()[0];
        Press(Key(first == Player.GamepadButton.X ? Player.GamepadButton.Y : Player.GamepadButton.X));
        Assert.Equal(buttons, captain.GetHealthButtonList().Count);
        Assert.True(Shows("Window_HitCounter/HitCounterText: 0"));
        NoExceptions();
    }

    [Fact]
    public void TheMapSendsTheSquadAndKnightsOfBothSidesFight()
    {
        if (RunFresh()) return;
        ToVillageBattle();
        // The village's captain fights for the enemy; the player's sword takes his rows of
        // buttons, each full row a part of his health.
        Hero captain = Hero.instanceList.Find(h => h.IsEnemy());
        Assert.NotNull(captain);
        Assert.True(FightUntil(() => captain.IsDead(), 2000));
        Assert.True(MapResults.playerKills >= 0);

        // The map: its cursor sends squad X where it stands.
        Squad squad = Squad.GetSquadWithButton(Player.GamepadButton.X);
        Vector3 before = squad.GetMoveTo();
        Press("Backspace");
        Assert.True(Window_Map.IsVisible_Static());
        Press("F");
        Command("hold RightArrow 20");
        Press("C");
        Vector3 sent = squad.GetMoveTo();
        Assert.NotEqual(before, sent);
        Press("Backspace");
        Assert.False(Window_Map.IsVisible_Static());
        Frames(300);
        Assert.Contains(Unit.friendlyList, u => Vector3.Distance(u.GetPosition(), sent) < 40f);
        NoExceptions();
    }

    [Fact]
    public void DestroyingAPointsBuildingsCapturesItAndWinningEndsTheBattle()
    {
        if (RunFresh()) return;
        ToVillageBattle();
        int gold = GameState.GetGold();
        // With five enemy soldiers or fewer left, arrows point at the last of them.
        Assert.True(FightUntil(() => MapResults.enemyDeaths > 0 && Unit.enemyList.Count <= 5, 2000));
        Frames(1);
        Assert.True(Find("Window_ObjectiveArrow").GetComponentsInChildren<Window_ObjectiveArrow_Single>().Length > 0);
        CapturePoint point = CapturePoint.instanceList[0];
        Assert.True(FightUntil(() => point.innerBuildingList.TrueForAll(b => b.IsDead()), 3000));
        Assert.True(point.IsEnemy());
        // Two seconds after its last building falls the point changes hands; a village's point
        // is not rebuilt.
        Frames(62);
        Assert.False(point.IsEnemy());
        Assert.True(point.innerBuildingList.TrueForAll(b => b.IsDead()));

        Assert.True(FightUntil(() => MapResults.IsMapOver(), 4000));
        Assert.True(MapResults.friendlyWin);
        Assert.True(Shows("Window_MapResults/TitleText: VICTORY"));
        Assert.True(Shows("Window_MapResults/FriendlyContainer/Player/KillsText: " + MapResults.playerKills));
        Assert.True(Shows("Window_MapResults/Info/GoldScavenged/Text: +" + MapResults.goldScavengedAmount));
        Assert.True(MapResults.experienceGained > 0);
        int armyEnd = MapResults.friendlyArmyEnd;

        // Holding the counter button goes back to the overmap, which saves the campaign.
        Command("hold Z 20");
        Assert.True(RunUntil(() => ActiveScene == "Overmap", 5));
        Frames(2);
        OvermapNode village = Overmap.nodeList.Find(n => n.type == OvermapNode.Type.Village);
        Assert.True(village.IsDead());
        Assert.Equal(armyEnd, GameState.playerInfo.GetArmy().soldierAmount);
        Assert.True(GameState.GetGold() >= gold + MapResults.goldScavengedAmount);
        Assert.True(GameState.playerInfo.experience > 0 || GameState.playerInfo.level > 0);
        Assert.True(System.IO.File.Exists(System.IO.Path.Combine(dataFolder, "Saves", "Autosave.sav")));

        // The village taken, the campaign goes on (past its message): an enemy army met on the
        // map is fought in the open field.
        Press("Space");
        Frames(2);
        Assert.True(OvermapControls.isEnabled);
        for (int i = 0; i < 400 && !Find("OvermapWindow_Battle").activeSelf; i++)
        {
            Overmap_Roamer roamer = Overmap.roamerList.Find(r => r.IsEnemy() && Vector3.Distance(r.GetPosition(), OvermapPlayerPosition) < 200f);
            Assert.NotNull(roamer);
            Vector3 difference = roamer.GetPosition() - OvermapPlayerPosition;
            if (difference.magnitude < 15f) Press("Space");
            else if (Mathf.Abs(difference.x) > Mathf.Abs(difference.y)) Command("hold " + (difference.x > 0 ? "RightArrow" : "LeftArrow") + " 3");
            else Command("hold " + (difference.y > 0 ? "UpArrow" : "DownArrow") + " 3");
        }
        Assert.True(Shows("OvermapWindow_Battle/Type: Wilderness"));
        Press("Space");
        Assert.True(RunUntil(() => ActiveScene == "GameScene", 5));
        Frames(3);
        Assert.Equal(OvermapNode.Type.Wilderness, GameHandler.overmapNode.type);
        Assert.Empty(CapturePoint.instanceList);
        Assert.True(Unit.friendlyList.Count > 0 && Unit.enemyList.Count > 0);
        NoExceptions();
    }

    [Fact]
    public void TheGameMenuPausesResumesOpensTheOptionsAndRetreats()
    {
        if (RunFresh()) return;
        ToVillageBattle();
        Press("Escape");
        Assert.True(Find("Window_GameMenu").activeSelf);
        Assert.Equal(0f, Time.timeScale);
        Vector3 position = Player.instance.GetPosition();
        Command("hold RightArrow 10");
        Assert.Equal(position, Player.instance.GetPosition());
        Press("Escape");
        Assert.False(Find("Window_GameMenu").activeSelf);
        Assert.Equal(1f, Time.timeScale);

        // Options, and back to the menu.
        Press("Escape");
        Press("DownArrow");
        Press("Space");
        Assert.True(Window_Options.IsVisible());
        Press("Z");
        Assert.True(Find("Window_GameMenu").activeSelf);

        // Retreat gives the battle up: the army is gone and the results show the defeat.
        Press("DownArrow");
        Press("DownArrow");
        Press("Space");
        Assert.True(RunUntil(() => MapResults.IsMapOver(), 30));
        Assert.False(MapResults.friendlyWin);
        Assert.True(Shows("Window_MapResults/TitleText: DEFEAT"));
        Command("hold Z 20");
        Assert.True(RunUntil(() => ActiveScene == "Overmap", 5));
        Frames(2);
        Assert.Equal(0, GameState.playerInfo.GetArmy().soldierAmount);
        Assert.True(Overmap.nodeList.Find(n => n.type == OvermapNode.Type.Village).IsEnemy());
        NoExceptions();
    }

    // A lost fight: the player falls to the enemy's swords, waits out the respawn time and comes
    // back at the start, paid for with soldiers of the reserve.
    [Fact]
    public void ThePlayerWhoFallsRespawnsAtTheStartForSoldiersOfTheReserve()
    {
        if (RunFresh()) return;
        // Ten soldiers, who soon fall, leave the player alone with the enemy.
        ToVillageBattle(1);
        Hero captain = Hero.instanceList.Find(h => h.IsEnemy());
        // Standing by the captain without fighting back.
        for (int i = 0; i < 3000 && !Player.instance.IsDead(); i++)
        {
            Vector3 difference = captain.GetPosition() - Player.instance.GetPosition();
            if (difference.magnitude < 10f) Frames(5);
            else if (Mathf.Abs(difference.x) > Mathf.Abs(difference.y)) Command("hold " + (difference.x > 0 ? "RightArrow" : "LeftArrow") + " 2");
            else Command("hold " + (difference.y > 0 ? "UpArrow" : "DownArrow") + " 2");
        }
        Assert.True(Player.instance.IsDead());
        Assert.Equal(1, MapResults.playerDeaths);
        Assert.True(Find("Window_Info/RespawnBar").activeSelf);
        int reserve = GameHandler.mapArmiesFighting.GetSoldierAmount(false);
        Vector3 start = GameHandler.overmapNode.playerStartPosition_Attack;

        // Thirty seconds later (real time, as the game is slowed meanwhile) it is back.
        Frames(29 * 30);
        Assert.True(Player.instance.IsDead());
        Assert.True(RunUntil(() => !Player.instance.IsDead(), 60));
        Assert.Equal(start, Player.instance.GetPosition());
        Assert.Equal(Mathf.Max(0, reserve - 20), GameHandler.mapArmiesFighting.GetSoldierAmount(false));
        Assert.False(Find("Window_Info/RespawnBar").activeSelf);
        NoExceptions();
    }
}
