using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The battle skills from the start, in the campaign's battles on the host's maps: the
// combo window (F) and the combos, parry (Z), the second chance, knights' actions and joins, the
// castle siege and the trebuchet.
public class SkillTests : BattleTest
{
    // The keys of the combo window's buttons: C for X, X for Y, Space for A, Z for B.

    // An enemy knight's intro, where one came into view, goes on with the dash key.
    private void SkipIntro()
    {
        if (!Hero_Intro.IsActive()) return;
        Frames(10);
        Press("Space");
    }

    // Walks beside the target on one axis, then up to it on the other, so it stands straight
    // ahead, between 12 and the distance away.
    private bool AlignWith(ITargetable target, float distance)
    {
        for (int i = 0; i < 600 && !target.IsDead(); i++)
        {
            SkipIntro();
            Vector3 difference = target.GetPosition() - Player.instance.GetPosition();
            if (Mathf.Abs(difference.x) > 4f) Command("hold " + (difference.x > 0 ? "RightArrow" : "LeftArrow") + " 1");
            else if (Mathf.Abs(difference.y) > distance) Command("hold " + (difference.y > 0 ? "UpArrow" : "DownArrow") + " 1");
            else if (Mathf.Abs(difference.y) < 12f) Command("hold " + (difference.y > 0 ? "DownArrow" : "UpArrow") + " 1");
            else return true;
        }
        return false;
    }

    private static Building LivingEnemyTent()
    {
        return Building.instanceList.Find(b => b is Building_OutpostTent && b.IsEnemy() && !b.IsDead());
    }

    // The hero walks onto the village, beside the hideout, and starts its battle.
    private void IntoTheVillageBattle()
    {
        WalkTo(new Vector2(744.5f, 100f));
        Press("Space");
        Frames(1);
        Press("Space");
        Assert.True(RunUntil(() => ActiveScene == "GameScene", 5));
        Frames(2);
    }

    [Fact]
    public void ComboWindowTakesAKnownComboThatTheBarsPayFor()
    {
        if (RunFresh()) return;
        ToVillageBattle();

        // With no bar filled the Spike is refused, and the bar message says what it needs (the
        // tutorial's Spike counted before).
        int combosUsed = GameState_Stats.GetStats(GameState_Stats.Type.ComboUsedCount);
        int spikes = GameState_Stats.GetStats(GameState_Stats.Type.Combo_Spike);
        Assert.Equal(0, Player.instance.GetSpecialsBars());
        SkipIntro();
        Press("F");
        Assert.True(Window_Combo.IsActive());
        Assert.True(Time.timeScale < 1f);
        for (int i = 0; i < 4; i++) Press("X");
        Assert.False(Window_Combo.IsActive());
        Assert.True(Shows("Window_HitCounter/InsufficientBarsText: REQUIRESXXBARS 1"));
        Assert.Equal(combosUsed, GameState_Stats.GetStats(GameState_Stats.Type.ComboUsedCount));
        Assert.Equal(1f, Time.timeScale);

        // Twenty hits fill a bar: on the tents of the village's points (a player killed meanwhile
        // comes back).
        for (int i = 0; i < 2000 && Player.instance.GetSpecialsBars() < 1; i++)
        {
            SkipIntro();
            if (Player.instance.IsDead()) Frames(30);
            else FightStep(LivingEnemyTent());
        }
        Assert.Equal(1, Player.instance.GetSpecialsBars());

        // The Whirlwind (X X X X) is not known yet: refused, the bar stays.
        SkipIntro();
        Press("F");
        for (int i = 0; i < 4; i++) Press("C");
        Assert.False(Window_Combo.IsActive());
        Assert.Equal(1, Player.instance.GetSpecialsBars());
        Assert.Equal(1f, Time.timeScale);

        // The Spike (Y Y Y Y), aimed with the arrows, strikes the tent straight ahead and spends
        // the bar.
        Building tent = LivingEnemyTent();
        Assert.True(AlignWith(tent, 30f));
        float health = tent.GetHealthRatio();
        string aim = tent.GetPosition().y > Player.instance.GetPosition().y ? "UpArrow" : "DownArrow";
        Press("F");
        Command("hold " + aim + " 1");
        for (int i = 0; i < 4; i++) Press("X");
        Assert.True(tent.GetHealthRatio() < health);
        Assert.Equal(0, Player.instance.GetSpecialsBars());
        Assert.Equal(spikes + 1, GameState_Stats.GetStats(GameState_Stats.Type.Combo_Spike));
        NoExceptions();
    }

