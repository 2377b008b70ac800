using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A knight of the Bleeding challenge that belongs to one camp or the wilderness and roams its
/// positions.
/// </summary>
public class BehaviourHero_Challenge_Bleeding : BehaviourHero {

    private GameHandlerLogic_Challenge_Bleeding.LocationInfo locationInfo;
    private Vector3 roamPosition;
    private bool hasRoamPosition;

    public BehaviourHero_Challenge_Bleeding(GameHandlerLogic_Challenge_Bleeding.LocationInfo locationInfo) {
        this.locationInfo = locationInfo;
    }

    // On to another of its location's positions once it reached one
    public override bool GetMoveToPosition(out Vector3 moveToPosition) {
        if (!hasRoamPosition || Vector3.Distance(hero.GetPosition(), roamPosition) < 10f) {
            roamPosition = locationInfo.roamPositionList[Random.Range(0, locationInfo.roamPositionList.Count)];
            hasRoamPosition = true;
        }
        moveToPosition = roamPosition;
        return true;
    }
}
