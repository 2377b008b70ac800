using UnityEngine;

/// <summary>
/// The options window: volumes, video settings, key bindings and language. The back function
/// runs when it closes.
/// </summary>
public class Window_Options : MonoBehaviour {

    public static bool IsVisible() {
        throw new System.NotImplementedException();
    }

    // Shows the current Options values again.
    public static void RefreshAll_Static() {
        throw new System.NotImplementedException();
    }

    public void Show() {
        throw new System.NotImplementedException();
    }

    public void SetBackFunc(MyUtils.DelVoid backFunc) {
        throw new System.NotImplementedException();
    }
}
