/*
 * Runs one hero unit on the overmap. The hero is the player's own or an AI-controlled friendly or
 * enemy knight, built directly, from a recruit, or from a save string. For non-player heroes,
 * Update runs a per-frame state machine. It roams a region and chases the nearest valid opposing
 * target in range, asking allied heroes for help when outnumbered. It joins or starts battles
 * through Overmap and Overmap_Battle, and walks to a castle to refill soldiers when the army falls
 * below half its maximum. Overmap_Movement reads and writes the position field through callbacks,
 * while battle code calls back through BeginOvermapBattle, OvermapDamage and BattleOver. Save
 * joins nine fields with a separator, the string constructor reads them back, and SaveLoad
 * callbacks do the region and player linking later.
 */
using System.Collections.Generic;
using UnityEngine;
using myNameSpace;
using Pathfinding;

/// <summary>
/// Overmap keeps instances in heroList and reaches them through these interfaces as units, battle
/// participants, army holders and possible reinforcements.
/// </summary>
public class Overmap_Hero : IOvermapUnit, IOvermapBattleable, IArmyHolder, IGoingToReinforce {

    /// <summary>
    /// Serves two roles: the distance at which a hero stops to engage a target or the player, and
    /// the base speed of enemy heroes. At 15, a chasing hero stops moving once it is 15 units or
    /// closer.
    /// </summary>
    private const float DISTANCE_TO_ENGAGE = 15f;

    /// <summary>
    /// Update switches on these values. It does nothing in EngagedInOvermapBattle, and
    /// EndOvermapBattle is what moves a hero out of that state again.
    /// </summary>
    public enum State {
        Roaming,
        GoingToReinforceNode,
        ChasingTarget,
        EngagedInOvermapBattle,
        GoingToGrabReinforcements,
        GoingToHelpPlayer,
    }

    public Army army;
    public Vector2 position;

    /// <summary>
    /// Friendly heroes keep 20. Enemies get DISTANCE_TO_ENGAGE or the TestBoostPenalty value.
    /// SetSpeed pushes changes into heroMovement, and GetTimeToArriveAtReinforceNode reads this
    /// field.
    /// </summary>
    float speed = 20f;
    /// <summary>
    /// Set in BeginOvermapBattle and cleared in EndOvermapBattle.
    /// </summary>
    private Overmap_Battle overmapBattle;
    public ISkeleton skeleton;
    /// <summary>
    /// True only for a hero made by the army-and-skeleton constructor or loaded with the player
    /// flag set.
    /// </summary>
    private bool isPlayer;
    private bool isEnemy;
    public State state;

    /// <summary>
    /// When true, a roaming hero moves its roam region to the player's region every half second and
    /// heads to the player as soon as the player's army is in battle.
    /// </summary>
    private bool followPlayer;

    // Roaming
    private Region roamRegion;
    private Vector3 roamPosition;
    /// <summary>
    /// Counts down only while the hero stands at its roam position, and a new position is picked
    /// once it drops below zero.
    /// </summary>
    private float roamTimer;

    private OvermapNode reinforceNode;
    /// <summary>
    /// Castle being drained for soldiers, and the countdown between single-soldier takes from it.
    /// </summary>
    private OvermapNode nodeToGrabReinforcements;
    private float grabReinforcementsTimer;
    private IOvermapBattleable target;
    /// <summary>
    /// A random start between 0 and 0.2 seconds spreads out the full target scans of heroes created
    /// in the same frame, because each then rescans every 0.2 seconds.
    /// </summary>
    private float findTargetTimer = UnityEngine.Random.Range(0f, .2f);
    /// <summary>
    /// Acts as the army maximum. It sets the below-half retreat threshold and the refill target, is
    /// what both soldier-max getters return, and grows by 5 per HeroLevelUp.
    /// </summary>
    private int initialSoldierAmount;
    
    /// <summary>
    /// Stays null for the player hero; Update returns before touching it in that case.
    /// </summary>
    private Overmap_Movement heroMovement;

    public Hero_Info heroInfo;

    /// <summary>
    /// Builds the player's hero around an existing army and skeleton. No movement object, heroInfo
    /// or roam region is set up.
    /// </summary>
    public Overmap_Hero(Vector2 position, Army army, ISkeleton skeleton) {
        this.position = position;
        this.army = army;
        this.skeleton = skeleton;

        isPlayer = true;
        isEnemy = false;

        // isEnemy was just set false, so this always gives 20.
        speed = IsEnemy() ? DISTANCE_TO_ENGAGE : 20f;

        heroMovement = null;
    }

