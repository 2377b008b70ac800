/*
 * Flies an arrow in a straight or steering line from a source to a target and applies its damage
 * and callbacks to the first valid thing it reaches. Spawn instantiates the prefab and calls
 * Setup, which fixes the direction, registers the arrow and, for enemy sources, adds it to
 * GameHandler.counterList. Each Update in the Flying state moves the arrow, then tests in order
 * the distance limit, the local player, remote players, units, heroes, buildings, walls and
 * shields. Being countered switches it to a spin-and-shrink state that ends in destruction after
 * one second. Init_Static must run before any Setup, because Setup adds to the static list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using myNameSpace;

/*
 * Arrow object that is fired towards a target
 * */
public class Object_Arrow : MonoBehaviour, ICounterable, ITargetableObject {

    /// <summary>
    /// All arrows that have been set up and not yet destroyed: Setup adds each one and DestroySelf
    /// removes it. It stays null until Init_Static runs.
    /// </summary>
    public static List<Object_Arrow> instanceList;
    
    /// <summary>
    /// This is a value type, so the arrow holds its own copy. Changing a caller's copy after Setup
    /// has no effect on an arrow already in flight.
    /// </summary>
    public struct BehaviourParameters {
        public bool leadTarget;   // Leads the target
        public float leadTargetAmount;

        public float speed;
        /// <summary>
        /// Compared in Update against the running total of distance moved, in the same world units
        /// as speed.
        /// </summary>
        public float maxDistanceTravelled;

        public bool guidedToTarget;
        /// <summary>
        /// Scales how far the aim vector turns toward the target per second of flight, as traced in
        /// Update.
        /// </summary>
        public float guidedToTargetAmount;     // Strength of guide

        /// <summary>
        /// The callbacks stay null unless the caller assigns them. Each call site checks for null
        /// before invoking.
        /// </summary>
        public DelOnArrowReachMaxDistanceTravelled OnArrowReachMaxDistanceTravelled;
        public DelOnArrowHitTarget OnArrowHitTarget;
        public DelOnArrowGotCountered OnArrowGotCountered;
        public DelOnArrowHitWall OnArrowHitWall;
        public DelOnArrowHitShield OnArrowHitShield;

        /// <summary>
        /// Because the struct is a value type, this changes only the copy it is called on. It must
        /// be applied before the copy is passed to Setup.
        /// </summary>
        public void SetGuided(float guidedToTargetAmount) {
            guidedToTarget = true;
            this.guidedToTargetAmount = guidedToTargetAmount;
        }
        public void SetLeadTarget(float leadTargetAmount) {
            leadTarget = true;
            this.leadTargetAmount = leadTargetAmount;
        }
        public static BehaviourParameters NewDefault() {
            return NewDefault(0);
        }
        /// <summary>
        /// Returns the tuned preset for a level. Higher levels are slightly faster, levels 1 and 2
        /// lead the target by half, and only level 2 homes in.
        /// </summary>
        public static BehaviourParameters NewDefault(int level) {
            BehaviourParameters b = new BehaviourParameters();
            switch (level) {
                // The default label shares case 0, so any level other than 1 or 2 gets the level 0
                // preset.
                default:
                case 0:
                    b.leadTarget = false;
                    b.leadTargetAmount = 0f;
                    
                    b.speed = 120f;
                    b.maxDistanceTravelled = 300f;

                    b.guidedToTarget = false;
                    b.guidedToTargetAmount = 1f;
                    break;
                case 1:
                    b.leadTarget = true;
                    b.leadTargetAmount = 0.5f;

                    b.speed = 125f;
                    b.maxDistanceTravelled = 300f;

                    b.guidedToTarget = false;
                    b.guidedToTargetAmount = 1f;
                    break;
                case 2:
                    b.leadTarget = true;
                    b.leadTargetAmount = 0.5f;

                    b.speed = 130f;
                    b.maxDistanceTravelled = 300f;

                    b.guidedToTarget = true;
                    b.guidedToTargetAmount = 0.7f;
                    break;
            }
            return b;
        }

