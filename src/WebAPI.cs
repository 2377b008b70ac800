using System.Collections.Generic;
using UnityEngine;
using Steamworks;

/// <summary>
/// Subscribes to the curated Workshop list and reports how much of it is installed. The list of
/// published ids comes from the game's web API; Steam subscribes and downloads the items.
/// </summary>
public static class WebAPI {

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
        // The game names no address for the curated list, so it cannot be read.
        Debug.Log("WebAPI: no address for the curated Workshop list");
        onComplete(false);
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
