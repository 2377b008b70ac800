using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Progress messages shown while a Workshop pack is created and uploaded. Hidden at the end of
/// Awake, so it must start active for Awake and the instance to run.
/// </summary>
public class WorkshopScene_WorkshopResult : MonoBehaviour {

    private static WorkshopScene_WorkshopResult instance;

    private Text uiText;

    private void Awake() {
        instance = this;

        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        uiText = transform.Find("Text").GetComponent<Text>();

        Hide_Instance();
    }

    private void Show_Instance(string message) {
        gameObject.SetActive(true);
        uiText.font = Localization.GetFont();
        uiText.text = message;
    }

    // Each message goes on a line of its own below the ones already shown.
    private void AddMessage_Instance(string message) {
        uiText.text = uiText.text == string.Empty ? message : uiText.text + "\n" + message;
    }

    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

    public static void Show(string message) {
        instance.Show_Instance(message);
    }

    public static void AddMessage(string message) {
        instance.AddMessage_Instance(message);
    }

    public static void Hide() {
        instance.Hide_Instance();
    }
}
