/*
 * Overlay for a "second chance" sequence, with a progress bar, up to five correct-marks, a message
 * line and a completion text. Awake stores the singleton, localizes its labels and hides itself.
 * Callers then use the static Show, RefreshBar, SetCorrect, SetMessage and SecondChance_Completed,
 * which all go through instance, so they need Awake to have run. Show resets the overlay to bar
 * mode and hides Window_Map.
 */
using UnityEngine;
using System;
using UnityEngine.UI;


public class Window_SecondChance : MonoBehaviour {

    public static Window_SecondChance instance;
    
    private Transform barIn;
    /// <summary>
    /// Reused so that only its x changes on each refresh.
    /// </summary>
    private Vector3 barScale;
    private Text messageText;
    private MyUtils.DelVoid refreshLanguage;

    private void Awake () {
        instance=this;
        transform.localPosition=Vector3.zero;
        refreshLanguage=delegate () {
            transform.Find("Bar").Find("Text").GetComponent<Text>().font=Localization.GetFont();
            transform.Find("SecondChanceText").GetComponent<Text>().font=Localization.GetFont();
            transform.Find("Bar").Find("Text").GetComponent<Text>().text=Localization.GetString(Localization.Key.FightForYourLife).ToUpper();
            transform.Find("SecondChanceText").GetComponent<Text>().text=Localization.GetString(Localization.Key.SecondChance).ToUpper();
        };
        refreshLanguage();
        Localization.onChangeLanguage+=refreshLanguage;
        
        barIn=transform.Find("Bar").Find("Bar");
        barScale=new Vector3(1,1);
        messageText=transform.Find("MessageText").GetComponent<Text>();
        messageText.text=string.Empty;
        // The window starts hidden; instance is already set, so static calls still reach it.
        Hide_Instance ();
    }
    
    private void OnDestroy () {
        Localization.onChangeLanguage-=refreshLanguage;
    }

    public static void SetMessage (string text, Color color) {
        // The font is set on every call because messageText isn't handled by refreshLanguage.
        instance.messageText.font=Localization.GetFont();
        instance.messageText.text=text;
        instance.messageText.color=color;
    }

    public static void SetCorrect (int correct) {
        for (int i=0; i<5; i++) {
            // Marks Correct_1 to Correct_5: correct=3 turns on the first three, values of 5 or
            // more turn on all, and 0 or less turns on none.
            instance.transform.Find("Bar").Find("Correct_"+(i+1)).gameObject.SetActive(i<correct);
        }
    }

    public static void RefreshBar (float barRatio) {
        instance.RefreshBar_Instance(barRatio);
    }
    
    private void RefreshBar_Instance (float barRatio) {
        // The ratio becomes the inner bar's x scale unclamped: 0.25 shows a quarter-width bar.
        barScale.x=barRatio;
        barIn.localScale=barScale;
    }

    public static void SecondChance_Completed () {
        // Swaps the bar for SecondChanceText and clears the message; Show_Instance reverses this.
        instance.transform.Find("Bar").gameObject.SetActive(false);
        instance.transform.Find("SecondChanceText").gameObject.SetActive(true);
        instance.messageText.text=string.Empty;
    }

    public static void Hide () {
        instance.Hide_Instance();
    }

    private void Hide_Instance () {
        gameObject.SetActive(false);
    }

    public static void Show () {
        instance.Show_Instance ();
    }

    private void Show_Instance () {
        gameObject.SetActive(true);
        transform.Find("Bar").gameObject.SetActive(true);
        transform.Find("SecondChanceText").gameObject.SetActive(false);
        messageText.text=string.Empty;
        
        Window_Map.Hide ();
    }
}
