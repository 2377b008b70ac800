using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Overmap prompt shown when the player has used Twitch before but it is not enabled now. It
// reminds that Twitch is turned on in Options and goes away by itself after a few seconds.
public class OvermapWindow_TwitchUsed : MonoBehaviour {

    private const float SHOW_TIME = 8f;

    private static OvermapWindow_TwitchUsed instance;

    private float timer;

    private void Awake() {
        instance = this;
        Text text = transform.Find("Text").GetComponent<Text>();
        text.font = Localization.GetFont();
        text.text = "Twitch is not connected.\nYou can turn it on in " + Localization.GetString(Localization.Key.Menu_Options) + ".";
    }

    private void Update() {
        timer -= Time.unscaledDeltaTime;
        if (timer <= 0f) {
            Hide();
        }
    }

    public static void Show() {
        instance.timer = SHOW_TIME;
        instance.gameObject.SetActive(true);
    }

    public static void Hide() {
        instance.gameObject.SetActive(false);
    }
}
