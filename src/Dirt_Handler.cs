using UnityEngine;

/// <summary>
/// Dirt marks on the battle ground, ticked by GameHandler.
/// </summary>
public class Dirt_Handler {

    // Nothing in the battle leaves dirt marks, so there are none to tick
    public static void Update_Static() {
    }
}
