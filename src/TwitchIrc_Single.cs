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

    // On while the chat connection is up; nothing connects to Twitch chat yet (a later issue).
    public static bool IsEnabled() {
        return false;
    }

    public static string GetKnightUsername() {
        throw new System.NotImplementedException();
    }

    public static void SetupScreamer() {
        throw new System.NotImplementedException();
    }

    public static int GetScreamerRandom() {
        throw new System.NotImplementedException();
    }
}
