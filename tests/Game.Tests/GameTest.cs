using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Runtime.Loader;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Base of every test class: its own data folder (and working folder), and the game driven as a player drives it.
public abstract class GameTest : IDisposable
{
    protected readonly string dataFolder;

    protected GameTest()
    {
        dataFolder = Path.Combine(Path.GetTempPath(), "GameTests", GetType().Name + "_" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dataFolder);
        Environment.SetEnvironmentVariable("GAME_DATA", dataFolder);
        Directory.SetCurrentDirectory(dataFolder);
    }

    // The game keeps much of its state in statics, as a Unity game does. Each test is a new run of the game: the test
    // method starts with `if (RunFresh()) return;`, which runs it again in its own load of the game and the tests.
    protected bool RunFresh([CallerMemberName] string testName = null)
    {
        if (AssemblyLoadContext.GetLoadContext(GetType().Assembly) != AssemblyLoadContext.Default) return false;
        FreshLoad context = new FreshLoad();
        try
        {
            Type type = context.LoadFromAssemblyPath(GetType().Assembly.Location).GetType(GetType().FullName);
            object test = Activator.CreateInstance(type);
            try
            {
                type.GetMethod(testName).Invoke(test, null);
            }
            catch (TargetInvocationException e)
            {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            finally
            {
                ((IDisposable)test).Dispose();
            }
        }
        finally
        {
            context.Unload();
        }
        return true;
    }

    private class FreshLoad : AssemblyLoadContext
    {
        public FreshLoad() : base(true) { }

        protected override Assembly Load(AssemblyName name)
        {
            string path = Path.Combine(AppContext.BaseDirectory, name.Name + ".dll");
            return File.Exists(path) ? LoadFromAssemblyPath(path) : null;
        }
    }

    // A start of the game at the named scene (the boot scene when none is named).
    protected void Start(string scene) { GameHost.Start(scene); }
    protected void Frames(int count) { GameHost.Frames(count); }
    protected void Command(string line) { GameHost.Command(line); }
    protected void Press(string key) { GameHost.Command("press " + key); }
    protected string ActiveScene { get { return EngineLoop.ActiveSceneName; } }

    // Runs frames until the condition holds; false when it never did.
    protected bool RunUntil(Func<bool> condition, int maxFrames)
    {
        for (int i = 0; i < maxFrames && !EngineLoop.QuitRequested; i++)
        {
            if (condition()) return true;
            EngineLoop.Frame();
        }
        return condition();
    }

    // What the game shows: "path: text" for every active object that shows text.
    protected List<string> Screen() { return GameHost.Screen(); }
    protected bool Shows(string text) { return Screen().Exists(line => line.Contains(text)); }

    // The live object at a path of names from its scene root.
    protected GameObject Find(string path)
    {
        string[] names = path.Split(new[] { '/' }, 2);
        foreach (GameObject go in EngineLoop.LiveObjects())
        {
            if (go.transform.parent == null && go.name == names[0])
            {
                if (names.Length == 1) return go;
                Transform child = go.transform.Find(names[1]);
                return child != null ? child.gameObject : null;
            }
        }
        return null;
    }

    // A player's first starts on a fresh machine: Steam asks for a restart four times, the game itself then writes
    // steam_appid.txt and the fifth start goes on through the intro (skipped with Escape) to the menu, picking
    // English where the game asks for a language.
    protected void BootToMainMenu()
    {
        for (int i = 0; i < 4; i++)
        {
            Start(Scenes.Boot);
            Assert.True(EngineLoop.QuitRequested);
        }
        Start(Scenes.Boot);
        Assert.False(EngineLoop.QuitRequested);
        Press("Escape");
        Assert.True(RunUntil(() => ActiveScene == "ChooseLanguage" || ActiveScene == "MainMenu", 900));
        Frames(2);
        if (ActiveScene == "ChooseLanguage") Press("Space");
        Assert.True(RunUntil(() => ActiveScene == "MainMenu", 10));
        Frames(2);
    }

    // ---- battles ----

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

    // The tutorial battle a new campaign begins with, once the character creator is closed: the
    // sword until the first combo bar is full, then the Spike combo (four Y buttons); back on the
    // overmap, its three messages.
    protected void CompleteTutorial()
    {
        // The same tutorial fight on every run: its chances come from the engine's seeded Random.
        UnityEngine.Random.InitState(2);
        Assert.True(RunUntil(() => ActiveScene == "GameScene", 5));
        Frames(2);
        for (int attempt = 0; attempt < 5 && ActiveScene == "GameScene"; attempt++)
        {
            Assert.True(FightUntil(() => Player.instance.GetSpecialsBars() > 0, 3000));
            Press("F");
            if (Window_Combo.IsActive()) for (int i = 0; i < 4; i++) Press("X");
            RunUntil(() => ActiveScene == "Overmap", 120);
        }
        Assert.Equal("Overmap", ActiveScene);
        Frames(5);
        for (int i = 0; i < 3; i++)
        {
            Press("Space");
            Frames(3);
        }
        Assert.True(OvermapControls.isEnabled);
    }

    // What the game threw on its frames (the engine logs it and goes on).
    protected readonly List<string> exceptions = new List<string>();

    protected void ListenForExceptions()
    {
        Debug.MessageLogged += (message, type) => { if (type == LogType.Exception) exceptions.Add(message); };
    }

    protected void NoExceptions()
    {
        Assert.True(exceptions.Count == 0, string.Join("\n", exceptions));
    }

    protected static Vector3 OvermapPlayerPosition { get { return Overmap.overmapPlayer.GetPosition(); } }

    // Walks the overmap hero with the arrow keys, one axis at a time, until it is within a unit of
    // the target (at 30 units a second, a unit a frame).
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

    // Holds the sim key until the condition holds: the map's time runs three times as fast.
    protected void RunTimeUntil(Func<bool> condition, int maxFrames)
    {
        for (int i = 0; i < maxFrames && !condition(); i += 10) Command("hold F 10");
        Assert.True(condition());
    }

    // The character creator's last row is OK; the campaign's tutorial battle follows.
    // From the main menu: Play, New Game, campaign, the settings' defaults, and the new campaign's overmap.
    protected void NewCampaignWithDefaults()
    {
        for (int i = 0; i < 4; i++) Press("Space");
        Assert.True(RunUntil(() => ActiveScene == "NewGameSettings", 5));
        Frames(1);
        Press("Space");
        Assert.True(RunUntil(() => ActiveScene == "Overmap", 5));
        Frames(2);
    }

    protected void CloseCharacterCreator()
    {
        Assert.True(Find("Window_CharacterCreator").activeSelf);
        Press("UpArrow");
        Press("Space");
        CompleteTutorial();
    }

    public virtual void Dispose()
    {
        EngineLoop.ResetAll();
        Time.timeScale = 1f;
    }
}
