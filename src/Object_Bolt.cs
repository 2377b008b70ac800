/*
 * Sends a bolt in a fixed direction that damages opposing units it passes through, up to a maximum
 * number of distinct targets. Setup positions, scales and registers it. Bolts aimed at enemies are
 * tinted, while all others join GameHandler.counterList and can be countered. Each Update moves
 * the bolt and eases its speed and size down near the end of its range. It then damages at most
 * one new unit and destroys the bolt once the range or target limit is reached. A countered bolt
 * is destroyed on its next Update.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/*
 * Bolt object that travels in a direction and damages targets along its path
 * */
public class Object_Bolt : MonoBehaviour, ICounterable, ITargetableObject {

    /// <summary>
    /// Live bolts. Setup adds each one and DestroySelf removes it, and Init_Static must run first.
    /// </summary>
    public static List<Object_Bolt> instanceList;

    private UInt16 uniqueId;

    ITargetable from;

    /// <summary>
    /// This flag, not the source, picks which side is hit, and it decides whether the bolt can be
    /// countered.
    /// </summary>
    bool damageTeamIsEnemy;
    Damage_Info damageInfo;

    float distanceTravelled;
    float maxDistance;
    /// <summary>
    /// Units already damaged by this bolt, so passing through a unit over several frames damages it
    /// only once.
    /// </summary>
    List<ITargetable> targetsHitList;
    int maximumTargets;

    float size;
    Vector3 dir;
    float speed;
    float maxSpeed;

    float boltSize;
    Vector3 scale;

    State state;

    enum State {
        Idle,
        Countered,
    }

    public static void Init_Static() {
        instanceList = new List<Object_Bolt>();
    }

    private void Awake() {
        state = State.Idle;
    }

    /// <summary>
    /// Sets the bolt's position, direction, size and range from the arguments. dir is used as
    /// given, so its length scales the speed. Speed and hit radius both scale with size.
    /// </summary>
    public void Setup(ITargetable from, Damage_Info damageInfo, bool damageTeamIsEnemy, Vector3 position, Vector3 dir, float range, float size, int maximumTargets) {
        instanceList.Add(this);
        this.from = from;
        this.damageInfo = damageInfo;
        this.damageTeamIsEnemy = damageTeamIsEnemy;
        state = State.Idle;

        transform.position = position;
        this.dir = dir;
        float angle = Mathf.Atan2(dir.y, dir.x) * 57.29578f;
        transform.localEulerAngles = new Vector3(0, 0, angle);
        boltSize = 1f * size;
        scale = new Vector3(boltSize, boltSize);
        transform.localScale = scale;
        this.size = size;
        distanceTravelled = 0f;
        targetsHitList = new List<ITargetable>();

        maxDistance = range;
        // Example: size 1.5 gives a top speed of 150 and an AoE radius of 15 in Update.
        maxSpeed = 100f * size;
        speed = maxSpeed;
        this.maximumTargets = maximumTargets;
        // Only bolts that do not target enemies join the counter list. Enemy-targeting bolts get a
        // light green tint instead.
        if (!damageTeamIsEnemy) {
            GameHandler.counterList.Add(this);
        } else {
            transform.Find("Sprite").GetComponent<SpriteRenderer>().color = new Color(0.7f, 1f, 0.7f);
        }
        transform.Find("Counterable").gameObject.SetActive(false);
    }

    public void SetUniqueId(UInt16 uniqueId) {
        this.uniqueId = uniqueId;
    }
    public UInt16 GetUniqueId() {
        return uniqueId;
    }
    public ITargetable GetFrom() {
        return from;
    }

    public Damage_Info GetDamageInfo() {
        return damageInfo;
    }

