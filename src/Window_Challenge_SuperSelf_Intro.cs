/*
 * Intro window shown before the SuperSelf challenge. It displays the localized title and the
 * challenge name and description, then waits for the Dash button to be held until a bar fills.
 * When the bar is full it calls the callback passed to Show. Awake registers the single instance
 * and hides it, and Start keeps the button icon in step with input-device changes.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using myNameSpace;


public class Window_Challenge_SuperSelf_Intro : MonoBehaviour {


    public static Window_Challenge_SuperSelf_Intro instance;

    public delegate void DelOnHoldComplete();
    /// <summary>
    /// Replaced on every Show; Update calls it without a null check.
    /// </summary>
    public DelOnHoldComplete OnHoldComplete;

    private float holdBarSize;
    private Transform holdBarTransform;


    /*
     * Awake
     * */
    private void Awake() {

        instance = this;

        this.transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        this.transform.GetComponent<RectTransform>().sizeDelta = Vector2.zero;

        Hide_Instance();
    }



    private void OnChangeInput() {
        this.transform.Find("Button").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Dash);
    }
    /*
	 * Start
	 * */
    private void Start() {

        // Called once immediately so the icon matches the current input device before any change
        // event arrives.
        InputHandler.onChangeInput += OnChangeInput;
        OnChangeInput();
    }

    private void OnDestroy() {
        InputHandler.onChangeInput -= OnChangeInput;
    }


    /*
	 * Update
	 * */
    private void Update() {

        if (InputHandler.GetButton(InputHandler.ButtonAction.Dash)) {
            // Fills at 2 per second, so an unbroken 0.5 s hold reaches 1; releasing resets the bar
            // to 0. holdBarSize is not reset after completion, so the callback runs again on each
            // later frame while Dash stays held and the window is active.
            holdBarSize += Time.deltaTime * 2;
            if (holdBarSize >= 1) {
                //Finished holding button, invoke OnHoldComplete!
                OnHoldComplete();
            }
        }
        else {
            //Reset holdBarSize
            holdBarSize = 0;
        }

        // The bar can overshoot 1 by one frame's increment before the callback acts.
        holdBarTransform.localScale = new Vector3(holdBarSize, 1);
    }





    /*
	 * Show the Window
     * Set Time Value
	 * */
    private void Show_Instance(DelOnHoldComplete OnHoldComplete) {


        this.gameObject.SetActive(true);


        //Apply Font
        this.transform.Find("ChallengeTitle").GetComponent<Text>().font = Localization.GetFont();
        this.transform.Find("ChallengeName").GetComponent<Text>().font = Localization.GetFont();
        this.transform.Find("ChallengeText").GetComponent<Text>().font = Localization.GetFont();

        //Assign Strings
        this.transform.Find("ChallengeTitle").GetComponent<Text>().text = Localization.GetString(Localization.Key.Challenge).ToUpper();
        this.transform.Find("ChallengeName").GetComponent<Text>().text = GameMode_Challenge_SuperSelf.GetChallengeName().ToUpper();
        this.transform.Find("ChallengeText").GetComponent<Text>().text = GameMode_Challenge_SuperSelf.GetChallengeDescription();



        this.OnHoldComplete = OnHoldComplete;

        holdBarSize = 0;
        // Update relies on this lookup, so the window must only become active through Show.
        holdBarTransform = this.transform.Find("HoldBar").Find("BarIn");
        holdBarTransform.localScale = new Vector3(holdBarSize, 1);
    }



    /*
	 * Hide the Window
	 * */
    public static void Hide() {
        instance.Hide_Instance();
    }
    private void Hide_Instance() {
        this.gameObject.SetActive(false);
    }


    /*
     * Static version
     * */
    public static void Show(DelOnHoldComplete OnHoldComplete) {

        //Load instance
        instance.Show_Instance(OnHoldComplete);
    }
    public static bool IsVisible_Static() {

        //Check instance
        return instance.IsVisible();
    }
    private bool IsVisible() {
        return this.gameObject.activeSelf;
    }
}
