using System.Collections.Generic;
using UnityEngine;

/*
 * Knight attack on everything in a cone in front of it
**/
public class Hero_ActionInfo_FovAttack : Hero_ActionInfo {

    public static Hero_ActionInfo_FovAttack Spawn() {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// The challenges pass (100, 10, 1f, 40) up to (140, 10, 1.8f, 60f).
    /// </summary>
    public static Hero_ActionInfo_FovAttack Spawn(int distance, int damage, float speed, float angle) {
        throw new System.NotImplementedException();
    }
}
