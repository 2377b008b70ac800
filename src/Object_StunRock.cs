/*
 * Drives a spinning rock thrown by a unit at a target. The rock stuns, knocks back and damages the
 * first opposing thing it reaches, and it can be countered and sent back. Spawn instantiates the
 * prefab and runs Setup, which assigns a fresh unique id, the aim and the list registrations.
 * Spawn then sends the spawn to other players through a server-only network message. Each frame,
 * Update moves the rock and checks, in order, the local player, remote players, opposing units,
 * heroes and buildings. It then raycasts the path for obstacles and shields. GetCountered reverses
 * the rock and broadcasts the counter by unique id.
 */
using UnityEngine;
using System.Collections.Generic;
using myNameSpace;

public class Object_StunRock : MonoBehaviour, ICounterable, ITargetableObject {

    /// <summary>
    /// All live rocks; Init_Static must create the list before the first Setup.
    /// </summary>
    public static List<Object_StunRock> instanceList;
    private enum State {
        Flying,
        Countered,
    }

    private float speed = 90f;
    
    private Vector3 aimVector;
    /// <summary>
    /// Kept as a field so Update can add spin to it each frame.
    /// </summary>
    private Vector3 flyingEuler;
    private Unit from;
    private ITargetable target;
    private float distanceTravelled;
    private float counteredTimer;
    private Vector3 counteredEuler;
    private Vector3 counteredScale;
    
    private ushort uniqueId;
    private Damage_Info damageInfo;
    private State state;

    public static void Init_Static() {
        instanceList = new List<Object_StunRock>();
    }

    /// <summary>
    /// from and target must be non-null. target is read again every frame, and the rock is dropped
    /// once the target can no longer be targeted.
    /// </summary>
    public void Setup(Unit from, ITargetable target) {
        // The id names this rock in network messages, so it is set before Spawn sends the spawn
        // message.
        SetUniqueId(GameHandler.GetNextUniqueId_Object());
        this.from = from;
        this.target = target;
        // The rock's own damage info is used only for the local and remote player hits. Units and
        // buildings take the thrower's damageInfo, and heroes a flat 1.
        damageInfo = new Damage_Info(10, 1, 1, 1, 1, 1);
        state = State.Flying;
        
        //Center Target
        Vector3 aimVector = target.GetPosition() - from.transform.position;
        // Aims at the target's position at throw time, with no leading, unlike the turret shot.
        aimVector = aimVector.normalized;
        // Starts 5 units from the thrower along the aim.
        transform.position = from.transform.position + aimVector * 5f;
        this.aimVector = aimVector;
        float angle = Mathf.Atan2(aimVector.y, aimVector.x) * 180f / Mathf.PI;
        flyingEuler = new Vector3(0, 0, angle);
        transform.localEulerAngles = flyingEuler;
        // Hidden until Update sees the player inside counter range.
        transform.Find("Counterable").gameObject.SetActive(false);
        instanceList.Add(this);
        // Only rocks from enemy units are offered to the player for countering.
        if (from.IsEnemy()) {
            GameHandler.counterList.Add(this);
        }
    }

    public void SetUniqueId(ushort uniqueId) {
        this.uniqueId = uniqueId;
    }
    
    public ushort GetUniqueId() {
        return uniqueId;
    }

    public Unit GetFrom() {
        return from;
    }

