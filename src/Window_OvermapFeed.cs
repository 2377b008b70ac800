using System.Collections.Generic;
using UnityEngine;

// Overmap scene window that lists the OvermapFeed events.
public class Window_OvermapFeed : MonoBehaviour {

    public void Init() {
        throw new System.NotImplementedException();
    }
}
