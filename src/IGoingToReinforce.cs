using UnityEngine;

// A unit that can be on its way to reinforce a node (roamers and heroes).
public interface IGoingToReinforce {

    bool IsEnemy();
    float GetTimeToArriveAtReinforceNode();
}
