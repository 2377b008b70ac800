/*
 * Shows the in-game panel for the bleeding challenge. It holds the current kill count, an optional
 * personal best, fixed kill counts of 50, 80 and 120 for the Bronze, Silver and Gold entries, and
 * a health bar whose width follows UpdateHPBarSize. Show finds the bar, fills it, and registers a
 * per-frame FunctionUpdater that pulses a white overlay on the bar; UpdateHPBarSize shows that
 * overlay only when health is low. All static calls use the instance stored in Awake, and
 * UpdateHPBarSize also needs Show to have run first.
 */
using UnityEngine;
using UnityEngine.UI;

public class Window_Challenge_Bleeding_Info : MonoBehaviour {
    public static Window_Challenge_Bleeding_Info instance;

    private Transform hpBar;
    private GameObject hpBarFlashGameObject;
    /// <summary>
    /// Only x is changed by UpdateHPBarSize; y stays at 1 from Show.
    /// </summary>
    private Vector3 hpBarSize;

    private void Awake() {
        instance = this;

        transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        transform.GetComponent<RectTransform>().sizeDelta = Vector2.zero;

        Hide_Instance();
    }

    private void Show_Instance(int personalBestScore, bool showSilverTimer, bool showGoldTimer) {
        gameObject.SetActive(true);

        if (personalBestScore > 0) {
            transform.Find("PersonalBest").gameObject.SetActive(true);
            transform.Find("PersonalBest").GetComponent<Text>().text = Localization.GetString(Localization.Key.PersonalBest, "" + personalBestScore);
        } else {
            transform.Find("PersonalBest").gameObject.SetActive(false);
        }

        UpdateKillCount(0);
        transform.Find("Bronze").Find("KillCount").GetComponent<Text>().text = "" + 50;
        transform.Find("Silver").Find("KillCount").GetComponent<Text>().text = "" + 80;
        transform.Find("Gold").Find("KillCount").GetComponent<Text>().text = "" + 120;

        transform.Find("Silver").gameObject.SetActive(showSilverTimer);
        transform.Find("Gold").gameObject.SetActive(showGoldTimer);

        hpBar = transform.Find("HealthBar").Find("HealthBar").Find("BarIn");
        hpBarFlashGameObject = hpBar.Find("BarInWhite").gameObject;
        hpBarSize = new Vector3(1,1);
        // The bar starts full, which also hides the flash overlay, since 1 is above 0.30.
        UpdateHPBarSize(1);

        Image flashImage = hpBar.Find("BarInWhite").GetComponent<Image>();
        float flashAlpha = 1f;
        float flashAlphaDir = -6F;
        Color flashColor = new Color(1, 1, 1, flashAlpha);
        // The alpha moves at 6 per second between 0 and 1. It is clamped at each end and then
        // reverses, so one fade out and back in takes about 1/6 + 1/6 ≈ 0.33 s. The pulse is only
        // seen while UpdateHPBarSize keeps the overlay active.
        FunctionUpdater.NewFunc(
            delegate() {
                flashAlpha += flashAlphaDir * Time.deltaTime;
                if (flashAlphaDir > 0 && flashAlpha > 1) {
                    flashAlpha = 1f;
                    flashAlphaDir *= -1;
                }
                if (flashAlphaDir < 0 && flashAlpha < 0) {
                    flashAlpha = 0f;
                    flashAlphaDir *= -1;
                }

                flashColor.a = flashAlpha;
                flashImage.color = flashColor;

                return false;
            }, ""
        );
    }

    public static void UpdateHPBarSize(float size) {
        instance.hpBarSize.x = size;
        instance.hpBar.localScale = instance.hpBarSize;

        // The overlay is on at 30% or less. For example, 0.30 or 0.2 shows it, and 0.31 hides it.
        instance.hpBarFlashGameObject.SetActive(size <= .30f);
    }
    
    public static void UpdateKillCount(int killCount) {
        instance.transform.Find("KillCount").GetComponent<Text>().text = "" + killCount;
    }

    public static void ReachedMedal(string medal) {
        // medal must name a direct child such as "Silver". For any other name Find returns null
        // and the loop throws.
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
