using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Issue 11: a campaign battle from the start: a new campaign on the host's map, soldiers from the
// hideout, the village attacked, the battle fought and its results taken back to the overmap.
public abstract class BattleTest : GameTest
{
    // Keys: arrows move, Space dash (and select in menus), C and X the X and Y sword buttons, Z the
    // counter (and back in menus), F the combo key (the map's cursor), Backspace the map, Escape
    // the pause menu.

    protected readonly List<string> exceptions = new List<string>();

    protected static Vector3 OvermapPlayerPosition { get { return Overmap.overmapPlayer.GetPosition(); } }

    protected void NoExceptions()
    {
        Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));
    }

    // Walks the overmap hero with the arrow keys, one axis at a time.
    protected void WalkTo(Vector2 target)
    {
        for (int i = 0; i < 100 && Vector2.Distance(OvermapPlayerPosition, target) > 1f; i++)
        {
            Vector2 difference = target - (Vector2)OvermapPlayerPosition;
            if (Mathf.Abs(difference.x) > .5f) Command("hold " + (difference.x > 0 ? "RightArrow" : "LeftArrow") + " " + Mathf.Max(1, Mathf.FloorToInt(Mathf.Abs(difference.x))));
            difference = target - (Vector2)OvermapPlayerPosition;
            if (Mathf.Abs(difference.y) > .5f) Command("hold " + (difference.y > 0 ? "UpArrow" : "DownArrow") + " " + Mathf.Max(1, Mathf.FloorToInt(Mathf.Abs(difference.y))));
        }
        Assert.True(Vector2.Distance(OvermapPlayerPosition, target) <= 1f);
    }

    // A new campaign with defaults, the character creator closed, 40 soldiers taken from the
    // hideout once its time has filled it, the hero at the village with its battle window open.
    protected void ToVillageBattleWindow()
    {
        Debug.MessageLogged += (message, type) => { if (type == LogType.Exception) exceptions.Add(message); };
        BootToMainMenu();
        Press("Space");
        Press("Space");
        Press("Space");
        Press("Space");
        Assert.True(RunUntil(() => ActiveScene == "NewGameSettings", 5));
        Frames(1);
        Press("Space");
        Assert.True(RunUntil(() => ActiveScene == "Overmap", 5));
        Frames(2);
        Press("UpArrow");
        Press("Space");
        Frames(1);

        OvermapNode hideout = Overmap.overmapNodePlayerHideout;
        WalkTo(new Vector2(744.5f, 40f));
        for (int i = 0; i < 100 && hideout.GetArmy().soldierAmount < 40; i++) Command("hold F 10");
        Press("Space");
        for (int i = 0; i < 4; i++) Press("C");
        Press("Z");
        Assert.Equal(40, GameState.playerInfo.GetArmy().soldierAmount);

        WalkTo(new Vector2(744.5f, 100f));
        Press("Space");
        Frames(1);
        Assert.True(Find("OvermapWindow_Battle").activeSelf);
    }

    protected void ToVillageBattle()
    {
        ToVillageBattleWindow();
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

    protected static ITargetable ClosestEnemy(bool withBuildings)
    {
        ITargetable closest = null;
        float closestDistance = float.MaxValue;
        List<ITargetable> targetList = new List<ITargetable>(Unit.enemyList.ToArray());
        foreach (Hero hero in Hero.instanceList) if (hero.IsEnemy() && !hero.IsDead()) targetList.Add(hero);
        if (withBuildings) foreach (Building building in Building.instanceList) if (building.IsEnemy() && !building.IsDead()) targetList.Add(building);
        foreach (ITargetable target in targetList)
        {
            float distance = Vector3.Distance(target.GetPosition(), Player.instance.GetPosition());
            if (distance < closestDistance) { closest = target; closestDistance = distance; }
        }
        return closest;
    }

    // The key of a sword button: C for X, X for Y.
    protected static string Key(Player.GamepadButton button)
    {
        return button == Player.GamepadButton.Y ? "X" : "C";
    }

    // One step of the fight: walk toward the target, or hit it with the key its first health
    // button asks for.
    protected void FightStep(ITargetable target)
    {
        if (Hero_Intro.IsActive()) { Frames(10); Press("Space"); return; }
        float distance = Vector3.Distance(target.GetPosition(), Player.instance.GetPosition());
        if (distance > (target is Building ? 25f : 20f))
        {
            Vector3 difference = target.GetPosition() - Player.instance.GetPosition();
            if (Mathf.Abs(difference.x) > Mathf.Abs(difference.y)) Command("hold " + (difference.x > 0 ? "RightArrow" : "LeftArrow") + " 3");
            else Command("hold " + (difference.y > 0 ? "UpArrow" : "DownArrow") + " 3");
            return;
        }
        List<Player.GamepadButton> buttons = target.GetHealthButtonList();
        Press(buttons == null || buttons.Count == 0 ? "C" : Key(buttons[0]));
        Frames(2);
    }

    // Fights whatever enemy is closest until the condition holds.
    protected bool FightUntil(System.Func<bool> condition, int maxSteps)
    {
        for (int i = 0; i < maxSteps && !condition(); i++)
        {
            ITargetable target = ClosestEnemy(true);
            if (target == null) Frames(5);
            else FightStep(target);
        }
        return condition();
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
}
