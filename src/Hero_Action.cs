using System.Collections.Generic;
using UnityEngine;

/*
 * A knight action in progress, spawned from its Hero_ActionInfo
 * The knight ticks it: an active action holds the knight until it takes effect, a passive one
 * lasts as long as the knight
**/
public class Hero_Action {

    // How long the knight winds up an action, its reach around itself, and the passives' periods
    private const float WINDUP_TIME = .6f;
    private const float AREA_RANGE = 60f;
    private const float DEFLECT_RANGE = 20f;
    private const float REGENERATION_TIME = 1f;
    private const float RANDOM_HEALTH_BUTTONS_TIME = 3f;
    private const float INSPIRE_TIME = 10f;
    private const int MORTAR_AMOUNT = 3;
    private const int TRAP_AMOUNT = 3;

    /// <summary>
    /// Passive actions are spawned with a null animation and target. Returns null when the info
    /// has no action.
    /// </summary>
    public static Hero_Action Spawn(Hero_ActionInfo heroActionInfo, Hero hero, UnitAnimation_Hero unitAnimation, ITargetable target) {
        if (heroActionInfo == null) return null;
        Hero_Action heroAction = new Hero_Action();
        heroAction.heroActionInfo = heroActionInfo;
        heroAction.hero = hero;
        heroAction.target = target;
        return heroAction;
    }

    private Hero_ActionInfo heroActionInfo;
    private Hero hero;
    private ITargetable target;
    private float timer;

    /// <summary>
    /// True once an active action took effect; a passive one never ends.
    /// </summary>
    public bool Update(float deltaTime) {
        timer += deltaTime;
        switch (heroActionInfo.type) {
            case Hero_ActionInfo.Type.Passive_ArrowDeflect:
                Hero_ActionInfo_Passive_ArrowDeflect arrowDeflect = heroActionInfo as Hero_ActionInfo_Passive_ArrowDeflect;
                if (timer >= arrowDeflect.cooldown && DeflectArrows(arrowDeflect.deflectAmount) > 0) timer = 0f;
                return false;
            case Hero_ActionInfo.Type.Passive_Regeneration:
                if (timer >= REGENERATION_TIME) {
                    timer -= REGENERATION_TIME;
                    hero.Heal(1);
                }
                return false;
            case Hero_ActionInfo.Type.Passive_UnitRandomHealthButtons:
                if (timer >= RANDOM_HEALTH_BUTTONS_TIME) {
                    timer -= RANDOM_HEALTH_BUTTONS_TIME;
                    RandomizeHealthButtons();
                }
                return false;
            case Hero_ActionInfo.Type.Passive_RiposteWrongButton:
                return false;
        }
        float windupTime = heroActionInfo.type == Hero_ActionInfo.Type.FovAttack ? 1f / (heroActionInfo as Hero_ActionInfo_FovAttack).speed : WINDUP_TIME;
        if (timer < windupTime) return false;
        TakeEffect();
        return true;
    }

    /// <summary>
    /// The player pressed a wrong button on the knight: the riposte strikes back.
    /// </summary>
    public void WrongButton(ITargetable attacker) {
        if (heroActionInfo.type != Hero_ActionInfo.Type.Passive_RiposteWrongButton || attacker != (ITargetable)Player.instance) return;
        Player.instance.Damage(hero.heroInfo.damageInfo);
        Player.instance.Knockback(hero.GetPosition(), 10f);
    }

