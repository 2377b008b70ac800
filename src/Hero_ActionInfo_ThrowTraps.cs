using System.Collections.Generic;
using UnityEngine;

/*
 * Knight skill that throws traps on the ground
**/
public class Hero_ActionInfo_ThrowTraps : Hero_ActionInfo {

    public static Hero_ActionInfo_ThrowTraps Spawn() {
        Hero_ActionInfo_ThrowTraps heroActionInfo = new Hero_ActionInfo_ThrowTraps();
        heroActionInfo.type = Type.ThrowTraps;
        return heroActionInfo;
    }
}
