using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A unit of the Bleeding challenge that belongs to one camp or the wilderness and roams its
/// positions.
/// </summary>
public class BehaviourUnit_Challenge_Bleeding_LocationInfo : BehaviourUnit {

    private GameHandlerLogic_Challenge_Bleeding.LocationInfo locationInfo;

    public BehaviourUnit_Challenge_Bleeding_LocationInfo(GameHandlerLogic_Challenge_Bleeding.LocationInfo locationInfo) {
        this.locationInfo = locationInfo;
    }

    public override void SetUnit(Unit unit) {
        base.SetUnit(unit);
        unit.SetRoamPositionList(locationInfo.roamPositionList, true);
    }
}