    /// <summary>
    /// Creates an AI hero with a fresh army of soldierAmount, a new skeleton and stats rolled by
    /// difficulty. roamRegion must be non-null and have at least one roamer area, since
    /// SetupNewRoamPosition indexes into it.
    /// </summary>
    public Overmap_Hero(Vector2 position, bool isEnemy, int soldierAmount, Region roamRegion, int difficulty) {
        this.position = position;
        this.isEnemy = isEnemy;
        // The hero starts at full strength because the maximum equals the starting army size.
        initialSoldierAmount = soldierAmount;
        army = new Army(this, Army.Type.Hero, soldierAmount);
        skeleton = Skeleton.GetNewSkeleton(isEnemy, true);
        this.roamRegion = roamRegion;
        SetupNewRoamPosition();
        followPlayer = false;

        // Set up Info
        heroInfo = new Hero_Info(this, isEnemy);

        // Determine name and hero type based on skeleton
        if (heroInfo.GetNameType() == Hero_Info.NameType.RegularSkeleton) {
            // The display name is replaced only when a sprite entry exists for this full knight's
            // sprite name.
            if (skeleton is SkeletonFullKnight) {
                GameSettings.SpriteStruct spriteStruct = GameSettings.GetFullKnightSpriteStruct((skeleton as SkeletonFullKnight).fullKnightSpriteName);
                if (spriteStruct != null) {
                    heroInfo.SetName(spriteStruct.nameReadable, Hero_Info.NameType.FullKnight);
                }
            }
        }

        // Set Info values
        heroInfo.AddHeroActionInfo(Hero_ActionInfo.Type.FovAttack);
        // Unity's integer Random.Range excludes its upper bound. Difficulty 0 rolls each of the
        // five values as 0 or 1; difficulty 5 rolls the first from 6 to 9 and the others from 5 to
        // 9. Any difficulty outside 0 to 5 uses the difficulty 0 rolls.
        switch (difficulty) {
        case 0:
        default:
            heroInfo.Setup(Random.Range(0, 2), Random.Range(0, 2), Random.Range(0, 2), Random.Range(0, 2), Random.Range(0, 2));
            break;
        case 1:
            heroInfo.Setup(Random.Range(2, 5), Random.Range(1, 3), Random.Range(1, 3), Random.Range(1, 3), Random.Range(1, 3));
            break;
        case 2:
            heroInfo.Setup(Random.Range(3, 6), Random.Range(2, 5), Random.Range(2, 5), Random.Range(2, 5), Random.Range(2, 5));
            break;
        case 3:
            heroInfo.Setup(Random.Range(4, 7), Random.Range(3, 7), Random.Range(3, 7), Random.Range(3, 7), Random.Range(3, 7));
            break;
        case 4:
            heroInfo.Setup(Random.Range(5, 8), Random.Range(4, 8), Random.Range(4, 8), Random.Range(4, 8), Random.Range(4, 8));
            break;
        case 5:
            heroInfo.Setup(Random.Range(6, 10), Random.Range(5, 10), Random.Range(5, 10), Random.Range(5, 10), Random.Range(5, 10));
            break;
        }

        heroInfo.SetupHeroActions();

        // Speed is set before the movement object is built so it starts with that value;
        // TestBoostPenalty may then override it for enemies.
        speed = IsEnemy() ? DISTANCE_TO_ENGAGE : 20f;

        // Movement reads the hero's position through GetPosition and writes new positions back
        // into the position field through the lambda.
        heroMovement = new Overmap_Movement(
            GetPosition,
            (set) => {
                this.position = set;
            },
            speed
        );

        // Has to come after heroMovement exists, because SetSpeed forwards the new speed to it.
        TestBoostPenalty();
    }

    /// <summary>
    /// Creates an AI hero from a recruit: side, soldier count, skeleton and heroInfo all come from
    /// heroRecruitInfo, and the army starts full.
    /// </summary>
    public Overmap_Hero(Vector2 position, Region roamRegion, Hero_Recruit_Info heroRecruitInfo) {
        this.position = position;
        isEnemy = heroRecruitInfo.isEnemy;
        initialSoldierAmount = heroRecruitInfo.soldierAmount;
        army = new Army(this, Army.Type.Hero, heroRecruitInfo.soldierAmount);
        skeleton = heroRecruitInfo.heroInfo.GetSkeleton();
        this.roamRegion = roamRegion;
        SetupNewRoamPosition();

        followPlayer = false;
        // Counts non-player friendly heroes already in heroList. With exactly 3 or 6 of them this
        // recruit becomes a follower; with 2, 4 or 5 it roams normally.
        if (!IsEnemy()) {
            // Count friendly heroes, ignoring player
            int friendlyHeroAmount = 0;
            foreach (Overmap_Hero hero in Overmap.heroList) {
                if (hero.IsPlayer()) continue;
                if (hero.IsEnemy()) continue;
                friendlyHeroAmount++;
            }

            if (friendlyHeroAmount == 3 || friendlyHeroAmount == 6) {
                // Already have 2 regulars, make this one follow player
                followPlayer = true;
            }
        }

        // Takes over the recruit's heroInfo and points it back at this hero, so both share one
        // info object.
        heroInfo = heroRecruitInfo.heroInfo;
        heroInfo.overmapHero = this;

        // This constructor never sets speed, so movement starts at the field default of 20 even
        // for enemies until TestBoostPenalty adjusts it.
        heroMovement = new Overmap_Movement(
            GetPosition,
            (set) => {
                this.position = set;
            },
            speed
        );

        TestBoostPenalty();
    }
    
    
    /// <summary>
    /// Rebuilds a hero from the string Save produces. Fields are read by the same indexes Save
    /// writes them to.
    /// </summary>
    public Overmap_Hero(string save)  {
        string[] content = MyUtils.SplitString(save, "#OVERMAPHERO#");

        // State is not saved, so a loaded hero always resumes Roaming with no target.
        state = State.Roaming;
        // The scale 1000 matches the one Save_Vector2 uses in Save.
        position = MyUtils.Load_Vector2(content[0], 1000);
        isPlayer = content[1] == "1";
        isEnemy = content[2] == "1";
        initialSoldierAmount = int.Parse(content[4]);

        // The player's skeleton, heroInfo and army are not read from the save; they are linked
        // from GameState.playerInfo in LinkReferences.
        if (!isPlayer) {
            // Skeleton strings from saves at or before the checked version are converted to the
            // current format before loading.
            if (GameHandler.IsOldOrEqualVersion(VersionInfo.versionLoaded, "1.04c")) {
                content[3] = Skeleton.FixOldSkeletonSaves_V014c(content[3]);
            }
            skeleton = Skeleton.LoadSkeleton(content[3]);
            heroInfo = Hero_Info.Load(content[5]);
            heroInfo.overmapHero = this;

            // Current soldiers are restored separately from the maximum, so a hero saved while
            // weakened reloads weakened.
            int soldierAmount = int.Parse(content[6]);
            army = new Army(this, Army.Type.Hero, soldierAmount);
        }

        speed = IsEnemy() ? DISTANCE_TO_ENGAGE : 20f;

        if (!isPlayer) {
            // Is not player
            heroMovement = new Overmap_Movement(
                GetPosition,
                (set) => {
                    position = set;
                },
                speed
            );
        }
        
        // Makes sure index 8 exists, pushing "0" when needed, before followPlayer is read from it.
        MyUtils.StringArrPushIfIndex(8, ref content, "0");
        followPlayer = content[8] == "1";

        // Regions and player info are resolved in the SaveLoad linking pass. The closure keeps
        // content until then so the roam region index can be read.
        SaveLoad.LinkReferences += delegate {
            if (isPlayer) {
                army = GameState.playerInfo.army;
                skeleton = GameState.playerInfo.skeleton;
                heroInfo = null;
            } else {
                roamRegion = MyUtils.Load_Index(Overmap.regionList, content[7]);
                SetupNewRoamPosition();
            }
        };
        // The speed penalty runs in the late pass after the link callbacks, and only for
        // non-player heroes, whose heroMovement exists.
        SaveLoad.LinkReferences_Late += delegate {
            if (!isPlayer) TestBoostPenalty();
        };
    }

