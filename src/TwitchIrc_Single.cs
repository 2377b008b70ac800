using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's one Twitch chat connection: whether it is on, and the chat events (votes, drops,
/// screamers) that the battle and the results window listen for.
/// </summary>
public class TwitchIrc_Single {

    public static event Action<TwitchIrc.TwitchTags> onVoteHelp;
    public static event Action<TwitchIrc.TwitchTags> onVoteHurt;
    public static event Action<TwitchIrc.TwitchTags> onGoldDrop;
    public static event Action<TwitchIrc.TwitchTags> onExperienceDrop;
    public static event Action<TwitchIrc.TwitchTags> onScreamer;

    private static TwitchIrc twitchIrc;
    private static bool wasJoined;
    private static int screamerRandom;

    // Chatters waiting to give their name to a knight; each name is handed out once.
    private static List<string> knightUsernameList = new List<string>();
    private static List<string> seenUsernameList = new List<string>();

    // Connects to the chat of Options.Twitch_ChannelName, dropping any earlier connection; an
    // empty name connects nothing.
    public static void Connect() {
        Disconnect();
        if (Options.Twitch_ChannelName == string.Empty) return;
        twitchIrc = new TwitchIrc(Options.Twitch_ChannelName);
        twitchIrc.Connect();
        Dont_Destroy_Creator.updateFunc -= Update;
        Dont_Destroy_Creator.updateFunc += Update;
    }

    private static void Disconnect() {
        if (twitchIrc == null) return;
        twitchIrc.Disconnect();
        twitchIrc = null;
        wasJoined = false;
        Dont_Destroy_Creator.updateFunc -= Update;
    }

    // On while the chat connection has joined its channel.
    public static bool IsEnabled() {
        return twitchIrc != null && twitchIrc.IsJoined();
    }

    // Chat messages arrive on the connection's thread and are handed on here, once a frame.
    private static void Update() {
        if (!wasJoined && IsEnabled()) {
            wasJoined = true;
            Debug.Log("Twitch: Joined " + Options.Twitch_ChannelName);
            Options.UsedTwitch();
        }
        twitchIrc.Update(OnMessage);
    }

    private static void OnMessage(TwitchIrc.TwitchTags twitchTags, string message) {
        string name = twitchTags.GetUseableName();
        if (!seenUsernameList.Contains(name)) {
            seenUsernameList.Add(name);
            knightUsernameList.Add(name);
        }

        Action<TwitchIrc.TwitchTags> command = null;
        string text = message.Trim().ToLower();
        switch (text) {
            case "!help": command = onVoteHelp; break;
            case "!hurt": command = onVoteHurt; break;
            case "!gold": command = onGoldDrop; break;
            case "!exp": command = onExperienceDrop; break;
            default:
                // Only the number shown since the last SetupScreamer counts.
                if (screamerRandom != 0 && text == "!screamer" + screamerRandom) command = onScreamer;
                break;
        }
        if (command != null) command(twitchTags);
    }

    // A chatter's name not yet given to a knight, or null when none is left.
    public static string GetKnightUsername() {
        while (knightUsernameList.Count > 0) {
            int index = UnityEngine.Random.Range(0, knightUsernameList.Count);
            string name = knightUsernameList[index];
            knightUsernameList.RemoveAt(index);
            if (Overmap.IsHeroNameUnique(name)) return name;
        }
        return null;
    }

    // A new screamer command number, so a command typed for an earlier screamer does not count.
    public static void SetupScreamer() {
        screamerRandom = UnityEngine.Random.Range(1, 100);
    }

    public static int GetScreamerRandom() {
        return screamerRandom;
    }
}
