using System.Collections.Generic;
using UnityEngine;

/*
 * A knight action in progress, spawned from its Hero_ActionInfo
**/
public class Hero_Action {

    /// <summary>
    /// Passive actions are spawned with a null animation and target. Returns null when the info
    /// has no action.
    /// </summary>
    public static Hero_Action Spawn(Hero_ActionInfo heroActionInfo, Hero hero, UnitAnimation_Hero unitAnimation, ITargetable target) {
        throw new System.NotImplementedException();
    }
}
