using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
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

    // On the Multiplayer screen: Create, then name, password, the default 2 players, Create.
    private static string[] Create(string name, string password)
    {
        return new[] { "press Space", "frames 2", "press Space", "frames 2", "type " + name, "press Return", "frames 2", "press DownArrow", "press Space", "frames 2", "type " + password, "press Return", "frames 2", "press DownArrow", "press DownArrow", "press DownArrow", "press Space", "frames 5" };
    }

    // On the Multiplayer screen: Join, then name, password, Join.
    private static string[] Join(string name, string password)
    {
        return new[] { "press DownArrow", "press Space", "frames 2", "press Space", "frames 2", "type " + name, "press Return", "frames 2", "press DownArrow", "press Space", "frames 2", "type " + password, "press Return", "frames 2", "press DownArrow", "press Space", "frames 5" };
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
            otherScreen = other.Send("frames 1", "screen");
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
}
