using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Steam achievements, stats and leaderboards.
/// </summary>
public static class Steamworks_Stats {

    public enum Leaderboard {
        MostKillsWithoutTakingDamage,
        MostKillsSingleBattle,
        MostKillsSingleCombo,
        FastestTimeNewGamePlus,
        Multiplayer_Defense_P1,
        Multiplayer_Defense_P2,
        Multiplayer_Defense_P4,
    }

    public enum Stat {
        UnitKilled,
        BattleWon,
        BattleLost,
        RegionTaken,
        ComboUsed,
    }

    public static void TryAchievement(string achievementName) {
        throw new System.NotImplementedException();
    }

    public static void TriggerStats(Stat stat, int amount) {
        throw new System.NotImplementedException();
    }

    public static void SendAllStats() {
        throw new System.NotImplementedException();
    }

    public static void UploadLeaderboardScores(Leaderboard leaderboard, int score) {
        throw new System.NotImplementedException();
    }
}