    /// <summary>
    /// Affects enemies only. With 0 to 2 friendly regions their speed is 7. With 3 or more it is
    /// 15, or 27 (15 × 1.8) while the mid-game massive boost is active. Friendly heroes keep their
    /// speed.
    /// </summary>
    public void TestBoostPenalty() {
        if (IsEnemy()) {
            switch (Overmap.GetFriendlyRegionAmount()) {
                case 0:
                case 1:
                case 2:
                    SetSpeed(7f);
                    break;
                default:
                    // Lots of friendly regions
                    if (GameState.IsEnemyMidGameMassiveBoostActive()) {
                        // Max speed
                        SetSpeed(DISTANCE_TO_ENGAGE*1.8f);
                    } else {
                        SetSpeed(DISTANCE_TO_ENGAGE);
                    }
                    break;
            }
        }
    }

    /// <summary>
    /// Keeps the speed field and the movement object in step.
    /// </summary>
    private void SetSpeed(float newSpeed) {
        speed = newSpeed;
        heroMovement.SetSpeed(speed);
    }

    public void SetFollowPlayer(bool set) {
        followPlayer = set;
    }

    public bool IsFollowingPlayer() {
        return followPlayer;
    }

    public string GetName() {
        return heroInfo.GetName();
    }

    /// <summary>
    /// Raises the maximum by 5, not the current army. A hero at max 20 becomes max 25, so it now
    /// retreats below 12.5 soldiers instead of 10, and refills to 25.
    /// </summary>
    public void HeroLevelUp() {
        initialSoldierAmount += 5;
    }

    // ------ Update ------

    private float followPlayerTimer = 0f;

    /// <summary>
    /// Counts up while the hero waits at a castle and resets whenever a soldier is taken. After 10
    /// seconds without a take, the hero switches castles.
    /// </summary>
    private float timerWaitingToGrabReinforcements = 0f;

