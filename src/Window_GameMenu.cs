using UnityEngine;

/// <summary>
/// The pause menu of a battle.
/// </summary>
public class Window_GameMenu : MonoBehaviour {

    public static void Show() {
        throw new System.NotImplementedException();
    }

    public static void ShowControllerDisconnectedMessage() {
        throw new System.NotImplementedException();
    }
}
