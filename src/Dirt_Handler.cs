using UnityEngine;

/// <summary>
/// Dirt marks on the battle ground, ticked by GameHandler.
/// </summary>
public class Dirt_Handler {

    public static void Update_Static() {
        throw new System.NotImplementedException();
    }
}
