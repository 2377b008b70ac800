using System.Collections.Generic;
using UnityEngine;

// Overmap info panel (gold, army size); flashes a value when the player lacks gold or room.
public class OvermapWindow_Info : MonoBehaviour {

    public static void FlashGold() {
        throw new System.NotImplementedException();
    }

    public static void FlashUnitsFull() {
        throw new System.NotImplementedException();
    }
}
