using System.Collections.Generic;
using UnityEngine;
using Steamworks;

/// <summary>
/// Steam achievements, stats and leaderboards. Stats gather here as they happen and go to Steam
/// together in SendAllStats; a stat or leaderboard goes by its enum name, an achievement by the
/// name the caller gives. Without a running Steam client nothing is stored.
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

    // Amounts triggered and not yet stored on Steam.
    private static Dictionary<Stat, int> pendingStats = new Dictionary<Stat, int>();

    private static bool statsRequested;

    // Each upload waits on its own call results; they are kept here until Steam answers.
    private static List<LeaderboardUpload> leaderboardUploadList = new List<LeaderboardUpload>();

    /// <summary>
    /// Steam answers achievements and stats only after the user's current stats were asked for,
    /// which needs a logged on user.
    /// </summary>
    private static bool RequestStats() {
        if (!statsRequested) {
            statsRequested = SteamUserStats.RequestCurrentStats();
        }
        return statsRequested;
    }

    /// <summary>
    /// An achievement already unlocked is left alone; a new one is set and stored at once.
    /// </summary>
    public static void TryAchievement(string achievementName) {
        bool achieved;
        if (!RequestStats() || !SteamUserStats.GetAchievement(achievementName, out achieved)) {
            Debug.Log("Steam Achievement not available: " + achievementName);
            return;
        }
        if (achieved) {
            return;
        }
        if (SteamUserStats.SetAchievement(achievementName) && SteamUserStats.StoreStats()) {
            Debug.Log("Steam Achievement: " + achievementName);
        } else {
            Debug.Log("Steam Achievement failed: " + achievementName);
        }
    }

    public static void TriggerStats(Stat stat, int amount) {
        if (pendingStats.ContainsKey(stat)) {
            pendingStats[stat] += amount;
        } else {
            pendingStats[stat] = amount;
        }
    }

    /// <summary>
    /// Adds each pending amount to the stat Steam holds. Amounts Steam did not take stay pending for
    /// the next call.
    /// </summary>
    public static void SendAllStats() {
        if (pendingStats.Count == 0) {
            return;
        }
        if (!RequestStats()) {
            Debug.Log("Steam Stats not available, " + pendingStats.Count + " kept");
            return;
        }
        List<Stat> sentList = new List<Stat>();
        foreach (Stat stat in pendingStats.Keys) {
            int current;
            if (SteamUserStats.GetStat(stat.ToString(), out current) && SteamUserStats.SetStat(stat.ToString(), current + pendingStats[stat])) {
                sentList.Add(stat);
            }
        }
        if (sentList.Count > 0 && SteamUserStats.StoreStats()) {
            foreach (Stat stat in sentList) {
                pendingStats.Remove(stat);
            }
        }
        Debug.Log("Steam Stats sent: " + sentList.Count + "; kept: " + pendingStats.Count);
    }

    /// <summary>
    /// Finds the leaderboard, then uploads the score; Steam keeps the player's best.
    /// </summary>
    public static void UploadLeaderboardScores(Leaderboard leaderboard, int score) {
        SteamAPICall_t handle = SteamUserStats.FindLeaderboard(leaderboard.ToString());
        if (handle == SteamAPICall_t.Invalid) {
            Debug.Log("Steam Leaderboard not available: " + leaderboard + " " + score);
            return;
        }
        leaderboardUploadList.Add(new LeaderboardUpload(leaderboard, score, handle));
    }

    private class LeaderboardUpload {

        private Leaderboard leaderboard;
        private int score;
        private CallResult<LeaderboardFindResult_t> findResult;
        private CallResult<LeaderboardScoreUploaded_t> uploadResult;

        public LeaderboardUpload(Leaderboard leaderboard, int score, SteamAPICall_t findHandle) {
            this.leaderboard = leaderboard;
            this.score = score;
            findResult = CallResult<LeaderboardFindResult_t>.Create(OnLeaderboardFound);
            findResult.Set(findHandle);
        }

        private void OnLeaderboardFound(LeaderboardFindResult_t pCallback, bool bIOFailure) {
            if (bIOFailure || pCallback.m_bLeaderboardFound == 0) {
                Debug.Log("Steam Leaderboard not found: " + leaderboard);
                leaderboardUploadList.Remove(this);
                return;
            }
            SteamAPICall_t handle = SteamUserStats.UploadLeaderboardScore(pCallback.m_hSteamLeaderboard, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, score, null, 0);
            if (handle == SteamAPICall_t.Invalid) {
                Debug.Log("Steam Leaderboard upload failed: " + leaderboard + " " + score);
                leaderboardUploadList.Remove(this);
                return;
            }
            uploadResult = CallResult<LeaderboardScoreUploaded_t>.Create(OnScoreUploaded);
            uploadResult.Set(handle);
        }

        private void OnScoreUploaded(LeaderboardScoreUploaded_t pCallback, bool bIOFailure) {
            Debug.Log("Steam Leaderboard " + leaderboard + " (" + pCallback.m_hSteamLeaderboard + "): " + score + (!bIOFailure && pCallback.m_bSuccess != 0 ? " uploaded, rank " + pCallback.m_nGlobalRankNew : " upload failed"));
            leaderboardUploadList.Remove(this);
        }
    }
}
