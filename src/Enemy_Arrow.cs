/*
 * The archer keeps the inherited Unit behaviour and tunes it through three overrides that return
 * its own public parameter sets.
 */
using System.Collections.Generic;
using UnityEngine;

/*
 * Enemy archer: keeps its distance and fires Object_Arrow
**/
public class Enemy_Arrow : Enemy {

    /// <summary>
    /// Each archer gets its own BehaviourParameters, so editing one instance leaves the others
    /// unchanged.
    /// </summary>
    public BehaviourParameters behaviourParameters = new BehaviourParameters() { distAttack = 120f, distTargetTooFarMoveCloser = 140f, distTooFarCancelAttack = 200f, runAway = true };
    public Object_Arrow.BehaviourParameters objectArrowBehaviourParameters = Object_Arrow.BehaviourParameters.NewDefault();

    protected override bool IsArcher() {
        return true;
    }

    protected override BehaviourParameters GetBehaviourParameters() {
        return behaviourParameters;
    }

    protected override Object_Arrow.BehaviourParameters GetArrowParameters() {
        return objectArrowBehaviourParameters;
    }
}