    /// <summary>
    /// Per-frame AI step for non-player heroes. Nothing happens while the overmap is paused
    /// (deltaTime zero) or while Overmap reports this army in a battle. Otherwise movement advances
    /// first, then the current state decides where to move next or whether to engage.
    /// </summary>
    public void Update() {
        if (IsPlayer()) return;

        if (Overmap.deltaTime == 0f) return;

        if (Overmap.IsCurrentlyEngagedInBattle(GetArmy()))  {
            // Already engaged in battle
            return;
        }

        heroMovement.Update();

        switch (state) {

            case State.Roaming:

                if (IsFollowingPlayer()) {
                    // Unconditionally follow player
                    if (Overmap.IsCurrentlyEngagedInBattle(Overmap.overmapPlayer.GetArmy())) {
                        target = null;
                        state = State.GoingToHelpPlayer;

                        Event_Speaker.Broadcast(Event_Trigger.OvermapNodeReinforcementsIncoming, GameHandler.overmapNode);

                        break;
                    }
                    followPlayerTimer -= Overmap.deltaTime;
                    if (followPlayerTimer <= 0f) {
                        followPlayerTimer = .5f;
                        // Only the roam region changes here; roamPosition keeps its old value
                        // until a new one is picked.
                        Region playerRegion = Region.GetRegionWithPosition(Overmap.overmapPlayer.GetPosition());
                        SetRoamRegion(playerRegion);
                    }
                }

                // With a maximum of 30, the hero leaves for reinforcements at 14 soldiers (14 <
                // 15) but keeps roaming at 15.
                if (GetArmy().IsDepleted() || GetArmy().soldierAmount < initialSoldierAmount * .5f) {
                    // Low on soldiers, go get Reinforcements!
                    GoGrabReinforcements();
                } else {
                    // FindTarget may keep the current target, drop it, or switch to a closer one;
                    // any target it leaves makes the hero chase next frame.
                    FindTarget();
                    if (target != null) {
                        state = State.ChasingTarget;
                    } else {
                        // Continue roaming
                        if (Vector3.Distance(GetPosition(), roamPosition) > 5f) {
                            // Not there yet
                            MoveTo(roamPosition);
                        } else {
                            // Already there, pick new roam position
                            StopMoving();
                            // The 3 to 8 seconds are added rather than assigned, so overshoot
                            // carries over: a timer at -0.1 plus 5 becomes 4.9.
                            roamTimer -= Overmap.deltaTime;
                            if (roamTimer < 0f) {
                                roamTimer += Random.Range(3f, 8f);
                                SetupNewRoamPosition();
                            }
                        }
                    }
                }

                break;

            case State.GoingToReinforceNode:
                // A temporary node that has already finished no longer needs help, so the hero
                // clears it and resumes roaming.
                if (reinforceNode.IsTemporaryNode() && reinforceNode.IsTemporaryNodeFinished()) {
                    // Reinforcing for tutorial node that is already finished
                    Debug.Log("Finished");
                    reinforceNode = null;
                    state = State.Roaming;
                    break;
                }
                // Within 5 units the hero stops and joins the battle at reinforceNode as a
                // reinforcement, passing false for battleAlreadyExisted.
                float distanceToReinforceNode = Vector3.Distance(GetPosition(), reinforceNode.GetPosition());
                if (distanceToReinforceNode > 5f) {
                    // Not there yet
                    MoveTo(reinforceNode.GetPosition());
                } else {
                    StopMoving();
                    bool battleAlreadyExisted = false;
                    state = State.EngagedInOvermapBattle;
                    Overmap.HeroReinforcedNode(this, reinforceNode, battleAlreadyExisted);
                }
                break;

            case State.GoingToHelpPlayer:
                // Help is dropped as soon as the player's army is no longer in battle.
                if (!Overmap.IsCurrentlyEngagedInBattle(Overmap.overmapPlayer.GetArmy())) {
                    // Player not in battle anymore
                    state = State.Roaming;
                    break;
                }

                // Within DISTANCE_TO_ENGAGE of the player the hero stops and joins the battle at
                // the current battle node.
                float distanceToPlayer = Vector3.Distance(GetPosition(), Overmap.overmapPlayer.GetPosition());
                if (distanceToPlayer > DISTANCE_TO_ENGAGE) {
                    // Not there yet
                    MoveTo(Overmap.overmapPlayer.GetPosition());
                } else {
                    StopMoving();
                    state = State.EngagedInOvermapBattle;
                    Overmap.HeroReinforcedNode(this, GameHandler.overmapNode, false);
                }
                break;

            case State.ChasingTarget:
                // Validity checks in FindTarget run every frame even though the full rescan is
                // throttled, so an invalid target ends the chase within one frame.
                FindTarget();
                if (target == null) {
                    state = State.Roaming;
                } else {

                    // When the target has more than 1.3 times this army, e.g. 40 against 30 (40 >
                    // 39), every same-team, non-player, non-depleted hero within 70 units
                    // (enemies) or 120 units (friendlies) is given the same target. This repeats
                    // each frame while it holds, but a helper broadcasts only when its target
                    // actually changes.
                    if (target.GetArmy().soldierAmount > GetArmy().soldierAmount * 1.3f) {
                        // Target is superior, request help from nearby heroes
                        float distanceToEnemies = IsEnemy() ? 70f : 120f;
                        List<Overmap_Hero> heroesToCallForHelp = GetHeroesInRange(GetPosition(), distanceToEnemies, IsEnemy(), this, true, true);
                        foreach (Overmap_Hero hero in heroesToCallForHelp) {
                            hero.HeroRequestingHelp(this, target);
                        }
                    }

                    // At engage range the hero stops and enters one of three ways into battle,
                    // checked in order.
                    distanceToPlayer = Vector3.Distance(GetPosition(), target.GetPosition());
                    if (distanceToPlayer > DISTANCE_TO_ENGAGE) {
                        // Not there yet
                        MoveTo(target.GetPosition());
                    } else {
                        StopMoving();

                        // First case: the target is in the battle Overmap is currently running, so
                        // the hero reinforces at GameHandler.overmapNode.
                        if (Overmap.IsCurrentlyEngagedInBattle(target.GetArmy())) {
                            // Target already in battle
                            state = State.EngagedInOvermapBattle;
                            Overmap.HeroReinforcedNode(this, GameHandler.overmapNode, false);
                        } else if (Overmap_Battle.IsArmyEngagedInBattle(target.GetArmy())) {
                            // Target is engaged in another battle
                            Overmap_Battle overmapBattle = Overmap_Battle.GetBattleWithUnit(target);
                            bool battleAlreadyExisted = false;
                            state = State.EngagedInOvermapBattle;
                            Overmap.HeroReinforcedNode(this, overmapBattle.battleLocationOvermapNode, battleAlreadyExisted);
                        } else {
                            // Target is not in battle, begin battle!
                            Overmap_Battle.BeginBattle(this, target);
                        }
                    }
                }
                break;

            case State.EngagedInOvermapBattle:
                // Engaged in Battle
                break;


            case State.GoingToGrabReinforcements:

                // Castles count as reached within 10 units, a wider radius than the 5 used for
                // roam positions and reinforce nodes.
                float distanceToGrabReinforcementsPoint = Vector3.Distance(GetPosition(), nodeToGrabReinforcements.GetPosition());

                if (distanceToGrabReinforcementsPoint > 10f) {
                    // Not there
                    MoveTo(nodeToGrabReinforcements.GetPosition());
                } else {
                    // Already there
                    StopMoving();
                    
                    timerWaitingToGrabReinforcements += Overmap.deltaTime;
                    if (timerWaitingToGrabReinforcements >= 10f) {
                        // Timed out
                        PickBetterNodeToGrabReinforcements();
                    } else {
                        // Friendly heroes take one soldier per 0.25 seconds. Enemies take one per
                        // 0.075 seconds during the massive boost (0.25 − 0.175), otherwise one per
                        // 0.5 seconds, or 0.625 seconds with fewer than 3 friendly regions.
                        grabReinforcementsTimer -= Overmap.deltaTime;
                        if (grabReinforcementsTimer <= 0f) {
                            grabReinforcementsTimer += .25f;

                            if (IsEnemy()) {
                                // Add more timer to grab reinforcements when enemy is weakly boosted
                                if (GameState.IsEnemyMidGameMassiveBoostActive()) {
                                    grabReinforcementsTimer -= .175f;
                                } else {
                                    grabReinforcementsTimer += .25f;
                                    if (Overmap.GetFriendlyRegionAmount() < 3) {
                                        grabReinforcementsTimer += .125f;
                                    }
                                }
                            }

                            int amount = nodeToGrabReinforcements.TryTakeUnits(1);
                            if (amount > 0) {
                                // Either village has soldiers or is fresh (0) and it's not an agressive town
                                timerWaitingToGrabReinforcements = 0f;
                            }
                            // Zero is added when the castle gave nothing, and the waiting timer
                            // keeps counting toward the 10-second switch.
                            GetArmy().AddSoldierAmount(amount);
                            // The hero is done when it reaches its maximum, e.g. 30 of 30, and
                            // returns to roaming.
                            if (GetArmy().soldierAmount >= initialSoldierAmount) {
                                // Has enough soldiers
                                nodeToGrabReinforcements = null;
                                state = State.Roaming;
                            }
                        }
                    }
                }

                // If the castle now belongs to the other side, the nearest-castle choice is made
                // again.
                if (state == State.GoingToGrabReinforcements) {
                    // Still going
                    if (nodeToGrabReinforcements != null && nodeToGrabReinforcements.IsEnemy() != IsEnemy()) {
                        // Node is not from same enemy/not enemy
                        GoGrabReinforcements();
                    }
                }

                break;
        }

    }

