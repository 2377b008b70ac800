using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

// Multiplayer's menus between games on this machine: the test's own game hosts, the others run as their own processes.
// Each test keeps its matches in a folder of its own.
public class MultiplayerTests : GameTest
{
    private readonly List<GameProcess.Live> others = new List<GameProcess.Live>();
    private List<string> otherScreen = new List<string>();

    public MultiplayerTests()
    {
        Environment.SetEnvironmentVariable("GAME_MATCHES", dataFolder + "_matches");
    }

    public override void Dispose()
    {
        foreach (GameProcess.Live other in others) other.Dispose();
        // What the engine does when a game quits: the host's port is free for the next test.
        NetworkTransport.Shutdown();
        base.Dispose();
    }

    // From the main menu: any button, Play, Multiplayer.
    private static readonly string[] ToMultiplayer = { "press Space", "frames 3", "press Space", "frames 3", "press DownArrow", "press DownArrow", "press Space", "frames 5" };

    // On the Multiplayer screen: Create, then name, password, the default 2 players (or the first choice, 1), Create.
    private static string[] Create(string name, string password, bool solo = false)
    {
        List<string> commands = new List<string> { "press Space", "frames 2", "press Space", "frames 2", "type " + name, "press Return", "frames 2", "press DownArrow", "press Space", "frames 2", "type " + password, "press Return", "frames 2", "press DownArrow", "press DownArrow" };
        if (solo) commands.AddRange(new[] { "press Space", "frames 2", "press Space", "frames 2" });
        commands.AddRange(new[] { "press DownArrow", "press Space", "frames 5" });
        return commands.ToArray();
    }

    // On the Multiplayer screen: Join, then name, password, Join.
    private static string[] Join(string name, string password)
    {
        return new[] { "press DownArrow", "press Space", "frames 2", "press Space", "frames 2", "type " + name, "press Return", "frames 2", "press DownArrow", "press Space", "frames 2", "type " + password, "press Return", "frames 2", "press DownArrow", "press Space", "frames 5" };
    }

    // Types commands to the other game; the exceptions it prints are kept with this game's.
    private List<string> Send(GameProcess.Live other, params string[] commands)
    {
        List<string> lines = other.Send(commands);
        exceptions.AddRange(lines.Where(line => line.StartsWith("Exception")));
        return lines;
    }

    private void Do(params string[] commands)
    {
        foreach (string command in commands) Command(command);
    }

    private void HostMatch()
    {
        BootToMainMenu();
        Do(ToMultiplayer);
        Do(Create("alpha", "secret"));
        Assert.True(RunUntil(() => Shows("Label_Players: Players: 1/2"), 30));
    }

    // Another game on this machine, started as a player starts it, at the Multiplayer screen.
    private GameProcess.Live StartOther()
    {
        string folder = dataFolder + "_" + (others.Count + 1);
        Directory.CreateDirectory(folder);
        for (int i = 0; i < 4; i++) GameProcess.Run(folder, null);
        GameProcess.Live other = new GameProcess.Live(folder, null);
        others.Add(other);
        if (other.Send("press Escape", "frames 300").Last() == "ChooseLanguage") other.Send("press Space", "frames 30");
        Assert.Equal("Multiplayer", other.Send(ToMultiplayer).Last());
        return other;
    }

    // Runs frames in both games until the condition holds; otherScreen is what the other game shows.
    private bool Until(GameProcess.Live other, Func<bool> condition)
    {
        for (int i = 0; i < 300; i++)
        {
            otherScreen = Send(other, "frames 1", "screen");
            if (condition()) return true;
            Frames(1);
        }
        return false;
    }

    private bool OtherShows(string text)
    {
        return otherScreen.Exists(line => line.Contains(text));
    }

    private string OtherName()
    {
        return Multiplayer_Match.GetPlayerOther().name;
    }

    private GameProcess.Live JoinOther()
    {
        GameProcess.Live other = StartOther();
        other.Send(Join("alpha", "secret"));
        Assert.True(Until(other, () => Shows("Players: 2/2") && OtherShows("Players: 2/2")));
        return other;
    }

    [Fact]
    public void CreateShowsTheMatchInTheHostsLobby()
    {
        if (RunFresh()) return;
        BootToMainMenu();
        Do(ToMultiplayer);
        Assert.True(Shows("MultiplayerScene/Main/BtnCreate/Text: CREATE"));
        Do(Create("alpha", "secret"));

        Assert.True(RunUntil(() => Shows("Label_Players: Players: 1/2"), 30));
        Assert.True(Shows("Label_GameName: GameName: alpha"));
        Assert.True(Shows("Label_Password: Password: secret"));
        Assert.True(Shows("Username: " + Multiplayer_Match.GetPlayerMe().name));
        Assert.True(Shows("/Ready: HOST"));
        Assert.True(Shows("BtnReady/Text: BEGIN"));
    }

