// Stand-in for Steamworks.NET's SteamUserStats (achievements, stats, leaderboards), with no Steam client running.
namespace Steamworks
{
    public static class SteamUserStats
    {
        // No user is logged on, so the current stats cannot be asked for.
        public static bool RequestCurrentStats()
        {
            return false;
        }

        // False: the stats were never received.
        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = false;
            return false;
        }

        public static bool SetAchievement(string pchName)
        {
            return false;
        }

        public static bool GetStat(string pchName, out int pData)
        {
            pData = 0;
            return false;
        }

        public static bool SetStat(string pchName, int nData)
        {
            return false;
        }

        public static bool StoreStats()
        {
            return false;
        }

        public static SteamAPICall_t FindLeaderboard(string pchLeaderboardName)
        {
            return SteamAPICall_t.Invalid;
        }

        public static SteamAPICall_t UploadLeaderboardScore(SteamLeaderboard_t hSteamLeaderboard, ELeaderboardUploadScoreMethod eLeaderboardUploadScoreMethod, int nScore, int[] pScoreDetails, int cScoreDetailsCount)
        {
            return SteamAPICall_t.Invalid;
        }
    }
}