    void Update() {
        switch (state) {
        case State.Flying:
            float moveAmount = speed * Time.deltaTime;
            // Spins 360° per second, separate from the travel direction kept in aimVector.
            flyingEuler.z += 360f * Time.deltaTime;
            transform.localEulerAngles = flyingEuler;
            transform.position += aimVector * moveAmount;
            distanceTravelled += moveAmount;
            // Range cap of 500 units, about 5.6 s at 90 per second.
            if (distanceTravelled >= 500f || !target.CanBeTargeted()) {
                DestroySelf();
                GameHandler.counterList.Remove(this);
            } else {
                // Hit radius for the player, units, heroes and buildings; remote players use 5
                // instead.
                float distEffect = 7.5f;
                if (from.IsEnemy()) {
                    //Enemy, find player
                    float distToPlayer = Vector3.Distance(transform.position, Player.instance.GetPosition());
                    // The local player must be alive and accept damage from this rock. Stun and
                    // knockback are applied before damage.
                    if (!Player.instance.IsDead() && distToPlayer < distEffect && Player.instance.CanBeDamagedBy(this)) {
                        Player.instance.GetStunned();
                        Player.instance.Knockback(GetPosition(), 10f);
                        Sound_Manager.PlaySound(Sound.Arrow_Hit, GetPosition());
                        Player.instance.Damage(this, damageInfo);
                        DestroySelf();
                        GameHandler.counterList.Remove(this);
                        return;
                    }
                    // The marker is visible only while the player is under 40 units away.
                    transform.Find("Counterable").gameObject.SetActive(distToPlayer < GetMaxCounterDistance());
                }
                // Remote players are checked whichever side threw the rock; only CanBeDamagedBy
                // filters them.
                List<RemotePlayer> remotePlayerList = RemotePlayer.instanceList;
                foreach (ITargetable unitTarget in remotePlayerList) {
                    if (!unitTarget.CanBeDamagedBy(this)) continue;
                    if (Vector3.Distance(transform.position, unitTarget.GetPosition()) < 5f) {
                        unitTarget.GetStunned();
                        unitTarget.Knockback(GetPosition(), 10f);
                        Sound_Manager.PlaySound(Sound.Arrow_Hit, GetPosition());
                        unitTarget.Damage(this, damageInfo);
                        DestroySelf();
                        GameHandler.counterList.Remove(this);
                        return;
                    }
                }
                // The list is chosen by the thrower's side. Dead units are skipped before the
                // damage check.
                List<Unit> units;
                if (from.IsEnemy()) {
                    units = Unit.friendlyList;
                } else {
                    units = Unit.enemyList;
                }
                foreach (ITargetable unitTarget in units) {
                    if (unitTarget.IsDead()) continue;
                    if (!unitTarget.CanBeDamagedBy(this)) continue;
                    if (Vector3.Distance(transform.position, unitTarget.GetPosition()) < distEffect) { 
                        unitTarget.GetStunned();
                        unitTarget.Knockback(GetPosition(), 10f);
                        Sound_Manager.PlaySound(Sound.Arrow_Hit, GetPosition());
                        unitTarget.Damage(this, from.damageInfo);
                        DestroySelf();
                        GameHandler.counterList.Remove(this);
                        return;
                    }
                }
                // Heroes are filtered by targetability, side, life and damage permission. A hit
                // deals a flat 1.
                List<Hero> heroList = Hero.instanceList;
                foreach (Hero hero in heroList) {
                    if (!hero.CanBeTargeted()) continue;
                    if (hero.IsEnemy() == from.IsEnemy()) continue;
                    if (hero.IsDead()) continue;
                    if (!hero.CanBeDamagedBy(this)) continue;
                    if (Vector3.Distance(transform.position, hero.GetPosition()) < distEffect) { 
                        hero.GetStunned();
                        hero.Knockback(GetPosition(), 10f);
                        Sound_Manager.PlaySound(Sound.Arrow_Hit, GetPosition());
                        hero.Damage(this, 1);
                        DestroySelf();
                        GameHandler.counterList.Remove(this);
                        return;
                    }
                }
                // Neutral buildings are ignored. Buildings take damage without stun or knockback.
                List<Building> buildingList = Building.instanceList;
                foreach (Building building in buildingList) {
                    if (building.IsNeutral()) continue;
                    if (building.IsDead() || building.IsEnemy() == from.IsEnemy()) continue;
                    if (!building.CanBeDamagedBy(this)) continue;
                    if (Vector3.Distance(transform.position, building.GetPosition()) < distEffect) {
                        Sound_Manager.PlaySound(Sound.Arrow_Hit, GetPosition());
                        building.Damage(this, from.damageInfo);
                        DestroySelf();
                        GameHandler.counterList.Remove(this);
                        return;
                    }
                }
            }
            // Casts backward over this frame's step, from the previous position to the current
            // one, so obstacles passed between frames are caught. An obstacle hit ends the rock
            // unless the collider carries a Building component, which the distance check above
            // handles.
            RaycastHit2D hit = Physics2D.Raycast(GetPosition() - aimVector * moveAmount, aimVector, moveAmount, GameHandler.layerMaskObstacles);
            if (hit.collider != null && hit.transform.GetComponent<Building>() == null) {
                Sound_Manager.PlaySound(Sound.Arrow_Hit, GetPosition());
                DestroySelf();
                GameHandler.counterList.Remove(this);
            } else {
                // A second cast against object colliders. A collider whose parent has Combo_Shield
                // counters the rock. Any other object hit just ends this frame's update.
                hit = Physics2D.Raycast(GetPosition() - aimVector * moveAmount, aimVector, moveAmount, GameHandler.layerMaskObjects);
                if (hit.collider != null) {
                    if (hit.transform.parent != null) {
                        Combo_Shield shield = hit.transform.parent.GetComponent<Combo_Shield>();
                        if (shield != null) {
                            // GetCountered broadcasts the counter and turns the rock around, so a
                            // shield sends it back.
                            GetCountered();
                            break;
                        }
                    }
                    break;
                }
            }
            break;
        case State.Countered:
            //Countered!
            transform.position += aimVector * 20f * Time.deltaTime;
            counteredEuler.z -= 1080f * Time.deltaTime;
            transform.localEulerAngles = counteredEuler;
            counteredScale -= counteredScale * Time.deltaTime;
            transform.localScale = counteredScale;
            counteredTimer += Time.deltaTime;
            if (counteredTimer >= 1f) {
                //Spell has been reversed!
                DestroySelf();
                return;
            }
            break;
        }
    }

