using System.Collections.Generic;
using UnityEngine;

/*
 * Passive knight skill that strikes back when the player presses the wrong button
**/
public class Hero_ActionInfo_Passive_RiposteWrongButton : Hero_ActionInfo {

    public static Hero_ActionInfo_Passive_RiposteWrongButton Spawn() {
        Hero_ActionInfo_Passive_RiposteWrongButton heroActionInfo = new Hero_ActionInfo_Passive_RiposteWrongButton();
        heroActionInfo.type = Type.Passive_RiposteWrongButton;
        return heroActionInfo;
    }
}
