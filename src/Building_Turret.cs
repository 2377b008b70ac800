/*
 * Full-strength counterpart of the tower. While alive and not jammed, it keeps or looks for an
 * opposing target and spawns turret projectiles at it every fireRate seconds. Each instance
 * registers itself in a static list during Awake, so Init_Static must have created that list
 * before any turret is instantiated. Setup takes health and range unscaled from
 * GameHandler.overmapNode, sets the attacker offset and sprite, and then defers to Building.Setup.
 */
using System.Collections.Generic;
using UnityEngine;

/*
 * Turret handler
 * Holds turrets enemy and ally
 * Targets
**/
public class Building_Turret : Building, IJammable {

    /// <summary>
    /// Shared by all turrets; it stays null until Init_Static runs.
    /// </summary>
    public static List<Building_Turret> turretsInstanceList;



    private ITargetable target;
    private float fireRate;
    private float attackDistance;
    private bool playerIsJamming;
    private float grabNewTargetTimer;
    private float attackTimer;

    public static void Init_Static() {
        turretsInstanceList = new List<Building_Turret>();
    }

    protected override void Awake() {
        // Added before base.Awake runs; if the list is still null, this throws a
        // NullReferenceException.
        turretsInstanceList.Add(this);
        base.Awake();
        this.damageInfo = new Damage_Info(20, 1, 1, 1, 1, 1);
    }

    public override void Setup(bool m_isEnemy) {
        target = null;

        // Setup target acquisition and target fire rate
        if (m_isEnemy) {
            // Enemy
            fireRate = 0.5f;
        } else {
            // Ally
            fireRate = 0.75f;
        }
        fireRate = GameHandler.overmapNode.GetCapturePointTurretFireRate();

        playerIsJamming = false;

        healthMax = GameHandler.overmapNode.GetCapturePointTurretHealth();
        attackDistance = GameHandler.overmapNode.GetCapturePointTurretAttackDistance();
        SetMaxAttackerCount(GameHandler.overmapNode.GetCapturePointTurretMaxAttackerCount());


        transform.Find("Sprite").GetComponent<SpriteRenderer>().sprite = m_isEnemy ? SpriteHolder.instance.s_TurretEnemy_1 : SpriteHolder.instance.s_TurretFriendly_1;

        attackerPositionOffset = new Vector3(0, 12f);

        base.Setup(m_isEnemy);
    }

    protected override void UpdateVisualHealth() {
        base.UpdateVisualHealth();

        // A later match overwrites an earlier one: 50% gives stage 2, 20% gives stage 3 and 0%
        // gives stage 4.
        float healthPercent = (float)health / (float)healthMax;
        if (healthPercent <= 0.7f) {
            transform.Find("Sprite").GetComponent<SpriteRenderer>().sprite = m_isEnemy ? SpriteHolder.instance.s_TurretEnemy_2 : SpriteHolder.instance.s_TurretFriendly_2;
        }
        if (healthPercent <= 0.3f) {
            transform.Find("Sprite").GetComponent<SpriteRenderer>().sprite = m_isEnemy ? SpriteHolder.instance.s_TurretEnemy_3 : SpriteHolder.instance.s_TurretFriendly_3;
        }
        if (healthPercent <= 0f) {
            transform.Find("Sprite").GetComponent<SpriteRenderer>().sprite = m_isEnemy ? SpriteHolder.instance.s_TurretEnemy_4 : SpriteHolder.instance.s_TurretFriendly_4;
        }
    }
    protected override void SetVisualDead() {
        transform.Find("Sprite").GetComponent<SpriteRenderer>().sprite = m_isEnemy ? SpriteHolder.instance.s_TurretEnemy_4 : SpriteHolder.instance.s_TurretFriendly_4;
    }

    protected override void DestroySelf() {
        base.DestroySelf();
        // The wreck stays in the scene, but without its collider it drops out of 2D physics
        // queries.
        transform.GetComponent<BoxCollider2D>().enabled = false;
    }

    public void SetFireRate(float fireRate) {
        this.fireRate = fireRate;
    } 

    public override float GetSize() {
        return 10f;
    }

    public override int GetPriority() {
        return 90;
    }


    // Look for a new target every 0.2 seconds when there is none or it is the player
    // Attack every this.fireRate seconds
    protected override void Update() {
        // While jammed nothing advances; because the target is kept and attackTimer may be
        // overdue, a shot can fire on the first frame after jamming stops.
        if (dead || playerIsJamming) return;

        // Release range is attackDistance + 10 against an acquisition range of attackDistance, so
        // a target near the edge is not dropped and reacquired every frame.
        if (target != null && IsTargetDeadOrTooFar(target)) {
            target = null;
        }

        if (Time.time >= grabNewTargetTimer) {
            if (target == null || target.IsPlayer()) {
                // If no target or target is player, find new target
                if (IsEnemy()) {
                    target = Unit.GetFriendlyTargetPrioritizeUnits(transform.position, attackDistance, null);
                } else {
                    target = Unit.GetEnemyTarget(transform.position, attackDistance, null, false, null);
                }
                // This deadline is only reset when a search runs; while a non-player target is
                // held it lapses, so a search happens on the frame the target is dropped.
                grabNewTargetTimer = Time.time + .2f;
            }
        }

        // Attack target when his time is up
        if (Time.time >= attackTimer && target != null) {
            // The next shot comes fireRate after this one: with 0.75, a shot at 4.0 allows the
            // next at 4.75 at the earliest.
            attackTimer = Time.time + fireRate;
            Object_TurretProjectile.Spawn(this, target, true);
        }
    }

    protected bool IsTargetDeadOrTooFar(ITargetable target) {
        return target == null ||
            target.IsDead() ||
            Vector3.Distance(target.GetPosition(), GetPosition()) > attackDistance + 10f;
    }







    public void StartJamming() {
        playerIsJamming = true;
    }

    public void StopJamming() {
        playerIsJamming = false;
    }

}
