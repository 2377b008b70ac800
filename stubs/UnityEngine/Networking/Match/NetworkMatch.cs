// Stand-in for Unity's UNet matchmaker client (UnityEngine.Networking.Match.NetworkMatch): it asks the matchmaking stand-in (Matchmaker.cs) and answers through the callback on the next frame, as a web request would.
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Networking.Types;

namespace UnityEngine.Networking.Match
{
    public class NetworkMatch : MonoBehaviour
    {
        public delegate void DataResponseDelegate<T>(bool success, string extendedInfo, T responseData);

        public Coroutine CreateMatch(string matchName, uint matchSize, bool matchAdvertise, string matchPassword, string publicClientAddress, string privateClientAddress, int eloScoreForMatch, int requestDomain, DataResponseDelegate<MatchInfo> callback)
        {
            // This stub always answers success and ignores the client addresses and Elo score,
            // whereas Unity's request can fail.
            MatchRecord match = Matchmaker.Create(matchName, matchSize, matchAdvertise, matchPassword, requestDomain);
            return StartCoroutine(Answer(callback, true, string.Empty, new MatchInfo(match.address, match.port, match.networkId, (NodeID)1)));
        }

        // Open matches whose name holds the filter, a page of them, oldest first.
        public Coroutine ListMatches(int startPageNumber, int resultPageSize, string matchNameFilter, bool filterOutPrivateMatchesFromResults, int eloScoreTarget, int requestDomain, DataResponseDelegate<List<MatchInfoSnapshot>> callback)
        {
            List<MatchInfoSnapshot> matches = new List<MatchInfoSnapshot>();
            foreach (MatchRecord match in Matchmaker.List())
            {
                if (!match.advertise || match.port == 0 || match.domain != requestDomain || !match.name.Contains(matchNameFilter)) continue;
                if (filterOutPrivateMatchesFromResults && match.password != string.Empty) continue;
                matches.Add(new MatchInfoSnapshot(match.name, match.networkId));
            }
            // eloScoreTarget is ignored here; Unity groups the results around it.
            int skip = Mathf.Min(startPageNumber * resultPageSize, matches.Count);
            matches = matches.GetRange(skip, Mathf.Min(resultPageSize, matches.Count - skip));
            return StartCoroutine(Answer(callback, true, string.Empty, matches));
        }

        public Coroutine JoinMatch(NetworkID netId, string matchPassword, string publicClientAddress, string privateClientAddress, int eloScoreForClient, int requestDomain, DataResponseDelegate<MatchInfo> callback)
        {
            MatchRecord match = Matchmaker.Find(netId);
            if (match == null || match.domain != requestDomain) return StartCoroutine(Answer<MatchInfo>(callback, false, "Match not found", null));
            if (match.password != matchPassword) return StartCoroutine(Answer<MatchInfo>(callback, false, "Wrong password", null));
            if (match.players >= match.size) return StartCoroutine(Answer<MatchInfo>(callback, false, "Match full", null));
            return StartCoroutine(Answer(callback, true, string.Empty, new MatchInfo(match.address, match.port, netId, (NodeID)(match.players + 1))));
        }

        private IEnumerator Answer<T>(DataResponseDelegate<T> callback, bool success, string extendedInfo, T responseData)
        {
            yield return null;
            callback(success, extendedInfo, responseData);
        }
    }
}