    [Fact]
    public void ParryTurnsBackAnEnemyArrowInReach()
    {
        if (RunFresh()) return;
        // Few soldiers of the player's own, so the enemy's archers last a while.
        ToVillageBattle(1);
        Object_Arrow arrow = null;
        Assert.True(FightUntil(() => !Hero_Intro.IsActive() && (arrow = Object_Arrow.instanceList.Find(a => a.IsFromEnemy() && a.CanBeCountered() && Vector3.Distance(a.GetPosition(), Player.instance.GetPosition()) < 36f)) != null, 3000));
        float angle = arrow.transform.localEulerAngles.z * Mathf.Deg2Rad;
        Vector3 heading = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle));
        Press("Z");
        Assert.False(arrow.CanBeCountered());
        Assert.DoesNotContain(arrow, GameHandler.counterList);
        // It drifts back the way it came, spinning, and is gone within a second.
        Vector3 countered = arrow.GetPosition();
        Frames(10);
        Assert.True(Vector3.Dot(arrow.GetPosition() - countered, heading) < 0f);
        Assert.True(RunUntil(() => arrow == null, 30));
        NoExceptions();
    }

    // Walks into the enemies and takes their blows.
    private bool StandAmongEnemiesUntil(System.Func<bool> condition, int maxSteps)
    {
        for (int i = 0; i < maxSteps && !condition(); i++)
        {
            ITargetable target = ClosestEnemy(false);
            if (target == null || WalkToTarget(target, 10f, 1)) Frames(3);
        }
        return condition();
    }

    [Fact]
    public void SecondChanceAtDeathRevivesOnFiveRightPressesOnceABattle()
    {
        if (RunFresh()) return;
        ToVillageBattle();
        Assert.True(StandAmongEnemiesUntil(() => Player.instance.IsInSecondChance(), 3000));
        Assert.False(Player.instance.IsDead());
        Assert.True(Find("Window_SecondChance").activeSelf);
        Assert.True(Shows("Window_SecondChance/Bar/Text: FIGHTFORYOURLIFE"));
        Assert.True(Time.timeScale < 1f);
        // Each press the button it shows, the key of a sword button.
        for (int i = 0; i < 5; i++)
        {
            Assert.False(Find("Window_SecondChance/Bar/Correct_" + (i + 1)).activeSelf);
            Press(Find("Window_SecondChance/MessageText").GetComponent<UnityEngine.UI.Text>().text);
        }
        Assert.False(Player.instance.IsInSecondChance());
        Assert.False(Player.instance.IsDead());
        Assert.Equal(.5f, Player.instance.GetHealthRatio());
        Assert.True(Shows("Window_SecondChance/SecondChanceText: SECONDCHANCE"));
        Assert.Equal(1f, Time.timeScale);

        // The next death is the death: the player waits to respawn.
        Assert.True(StandAmongEnemiesUntil(() => Player.instance.IsDead(), 3000));
        Assert.False(Player.instance.IsInSecondChance());
        Assert.False(Find("Window_SecondChance").activeSelf);
        Assert.Equal(1, MapResults.playerDeaths);
        NoExceptions();
    }

    [Fact]
    public void KnightsComeInWithTheirIntroUseTheirActionsAndAFriendlyOneJoins()
    {
        if (RunFresh()) return;
        // Region 0's castle, beside the village, and region 5's are the player's: the overmap
        // keeps up a faster pace in battle. The village is the enemy's, as a new campaign has it.
        Host.OvermapMap.PlayerRegions.UnionWith(new int[] { 0, 5 });
        Random.InitState(1);
        ListenForExceptions();
        BootToMainMenu();
        NewCampaignWithDefaults();
        CloseCharacterCreator();
        Overmap.regionList[0].nodeList[0].ChangeTeamIsEnemy(true);

        // A knight hired at the castle, ordered to follow the player; soldiers from the hideout.
        WalkTo((Vector2)Overmap.regionList[0].castle.GetPosition() + new Vector2(-10f, 0f));
        for (int i = 0; i < 90 && GameState.GetGold() < 40; i++) Command("hold F 10");
        Press("Space");
        Press("PageDown");
        Press("Space");
        Overmap_Hero knight = Overmap.heroList.Find(h => !h.IsPlayer() && !h.IsEnemy());
        Press("Backspace");
        Press("PageDown");
        Press("Space");
        Press("C");
        Press("Z");
        Assert.True(knight.IsFollowingPlayer());
        WalkTo(new Vector2(744.5f, 40f));
        for (int i = 0; i < 100 && Overmap.overmapNodePlayerHideout.GetArmy().soldierAmount < 40; i++) Command("hold F 10");
        Press("Space");
        for (int i = 0; i < 4; i++) Press("C");
        Press("Z");
        IntoTheVillageBattle();
        // The squad holds back at the bottom of the map (the map's cursor sends it), so the
        // battle goes on.
        Press("Backspace");
        Press("F");
        Command("hold DownArrow 30");
        Press("C");
        Press("Backspace");

        // The village's captain, coming into view, stops the battle for his intro; the dash key
        // goes on.
        Hero captain = Hero.instanceList.Find(h => h.IsEnemy());
        Assert.True(RunUntil(() => Hero_Intro.IsActive(), 3000));
        Assert.True(Find("Window_HeroIntro").activeSelf);
        Assert.True(Shows("Window_HeroIntro/Name/Text: " + captain.heroInfo.GetName()));
        Assert.False(GameHandler.activeControls);
        Frames(10);
        Press("Space");
        Assert.False(Hero_Intro.IsActive());
        Assert.True(GameHandler.activeControls);

        // He uses his angle attack, which then waits for its next use.
        Assert.True(RunUntil(() => !captain.heroInfo.actionInfoList[0].CanUse(), 900));

        // The player keeps beating him, for the squad at home; the knight following the player
        // comes to its help, joining the battle with its message.
        for (int i = 0; i < 20000 && !Hero.instanceList.Exists(h => h.heroInfo == knight.heroInfo); i++)
        {
            if (captain.IsDead()) Frames(10);
            else FightStep(captain);
        }
        Assert.True(Hero.instanceList.Exists(h => h.heroInfo == knight.heroInfo));
        Assert.True(Shows("Window_Info/MessageText: KnightJoinedFriendlies " + knight.heroInfo.GetName()));
        NoExceptions();
    }

    [Fact]
    public void ATrebuchetBuiltNearTheNodeFiresInItsBattle()
    {
        if (RunFresh()) return;
        ToVillageBattleWindow();
        Press("Z");
        // Buildings come with level 19; the trebuchet goes up beside the road to the village, for
        // 100 gold, and is built in its window.
        GameState.playerInfo.AddExperience(3610, false);
        WalkTo(new Vector2(700f, 80f));
        for (int i = 0; i < 90 && GameState.GetGold() < 100; i++) Command("hold F 10");
        Press("Delete");
        Press("Space");
        Overmap_Building trebuchet = Assert.Single(Overmap.buildingList);
        Frames(2);
        Press("Space");
        Assert.True(Find("Window_BuildingInfo").activeSelf);
        Press("Space");
        Assert.True(RunUntil(() => trebuchet.IsBuilt(), 400));
        Frames(1);
        Press("Z");

        IntoTheVillageBattle();
        Assert.NotNull(GameScene_Trebuchet.instance);
        // Every 11 seconds a rock flies in from behind the player's lines at the enemies around
        // the player.
        Assert.True(FightUntil(() => Object_TrebuchetRock.instanceList.Count > 0, 2000));
        Assert.True(Object_TrebuchetRock.instanceList[0].GetPosition().y < Player.instance.GetPosition().y - 300f);
        NoExceptions();
    }

    // The castle's walls, from south to north, part it into rings that meet at the gates, around x 0.
    private static int Ring(float y)
    {
        return y < -150f ? 0 : y < -30f ? 1 : y < 90f ? 2 : 3;
    }

    private static bool InGateway(Vector3 position)
    {
        return Mathf.Abs(position.x) < 40f && (Mathf.Abs(position.y + 150f) < 12f || Mathf.Abs(position.y + 30f) < 12f || Mathf.Abs(position.y - 90f) < 12f);
    }

    [Fact]
    public void CastleGatesHoldTheAttackersUntilBrokenAndTakingTheThroneWins()
    {
        if (RunFresh()) return;
        // The enemy castles hold 4 soldiers.
        Host.OvermapMap.EnemyCastleSoldiers = 4;
        ToVillageBattleWindow();
        Press("Z");
        // The player takes on region 0's castle, as the overmap's battles begin.
        OvermapNode castle = Overmap.regionList[0].castle;
        Assert.NotNull(Overmap_Battle.BeginBattle(Overmap.overmapPlayer, castle.overmapNodeArmyHolder));
        Assert.True(Find("OvermapWindow_Battle").activeSelf);
        Press("Space");
        Assert.True(RunUntil(() => ActiveScene == "GameScene", 5));
        Frames(2);
        Assert.True(GameState_CastleSiege.active);
        List<Building_Gate> gates = new List<Building_Gate>(Building_Gate.buildingGateList);
        Assert.Equal(5, gates.Count);
        Building_Throne throne = (Building_Throne)Building.instanceList.Find(b => b is Building_Throne);

        // The gates, then the throne: until a row of gates is broken, no attacker is past it.
        for (int i = 0; i < 6000 && !MapResults.IsMapOver(); i++)
        {
            SkipIntro();
            foreach (Unit unit in Unit.friendlyList)
            {
                if (!gates[0].IsDead() || !gates[1].IsDead()) Assert.True(unit.GetPosition().y < -140f, "past the outer gates at " + unit.GetPosition());
                else if (!gates[2].IsDead() || !gates[3].IsDead()) Assert.True(unit.GetPosition().y < -20f, "past the inner gates at " + unit.GetPosition());
                else if (!gates[4].IsDead()) Assert.True(unit.GetPosition().y < 80f, "past the courtyard gate at " + unit.GetPosition());
            }
            Building_Gate gate = gates.Find(g => !g.IsDead());
            ITargetable target = gate != null ? gate : !throne.IsDead() ? throne : ClosestEnemy(true);
            if (target == null) Frames(5);
            else if (target is Building_Gate || (Ring(target.GetPosition().y) == Ring(Player.instance.GetPosition().y) && !InGateway(Player.instance.GetPosition()))) FightStep(target);
            // To another ring through the gateways
            else if (Mathf.Abs(Player.instance.GetPosition().x) > 10f) Command("hold " + (Player.instance.GetPosition().x > 0 ? "LeftArrow" : "RightArrow") + " 3");
            else Command("hold " + (target.GetPosition().y > Player.instance.GetPosition().y ? "UpArrow" : "DownArrow") + " 3");
        }
        Assert.True(GameState_CastleSiege.IsSiegeOver());
        Assert.True(MapResults.IsMapOver());
        Assert.True(MapResults.friendlyWin);
        Assert.True(Shows("Window_MapResults/TitleText: VICTORY"));
        NoExceptions();
    }
}
