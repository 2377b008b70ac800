using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A knight for a challenge battle, built from fixed values instead of a campaign hero.
/// The callers build it in two named forms that give the same places different names
/// (ArcherSurround; Bleeding), and ProvideSupport passes the second form by position.
/// </summary>
public class CustomHero_Info : Hero_Info {

    // Form used by GameHandlerLogic_Challenge_ArcherSurround. heroActions is a plain array, so a
    // call with more arguments only fits the other constructor.
    public CustomHero_Info(bool target, int health, int damage, int healthBarDistY, float movementSpeed, int armorValue, int armorRegenAmount, float armorRegenTime, float armorDelay, int level, Hero_ActionInfo[] heroActions) {
        throw new System.NotImplementedException();
    }

    // Form used by GameHandlerLogic_Challenge_Bleeding (named) and _ProvideSupport (by position,
    // with a FovAttack and an ArrowDeflect after the null specialActiveInfo).
    public CustomHero_Info(bool hasKnightBody, int hp, int lvl, int xpGiven, float moveSpeed, float bodyLength, float bodyWidth, float meleeRange, float meleeCooldown, int meleeDamage, Hero_ActionInfo specialActiveInfo, params Hero_ActionInfo[] fovAttackAction) {
        throw new System.NotImplementedException();
    }
}