    private void MoveTo(Vector3 pos) {
        heroMovement.MoveTo1s(pos);
    }

    private void StopMoving() {
        heroMovement.StopMoving();
    }

    // ------ Finalize Day -------

    public static void PlayerRequestHelpForFinalRegion(OvermapNode target) {
        foreach (Overmap_Hero hero in Overmap.heroList) {
            if (hero.IsPlayer()) continue;
            if (hero.IsEnemy()) continue;
            if (Vector3.Distance(hero.GetPosition(), Overmap.overmapPlayer.GetPosition()) < 250f) {
                hero.RequestingHelp(target.overmapNodeArmyHolder);
            }
        }
    }

    // ------ Methods -------

    public void RequestingHelp(IOvermapBattleable requestedTarget) {
        if (state == State.Roaming || state == State.ChasingTarget) {
            // Only respond to help request when hero is roaming or chasing target
            IOvermapBattleable prevTarget = target;

            target = requestedTarget;

            if (target != prevTarget) {
                Event_Speaker.Broadcast(Event_Trigger.OvermapHero_ChangedTarget, new object[] { this, prevTarget, target });
            }
        }
    }

    /// <summary>
    /// Same rule as RequestingHelp; ChasingTarget uses it to pull nearby allies onto an
    /// outnumbering target.
    /// </summary>
    private void HeroRequestingHelp(Overmap_Hero hero, IOvermapBattleable requestedTarget) {
        if (state == State.Roaming || state == State.ChasingTarget) {
            // Only respond to help request when hero is roaming or chasing target
            IOvermapBattleable prevTarget = target;

            target = requestedTarget;

            if (target != prevTarget) {
                Event_Speaker.Broadcast(Event_Trigger.OvermapHero_ChangedTarget, new object[] { this, prevTarget, target });
            }
        }
    }

    // ------ Interface IGoingToReinforce ------

    public bool IsGoingToReinforce(OvermapNode overmapNode) {

        if (target != null) {
            if (state == State.ChasingTarget || state == State.Roaming) {
                if (Overmap.IsCurrentlyEngagedInBattle(target.GetArmy())) {
                    return (overmapNode == GameHandler.overmapNode);
                }
            }
        }

        if (state == State.GoingToHelpPlayer) {
            return (overmapNode == GameHandler.overmapNode);
        }

        return false;
    }

    // ------ Interface IOvermapBattleable ------

    public int GetMaxSoldierAmount() {
        return initialSoldierAmount;
    }

    /// <summary>
    /// Damage is the soldier count divided by 20 and rounded, plus a level bonus. A level-7
    /// friendly hero with 45 soldiers gets floor(7/2)=3, +1 for level 3 or more, +1 for level 7 or
    /// more, +1 friendly bonus = 6, plus round(2.25)=2, for 8 in total. RoundToInt sends .5 to the
    /// even integer, so 50 soldiers give 2 and 70 give 4.
    /// </summary>
    public int GetOvermapBattleDamage() {
        // Loaded player heroes have no heroInfo and deal a flat 1.
        if (heroInfo == null) return 1;
        int levelBonus = Mathf.FloorToInt(heroInfo.level / 2);

        if (heroInfo.level >= 3) {
            levelBonus++;
        }
        if (heroInfo.level >= 7) {
            levelBonus++;
        }

        if (!IsEnemy()) {
            // Friendly bonus
            levelBonus += 1;
        }

        return Mathf.RoundToInt(GetArmy().soldierAmount / 20f) + levelBonus;
    }

