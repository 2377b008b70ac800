using System.Collections.Generic;
using UnityEngine;

/*
 * Passive knight skill that deflects arrows
**/
public class Hero_ActionInfo_Passive_ArrowDeflect : Hero_ActionInfo {

    /// <summary>
    /// The challenges pass (2f, 2), (1.6f, 6) and (1.0f, 6).
    /// </summary>
    public static Hero_ActionInfo_Passive_ArrowDeflect Spawn(float cooldown, int deflectAmount) {
        throw new System.NotImplementedException();
    }
}
