using System.Collections.Generic;
using UnityEngine;

/*
 * Knight skill that shatters the ground around it
**/
public class Hero_ActionInfo_Earthshatter : Hero_ActionInfo {

    public static Hero_ActionInfo_Earthshatter Spawn() {
        Hero_ActionInfo_Earthshatter heroActionInfo = new Hero_ActionInfo_Earthshatter();
        heroActionInfo.type = Type.Earthshatter;
        return heroActionInfo;
    }
}
