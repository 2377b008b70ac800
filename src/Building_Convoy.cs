using UnityEngine;

/// <summary>
/// Convoy building placed on the Convoy_N markers of a convoy map.
/// </summary>
public class Building_Convoy : Building {

    public static void Init_Static() {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// A Convoy battle is won only once this is true.
    /// </summary>
    public static bool AllConvoysDead() {
        throw new System.NotImplementedException();
    }
}
