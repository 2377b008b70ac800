/*
 * Spawns a drone that homes directly onto its target each frame at a fixed speed. When launched by
 * an enemy unit, it damages the local player on contact and can be countered. Setup aims and
 * registers the drone, and for enemy sources adds it to GameHandler.counterList. Update steers,
 * moves and tests the distance limit, the target's targetability, the player and walls. After a
 * counter it spins and shrinks backwards for one second before being destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/*
 * Guided drone that follows its target
 * */
public class Object_Guided_Drone : MonoBehaviour, ICounterable, ITargetableObject {

    public static List<Object_Guided_Drone> instanceList;

    private enum State {
        Flying,
        Countered,
    }

    public static void Init_Static() {
        instanceList = new List<Object_Guided_Drone>();
    }

    /// <summary>
    /// Instantiates the drone prefab and runs Setup. No unique id is assigned here.
    /// </summary>
    public static void Spawn(Unit from, ITargetable target) {
        Transform arrowTransform = GameObject.Instantiate(GameHandler.pfObject_Guided_Drone);
        arrowTransform.GetComponent<Object_Guided_Drone>().Setup(from, target);
    }

    Vector3 aimVector;
    Unit from;
    ITargetable target;
    /// <summary>
    /// Drone speed in world units per second, and the per-frame step used for both movement and the
    /// wall ray.
    /// </summary>
    float speed = 80;


    float distanceTravelled = 0f;

    float counteredTimer;
    Vector3 counteredEuler;
    Vector3 counteredScale;

    Damage_Info damageInfo;

    UInt16 uniqueId;

    State state;

    // Setup the drone
    public void Setup(Unit from, ITargetable target) {
        this.from = from;
        this.target = target;
        // Every drone carries this same fixed Damage_Info, whatever unit launched it.
        damageInfo = new Damage_Info(10, 1, 1, 1, 1, 1);

        state = State.Flying;

        // The drone starts 5 units from the launching unit's transform toward the target, rotated
        // to face it.
        Vector3 normalized = (target.GetPosition() - from.transform.position).normalized;
        transform.position = from.transform.position + (normalized * 5f);
        aimVector = normalized;
        float angle = Mathf.Atan2(normalized.y, normalized.x) * 57.29578f;
        transform.localEulerAngles = new Vector3(0, 0, angle);

        transform.Find("Counterable").gameObject.SetActive(false);

        instanceList.Add(this);

        // Only drones from enemy units join the counter list.
        if (from.IsEnemy()) {
            GameHandler.counterList.Add(this);
        }

    }

    // Check for collision
    void Update() {

        switch (state) {
            case State.Flying:

                float distanceFrame = speed * Time.deltaTime;

                // Unlike a guided arrow, the aim snaps fully onto the target every frame, so the
                // drone turns with no limit.
                aimVector = (target.GetPosition() - transform.position);
                aimVector = aimVector.normalized;

                transform.position += aimVector * distanceFrame;
                distanceTravelled += distanceFrame;
                float angle = Mathf.Atan2(aimVector.y, aimVector.x) * 57.29578f;
                transform.localEulerAngles = new Vector3(0, 0, angle);

                // Check Max travelled distance
                if (distanceTravelled >= 500f || !target.CanBeTargeted()) {
                    // The drone ends after 500 units of travel or once the target stops being
                    // targetable.
                    DestroySelf();
                    GameHandler.counterList.Remove(this);
                } else if (from.IsEnemy()) {
                    // Check enemy Player
                    float distanceToPlayer = Vector3.Distance(transform.position, Player.instance.GetPosition());
                    // Only drones from enemy units test the local player, with a hit radius of 5.
                    // Within 40 the counter indicator is shown instead.
                    if (distanceToPlayer < 5f) {
                        // Hit Player
                        Player.instance.Damage(this, damageInfo);
                        DestroySelf();
                        GameHandler.counterList.Remove(this);
                    }
                    transform.Find("Counterable").gameObject.SetActive(distanceToPlayer < GetMaxCounterDistance());
                }

                // Check Walls
                RaycastHit2D raycastHitWall = Physics2D.Raycast(GetPosition() - aimVector * distanceFrame, aimVector, distanceFrame);
                // This ray has no layer mask, so any collider along the frame's step counts as a
                // wall unless it carries a Building.
                if (raycastHitWall.collider != null) {
                    if (raycastHitWall.transform.GetComponent<Building>() == null) {
                        // Hit Wall
                        DestroySelf();
                        GameHandler.counterList.Remove(this);
                    }
                }

                break;
            case State.Countered:
                // The countered animation matches the arrow's: 20 units per second backwards, 1080
                // degrees per second of spin, scale decaying each frame, and destruction after one
                // second.
                transform.position += aimVector * 20f * Time.deltaTime;
                counteredEuler.z += 1080f * Time.deltaTime;
                transform.localEulerAngles = counteredEuler;
                counteredScale -= counteredScale * Time.deltaTime;
                transform.localScale = counteredScale;
                counteredTimer += Time.deltaTime;
                if (counteredTimer >= 1f) {
                    DestroySelf();
                }
                break;
        }
    }

    // Destroy Self
    void DestroySelf() {
        instanceList.Remove(this);
        Destroy(gameObject);
    }

    public void SetUniqueId(UInt16 uniqueId) {
        this.uniqueId = uniqueId;
    }

    public UInt16 GetUniqueId() {
        return uniqueId;
    }

    // Counterable
    public bool IsDead() {
        return false;   // will never do
    }
    public bool CanBeCountered() {
        return state != State.Countered;
    }
    /// <summary>
    /// Reverses the aim for the countered drift and captures the current rotation and scale as the
    /// animation's starting point. It also drops the drone from the counter list.
    /// </summary>
    public void GetCountered() {
        state = State.Countered;
        aimVector *= -1;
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
    public int GetCounterPriority() {
        // Returns 50, compared with 20 for arrows and 15 for bolts.
        return 50;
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

}
