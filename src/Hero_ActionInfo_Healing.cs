using System.Collections.Generic;
using UnityEngine;

/*
 * Knight skill that heals the knight and the soldiers around it
**/
public class Hero_ActionInfo_Healing : Hero_ActionInfo {

    public static Hero_ActionInfo_Healing Spawn() {
        Hero_ActionInfo_Healing heroActionInfo = new Hero_ActionInfo_Healing();
        heroActionInfo.type = Type.Healing;
        return heroActionInfo;
    }
}