        public delegate void DelOnArrowReachMaxDistanceTravelled(Object_Arrow arrow);
        public delegate void DelOnArrowHitTarget(Object_Arrow arrow, ITargetable target);
        public delegate void DelOnArrowGotCountered(Object_Arrow arrow);
        public delegate void DelOnArrowHitWall(Object_Arrow arrow);
        public delegate void DelOnArrowHitShield(Object_Arrow arrow, Combo_Shield shield);
    }
    private enum State {
        Flying,
        Countered,
    }

    public static void Init_Static() {
        instanceList = new List<Object_Arrow>();
    }

    /// <summary>
    /// This overload also announces the spawn over the network through the server-only send. The
    /// BehaviourParameters overload below sends nothing.
    /// </summary>
    public static Object_Arrow Spawn(ITargetable from, ITargetable target, int level, Damage_Info damageInfo) {
        Transform arrowTransform = GameObject.Instantiate(GameHandler.pfObject_Arrow);
        Object_Arrow arrow = arrowTransform.GetComponent<Object_Arrow>();
        arrow.Setup(from, target, level, damageInfo);

        // This must come after Setup, because Setup assigns the unique id that the message
        // carries.
        Multiplayer_Both.Send_GameData_ServerOnly(new GameHandler.Network_GameObjectArrowSpawn(arrow.GetUniqueId(), from, target, level, damageInfo));
        return arrow;
    }
    public static Object_Arrow Spawn(ITargetable from, ITargetable target, BehaviourParameters behaviourParameters, Damage_Info damageInfo) {
        Transform arrowTransform = GameObject.Instantiate(GameHandler.pfObject_Arrow);
        Object_Arrow arrow = arrowTransform.GetComponent<Object_Arrow>();
        arrow.Setup(from, target, behaviourParameters, damageInfo);
        return arrow;
    }

    /// <summary>
    /// A unit direction of travel. Setup sets it, guidance steers it, and GetCountered reverses it.
    /// </summary>
    Vector3 aimVector;
    ITargetable from;
    ITargetable target;
    
    public BehaviourParameters behaviourParameters = BehaviourParameters.NewDefault();

    public Damage_Info damageInfo;

    float distanceTravelled = 0f;

    /// <summary>
    /// These are captured in GetCountered and drive the one-second spin-and-shrink animation in the
    /// Countered state.
    /// </summary>
    float counteredTimer;
    Vector3 counteredEuler;
    Vector3 counteredScale;

    UInt16 uniqueId;

    State state;

    // Setup the arrow with the default parameters of a level
    public void Setup(ITargetable from, ITargetable target, int level, Damage_Info damageInfo) {
        Setup(from, target, BehaviourParameters.NewDefault(level), damageInfo);
    }

    /// <summary>
    /// Setup assigns a fresh unique id, stores the inputs and computes the initial aim from the
    /// source toward the target, or toward where the target is predicted to be. It then places and
    /// rotates the arrow and registers it. target and from must be non-null, since both positions
    /// are read straight away.
    /// </summary>
    public void Setup(ITargetable from, ITargetable target, BehaviourParameters behaviourParameters, Damage_Info damageInfo) {
        SetUniqueId(GameHandler.GetNextUniqueId_Object());
        this.damageInfo = damageInfo;
        this.from = from;
        this.target = target;
        this.behaviourParameters = behaviourParameters;
        state = State.Flying;

        Vector3 normalizedToUse;
        if (!behaviourParameters.leadTarget) {
            normalizedToUse = target.GetPosition() - from.GetPosition();
        } else {
            // Example: with a target 240 away, speed 120 and leadTargetAmount 0.5, this gives 240
            // / 120 * 0.5 = 1. The predicted point is then the target position plus its move
            // vector times its move speed times 1.
            float predictedDistanceTravelled = Vector3.Distance(target.GetPosition(), from.GetPosition()) / behaviourParameters.speed * behaviourParameters.leadTargetAmount;
            Vector3 predictedTargetPosition = target.GetPosition() + (target.GetMoveVector() * target.GetMoveSpeed() * predictedDistanceTravelled);
            normalizedToUse = predictedTargetPosition - from.GetPosition();
        }

        // Against a building, any lead is discarded. The arrow instead aims at a random point up
        // to 7 units off the building's position on each axis.
        if (target is Building) {
            normalizedToUse = (target.GetPosition() + new Vector3(UnityEngine.Random.Range(-7f, 7f), UnityEngine.Random.Range(-7f, 7f))) - from.GetPosition();
        }

        Vector3 normalized = normalizedToUse.normalized;
        // Starts 5 units out from the source along the aim, so the arrow does not begin on top of
        // its shooter.
        transform.position = from.GetPosition() + (normalized * 5f);
        aimVector = normalized;
        // 57.29578 converts radians to degrees, so the sprite's z rotation matches the aim
        // direction.
        float angle = Mathf.Atan2(normalized.y, normalized.x) * 57.29578f;
        transform.localEulerAngles = new Vector3(0, 0, angle);

        // The "Counterable" child is hidden at spawn. Update shows it only while the local player
        // is within counter range.
        transform.Find("Counterable").gameObject.SetActive(false);

        instanceList.Add(this);

        // Only arrows from enemy sources go into the counter list. Every destroy path and
        // GetCountered remove the arrow from it again.
        if (from.IsEnemy()) {
            GameHandler.counterList.Add(this);
        }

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

    /// <summary>
    /// Puts the "Sprite" child on layer 13 when set is true, and back on layer 0 otherwise.
    /// </summary>
    public void ChangeLayerToEffectsCamera(bool set) {
        transform.Find("Sprite").gameObject.layer = set ? 13 : 0;
    }

    /// <summary>
    /// Only logs when the arrow's trigger touches a collider whose parent has a Combo_Shield. The
    /// shield reaction itself comes from the raycast in Update.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D other) {
        if (other.transform.parent != null && other.transform.parent.GetComponent<Combo_Shield>() != null) {
            Debug.Log("Hit Shield!");
        }
    }