    // Check for collision
    void Update() {

        switch (state) {
            case State.Idle:

                transform.position += dir * speed * Time.deltaTime;

                distanceTravelled += speed * Time.deltaTime;
                float normalizedDistance = distanceTravelled / (maxDistance);
                // Past 90% of the range, the scale shrinks linearly to zero at 100%. Example: at
                // 0.95 it is boltSize minus half of boltSize, which is half size.
                if (normalizedDistance >= 0.9f) {
                    scale.x = boltSize - ((boltSize) * (normalizedDistance - 0.9f) / 0.1f);
                    scale.y = boltSize - ((boltSize) * (normalizedDistance - 0.9f) / 0.1f);
                    transform.localScale = scale;
                }
                // Past 70% of the range, speed falls linearly to 5% of max at 100%. Example:
                // maxSpeed 100 at 0.85 gives 100 - (0.15 / 0.3) * 95 = 52.5.
                if (normalizedDistance >= 0.7f) {
                    speed = maxSpeed - (((normalizedDistance - 0.7f) / 0.3f) * (maxSpeed * 0.95f));
                } else {
                    speed = maxSpeed;
                }

                // The counter indicator is shown only for counterable bolts within 40 of the local
                // player.
                if (!damageTeamIsEnemy) {
                    // Can Counter
                    float distanceToPlayer = Vector3.Distance(transform.position, Player.instance.GetPosition());
                    if (distanceToPlayer < GetMaxCounterDistance()) {
                        transform.Find("Counterable").gameObject.SetActive(true);
                    } else {
                        transform.Find("Counterable").gameObject.SetActive(false);
                    }
                }

                // Check enemies hit
                List<ITargetable> hitList = Unit.GetUnitsInsideAoeArea(transform.position, 10f * size, damageTeamIsEnemy);
                // The break means at most one new unit is damaged per frame, even when several are
                // inside the radius.
                foreach (ITargetable targetable in hitList) {
                    if (targetsHitList.IndexOf(targetable) != -1) continue; // Target already hit
                    if (!targetable.CanBeDamagedBy(this)) continue;    // Filter Unit by buff invincibility, etc.
                    targetable.Damage(this, damageInfo);
                    targetsHitList.Add(targetable);
                    break;
                }

                // Range is checked before the target limit. Either one ends the bolt, and the
                // target-limit check counts the hit made this frame.
                if (distanceTravelled >= maxDistance) {
                    DestroySelf();
                } else if (targetsHitList.Count >= maximumTargets) {
                    DestroySelf();
                }

                break;
            // A countered bolt has no animation. It is simply destroyed on the next frame.
            case State.Countered:
                DestroySelf();
                break;
        }
    }

    // Destroy Self
    void DestroySelf() {
        // Unlike the other projectiles, this DestroySelf also clears the counter-list entry
        // itself.
        instanceList.Remove(this);
        Destroy(gameObject);
        GameHandler.counterList.Remove(this);
    }

    // Counterable
    public bool IsDead() {
        return false;   // will never do
    }
    public bool CanBeCountered() {
        return state != State.Countered;
    }
    /// <summary>
    /// Switches to the Countered state so the next Update destroys the bolt, and removes it from
    /// the counter list at once.
    /// </summary>
    public void GetCountered() {
        state = State.Countered;
        GameHandler.counterList.Remove(this);
        transform.Find("Counterable").gameObject.SetActive(false);
    }
    public Vector3 GetPosition() {
        return transform.position;
    }
    public float GetMaxCounterDistance() {
        return 40f;
    }
    public int GetCounterPriority() {
        return 15;
    }
    public bool IsEnemy() {
        return from.IsEnemy();
    }
    public bool IsFromEnemy() {
        return IsEnemy();
    }
    public bool IsFromPlayer() {
        return false;
    }

    /// <summary>
    /// Instantiates the bolt prefab and runs Setup with all arguments, then returns the component.
    /// </summary>
    public static Object_Bolt Spawn(ITargetable from, Damage_Info damageInfo, bool damageTeamIsEnemy, Vector3 position, Vector3 dir, float range, float size, int maximumTargets) {
        Transform arrowTransform = GameObject.Instantiate(SpriteHolder.instance.t_pfObject_Bolt);
        arrowTransform.GetComponent<Object_Bolt>().Setup(from, damageInfo, damageTeamIsEnemy, position, dir, range, size, maximumTargets);
        return arrowTransform.GetComponent<Object_Bolt>();
    }

}
