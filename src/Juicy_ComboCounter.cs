using UnityEngine;

/// <summary>
/// The player's on-screen combo counter.
/// </summary>
public class Juicy_ComboCounter {

    public static int GetCounter() {
        throw new System.NotImplementedException();
    }
}
