using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Steamworks;

/// <summary>
/// Subscribes to the curated Workshop list and reports how much of it is installed. The list of
/// published ids comes from the game's web API; Steam subscribes and downloads the items.
/// </summary>
public static class WebAPI {

    // Answers the curated list as published file ids (digits), any other characters between them.
    private const string CURATED_WORKSHOP_LIST_URL = "https://leaderboards.example/workshop/curated/";

    private static List<PublishedFileId_t> curatedList = new List<PublishedFileId_t>();

    /// <summary>
    /// onComplete(false) when Steam has no user logged on, the list cannot be read or Steam refuses
    /// a subscription; onComplete(true) once every item is subscribed (they download afterwards).
    /// </summary>
    public static void BeginSubscribeToCuratedWorkshopList(MyUtils.DelVoid_Bool onComplete) {
        if (!SteamUser.BLoggedOn()) {
            Debug.Log("WebAPI: not logged on to Steam, cannot subscribe to the curated Workshop list");
            onComplete(false);
            return;
        }
        Dont_Destroy_Creator.instance.StartCoroutine(SubscribeToCuratedWorkshopList(onComplete));
    }

    private static IEnumerator SubscribeToCuratedWorkshopList(MyUtils.DelVoid_Bool onComplete) {
        WWW www = new WWW(CURATED_WORKSHOP_LIST_URL);
        yield return www;

        if (www.error != null) {
            Debug.Log("WebAPI: failed to get the curated Workshop list: " + www.error);
            onComplete(false);
            yield break;
        }

        curatedList = new List<PublishedFileId_t>();
        string id = string.Empty;
        foreach (char c in www.text + " ") {
            if (c >= '0' && c <= '9') {
                id += c;
            } else if (id != string.Empty) {
                ulong value;
                if (ulong.TryParse(id, out value)) {
                    curatedList.Add(new PublishedFileId_t(value));
                }
                id = string.Empty;
            }
        }
        Debug.Log("WebAPI: curated Workshop list: " + curatedList.Count + " items");

        foreach (PublishedFileId_t publishedFileId in curatedList) {
            if (SteamUGC.SubscribeItem(publishedFileId) == SteamAPICall_t.Invalid) {
                Debug.Log("WebAPI: Steam refused to subscribe to " + publishedFileId);
                onComplete(false);
                yield break;
            }
        }
        onComplete(true);
    }

    // How many items of the curated list Steam has installed, out of all of them.
    public static void GetCuratedWorkshopListState(out int current, out int total) {
        current = 0;
        total = curatedList.Count;
        foreach (PublishedFileId_t publishedFileId in curatedList) {
            if (Workshop.IsItemInstalled(publishedFileId)) {
                current++;
            }
        }
    }
}
