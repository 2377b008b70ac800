using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A capture point beside the regular ones; each destroyed one broadcasts
/// ExtraCapturePoint_Destroyed.
/// </summary>
public class ExtraCapturePoint {

    public static List<ExtraCapturePoint> instanceList;

    public class Info {
    }

    public static void Init_Static() {
        instanceList = new List<ExtraCapturePoint>();
    }

    // The point stands as long as its turret does
    private Building_ExtraCapturePointTurret turret;

    public bool IsDead() {
        return turret == null || turret.IsDead();
    }
}