    // Check for collision
    void Update() {

        switch (state) {
            case State.Flying:

                // Guidance works only while the target exists and is alive. Otherwise the arrow
                // keeps its last aim.
                if (target != null && !target.IsDead() && behaviourParameters.guidedToTarget) {
                    Vector3 foreseenVector = (target.GetPosition() - transform.position).normalized;
                    // This moves the aim toward the target direction by guidedToTargetAmount units
                    // per second, then re-normalizes it. Example: at amount 0.7 and a 0.02 s
                    // frame, the aim shifts by 0.014 before normalizing, so turning is gradual
                    // rather than instant.
                    aimVector += (foreseenVector - aimVector).normalized * Time.deltaTime * behaviourParameters.guidedToTargetAmount;
                    aimVector.Normalize();
                    float guidedAngle = Mathf.Atan2(aimVector.y, aimVector.x) * 57.29578f;
                    transform.localEulerAngles = new Vector3(0, 0, guidedAngle);
                }
                
                // The same per-frame step is used to move the arrow, to add to the distance total
                // and as the length of both raycasts below.
                float distanceFrame = behaviourParameters.speed * Time.deltaTime;
                transform.position += aimVector * distanceFrame;
                distanceTravelled += distanceFrame;
                
                // Check Max travelled distance
                if (distanceTravelled >= behaviourParameters.maxDistanceTravelled) {
                    if (behaviourParameters.OnArrowReachMaxDistanceTravelled != null) {
                        behaviourParameters.OnArrowReachMaxDistanceTravelled(this);
                    }
                    DestroySelf();
                    GameHandler.counterList.Remove(this);
                } else {
                    // Check enemy Player
                    if (from.IsEnemy() && Player.instance.CanBeTargeted()) {
                        // The local player is tested only for arrows from enemy sources, and only
                        // while the player can be targeted. A hit needs a distance under 5 and
                        // CanBeDamagedBy to allow it.
                        float distanceToPlayer = Vector3.Distance(transform.position, Player.instance.GetPosition());
                        // A hit destroys the object and returns at once, since Destroy takes
                        // effect only at frame end and later checks would otherwise still run.
                        if (distanceToPlayer < 5f && Player.instance.CanBeDamagedBy(this)) {
                            // Hit Player
                            Sound_Manager.PlaySound(Sound.Arrow_Hit, GetPosition());
                            Player.instance.Damage(this, damageInfo);
                            if (behaviourParameters.OnArrowHitTarget != null) {
                                behaviourParameters.OnArrowHitTarget(this, Player.instance);
                            }

                            DestroySelf();
                            GameHandler.counterList.Remove(this);
                            return;
                        }
                        // Shows the counter indicator while the player is within
                        // GetMaxCounterDistance, which is 40.
                        transform.Find("Counterable").gameObject.SetActive(distanceToPlayer < GetMaxCounterDistance());
                    }

                    // Check Remote Players
                    List<RemotePlayer> remotePlayerList = RemotePlayer.instanceList;
                    // Remote players are not filtered by team here. Only CanBeDamagedBy decides
                    // whether a remote player within 5 units is hit.
                    foreach (ITargetable targetable in remotePlayerList) {
                        if (!targetable.CanBeDamagedBy(this)) continue;
                        if (Vector3.Distance(transform.position, targetable.GetPosition()) < 5f) {
                            // Hit RemotePlayer
                            Sound_Manager.PlaySound(Sound.Arrow_Hit, GetPosition());
                            targetable.Damage(this, damageInfo);
                            if (behaviourParameters.OnArrowHitTarget != null) {
                                behaviourParameters.OnArrowHitTarget(this, targetable);
                            }

                            DestroySelf();
                            GameHandler.counterList.Remove(this);
                            return;
                        }
                    }

                    // Check Units
                    List<Unit> unitList = from.IsEnemy() ? Unit.friendlyList : Unit.enemyList;
                    // The list is picked by team: enemy arrows test friendly units and other
                    // arrows test enemy units. The first unit within 5 that accepts damage ends
                    // the arrow.
                    foreach (ITargetable targetable in unitList) {
                        if (!targetable.CanBeDamagedBy(this)) continue;

                        if (Vector3.Distance(transform.position, targetable.GetPosition()) < 5f) {
                            // Hit Unit
                            Sound_Manager.PlaySound(Sound.Arrow_Hit, GetPosition());
                            targetable.Damage(this, damageInfo);
                            if (behaviourParameters.OnArrowHitTarget != null) {
                                behaviourParameters.OnArrowHitTarget(this, targetable);
                            }

                            DestroySelf();
                            GameHandler.counterList.Remove(this);
                            return;
                        }
                    }

                    // Check Heroes
                    List<Hero> heroList = Hero.instanceList;
                    // Heroes are skipped when untargetable, on the shooter's side, or refusing
                    // damage from this arrow.
                    foreach (Hero p in heroList) {
                        if (!p.CanBeTargeted()) continue;
                        if (p.IsEnemy() == from.IsEnemy()) continue;
                        if (!p.CanBeDamagedBy(this)) continue;

                        if (Vector3.Distance(transform.position, p.GetPosition()) < 5f) {
                            // Hit Hero
                            Sound_Manager.PlaySound(Sound.Arrow_Hit, GetPosition());
                            // Heroes take a fixed 1 damage, not damageInfo.
                            p.Damage(this, 1);

                            if (behaviourParameters.OnArrowHitTarget != null) {
                                behaviourParameters.OnArrowHitTarget(this, p);
                            }

                            DestroySelf();
                            GameHandler.counterList.Remove(this);
                            return;
                        }
                    }

                    // Check Building
                    List<Building> buildingList = Building.instanceList;
                    // Neutral, dead and same-side buildings are skipped. The hit radius here is
                    // 10, not the 5 used for players, units and heroes.
                    foreach (Building building in buildingList) {
                        if (building.IsNeutral()) {
                            continue;
                        }
                        if (building.IsDead() || building.IsEnemy() == from.IsEnemy()) {
                            continue;
                        }
                        if (!building.CanBeDamagedBy(this)) {
                            continue;
                        }

                        if (Vector3.Distance(transform.position, building.GetPosition()) < 10f) {
                            // Hit Building
                            Sound_Manager.PlaySound(Sound.Arrow_Hit, GetPosition());
                            building.Damage(this, damageInfo);

                            if (behaviourParameters.OnArrowHitTarget != null) {
                                behaviourParameters.OnArrowHitTarget(this, building);
                            }

                            DestroySelf();
                            GameHandler.counterList.Remove(this);
                            return;
                        }
                    }
                }

                // Check Walls
                RaycastHit2D raycastHitWall = Physics2D.Raycast(GetPosition() - aimVector * distanceFrame, aimVector, distanceFrame, GameHandler.layerMaskObstacles);
                // The ray starts one frame step behind the current position and spans that step.
                // It covers the whole segment moved this frame, so a thin wall cannot be jumped
                // over between two frames.
                if (raycastHitWall.collider != null) {
                    // Colliders that carry a Building are ignored here, since buildings were
                    // handled by the distance test above.
                    if (raycastHitWall.transform.GetComponent<Building>() == null) {
                        // Hit Wall
                        Sound_Manager.PlaySound(Sound.Arrow_Hit, GetPosition());
                        if (behaviourParameters.OnArrowHitWall != null) {
                            behaviourParameters.OnArrowHitWall(this);
                        }
                        DestroySelf();
                        GameHandler.counterList.Remove(this);
                        // break leaves the switch, so the shield check is skipped for an arrow
                        // that just hit a wall.
                        break;
                    }
                }

                // Check Shields
                RaycastHit2D raycast = Physics2D.Raycast(GetPosition() - aimVector * distanceFrame, aimVector, distanceFrame, GameHandler.layerMaskObjects);
                // A shield is recognised when the hit object collider's parent has a Combo_Shield.
                // The arrow is then countered first, and the callback receives the shield.
                if (raycast.collider != null) {
                    if (raycast.transform.parent != null) {
                        Combo_Shield shield = raycast.transform.parent.GetComponent<Combo_Shield>();
                        if (shield != null) {
                            // Hit Shield
                            GetCountered();
                            if (behaviourParameters.OnArrowHitShield != null) {
                                behaviourParameters.OnArrowHitShield(this, shield);
                            }
                        }
                    }
                }

                break;
            case State.Countered:
                // When countered, the arrow drifts backwards at 20 units per second and spins 1080
                // degrees, three full turns, per second.
                transform.position += aimVector * 20f * Time.deltaTime;
                counteredEuler.z += 1080f * Time.deltaTime;
                transform.localEulerAngles = counteredEuler;
                // Each frame removes deltaTime's share of the current scale. At 60 fps the scale
                // is multiplied by about 0.983 per frame, leaving roughly 36% after one second.
                counteredScale -= counteredScale * Time.deltaTime;
                transform.localScale = counteredScale;
                counteredTimer += Time.deltaTime;
                // After one second of the countered animation the object is destroyed. The
                // countered path has already left the counter list.
                if (counteredTimer >= 1f) {
                    DestroySelf();
                }
                break;
        }
    }

