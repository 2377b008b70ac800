using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Lists debug messages on screen.
/// </summary>
public class Window_DebugMessages : MonoBehaviour {

    private static Window_DebugMessages instance;

    private List<string> messageList = new List<string>();

    private void Awake() {
        instance = this;
        Hide_Instance();
    }

    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

    // The message is logged; a scene that has the window also shows it there, newest last.
    public static void AddMessage(string message) {
        Debug.Log(message);
        // Unity's null check: no window in this scene, or it went with the previous one.
        if (instance == null) return;
        instance.gameObject.SetActive(true);
        instance.messageList.Add(message);
        instance.transform.Find("Text").GetComponent<Text>().text = string.Join("\n", instance.messageList.ToArray());
    }
}