    /// <summary>
    /// Only leaves instanceList; counterList is cleared at each call site or in GetCountered.
    /// </summary>
    private void DestroySelf() {
        instanceList.Remove(this);
        Destroy(gameObject);
    }
    
    /* BEGIN: ICounterable */
    public bool IsDead() {
        return false;
    }

    public bool CanBeCountered() {
        return state != State.Countered;
    }

    public void GetCountered() {
        // The guard makes repeat calls do nothing, so the counter is broadcast only once.
        if (!CanBeCountered()) return;
        // Tells the other players which object was countered, by its unique id, before the local
        // state changes.
        Multiplayer_Both.Send_GameData(new GameHandler.Network_GameSimpleAction(GameHandler.Network_GameSimpleAction.Type.ObjectCountered, new Multiplayer.Network_ExtraData_UShort(GetUniqueId())));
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
    /// The highest of the fixed priorities in these files: the trap returns 15 and the turret shot
    /// 25.
    /// </summary>
    public int GetCounterPriority() {
        return 100;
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

    public static Object_StunRock Spawn(Unit from, ITargetable target) {
        // The order is instantiate, Setup, then send. The network message carries the id that
        // Setup assigns.
        Transform trans = ((Transform)Object.Instantiate(GameHandler.pfObject_StunRock)).transform;
        Object_StunRock objectStunRock = trans.GetComponent<Object_StunRock>();
        objectStunRock.Setup(from, target);

        //Send Network action to all other players
        Multiplayer_Both.Send_GameData_ServerOnly(new GameHandler.Network_GameObjectStunRockSpawn(objectStunRock.GetUniqueId(), from, target));
        return objectStunRock;
    }
    /* END: STATIC FUNCTIONS */
}