    [Fact]
    public void JoinWithThePasswordShowsBothPlayersAndRefusesAWrongPasswordOrAFullMatch()
    {
        if (RunFresh()) return;
        HostMatch();
        GameProcess.Live other = StartOther();
        other.Send(Join("alpha", "wrong"));
        Assert.True(Until(other, () => OtherShows("Window_InfoDialog/Text: JoinMatchFailed")));
        Assert.True(Shows("Players: 1/2"));

        // The message closes; the right password, then Join.
        other.Send("press Space", "frames 2", "press UpArrow", "press Space", "frames 2", "type secret", "press Return", "frames 2", "press DownArrow", "press Space", "frames 5");
        Assert.True(Until(other, () => Shows("Players: 2/2") && OtherShows("Players: 2/2") && OtherShows("Username: " + Multiplayer_Match.GetPlayerMe().name)));
        Assert.True(Shows("Username: " + OtherName()));
        Assert.True(OtherShows("Username: " + OtherName()));
        Assert.True(OtherShows("BtnReady/Text: READY"));

        GameProcess.Live third = StartOther();
        third.Send(Join("alpha", "secret"));
        Assert.True(Until(third, () => OtherShows("Window_InfoDialog/Text: JoinMatchFailed")));
        Assert.Equal(2, Multiplayer_Match.GetPlayerCount());
    }

    [Fact]
    public void LobbyChatAndReadyReachTheOtherGameAndBeginAsksWhenNotAllAreReady()
    {
        if (RunFresh()) return;
        HostMatch();
        GameProcess.Live other = JoinOther();
        string row = "Username: " + OtherName();

        other.Send("press Space", "frames 2");
        Assert.True(Until(other, () => Multiplayer_Match.GetPlayerOther().lobbyReadyState && Shows("Ready: READY")));
        other.Send("press Space", "frames 2");
        Assert.True(Until(other, () => !Multiplayer_Match.GetPlayerOther().lobbyReadyState && Shows("Ready: NOTREADY")));
        Assert.True(Shows(row));

        // Chat, left of Ready: a line typed on the keyboard.
        other.Send("press LeftArrow", "press Space", "frames 2", "type hello there", "press Return", "frames 2");
        Assert.True(Until(other, () => Shows(OtherName() + ": hello there") && OtherShows(OtherName() + ": hello there")));
        Do("press LeftArrow", "press Space", "frames 2", "type hi", "press Return", "frames 2");
        Assert.True(Until(other, () => OtherShows(Multiplayer_Match.GetPlayerMe().name + ": hi")));

        // Begin, right of Chat, while the other game is not ready.
        Do("press RightArrow", "press Space", "frames 2");
        Assert.True(Shows("Window_QuestionDialog/Text: NotAllPlayersAreReady\nBeginGameAnyway"));
        Do("press RightArrow", "press Space", "frames 2");
        Assert.False(Shows("Window_QuestionDialog"));
        Assert.True(Shows(row));
    }

    [Fact]
    public void LeavingTheLobbyShowsThePlayerGoAndTheHostLeavingEndsTheOthersLobby()
    {
        if (RunFresh()) return;
        HostMatch();
        GameProcess.Live other = JoinOther();

        // Leave, right of Ready.
        other.Send("press RightArrow", "press Space", "frames 2");
        Assert.True(Until(other, () => Shows("Players: 1/2") && OtherShows("Window_LoadingMessages/Text: LeavingLobby")));
        otherScreen = other.Send("press Space", "frames 2", "screen");
        Assert.True(OtherShows("MultiplayerScene/Main/BtnJoin/Text: JOIN"));

        // Join again (the name and password stay), then the host leaves.
        other.Send("press Space", "frames 2", "press DownArrow", "press DownArrow", "press Space", "frames 5");
        Assert.True(Until(other, () => Shows("Players: 2/2") && OtherShows("Players: 2/2")));
        Do("press RightArrow", "press Space", "frames 2");
        Assert.True(Until(other, () => OtherShows("Window_InfoDialog/Text: TimedOut") && !Multiplayer.IsActive()));
        Do("press Space", "frames 2");
        Assert.True(Shows("MultiplayerScene/Main/BtnCreate/Text: CREATE"));

        // The match went with its host.
        otherScreen = other.Send("press Space", "frames 2", "press Space", "frames 2", "press DownArrow", "press DownArrow", "press Space", "frames 5");
        Assert.True(Until(other, () => OtherShows("Window_InfoDialog/Text: NoMatchesFound")));
    }

