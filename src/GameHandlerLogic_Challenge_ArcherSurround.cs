/*
 * Runs one archer-surround challenge run, in which the player stands inside a ring of archers and
 * scores one point for each arrow that finishes its flight or hits a shield, while minions and
 * some knights close in. Awake_Before builds player and combo settings from upgrade effects and
 * publishes them to GameState. Awake then hands them to the player, and Start builds the 60-point
 * spawn ring and the two nested spawners while the intro window runs. Update drives the spawners
 * and a 4-second level clock only after IntroComplete switches the state to Play. AddArrowDodged
 * counts points, updates the medal windows and can end the run. GameOver, reached by death or by a
 * first-time medal, stores the results, grants tokens and uploads the score.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameHandlerLogic_Challenge_ArcherSurround : IGameHandlerLogic {

    /// <summary>
    /// Arrow counts that award each medal. HandleMedalCountdown starts its countdown 20, 30 and 50
    /// arrows below them.
    /// </summary>
    public const int BRONZE_ARROWSDODGED = 50;
    public const int SILVER_ARROWSDODGED = 150;
    public const int GOLD_ARROWSDODGED = 250;

    /// <summary>
    /// Only Play advances timers and accepts points. Intro waits for the intro window's callback,
    /// and nothing here leaves GameOver.
    /// </summary>
    private enum State {
        Intro,
        Play,
        GameOver,
    }

    private ChallengesMode.Challenge challenge = ChallengesMode.Challenge.ArcherSurround;


    // Ofuscated Score
    private bool obfuscatedScoreSubmit = true;
    /// <summary>
    /// Shadow totals kept next to arrowsDodged: _0 grows by 3 and _1 by 2 per point, so their
    /// difference should equal arrowsDodged at GameOver. _2 holds the total as it was after the
    /// previous call.
    /// </summary>
    private int obfuscatedScore_0;
    private int obfuscatedScore_1;
    private int obfuscatedScore_2;
    /// <summary>
    /// Set in Awake_Before and read by the nested spawners for the current level and to count
    /// knight kills, so the spawners must not run before it is set.
    /// </summary>
    private static GameHandlerLogic_Challenge_ArcherSurround instance;

    private State state;

    private Transform logicTransform;
    private Player playerInstance;
    private CustomPlayerInfo playerInfo;
    private CustomComboInfo comboInfo;
    

    private List<Vector3> archerSpawnPositionList;
    /// <summary>
    /// Starts at zero, so the first Play frame raises the level to 2 at once; after that the level
    /// rises every 4 seconds.
    /// </summary>
    private float levelTimer;
    private int level;

    /// <summary>
    /// Medals reached in this run, each set once. They are separate from the saved score, which
    /// records medals reached in earlier runs.
    /// </summary>
    private bool b_ReachedBronze;
    private bool b_ReachedSilver;
    private bool b_ReachedGold;

    private ArcherSpawner archerSpawner;
    private EnemySpawner enemySpawner;


    
    // Challenge stats
    private int arrowsDodged;
    private int boltsFired;
    private int knightsKilled;
    private int shieldsDeployed;
    private int highestHitCounter;

    private GameMode_Challenge_ArcherSurround.Score score;
    private GameMode_Challenge_ArcherSurround.Upgrades challengeUpgrades;
    private Window_Challenge_MedalCountdown windowMedalCountdown;

    public GameHandlerLogic_Challenge_ArcherSurround() {
    }

    /// <summary>
    /// Must run before Awake, because it sets the static instance and publishes the playerInfo and
    /// comboInfo that Awake passes to the player.
    /// </summary>
    public void Awake_Before() {
        GameHandlerLogic_Challenge_ArcherSurround.instance = this;
        this.challengeUpgrades = GameMode_Challenge_ArcherSurround.Upgrades.instance;
        this.score = GameMode_Challenge_ArcherSurround.Score.instance;

        // Passive combo stays 0 unless the challenge upgrade is above zero; otherwise it is the
        // challenge effect times the main-mode effect.
        float playerPassiveCombo = 0;
        if (challengeUpgrades.IsAboveZero(GameMode_Challenge_ArcherSurround.Upgrades.Type.PassiveCombo)) {
            playerPassiveCombo = challengeUpgrades.GetLevelEffect(GameMode_Challenge_ArcherSurround.Upgrades.Type.PassiveCombo) * ChallengesMode.MainUpgrades.instance.GetLevelEffect(ChallengesMode.MainUpgrades.Type.PassiveCombo);
        }

        // The product of the two upgrade effects is truncated toward zero, so effects of 3 and 1.5
        // give 4.5, stored as 4.
        int healthMax = (int)(challengeUpgrades.GetLevelEffect(GameMode_Challenge_ArcherSurround.Upgrades.Type.HealthMax) * ChallengesMode.MainUpgrades.instance.GetLevelEffect(ChallengesMode.MainUpgrades.Type.HealthMax));
        int specialsCounterMax = (int)challengeUpgrades.GetLevelEffect(GameMode_Challenge_ArcherSurround.Upgrades.Type.SpecialsCounterMax);

        playerInfo = new CustomPlayerInfo(
            playerPassiveCombo,
            0,
            healthMax,
            170f,
            73f * ChallengesMode.MainUpgrades.instance.GetLevelEffect(ChallengesMode.MainUpgrades.Type.MovementSpeed),
            1.65f,
            0.8f * ChallengesMode.MainUpgrades.instance.GetLevelEffect(ChallengesMode.MainUpgrades.Type.DashTimer),
            specialsCounterMax, 4
        );
        playerInfo.skeleton = ChallengesMode.GetISkeleton();
        
        comboInfo = new CustomComboInfo();
        comboInfo.bolt =   1;
        comboInfo.shield = 1;
        // Combo effect values come from the challenge upgrades through Combo_CustomGetEffect.
        comboInfo.CustomGetEffect += Combo_CustomGetEffect;

        GameState.playerInfo = playerInfo;
        GameState.comboInfo = comboInfo;
    }
    
    public void Awake() {
        playerInstance = Player.instance;
        playerInstance.Init(playerInfo, comboInfo);
        Window_HitCounter.SetSpecialBarsMax(playerInfo.GetSpecialsBarsMax());
    }

    public void Start() {
        Window_Info.HideTop();
        // Shows the saved best arrow count and which medals earlier runs reached. The run itself
        // starts only when the intro calls IntroComplete.
        Window_Challenge_ArcherSurround_Info.Show(this.score.arrowsDodged, this.score.ReachedBronzeBefore(), this.score.ReachedSilverBefore());
        Window_Challenge_ArcherSurround_Intro.Show(IntroComplete);

        windowMedalCountdown = Window_Challenge_MedalCountdown.GetInstance("Window_Challenge_ArcherSurround_MedalCountdown");

        Window_Tutorial.Show(Window_Tutorial.State.Controls);
        // The controls tutorial hides itself after 10 seconds, whatever the state is.
        FunctionTimer.NewFunc(() => {
            Window_Tutorial.Hide(Window_Tutorial.State.Controls);
        }, 10f);

        // Second chance is turned off, so a player death goes to OnPlayerDeath and ends the run.
        playerInstance.CanTriggerSecondChance = () => false;
        playerInstance.OnPlayerDeath         += OnPlayerDeath;
        playerInstance.OnPlayerComboComplete += OnPlayerComboComplete;
        playerInstance.OnJuicyComboCounter_Add += OnJuicyComboCounter_Add;



        // Generate arher spawn positions
        archerSpawnPositionList = new List<Vector3>();
        // Builds 60 points set 2π/60 radians (6 degrees) apart on a circle of radius 135. x uses
        // sine and y uses cosine, so the first point is (0, 135) and the later ones go clockwise.
        int archerSpawnpointCount = 60;
        float currentAngle = 0f;
        float angleIncrease = 2f * Mathf.PI / archerSpawnpointCount;
        for (int a = 0; a < archerSpawnpointCount; a++) {
            float x = Mathf.Sin(currentAngle);
            float y = Mathf.Cos(currentAngle);
            currentAngle += angleIncrease;
            Vector3 dir = new Vector3(x, y);
            archerSpawnPositionList.Add(dir * 135f);
        }



        // Initialize
        level = 1;
        state = State.Intro;

        archerSpawner = new ArcherSpawner(archerSpawnPositionList, AddArrowDodged);
        enemySpawner = new EnemySpawner();

        // Controls stay off through the intro and are turned back on in IntroComplete.
        GameHandler.activeControls = false;
    }

    public void Update() {
        switch (state) {
        case State.Intro:
            break;
        case State.Play:
            levelTimer -= Time.deltaTime;
            if (levelTimer <= 0f) {
                // Adding 4 instead of resetting keeps the leftover time, so a long frame does not
                // push later levels back.
                levelTimer += 4f;
                NextLevel();
            }

            archerSpawner.Update();
            enemySpawner.Update();

            break;
        case State.GameOver:
            break;
        }
    }



    private void IntroComplete() {
        GameHandler.activeControls = true;
        Window_Challenge_ArcherSurround_Intro.Hide();
        state = State.Play;
    }

    /// <summary>
    /// Each level shortens both spawn intervals, and the final level also sets the upgrade tokens
    /// given at GameOver.
    /// </summary>
    private void NextLevel() {
        level++;

        archerSpawner.LevelChanged(level);
        enemySpawner.LevelChanged(level);
    }

    public void Event_Callback(myNameSpace.Event_Trigger trigger, object obj) {
        OvermapNode overmapNode = GameHandler.overmapNode;
        switch (trigger) {
        case myNameSpace.Event_Trigger.Everytime:
            break;
        }
    }

    /// <summary>
    /// Called by arrows through ArcherSpawner. Points that arrive outside Play, such as from arrows
    /// still flying after GameOver, are dropped.
    /// </summary>
    private void AddArrowDodged(int amount) {
        if (state != State.Play)
            return;

        arrowsDodged += amount;
        obfuscatedScore_0 += 3 * amount;
        obfuscatedScore_1 += 2 * amount;
        
        if (obfuscatedScore_2 - arrowsDodged > amount + 5) {
            obfuscatedScoreSubmit = false;
        }
        obfuscatedScore_2 = arrowsDodged;
        
        Window_Challenge_ArcherSurround_Info.UpdateKillCount(arrowsDodged);
        // Runs before the medal flags below are set, so on reaching a medal count the countdown
        // shows 0 for that medal once.
        HandleMedalCountdown();

        if (!b_ReachedBronze && arrowsDodged >= BRONZE_ARROWSDODGED) {
            b_ReachedBronze = true;
            Window_Challenge_ArcherSurround_Info.ReachedMedal("Bronze");
            windowMedalCountdown.FlashMedal_Instance(ChallengesMode.GetMedalSprite(ChallengesMode.ChallengeState.Bronze));
            // Reaching a medal for the first time ever ends the run as a win; if it was reached
            // before, play continues toward the next medal.
            if (!score.ReachedBronzeBefore()) GameOver(true);
        }
        if (!b_ReachedSilver && arrowsDodged >= SILVER_ARROWSDODGED) {
            b_ReachedSilver = true;
            Window_Challenge_ArcherSurround_Info.ReachedMedal("Silver");
            windowMedalCountdown.FlashMedal_Instance(ChallengesMode.GetMedalSprite(ChallengesMode.ChallengeState.Silver));
            if (!score.ReachedSilverBefore()) GameOver(true);
        }
        if (!b_ReachedGold && arrowsDodged >= GOLD_ARROWSDODGED) {
            b_ReachedGold = true;
            Window_Challenge_ArcherSurround_Info.ReachedMedal("Gold");
            windowMedalCountdown.FlashMedal_Instance(ChallengesMode.GetMedalSprite(ChallengesMode.ChallengeState.Gold));
            if (!score.ReachedGoldBefore()) GameOver(true);
        }
    }

    /// <summary>
    /// Later checks overwrite earlier ones, so the highest unreached medal in range wins. For
    /// example, with bronze taken and 130 arrows, silver's range starts at 120, and the window
    /// shows 20 with the silver sprite.
    /// </summary>
    private void HandleMedalCountdown() {
        int dif = -1;
        Sprite medalSprite = ChallengesMode.GetMedalSprite(ChallengesMode.ChallengeState.Bronze);
        
        if (!b_ReachedBronze && arrowsDodged >= BRONZE_ARROWSDODGED-20) {
            dif = BRONZE_ARROWSDODGED - arrowsDodged;
            medalSprite = ChallengesMode.GetMedalSprite(ChallengesMode.ChallengeState.Bronze);
        }
        
        if (!b_ReachedSilver && arrowsDodged >= SILVER_ARROWSDODGED-30) {
            dif = SILVER_ARROWSDODGED - arrowsDodged;
            medalSprite = ChallengesMode.GetMedalSprite(ChallengesMode.ChallengeState.Silver);
        }
        
        if (!b_ReachedGold && arrowsDodged >= GOLD_ARROWSDODGED-50) {
            dif = GOLD_ARROWSDODGED - arrowsDodged;
            medalSprite = ChallengesMode.GetMedalSprite(ChallengesMode.ChallengeState.Gold);
        }
        
        // dif stays -1 when no medal is in range, and then the countdown targets the saved best
        // instead.
        if (dif > -1) {
            windowMedalCountdown.Show_Instance(string.Empty + dif, medalSprite);
            return;
            
        }
        else {
            int amountToBeat = score.arrowsDodged;
            // Counts down only within 50 below the saved best. At equality the window hides, and
            // above the best nothing here changes it.
            if (arrowsDodged < amountToBeat && arrowsDodged >= amountToBeat-50) {
                dif = amountToBeat - arrowsDodged;
                windowMedalCountdown.Show_Instance(string.Empty + dif);
            } else if (arrowsDodged == amountToBeat) {
                windowMedalCountdown.Hide_Instance();
            }
        }
    }

    private void OnPlayerDeath(object sender) {
        // The Player_Dead time-scale effect is removed before the game-over screen is shown.
        TimeScaleManager.RemoveEffect(TimeScaleManager.Effect.Player_Dead);
        GameOver(false);
    }

    private object Combo_CustomGetEffect(Player.Combo combo) {
        switch (combo) {
        // Any combo other than Bolt, including values not listed, gets the Shield upgrade effect.
        default:
        case Player.Combo.Shield: return challengeUpgrades.GetLevelEffect_Object(GameMode_Challenge_ArcherSurround.Upgrades.Type.ComboShield);
        case Player.Combo.Bolt:   return challengeUpgrades.GetLevelEffect_Object(GameMode_Challenge_ArcherSurround.Upgrades.Type.ComboBolt);
        }
    }

    private void OnPlayerComboComplete(object sender, Player.Combo? combo) {
        // A null combo counts toward neither stat.
        if (combo != null)
            switch (combo.Value) {
            case Player.Combo.Shield:
                shieldsDeployed++;
                break;
            case Player.Combo.Bolt:
                boltsFired++;
                break;
            }
    }

    private void OnJuicyComboCounter_Add(int amount) {
        // The amount argument is not used; the record is taken from the combo counter's current
        // value.
        int newCounter = Juicy_ComboCounter.GetCounter();
        if (newCounter > highestHitCounter)
            highestHitCounter = newCounter;
    }

    private void GameOver(bool medalAutoGameOver) {
        // The state guard makes the rest run once, even if both death and a medal call it.
        if (state != State.Play)
            return;

        GameHandler.activeControls = false;
        state = State.GameOver;

        // Every enemy, friendly unit and hero gets a visual removal, so the board clears behind
        // the game-over window.
        foreach (Unit enemy in Unit.enemyList) {
            enemy.SuicideVisual();
        }
        foreach (Unit knight in Unit.friendlyList) {
            knight.SuicideVisual();
        }
        foreach (Hero hero in Hero.instanceList) {
            hero.SuicideVisual();
        }

        Sprite medalSprite = null;
        // Checked in rising order so the highest medal reached wins.
        if (b_ReachedBronze) medalSprite = SpriteHolder.instance.s_MedalBronze;
        if (b_ReachedSilver) medalSprite = SpriteHolder.instance.s_MedalSilver;
        if (b_ReachedGold)   medalSprite = SpriteHolder.instance.s_MedalGold;

        bool isNewHighscoreReached = score.NewScore(arrowsDodged, b_ReachedBronze, b_ReachedSilver, b_ReachedGold, boltsFired, knightsKilled, shieldsDeployed, highestHitCounter);
        // One token per level gained. About 60 seconds of play, with a level at the first frame
        // and then every 4 seconds, reaches level 17 and gives 16 tokens.
        int tokens = level - 1;
        Window_Challenge_ArcherSurround_GameOver.Show(arrowsDodged, isNewHighscoreReached, string.Empty, medalSprite, tokens, boltsFired, knightsKilled, shieldsDeployed, highestHitCounter);
        windowMedalCountdown.Hide_Instance();

        // Give upgrade tokens
        ChallengesMode.AddUpgradeTokens(tokens);
        // Tokens and the score from NewScore are saved before the leaderboard calls.
        ChallengesMode.SaveAll();

        string leaderboardString = string.Empty;
        int rank = ChallengeLeaderboard.GetMyRank(challenge);
        // A rank of 0 or less leaves the string empty.
        if (rank > 0)
            leaderboardString = "LEADERBOARD #" + rank;
        Window_Challenge_ArcherSurround_GameOver.UpdateLeaderboardString(leaderboardString);

        // Assignment replaces any earlier handler. The handler ignores loads for other challenges
        // and otherwise fills in the rank.
        ChallengeLeaderboard.OnLeaderboardTopLoaded = challengeLeaderboard => {
            if (challengeLeaderboard.challenge != this.challenge)
                return;
            
            Window_Challenge_ArcherSurround_GameOver.UpdateLeaderboardString(
                "LEADERBOARD #" + ChallengeLeaderboard.GetMyRank(challenge)
            );
        };
        int submitScore = arrowsDodged;

        // Because _0 grows by 3 and _1 by 2 per point, their difference equals arrowsDodged unless
        // a field was changed some other way. A mismatch, or the earlier flag, uploads 0 instead.
        if (obfuscatedScore_0 - obfuscatedScore_1 != submitScore) obfuscatedScoreSubmit = false;
        if (!obfuscatedScoreSubmit) {
            submitScore = 0;

            // Send Analytics event that something fishy is going on
            Analytics.CustomEvent("fakeScore");
        }

        Debug.Log("Submit Score: " + submitScore);

        ChallengeLeaderboard.UploadNewScore(challenge, submitScore);
    }





    /// <summary>
    /// Spawns one archer every timerMax seconds near a random ring point, and wires each arrow to
    /// report a point when it ends its flight or hits a shield.
    /// </summary>
    private class ArcherSpawner {

        private List<Vector3> archerSpawnPositionList;
        private MyUtils.DelVoid_Int AddArrowDodged;

        private float timer;
        private float timerMax;

        public ArcherSpawner(List<Vector3> archerSpawnPositionList, MyUtils.DelVoid_Int AddArrowDodged) {
            this.archerSpawnPositionList = archerSpawnPositionList;
            this.AddArrowDodged = AddArrowDodged;
            // The first archer appears 1 second into Play, then one every 2 seconds until levels
            // shorten the interval.
            this.timer = 1f;
            this.timerMax = 2f;
        }

        public void Update() {
            timer -= Time.deltaTime;
            if (timer <= 0f) {
                timer += timerMax;
                SpawnArcher();
            }
        }

        public void LevelChanged(int level) {
            // Drops 0.01 seconds per level and floors at 0.3 from level 170; at level 50 it is 1.5
            // seconds.
            timerMax = 2f - 0.01f * level;
            if (timerMax < 0.3f) timerMax = 0.3f;
        }

        private void SpawnArcher() {
            // Spawn random archer from the spawnPosition list
            Vector3 spawnPosition = archerSpawnPositionList[UnityEngine.Random.Range(0, archerSpawnPositionList.Count)];
            
            // Randomize the spawn position a bit so they don't stack on top of each other
            spawnPosition += MyUtils.GetRandomDir() * 12f;

            // Spawn Static Archer
            Enemy_Arrow enemy_Arrow = GameHandler.SpawnUnit(Unit.Type.Arrow, spawnPosition, GetSpawnLevel(), new BehaviourUnit()).GetComponent<Enemy_Arrow>();
            // All distance limits are set to 500, well above the ring radius of 135.
            enemy_Arrow.behaviourParameters.distTargetTooFarMoveCloser = 500f;
            enemy_Arrow.behaviourParameters.distAttack                 = 500f;
            enemy_Arrow.behaviourParameters.distTooFarCancelAttack     = 500f;
            enemy_Arrow.objectArrowBehaviourParameters.maxDistanceTravelled = 300;
            
            // An arrow that ends its flight and one blocked by a shield each count as one point.
            enemy_Arrow.objectArrowBehaviourParameters.OnArrowReachMaxDistanceTravelled = (Object_Arrow arrow) => {
                AddArrowDodged(1);
            };
            enemy_Arrow.objectArrowBehaviourParameters.OnArrowHitShield = (Object_Arrow arrow, Combo_Shield shield) => {
                AddArrowDodged(1);
            };

            enemy_Arrow.unitParameters.maxFindTargetDistance = 500;
            enemy_Arrow.unitParameters.distTargetIsTooFar    = 500;
        }
        
        private int GetSpawnLevel() {
            if (GameHandlerLogic_Challenge_ArcherSurround.instance.level >= 10) return 0;
            
            return 0;
        }
        
    }


    /// <summary>
    /// Spawns a minion at a random offset of up to 90 from the origin every timerMax seconds and,
    /// on some levels, a knight hero whose death is counted as a kill.
    /// </summary>
    private class EnemySpawner {

        private float timer;
        private float timerMax;

        public EnemySpawner() {
            this.timer = 1f;
            this.timerMax = 2f;
        }

        public void Update() {
            timer -= Time.deltaTime;
            if (timer <= 0f) {
                timer += timerMax;
                SpawnMinion();
            }
        }

        public void LevelChanged(int level) {
            // Same curve as the archers but floored at 0.2, reached at level 180.
            timerMax = 2f - 0.01f * level;
            if (timerMax < 0.2f) timerMax = 0.2f;

            // Knights come at levels 5, 15, 25 and so on, since multiples of 10 are skipped. So
            // health is 60 at level 5, 80 at 15 and 100 from 25 on.
            if (level % 5 == 0 && level % 10 != 0) {
                int knightHealth = 60;
                if (level >= 10) knightHealth = 80;
                if (level >= 20) knightHealth = 100;
                CustomHero_Info customHeroInfo = new CustomHero_Info(
                    target: true,
                    health: knightHealth,
                    damage: 2,
                    healthBarDistY: 20,
                    movementSpeed: 60f,
                    armorValue: 120,
                    armorRegenAmount: 40,
                    armorRegenTime: 5f,
                    armorDelay: 30f,
                    level: 30,
                    heroActions: new Hero_ActionInfo[] { Hero_ActionInfo_FovAttack.Spawn(100, 10, 1f, 40) }
                );

                Vector3 dir = MyUtils.GetRandomDir() * UnityEngine.Random.Range(0f, 90f);
                SpawnHero(customHeroInfo, dir, new BehaviourHero());
            }
        }

        private void SpawnMinion() {
            Vector3 dir = MyUtils.GetRandomDir() * UnityEngine.Random.Range(0f, 90f);
            GameHandler.SpawnUnit(Unit.Type.Minion, dir, GetSpawnLevel(), new BehaviourUnit());
        }

        private int GetSpawnLevel() {
            // Minions spawn at unit level 1 from game level 10 on, and at level 0 before that.
            if (GameHandlerLogic_Challenge_ArcherSurround.instance.level >= 10) return 1;

            return 0;
        }

        private Hero SpawnHero(CustomHero_Info customHeroInfo, Vector3 position, BehaviourHero behaviourHero) {
            Hero hero = GameHandler.SpawnHero(customHeroInfo, position, behaviourHero);
            hero.heroParameters.showHeroIntro = false;
            // Respawn is turned off, so each knight dies once and counts once in knightsKilled.
            hero.b_CanRespawn = false;

            hero.OnStateDead = (h) => { 
                GameHandlerLogic_Challenge_ArcherSurround.instance.knightsKilled++;
            };

            return hero;
        }

    }

}
