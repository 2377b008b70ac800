using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An enemy unit of the ProvideSupport challenge that heads for the convoy rather than the player.
/// </summary>
public class BehaviourUnit_Challenge_ProvideSupport_Enemy : BehaviourUnit {

    private Func<Vector3> getMoveToPosition;

    public BehaviourUnit_Challenge_ProvideSupport_Enemy(Func<Vector3> getMoveToPosition) {
        this.getMoveToPosition = getMoveToPosition;
    }

    public override bool GetMoveToPosition(out Vector3 moveToPosition) {
        moveToPosition = getMoveToPosition();
        return true;
    }
}
