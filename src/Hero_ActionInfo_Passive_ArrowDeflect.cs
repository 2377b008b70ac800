using System.Collections.Generic;
using UnityEngine;

/*
 * Passive knight skill that deflects arrows
**/
public class Hero_ActionInfo_Passive_ArrowDeflect : Hero_ActionInfo {

    public float cooldown;      // Seconds before it deflects again
    public int deflectAmount;   // Arrows deflected at once

    /// <summary>
    /// The settings of defense level 0.
    /// </summary>
    public static Hero_ActionInfo_Passive_ArrowDeflect Spawn() {
        Hero_ActionInfo_Passive_ArrowDeflect heroActionInfo = new Hero_ActionInfo_Passive_ArrowDeflect();
        heroActionInfo.type = Type.Passive_ArrowDeflect;
        heroActionInfo.SetupDefense(0);
        return heroActionInfo;
    }

    /// <summary>
    /// The challenges pass (2f, 2), (1.6f, 6) and (1.0f, 6).
    /// </summary>
    public static Hero_ActionInfo_Passive_ArrowDeflect Spawn(float cooldown, int deflectAmount) {
        Hero_ActionInfo_Passive_ArrowDeflect heroActionInfo = new Hero_ActionInfo_Passive_ArrowDeflect();
        heroActionInfo.type = Type.Passive_ArrowDeflect;
        heroActionInfo.cooldown = cooldown;
        heroActionInfo.deflectAmount = deflectAmount;
        return heroActionInfo;
    }

    public override void SetupDefense(int level) {
        base.SetupDefense(level);
        // From the challenges' weakest (2, 2) at total 0 to their strongest (1, 6) at total 18.
        cooldown = 2f - (float)level / 18f;
        deflectAmount = 2 + Mathf.RoundToInt((float)level / 18f * 4f);
    }
}
