/*
 * A defensive building that, while alive and not jammed, keeps or looks for a target on the
 * opposing side and spawns turret projectiles at it on a fire-rate timer. Setup reads its stats
 * from GameHandler.overmapNode, cutting health to half and range to 70%, then chooses the enemy or
 * friendly sprite and calls Building.Setup. UpdateVisualHealth steps the sprite through damaged
 * stages, and StartJamming and StopJamming switch Update off and on.
 */
using UnityEngine;

public class Building_Tower : Building, IJammable {

    private ITargetable target;
    private float fireRate;
    private float attackDistance;
    private bool playerIsJamming;
    private float grabNewTargetTimer;
    private float attackTimer;

    protected override void Awake() {
        base.Awake();

        // Identical to turret
        this.damageInfo = new Damage_Info(20, 1, 1, 1, 1, 1);
    }

    public override void Setup(bool m_isEnemy) {
        target = null;

        // Setup target acquisition and target fire rate
        if (m_isEnemy) {
            // Enemy
            fireRate = 0.65f;
        } else {
            // Ally
            fireRate = 0.65f;
        }
        fireRate = GameHandler.overmapNode.GetCapturePointTurretFireRate();
        
        playerIsJamming = false;

        // Half the node health, rounded: 150 gives 75.
        healthMax = Mathf.RoundToInt(GameHandler.overmapNode.GetCapturePointTurretHealth() * 1f/2f);
        // 70% of the node range, rounded to a whole number, so 100 gives 70.
        attackDistance = Mathf.RoundToInt(GameHandler.overmapNode.GetCapturePointTurretAttackDistance() * 0.7f);
        SetMaxAttackerCount(GameHandler.overmapNode.GetCapturePointTurretMaxAttackerCount());
        
        transform.Find("Sprite").GetComponent<SpriteRenderer>().sprite = m_isEnemy ? SpriteHolder.instance.s_TurretEnemy_1 : SpriteHolder.instance.s_TurretFriendly_1;

        base.Setup(m_isEnemy);
    }

    protected override void UpdateVisualHealth() {
        base.UpdateVisualHealth();

        float healthPercent = (float)health / (float)healthMax;
        // The checks run in order and a later match overwrites the sprite, so 25% ends on stage 3;
        // above 70% the current sprite is left alone.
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
        // Jamming leaves target and timers untouched, so a shot that came due while jammed fires
        // on the first frame after StopJamming if the target is still valid.
        if (dead || playerIsJamming) return;

        // Acquisition uses attackDistance but release needs attackDistance + 10, so a target found
        // at 70 is kept until it passes 80.
        if (target != null && IsTargetDeadOrTooFar(target)) {
            target = null;
        }

        if (Time.time >= grabNewTargetTimer) {
            // A valid non-player target skips the search, so the 0.2 s throttle only applies while
            // searching or while holding the player.
            if (target == null || target.IsPlayer()) {
                // If no target or target is player, find new target
                if (IsEnemy()) {
                    target = Unit.GetFriendlyTargetPrioritizeUnits(transform.position, attackDistance, null);
                } else {
                    target = Unit.GetEnemyTarget(transform.position, attackDistance, null, false, null);
                }
                grabNewTargetTimer = Time.time + .2f;
            }
        }

        // Attack target when his time is up
        if (Time.time >= attackTimer && target != null) {
            // The next shot is timed from this one: with fireRate 0.65, a shot at 10.0 allows the
            // next at 10.65 or on the first frame after.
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
