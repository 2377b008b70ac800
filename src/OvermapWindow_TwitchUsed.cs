using System.Collections.Generic;
using UnityEngine;

// Overmap prompt shown when the player has used Twitch before but it is not enabled now.
public class OvermapWindow_TwitchUsed : MonoBehaviour {

    public static void Show() {
        throw new System.NotImplementedException();
    }

    public static void Hide() {
        throw new System.NotImplementedException();
    }
}
