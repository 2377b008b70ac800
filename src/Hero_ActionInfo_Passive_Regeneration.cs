/*
 * Builds the action info for the passive regeneration skill; Spawn sets only its type and adds no
 * settings of its own.
 */
using System.Collections.Generic;
using UnityEngine;

/*
 * Passive knight skill that regenerates its health
**/
public class Hero_ActionInfo_Passive_Regeneration : Hero_ActionInfo {

    public static Hero_ActionInfo_Passive_Regeneration Spawn() {
        Hero_ActionInfo_Passive_Regeneration heroActionInfo = new Hero_ActionInfo_Passive_Regeneration();
        heroActionInfo.type = Type.Passive_Regeneration;
        return heroActionInfo;
    }
}
