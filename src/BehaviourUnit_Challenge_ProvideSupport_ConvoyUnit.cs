using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A convoy minion of the ProvideSupport challenge; it earns score for the player through addScore:
/// a point every second it lives. It walks where the convoy sends it (Unit.MoveTo) and stays there.
/// </summary>
public class BehaviourUnit_Challenge_ProvideSupport_ConvoyUnit : BehaviourUnit {

    private const float SCORE_TIME = 1f;

    private MyUtils.DelVoid addScore;
    private float scoreTimer = SCORE_TIME;

    public BehaviourUnit_Challenge_ProvideSupport_ConvoyUnit(MyUtils.DelVoid addScore) {
        this.addScore = addScore;
    }

    public override void Update() {
        scoreTimer -= Time.deltaTime;
        if (scoreTimer <= 0f) {
            scoreTimer += SCORE_TIME;
            addScore();
        }
    }
}
