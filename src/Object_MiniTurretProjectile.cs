/*
 * Moves a straight-flying shot fired by a mini turret and resolves its hit, expiry or counter.
 * Setup fixes the direction once, either at the target's current position or at where the target
 * should be when the shot arrives. It registers the shot in instanceList, and also in
 * GameHandler.counterList when the turret is an enemy. Update then steps it each frame until it
 * strikes the player or an opposing unit, travels 300 units, or finishes the one-second counter
 * animation. Init_Static must run before any Spawn, since Setup adds to instanceList.
 */
using UnityEngine;
using System.Collections.Generic;

public class Object_MiniTurretProjectile : MonoBehaviour, ICounterable, ITargetableObject {

    /// <summary>
    /// Every live shot, added in Setup and removed in DestroySelf; null until Init_Static creates
    /// it.
    /// </summary>
    public static List<Object_MiniTurretProjectile> instanceList;

    private enum State {
        Flying,
        Countered,
    }
    /// <summary>
    /// Units per second while flying; Setup also uses it to estimate flight time when leading a
    /// target.
    /// </summary>
    private float speed = 90f;
    
    private Vector3 aimVector;
    private Building_MiniTurret from;
    private ITargetable target;
    private float distanceTravelled;
    private float counteredTimer;
    private Vector3 counteredEuler;
    private Vector3 counteredScale;
    
    private ushort uniqueId;
    private State state;

    public static void Init_Static() {
        instanceList = new List<Object_MiniTurretProjectile>();
    }

    public void Setup(Building_MiniTurret from, ITargetable target, bool leadTarget) {
        this.from = from;
        this.target = target;
        state = State.Flying;
        Vector3 aimVector;
        if (leadTarget) {
            //Lead target
            float dist = Vector3.Distance(target.GetPosition(), from.GetPosition());
            // Flight time comes from the straight distance at firing, e.g. 45 units at 90 per
            // second gives 0.5 s. The target's move vector, scaled by its speed over that time,
            // shifts the aim point.
            float time = dist / speed;
            Vector3 projVelocity = target.GetMoveVector() * (target.GetMoveSpeed() * time);
            Vector3 shootTarget = target.GetPosition() + projVelocity;
            
            aimVector = shootTarget - from.transform.position;
        } else {
            aimVector = target.GetPosition() - from.transform.position;
        }
        // Normalised so each frame moves exactly speed times deltaTime along it.
        aimVector = aimVector.normalized;
        // Starts 5 units out along the aim direction, not at the turret's centre.
        transform.position = from.transform.position + aimVector * 5f;
        this.aimVector = aimVector;
        // Converts the direction to a z rotation in degrees, e.g. aim (0,1) gives atan2(1,0) =
        // 90°, so the sprite faces its travel.
        float angle = Mathf.Atan2(aimVector.y, aimVector.x) * 180f / Mathf.PI;
        transform.localEulerAngles = new Vector3(0, 0, angle);
        // The counter marker stays hidden until Update finds the player within counter range.
        transform.Find("Counterable").gameObject.SetActive(false);
        instanceList.Add(this);
        // Only shots from enemy turrets are offered to the player for countering.
        if (from.IsEnemy()) {
            GameHandler.counterList.Add(this);
        }
    }

