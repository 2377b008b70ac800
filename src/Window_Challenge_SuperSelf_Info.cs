using UnityEngine;
using UnityEngine.UI;
using myNameSpace;

/*
 * This script cannot have a cache yet because we need to access the comboBars variables before the cache is loaded
 * */
public class Window_Challenge_SuperSelf_Info : MonoBehaviour {



    public static Window_Challenge_SuperSelf_Info instance;

    /// <summary>
    /// Counts down in seconds; the message clears once it passes below zero, and a value of 0 or
    /// less keeps the message shown.
    /// </summary>
    private float messageTextTimer;
    private Text messageText;
    private Transform[] specialsBarsTrans;

    /*
     * Awake
     * */
    private void Awake() {

        // Called from Awake before Hide_Instance, since HideMainBar and the other static helpers
        // go through instance.
        instance = this;

        this.transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        this.transform.GetComponent<RectTransform>().sizeDelta = Vector2.zero;

        messageText = this.transform.Find("MessageText").GetComponent<Text>();
        messageText.text = string.Empty;

        HideMainBar();

        Hide_Instance();
    }


    /*
	 * Update
	 * */
    private void Update() {

        //Handle Message Text
        if (messageTextTimer > 0f) {
            messageTextTimer -= Time.deltaTime;
            // Checked inside the countdown so the clear happens only on the frame the timer
            // crosses zero.
            if (messageTextTimer < 0f) {
                messageText.text = string.Empty;
            }
        }
    }




    /*
	 * Show the Window
     * Set personalBest Text
	 * */
    private void Show_Instance(float personalBestScore, bool showSilverTimer, bool showGoldTimer) {

        this.gameObject.SetActive(true);

        //Assign personalBest Text
        if (personalBestScore > 0f) {
            this.transform.Find("PersonalBest").gameObject.SetActive(true);
            this.transform.Find("PersonalBest").GetComponent<Text>().text = Localization.GetString(Localization.Key.PersonalBest, new string[] { MyUtils.GetTimeHMS(personalBestScore) });
        }
        else {
            // Hidden until a later show has a personal best.
            this.transform.Find("PersonalBest").gameObject.SetActive(false);
        }


        // Static helper, so instance must already be this object; it is, because Awake set it.
        UpdateTimer(0);

        //Grab comboBarsTransSingles Transforms - Cache - Only numbered transforms
        specialsBarsTrans = new Transform[] {
            transform.Find("ComboBar").Find("ComboBar_0"),
            transform.Find("ComboBar").Find("ComboBar_1"),
            transform.Find("ComboBar").Find("ComboBar_2"),
            transform.Find("ComboBar").Find("ComboBar_3"),
        };

        // Medal targets in seconds: bronze 40, silver 80, gold 120.
        MyUtils.SetupTimeHMSTransform(transform.Find("Bronze"), 40);
        MyUtils.SetupTimeHMSTransform(transform.Find("Silver"), 80);
        MyUtils.SetupTimeHMSTransform(transform.Find("Gold"), 120);

        transform.Find("Silver").gameObject.SetActive(showSilverTimer);
        transform.Find("Gold").gameObject.SetActive(showGoldTimer);
    }

    /*
	 * specialsBarsChargeChanged
	 * */
    public void OnComboBarStateChanged(int specialsBars, int specialsBarsMax, int specialsCounter, int specialsCounterMax) {

        /*
		 * This method handles updating the comboBarsGraphics everytime the global data says it has been updated
		 * Full comboBars
		 */
        for (int i = 0; i < specialsBars; i++) {

            //Full
            specialsBarsTrans[i].Find("BarIn").localScale = new Vector3(1, 1);
            //Colorize White
            specialsBarsTrans[i].Find("BarIn").Find("BarIn").GetComponent<Image>().color = new Color(1, 1, 1);
        }

        //Empty comboBars
        for (int i = specialsBars; i < specialsBarsTrans.Length; i++) {

            //Empty
            specialsBarsTrans[i].Find("BarIn").localScale = new Vector3(0, 1);
            //Colorize Gray
            specialsBarsTrans[i].Find("BarIn").Find("BarIn").GetComponent<Image>().color = new Color(0.7f, 0.7f, 0.7f);
        }

        //Fill next comboBar correctly (the one being filled depending on the comboBars charge)
        if (specialsBars < specialsBarsMax) {

            //Selects the right element from the haveSpecialBarsArray
            Transform thisComboBarTransform = specialsBarsTrans[specialsBars];

            //Fill
            thisComboBarTransform.Find("BarIn").localScale = new Vector3(((float)specialsCounter) / specialsCounterMax, 1);
            //Colorize Gray
            thisComboBarTransform.Find("BarIn").Find("BarIn").GetComponent<Image>().color = new Color(0.7f, 0.7f, 0.7f);
        }

        //Show special fx
        if (specialsBars >= specialsBarsMax) {
            //Set the comboBars backdrop to full charge color! (no longer gray)
            transform.Find("ComboBar").Find("Back").GetComponent<Image>().color = new Color(1, 1, 1);
            // The glow shows only at full charge; it is turned off again below that.
            transform.Find("ComboBar").Find("Glow").gameObject.SetActive(true);
        }
        else {
            //comboBars backdrop remains dark when not full charge
            transform.Find("ComboBar").Find("Back").GetComponent<Image>().color = new Color(0, 0, 0);
            transform.Find("ComboBar").Find("Glow").gameObject.SetActive(false);
        }
    }



    /// <summary>
    /// A timer of 0 or less keeps the text until the next call, because Update counts down only
    /// positive timers.
    /// </summary>
    public static void SetMessageText(string text, float timer, Color color) {

        instance.messageText.font = Localization.GetFont();

        instance.messageText.text = text;
        instance.messageTextTimer = timer;
        instance.messageText.color = color;
    }
    public static void UpdateTimer(float timer) {
        MyUtils.SetupTimeHMSTransform(instance.transform.Find("Time"), timer);
    }
    /// <summary>
    /// barSize is the x scale of the fill, where 0 is empty and 1 is full.
    /// </summary>
    public static void ShowMainBar(float barSize) {
        instance.transform.Find("MainBar").gameObject.SetActive(true);
        instance.transform.Find("MainBar").Find("BarIn").localScale = new Vector3(barSize, 1f);
    }
    public static void SetMainBarSize(float barSize) {
        instance.transform.Find("MainBar").Find("BarIn").localScale = new Vector3(barSize, 1f);
    }
    public static void HideMainBar() {
        instance.transform.Find("MainBar").gameObject.SetActive(false);
    }

    public static void HideComboBar() {
        instance.transform.Find("ComboBar").gameObject.SetActive(false);
    }

    /// <summary>
    /// medal must be the name of a child transform (such as "Bronze", "Silver" or "Gold"); all its
    /// Text and Image children turn white to mark it reached.
    /// </summary>
    public static void ReachedMedal(string medal) {
        foreach (Transform subTransform in instance.transform.Find(medal)) {
            if (subTransform.GetComponent<Text>() != null) {
                subTransform.GetComponent<Text>().color = new Color(1, 1, 1);
            }
            if (subTransform.GetComponent<Image>() != null) {
                subTransform.GetComponent<Image>().color = new Color(1, 1, 1);
            }
        }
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
     **/
    public static void Show(float personalBestScore, bool showSilverTimer, bool showGoldTimer) {

        //Load instance
        instance.Show_Instance(personalBestScore, showSilverTimer, showGoldTimer);
    }
    public static bool IsVisible_Static() {

        //Check instance
        return instance.IsVisible();
    }
    private bool IsVisible() {
        return this.gameObject.activeSelf;
    }
}
