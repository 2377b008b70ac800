using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Overmap scene window that lists the OvermapFeed events: the latest few, newest at the bottom.
public class Window_OvermapFeed : MonoBehaviour {

    private const int SHOWN_EVENT_AMOUNT = 5;

    private Text feedText;
    private System.Action<string> onEventAdded;

    // Called by OvermapSceneHandler on every entry to the overmap, after the feed itself is set
    // up: shows what is in the feed and follows what is added.
    public void Init() {
        feedText = transform.Find("Text").GetComponent<Text>();
        feedText.font = Localization.GetFont();
        // The feed outlives the scene; only this scene's window follows it.
        onEventAdded = delegate (string text) {
            Refresh();
        };
        OvermapFeed.OnEventAdded = onEventAdded;
        Refresh();
    }

    private void OnDestroy() {
        if (OvermapFeed.OnEventAdded == onEventAdded) {
            OvermapFeed.OnEventAdded = null;
        }
    }

    private void Refresh() {
        List<string> eventList = OvermapFeed.GetEventList();
        int start = Mathf.Max(0, eventList.Count - SHOWN_EVENT_AMOUNT);
        feedText.text = string.Join("\n", eventList.GetRange(start, eventList.Count - start).ToArray());
    }
}
