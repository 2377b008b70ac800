using System.Collections.Generic;
using UnityEngine;

/*
 * Knight skill that inspires the soldiers around it
**/
public class Hero_ActionInfo_Inspire : Hero_ActionInfo {

    public static Hero_ActionInfo_Inspire Spawn() {
        Hero_ActionInfo_Inspire heroActionInfo = new Hero_ActionInfo_Inspire();
        heroActionInfo.type = Type.Inspire;
        return heroActionInfo;
    }
}