    public void OvermapDamage(int damage) {
        GetArmy().RemoveSoldierAmount(damage);
    }

    public void BattleOver() {
        // The knight-defeated stat counts only when a non-player enemy hero ends the battle with a
        // depleted army.
        if (!IsPlayer() && GetArmy().IsDepleted() && IsEnemy()) {
            // Defeated a Knight
            GameState_Stats.AddStats(GameState_Stats.Type.KnightDefeated);
        }


        EndOvermapBattle();
    }

    // ------ NPC Battling methods ------
    
    private void FindTarget() {

        IOvermapBattleable prevTarget = target;


        // Check whether target is still valid
        if (target != null) {
            // Test for incarnations of invalid target

            /* Node army targets do not get wiped, but regular heroes do
                 Therefore, do not allow node to not be a target upon its depletion */

            if (!(target is Overmap_NodeArmyHolder) && target.GetArmy().IsDepleted()) {
                // Depleted unit targets are dropped here, while node army holders survive the
                // check.
                target = null;
            }

            if (target != null && target.IsEnemy() == IsEnemy()) {
                // Target is same team as this, retarget
                target = null;
            }

            if (target != null && !ShouldAttack(target)) {
                // Does not meet attack critera, retarget
                target = null;
            }

            if (target != null && target is IOvermapUnit) {
                if (!Overmap.OvermapUnitStillAlive((IOvermapUnit)target)) {
                    // Unit already dead
                    target = null;
                }
            }

            // The player is not chased while fighting in the starting region's castle.
            if (target != null && target.IsPlayer() && Overmap.IsCurrentlyEngagedInBattle(target.GetArmy()) && GameHandler.overmapNode == Overmap.regionList[0].castle) {
                // Stop chasing player if he's engaged inside castle
                target = null;
            }
        }

        findTargetTimer -= Overmap.deltaTime;
        if (findTargetTimer > 0f) return;

        // Assigned rather than added, so the next full scan is exactly 0.2 seconds after this one.
        findTargetTimer = .2f;

        List<IOvermapBattleable> overmapBattleableList = Overmap.GetOvermapBattleableList();
        foreach(IOvermapBattleable testTarget in overmapBattleableList) {
            if (this == testTarget) {
                // Do not target own self
                continue;
            }
            // While ShouldForceAttackVillage holds, the player is skipped as a target.
            if (testTarget.IsPlayer() && GameState.ShouldForceAttackVillage()) {
                continue;
            }
            if (IsEnemy() == testTarget.IsEnemy()) {
                // Do not target friendlies
                continue;
            }
            // Heroes gathering reinforcements report that they cannot be attacked, so they are
            // never picked here.
            if (!testTarget.CanBeAttacked()) {
                continue;
            }


            // Additional filters for node army holders
            if (testTarget is Overmap_NodeArmyHolder) {
                Overmap_NodeArmyHolder testTargetNodeArmyHolder = (Overmap_NodeArmyHolder)testTarget;

                if (testTargetNodeArmyHolder.overmapNode.IsDead()) {
                    // Do not target dead nodes
                    continue;
                }

                if (IsEnemy()) {
                    // Enemy hero filters

                    if (testTargetNodeArmyHolder.overmapNode.region == Overmap.regionList[0]) {
                        // Do not target starting region for enemies
                        continue;
                    }

                    if (testTargetNodeArmyHolder.overmapNode.type == OvermapNode.Type.Castle) {
                        // Enemy target castle
                        if (Overmap.map == Overmap.Map.Large && testTargetNodeArmyHolder.overmapNode.region == Overmap.regionList[18]) {
                            // Do not target enemy castle
                            continue;
                        }
                        if (!testTargetNodeArmyHolder.overmapNode.IsCastleVulnerable()) {
                            // Castle is not yet vulnerable
                            continue;
                        }
                    }

                } else {
                    // Friendly hero filters

                    if (Overmap.map == Overmap.Map.Large && testTargetNodeArmyHolder.overmapNode.region == Overmap.regionList[18]) {
                        // Do not target own base
                        continue;
                    }
                    
                    if (testTargetNodeArmyHolder.overmapNode.type == OvermapNode.Type.Castle) {
                        // Enemy target castle
                        if (!testTargetNodeArmyHolder.overmapNode.IsCastleVulnerable()) {
                            // Castle is not yet vulnerable
                            continue;
                        }
                    }

                }
            } else {
                // Not node army holder, probably unit army holder
                if (testTarget.GetArmy().IsDepleted()) {
                    // Unit is depleted, ignore
                    continue;
                }
            }

            if (testTarget.IsPlayer() && Overmap.IsCurrentlyEngagedInBattle(testTarget.GetArmy()) && GameHandler.overmapNode == Overmap.regionList[0].castle) {
                // Do not chase player if he is already engaged inside base
                continue;
            }

            if (!ShouldAttack(testTarget)) {
                // Does not meet attack critera, ignore
                continue;
            }


            // The radius is 80 while the hero is inside its roam region and 40 outside it. A hero
            // outside its region ignores a target 50 units away that it would take when inside.
            float searchDistance = 80f;
            Region region = Region.GetRegionWithPosition(GetPosition());
            if (region != roamRegion) {
                // Outside region, shorten search distance
                searchDistance = 40f;
            }

            // The comparison is strict, so a target exactly at the radius is skipped, and among
            // candidates the nearer one wins.
            if (Vector3.Distance(GetPosition(), testTarget.GetPosition()) < searchDistance) {
                // Close enough to target
                if (target == null) {
                    target = testTarget;
                } else {
                    // Already had target, test for closest target
                    if (Vector3.Distance(GetPosition(), testTarget.GetPosition()) < Vector3.Distance(GetPosition(), target.GetPosition())) {
                        // New target is closer
                        target = testTarget;
                    }
                }
            }
        }

        if (target != prevTarget) {
            Event_Speaker.Broadcast(Event_Trigger.OvermapHero_ChangedTarget, new object[] { this, prevTarget, target });
        }
    }

