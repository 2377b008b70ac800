/*
 * Keeps one static handle to the minimap panel and shows, hides or toggles it by switching its
 * GameObject's active state.
 */
using UnityEngine;
using UnityEngine.UI;

public class Window_Minimap : MonoBehaviour {


    public static Window_Minimap instance;

    private void Awake() {
        instance = this;
    }

    private void Show_Instance() {
        gameObject.SetActive(true);
    }

    /// <summary>
    /// Show and Hide do nothing until an instance has run Awake; ToggleShow and IsVisible_Static
    /// use the instance directly.
    /// </summary>
    public static void Hide() {
        if (instance != null) instance.Hide_Instance();
    }
    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

    public static void Show() {
        if (instance != null) instance.Show_Instance();
    }
    public static void ToggleShow() {
        instance.ToggleShow_Instance();
    }

    public static bool IsVisible_Static() {
        return instance.IsVisible();
    }

    private bool IsVisible() {
        return gameObject.activeSelf;
    }

    private void ToggleShow_Instance() {
        if (IsVisible()) Hide_Instance();
        else Show_Instance();
    }

}
