using UnityEngine;

/// <summary>
/// The player's second chance in battle (see Window_SecondChance), ticked by GameHandler.
/// </summary>
public class SecondChance {

    private static bool active;

    public static void Init_Static() {
        active = false;
    }

    public static void Update_Static() {
        if (!active) return;
        throw new System.NotImplementedException();
    }
}
