using UnityEngine;

/// <summary>
/// Lists debug messages on screen.
/// </summary>
public class Window_DebugMessages : MonoBehaviour {

    public static void AddMessage(string message) {
        throw new System.NotImplementedException();
    }
}
