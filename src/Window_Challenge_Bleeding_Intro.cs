/*
 * Shows the intro card for the bleeding challenge, with its localized title, name and description,
 * and a bar that fills while Dash is held. Show resets the bar and stores the callback. Update
 * fills the bar and calls the callback when it is full. The Dash sprite on the button is refreshed
 * whenever InputHandler reports an input change, from Start until OnDestroy.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class Window_Challenge_Bleeding_Intro : MonoBehaviour
{
    public static Window_Challenge_Bleeding_Intro instance;

    private float holdBarSize;
    private Transform holdBarTransform;

    public delegate void DelOnHoldComplete();
    /// <summary>
    /// Show stores this, and Update calls it with no null check. Awake hides the window until Show
    /// runs, so Update only runs after the callback is set.
    /// </summary>
    public DelOnHoldComplete OnHoldComplete;

    private void Awake() {
        instance = this;

        transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        transform.GetComponent<RectTransform>().sizeDelta = Vector2.zero;

        Hide_Instance();
    }

    private void OnChangeInput() {
        transform.Find("Button").GetComponent<Image>().sprite = InputHandler.GetSprite( InputHandler.ButtonAction.Dash );
    }

    void Start() {
        InputHandler.onChangeInput += OnChangeInput;
        OnChangeInput();
    }

    private void OnDestroy() {
        InputHandler.onChangeInput -= OnChangeInput;
    }

    void Update() {
        if (InputHandler.GetButton( InputHandler.ButtonAction.Dash) ) {
            // A hold of 0.5 s fills the bar, since it grows by 2 per second. Any frame without the
            // button sets it back to 0, so the hold must be unbroken.
            holdBarSize += Time.deltaTime * 2f;
            // The size is left at or above 1, so the callback runs again on each frame the button
            // stays held while the window is active.
            if (holdBarSize >= 1f) {
                OnHoldComplete();
            }
        } else {
            holdBarSize = 0;
        }
        // The bar's x scale follows the fill, using the Transform that Show looked up.
        holdBarTransform.localScale = new Vector3(holdBarSize, 1);
    }

    private void Show_Instance(DelOnHoldComplete OnHoldComplete) {
        gameObject.SetActive(true);

        transform.Find("ChallengeTitle").GetComponent<Text>().font = Localization.GetFont();
        transform.Find("ChallengeName").GetComponent<Text>().font = Localization.GetFont();
        transform.Find("ChallengeText").GetComponent<Text>().font = Localization.GetFont();

        transform.Find("ChallengeTitle").GetComponent<Text>().text = Localization.GetString( Localization.Key.Challenge ).ToUpper();
        transform.Find("ChallengeName").GetComponent<Text>().text = GameMode_Challenge_Bleeding.GetChallengeName().ToUpper();
        transform.Find("ChallengeText").GetComponent<Text>().text = GameMode_Challenge_Bleeding.GetChallengeDescription();
        this.OnHoldComplete = OnHoldComplete;

        holdBarSize = 0;
        holdBarTransform = transform.Find("HoldBar").Find("BarIn");
        holdBarTransform.localScale = new Vector3(holdBarSize, 1);
    }

    public static void Hide() {
        instance.Hide_Instance();
    }
    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

    public static void Show(DelOnHoldComplete OnHoldComplete) {
        instance.Show_Instance(OnHoldComplete);
    }

    public static bool IsVisible_Static() {
        return instance.IsVisible();
    }
    private bool IsVisible() {
        return gameObject.activeSelf;
    }
}
