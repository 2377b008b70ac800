/*
 * Runs a survival challenge in which the player loses health on a shortening timer and scores by
 * killing enemies camped at four fire pits and roaming a wilderness area. Awake_Before builds the
 * player and combo settings from upgrade levels, Awake hands them to the player, and Start lays
 * out the locations and waits in the Intro state until the intro window calls IntroComplete. In
 * Play, Update drives the bleed, the level clock, each location's respawn logic and the optional
 * friendly archers. Death callbacks on spawned enemies feed AddKillCount, which updates medals and
 * can end the run. GameOver stores the result, grants upgrade tokens and uploads the checked score
 * to the leaderboard.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using myNameSpace;

public class GameHandlerLogic_Challenge_Bleeding : IGameHandlerLogic
{
    /// <summary>
    /// Set in Awake_Before; the nested location and friendly classes reach the running handler and
    /// its player through it.
    /// </summary>
    public static GameHandlerLogic_Challenge_Bleeding instance;

    /// <summary>
    /// Cap on wilderness heroes: a wilderness spawn makes a hero while heroList holds fewer than
    /// this, otherwise it makes a unit.
    /// </summary>
    private const int HERO_WILDERNESS_COUNT = 1;
    private const int UNIT_WILDERNESS_COUNT = 20;
    /// <summary>
    /// Minimum distance from the player for wilderness spawn points and for fire pit respawns.
    /// </summary>
    private const float PLAYER_TOO_CLOSE_DISTANCE = 400f;

    /// <summary>
    /// Kill totals for the medals; SILVER_KILLS also sets each knight hero's hp, so changing it
    /// changes the hero as well.
    /// </summary>
    public const int BRONZE_KILLS = 50;
    public const int SILVER_KILLS = 80;
    public const int GOLD_KILLS = 120;

    /// <summary>
    /// Cleared by AddKillCount when killCount is found lower than its last recorded value; once
    /// false, GameOver uploads 0.
    /// </summary>
    private bool obfuscatedScoreSubmit = true;

    private ChallengesMode.Challenge challenge;
    private State state;
    private Transform logicTransform;

    private Player playerInstance;
    private CustomPlayerInfo playerInfo;
    private CustomComboInfo comboInfo;

    private float levelTimer;
    private int level;

    private float bleedTimer;
    private float bleedTimerMax;
    private Damage_Info bleedDamage;

    private GameMode_Challenge_Bleeding.Score score;
    private int obfuscatedScore_0;
    private int obfuscatedScore_1;
    private int obfuscatedScore_2;
    private GameMode_Challenge_Bleeding.Upgrades challengeUpgrades;

    /// <summary>
    /// Medals reached in this run, as opposed to score.ReachedBronzeBefore and the others, which
    /// reflect stored results.
    /// </summary>
    private bool b_ReachedBronze;
    private bool b_ReachedSilver;
    private bool b_ReachedGold;

    /// <summary>
    /// Run totals passed to score.NewScore and the game over window.
    /// </summary>
    private int killCount;
    private int refreshCount;
    private int friendlyKills;
    private int healCount;
    private int knightsKilled;

    private Window_Challenge_MedalCountdown windowMedalCountdown;

    /// <summary>
    /// Built in Start with one entry per Location value; Update, NextLevel and the spawn methods
    /// index it for every enum value, so each value needs an entry.
    /// </summary>
    private Dictionary<Location, LocationInfo> locationInfoDic;
    private List<Vector3> roamPositionList;
    /// <summary>
    /// Null unless the Friendlies upgrade is above zero; Update checks for null before using it.
    /// </summary>
    private FriendlyUnitsHandler friendlyUnitsHandler;

    public GameHandlerLogic_Challenge_Bleeding()
    {
    }

    /// <summary>
    /// Must run before Awake, which passes playerInfo and comboInfo to the player.
    /// </summary>
    public void Awake_Before()
    {
        instance = this;

        challengeUpgrades = GameMode_Challenge_Bleeding.Upgrades.instance;
        score = GameMode_Challenge_Bleeding.Score.instance;

        // Passive combo energy is the challenge upgrade effect times the main upgrade effect, or 0
        // when the challenge upgrade is not above zero.
        float comboEnergy = challengeUpgrades.IsAboveZero(GameMode_Challenge_Bleeding.Upgrades.Type.PassiveCombo) ? challengeUpgrades.GetLevelEffect(GameMode_Challenge_Bleeding.Upgrades.Type.PassiveCombo) * ChallengesMode.MainUpgrades.instance.GetLevelEffect(ChallengesMode.MainUpgrades.Type.PassiveCombo) : 0;
        // Base 200 scaled by the HealthMax effect and truncated: an effect of 1.25 gives 250.
        int maxHealth = (int)(200 * ChallengesMode.MainUpgrades.instance.GetLevelEffect(ChallengesMode.MainUpgrades.Type.HealthMax));
        float dashCooldown = 3f * ChallengesMode.MainUpgrades.instance.GetLevelEffect(ChallengesMode.MainUpgrades.Type.DashTimer);
        playerInfo = new CustomPlayerInfo(comboEnergy, 0, maxHealth, challengeUpgrades.GetLevelEffect(GameMode_Challenge_Bleeding.Upgrades.Type.ViewDistance), 73f * ChallengesMode.MainUpgrades.instance.GetLevelEffect(ChallengesMode.MainUpgrades.Type.MovementSpeed), 1.65f, dashCooldown, 30, 2);
        playerInfo.skeleton = ChallengesMode.GetISkeleton();

        // Combo
        comboInfo = new CustomComboInfo();
        comboInfo.healing = 3;
        comboInfo.refresh = 1;
        // Combo_CustomGetEffect supplies the heal amount and the refresh values from the challenge
        // upgrades.
        comboInfo.CustomGetEffect += Combo_CustomGetEffect;

        GameState.playerInfo = playerInfo;
        GameState.comboInfo = comboInfo;
    }

    public void Awake()
    {
        // Bleed starts at one hit every half second; NextLevel shortens the interval, while
        // bleedDamage stays the same object for every tick.
        bleedTimerMax = 0.5f;
        bleedTimer = bleedTimerMax;
        bleedDamage = new Damage_Info(1, 1, 1, 1, 1, 1);

        playerInstance = Player.instance;
        playerInstance.Init(playerInfo, comboInfo);
        Window_HitCounter.SetSpecialBarsMax(playerInfo.GetSpecialsBarsMax());
    }

    public void Start()
    {
        Window_Info.HideTop();
        // Shows the stored best kill count and whether bronze and silver were reached before.
        Window_Challenge_Bleeding_Info.Show(score.killCount, score.ReachedBronzeBefore(), score.ReachedSilverBefore());
        // The run stays in Intro with controls off until the intro window calls IntroComplete.
        Window_Challenge_Bleeding_Intro.Show(IntroComplete);

        windowMedalCountdown = Window_Challenge_MedalCountdown.GetInstance("Window_Challenge_Bleeding_MedalCountdown");

        Window_Tutorial.Show(Window_Tutorial.State.Controls);
        // Hides the controls tutorial once the 10 second timer fires.
        FunctionTimer.NewFunc(
        () => {
            Window_Tutorial.Hide(Window_Tutorial.State.Controls);
        }, 10f);

        // Returning false refuses the player's second chance each time it is asked.
        playerInstance.CanTriggerSecondChance = delegate
        {
            return false;
        };
        playerInstance.OnPlayerDeath += OnPlayerDeath;
        playerInstance.OnPlayerComboComplete += OnPlayerComboComplete;
        playerInstance.OnPlayerHealed += OnPlayerHealed;

        roamPositionList = MapAreas.specialAreasDic["RoamPositions"];

        Transform mapSpecialsContainer = GameHandler.GetMapSpecialsContainer();

        locationInfoDic = new Dictionary<Location, LocationInfo>();
        // Firepit_1 to Firepit_4 get LocationInfo_Firepit through the default case; Wilderness
        // gets LocationInfo_Wilderness.
        foreach (Location location_ in Enum.GetValues(typeof(Location)))
        {
            LocationInfo locationInfo;
            switch (location_)
            {
                default:
                    locationInfo = new LocationInfo_Firepit();
                    break;
                case Location.Wilderness:
                    locationInfo = new LocationInfo_Wilderness();
                    break;
            }

            // Set location position
            locationInfo.location = location_;

            // Looks for a map child named after the location; if none is found, position keeps the
            // zero vector.
            Transform t = mapSpecialsContainer.Find(""+locationInfo.location);
            if (t != null)
            {
                locationInfo.position = t.localPosition;
            }

            // The dictionary indexer throws if the map has no area named after the location plus
            // "_RoamPositions", so every location needs one.
            locationInfo.roamPositionList = MapAreas.specialAreasDic[locationInfo.location + "_RoamPositions"];

            locationInfoDic[location_] = locationInfo;

            // Each location replaces the one-Minion, level-0 rotation set by the LocationInfo
            // constructor.
            switch (location_)
            {
                case Location.Firepit_1:
                    UnityEngine.Object.Instantiate(SpriteHolder.instance.t_pfBuildingDumb_FirePit, locationInfo.position, Quaternion.identity);

                    // Levels are shifted down by 4 and clamped to 0..2 at spawn, so early spawns
                    // come out at level 0: {0,0,2,2} becomes {-4,-4,-2,-2}.
                    locationInfo.unitLevelList = new List<int>{ 0, 0, 2, 2 };
                    for (int i = 0; i < locationInfo.unitLevelList.Count; i++)
                        locationInfo.unitLevelList[i] -= 4;

                    locationInfo.unitTypeList = new List<Unit.Type>{ Unit.Type.Minion };
                    break;
                case Location.Firepit_2:
                    UnityEngine.Object.Instantiate(SpriteHolder.instance.t_pfBuildingDumb_FirePit, locationInfo.position, Quaternion.identity);

                    locationInfo.unitLevelList = new List<int>{ 0, 2, 2, 2, 4 };
                    for (int i = 0; i < locationInfo.unitLevelList.Count; i++)
                        locationInfo.unitLevelList[i] -= 4;

                    locationInfo.unitTypeList = new List<Unit.Type>{ Unit.Type.Minion, Unit.Type.Shielder };
                    break;
                case Location.Firepit_3:
                    UnityEngine.Object.Instantiate(SpriteHolder.instance.t_pfBuildingDumb_FirePit, locationInfo.position, Quaternion.identity);

                    locationInfo.unitLevelList = new List<int>{ 2, 2, 4 };
                    for (int i = 0; i < locationInfo.unitLevelList.Count; i++)
                        locationInfo.unitLevelList[i] -= 4;

                    locationInfo.unitTypeList = new List<Unit.Type>{ Unit.Type.Minion, Unit.Type.Shielder, Unit.Type.Shielder };
                    break;
                case Location.Firepit_4:
                    UnityEngine.Object.Instantiate(SpriteHolder.instance.t_pfBuildingDumb_FirePit, locationInfo.position, Quaternion.identity);

                    locationInfo.unitLevelList = new List<int>{ 2, 4, 4 };
                    for (int i = 0; i < locationInfo.unitLevelList.Count; i++)
                        locationInfo.unitLevelList[i] -= 4;

                    locationInfo.unitTypeList = new List<Unit.Type>{ Unit.Type.Minion, Unit.Type.Minion, Unit.Type.Shielder };
                    break;
                case Location.Wilderness:
                    // The wilderness places no fire pit object; its spawn points come from its
                    // roam positions.
                    locationInfo.unitTypeList = new List<Unit.Type>{ Unit.Type.Arrow };
                    locationInfo.unitLevelList = new List<int>{ 0, 2, 2, 2, 4, 4 };
                    for (int i = 0; i < locationInfo.unitLevelList.Count; i++)
                        locationInfo.unitLevelList[i] -= 4;
                    break;
            }
        }

        // Starts at 1; the first Play frame moves it to 2 because levelTimer starts at 0.
        level = 1;
        state = State.Intro;

        if (challengeUpgrades.IsAboveZero(GameMode_Challenge_Bleeding.Upgrades.Type.Friendlies))
        {
            friendlyUnitsHandler = new FriendlyUnitsHandler((int)challengeUpgrades.GetLevelEffect(GameMode_Challenge_Bleeding.Upgrades.Type.Friendlies));
        }

        // Controls stay off until IntroComplete turns them on.
        GameHandler.activeControls = false;
    }

    public void Update()
    {
        switch (state)
        {
            case State.Intro:
                break;
            case State.Play:
                // Level clock: one NextLevel per 4 seconds; adding 4 instead of resetting keeps
                // the overshoot of a long frame.
                levelTimer -= Time.deltaTime;
                if (levelTimer <= 0)
                {
                    levelTimer += 4f;
                    NextLevel();
                }

                // Bleed tick: when the interval runs out the player takes bleedDamage, blood is
                // spawned and the HP bar is refreshed.
                bleedTimer -= Time.deltaTime;
                if (bleedTimer <= 0f)
                {
                    bleedTimer += bleedTimerMax;
                    playerInstance.Damage(bleedDamage);
                    Blood_Handler.SpawnBlood(playerInstance.GetPosition(), MyUtils.GetRandomDir());
                    Window_Challenge_Bleeding_Info.UpdateHPBarSize(playerInstance.GetHealthRatio());
                }

                foreach (Location location_ in Enum.GetValues(typeof(Location)))
                {
                    LocationInfo locationInfo = locationInfoDic[location_];
                    locationInfo.Update();
                }

                if (friendlyUnitsHandler != null)
                {
                    friendlyUnitsHandler.Update();
                }
                break;
            case State.GameOver:
                break;
        }
    }

    /// <summary>
    /// Enables controls, enters Play and fills every location: one batch per fire pit, then
    /// UNIT_WILDERNESS_COUNT wilderness calls, the first making its hero and the other 19 making
    /// units.
    /// </summary>
    private void IntroComplete()
    {
        GameHandler.activeControls = true;
        Window_Challenge_Bleeding_Intro.Hide();
        state = State.Play;

        SpawnEnemiesOnLocation(Location.Firepit_1);
        SpawnEnemiesOnLocation(Location.Firepit_2);
        SpawnEnemiesOnLocation(Location.Firepit_3);
        SpawnEnemiesOnLocation(Location.Firepit_4);
        for (int i = 0; i < UNIT_WILDERNESS_COUNT; i++) SpawnEnemiesOnLocation(Location.Wilderness);
    }

    /// <summary>
    /// Handles only GenericNone, which does nothing.
    /// </summary>
    public void Event_Callback(Event_Trigger trigger, object obj)
    {
        OvermapNode overmapNode = GameHandler.overmapNode;
        switch (trigger)
        {
            case Event_Trigger.GenericNone:
                break;
        }
    }

    private void NextLevel()
    {
        level++;

        // Lower bleed timer
        bleedTimerMax = .5f - .012f*level;
        if (bleedTimerMax < .075f)
        {
            bleedTimerMax = .075f;
        }

        // At levels 7, 14, 21 and so on each rotation entry rises by 1; an entry of -2 reaches 0
        // at level 14 and 2 at level 28. Only spawns made after the change see it.
        if (level % 7 == 0)
        {
            // Increase level or something
            foreach (Location location_ in Enum.GetValues(typeof(Location)))
            {
                LocationInfo locationInfo = locationInfoDic[location_];

                for (int i = 0; i < locationInfo.unitLevelList.Count; i++)
                {
                    locationInfo.unitLevelList[i]++;
                }
            }
        }
    }

    private void SpawnEnemiesOnLocation(Location location)
    {
        LocationInfo locationInfo = locationInfoDic[location];
        SpawnEnemiesOnLocation(locationInfo);
    }

    /// <summary>
    /// Fire pits spawn a ring of units plus one knight hero per call; the wilderness spawns a
    /// single hero or unit per call.
    /// </summary>
    private void SpawnEnemiesOnLocation(LocationInfo locationInfo)
    {
        switch (locationInfo.location)
        {
            default:
                // Units go on positions from GetPositionListAround around the pit centre with
                // radius 80; each takes the next type and level from the location's rotations,
                // which carry on across respawns.
                List<Vector3> posList = MyUtils.GetPositionListAround(locationInfo.position, 80f, 12);
                foreach (Vector3 pos in posList)
                {
                    Unit.Type unitType = locationInfo.GetNextUnitType();
                    int level = locationInfo.GetNextUnitLevel();
                    // Clamp keeps the shifted levels in 0..2: -4 becomes 0 and 3 becomes 2.
                    if (level < 0) level = 0;
                    if (level > 2) level = 2;

                    Unit unit = GameHandler.SpawnUnit(unitType, pos, level, new BehaviourUnit_Challenge_Bleeding_LocationInfo(locationInfo));
                    unit.DestroySquadIcon();
                    locationInfo.unitList.Add(unit);
                    // On death the unit counts one kill and leaves unitList, which the fire pit
                    // reads to detect an empty camp.
                    unit.OnStateDead += (Unit deadUnit) =>
                    {
                        AddKillCount(1);
                        locationInfo.unitList.Remove(deadUnit);
                    };
                    unit.OnKilledBy = Unit_OnKilledBy;
                    unit.OnKilledByObject = Unit_OnKilledByObject;
                }
                
                // Knight stats: hp comes from SILVER_KILLS (80) and xpGiven from
                // UNIT_WILDERNESS_COUNT (20).
                CustomHero_Info customHeroInfo = new CustomHero_Info(hasKnightBody: true, hp: SILVER_KILLS, lvl: 2, xpGiven: UNIT_WILDERNESS_COUNT,
                    moveSpeed: 60f,
                    bodyLength: 100f, bodyWidth: 30f,
                    meleeRange: 5f, meleeCooldown: 30f, meleeDamage: 30,
                    specialActiveInfo: null,
                    fovAttackAction: new Hero_ActionInfo_FovAttack[] { Hero_ActionInfo_FovAttack.Spawn() });

                // The hero starts at a random roam position of this location, so the list must not
                // be empty.
                Vector3 heroPos = locationInfo.roamPositionList[UnityEngine.Random.Range(0, locationInfo.roamPositionList.Count)];

                Hero hero = instance.SpawnHero(customHeroInfo, heroPos, new BehaviourHero_Challenge_Bleeding(locationInfo));
                // A knight death counts five kills and one knightsKilled, and removes it from
                // heroList.
                hero.OnStateDead += delegate(Hero deadHero)
                {
                    AddKillCount(5);
                    knightsKilled++;
                    locationInfo.heroList.Remove(deadHero);
                };
                locationInfo.heroList.Add(hero);
                break;
            case Location.Wilderness:
                Vector3 pos_;
                // Resamples until the point lies at least PLAYER_TOO_CLOSE_DISTANCE from the
                // player, so wilderness spawns land 400 or more units away.
                do
                {
                    pos_ = locationInfo.roamPositionList[UnityEngine.Random.Range(0, locationInfo.roamPositionList.Count)];
                } while (Vector3.Distance(playerInstance.GetPosition(), pos_) < PLAYER_TOO_CLOSE_DISTANCE);

                if (locationInfo.heroList.Count < HERO_WILDERNESS_COUNT)
                {
                    CustomHero_Info customHeroInfo_ = new CustomHero_Info(hasKnightBody: true, hp: SILVER_KILLS, lvl: 2, xpGiven: UNIT_WILDERNESS_COUNT,
                    moveSpeed: 60f,
                    bodyLength: 100f, bodyWidth: 30f,
                    meleeRange: 5f, meleeCooldown: 30f, meleeDamage: 30,
                    specialActiveInfo: null,
                    fovAttackAction: new Hero_ActionInfo_FovAttack[] { Hero_ActionInfo_FovAttack.Spawn() });

                    Vector3 heroPos_ = pos_;
                    Hero hero_ = instance.SpawnHero(customHeroInfo_, heroPos_, new BehaviourHero_Challenge_Bleeding(locationInfo));
                    hero_.OnStateDead += delegate(Hero deadHero)
                    {
                        AddKillCount(5);
                        knightsKilled++;
                        locationInfo.heroList.Remove(deadHero);
                    };
                    locationInfo.heroList.Add(hero_);
                }
                else
                {
                    Unit.Type unitType_ = locationInfo.GetNextUnitType();
                    int level = locationInfo.GetNextUnitLevel();
                    if (level < 0) level = 0;
                    if (level > 2) level = 2;

                    Unit unit_ = GameHandler.SpawnUnit(unitType_, pos_, level, new BehaviourUnit_Challenge_Bleeding_LocationInfo(locationInfo));
                    unit_.DestroySquadIcon();
                    locationInfo.unitList.Add(unit_);
                    unit_.OnStateDead += (Unit deadUnit) =>
                    {
                        AddKillCount(1);
                        locationInfo.unitList.Remove(deadUnit);
                    };
                    unit_.OnKilledBy = Unit_OnKilledBy;
                    unit_.OnKilledByObject = Unit_OnKilledByObject;
                }
                break;
        }
    }

    /// <summary>
    /// Spawns through GameHandler, hides the hero intro, disables respawn and attaches the given
    /// behaviour.
    /// </summary>
    private Hero SpawnHero(CustomHero_Info customHeroInfo, Vector3 position, BehaviourHero behaviourHero)
    {
        Hero hero = GameHandler.SpawnHero(position, customHeroInfo);
        hero.heroParameters.showHeroIntro = false;
        hero.b_CanRespawn = false;

        hero.SetBehaviourHero(behaviourHero);
        return hero;
    }

    /// <summary>
    /// Only kills by a Friendly attacker count toward friendlyKills.
    /// </summary>
    private void Unit_OnKilledBy(Unit unit, ITargetable attacker)
    {
        if (attacker is Friendly)
        {
            friendlyKills++;
        }
    }

    /// <summary>
    /// Every kill by an object counts toward friendlyKills.
    /// </summary>
    private void Unit_OnKilledByObject(Unit unit, ITargetableObject attackerObject)
    {
        friendlyKills++;
    }

    /// <summary>
    /// Adds kill points in Play only, updates the check values, the HUD and the medal countdown,
    /// then awards medals; a medal reached for the first time ever ends the run.
    /// </summary>
    private void AddKillCount(int amount)
    {
        // Kills arriving during Intro or after GameOver are ignored.
        if (state != State.Play) return;

        killCount += amount;
        obfuscatedScore_0 += 3 * amount;
        obfuscatedScore_1 += 2 * amount;

        if (obfuscatedScore_2 - killCount > amount + 5)
        {
            // Mangled kill count
            obfuscatedScoreSubmit = false;
        }
        obfuscatedScore_2 = killCount;
        
        Window_Challenge_Bleeding_Info.UpdateKillCount(killCount);


        HandleMedalCountdown();

        // Each medal fires once per run. A first-ever medal ends the run at once with
        // GameOver(true); a medal held from before lets play continue toward the next. After
        // GameOver, further GameOver calls here return early.
        if (!b_ReachedBronze && killCount >= BRONZE_KILLS)
        {
            b_ReachedBronze = true;
            Window_Challenge_Bleeding_Info.ReachedMedal("Bronze");
            windowMedalCountdown.FlashMedal_Instance(ChallengesMode.GetMedalSprite(ChallengesMode.ChallengeState.Bronze));

            if (!score.ReachedBronzeBefore())
            {
                GameOver(true);
            }
        }
        if (!b_ReachedSilver && killCount >= SILVER_KILLS)
        {
            b_ReachedSilver = true;
            Window_Challenge_Bleeding_Info.ReachedMedal("Silver");
            windowMedalCountdown.FlashMedal_Instance(ChallengesMode.GetMedalSprite(ChallengesMode.ChallengeState.Silver));

            if (!score.ReachedSilverBefore())
            {
                GameOver(true);
            }
        }
        if (!b_ReachedGold && killCount >= GOLD_KILLS)
        {
            b_ReachedGold = true;
            Window_Challenge_Bleeding_Info.ReachedMedal("Gold");
            windowMedalCountdown.FlashMedal_Instance(ChallengesMode.GetMedalSprite(ChallengesMode.ChallengeState.Gold));

            if (!score.ReachedGoldBefore())
            {
                GameOver(true);
            }
        }
    }

    /// <summary>
    /// Shows the kills left to the next unreached medal once in range (40, 65, 100), later checks
    /// overriding earlier ones; e.g. 70 kills with bronze held and silver not shows 10 with the
    /// silver sprite.
    /// </summary>
    private void HandleMedalCountdown()
    {
        int medalCountdown = -1;
        Sprite sprite = ChallengesMode.GetMedalSprite(ChallengesMode.ChallengeState.Bronze);
        if (!b_ReachedBronze && killCount >= 40)
        {
            medalCountdown = BRONZE_KILLS - killCount;
            sprite = ChallengesMode.GetMedalSprite(ChallengesMode.ChallengeState.Bronze);
        }
        if (!b_ReachedSilver && killCount >= 65)
        {
            medalCountdown = SILVER_KILLS - killCount;
            sprite = ChallengesMode.GetMedalSprite(ChallengesMode.ChallengeState.Silver);
        }
        if (!b_ReachedGold && killCount >= 100)
        {
            medalCountdown = GOLD_KILLS - killCount;
            sprite = ChallengesMode.GetMedalSprite(ChallengesMode.ChallengeState.Gold);
        }
        if (medalCountdown > -1)
        {
            windowMedalCountdown.Show_Instance(""+medalCountdown, sprite);
        }
        else
        {
            // With no medal countdown, counts down to the stored best kill count during its last
            // 20 kills and hides once it is matched; e.g. best 30 shows 20 at 10 kills, leaves the
            // window unchanged below 10, and hides at 30.
            int singleHitScore = score.killCount;
            if (killCount < singleHitScore && killCount >= singleHitScore - UNIT_WILDERNESS_COUNT)
            {
                medalCountdown = singleHitScore - killCount;
                windowMedalCountdown.Show_Instance(""+medalCountdown);
            }
            else if (killCount >= singleHitScore)
            {
                windowMedalCountdown.Hide_Instance();
            }
        }
    }

    /// <summary>
    /// Removes the Player_Dead time-scale effect before ending the run.
    /// </summary>
    private void OnPlayerDeath(object sender)
    {
        TimeScaleManager.RemoveEffect(TimeScaleManager.Effect.Player_Dead);
        GameOver(false);
    }

    /// <summary>
    /// Healing, and any other combo through the default, returns the HealAmount upgrade effect as
    /// an int; Refresh returns 20 and the RefreshTimer effect as a float pair.
    /// </summary>
    private object Combo_CustomGetEffect(Player.Combo combo)
    {
        switch (combo)
        {
            default:
            case Player.Combo.Healing:
                return (int)challengeUpgrades.GetLevelEffect(GameMode_Challenge_Bleeding.Upgrades.Type.HealAmount);
            case Player.Combo.Refresh:
                return new float[] {
                    20f,
                    challengeUpgrades.GetLevelEffect(GameMode_Challenge_Bleeding.Upgrades.Type.RefreshTimer)
                };
        }
    }

    /// <summary>
    /// Counts completed Refresh and Healing combos for the run totals; a null combo is ignored.
    /// </summary>
    private void OnPlayerComboComplete(object sender, Player.Combo? combo)
    {
        if (combo != null)
        {
            switch (combo)
            {
                case Player.Combo.Refresh:
                    refreshCount++;
                    break;
                case Player.Combo.Healing:
                    healCount++;
                    break;
            }
        }
    }

    private void OnPlayerHealed(Player player, int amount)
    {
        Window_Challenge_Bleeding_Info.UpdateHPBarSize(player.GetHealthRatio());
    }

    /// <summary>
    /// Runs once per run: the state check makes any call outside Play return.
    /// </summary>
    private void GameOver(bool medalAutoGameOver)
    {
        if (state != State.Play) return;
        GameHandler.activeControls = false;
        state = State.GameOver;

        foreach (Unit unit in Unit.enemyList) unit.SuicideVisual();
        foreach (Unit unit in Unit.friendlyList) unit.SuicideVisual();
        foreach (Hero unit in Hero.instanceList) unit.SuicideVisual();

        // The highest medal reached wins because later checks overwrite earlier ones; null if none
        // was reached.
        Sprite medalSprite = null;
        if(b_ReachedBronze) medalSprite = SpriteHolder.instance.s_MedalBronze;
        if(b_ReachedSilver) medalSprite = SpriteHolder.instance.s_MedalSilver;
        if(b_ReachedGold)   medalSprite = SpriteHolder.instance.s_MedalGold;

        bool isNewScore = score.NewScore(killCount, b_ReachedBronze, b_ReachedSilver, b_ReachedGold, refreshCount, friendlyKills, healCount, knightsKilled);
        // One upgrade token per level gained this run: level 26 at game over gives 25.
        int waitAmount = level - 1;
        Window_Challenge_Bleeding_GameOver.Show(killCount, isNewScore, "", medalSprite, waitAmount, refreshCount, friendlyKills, healCount, knightsKilled);
        ChallengesMode.AddUpgradeTokens(waitAmount);
        ChallengesMode.SaveAll();

        // Shows the stored rank if positive, and replaces OnLeaderboardTopLoaded so that a later
        // load for this challenge updates the line.
        string rankString = "";
        int rank = ChallengeLeaderboard.GetMyRank(challenge);
        if (rank > 0)
        {
            rankString = "LEADERBOARD #" + rank;
        }
        Window_Challenge_Bleeding_GameOver.UpdateLeaderboardString(rankString);
        ChallengeLeaderboard.OnLeaderboardTopLoaded = (ChallengeLeaderboard challengeLeaderboard) => 
        {
            if(challengeLeaderboard.challenge == challenge)
            {
                Window_Challenge_Bleeding_GameOver.UpdateLeaderboardString("LEADERBOARD #" + ChallengeLeaderboard.GetMyRank(challenge));
            }
        };

        int scoreToSubmit = killCount;
        if (obfuscatedScore_0 - obfuscatedScore_1 != scoreToSubmit)
        {
            // Mangled score
            scoreToSubmit = 0;
        }
        if (!obfuscatedScoreSubmit)
        {
            scoreToSubmit = 0;
            Analytics.CustomEvent("fakeScore");
        }

        Debug.Log("Submit Score: " + scoreToSubmit);
        ChallengeLeaderboard.UploadNewScore(challenge, scoreToSubmit);
    }

    private enum State
    {
        Intro,
        Play,
        GameOver,
    }

    public enum Location
    {
        Firepit_1,
        Firepit_2,
        Firepit_3,
        Firepit_4,
        Wilderness,
    }

    /// <summary>
    /// Per-location spawn data: rotations of unit types and levels, the units and heroes alive
    /// there, and its roam points.
    /// </summary>
    public class LocationInfo
    {
        public Location location;
        public Vector3 position;
        public List<Vector3> roamPositionList;

        public List<Unit> unitList;

        public List<Unit.Type> unitTypeList;
        public List<int> unitLevelList;

        public List<Hero> heroList;

        public LocationInfo()
        {
            unitList = new List<Unit>();

            unitTypeList = new List<Unit.Type>{ Unit.Type.Minion };
            unitLevelList = new List<int>{ 0 };

            heroList = new List<Hero>();
        }
        
        /// <summary>
        /// Returns the front entry and moves it to the back, so types cycle: {Minion, Shielder,
        /// Shielder} yields Minion, Shielder, Shielder, Minion and so on. An empty list throws.
        /// </summary>
        public Unit.Type GetNextUnitType()
        {
            Unit.Type unitType = unitTypeList[0];
            unitTypeList.RemoveAt(0);
            unitTypeList.Add(unitType);
            return unitType;
        }

        /// <summary>
        /// Same rotation for levels. With lists of different lengths the type and level pairing
        /// shifts each pass; Firepit_2's 2 types and 5 levels repeat every 10 spawns.
        /// </summary>
        public int GetNextUnitLevel()
        {
            int unitLevel = unitLevelList[0];
            unitLevelList.RemoveAt(0);
            unitLevelList.Add(unitLevel);
            return unitLevel;
        }

        /// <summary>
        /// Does nothing by default; the subclasses drive respawning from here.
        /// </summary>
        public virtual void Update()
        {
        }
    }

    public class LocationInfo_Firepit : LocationInfo
    {
        public State state;
        private float timer;
        
        public LocationInfo_Firepit() : base()
        {
        }

        /// <summary>
        /// Idle checks every 5 s whether every tracked unit is dead, and an empty list counts as
        /// dead since units leave it on death; it then waits 80 s and retries every 5 s until the
        /// player is over PLAYER_TOO_CLOSE_DISTANCE away before respawning. Heroes are not checked.
        /// </summary>
        public override void Update()
        {
            switch (state)
            {
                case State.Idle:
                    timer -= Time.deltaTime;
                    if (timer <= 0f)
                    {
                        timer = 5f;

                        bool dead = true;

                        foreach (Unit unit in unitList)
                        {
                            if (!unit.IsDead())
                            {
                                dead = false;
                                break;
                            }
                        }
                        
                        if (dead)
                        {
                            timer = 80f;
                            state = State.RespawnTimer;
                        }
                    }
                    break;
                case State.RespawnTimer:
                    timer -= Time.deltaTime;
                    if (timer <= 0f)
                    {
                        timer = 5f;

                        if (Vector3.Distance(instance.playerInstance.GetPosition(), position) > PLAYER_TOO_CLOSE_DISTANCE)
                        {
                            state = State.Idle;
                            instance.SpawnEnemiesOnLocation(this);
                        }
                    }
                    break;
            }
        }

        public enum State
        {
            Idle,
            RespawnTimer,
        }
    }

    public class LocationInfo_Wilderness : LocationInfo
    {
        private float timer;

        public LocationInfo_Wilderness() : base()
        {
        }

        public override void Update()
        {
            // Every 4 s adds one spawn if the wilderness has fewer than UNIT_WILDERNESS_COUNT
            // units or no hero; timer starts at 0, so the first Update already tops up.
            timer -= Time.deltaTime;
            if (timer <= 0f)
            {
                timer = 4f;
                
                if(unitList.Count < UNIT_WILDERNESS_COUNT || heroList.Count < 1)
                {
                    instance.SpawnEnemiesOnLocation(this);
                }
            }
        }
    }

    /// <summary>
    /// Keeps up to unitCountMax friendly archers, where unitCountMax is the Friendlies upgrade
    /// effect truncated to int.
    /// </summary>
    public class FriendlyUnitsHandler
    {
        private List<Unit> unitList = new List<Unit>();

        private float timer;
        private int unitCountMax;

        public FriendlyUnitsHandler(int friendliesAmount)
        {
            unitCountMax = friendliesAmount;
            timer = 1f;
        }

        public void Update()
        {
            // First spawn after 1 s, then one archer at the player's position per 5 s while under
            // the cap; dead archers leave unitList and are replaced on later ticks.
            timer -= Time.deltaTime;
            if (timer <= 0f)
            {
                timer = 5f;

                if (unitList.Count < unitCountMax)
                {
                    Unit.Type unitType = Unit.Type.FArrow;
                    int level = 0;
                    Unit unit = GameHandler.SpawnUnit(unitType, instance.playerInstance.GetPosition(), level, new BehaviourUnit_Challenge_Bleeding_FriendlyArrow(instance.playerInstance));
                    
                    unit.DestroySquadIcon();
                    unitList.Add(unit);
                    unit.OnStateDead += (Unit deadUnit) =>
                    {
                        unitList.Remove(deadUnit);
                    };

                    // Each new archer gets its attack and chase distances plus the projectile's
                    // guiding, leading, range and speed set here.
                    Friendly_Arrow arrow = unit as Friendly_Arrow;
                    unit.unitParameters.distTargetIsTooFar = 500f;
                    unit.unitParameters.distTooFarToContinueAttack = 300f;
                    unit.unitParameters.maxFindTargetDistance = 300f;

                    arrow.behaviourParameters.distAttack = 250f;
                    arrow.behaviourParameters.distTargetTooFarMoveCloser = 220f;
                    arrow.behaviourParameters.distTooFarCancelAttack = 300f;

                    arrow.SetBaseSpeed(60f);
                    arrow.SetBaseFrameRateMod(2f);

                    arrow.objectArrowBehaviourParameters.guidedToTarget = true;
                    arrow.objectArrowBehaviourParameters.guidedToTargetAmount = 2f;
                    arrow.objectArrowBehaviourParameters.leadTarget = true;
                    arrow.objectArrowBehaviourParameters.leadTargetAmount = 1f;
                    arrow.objectArrowBehaviourParameters.maxDistanceTravelled = 500f;
                    arrow.objectArrowBehaviourParameters.speed = 250f;
                }
            }
        }
    }
}
