using System.Collections.Generic;
using UnityEngine;

/*
 * Custom AI for a unit spawned with Unit.BehaviourType.CustomBehaviour
 * The plain one is used as is; the challenges derive their own
 * The unit fights whoever it finds; with no one to fight it goes where GetMoveToPosition says,
 * else it roams
**/
public class BehaviourUnit {

    protected Unit unit;

    public virtual void SetUnit(Unit unit) {
        this.unit = unit;
    }

    // Every frame the unit lives
    public virtual void Update() {
    }

    // Where the unit goes when it has no one to fight; false: it roams
    public virtual bool GetMoveToPosition(out Vector3 moveToPosition) {
        moveToPosition = Vector3.zero;
        return false;
    }
}
