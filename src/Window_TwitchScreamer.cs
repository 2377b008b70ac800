/*
 * Shows a single line of text. Awake records the component as the static instance, zeroes its
 * anchored position and hides it; the static Show writes the "Text" child's label and activates
 * the window, and the static Hide deactivates it.
 */
using UnityEngine;
using UnityEngine.UI;

public class Window_TwitchScreamer : MonoBehaviour {

    public static Window_TwitchScreamer instance;


    private void Awake() {
        instance = this;
        transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        Hide_Instance();
    }

    public static void Hide() {
        instance.Hide_Instance();
    }

    private void Hide_Instance() {
        this.gameObject.SetActive(false);
    }

    public static void Show(string text) {
        instance.Show_Instance(text);
    }

    private void Show_Instance(string text) {
        this.gameObject.SetActive(true);

        transform.Find("Text").GetComponent<Text>().text = text;
    }
}
