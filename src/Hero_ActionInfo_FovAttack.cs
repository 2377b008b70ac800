using System.Collections.Generic;
using UnityEngine;

/*
 * Knight attack on everything in a cone in front of it
**/
public class Hero_ActionInfo_FovAttack : Hero_ActionInfo {

    public int distance;    // Reach of the cone
    public int damage;
    public float speed;     // Speed of the attack
    public float angle;     // Width of the cone in degrees

    /// <summary>
    /// The settings of attack level 0, the weakest the challenges use.
    /// </summary>
    public static Hero_ActionInfo_FovAttack Spawn() {
        Hero_ActionInfo_FovAttack heroActionInfo = new Hero_ActionInfo_FovAttack();
        heroActionInfo.type = Type.FovAttack;
        heroActionInfo.SetupAttack(0);
        return heroActionInfo;
    }

    /// <summary>
    /// The challenges pass (100, 10, 1f, 40) up to (140, 10, 1.8f, 60f).
    /// </summary>
    public static Hero_ActionInfo_FovAttack Spawn(int distance, int damage, float speed, float angle) {
        Hero_ActionInfo_FovAttack heroActionInfo = new Hero_ActionInfo_FovAttack();
        heroActionInfo.type = Type.FovAttack;
        heroActionInfo.distance = distance;
        heroActionInfo.damage = damage;
        heroActionInfo.speed = speed;
        heroActionInfo.angle = angle;
        return heroActionInfo;
    }

    public override void SetupAttack(int level) {
        base.SetupAttack(level);
        // From the challenges' weakest (100, 10, 1, 40) at total 0 to their strongest
        // (140, 10, 1.8, 60) at total 18.
        distance = Mathf.RoundToInt(100f + (float)level / 18f * 40f);
        damage = 10;
        speed = 1f + (float)level / 18f * .8f;
        angle = 40f + (float)level / 18f * 20f;
    }
}
