using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A friendly archer of the Bleeding challenge (Friendlies upgrade) that follows the player.
/// </summary>
public class BehaviourUnit_Challenge_Bleeding_FriendlyArrow : BehaviourUnit {

    // How far behind the player it keeps
    private const float FOLLOW_DISTANCE = 25f;

    private Player player;

    public BehaviourUnit_Challenge_Bleeding_FriendlyArrow(Player player) {
        this.player = player;
    }

    public override bool GetMoveToPosition(out Vector3 moveToPosition) {
        Vector3 dir = unit.GetPosition() - player.GetPosition();
        moveToPosition = dir.magnitude > FOLLOW_DISTANCE ? player.GetPosition() + dir.normalized * FOLLOW_DISTANCE : unit.GetPosition();
        return true;
    }
}
