using UnityEngine;

/// <summary>
/// Blood splatters on the battle ground, reset and ticked by GameHandler.
/// </summary>
public class Blood_Handler {

    public static void ResetStatic() {
        throw new System.NotImplementedException();
    }

    public static void Update_Static() {
        throw new System.NotImplementedException();
    }

    public static void SpawnBlood(Vector3 position, Vector3 dir) {
        throw new System.NotImplementedException();
    }
}