    void Update() {
        switch (state) {
        case State.Flying:
            float moveAmount = speed * Time.deltaTime;
            transform.position += aimVector * moveAmount;
            distanceTravelled += moveAmount;
            // Range cap of 300 units, about 3.3 seconds of flight at 90 per second.
            if (distanceTravelled >= 300f) {
                DestroySelf();
                GameHandler.counterList.Remove(this);
                return;
            }
            if (from.IsEnemy()) {
                //Enemy, find player
                float distToPlayer = Vector3.Distance(transform.position, Player.instance.GetPosition());
                // Hit radius is 5 units. A hit damages the player with the turret's damage info,
                // stuns the player and ends the shot.
                if (distToPlayer < 5f && Player.instance.CanBeDamagedBy(this)) {
                    Player.instance.Damage(this, from.damageInfo);
                    Player.instance.GetStunned();
                    DestroySelf();
                    GameHandler.counterList.Remove(this);
                    return;
                }
                // Set every frame, so the marker shows only while the player is under
                // GetMaxCounterDistance (40).
                transform.Find("Counterable").gameObject.SetActive(distToPlayer < GetMaxCounterDistance());
            }
            // The opposing side's unit list. The first unit within 5 units that accepts damage
            // takes the hit, and the loop stops, so one shot damages at most one unit.
            List<Unit> units;
            if (from.IsEnemy()) {
                units = Unit.friendlyList;
            } else {
                units = Unit.enemyList;
            }
            foreach (ITargetable unitTarget in units) {
                if (!unitTarget.CanBeDamagedBy(this)) continue;
                if (Vector3.Distance(transform.position, unitTarget.GetPosition()) < 5f) {
                    unitTarget.Damage(this, from.damageInfo);
                    DestroySelf();
                    GameHandler.counterList.Remove(this);
                    break;
                }
            }
            break;
        case State.Countered:
            //Countered!
            transform.position += aimVector * 20f * Time.deltaTime;
            counteredEuler.z += 1080f * Time.deltaTime;
            transform.localEulerAngles = counteredEuler;
            counteredScale -= counteredScale * Time.deltaTime;
            transform.localScale = counteredScale;
            counteredTimer += Time.deltaTime;
            // After one second the shot is removed; GetCountered already took it out of
            // counterList.
            if (counteredTimer >= 1f) {
                //Spell has been reversed!
                DestroySelf();
                return;
            }
            break;
        }
    }

    /// <summary>
    /// Removes the shot from instanceList only; call sites remove it from counterList themselves.
    /// </summary>
    private void DestroySelf() {
        instanceList.Remove(this);
        Destroy(gameObject);
    }

    public void SetUniqueId(ushort uniqueId) {
        this.uniqueId = uniqueId;
    }

    public ushort GetUniqueId() {
        return uniqueId;
    }

    /* BEGIN: ICounterable */
    public bool IsDead() {
        return false;
    }

    public bool CanBeCountered() {
        // Becomes false once countered, so a shot reacts to being countered only once.
        return state != State.Countered;
    }

    /// <summary>
    /// Reverses the direction and records the current rotation and scale, so the Countered branch
    /// of Update animates from them.
    /// </summary>
    public void GetCountered() {
        state = State.Countered;
        aimVector *= -1f;
        counteredEuler = transform.localEulerAngles;
        counteredScale = transform.localScale;
        GameHandler.counterList.Remove(this);
        transform.Find("Counterable").gameObject.SetActive(false);
    }

    public Vector3 GetPosition() {
        return transform.position;
    }

    public float GetMaxCounterDistance() {
        return 40f;
    }

    /// <summary>
    /// A fixed value; the stun rock returns 100 and the trap 15.
    /// </summary>
    public int GetCounterPriority() {
        return 25;
    }

    public bool IsEnemy() {
        return from.IsEnemy();
    }

    public bool IsFromEnemy() {
        return from.IsEnemy();
    }

    public bool IsFromPlayer() {
        return false;
    }
    /* END: ICounterable */

    
    //////                     ///////
    /* BEGIN: STATIC FUNCTIONS */
    //////                     ///////

    public static void Spawn(Building_MiniTurret from, ITargetable target, bool leadTarget) {
        // Instantiates the prefab and configures it at once; the new shot is not returned.
        Transform trans = ((Transform)Object.Instantiate(GameHandler.pfObject_MiniTurretProjectile)).transform;
        trans.GetComponent<Object_MiniTurretProjectile>().Setup(from, target, leadTarget);
    }
    /* END: STATIC FUNCTIONS */
}
