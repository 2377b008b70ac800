/*
 * Keeps a static list of every turret of this kind as it wakes, on top of what the turret base
 * does.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Turret of an ExtraCapturePoint.
/// </summary>
public class Building_ExtraCapturePointTurret : Building_Turret {

    public static List<Building_ExtraCapturePointTurret> extraCapturePointTurretList;

    /// <summary>
    /// Hides the inherited Init_Static and does not call it, so it resets only this list.
    /// </summary>
    public static new void Init_Static() {
        extraCapturePointTurretList = new List<Building_ExtraCapturePointTurret>();
    }

    protected override void Awake() {
        // Init_Static must run before any of these turrets wakes, or this list is null here.
        extraCapturePointTurretList.Add(this);
        base.Awake();
    }
}
