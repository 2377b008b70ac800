using System.Collections.Generic;
using UnityEngine;

/*
 * Custom AI for a hero spawned by the challenges
 * The plain one is used as is; the challenges derive their own
 * The hero fights whoever it finds; with no one to fight it goes where GetMoveToPosition says,
 * else toward the other side's headquarters
**/
public class BehaviourHero {

    protected Hero hero;

    public void SetHero(Hero hero) {
        this.hero = hero;
    }

    // Where the hero goes when it has no one to fight; false: as any knight does
    public virtual bool GetMoveToPosition(out Vector3 moveToPosition) {
        moveToPosition = Vector3.zero;
        return false;
    }
}
