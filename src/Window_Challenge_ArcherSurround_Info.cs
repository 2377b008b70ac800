/*
 * Shows an in-game panel with the current kill count, an optional personal best, and fixed kill
 * counts of 50, 150 and 250 in its Bronze, Silver and Gold entries. The instance registers itself
 * in Awake and then hides itself. The static Show, Hide, UpdateKillCount, ReachedMedal and
 * IsVisible_Static all go through that instance, so Awake must have run first. Show is what makes
 * the panel visible.
 */
using UnityEngine;
using UnityEngine.UI;

public class Window_Challenge_ArcherSurround_Info : MonoBehaviour
{
    public static Window_Challenge_ArcherSurround_Info instance;

    private void Awake() {
        instance = this;

        // Resets the panel's RectTransform offset and size delta before the panel is hidden.
        transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        transform.GetComponent<RectTransform>().sizeDelta = Vector2.zero;

        Hide_Instance();
    }

    private void Show_Instance(int personalBestScore, bool showSilverTimer, bool showGoldTimer) {
        gameObject.SetActive(true);

        // With no earlier score the PersonalBest text is hidden. A later Show with a score
        // switches it back on.
        if (personalBestScore > 0) {
            transform.Find("PersonalBest").gameObject.SetActive(true);
            transform.Find("PersonalBest").GetComponent<Text>().text = Localization.GetString(Localization.Key.PersonalBest, "" + personalBestScore);
        } else {
            transform.Find("PersonalBest").gameObject.SetActive(false);
        }

        // Each Show resets the shown count to 0 through the same static method that later updates
        // use.
        UpdateKillCount(0);
        transform.Find("Bronze").Find("KillCount").GetComponent<Text>().text = "" + 50;
        transform.Find("Silver").Find("KillCount").GetComponent<Text>().text = "" + 150;
        transform.Find("Gold").Find("KillCount").GetComponent<Text>().text = "" + 250;

        // Only Silver and Gold follow the flags; Bronze keeps whatever active state it already
        // had.
        transform.Find("Silver").gameObject.SetActive(showSilverTimer);
        transform.Find("Gold").gameObject.SetActive(showGoldTimer);
    }

    public static void UpdateKillCount(int killCount) {
        instance.transform.Find("KillCount").GetComponent<Text>().text = "" + killCount;
    }

    public static void ReachedMedal(string medal) {
        // medal must be the name of a direct child such as "Gold". Find returns null for any other
        // name, and the loop then throws. Each Text and Image under that child turns opaque white,
        // and nothing in this class turns it back.
        foreach (Transform child in instance.transform.Find(medal)) {
            if (child.GetComponent<Text>() != null) {
                child.GetComponent<Text>().color = new Color(1, 1, 1);
            }
            if (child.GetComponent<Image>() != null) {
                child.GetComponent<Image>().color = new Color(1, 1, 1);
            }
        }
    }

    public static void Hide() {
        instance.Hide_Instance();
    }
    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

    public static void Show(int personalBestScore, bool showSilverTimer, bool showGoldTimer) {
        instance.Show_Instance(personalBestScore, showSilverTimer, showGoldTimer);
    }

    public static bool IsVisible_Static() {
        return instance.IsVisible();
    }

    private bool IsVisible() {
        return gameObject.activeSelf;
    }
}
