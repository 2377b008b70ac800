/*
 * Keeps one leaderboard object per challenge enum value in a static dictionary and fills them from
 * a web API through coroutines run on Dont_Destroy_Creator.instance. Init must come first: the
 * first call builds every board and starts one bulk download, and later calls only replay the
 * loaded callback. Each downloaded response is split into Entry objects, after which
 * OnLeaderboardTopLoaded fires for that board. A successful score upload triggers a fresh download
 * of that single board.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeMonkey.Utils;

public class ChallengeLeaderboard {

    /// <summary>
    /// One row parsed from "playerId|score|rank". A score or rank that fails to parse stays 0, and
    /// a string with fewer than three fields throws on indexing.
    /// </summary>
    public class Entry {
        public ChallengeLeaderboardPlayer player;
        public int score;
        public int rank;

        public Entry(string str) {
            string[] split = MyUtils.SplitString(str, "|");
            string playerId = split[0];

            player = ChallengeLeaderboardPlayer.GetPlayer(playerId);
            int.TryParse(split[1], out score);
            int.TryParse(split[2], out rank);
        }

        /// <summary>
        /// The stored rank is zero-based, so a stored 0 is shown as rank 1.
        /// </summary>
        public int GetRank() {
            return rank + 1; 
        }
    }

    private const string WEB_API_URL = "https://leaderboards.example/";



    /// <summary>
    /// Filled once in Init with every Challenge value. GetLeaderboard returns null for any key the
    /// dictionary lacks.
    /// </summary>
    private static Dictionary<ChallengesMode.Challenge, ChallengeLeaderboard> leaderboardDic;

    public delegate void DelOnLeaderboardTopLoaded(ChallengeLeaderboard challengeLeaderboard);
    public static DelOnLeaderboardTopLoaded OnLeaderboardTopLoaded;

    /// <summary>
    /// The callback is replaced on every call. Repeat calls report boards already loaded without
    /// downloading again, so a new listener still receives existing data. Boards without entries
    /// stay silent until their download finishes.
    /// </summary>
    public static void Init(DelOnLeaderboardTopLoaded OnLeaderboardTopLoaded) {
        ChallengeLeaderboard.OnLeaderboardTopLoaded = OnLeaderboardTopLoaded;

        if (isInit) {
            foreach (ChallengesMode.Challenge challenge in leaderboardDic.Keys) {
                leaderboardDic[challenge].TryTriggerOnLeaderboardTopLoaded();
            }
        } else {
            isInit = true;
            leaderboardDic = new Dictionary<ChallengesMode.Challenge, ChallengeLeaderboard>();
            foreach (ChallengesMode.Challenge challenge in System.Enum.GetValues(typeof(ChallengesMode.Challenge))) {
                leaderboardDic[challenge] = new ChallengeLeaderboard(challenge);
            }
            BeginDownloadTopAll();
        }
    }
    private static bool isInit = false;

    public ChallengesMode.Challenge challenge;
    private string leaderboardName;
    private string leaderboardText;
    private List<Entry> entryList;

    public ChallengeLeaderboard(ChallengesMode.Challenge challenge) {
        this.challenge = challenge;
        // The lower-case enum name is the board's path segment in the top and submit URLs.
        this.leaderboardName = challenge.ToString().ToLower();
    }

    // Download All Leaderboards in one Call
    private static void BeginDownloadTopAll() {
        Dont_Destroy_Creator.instance.StartCoroutine(DownloadTopAll());
    }

    /// <summary>
    /// Fetches every board in one request, appending the player id to the URL when there is one.
    /// The body holds boards separated by "%", each in the form "challenge:entries", and empty
    /// segments are skipped.
    /// </summary>
    private static IEnumerator DownloadTopAll() {
        string url = WEB_API_URL + "leaderboard/topall/";
        // Pass PlayerId
        string playerId = GetPlayerId();
        if (playerId != null) {
            url += playerId;
        }

        WWW www = new WWW(url);
        yield return www;

        if (www.error != null) {
            Debug.Log("Failed to contact Leaderboards Api!");
            yield break;
        }

        Window_DebugMessages.AddMessage("Loaded Leaderboards TopAll");

        string response = www.text;

        // Split different Leaderboards
        string[] splitLeaderboardResponse = MyUtils.SplitString(response, "%");
        foreach (string leaderboardResponse in splitLeaderboardResponse) {
            if (leaderboardResponse == string.Empty) continue;

            // Find out which leaderboard data it is
            string[] split = MyUtils.SplitString(leaderboardResponse, ":");
            string challengeString = split[0];
            string scores = split[1];

            ChallengeLeaderboard challengeLeaderboard = GetLeaderboard(challengeString);
            challengeLeaderboard.LoadLeaderboardEntries(scores);
        }
    }

    public static string GetPlayerId() {
        return SteamManager.GetSteamIDString();
    }

    public static ChallengeLeaderboard GetLeaderboard(string challengeString) {
        ChallengesMode.Challenge challenge = ChallengesMode.GetChallengeFromString(challengeString);
        return GetLeaderboard(challenge);
    }

    public static ChallengeLeaderboard GetLeaderboard(ChallengesMode.Challenge challenge) {
        if (leaderboardDic.ContainsKey(challenge)) {
            return leaderboardDic[challenge];
        } else {
            return null;
        }
    }

    // Get my current rank for this leaderboard
    public static int GetMyRank(ChallengesMode.Challenge challenge) {
        ChallengeLeaderboard challengeLeaderboard = GetLeaderboard(challenge);
        if (challengeLeaderboard != null) {
            List<Entry> entryList = challengeLeaderboard.GetTopEntryList();
            if (entryList != null) {
                foreach (Entry item in entryList) {
                    if (item.player.IsMe()) {
                        return item.GetRank();
                    }
                }
            }
        }
        return -1;
    }

    // Return an extra-safe name without unsupported chars
    public static string ValidateCharacters(string name) {
        string alphabet = "abcdefghijklmnopqrstuvxywz0123456789-_ ";
        // Replace "-" with spaces
        name = name.Replace('-', ' ');
        name = name.Replace('_', ' ');
        string safeName = string.Empty;
        foreach (char c in name) {
            if (alphabet.IndexOf(c.ToString().ToLower()) != -1) safeName += c;
        }
        return safeName;
    }

    // Submit a new score to a certain leaderboard
    public static void UploadNewScore(ChallengesMode.Challenge challenge, int score) {
        ChallengeLeaderboard challengeLeaderboard = GetLeaderboard(challenge);
        if (challengeLeaderboard != null) {
            challengeLeaderboard.UploadNewScore(score);
        }
    }

    private void BeginDownloadTop() {
        Dont_Destroy_Creator.instance.StartCoroutine(DownloadTop());
    }

    // Download leaderboard top
    private IEnumerator DownloadTop() {
        string url = WEB_API_URL + "leaderboard/top/" + leaderboardName;
        // Pass PlayerId
        string playerId = GetPlayerId();
        if (playerId != null) {
            url += "/" + playerId;
        }

        WWW www = new WWW(url);
        yield return www;

        if (www.error != null) {
            Debug.Log("Failed to contact Leaderboards Api!");
            yield break;
        }

        leaderboardText = www.text;
        // Check if invalid Leaderboard
        switch (leaderboardText) {
            case "-1":
                Debug.Log("Invalid Leaderboard!");
                yield break;
        }

        LoadLeaderboardEntries(leaderboardText);
    }

    // Load Data from leaderboardText
    public void LoadLeaderboardEntries(string leaderboardText) {
        entryList = new List<Entry>();
        string[] split = MyUtils.SplitString(leaderboardText, "#");
        foreach (string str in split) {
            if (str == null || str == string.Empty) continue;
            entryList.Add(new Entry(str));
        }

        TryTriggerOnLeaderboardTopLoaded();
    }

    // Upload score coroutine
    private IEnumerator UploadScore(string playerId, int score) {
        string url = WEB_API_URL + "leaderboard/submit/" + leaderboardName + "/" + playerId + "/" + score;

        Window_DebugMessages.AddMessage("Submitting score: " + "leaderboard/submit/" + leaderboardName + "/" + playerId + "/" + score);

        WWW www = new WWW(url);
        yield return www;

        if (www.error != null) {
            Debug.Log("Failed to contact Leaderboards Api!");
            yield break;
        }

        string response = www.text;
        // Check if successful response
        switch (response) {
            case "-1": Debug.Log("Leaderboard.UploadScore: Invalid Leaderboard!");  yield break;
            case "-2": Debug.Log("Leaderboard.UploadScore: Invalid PlayerId!");     yield break;
            case "-3": Debug.Log("Leaderboard.UploadScore: Score Null!");           yield break;
            case "-4": Debug.Log("Leaderboard.UploadScore: Score Zero!");           yield break;
        }

        if (response.Length > 3) {
            // First 3 digits are whether request was successful or not
            string returnBool = response.Substring(0, 3);

            switch (returnBool) {
                // 100 - success response code
                case "100":
                    string[] split = MyUtils.SplitString(response, "|");
                    bool isLeaderboard = split[1] == "1";
                    int newCurrentRank = int.Parse(split[2]);

                    Debug.Log("Leaderboard.UploadScore: " + returnBool + " " + isLeaderboard + " " + newCurrentRank);

                    // Refresh Leaderboard
                    BeginDownloadTop();
                    break;
            }
        }
    }

    /// <summary>
    /// Fires only when a listener is set and entries have loaded, so Init's replay skips boards
    /// still downloading.
    /// </summary>
    public void TryTriggerOnLeaderboardTopLoaded() {
        if (OnLeaderboardTopLoaded != null) {
            if (this.entryList != null) {
                OnLeaderboardTopLoaded(this);
            }
        }
    }

    public List<Entry> GetTopEntryList() {
        return entryList;
    }

    /// <summary>
    /// Does nothing when there is no player id, so no score is submitted without one.
    /// </summary>
    public void UploadNewScore(int newScore) {
        if (GetPlayerId() != null) {
            Dont_Destroy_Creator.instance.StartCoroutine(UploadScore(GetPlayerId(), newScore));
        }
    }

}
