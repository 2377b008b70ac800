/*
 * Gives static access to the multiplayer defense panel and shows or hides it through its
 * GameObject's active state.
 */
using UnityEngine;
using UnityEngine.UI;

public class Window_Multiplayer_Defense : MonoBehaviour {

    public static Window_Multiplayer_Defense instance;

    private void Awake() {
        instance = this;
        // A zero offset and a zero size delta make the rect exactly cover the area its anchors
        // span; the panel's active state stays as authored.
        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        GetComponent<RectTransform>().sizeDelta = Vector2.zero;

    }

    private void Show_Instance() {
        gameObject.SetActive(true);

    }

    public static void Hide() {
        instance.Hide_Instance();
    }
    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

    public static void Show() {
        instance.Show_Instance();
    }

    public static bool IsVisible_Static() {
        return instance.IsVisible();
    }

    private bool IsVisible() {
        return gameObject.activeSelf;
    }
}
