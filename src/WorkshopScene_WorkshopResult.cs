using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Progress messages shown while a Workshop pack is created and uploaded.
/// </summary>
public class WorkshopScene_WorkshopResult : MonoBehaviour {

    public static void Show(string message) {
        throw new System.NotImplementedException();
    }

    public static void AddMessage(string message) {
        throw new System.NotImplementedException();
    }

    public static void Hide() {
        throw new System.NotImplementedException();
    }
}
