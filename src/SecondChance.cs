using UnityEngine;

/// <summary>
/// The player's second chance in battle (see Window_SecondChance), ticked by GameHandler.
/// </summary>
public class SecondChance {

    public static void Init_Static() {
        throw new System.NotImplementedException();
    }

    public static void Update_Static() {
        throw new System.NotImplementedException();
    }
}
