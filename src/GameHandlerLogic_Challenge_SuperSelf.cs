/*
 * Runs in a fixed order: Awake_Before builds the player and combo settings from the challenge and
 * main upgrades and puts them in GameState, Awake hands the same objects to the player, and Start
 * shows the windows, hooks the player's events and sets the first timers. Update does nothing
 * until IntroComplete switches to Play; from then on it advances the clock, level, spawns, pickups
 * and medals each frame. GameOver is the single exit, reached by death or a new medal; it saves
 * the score, pays out tokens and uploads the time.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Drives the SuperSelf challenge battle: the player survives as long as possible, and the time
/// decides the medals (GameMode_Challenge_SuperSelf.Score, the Window_Challenge_SuperSelf_* windows).
/// Soldiers close in on the player, faster with every level; combo bar pickups appear around the
/// player and fill the combo bars that the SuperSelf combo takes.
/// </summary>
public class GameHandlerLogic_Challenge_SuperSelf : IGameHandlerLogic {

    /// <summary>
    /// Seconds of play; HandleMedals compares the run's time against each.
    /// </summary>
    public const float BRONZE_TIME = 40f;
    public const float SILVER_TIME = 80f;
    public const float GOLD_TIME = 120f;

    // Hits that fill a combo bar; a pickup gives the ComboPerPickup upgrade's share of them
    private const int SPECIALS_COUNTER_MAX = 30;
    /// <summary>
    /// Passed to CustomPlayerInfo as the most combo bars the player can hold.
    /// </summary>
    private const int SPECIALS_BARS_MAX = 4;
    /// <summary>
    /// Pickups on the ground at once; a pickup tick that finds this many is skipped, not delayed.
    /// </summary>
    private const int PICKUP_COUNT_MAX = 3;
    /// <summary>
    /// World units between player and pickup under which it is grabbed.
    /// </summary>
    private const float PICKUP_DISTANCE = 12f;

    private enum State {
        Intro,
        Play,
        GameOver,
    }

    /// <summary>
    /// Identifies this challenge for the leaderboard rank and upload.
    /// </summary>
    private ChallengesMode.Challenge challenge = ChallengesMode.Challenge.SuperSelf;

    private State state;
    private Player playerInstance;
    private CustomPlayerInfo playerInfo;
    private CustomComboInfo comboInfo;

    /// <summary>
    /// Only advanced in Play, so the intro does not count.
    /// </summary>
    private float time;
    /// <summary>
    /// Left at 0, so the first frame of play raises level from 1 to 2.
    /// </summary>
    private float levelTimer;
    private int level;
    /// <summary>
    /// Start gives the first soldier 1 second of play and the first pickup 2 seconds.
    /// </summary>
    private float spawnTimer;
    private float pickupTimer;
    /// <summary>
    /// Pickups still on the ground; grabbed ones are taken out in HandlePickups.
    /// </summary>
    private List<Building_Pickup_ComboBar> pickupList;

    /// <summary>
    /// Each flag is set once, so each medal is announced once per run.
    /// </summary>
    private bool b_ReachedBronze;
    private bool b_ReachedSilver;
    private bool b_ReachedGold;

    // Challenge stats
    private int unitsKilled;
    private int superSelfCount;
    private int highestHitCounter;
    private int pickupsGrabbed;
    private int arrowsDodged;

    private GameMode_Challenge_SuperSelf.Score score;
    private GameMode_Challenge_SuperSelf.Upgrades challengeUpgrades;

    public void Awake_Before() {
        challengeUpgrades = GameMode_Challenge_SuperSelf.Upgrades.instance;
        score = GameMode_Challenge_SuperSelf.Score.instance;

        // Health, movement speed and dash timer are each the challenge upgrade's effect times the
        // main upgrade's; the health product is truncated, so 5 × 1.5 gives 7.
        playerInfo = new CustomPlayerInfo(
            0f,
            0,
            (int)(challengeUpgrades.GetLevelEffect(GameMode_Challenge_SuperSelf.Upgrades.Type.HealthMax) * ChallengesMode.MainUpgrades.instance.GetLevelEffect(ChallengesMode.MainUpgrades.Type.HealthMax)),
            150f,
            challengeUpgrades.GetLevelEffect(GameMode_Challenge_SuperSelf.Upgrades.Type.MovementSpeed) * ChallengesMode.MainUpgrades.instance.GetLevelEffect(ChallengesMode.MainUpgrades.Type.MovementSpeed),
            1.65f,
            challengeUpgrades.GetLevelEffect(GameMode_Challenge_SuperSelf.Upgrades.Type.DashTimer) * ChallengesMode.MainUpgrades.instance.GetLevelEffect(ChallengesMode.MainUpgrades.Type.DashTimer),
            SPECIALS_COUNTER_MAX,
            SPECIALS_BARS_MAX
        );
        playerInfo.skeleton = ChallengesMode.GetISkeleton();

        comboInfo = new CustomComboInfo();
        comboInfo.superself = 1;
        // Combo_CustomGetEffect below answers for the combo effects.
        comboInfo.CustomGetEffect += Combo_CustomGetEffect;

        // Stored before Awake, whose Player.Init takes these same objects.
        GameState.playerInfo = playerInfo;
        GameState.comboInfo = comboInfo;
    }

    public void Awake() {
        playerInstance = Player.instance;
        playerInstance.Init(playerInfo, comboInfo);
        // Sizes the hit counter window to the bar maximum.
        Window_HitCounter.SetSpecialBarsMax(playerInfo.GetSpecialsBarsMax());
    }

    public void Start() {
        Window_Info.HideTop();
        // Shows the best time kept from earlier runs and the medals already held.
        Window_Challenge_SuperSelf_Info.Show(score.time, score.ReachedBronzeBefore(), score.ReachedSilverBefore());
        Window_Challenge_SuperSelf_Info.ShowMainBar(1f);
        // Controls stay off until the intro calls IntroComplete.
        Window_Challenge_SuperSelf_Intro.Show(IntroComplete);

        Window_Tutorial.Show(Window_Tutorial.State.Controls);
        // The controls hint goes away 10 seconds after start.
        FunctionTimer.NewFunc(() => {
            Window_Tutorial.Hide(Window_Tutorial.State.Controls);
        }, 10f);

        // The first death ends the run.
        playerInstance.CanTriggerSecondChance = () => false;
        playerInstance.OnPlayerDeath += OnPlayerDeath;
        playerInstance.OnPlayerComboComplete += OnPlayerComboComplete;
        playerInstance.OnJuicyComboCounter_Add += OnJuicyComboCounter_Add;

        pickupList = new List<Building_Pickup_ComboBar>();
        level = 1;
        spawnTimer = 1f;
        pickupTimer = 2f;
        state = State.Intro;

        GameHandler.activeControls = false;
    }

    public void Update() {
        switch (state) {
        case State.Intro:
            break;
        case State.Play:
            // Scaled deltaTime, so a slowed time scale also slows the clock.
            time += Time.deltaTime;
            Window_Challenge_SuperSelf_Info.UpdateTimer(time);
            Window_Challenge_SuperSelf_Info.SetMainBarSize(playerInstance.GetHealthRatio());

            // A level every 4 seconds, the first on the first frame of play
            levelTimer -= Time.deltaTime;
            if (levelTimer <= 0f) {
                // Adding keeps the overshoot, so levels stay on a 4-second beat.
                levelTimer += 4f;
                level++;
            }

            // Soldiers come faster with every level: every 3 seconds at first, every 0.5 at most
            spawnTimer -= Time.deltaTime;
            if (spawnTimer <= 0f) {
                // Level 2 gives 2.9 seconds, level 20 gives 2; the 0.5 floor is reached at level
                // 50, about 192 seconds into play.
                spawnTimer += Mathf.Max(0.5f, 3f - 0.05f * level);
                SpawnEnemy();
            }

            pickupTimer -= Time.deltaTime;
            if (pickupTimer <= 0f) {
                pickupTimer += 5f;
                // The timer still resets every 5 seconds, so a full ground just loses that turn.
                if (pickupList.Count < PICKUP_COUNT_MAX) SpawnPickup();
            }
            HandlePickups();

            // Refreshed every frame, since pickups and hits both change the bars.
            Window_Challenge_SuperSelf_Info.instance.OnComboBarStateChanged(playerInstance.GetSpecialsBars(), playerInfo.GetSpecialsBarsMax(), playerInstance.GetSpecialsCounter(), SPECIALS_COUNTER_MAX);

            // Checked after the frame's spawns, so GameOver here ends the frame's play.
            HandleMedals();
            break;
        case State.GameOver:
            break;
        }
    }

    private void IntroComplete() {
        GameHandler.activeControls = true;
        Window_Challenge_SuperSelf_Intro.Hide();
        state = State.Play;
    }

    public void Event_Callback(myNameSpace.Event_Trigger trigger, object obj) {
    }

    private void HandleMedals() {
        if (!b_ReachedBronze && time >= BRONZE_TIME) {
            b_ReachedBronze = true;
            Window_Challenge_SuperSelf_Info.ReachedMedal("Bronze");
            // A medal not held from an earlier run ends the run at once.
            if (!score.ReachedBronzeBefore()) GameOver();
        }
        if (!b_ReachedSilver && time >= SILVER_TIME) {
            b_ReachedSilver = true;
            Window_Challenge_SuperSelf_Info.ReachedMedal("Silver");
            if (!score.ReachedSilverBefore()) GameOver();
        }
        if (!b_ReachedGold && time >= GOLD_TIME) {
            b_ReachedGold = true;
            Window_Challenge_SuperSelf_Info.ReachedMedal("Gold");
            if (!score.ReachedGoldBefore()) GameOver();
        }
    }

    // A soldier closes in from outside the view; archers join from level 10 (36 seconds), shielders
    // from level 20, and from level 30 they have a health button more
    private void SpawnEnemy() {
        // 150 to 200 units from the player, then clamped into the map, so near an edge a soldier
        // can appear closer.
        Vector3 position = GetPositionOnMap(playerInstance.GetPosition() + MyUtils.GetRandomDir() * Random.Range(150f, 200f));
        Unit.Type unitType = Unit.Type.Minion;
        if (level >= 10 && Random.Range(0, 3) == 0) unitType = Unit.Type.Arrow;
        // Checked after the archer roll and overrides it: from level 20 a soldier is a shielder 1
        // in 3, an archer 2 in 9, a minion 4 in 9.
        if (level >= 20 && Random.Range(0, 3) == 0) unitType = Unit.Type.Shielder;
        Unit unit = GameHandler.SpawnUnit(unitType, position, level >= 30 ? 1 : 0, new BehaviourUnit());
        unit.DestroySquadIcon();
        // 300 covers the 200-unit spawn distance, so a new soldier can find the player.
        unit.unitParameters.maxFindTargetDistance = 300f;
        unit.unitParameters.distTargetIsTooFar = 400f;
        unit.OnStateDead = (Unit u) => {
            unitsKilled++;
        };
        Enemy_Arrow enemyArrow = unit as Enemy_Arrow;
        if (enemyArrow != null) {
            // An arrow that flies its full way without hitting counts as dodged.
            enemyArrow.objectArrowBehaviourParameters.OnArrowReachMaxDistanceTravelled = (Object_Arrow arrow) => {
                // Arrows landing after the game is over are not counted.
                if (state == State.Play) arrowsDodged++;
            };
        }
    }

    private void SpawnPickup() {
        // Nearer than soldiers, 50 to 150 units, clamped the same way.
        Vector3 position = GetPositionOnMap(playerInstance.GetPosition() + MyUtils.GetRandomDir() * Random.Range(50f, 150f));
        Building_Pickup_ComboBar pickup = Object.Instantiate(SpriteHolder.instance.t_pfBuilding_Pickup_ComboBar, position, Quaternion.identity).GetComponent<Building_Pickup_ComboBar>();
        pickup.Setup(false);
        pickupList.Add(pickup);
    }

    // Walking over a pickup fills the combo bars by the upgrade's amount
    private void HandlePickups() {
        for (int i = 0; i < pickupList.Count; i++) {
            Building_Pickup_ComboBar pickup = pickupList[i];
            if (Vector3.Distance(playerInstance.GetPosition(), pickup.GetPosition()) < PICKUP_DISTANCE) {
                pickupList.RemoveAt(i);
                // Steps back after RemoveAt so the next pickup is not skipped.
                i--;
                pickup.GetPickedUp();
                pickupsGrabbed++;
                // The upgrade's effect truncated to a whole number; an effect of 10 adds 10 to the
                // counter and shows "+10".
                int comboPerPickup = (int)challengeUpgrades.GetLevelEffect(GameMode_Challenge_SuperSelf.Upgrades.Type.ComboPerPickup);
                playerInstance.AddSpecialsCounter(comboPerPickup);
                Window_Challenge_SuperSelf_Info.SetMessageText("+" + comboPerPickup, 1f, new Color(1, 1, 1));
            }
        }
    }

    private Vector3 GetPositionOnMap(Vector3 position) {
        OvermapNode overmapNode = GameHandler.overmapNode;
        // Keeps a 20-unit margin inside the map area on each axis.
        position.x = Mathf.Clamp(position.x, overmapNode.mapAreasMin.x + 20f, overmapNode.mapAreasMax.x - 20f);
        position.y = Mathf.Clamp(position.y, overmapNode.mapAreasMin.y + 20f, overmapNode.mapAreasMax.y - 20f);
        return position;
    }

    private object Combo_CustomGetEffect(Player.Combo combo) {
        // SuperSelf lasts as long as its upgrade says.
        return new float[] { challengeUpgrades.GetLevelEffect(GameMode_Challenge_SuperSelf.Upgrades.Type.SuperSelfTimer) };
    }

    private void OnPlayerDeath(object sender) {
        TimeScaleManager.RemoveEffect(TimeScaleManager.Effect.Player_Dead);
        GameOver();
    }

    private void OnPlayerComboComplete(object sender, Player.Combo? combo) {
        // A null combo never matches.
        if (combo == Player.Combo.SuperSelf) superSelfCount++;
    }

    private void OnJuicyComboCounter_Add(int amount) {
        int newCounter = Juicy_ComboCounter.GetCounter();
        // Keeps the highest counter seen in the run.
        if (newCounter > highestHitCounter) highestHitCounter = newCounter;
    }

    private void GameOver() {
        // Death and a medal can both call this; only the first call in Play goes on, and a call
        // during the intro does nothing.
        if (state != State.Play) return;
        GameHandler.activeControls = false;
        state = State.GameOver;

        // Every unit and hero on the field goes with the run.
        foreach (Unit unit in Unit.enemyList) unit.SuicideVisual();
        foreach (Unit unit in Unit.friendlyList) unit.SuicideVisual();
        foreach (Hero hero in Hero.instanceList) hero.SuicideVisual();
        Window_Challenge_SuperSelf_Info.HideMainBar();
        Window_Challenge_SuperSelf_Info.HideComboBar();

        // The highest medal reached is shown.
        Sprite medalSprite = null;
        if (b_ReachedBronze) medalSprite = SpriteHolder.instance.s_MedalBronze;
        if (b_ReachedSilver) medalSprite = SpriteHolder.instance.s_MedalSilver;
        // Later checks overwrite earlier ones, so the highest medal wins.
        if (b_ReachedGold) medalSprite = SpriteHolder.instance.s_MedalGold;

        bool newPersonalBest = score.NewScore(time, b_ReachedBronze, b_ReachedSilver, b_ReachedGold, unitsKilled, superSelfCount, highestHitCounter, pickupsGrabbed, arrowsDodged);
        // A token for every level reached, as in the other challenges.
        int tokens = level - 1;
        Window_Challenge_SuperSelf_GameOver.Show(time, newPersonalBest, string.Empty, medalSprite, superSelfCount, unitsKilled, highestHitCounter, pickupsGrabbed, arrowsDodged, tokens);

        // Added after NewScore, so SaveAll writes both the score and the tokens.
        ChallengesMode.AddUpgradeTokens(tokens);
        ChallengesMode.SaveAll();

        string leaderboardString = string.Empty;
        int rank = ChallengeLeaderboard.GetMyRank(challenge);
        // A rank of 0 or less shows no text until the board loads.
        if (rank > 0) leaderboardString = "LEADERBOARD #" + rank;
        Window_Challenge_SuperSelf_GameOver.UpdateLeaderboardString(leaderboardString);
        // Replaces any earlier handler and ignores boards of other challenges.
        ChallengeLeaderboard.OnLeaderboardTopLoaded = challengeLeaderboard => {
            if (challengeLeaderboard.challenge != challenge) return;
            Window_Challenge_SuperSelf_GameOver.UpdateLeaderboardString("LEADERBOARD #" + ChallengeLeaderboard.GetMyRank(challenge));
        };
        // The boards hold whole numbers: the time goes up in milliseconds, as the save keeps it.
        ChallengeLeaderboard.UploadNewScore(challenge, (int)(time * 1000f));
    }
}