    // The Defense match. Keys in battle: arrows move, C and X the X and Y sword buttons, Delete the chat menu.

    private static Vector3 PlayerPosition { get { return Player.instance.GetPosition(); } }

    // The other game's player, as this game sees it.
    private static Vector3 OtherPosition { get { return RemotePlayer.instanceList[0].GetPosition(); } }

    // The arrow key and frames (at most maxFrames) that bring a position toward the target along its longer axis.
    private static string Step(Vector3 position, Vector3 target, int maxFrames = 100)
    {
        Vector3 difference = target - position;
        string key = Mathf.Abs(difference.x) > Mathf.Abs(difference.y) ? (difference.x > 0 ? "RightArrow" : "LeftArrow") : (difference.y > 0 ? "UpArrow" : "DownArrow");
        return "hold " + key + " " + Mathf.Clamp(Mathf.FloorToInt(Mathf.Max(Mathf.Abs(difference.x), Mathf.Abs(difference.y)) / 3f), 1, maxFrames);
    }

    private void WalkTo(Vector3 target, float reach)
    {
        for (int i = 0; i < 50 && Vector3.Distance(PlayerPosition, target) > reach; i++) Command(Step(PlayerPosition, target));
    }

    private void OtherWalkTo(GameProcess.Live other, Vector3 target, float reach)
    {
        for (int i = 0; i < 50 && Vector3.Distance(OtherPosition, target) > reach; i++)
        {
            Send(other, Step(OtherPosition, target));
            Frames(3);
        }
    }

    private static List<Building_UpgradeBox> LiveBoxes(Vector3 around)
    {
        return Building.instanceList.OfType<Building_UpgradeBox>().Where(box => !box.IsDead() && Vector3.Distance(box.GetPosition(), around) < 60f).OrderBy(box => Vector3.Distance(box.GetPosition(), around)).ToList();
    }

    // Breaks the closest upgrade box with its buttons (C the X button, X the Y button).
    private void BreakBox()
    {
        Building_UpgradeBox box = LiveBoxes(PlayerPosition)[0];
        WalkTo(box.GetPosition(), 15f);
        while (!box.IsDead()) Press(box.GetHealthButtonList()[0] == Player.GamepadButton.X ? "C" : "X");
    }

    // The other game picks its upgrades from the boxes around its player until none are left: it shows its own
    // buttons, so it tries both.
    private void OtherPicksUpgrades(GameProcess.Live other)
    {
        Vector3 around = OtherPosition;
        for (int i = 0; i < 100 && LiveBoxes(around).Count > 0; i++)
        {
            OtherWalkTo(other, LiveBoxes(around).OrderBy(box => Vector3.Distance(box.GetPosition(), OtherPosition)).First().GetPosition(), 15f);
            Send(other, "press C", "press X");
            Frames(2);
        }
        Assert.Empty(LiveBoxes(around));
    }

    private int OtherCount(string text)
    {
        return otherScreen.Count(line => line.Contains(text));
    }

    // Both games run frames until the host's game-over window shows.
    private void UntilGameOver(GameProcess.Live other)
    {
        for (int i = 0; i < 400 && !Shows("Window_Multiplayer_Defense_GameOver/Score"); i++)
        {
            Frames(30);
            if (other != null) Send(other, "frames 30");
        }
    }

    [Fact]
    public void ASoloGameGoesFromBeginIntoTheDefenseMatchAndExitLeavesIt()
    {
        if (RunFresh()) return;
        ListenForExceptions();
        BootToMainMenu();
        Do(ToMultiplayer);
        Do(Create("alone", "secret", true));
        Assert.True(RunUntil(() => ActiveScene == "GameScene", 60));
        Frames(2);
        Assert.True(Shows("Window_Multiplayer_Defense_Info/MessageText: ChooseYourLoadout"));
        Assert.Empty(RemotePlayer.instanceList);

        for (int i = 0; i < 5; i++) BreakBox();
        Frames(2);
        Assert.True(Shows("MessageText: GoToCenterArea"));
        Assert.Empty(LiveBoxes(PlayerPosition));
        WalkTo(new Vector3(0f, 400f), 10f);
        Assert.True(RunUntil(() => Shows("MessageText: FIGHT"), 100));
        Assert.True(RunUntil(() => Unit.enemyList.Count > 0, 10));

        // The enemies burn the tent: the results, then Exit (Chat, down) to the main menu.
        UntilGameOver(null);
        Assert.True(Shows("GameOver/PlayerStats_P1/Player_0: " + Multiplayer_Match.GetPlayerMe().name));
        Do("press DownArrow", "press Space");
        Assert.True(RunUntil(() => ActiveScene == "MainMenu" && !Multiplayer.IsActive(), 10));
        Frames(10);
        NoExceptions();
    }

