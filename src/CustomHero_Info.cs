using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A knight for a challenge battle, built from fixed values instead of a campaign hero.
/// The callers build it in two named forms that give the same places different names
/// (ArcherSurround; Bleeding), and ProvideSupport passes the second form by position.
/// The places hold the same kind of value in every call: the side, the health, the level (2 to 4),
/// a bar offset or experience, the speed, four body and armour sizes, the sword's damage, the
/// actions. A knight here has no armour, body size, bar offset or experience: those stay unread.
/// </summary>
public class CustomHero_Info : Hero_Info {

    // Form used by GameHandlerLogic_Challenge_ArcherSurround. heroActions is a plain array, so a
    // call with more arguments only fits the other constructor.
    public CustomHero_Info(bool target, int health, int damage, int healthBarDistY, float movementSpeed, int armorValue, int armorRegenAmount, float armorRegenTime, float armorDelay, int level, Hero_ActionInfo[] heroActions) : base(null, target) {
        Setup(health, damage, movementSpeed, level, heroActions);
    }

    // Form used by GameHandlerLogic_Challenge_Bleeding (named) and _ProvideSupport (by position,
    // with a FovAttack and an ArrowDeflect after the null specialActiveInfo).
    public CustomHero_Info(bool hasKnightBody, int hp, int lvl, int xpGiven, float moveSpeed, float bodyLength, float bodyWidth, float meleeRange, float meleeCooldown, int meleeDamage, Hero_ActionInfo specialActiveInfo, params Hero_ActionInfo[] fovAttackAction) : base(null, hasKnightBody) {
        AddHeroActionInfo(specialActiveInfo);
        Setup(hp, lvl, moveSpeed, meleeDamage, fovAttackAction);
    }

    // Health buttons and the health a row of them takes follow the level as a campaign knight's
    // do; the health, speed and sword are the given ones.
    private void Setup(int health, int level, float speed, int meleeDamage, Hero_ActionInfo[] heroActions) {
        this.level = level;
        SetupHealth(level);
        this.health = health;
        this.speed = speed;
        damageInfo.player = meleeDamage;
        foreach (Hero_ActionInfo heroActionInfo in heroActions) {
            AddHeroActionInfo(heroActionInfo);
        }
    }
}