    private void TakeEffect() {
        Vector3 position = hero.GetPosition();
        Vector3 targetPosition = target != null && !target.IsDead() ? target.GetPosition() : position + hero.GetMoveVector();
        switch (heroActionInfo.type) {
            case Hero_ActionInfo.Type.FovAttack:
                // Everything of the other side in the cone toward the target
                Hero_ActionInfo_FovAttack fovAttack = heroActionInfo as Hero_ActionInfo_FovAttack;
                Vector3 dir = (targetPosition - position).normalized;
                Damage_Info damageInfo = new Damage_Info(fovAttack.damage, 1, 1, 1, fovAttack.damage, fovAttack.damage);
                foreach (ITargetable opponent in GetOpponents(fovAttack.distance)) {
                    if (Vector3.Dot(dir, (opponent.GetPosition() - position).normalized) < Mathf.Cos(fovAttack.angle * .5f * Mathf.Deg2Rad)) continue;
                    if (opponent == (ITargetable)Player.instance) {
                        if (Player.instance.CanBeDamagedBy((ITargetableObject)null)) Player.instance.Damage(damageInfo);
                    } else if (opponent is Unit) {
                        (opponent as Unit).Damage(hero, damageInfo);
                    } else if (opponent is Hero) {
                        (opponent as Hero).Damage(hero, damageInfo);
                    }
                }
                break;
            case Hero_ActionInfo.Type.Inspire:
                foreach (ITargetable friend in Unit.GetUnitsInsideAoeArea(position, AREA_RANGE * 2f, hero.IsEnemy())) {
                    Unit unit = friend as Unit;
                    unit.SetBaseFrameRateMod(1.5f);
                    FunctionTimer.NewTimer(() => { if (unit != null) unit.SetBaseFrameRateMod(1f); }, INSPIRE_TIME);
                }
                break;
            case Hero_ActionInfo.Type.Healing:
                hero.Heal(hero.heroInfo.health / 4);
                foreach (ITargetable friend in Unit.GetUnitsInsideAoeArea(position, AREA_RANGE, hero.IsEnemy())) {
                    friend.GetHealthButtonList().Add(Random.Range(0, 2) == 0 ? Player.GamepadButton.X : Player.GamepadButton.Y);
                }
                break;
            case Hero_ActionInfo.Type.Mortars:
                // Rocks from behind its own lines on the target's ground
                for (int i = 0; i < MORTAR_AMOUNT; i++) {
                    Object_TrebuchetRock.Spawn(position + new Vector3(Random.Range(-20f, 20f), hero.IsEnemy() ? 200f : -200f), targetPosition + MyUtils.GetRandomDir() * Random.Range(0f, 20f), !hero.IsEnemy());
                }
                break;
            case Hero_ActionInfo.Type.Earthshatter:
                foreach (ITargetable opponent in GetOpponents(AREA_RANGE)) {
                    opponent.GetStunned();
                    opponent.Knockback(position, 10f);
                }
                GameHandler.ShakeCamera(2f, .2f);
                break;
            case Hero_ActionInfo.Type.ThrowTraps:
                for (int i = 0; i < TRAP_AMOUNT; i++) {
                    Object_Trap.Spawn(hero, hero.heroInfo.damageInfo, !hero.IsEnemy(), targetPosition + MyUtils.GetRandomDir() * Random.Range(10f, 25f));
                }
                break;
        }
    }

    // The living units and knights of the other side within range, and the player when the
    // knight is an enemy
    private List<ITargetable> GetOpponents(float range) {
        Vector3 position = hero.GetPosition();
        List<ITargetable> opponentList = Unit.GetUnitsInsideAoeArea(position, range, !hero.IsEnemy());
        opponentList.AddRange(Hero.GetHeroesInsideAoeArea_Alive(position, range, !hero.IsEnemy()));
        if (hero.IsEnemy() && Player.instance.CanBeTargeted() && Vector3.Distance(position, Player.instance.GetPosition()) < range) {
            opponentList.Add(Player.instance);
        }
        return opponentList;
    }

    // Turns back the other side's arrows about to hit the knight
    private int DeflectArrows(int deflectAmount) {
        int deflected = 0;
        foreach (Object_Arrow arrow in Object_Arrow.instanceList.ToArray()) {
            if (deflected >= deflectAmount) break;
            if (arrow.IsFromEnemy() == hero.IsEnemy() || !arrow.CanBeCountered()) continue;
            if (Vector3.Distance(arrow.GetPosition(), hero.GetPosition()) > DEFLECT_RANGE) continue;
            arrow.GetCountered();
            deflected++;
        }
        return deflected;
    }

    // The soldiers around the knight change their buttons
    private void RandomizeHealthButtons() {
        foreach (ITargetable friend in Unit.GetUnitsInsideAoeArea(hero.GetPosition(), AREA_RANGE * 2f, hero.IsEnemy())) {
            List<Player.GamepadButton> healthButtonList = friend.GetHealthButtonList();
            for (int i = 0; i < healthButtonList.Count; i++) {
                if (healthButtonList[i] != Player.GamepadButton.All) {
                    healthButtonList[i] = Random.Range(0, 2) == 0 ? Player.GamepadButton.X : Player.GamepadButton.Y;
                }
            }
        }
    }
}
