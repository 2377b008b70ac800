/*
 * Drives the in-match HUD for the multiplayer defense mode through static methods that forward to
 * a singleton set in Awake. The HUD has a timed message line, per-player and total hit counters,
 * the score, a multiplier bar, a bonus-crate bar and an optional main bar. Awake picks the
 * hit-counter layout from the player count, starts the hit-counter list at zeros and hides the
 * HUD. Show restores the starting display, and Update clears the message when its timer runs out.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Window_Multiplayer_Defense_Info : MonoBehaviour {

    public static Window_Multiplayer_Defense_Info instance;

    /// <summary>
    /// Seconds left before the message is cleared; Update counts it down.
    /// </summary>
    private float messageTextTimer;
    private Text messageText;

    /// <summary>
    /// Holds the list last given to UpdateHitCounters; Awake fills it with one zero per player.
    /// </summary>
    private List<int> playerHitCounter;



    // Use this for initialization
    private void Awake() {
        instance = this;

        // Zeroes the position offset and size delta of the RectTransform.
        transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        transform.GetComponent<RectTransform>().sizeDelta = Vector2.zero;

        // Message Text
        messageText = transform.Find("MessageText").GetComponent<Text>();
        messageText.text = "";



        switch (Multiplayer.playerCount) {
            // One player hides both counter panels; two or four players show only the matching
            // panel.
            case Multiplayer.PlayerCount._1: this.playerHitCounter = new List<int>() { 0 }; transform.Find("HitCounter_P2").gameObject.SetActive(false); transform.Find("HitCounter_P4").gameObject.SetActive(false); break;
            case Multiplayer.PlayerCount._2: this.playerHitCounter = new List<int>() { 0, 0 }; transform.Find("HitCounter_P2").gameObject.SetActive(true); transform.Find("HitCounter_P4").gameObject.SetActive(false); break;
            case Multiplayer.PlayerCount._4: this.playerHitCounter = new List<int>() { 0, 0, 0, 0 }; transform.Find("HitCounter_P2").gameObject.SetActive(false); transform.Find("HitCounter_P4").gameObject.SetActive(true); break;
        }
        HideMainBar();

        Hide_Instance();
    }

    // Update is called once per frame
    private void Update() {
        // Message Text
        if (messageTextTimer > 0) {
            messageTextTimer -= Time.deltaTime;
            // The text is cleared only once the timer drops strictly below zero. A timer of 2
            // clears after just over 2 s of frames, and a timer of 0 or less leaves the text in
            // place until the next SetMessageText.
            if (messageTextTimer < 0) {
                messageText.text = "";
            }
        }
    }



    // static
    private void Show_Instance() {
        gameObject.SetActive(true);

        #region If there is a Personal Best, show it, else hide
        int score, wave;
        // Reads the stored best for the current player count. A score of 0 or less hides the line.
        Options.GetPersonalBest_Defense(Multiplayer.playerCount, out score, out wave);

        if (score > 0) {
            transform.Find("PersonalBest").GetComponent<Text>().text = Localization.GetString(Localization.Key.PersonalBest, "" + score);
        }
        else {
            transform.Find("PersonalBest").gameObject.SetActive(false);
        }
        #endregion

        // Shows the current counters and resets the score to 0, the multiplier to "x1" and the
        // crate bar to empty.
        UpdateHitCounters(playerHitCounter);
        UpdateScore(0);

        UpdateMultiplierBar("x1", 0f);
        UpdateCrateBar(0f);
    }

    // static
    public static void SetMessageText(string text, float timer, Color color) {
        // The font is set again on every message so it follows the current localization.
        instance.messageText.font = Localization.GetFont();

        instance.messageText.text = text;
        instance.messageTextTimer = timer;
        instance.messageText.color = color;
    }

    // static
    public static void UpdateHitCounters(List<int> playerHitCounter) {
        // Keeps a reference to the caller's list, not a copy, so the caller's later changes reach
        // this field.
        instance.playerHitCounter = playerHitCounter;

        // Per-player labels exist only in the 2- and 4-player panels. The list must then have at
        // least 2 or 4 entries.
        switch (Multiplayer.playerCount) {
            case Multiplayer.PlayerCount._1:
                break;
            case Multiplayer.PlayerCount._2:
                instance.transform.Find("HitCounter_P2").Find("PlayerOneCounter").GetComponent<Text>().text = playerHitCounter[0].ToString();
                instance.transform.Find("HitCounter_P2").Find("PlayerTwoCounter").GetComponent<Text>().text = playerHitCounter[1].ToString();
                break;
            case Multiplayer.PlayerCount._4:
                instance.transform.Find("HitCounter_P4").Find("PlayerOneCounter").GetComponent<Text>().text = playerHitCounter[0].ToString();
                instance.transform.Find("HitCounter_P4").Find("PlayerTwoCounter").GetComponent<Text>().text = playerHitCounter[1].ToString();
                instance.transform.Find("HitCounter_P4").Find("PlayerThreeCounter").GetComponent<Text>().text = playerHitCounter[2].ToString();
                instance.transform.Find("HitCounter_P4").Find("PlayerFourCounter").GetComponent<Text>().text = playerHitCounter[3].ToString();
                break;
        }

        // The total adds up every entry, whatever the player count; for [3, 5] it shows 8.
        int totalHitCount = 0;
        foreach (int hit in playerHitCounter) {
            totalHitCount += hit;
        }
        instance.transform.Find("TotalCounter").GetComponent<Text>().text = totalHitCount.ToString();
    }

    public static void UpdateScore(int score) {
        instance.transform.Find("Score").GetComponent<Text>().text = "" + score;
    }
    public static void HideScore() {
        instance.transform.Find("Score").gameObject.SetActive(false);
    }

    // static
    public static void UpdateMultiplierBar(string multiplierString, float barSize) {
        instance.transform.Find("Multiplier").GetComponent<Text>().text = multiplierString;

        // The bar fill is drawn by scaling BarIn on x. The value is not clamped here, unlike in
        // UpdateCrateBar.
        instance.transform.Find("MultiplierBar").Find("BarIn").localScale = new Vector2(barSize, 1);
    }

    public static void FlashCrateDrop() {

        // BonusCrate
        MyUtils.LeanTweenBubble(instance.transform.Find("BonusCrate"));
        MyUtils.LeanTweenBubble(instance.transform.Find("BonusCrateFlash"));

        Color c1 = new Color(1, 1, 1, 1);
        Color c2 = new Color(1, 1, 1, 0);

        // After both bubble tweens start, the flash image fades from opaque white to transparent
        // over 0.3 s following a 0.05 s delay.
        LeanTween.value(instance.transform.Find("BonusCrateFlash").gameObject, c1, c2, .3f).setDelay(.05f).setOnUpdateColor(delegate (Color c) {
            instance.transform.Find("BonusCrateFlash").GetComponent<Image>().color = c;
        });
    }

    public static float GetUpdateCrateBarSize() {
        // Reads back the crate fill that UpdateCrateBar last wrote, always in the 0–1 range.
        return instance.transform.Find("BonusCrateBar").Find("BarIn").localScale.x;
    }
    // static
    public static void UpdateCrateBar(float barSize) {
        // Clamps the fill to 0–1, so 1.4 shows as full and -0.2 as empty.
        if (barSize > 1) { barSize = 1; }
        if (barSize < 0) { barSize = 0; }

        instance.transform.Find("BonusCrateBar").Find("BarIn").localScale = new Vector2(barSize, 1);
    }

    public static void ShowMainBar(float barSize) {
        instance.transform.Find("MainBar").gameObject.SetActive(true);
        // Makes the main bar visible and sets its fill; SetMainBarSize changes only the fill.
        instance.transform.Find("MainBar").Find("BarIn").localScale = new Vector3(barSize, 1);
    }
    public static void SetMainBarSize(float barSize){
        instance.transform.Find("MainBar").Find("BarIn").localScale = new Vector3(barSize, 1);
    }
    public static void HideMainBar() {
        instance.transform.Find("MainBar").gameObject.SetActive(false);
    }

    // static
    public static void Hide() {
        instance.Hide_Instance();
    }
    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

    // static
    public static void Show() {
        instance.Show_Instance();
    }



    // static 
    public static bool IsVisible_Static() {
        // Reports this object's own active flag through activeSelf.
        return instance.IsVisible();
    }
    private bool IsVisible() {
        return gameObject.activeSelf;
    }
}
