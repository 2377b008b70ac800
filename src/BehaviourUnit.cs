using System.Collections.Generic;
using UnityEngine;

/*
 * Custom AI for a unit spawned with Unit.BehaviourType.CustomBehaviour
 * The plain one is used as is; the challenges derive their own
**/
public class BehaviourUnit {

    protected Unit unit;

    public void SetUnit(Unit unit) {
        this.unit = unit;
    }
}
