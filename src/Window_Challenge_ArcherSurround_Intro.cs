/*
 * Shows the intro card for the archer-surround challenge, with its localized title, name and
 * description, and a hold bar that fills while the Dash button is held. Show stores the callback
 * and resets the bar. Update then grows the bar and calls the callback once it is full. The button
 * sprite follows input changes through the InputHandler event, which is subscribed in Start and
 * removed in OnDestroy.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class Window_Challenge_ArcherSurround_Intro : MonoBehaviour
{
    public static Window_Challenge_ArcherSurround_Intro instance;

    private float holdBarSize;
    private Transform holdBarTransform;

    public delegate void DelOnHoldComplete();
    /// <summary>
    /// Update calls this with no null check. Show sets it, and Show is also what activates the
    /// window and so lets Update run.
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
        // Called once directly so the sprite matches the current input before any change event
        // arrives.
        OnChangeInput();
    }

    private void OnDestroy() {
        InputHandler.onChangeInput -= OnChangeInput;
    }

    void Update() {
        if (InputHandler.GetButton( InputHandler.ButtonAction.Dash) ) {
            // The bar fills at 2 per second, so an unbroken hold reaches 1 after 0.5 s, about 30
            // frames at 60 fps. Releasing drops it straight back to 0.
            holdBarSize += Time.deltaTime * 2f;
            // holdBarSize is not reset on reaching 1, so the callback runs again on each frame the
            // button stays held while the window is active.
            if (holdBarSize >= 1f) {
                OnHoldComplete();
            }
        } else {
            holdBarSize = 0;
        }
        holdBarTransform.localScale = new Vector3(holdBarSize, 1);
    }

    private void Show_Instance(DelOnHoldComplete OnHoldComplete) {
        gameObject.SetActive(true);

        transform.Find("ChallengeTitle").GetComponent<Text>().font = Localization.GetFont();
        transform.Find("ChallengeName").GetComponent<Text>().font = Localization.GetFont();
        transform.Find("ChallengeText").GetComponent<Text>().font = Localization.GetFont();

        transform.Find("ChallengeTitle").GetComponent<Text>().text = Localization.GetString( Localization.Key.Challenge ).ToUpper();
        transform.Find("ChallengeName").GetComponent<Text>().text = GameMode_Challenge_ArcherSurround.GetChallengeName().ToUpper();
        transform.Find("ChallengeText").GetComponent<Text>().text = GameMode_Challenge_ArcherSurround.GetChallengeDescription();
        this.OnHoldComplete = OnHoldComplete;

        holdBarSize = 0;
        // The bar Transform is looked up here, so Update depends on Show having run.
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
