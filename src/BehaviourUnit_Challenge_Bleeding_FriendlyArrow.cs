using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A friendly archer of the Bleeding challenge (Friendlies upgrade) that follows the player.
/// </summary>
public class BehaviourUnit_Challenge_Bleeding_FriendlyArrow : BehaviourUnit {

    private Player player;

    public BehaviourUnit_Challenge_Bleeding_FriendlyArrow(Player player) {
        this.player = player;
    }
}
