using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading;
using UnityEngine;
using Xunit;

// Twitch chat, with the stand-in chat server (stubs/TwitchChatServer) that each test starts on a free port.
public class TwitchTests : BattleTest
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
        TypeChannel(channel);
    }

    // On the Twitch row: the channel typed on the on-screen keyboard, and joined.
    private void TypeChannel(string channel)
    {
        Press("Space");
        Command("type " + channel);
        Press("Return");
        Assert.True(WaitFor(TwitchIrc_Single.IsEnabled));
        Frames(1);
    }

    // The village's battle, with the chat joined from the overmap's menu (its Options) before the fight; the
    // battle then paused in its menu, where the game's time stands but the chat's timers, in unscaled time, run.
    private void ToVillageBattleWithTwitch()
    {
        StartServer();
        ToVillageBattleWindow();
        Press("Z");
        Press("Escape");
        Press("DownArrow");
        Press("DownArrow");
        Press("Space");
        Press("UpArrow");
        Press("UpArrow");
        TypeChannel("mychannel");
        Press("Z");
        Press("Z");
        IntoThePausedBattle();
    }

    // From the battle window: into the battle, past the hero's intro, and paused.
    private void IntoThePausedBattle()
    {
        Press("Space");
        Frames(1);
        Press("Space");
        Assert.True(RunUntil(() => ActiveScene == "GameScene", 5));
        RunUntil(() => Hero_Intro.IsActive(), 30);
        if (Hero_Intro.IsActive()) Press("Space");
        Press("Escape");
        Assert.Equal(0f, Time.timeScale);
    }

    // Runs the paused battle until the window shows (the chat's timers go up to 800 s, with a retry 120 s later).
    private void UntilShown(string window)
    {
        Assert.True(RunUntil(() => Find(window).activeSelf, 30 * 1000));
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

    // The reminder: the next time on the overmap, Twitch used before and not connected now.
    [Fact]
    public void TheOvermapRemindsOfTwitchUsedBeforeAndNotConnected()
    {
        if (RunFresh()) return;
        StartServer();
        ConnectTo("mychannel");
        StopServer();
        Assert.True(WaitFor(() => !TwitchIrc_Single.IsEnabled()));
        // Back to the menu, and a new campaign.
        Press("Z");
        Press("UpArrow");
        Press("Space");
        Press("Space");
        Press("Space");
        Assert.True(RunUntil(() => ActiveScene == "NewGameSettings", 5));
        Frames(1);
        Press("Space");
        Assert.True(RunUntil(() => ActiveScene == "Overmap", 5));
        Frames(2);
        Assert.True(Shows("OvermapWindow_TwitchUsed/Text: Twitch is not connected."));
        // It goes by itself after a few seconds.
        Frames(30 * 9);
        Assert.False(Find("OvermapWindow_TwitchUsed").activeSelf);
    }

    // Both votes of a battle, in their turn while the battle stands paused; a subscriber's vote counts
    // twice, and !hurt wins: the enemy gets reinforcements and the meteor shower falls on the player's side.
    [Fact]
    public void TheBattlesVotesCountTheChatAndHelpOrHurt()
    {
        if (RunFresh()) return;
        ToVillageBattleWithTwitch();
        List<string> votes = new List<string>();
        for (int i = 0; i < 2; i++)
        {
            UntilShown("Window_TwitchVotes");
            votes.Add(Find("Window_TwitchVotes/Text").GetComponent<UnityEngine.UI.Text>().text);
            int enemies = GameHandler.mapArmiesFighting.GetSoldierAmount(true);
            int friendlies = GameHandler.mapArmiesFighting.GetSoldierAmount(false) + GameHandler.GetAliveUnitCount(false);
            Chat("+Alice: !hurt");
            Chat("Bob: !help");
            Assert.True(WaitFor(() => Shows("Window_TwitchVotes/OptionB_Count: 2") && Shows("Window_TwitchVotes/OptionA_Count: 1")));
            Assert.True(RunUntil(() => !Find("Window_TwitchVotes").activeSelf, 30 * 25));
            if (votes[i] == "Reinforcements")
            {
                // Two thirds of the player's army, at least 20.
                int reinforcements = Mathf.Max(20, Mathf.RoundToInt(friendlies * .66f));
                Assert.Equal(enemies + reinforcements, GameHandler.mapArmiesFighting.GetSoldierAmount(true));
                Assert.True(Shows("Window_Info/MessageText: EnemiesReinforcedWith " + reinforcements));
            }
        }
        Assert.Contains("Reinforcements", votes);
        Assert.Contains("Meteor Shower", votes);

        // The shower waits for the game's time: rocks fall from above, the first on the player, and kill the
        // player's soldiers for ten seconds of it (slower while the player lies dead).
        Assert.NotNull(Twitch_MeteorShower.instance);
        int friendlyDeaths = MapResults.friendlyDeaths;
        Vector3 player = Player.instance.GetPosition();
        Press("Escape");
        Assert.True(RunUntil(() => Object_Twitch_MeteorShower_Rock.instanceList.Count > 0, 10));
        Assert.True(Object_Twitch_MeteorShower_Rock.instanceList[0].GetPosition().y > player.y + 400f);
        Assert.True(RunUntil(() => Twitch_MeteorShower.instance == null, 30 * 60));
        Assert.True(MapResults.friendlyDeaths - friendlyDeaths > 10);
        NoExceptions();
    }

    // The screamer's number shows; the first chatter to type it sends a screamer with their name across.
    [Fact]
    public void TheFirstChatterToTypeTheScreamersNumberSendsAScreamer()
    {
        if (RunFresh()) return;
        ToVillageBattleWithTwitch();
        UntilShown("Window_TwitchScreamer");
        string command = Find("Window_TwitchScreamer/Text").GetComponent<UnityEngine.UI.Text>().text;
        Assert.Equal("!screamer" + TwitchIrc_Single.GetScreamerRandom(), command);
        Chat("Bob: !screamer" + (TwitchIrc_Single.GetScreamerRandom() + 1));
        Chat("Carol: " + command);
        Chat("Dave: " + command);
        Assert.True(WaitFor(() => UnityEngine.Object.FindObjectsOfType<Screamer>().Length > 0));
        // Time for Dave's line to come in too.
        Thread.Sleep(300);
        Frames(2);
        Screamer[] screamers = UnityEngine.Object.FindObjectsOfType<Screamer>();
        Assert.Single(screamers);
        Assert.Equal("Carol", screamers[0].transform.Find("Text").GetComponent<TextMesh>().text);
        Assert.False(Find("Window_TwitchScreamer").activeSelf);
        // Back in the game's time it runs across the view and goes.
        Press("Escape");
        Vector3 start = screamers[0].transform.position;
        Frames(10);
        Assert.True(Vector3.Distance(start, screamers[0].transform.position) > 20f);
        Assert.True(RunUntil(() => screamers[0] == null, 30 * 10));
        NoExceptions();
    }

    // On the results, each chatter's first !gold or !exp gives gold or experience (twice for a subscriber).
    [Fact]
    public void TheResultsDropGoldAndExperienceFromChat()
    {
        if (RunFresh()) return;
        ToVillageBattleWithTwitch();
        // Retreat.
        Press("DownArrow");
        Press("DownArrow");
        Press("Space");
        Assert.True(RunUntil(() => MapResults.IsMapOver(), 30));
        Assert.True(Find("Window_MapResults/Twitch_GoldDrop").activeSelf);
        int gold = GameState.GetGold();
        Chat("+Alice: !gold");
        Chat("Bob: !exp");
        Chat("Bob: !gold");
        Assert.True(WaitFor(() => Shows("Window_MapResults/Twitch_ExperienceDrop/pfUIPopup(Clone): +1 Bob")));
        Assert.Equal(gold + 2, GameState.GetGold());
        Assert.True(RunUntil(() => Shows("BONUS GOLD\n+2") && Shows("BONUS EXPERIENCE\n+1"), 30 * 50));
        NoExceptions();
    }

    // A vote still open when the battle is given up leaves the next battle its votes.
    [Fact]
    public void AVoteOpenWhenTheBattleEndsLeavesTheNextBattleItsVotes()
    {
        if (RunFresh()) return;
        ToVillageBattleWithTwitch();
        UntilShown("Window_TwitchVotes");
        // Retreat, then back to the overmap for soldiers from the hideout and the village again.
        Press("DownArrow");
        Press("DownArrow");
        Press("Space");
        Assert.True(RunUntil(() => MapResults.IsMapOver(), 30));
        Command("hold Z 20");
        Assert.True(RunUntil(() => ActiveScene == "Overmap", 5));
        Frames(2);
        // The defeat's message first.
        Press("Space");
        WalkTo(new Vector2(744.5f, 40f));
        Press("Space");
        Press("C");
        Press("Z");
        WalkTo(new Vector2(744.5f, 100f));
        for (int i = 0; i < 60 && Overmap.convoyList.Exists(c => Vector3.Distance(c.GetPosition(), OvermapPlayerPosition) < 25f); i++) Command("hold F 10");
        IntoThePausedBattle();
        UntilShown("Window_TwitchVotes");
        NoExceptions();
    }

    private void StopServer()
    {
        if (server == null) return;
        server.Kill();
        server.WaitForExit();
        server.Dispose();
        server = null;
    }

    public override void Dispose()
    {
        StopServer();
        Environment.SetEnvironmentVariable("TWITCH_IRC_SERVER", null);
        base.Dispose();
    }
}