    // Destroy Self
    void DestroySelf() {
        // Removes the arrow from the static list straight away. The GameObject itself goes at the
        // end of the frame, so callers remove it from the counter list separately.
        instanceList.Remove(this);
        Destroy(gameObject);
    }

    // Counterable
    public bool IsDead() {
        return false;   // will never do
    }
    public bool CanBeCountered() {
        return state != State.Countered;
    }
    /// <summary>
    /// The guard makes the reaction happen once: a second counter on an already countered arrow
    /// returns at once.
    /// </summary>
    public void GetCountered() {
        if (!CanBeCountered()) return;
        // The counter is broadcast with the arrow's unique id, so the id assigned in Setup must be
        // set by then.
        Multiplayer_Both.Send_GameData(new GameHandler.Network_GameSimpleAction(GameHandler.Network_GameSimpleAction.Type.ObjectCountered, new Multiplayer.Network_ExtraData_UShort(GetUniqueId())));
        Sound_Manager.PlaySound(Sound.Arrow_Deflect, GetPosition());
        state = State.Countered;
        // Reversing the aim makes the Countered state carry the arrow back the way it came.
        aimVector *= -1;
        counteredEuler = transform.localEulerAngles;
        counteredScale = transform.localScale;

        GameHandler.counterList.Remove(this);
        transform.Find("Counterable").gameObject.SetActive(false);

        if (behaviourParameters.OnArrowGotCountered != null) {
            behaviourParameters.OnArrowGotCountered(this);
        }
    }
    public Vector3 GetPosition() {
        return transform.position;
    }
    /// <summary>
    /// Within this distance of the local player, the arrow shows its counter indicator.
    /// </summary>
    public float GetMaxCounterDistance() {
        return 40f;
    }
    public int GetCounterPriority() {
        return 20;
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