    [Fact]
    public void BothGamesPlayTheDefenseMatchAndRetryItTogether()
    {
        if (RunFresh()) return;
        ListenForExceptions();
        HostMatch();
        GameProcess.Live other = JoinOther();
        Send(other, "press Space", "frames 2");
        Assert.True(Until(other, () => Multiplayer_Match.GetPlayerOther().lobbyReadyState));

        // Begin: both games load the match; the other sees the host's 20 upgrade boxes.
        Do("press Space", "frames 2");
        Assert.True(Until(other, () => ActiveScene == "GameScene" && OtherShows("MessageText: ChooseYourLoadout") && OtherCount("UpgradeBox(Clone)/Upgrade:") == 20));
        Assert.Single(RemotePlayer.instanceList);

        // The other's chat menu (Delete): its first quick line reaches the host.
        Send(other, "press Delete", "frames 2", "press Space", "frames 2");
        Assert.True(Until(other, () => Shows("Window_Multiplayer_Defense_Chat/ChatText:") && Shows("Crate here!")));

        // Each breaks 5 of the boxes around it: the other sees the host's picks (its 5 broken, the rest gone), and the
        // host sees the other walk and pick.
        for (int i = 0; i < 5; i++) BreakBox();
        Assert.True(Until(other, () => OtherCount("UpgradeBox(Clone)/Upgrade:") == 10));
        OtherPicksUpgrades(other);
        Assert.True(Until(other, () => Shows("MessageText: GoToCenterArea") && OtherShows("MessageText: GoToCenterArea")));

        // Both in the centre circle: the fight.
        WalkTo(new Vector3(0f, 400f), 10f);
        OtherWalkTo(other, new Vector3(0f, 400f), 10f);
        Assert.True(Until(other, () => OtherShows("MessageText: FIGHT")));

        // The other goes for the closest enemy and presses the buttons that the host's unit shows: the units and their
        // buttons are the same, and the host's unit dies by the other's hand.
        bool killedByOther = false;
        Event_Speaker.Add_Listener((trigger, obj) => { if (trigger == myNameSpace.Event_Trigger.UnitDied_ByPlayer && ((object[])obj)[1] is RemotePlayer) killedByOther = true; }, "test");
        for (int i = 0; i < 900 && !killedByOther; i++)
        {
            Frames(1);
            List<Unit> closest = Unit.enemyList.Where(unit => !unit.IsDead()).OrderBy(unit => Vector3.Distance(unit.GetPosition(), OtherPosition)).ToList();
            if (closest.Count == 0) Send(other, "frames 1");
            else if (Vector3.Distance(closest[0].GetPosition(), OtherPosition) > 12f) Send(other, Step(OtherPosition, closest[0].GetPosition(), 2));
            else Send(other, "press " + (closest[0].GetHealthButtonList()[0] == Player.GamepadButton.X ? "C" : "X"));
        }
        Assert.True(killedByOther);

        // The tent burns: both show the results, with the other's kill.
        UntilGameOver(other);
        string score = Screen().First(line => line.StartsWith("Window_Multiplayer_Defense_GameOver/Score"));
        Assert.True(Until(other, () => OtherShows(score) && OtherShows("GameOver/PlayerStats_P2/Player_1: " + OtherName())));
        Assert.False(OtherShows("UnitsKilled/Player_1: 0"));
        Assert.False(Shows("UnitsKilled/Player_1: 0"));

        // Retry (Chat, right, right) asks the other, who agrees: both games start the match again.
        Do("press RightArrow", "press RightArrow", "press Space", "frames 2");
        Assert.True(Until(other, () => OtherShows("Window_QuestionDialog/Text: OtherPlayerWantsToPlayAgain")));
        Send(other, "press Space", "frames 2");
        Assert.True(Until(other, () => Shows("MessageText: ChooseYourLoadout") && OtherShows("MessageText: ChooseYourLoadout") && OtherShows("Score: 0")));

        // The other game closes: the host is told and goes back to the menu.
        others.Remove(other);
        other.Dispose();
        Assert.True(RunUntil(() => Shows("Window_InfoDialog/Text: PlayerDisconnected"), 300));
        Do("press Space");
        Assert.True(RunUntil(() => ActiveScene == "MainMenu", 10));
        NoExceptions();
    }
}
