using UnityEngine;

/// <summary>
/// Turret of an ExtraCapturePoint.
/// </summary>
public class Building_ExtraCapturePointTurret : Building {

    public static void Init_Static() {
        throw new System.NotImplementedException();
    }
}
