using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A dialog that lists progress messages while something loads. FinalMessage shows the last one
/// and lets the player close it; onClose runs then.
/// </summary>
public class Window_LoadingMessages : MonoBehaviour {

    private static Window_LoadingMessages instance;

    private List<string> messageList = new List<string>();
    private MyUtils.DelVoid onClose;
    // Set by FinalMessage: Menu_Select or Menu_Back now closes the window.
    private bool canClose;

    private void Awake() {
        instance = this;
        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        Hide_Instance();
    }

    private void Update() {
        if (!canClose) return;
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Select) || InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
            // Hidden before the callback, so the callback can show the window again.
            Hide_Instance();
            if (onClose != null) onClose();
        }
    }

    // The messages start over with message; onClose runs when the player closes the final one.
    private void Show_Instance(string message, MyUtils.DelVoid onClose) {
        gameObject.SetActive(true);
        this.onClose = onClose;
        canClose = false;
        messageList.Clear();
        messageList.Add(message);
        RefreshText();
    }

    private void AddMessage_Instance(string message) {
        messageList.Add(message);
        RefreshText();
    }

    private void FinalMessage_Instance(string message) {
        gameObject.SetActive(true);
        if (message != null) {
            messageList.Add(message);
        }
        RefreshText();
        canClose = true;
    }

    // One message a line, oldest first.
    private void RefreshText() {
        Text uiText = transform.Find("Text").GetComponent<Text>();
        uiText.font = Localization.GetFont();
        uiText.text = string.Join("\n", messageList.ToArray());
    }

    private void Hide_Instance() {
        canClose = false;
        gameObject.SetActive(false);
    }

    public static void Show(string message, MyUtils.DelVoid onClose = null) {
        instance.Show_Instance(message, onClose);
    }

    public static void AddMessage(string message) {
        instance.AddMessage_Instance(message);
    }

    // A null message keeps the messages shown so far.
    public static void FinalMessage(string message) {
        instance.FinalMessage_Instance(message);
    }

    public static void Hide() {
        instance.Hide_Instance();
    }
}