    /// <summary>
    /// Travel time is shortened by DISTANCE_TO_ENGAGE, matching where the hero stops. It returns -1
    /// when the hero has no target in a battle and is not going to help the player.
    /// </summary>
    public float GetTimeToArriveAtReinforceNode() {

        if (target != null) {
            if (Overmap.IsCurrentlyEngagedInBattle(target.GetArmy())) {
                return Overmap.GetTimeToTravel(GetPosition(), target.GetPosition(), speed, -DISTANCE_TO_ENGAGE);
            }
        }
        
        if (state == State.GoingToHelpPlayer) {
            return Overmap.GetTimeToTravel(GetPosition(), Overmap.overmapPlayer.GetPosition(), speed, -DISTANCE_TO_ENGAGE);
        }

        return -1f;
    }

    /// <summary>
    /// Any unit with at most 1.3 times this army is attacked. A bigger one is attacked only if some
    /// same-team, non-player, non-depleted hero is within 70 (enemy) or 120 (friendly) units. With
    /// 30 soldiers a target of 39 is taken alone, while 40 needs a helper.
    /// </summary>
    private bool ShouldAttack(IOvermapBattleable unit) {
        if (unit.GetArmy().soldierAmount > GetArmy().soldierAmount * 1.3f) {
            // Enemy is too powerful
            float distanceToEnemies = IsEnemy() ? 70f : 120f;
            List<Overmap_Hero> friendlyHeroesCallForHelp = GetHeroesInRange(GetPosition(), distanceToEnemies, IsEnemy(), this, true, true);
            return friendlyHeroesCallForHelp.Count > 0;
        } else {
            // Go for it
            return true;
        }
    }

    /// <summary>
    /// Returns the assigned roam region, which can differ from the region the hero is standing in.
    /// </summary>
    public Region GetRegion() {
        return roamRegion;
    }

    /// <summary>
    /// Only the region changes; the current roamPosition stays until the next pick.
    /// </summary>
    public void SetRoamRegion(Region roamRegion) {
        this.roamRegion = roamRegion;
    }

    /// <summary>
    /// Zeroing the timer means the next frame spent at the new position already passes the
    /// countdown and picks again.
    /// </summary>
    public void SetupNewRoamPositionImmediate() {
        SetupNewRoamPosition();
        roamTimer = 0f;
    }

    private void SetupNewRoamPosition() {
        // Integer Random.Range excludes the upper bound, so any roamer area index from 0 to
        // Count−1 can come up.
        roamPosition = roamRegion.roamerAreas[UnityEngine.Random.Range(0, roamRegion.roamerAreas.Count)];
    }

    public void TeleportToRoamPosition() {
        // The z component of roamPosition is dropped when it is stored into the Vector2 position.
        position = roamPosition;
    }

    // ------ Skeleton & Hero Info ------

    public Texture2D GetSkeletonSpriteSheet() {
        return skeleton.GetSkeletonSpriteSheet();
    }

    public Texture2D GetSkeletonSpriteSheetOvermap() {
        return skeleton.GetSkeletonSpriteSheetOvermap();
    }

    // ------ LOGIC ------

    public void AddSoldierAmount(int amount) {
        army.AddSoldierAmount(amount);
    }

    public void RemoveSoldierAmount(int amount) {
        army.RemoveSoldierAmount(amount);
    }

    /// <summary>
    /// For the player, overmap input is disabled, building UI is closed and the battle window opens
    /// for this battle. For an NPC, the target is cleared and movement stops until
    /// EndOvermapBattle.
    /// </summary>
    public void BeginOvermapBattle(Overmap_Battle overmapBattle) {
        this.overmapBattle = overmapBattle;
        if (IsPlayer()) {
            OvermapControls.isEnabled = false;
            OvermapSceneHandler.SetActiveBuilding(null);
            Window_BuildingInfo.Hide();
            OvermapWindow_Battle.Show(overmapBattle.battleLocationOvermapNode, overmapBattle.GetFriendlyArmies(), overmapBattle.GetEnemyArmies(), Region.GetRegionWithPosition(position), true);
        } else {
            // NPC
            target = null;
            state = State.EngagedInOvermapBattle;
            StopMoving();
        }
    }

    /// <summary>
    /// Applies the same below-half rule as Roaming, so a hero leaves a costly battle straight for
    /// reinforcements.
    /// </summary>
    public void EndOvermapBattle() {
        target = null;
        overmapBattle = null;

        if (!IsPlayer()) {
            // NPC

            if (GetArmy().IsDepleted() || GetArmy().soldierAmount < initialSoldierAmount*.5f) {
                // Low on soldiers, go get Reinforcements!
                GoGrabReinforcements();
            } else {
                state = State.Roaming;
            }
        }
    }

