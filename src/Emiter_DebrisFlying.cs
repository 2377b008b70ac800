using UnityEngine;

/// <summary>
/// Debris flying off where a rock lands.
/// </summary>
public class Emiter_DebrisFlying {

    public static void Spawn(Vector3 position, Vector3 dir) {
        throw new System.NotImplementedException();
    }
}
