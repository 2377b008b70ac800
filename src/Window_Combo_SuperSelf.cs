/*
 * Singleton popup with a labelled bar for SuperSelf. Awake caches the inner bar and hides the
 * popup. Show activates it with the localized label and a full bar, and RefreshBar sets the fill.
 */
using UnityEngine;
using UnityEngine.UI;

public class Window_Combo_SuperSelf : MonoBehaviour {

    public static Window_Combo_SuperSelf instance;  // SINGLETON



    private Transform barIn;
    private Vector3 barScale;



    /*
     * Initialize the Singleton
     * */
    private void Awake() {
        instance = this;

        transform.localPosition = Vector3.zero;

        barIn = transform.Find("Bar").Find("Bar");
        barScale = new Vector3(1, 1);

        Hide_Instance();
    }



    public static void RefreshBar(float barRatio) {
        instance.RefreshBar_Instance(barRatio);
    }

    private void RefreshBar_Instance(float barRatio) {
        // Only the x scale changes: a ratio of 0.5 gives the inner bar half its width, and the
        // height stays 1.
        barScale.x = barRatio;
        barIn.localScale = barScale;
    }



    /*
     * Hide the popup
     * */
    public static void Hide() {
        instance.Hide_Instance();
    }

    private void Hide_Instance() {
        gameObject.SetActive(false);
    }


    /*
     * Show the popup with a full bar
     * */
    public static void Show() {
        instance.Show_Instance();
    }

    private void Show_Instance() {
        gameObject.SetActive(true);

        transform.Find("Bar").gameObject.SetActive(true);
        transform.Find("Bar").Find("Text").GetComponent<Text>().font = Localization.GetFont();
        transform.Find("Bar").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Combo_SuperSelf).ToUpper();

        RefreshBar(1f);
    }
}
