using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using Xunit;

// Issue 15: Twitch chat, with the stand-in chat server (stubs/TwitchChatServer) that each test starts on a free port.
// The overmap's reminder (OvermapWindow_TwitchUsed) and the battle's votes, screamer and the results' drops wait
// for the overmap's map in the host and for the battles.
public class TwitchTests : GameTest
{
    private Process server;
    private readonly List<string> serverLines = new List<string>();

    private static string ServerScript([CallerFilePath] string file = null)
    {
        return Path.Combine(Path.GetDirectoryName(file), "..", "..", "stubs", "TwitchChatServer", "chat_server.py");
    }

    private List<string> ServerLines() { lock (serverLines) return new List<string>(serverLines); }

    // Starts the chat server on a free port and points the game's setting at it.
    private void StartServer()
    {
        ProcessStartInfo info = new ProcessStartInfo("python3", "\"" + ServerScript() + "\"");
        info.RedirectStandardInput = true;
        info.RedirectStandardOutput = true;
        info.UseShellExecute = false;
        info.Environment["TWITCH_IRC_SERVER"] = "localhost:0";
        server = Process.Start(info);
        server.OutputDataReceived += (sender, e) => { if (e.Data != null) lock (serverLines) serverLines.Add(e.Data); };
        server.BeginOutputReadLine();
        Assert.True(WaitFor(() => ServerLines().Count > 0));
        string address = ServerLines()[0].Substring("Chat server on ".Length);
        Environment.SetEnvironmentVariable("TWITCH_IRC_SERVER", address);
    }

    private void Chat(string line)
    {
        server.StandardInput.WriteLine(line);
        server.StandardInput.Flush();
    }

    // Runs frames, letting real time pass for the chat connection, until the condition holds.
    private bool WaitFor(Func<bool> condition)
    {
        for (int i = 0; i < 500; i++)
        {
            if (condition()) return true;
            Frames(1);
            Thread.Sleep(10);
        }
        return condition();
    }

    // Main menu, Options, and up past Back to the Twitch row.
    private void OpenTwitchRow()
    {
        BootToMainMenu();
        Press("Space");
        Press("DownArrow");
        Press("Space");
        Press("UpArrow");
        Press("UpArrow");
        Assert.True(Find("Window_Options/Twitch/Background").activeSelf);
    }

    private void ConnectTo(string channel)
    {
        OpenTwitchRow();
        Press("Space");
        Command("type " + channel);
        Press("Return");
        Assert.True(WaitFor(TwitchIrc_Single.IsEnabled));
        Frames(1);
    }

    [Fact]
    public void OptionsJoinTheTypedChannelAndKeepItForTheNextStart()
    {
        if (RunFresh()) return;
        StartServer();
        OpenTwitchRow();
        // An empty name connects nothing.
        Press("Space");
        Assert.True(Shows("Window_GamepadKeyboard/Title: TWITCH"));
        Press("Return");
        Frames(5);
        Assert.False(TwitchIrc_Single.IsEnabled());
        Assert.False(Options.HasPlayerUsedTwitchBefore());

        Press("Space");
        Command("type mychannel");
        Press("Return");
        Assert.True(Shows("Window_Options/Twitch/Value: mychannel"));
        Assert.True(WaitFor(TwitchIrc_Single.IsEnabled));
        Frames(1);
        Assert.True(Options.HasPlayerUsedTwitchBefore());
        List<string> joins = ServerLines().FindAll(line => line.Contains(" joined "));
        Assert.Single(joins);
        Assert.EndsWith(" joined #mychannel", joins[0]);

        string output = GameProcess.Run(dataFolder, null, "frames 900", "press Space", "press DownArrow", "press Space", "screen");
        Assert.Contains("Window_Options/Twitch/Value: mychannel", output);
    }

    [Fact]
    public void ANewKnightTakesAChattersNameOnce()
    {
        if (RunFresh()) return;
        StartServer();
        ConnectTo("mychannel");
        bool voted = false;
        TwitchIrc_Single.onVoteHelp += tags => voted = true;
        Chat("Alice: !help");
        Assert.True(WaitFor(() => voted));

        // A castle's knight offer takes the chatter's name; the next, with no chatter left, a name of the game's own.
        Hero_Recruit_Info knight = new Hero_Recruit_Info(false, 1, 0, 0, 0, 0, 20, .5f);
        Assert.Equal("Alice", knight.heroInfo.GetName());
        Assert.NotEqual("Alice", new Hero_Recruit_Info(false, 1, 0, 0, 0, 0, 20, .5f).heroInfo.GetName());
    }

    [Fact]
    public void ChatCommandsReachTheirEventsAndAScreamerOnlyAtItsNumber()
    {
        if (RunFresh()) return;
        StartServer();
        ConnectTo("mychannel");
        List<string> events = new List<string>();
        TwitchIrc_Single.onVoteHelp += tags => events.Add("help " + tags.GetUseableName() + " " + tags.IsSpecial());
        TwitchIrc_Single.onVoteHurt += tags => events.Add("hurt " + tags.GetUseableName() + " " + tags.IsSpecial());
        TwitchIrc_Single.onGoldDrop += tags => events.Add("gold " + tags.username);
        TwitchIrc_Single.onExperienceDrop += tags => events.Add("experience " + tags.username);
        TwitchIrc_Single.onScreamer += tags => events.Add("screamer " + tags.username);

        TwitchIrc_Single.SetupScreamer();
        int number = TwitchIrc_Single.GetScreamerRandom();
        Chat("+Alice: !HELP");
        Chat("Bob: !hurt");
        Chat("Bob: hello");
        Chat("Bob: !gold");
        Chat("Bob: !exp");
        Chat("Bob: !screamer" + (number + 1));
        Chat("Carol: !screamer" + number);
        Assert.True(WaitFor(() => events.Count >= 5 && events[events.Count - 1].StartsWith("screamer")));
        Assert.Equal(new[] { "help Alice True", "hurt Bob False", "gold bob", "experience bob", "screamer carol" }, events);
    }

    public override void Dispose()
    {
        if (server != null)
        {
            server.Kill();
            server.WaitForExit();
            server.Dispose();
        }
        Environment.SetEnvironmentVariable("TWITCH_IRC_SERVER", null);
        base.Dispose();
    }
}
