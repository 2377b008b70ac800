/*
 * A straight-line energy bolt leaves the caster, damages each living unit within a radius of it as
 * it flies, and ends when it strikes an enemy building, reaches its maximum distance or reaches
 * its hit count. Only one bolt exists at a time: the constructor destroys any live one before
 * taking the static slot. Update_Static advances it each frame, and Init_Static empties the slot.
 * Distance, size, hit count and building damage come from the float array that ComboInfo returns
 * for Player.Combo.Bolt.
 */
using System.Collections.Generic;
using UnityEngine;

/*
 * Releases a bolt of energy that tries to home in on a specific target, can hit a given amount of targets then explodes
**/
public class Combo_Bolt {

    /// <summary>
    /// Holds the live bolt, or null when none exists; IsActive and Update_Static both test this.
    /// </summary>
    public static Combo_Bolt instance;

    public delegate void DelOnTargetKilled(Combo_Bolt comboBolt, ITargetable target);
    public delegate void DelOnTargetDamaged(Combo_Bolt comboBolt, ITargetable target);

    /// <summary>
    /// Read by index: 0 is the maximum distance, 1 the size, 2 the hit count and 3 the building
    /// damage, with the last two truncated to int.
    /// </summary>
    private float[] effects;

    private Transform transform;
    private Vector3 dir;
    private float speed;
    private float maxDistance;
    private float distanceTravelled;
    private int targetsHit;
    private int maxTargetsHit;
    private Vector3 scale;
    private float boltSize;
    private float maxSpeed;
    private int buildingDamage;
    private Damage_Info damageInfo;
    private ITargetable from;

    public DelOnTargetKilled OnTargetKilled;
    public DelOnTargetDamaged OnTargetDamaged;

    /// <summary>
    /// Building the bolt spawns its prefab and replaces any bolt already flying, so a second cast
    /// cuts the first one short.
    /// </summary>
    public Combo_Bolt(ITargetable from, Vector3 dir, ComboInfo comboInfo) {
        if (instance != null) {
            instance.DestroySelf();
        }
        instance = this;

        // A zero direction would normalize to zero and leave the bolt standing still, so it falls
        // back to +x.
        if (dir == Vector3.zero) {
            dir.x = 1f;
        }
        this.dir = dir.normalized;
        this.from = from;

        effects = comboInfo.GetEffect(Player.Combo.Bolt) as float[];
        maxDistance = effects[0];
        boltSize = effects[1];
        maxTargetsHit = (int) effects[2];
        buildingDamage = (int) effects[3];
        damageInfo = new Damage_Info(DamageType.Normal, ActionType.Damage, null, AttackType.Combo, 1, buildingDamage);

        targetsHit = 0;

        // Speed grows with size: a size of 1 gives 200 units per second, and a size of 0.5 gives
        // 100.
        maxSpeed = 200f * boltSize;
        speed = maxSpeed;
        distanceTravelled = 0;

        transform = GameObject.Instantiate(SpriteHolder.instance.t_pfCombo_Bolt).transform;
        // The bolt appears 10 units in front of the caster along its direction.
        transform.position = from.GetPosition() + this.dir * 10f;

        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        transform.localEulerAngles = new Vector3(0f, 0f, angle);

        scale = new Vector3(1f, 1f) * boltSize;
        transform.localScale = scale;
    }

    public static bool IsActive() {
        return instance != null;
    }

    private void Update() {
        transform.position += dir * speed * Time.deltaTime;
        distanceTravelled += speed * Time.deltaTime;

        // Shrink the bolt when reaching the end of its range
        float distanceTravelledNormalized = distanceTravelled / maxDistance;
        if (distanceTravelledNormalized >= .9f) {
            // Over the last tenth of the range the scale falls linearly to zero: at 95% of
            // maxDistance it is (0.05 / 0.1), or half of boltSize, and at 100% it is 0.
            scale.x = boltSize - boltSize * (distanceTravelledNormalized - .9f) / .1f;
            scale.y = boltSize - boltSize * (distanceTravelledNormalized - .9f) / .1f;
            transform.localScale = scale;
        } else {
        }

        // Decelerate the bolt first
        if (distanceTravelledNormalized >= .7f) {
            // From 70% of the range the speed falls linearly to 5% of maxSpeed: at 85% it is
            // maxSpeed − 0.5 × 0.95 × maxSpeed, which is 0.525 × maxSpeed.
            speed = maxSpeed - ((distanceTravelledNormalized - .7f) / .3f) * (maxSpeed * .95f);
        } else {
            speed = maxSpeed;
        }

        // Check for colliders
        List<ITargetable> l_unitTargetList = Unit.GetUnitsInsideAoeArea(transform.position, 10f + 10f * boltSize, true);
        // The hit radius is 10 + 10 × boltSize, so 20 units at a size of 1; units already dead are
        // passed over.
        foreach (ITargetable unitTarget in l_unitTargetList) {
            if (unitTarget.IsDead()) {
                continue;
            }

            targetsHit++;
            int testPopInt = 5;
            List<Player.GamepadButton> unitTargetHealthButtonList = unitTarget.GetHealthButtonList();
            if (unitTargetHealthButtonList != null) {
                testPopInt = unitTargetHealthButtonList.Count;
            }

            // Units hit by the bolt leave no static dead body.
            if (unitTarget is Unit) {
                (unitTarget as Unit).SetSpawnStaticDeadBody(false);
            }

            // Damage
            unitTarget.DamagePlayerCombo(Player.Combo.Bolt);

            if (OnTargetDamaged != null) OnTargetDamaged(this, unitTarget);

            // The kill is counted and OnTargetKilled fires only when this damage left the target
            // dead, after OnTargetDamaged has already fired.
            if (unitTarget.IsDead()) {
                GameState_Stats.AddStats(GameState_Stats.Type.ComboKills);
                if (OnTargetKilled != null) OnTargetKilled(this, unitTarget);
            }
        }
        // Set when the bolt strikes a building, which ends the bolt.
        bool isDead = false;

        List<Building> buildingList = Building.instanceList;
        // Only living, non-neutral enemy buildings that the caster can damage are considered. The
        // first one within the hit radius takes damageInfo and stops the loop, so a bolt damages
        // at most one building.
        foreach (Building building in buildingList) {
            
            if (building.IsNeutral()) {
                continue;
            }

            if (building.IsDead() || !building.IsEnemy()) {
                continue;
            }

            if (Vector3.Distance(transform.position, building.GetPosition()) < 10f + 10f * boltSize) {
                if (!building.CanBeDamagedBy(from)) {
                    continue;
                }
                // Damage

                building.Damage(from, damageInfo);
                isDead = true;
                break;
            }
        }

        // Three things end the bolt: striking a building, reaching maxDistance or reaching
        // maxTargetsHit.
        if (isDead || distanceTravelled >= maxDistance) {
            DestroySelf();
        }
        else if (targetsHit >= maxTargetsHit) {
            DestroySelf();
        }
    }

    /// <summary>
    /// Destroys the sprite object and empties the static slot, so Update_Static stops calling this
    /// bolt.
    /// </summary>
    private void DestroySelf() {
        GameObject.Destroy(transform.gameObject);
        instance = null;
    }

    /// <summary>
    /// Empties the slot without destroying any object.
    /// </summary>
    public static void Init_Static() {
        instance = null;
    }

    public static void Update_Static() {
        if (instance != null) {
            instance.Update();
        }
    }

}
