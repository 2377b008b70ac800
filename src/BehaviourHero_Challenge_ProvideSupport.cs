using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An enemy knight of the ProvideSupport challenge that heads for the convoy rather than the player.
/// </summary>
public class BehaviourHero_Challenge_ProvideSupport : BehaviourHero {

    private Func<Vector3> getMoveToPosition;

    public BehaviourHero_Challenge_ProvideSupport(Func<Vector3> getMoveToPosition) {
        this.getMoveToPosition = getMoveToPosition;
    }

    public override bool GetMoveToPosition(out Vector3 moveToPosition) {
        moveToPosition = getMoveToPosition();
        return true;
    }
}
