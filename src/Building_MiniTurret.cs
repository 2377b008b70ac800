/*
 * Turret that keeps at most three instances alive, looks for a new target at most every 0.2
 * seconds and fires a projectile at its target every 1.5 seconds. Targets are searched within 120
 * units but kept until they are farther than 130, so a target near the edge is not dropped and
 * picked up again repeatedly. Init_Static must run before any turret wakes.
 */
using System.Collections.Generic;
using UnityEngine;

/*
 * Mini Turret fires on enemies in range
 * */
public class Building_MiniTurret : Building {

    public static List<Building_MiniTurret> miniTurretsInstanceList;
    public static void Init_Static() {
        miniTurretsInstanceList = new List<Building_MiniTurret>();
    }

    private ITargetable target;
    private float grabNewTargetTimer;
    private float attackTimer;

    protected override void Awake() {
        miniTurretsInstanceList.Add(this);
        base.Awake();
        damageInfo = new Damage_Info(20, 1, 1, 1, 1, 1);
    }

    public override void Setup(bool m_isEnemy) {
        target = null;
        healthMax = 10;
        base.Setup(m_isEnemy);
    }

    public override float GetSize() {
        return 8f;
    }

    public override int GetPriority() {
        return 90;
    }

    /// <summary>
    /// Leaving the list first keeps the three-turret cap count accurate.
    /// </summary>
    protected override void DamagedToDeath() {
        miniTurretsInstanceList.Remove(this);
        Demolish();
    }

    protected override void Update() {
        if (dead) {
            return;
        }

        // Target Preservation - Target out of range, attempt to target another
        if (target != null && IsTargetDeadOrTooFar(target)) {
            target = null;
        }

        if (Time.time >= grabNewTargetTimer) {
            // A target is replaced when there is none or when it is the player, so a player target
            // is searched again on every retarget tick.
            if (target == null || target.IsPlayer()) {
            if (IsEnemy()) {
                target = Unit.GetFriendlyTargetPrioritizeUnits(transform.position, 120f);
            } else {
                target = Unit.GetEnemyTarget(transform.position, 120f);
            }
            grabNewTargetTimer = Time.time + 0.2f;
        }
        }

        if (Time.time >= attackTimer) {
            if (target != null) {
                // The timer only advances when a shot is fired, so an idle turret shoots as soon
                // as it gains a target.
                attackTimer = Time.time + 1.5f;
                Object_MiniTurretProjectile.Spawn(this, target, true);
            }
        }
    }

    protected bool IsTargetDeadOrTooFar(ITargetable target) {
        return target == null || target.IsDead() || !target.CanBeTargeted() || Vector3.Distance(target.GetPosition(), GetPosition()) > 130f;
    }

    public static void Spawn(ITargetable spawner) {
        // When three turrets exist, the oldest one at index 0 is destroyed before the new one is
        // created.
        if (miniTurretsInstanceList.Count >= 3) {
            miniTurretsInstanceList[0].DamagedToDeath();
        }

        Transform buildingTransform = Instantiate(GameHandler.pfBuilding_MiniTurret, spawner.GetPosition(), Quaternion.identity);
        Building_MiniTurret miniTurret = buildingTransform.GetComponent<Building_MiniTurret>();
        miniTurret.Setup(spawner.IsEnemy());
    }
}