    /// <summary>
    /// Switches to the nearest castle for this side, other than the current one, that has soldiers.
    /// If none has any, the current castle stays. The wait timer resets either way, so the hero
    /// waits another 10 seconds.
    /// </summary>
    private void PickBetterNodeToGrabReinforcements() {
        List<OvermapNode> castleListSortedByClosest = Overmap.GetCastleListSortedByClosest(GetPosition(), IsEnemy());

        for (int i=0; i<castleListSortedByClosest.Count; i++) {
            if (castleListSortedByClosest[i] == nodeToGrabReinforcements) {
                // Ignore current node
                continue;
            }

            if (castleListSortedByClosest[i].GetArmy().soldierAmount > 0) {
                // This castle has soldiers
                nodeToGrabReinforcements = castleListSortedByClosest[i];
                break;
            }
        }

        timerWaitingToGrabReinforcements = 0f;
    }

    /// <summary>
    /// Takes the nearest castle and looks further only if that one is depleted. If every castle is
    /// empty, the nearest one is kept. With no castles at all it returns without changing the state
    /// or the node.
    /// </summary>
    private void GoGrabReinforcements() {
        List<OvermapNode> castleListSortedByClosest = Overmap.GetCastleListSortedByClosest(GetPosition(), IsEnemy());
        if (castleListSortedByClosest.Count <= 0) {
            // No castles, stop
            return;
        }
        nodeToGrabReinforcements = castleListSortedByClosest[0];
        if (nodeToGrabReinforcements.GetArmy().IsDepleted()) {
            for (int i=1; i<castleListSortedByClosest.Count; i++) {
                if (castleListSortedByClosest[i].GetArmy().soldierAmount > 0) {
                    // This castle has soldiers
                    nodeToGrabReinforcements = castleListSortedByClosest[i];
                    break;
                }
            }
        }
        timerWaitingToGrabReinforcements = 0f;
        state = State.GoingToGrabReinforcements;
    }

    public OvermapNode GetDefendingOvermapNode() {
        // Each call asks Overmap to generate a wilderness node for this hero.
        return Overmap.GenerateWildernessNode(this);
    }

    public void NodeRaided() {
    }

    public Vector3 GetPosition() {
        return position;
    }

    public bool IsPlayer() {
        return isPlayer;
    }

    public bool IsEnemy() {
        return isEnemy;
    }

    public bool IsDead() {
        // Reports dead from army depletion alone.
        return army.IsDepleted();
    }

    public Army GetArmy() {
        return army;
    }

    public bool CanBeAttacked() {
        // A hero heading to or waiting at a castle cannot be attacked.
        return state != State.GoingToGrabReinforcements;
    }

    public int GetSoldierAmountMax() {
        // Returns the same value as GetMaxSoldierAmount.
        return initialSoldierAmount;
    }

    // ------ STATIC METHODS ------

    public static Overmap_Hero GetHeroWithArmy(Army army) {
        // Matches by army reference and returns null when no hero holds it.
        foreach(Overmap_Hero hero in Overmap.heroList) {
            if (hero.GetArmy() == army) {
                return hero;
            }
        }
        return null;
    }

    /// <summary>
    /// Keeps heroes on the team given by teamIsEnemy within range, inclusive of the boundary,
    /// skipping ignore and optionally the player and depleted armies.
    /// </summary>
    public static List<Overmap_Hero> GetHeroesInRange(Vector3 position, float range, bool teamIsEnemy, Overmap_Hero ignore, bool ignoreDepleted, bool ignorePlayer) {
        List<Overmap_Hero> returnList = new List<Overmap_Hero>();
        foreach(Overmap_Hero hero in Overmap.heroList) {
            if (hero.IsEnemy() != teamIsEnemy) {
                // Wrong team
                continue;
            }

            if (hero == ignore) {
                // Ignore current hero
                continue;
            }

            if (hero.IsPlayer() && ignorePlayer) {
                // Ignore player
                continue;
            }

            if (hero.GetArmy().IsDepleted() && ignoreDepleted) {
                // Ignore depleted army
                continue;
            }

            if (Vector3.Distance(position, hero.GetPosition()) <= range) {
                // In Range
                returnList.Add(hero);
            }
        }
        return returnList;
    }

    /* -------------------- SAVING AND LOADING -------------------- */

    public static string Save_Static(Overmap_Hero single) {
        return single.Save();
    }

    public string Save() {
        // Order must match the indexes the string constructor reads: 0 position, 1 player flag, 2
        // enemy flag, 3 skeleton, 4 maximum, 5 heroInfo (empty for the player), 6 current
        // soldiers, 7 roam region index, 8 followPlayer.
        string[] toSave = new string[9] {
            MyUtils.Save_Vector2(position, 1000),
            isPlayer ? "1" : "0",
            isEnemy ? "1" : "0",
            skeleton.SaveSkeleton(),
            "" + initialSoldierAmount,
            heroInfo == null ? "" : heroInfo.Save(),
            "" + army.soldierAmount,
            "" + MyUtils.Save_Index(Overmap.regionList, roamRegion),
            followPlayer ? "1" : "0"
        };
        // Loading splits on this separator, so no field's text may contain it.
        return string.Join("#OVERMAPHERO#", toSave);
    }

    public static Overmap_Hero Load(string save) {
        return new Overmap_Hero(save);
    }

}
