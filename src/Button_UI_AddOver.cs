using UnityEngine;

/*
 * Show Over effect when mouse is over Button_UI
**/
public class Button_UI_AddOver : MonoBehaviour {

    private void Awake() {
        GameObject over = transform.Find("Over").gameObject;
        // Shows the Over child on hover and hides it when the pointer leaves; both children must
        // exist at Awake.
        this.gameObject.GetComponent<Button_UI>().MouseOverOnceFunc += delegate { over.SetActive(true); };
        this.gameObject.GetComponent<Button_UI>().MouseOutOnceFunc += delegate { over.SetActive(false); };
    }

}
