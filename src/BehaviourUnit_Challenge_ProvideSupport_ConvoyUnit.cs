using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A convoy minion of the ProvideSupport challenge; it earns score for the player through addScore.
/// </summary>
public class BehaviourUnit_Challenge_ProvideSupport_ConvoyUnit : BehaviourUnit {

    private MyUtils.DelVoid addScore;

    public BehaviourUnit_Challenge_ProvideSupport_ConvoyUnit(MyUtils.DelVoid addScore) {
        this.addScore = addScore;
    }
}
