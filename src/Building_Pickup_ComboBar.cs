/*
 * Pickup that cannot be damaged or targeted and pulses in scale until GetPickedUp stops the pulse
 * and demolishes it.
 */
using UnityEngine;

public class Building_Pickup_ComboBar : Building {

    private FunctionPeriodic functionPeriodic;

    public override void Setup(bool m_isEnemy) {
        base.Setup(m_isEnemy);
        type = Building.Type.Pickup_ComboBar;
        Vector3 scale = transform.localScale;
        // Every 2 seconds the pickup shrinks from 1.5 to 0.6 over 1 second, then after a 1-second
        // delay grows back to 1.5, so one cycle fills the period; the captured scale keeps its z
        // value.
        functionPeriodic = FunctionPeriodic.NewFunc(() => {
            LeanTween.value(this.gameObject, f => {
                scale.x = f; scale.y = f;
                transform.localScale = scale;
            }, 1.5f, 0.6f, 1f);
            LeanTween.value(this.gameObject, f => {
                scale.x = f; scale.y = f;
                transform.localScale = scale;
            }, 0.6f, 1.5f, 1.0f).setDelay(1f);
        }, null, 2f);
    }

    public override float GetSize() {
        return 5f;
    }

    public override int GetPriority() {
        return 50;
    }

    public void GetPickedUp() {
        // The periodic function is stopped first so that no new tween starts on the demolished
        // object.
        functionPeriodic.destroySelf();
        Demolish();
    }

    public override bool CanBeDamagedBy(ITargetableObject attacker) {
        return false;
    }

    public override bool CanBeDamagedBy(ITargetable attacker) {
        return false;
    }

    public override bool CanBeTargeted() {
        return false;
    }

    public override bool CanBeTargetedByPlayer() {
        return false;
    }

    public override void Damage(ITargetable target, Damage_Info damageInfo) { }

    public override void Damage(ITargetableObject targetObject, Damage_Info damageInfo) { }
}
