using System.Collections.Generic;
using UnityEngine;

/*
 * Knight skill that calls mortar fire on the enemy
**/
public class Hero_ActionInfo_Mortars : Hero_ActionInfo {

    public static Hero_ActionInfo_Mortars Spawn() {
        Hero_ActionInfo_Mortars heroActionInfo = new Hero_ActionInfo_Mortars();
        heroActionInfo.type = Type.Mortars;
        return heroActionInfo;
    }
}
