using System.Collections.Generic;
using UnityEngine;

// "Region Taken!" / "Region Lost!" banner over a world position for a given time, then calls back.
public class Window_FlashRegionTaken : MonoBehaviour {

    public static void Show(string text, Color color, Vector3 worldPosition, Camera worldCamera, Camera uiCamera, float time, MyUtils.DelVoid onComplete) {
        throw new System.NotImplementedException();
    }
}
