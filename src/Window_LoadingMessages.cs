using UnityEngine;

/// <summary>
/// A dialog that lists progress messages while something loads. FinalMessage shows the last one
/// and lets the player close it; onClose runs then.
/// </summary>
public class Window_LoadingMessages : MonoBehaviour {

    public static void Show(string message, MyUtils.DelVoid onClose = null) {
        throw new System.NotImplementedException();
    }

    public static void AddMessage(string message) {
        throw new System.NotImplementedException();
    }

    // A null message keeps the messages shown so far.
    public static void FinalMessage(string message) {
        throw new System.NotImplementedException();
    }

    public static void Hide() {
        throw new System.NotImplementedException();
    }
}
