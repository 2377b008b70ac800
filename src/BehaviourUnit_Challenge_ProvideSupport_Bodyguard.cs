using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A bodyguard archer of the ProvideSupport challenge that keeps its place relative to the convoy.
/// </summary>
public class BehaviourUnit_Challenge_ProvideSupport_Bodyguard : BehaviourUnit {

    private Func<Vector3> getConvoyPosition;
    private Vector3 positionRelativeToConvoy;

    public BehaviourUnit_Challenge_ProvideSupport_Bodyguard(Func<Vector3> getConvoyPosition, Vector3 positionRelativeToConvoy) {
        this.getConvoyPosition = getConvoyPosition;
        this.positionRelativeToConvoy = positionRelativeToConvoy;
    }

    public override bool GetMoveToPosition(out Vector3 moveToPosition) {
        moveToPosition = getConvoyPosition() + positionRelativeToConvoy;
        return true;
    }
}
