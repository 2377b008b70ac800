using System.Collections.Generic;
using UnityEngine;

/*
 * Passive knight skill that gives its soldiers random health buttons
**/
public class Hero_ActionInfo_Passive_UnitRandomHealthButtons : Hero_ActionInfo {

    public static Hero_ActionInfo_Passive_UnitRandomHealthButtons Spawn() {
        Hero_ActionInfo_Passive_UnitRandomHealthButtons heroActionInfo = new Hero_ActionInfo_Passive_UnitRandomHealthButtons();
        heroActionInfo.type = Type.Passive_UnitRandomHealthButtons;
        return heroActionInfo;
    }
}
