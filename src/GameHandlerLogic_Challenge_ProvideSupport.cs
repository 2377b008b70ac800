/*
 * Runs one escort-style challenge round: a group of friendly minions walks a fixed route of
 * waypoints, enemies spawn as the group passes set map points, and the score counts points
 * credited through the minions' behaviour callback. Awake_Before builds the player and combo
 * setup, and Awake hands them to the player. Start spawns the group and waits for the intro
 * window's callback, after which Update drives the convoy, the level timer and the spawner. The
 * nested ConvoyHandler and EnemySpawner reach back through the static instance for the unit list,
 * state and level. GameOver ends the round once, records stats, grants tokens and uploads the
 * score.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class GameHandlerLogic_Challenge_ProvideSupport : IGameHandlerLogic {
	
	private enum State {
		Intro,
		Play,
		GameOver,
	}


	/// <summary>
	/// Medal thresholds in minion score. AddMinionScore awards each one once per round, and
	/// HandleMedalCountdown starts counting down 200, 150 and 100 points before them.
	/// </summary>
	public const int BRONZE_SCORE = 800;
	public const int SILVER_SCORE = 1000;
	public const int GOLD_SCORE = 1200;


	/// <summary>
	/// Set by Awake_Before and read by the nested classes and static getters, so only the most
	/// recently set-up round is reachable through it.
	/// </summary>
	private static GameHandlerLogic_Challenge_ProvideSupport instance;
	
	private ChallengesMode.Challenge challenge = ChallengesMode.Challenge.ProvideSupport;
	
	/// <summary>
	/// Score can count, enemies can spawn and GameOver can run only in Play. Intro lasts until the
	/// intro window calls IntroComplete.
	/// </summary>
	private	State state;
	private Transform logicTransform;
	private Player playerInstance;
	private CustomPlayerInfo playerInfo;
	private CustomComboInfo comboInfo;
	/// <summary>
	/// Starts at zero, so the first Play frame advances the level at once, and after that once
	/// every 4 seconds.
	/// </summary>
	private float levelTimer;
	private int level;

	public List<Unit> convoyUnitList;
	/// <summary>
	/// Recomputed once a second in Update. Bodyguards and enemies read convoyAveragePosition as
	/// their goal, and the spawner checks it against its trigger points.
	/// </summary>
	private float timerCalcConvoyAveragePosition;
	private Vector3 convoyAveragePosition;

	/// <summary>
	/// Per-round medal flags. They stop a medal from being announced twice and choose the sprite
	/// GameOver shows.
	/// </summary>
	private bool b_ReachedBronze;
	private bool b_ReachedSilver;
	private bool b_ReachedGold;
	private int minionScore = 0;
	private int unitsKilled = 0;
	private int shieldCount = 0;
	private int friendlyKills = 0;
	private int comboKills = 0;
	/// <summary>
	/// Counters updated alongside minionScore. GameOver uploads zero unless they agree with it.
	/// </summary>
	private bool obfuscatedScoreSubmit = true;
	private int obfuscatedScore_0 = 0;
	private int obfuscatedScore_1 = 0;
	private int obfuscatedScore_2 = 0;


	private ConvoyHandler convoyHandler;
	private EnemySpawner enemySpawner;


	private GameMode_Challenge_ProvideSupport.Score score;
	private GameMode_Challenge_ProvideSupport.Upgrades challengeUpgrades;
	private Window_Challenge_MedalCountdown windowMedalCountdown;

	/// <summary>
	/// Must run before Awake, which passes playerInfo and comboInfo to the player. It also
	/// publishes both through GameState. Max health is 150 scaled by the main HealthMax upgrade, so
	/// an effect of 1.2 gives (int)180. Movement speed and dash timer multiply the challenge
	/// upgrade effect by the main upgrade effect.
	/// </summary>
	public void Awake_Before() {
		instance = this;
		challengeUpgrades = GameMode_Challenge_ProvideSupport.Upgrades.instance;
		score = GameMode_Challenge_ProvideSupport.Score.instance;
		
		playerInfo = new CustomPlayerInfo(
				0f,
				0,
				(int) (150 * ChallengesMode.MainUpgrades.instance.GetLevelEffect(ChallengesMode.MainUpgrades.Type.HealthMax)),
				150,
				challengeUpgrades.GetLevelEffect(GameMode_Challenge_ProvideSupport.Upgrades.Type.MovementSpeed) * ChallengesMode.MainUpgrades.instance.GetLevelEffect(ChallengesMode.MainUpgrades.Type.MovementSpeed),
				1.65f,
				challengeUpgrades.GetLevelEffect(GameMode_Challenge_ProvideSupport.Upgrades.Type.DashTimer) * ChallengesMode.MainUpgrades.instance.GetLevelEffect(ChallengesMode.MainUpgrades.Type.DashTimer),
				(int) challengeUpgrades.GetLevelEffect(GameMode_Challenge_ProvideSupport.Upgrades.Type.ComboPerHit),
				4
		);
		playerInfo.skeleton = ChallengesMode.GetISkeleton();

		comboInfo = new CustomComboInfo();
		// Each combo type is set to 1, and effects are resolved through Combo_CustomGetEffect.
		comboInfo.bolt = 1;
		comboInfo.spike = 1;
		comboInfo.whirlwind = 1;
		comboInfo.shield = 1;
		comboInfo.CustomGetEffect += Combo_CustomGetEffect;

		GameState.playerInfo = playerInfo;
		GameState.comboInfo = comboInfo;
	}

	/// <summary>
	/// Requires Player.instance to exist.
	/// </summary>
	public void Awake() {
		playerInstance = Player.instance;
		playerInstance.Init(playerInfo, comboInfo);
		Window_HitCounter.SetSpecialBarsMax(playerInfo.GetSpecialsBarsMax());
	}

	public void Start() {
		Window_Info.HideTop();
		// Passes the saved score and earlier medal results so the info window can show them before
		// play starts.
		Window_Challenge_ProvideSupport_Info.Show(score.minionScore, score.ReachedBronzeBefore(), score.ReachedSilverBefore());
		Window_Challenge_ProvideSupport_Intro.Show(IntroComplete);
		windowMedalCountdown = Window_Challenge_MedalCountdown.GetInstance("Window_Challenge_ProvideSupport_MedalCountdown");

		// The controls tutorial stays up for 10 seconds through a FunctionTimer.
		Window_Tutorial.Show(Window_Tutorial.State.Controls);
		FunctionTimer.NewFunc(() => {
			Window_Tutorial.Hide(Window_Tutorial.State.Controls);
		}, 10f);

		// Second chance is disabled, so player death always ends the round through OnPlayerDeath.
		playerInstance.CanTriggerSecondChance = () => false;
		playerInstance.OnPlayerDeath += OnPlayerDeath;
		playerInstance.OnPlayerComboComplete += OnPlayerComboComplete;
		playerInstance.OnPlayerComboKill += OnPlayerComboKill;

		convoyUnitList = new List<Unit>();
		// Starting group: 5 positions are requested on radius 20 and 10 on radius 45 around the
		// first waypoint, which matches ConvoyHandler's default state position.
		List<Vector3> positionList = MyUtils.GetPositionListAround(new Vector3(-265, -110), new float[] { 20, 45 }, new int[] { 5, 10 });
		foreach (Vector3 pos in positionList) {
			convoyUnitList.Add(SpawnConvoyUnit(pos));
		}

		level = 1;

		state = State.Intro;

		convoyHandler = new ConvoyHandler();
		enemySpawner = new EnemySpawner();
		// Controls stay off until IntroComplete turns them on.
		GameHandler.activeControls = false;
	}
	
	public void Update() {
		switch(state) {
		case State.Intro: break;
		// In Play, each frame runs the level tick, then convoy movement, then the once-a-second
		// average and spawner check.
		case State.Play:
			levelTimer -= Time.deltaTime;
			if (levelTimer <= 0) {
				// Adding rather than assigning keeps the 4-second rhythm even when a frame
				// overshoots.
				levelTimer += 4f;
				NextLevel();
			}
			
			convoyHandler.Update();

			timerCalcConvoyAveragePosition -= Time.deltaTime;
			if (timerCalcConvoyAveragePosition <= 0) {
				timerCalcConvoyAveragePosition += 1f;
				float x = 0f;
				float y = 0f;
				// Only live units count. If all are dead, c is forced to 1, so the average becomes
				// the origin instead of dividing by zero.
				int c = 0;
				foreach (Unit u in convoyUnitList) {
					if (u.IsDead()) continue;
					x += u.GetPosition().x;
					y += u.GetPosition().y;
					c++;
				}
				if (c <= 0) c = 1;
				convoyAveragePosition = new Vector3(x / c, y / c);
				
				enemySpawner.Update(convoyAveragePosition);
			}
			break;
		case State.GameOver: break;
		}
	}

	/// <summary>
	/// Callback from the intro window. Switching to Play here is what lets Update, scoring and
	/// enemy spawning start.
	/// </summary>
	private void IntroComplete() {
		GameHandler.activeControls = true;
		Window_Challenge_ProvideSupport_Intro.Hide();
		state = State.Play;

		// The bodyguard count comes from the upgrade effect. Bodyguards are spread on radius 80
		// around the start point, and each keeps its offset so its behaviour can follow the convoy
		// average plus that offset.
		if (challengeUpgrades.IsAboveZero(GameMode_Challenge_ProvideSupport.Upgrades.Type.Bodyguards)) {
			int bodyguardCount = (int) challengeUpgrades.GetLevelEffect(GameMode_Challenge_ProvideSupport.Upgrades.Type.Bodyguards);
			List<Vector3> bodyguardPositionList = MyUtils.GetPositionListAround(Vector3.zero, 80f, bodyguardCount);
			foreach (Vector3 pos in bodyguardPositionList) {
				SpawnBodyguard(new Vector3(-265, -110) + pos, pos);
			}
		}
	}
	
	/// <summary>
	/// Level sets enemy strength in EnemySpawner.GetEnemyLevel. Level minus one is the number of
	/// tokens granted in GameOver.
	/// </summary>
	private void NextLevel() {
		level++;
	}

	#region Convoy
	/// <summary>
	/// Convoy minions never look for targets and move at base speed 15. They report score through
	/// AddMinionScore, which is passed to their behaviour, and their death runs OnConvoyUnit_Dead.
	/// </summary>
	private Unit SpawnConvoyUnit(Vector3 pos) {
		Unit minion = GameHandler.SpawnUnit(Unit.Type.FMinion, pos, 0, new BehaviourUnit_Challenge_ProvideSupport_ConvoyUnit(AddMinionScore));
		minion.SetStopFindTarget(true);
		minion.OnStateDead = OnConvoyUnit_Dead;
		minion.SetBaseSpeed(15);
		minion.SetBaseFrameRateMod(0.4f);
		minion.DestroySquadIcon();
		return minion;
	}

	/// <summary>
	/// Ends the round as lost only when no non-null unit in convoyUnitList is still alive.
	/// </summary>
	private void OnConvoyUnit_Dead(Unit unit) {
		bool isAllDead = true;
		foreach (Unit u in convoyUnitList) {
			if (u != null && !u.IsDead()) {
				isAllDead = false;
				break;
			}
		}
		if (isAllDead) {
			GameOver(false);
		}
	}

	/// <summary>
	/// Sends the unit to a point 50 right and 5 up from the arrival position.
	/// </summary>
	private void OnConvoyUnit_PathArrived(Unit unit, Vector3 pos) {
		unit.MoveTo(pos + new Vector3(50 , 5));
	}
	#endregion

	#region Bodyguards
	/// <summary>
	/// Spawned as FArrow and then cast to Friendly_Arrow for tuning, so this relies on FArrow
	/// spawning a Friendly_Arrow. The offset passed to the behaviour keeps the bodyguard placed
	/// relative to GetConvoyAveragePosition.
	/// </summary>
	private Unit SpawnBodyguard(Vector3 pos, Vector3 positionRelativeToConvoy) {
		Unit bodyguard = GameHandler.SpawnUnit(Unit.Type.FArrow, pos, 2, new BehaviourUnit_Challenge_ProvideSupport_Bodyguard(GetConvoyAveragePosition, positionRelativeToConvoy));
		bodyguard.SetBaseSpeed(50);
		bodyguard.SetBaseFrameRateMod(1.5f);
		bodyguard.DestroySquadIcon();

		Friendly_Arrow friendlyArrow = bodyguard as Friendly_Arrow;
		// Sets attack distance 200, arrow speed 200 and find-target distance 400, and gives the
		// bodyguard 6 health.
		friendlyArrow.behaviourParameters.NeverCancelAttack();
		friendlyArrow.behaviourParameters.SetAttackDistance(200f);
		friendlyArrow.behaviourParameters.NeverRunAway();
		friendlyArrow.objectArrowBehaviourParameters.SetGuided(3);
		friendlyArrow.objectArrowBehaviourParameters.SetLeadTarget(1);
		friendlyArrow.objectArrowBehaviourParameters.speed = 200;

		friendlyArrow.unitParameters.maxFindTargetDistance = 400;
		friendlyArrow.unitParameters.NeverTargetTooFar();

		friendlyArrow.SetHealth(6);
		return bodyguard;
	}

	private Vector3 GetConvoyAveragePosition() {
		return instance.convoyAveragePosition;
	}
	#endregion

	#region Heroes
	private Hero SpawnHero(CustomHero_Info customHeroInfo, Vector3 position, BehaviourHero behaviourHero) {
		Hero hero = GameHandler.SpawnHero(customHeroInfo, position, behaviourHero);
		hero.heroParameters.showHeroIntro = false;
		hero.b_CanRespawn = false;
		return hero;
	}
	#endregion

	#region Score
	/// <summary>
	/// Called by each convoy minion's behaviour. Calls outside Play are ignored, so nothing counts
	/// during the intro or after game over.
	/// </summary>
	private void AddMinionScore() {
		if (state != State.Play) {
			return;
		}

		minionScore++;
		// Each call adds 3 to one counter and 2 to the other, so their difference tracks
		// minionScore. After 900 calls the difference is 2700 - 1800 = 900, which GameOver checks
		// before upload.
		obfuscatedScore_0 += 3;
		obfuscatedScore_1 += 2;
		// The third counter holds the previous minionScore. If it exceeds the new value by more
		// than 5, the round is marked not to submit.
		if (obfuscatedScore_2 - minionScore > 5) {
			obfuscatedScoreSubmit = false;
		}
		obfuscatedScore_2 = minionScore;
		
		Window_Challenge_ProvideSupport_Info.UpdateScore(minionScore);

		// Runs before the medal flags below are set, so at exactly 800 the countdown still shows 0
		// for bronze.
		HandleMedalCountdown();

		if (!b_ReachedBronze && minionScore >= BRONZE_SCORE) {
			b_ReachedBronze = true;
			Window_Challenge_ProvideSupport_Info.ReachedMedal("Bronze");
			windowMedalCountdown.FlashMedal_Instance(ChallengesMode.GetMedalSprite(ChallengesMode.ChallengeState.Bronze));
			// A medal reached for the first time ever ends the round at once as a win. GameOver's
			// state guard makes any later GameOver call in this method do nothing.
			if (!score.ReachedBronzeBefore()) {
				GameOver(true);
			}
		}

		if (!b_ReachedSilver && minionScore >= SILVER_SCORE) {
			b_ReachedSilver = true;
			Window_Challenge_ProvideSupport_Info.ReachedMedal("Silver");
			windowMedalCountdown.FlashMedal_Instance(ChallengesMode.GetMedalSprite(ChallengesMode.ChallengeState.Silver));
			if (!score.ReachedSilverBefore()) {
				GameOver(true);
			}
		}

		if (!b_ReachedGold && minionScore >= GOLD_SCORE) {
			b_ReachedGold = true;
			Window_Challenge_ProvideSupport_Info.ReachedMedal("Gold");
			windowMedalCountdown.FlashMedal_Instance(ChallengesMode.GetMedalSprite(ChallengesMode.ChallengeState.Gold));
			if (!score.ReachedGoldBefore()) {
				GameOver(true);
			}
		}
	}

	/// <summary>
	/// Later checks override earlier ones, so the last unreached medal whose window is entered
	/// wins. At 860 with bronze taken, silver's window (850 and up) gives 140. With no medal window
	/// active, it counts down over the last 100 points to score.minionScore and hides the window
	/// when the score reaches it exactly.
	/// </summary>
	private void HandleMedalCountdown() {
		int value = -1;
		Sprite medalSprite = ChallengesMode.GetMedalSprite(ChallengesMode.ChallengeState.Bronze);

		if (!b_ReachedBronze && minionScore >= BRONZE_SCORE - 200) {
			value = BRONZE_SCORE - minionScore;
			medalSprite = ChallengesMode.GetMedalSprite(ChallengesMode.ChallengeState.Bronze);
		}

		if (!b_ReachedSilver && minionScore >= SILVER_SCORE - 150) {
			value = SILVER_SCORE - minionScore;
			medalSprite = ChallengesMode.GetMedalSprite(ChallengesMode.ChallengeState.Silver);
		}

		if (!b_ReachedGold && minionScore >= GOLD_SCORE - 100) {
			value = GOLD_SCORE - minionScore;
			medalSprite = ChallengesMode.GetMedalSprite(ChallengesMode.ChallengeState.Gold);
		}

		if (value > -1) {
			windowMedalCountdown.Show_Instance("" + value, medalSprite);
		} else {
			int seekScore = score.minionScore;
			if (minionScore < seekScore && minionScore >= seekScore - 100) {
				value = seekScore - minionScore;
				windowMedalCountdown.Show_Instance("" + value);
			} else if (minionScore == seekScore) {
				windowMedalCountdown.Hide_Instance();
			}
		}
	}
	#endregion

	#region Enemy Spawner
	/// <summary>
	/// Static goal for enemies and heroes. It returns the convoy average, which is refreshed once a
	/// second.
	/// </summary>
	public static Vector3 GetEnemyMoveToPosition() {
		return instance.convoyAveragePosition;
	}
	#endregion

	#region OvermapManager
	public void Event_Callback(myNameSpace.Event_Trigger trigger, object obj) {
		OvermapNode node = GameHandler.overmapNode;
		switch(trigger) {
		}
	}
	#endregion

	#region Events
	/// <summary>
	/// Clears the player-dead time scale effect before ending the round as lost.
	/// </summary>
	private void OnPlayerDeath(object sender) {
		TimeScaleManager.RemoveEffect(TimeScaleManager.Effect.Player_Dead);
		GameOver(false);
	}

	/// <summary>
	/// Only shield combos are counted; all others are ignored.
	/// </summary>
	private void OnPlayerComboComplete(object sender, Player.Combo? combo) {
		if (combo != null) switch((Player.Combo) combo) {
		case Player.Combo.Shield:		shieldCount++; break;
		}
	}

	private void OnPlayerComboKill(object sender, Player.Combo combo, int killCount) {
		comboKills += killCount;
	}
	#endregion

	/// <summary>
	/// The Play check makes this run once per round, even if convoy death, player death or several
	/// medals call it.
	/// </summary>
	private void GameOver(bool medalAutoGameOver) {
		if (state != State.Play) {
			return;
		}
		GameHandler.activeControls = false;
		// Cancels pending spawn timers tagged with this name, which EnemySpawner uses for its
		// delayed waves.
		FunctionTimer.StopAllTimer("ProvideSupport_SpawnUnit");
		state = State.GameOver;
		
		foreach (Unit unit in Unit.enemyList) {
			unit.SuicideVisual();
		}
		foreach (Unit unit in Unit.friendlyList) {
			unit.SuicideVisual();
		}

		foreach (Hero hero in Hero.instanceList) {
			hero.SuicideVisual();
		}

		// Because of this order, the highest medal reached sets the sprite. It stays null when no
		// medal was reached.
		Sprite medalSprite = null;
		if (b_ReachedBronze) medalSprite = SpriteHolder.instance.s_MedalBronze;
		if (b_ReachedSilver) medalSprite = SpriteHolder.instance.s_MedalSilver;
		if (b_ReachedGold) medalSprite = SpriteHolder.instance.s_MedalGold;

		bool newHighScore = score.NewScore(minionScore, b_ReachedBronze, b_ReachedSilver, b_ReachedGold, unitsKilled, shieldCount, friendlyKills, comboKills);

		// Level starts at 1, so this counts level ticks, and it is also the number of upgrade
		// tokens granted.
		int cellsClearedCount = level - 1;
		Window_Challenge_ProvideSupport_GameOver.Show(minionScore, newHighScore, "", medalSprite, cellsClearedCount, unitsKilled, shieldCount, friendlyKills, comboKills);

		ChallengesMode.AddUpgradeTokens(cellsClearedCount);
		ChallengesMode.SaveAll();

		// Leaderboard
		string str = "";
		// The rank is shown only when it is positive. The callback refreshes it when the top
		// leaderboard for this challenge finishes loading.
		int rank = ChallengeLeaderboard.GetMyRank(challenge);
		if (rank > 0) {
			str = "LEADERBOARD #" + rank;
		}
		Window_Challenge_ProvideSupport_GameOver.UpdateLeaderboardString(str);
		ChallengeLeaderboard.OnLeaderboardTopLoaded = delegate (ChallengeLeaderboard challengeLeaderboard) {
			if (challengeLeaderboard.challenge == challenge) {
				Window_Challenge_ProvideSupport_GameOver.UpdateLeaderboardString("LEADERBOARD #" + ChallengeLeaderboard.GetMyRank(challenge));
			}
		};
		// Uploads zero if the counter difference disagrees with minionScore. It also uploads zero
		// if the round was flagged, and then sends an analytics event too.
		int uploadScore = minionScore;
		if (obfuscatedScore_0 - obfuscatedScore_1 != uploadScore) uploadScore = 0;
		if (!obfuscatedScoreSubmit) {
			uploadScore = 0;
			Analytics.CustomEvent("fakeScore");
		}
		Debug.Log("Submit Score: " + uploadScore);
		ChallengeLeaderboard.UploadNewScore(challenge, uploadScore);
	}

	#region Convoy Handler
	/// <summary>
	/// Walks the convoy along four waypoints. Each Idle state waits and then sends live units
	/// toward the next point, and each Run state waits until every live unit is within 100 of that
	/// point.
	/// </summary>
	private class ConvoyHandler {

		public enum State {
			Idle_1,
			Run_1,
			Idle_2,
			Run_2,
			Idle_3,
			Run_3,
			Idle_4,
		}

		private State state;
		private float timer;

		/// <summary>
		/// The first move is ordered 2 seconds after Update starts calling this in Play.
		/// </summary>
		public ConvoyHandler() {
			state = State.Idle_1;
			timer = 2f;
		}

		public void Update() {
			switch(state) {
			case State.Idle_1:
			case State.Idle_2:
			case State.Idle_3:
				timer -= Time.deltaTime;
				if (timer <= 0) {
					state = GetNextState();
					// Units go on one ring of radius 60 when five or fewer are alive. Otherwise
					// five go on radius 40 and the rest on radius 60. posList is indexed by the
					// live-unit counter c, so it must hold count entries.
					int count = GetLiveConvoyUnitCount();
					Vector3 statePosition = GetStatePosition();
					List<Vector3> posList;
					if (count <= 5) {
						posList = MyUtils.GetPositionListAround(statePosition, 60, count);
					} else {
						posList = MyUtils.GetPositionListAround(statePosition, new float[] { 40, 60 }, new int[] { 5, count - 5 });
					}
					int c = 0;
					for (int i = 0; i < GameHandlerLogic_Challenge_ProvideSupport.instance.convoyUnitList.Count; i++) {
						Unit unit = GameHandlerLogic_Challenge_ProvideSupport.instance.convoyUnitList[i];
						if (unit.IsDead()) continue;

						// Staggers orders by 0, 1 and 2 seconds, repeating. The delegate rechecks
						// the unit because it may die before the order fires.
						float delay = 1f * (c % 3);
						Vector3 movePos = posList[c];
						FunctionTimer.NewFunc(delegate {
							if (unit != null && !unit.IsDead()) {
								unit.MoveTo(movePos);
							}
						}, delay);
						c++;
					}
				}
				break;

			case State.Run_1:
			case State.Run_2:
			case State.Run_3:
				// The idle timer is not reset when leaving Idle, so the first arrival check
				// happens on the next frame, and after that once a second.
				timer -= Time.deltaTime;
				if (timer <= 0) {
					timer += 1f;
					// With every unit dead, the check passes trivially and the convoy advances.
					bool stateReached = true;
					Vector3 statePosition = GetStatePosition();
					foreach (Unit unit in GameHandlerLogic_Challenge_ProvideSupport.instance.convoyUnitList) {
						if (unit.IsDead()) continue;
						if (Vector3.Distance(statePosition, unit.GetPosition()) > 100f) {
							stateReached = false;
							break;
						}
					}
					if (stateReached) {
						state = GetNextState();
						// The next idle waits 6 seconds before the following leg.
						timer = 6f;
					}
				}
				break;

			// Final state: there is no further movement, only a log every 3 seconds.
			case State.Idle_4:
				timer -= Time.deltaTime;
				if (timer <= 0) {
					timer += 3f;
					Debug.Log("End!");
				}
				break;
			}
		}

		private int GetLiveConvoyUnitCount() {
			int c = 0;
			foreach (Unit unit in GameHandlerLogic_Challenge_ProvideSupport.instance.convoyUnitList) {
				if (unit.IsDead()) continue;
				c++;
			}
			return c;
		}

		/// <summary>
		/// Run_n and the Idle after it share a target, so the arrival check and the next idle's
		/// ring use the same point. Idle_1 falls to the default start point.
		/// </summary>
		private Vector3 GetStatePosition() {
			switch (state) {
			default: return new Vector3(-265, -110);
			case State.Run_1:
			case State.Idle_2: return new Vector3(490, -60);
			case State.Run_2:
			case State.Idle_3: return new Vector3(260, 640);
			case State.Run_3:
			case State.Idle_4: return new Vector3(720, 680);
			}
		}

		/// <summary>
		/// Idle_1 falls to the default and gets Run_1. Idle_4 never calls this.
		/// </summary>
		private State GetNextState() {
			switch (state) {
			default: return State.Run_1;
			case State.Run_1: return State.Idle_2;
			case State.Idle_2: return State.Run_2;
			case State.Run_2: return State.Idle_3;
			case State.Idle_3: return State.Run_3;
			case State.Run_3: return State.Idle_4;
			}
		}

	}
	#endregion
	
	#region Enemy Spawner
	/// <summary>
	/// Fires each trigger location once, when the convoy average comes within 40 of it. Delayed
	/// waves use the tagged timer so GameOver can cancel them.
	/// </summary>
	private class EnemySpawner {
		
		private enum Location {
			_1,// Left Zig-Zag
			_2,// Left Big Zig-Zag
			_3,// Rock Area - Hoek
			_4,// Rock Area - Rijen
			_5,// Hoek Links Onder
			_6,// Hoek Rechts Onder
		}

		private List<Location> locationDoneList;

		public EnemySpawner() {
			locationDoneList = new List<Location>();
		}

		public void Update(Vector3 convoyPosition) {
			// Scans every location on each call, which is once a second. The done list keeps a
			// location from firing twice.
			foreach (Location location in Enum.GetValues(typeof(Location))) {
				if (locationDoneList.IndexOf(location) == -1) {
					if (Vector3.Distance(convoyPosition, GetPosition(location)) < 40f) {
						locationDoneList.Add(location);
						TriggerPosition(location);
					}
				}
			}
		}

		/// <summary>
		/// _3 and _5 are the same points as ConvoyHandler waypoints.
		/// </summary>
		private Vector3 GetPosition(Location location) {
			switch (location) {
			default:
			case Location._1: return new Vector3(-130, -85);
			case Location._2: return new Vector3(170, -90);
			case Location._3: return new Vector3(490, -60);
			case Location._4: return new Vector3(425, 208);
			case Location._5: return new Vector3(260, 640);
			case Location._6: return new Vector3(470, 630);
			}
		}

		/// <summary>
		/// Each location spawns fixed lines or arcs of enemies, some only after delays of 2 to 16
		/// seconds. _2, _4 and _6 also add a hero.
		/// </summary>
		private void TriggerPosition(Location location) {
			switch (location) {
			// Left Zig-Zag
			case Location._1: {
				FunctionTimer.NewFunc(delegate {
					SpawnEnemy(MyUtils.GetPositionListAlongAxis(new Vector3(-360, 265), new Vector3(2, 235), 8));
				}, 0f, "ProvideSupport_SpawnUnit");
				FunctionTimer.NewFunc(delegate {
					SpawnEnemy(MyUtils.GetPositionListAlongAxis(new Vector3(-360, 275), new Vector3(2, 245), 8));
				}, 2f, "ProvideSupport_SpawnUnit");
				break;
			}
			// Left Big Zig-Zag
			case Location._2: {
				FunctionTimer.NewFunc(delegate {
					SpawnEnemy(MyUtils.GetPositionListAlongAxis(new Vector3(-170, 35), new Vector3(-170, -275), 8));
				}, 0f, "ProvideSupport_SpawnUnit");
				FunctionTimer.NewFunc(delegate {
					SpawnEnemy(MyUtils.GetPositionListAlongAxis(new Vector3(240, 175), new Vector3(420, 10), 8));
				}, 2f, "ProvideSupport_SpawnUnit");
				CustomHero_Info customHeroInfo = new CustomHero_Info(true, 
					120,
					2,
					30,
					65f,
					100,
					30,
					5f,
					30f, 30, null, 
					Hero_ActionInfo_FovAttack.Spawn(100, 10, 1.4f, 60f),
					Hero_ActionInfo_Passive_ArrowDeflect.Spawn(2f, 2));
				SpawnHero(customHeroInfo, new Vector3(300, 180), new BehaviourHero_Challenge_ProvideSupport(GetEnemyMoveToPosition));
				break;
			}
			// Rock Area - Hoek
			case Location._3: {
				// Arcs of 8 and 9 enemies around the rock waypoint, at radii 200 and 350.
				SpawnEnemy(MyUtils.GetPositionListAround(new Vector3(490, -60), 200, 8, new Vector3(0, 1f), 0, -18));
				SpawnEnemy(MyUtils.GetPositionListAround(new Vector3(490, -60), 350, 9, new Vector3(0, 1f), 0, -16));
				break;
			}
			// Rock Area - Rijen
			case Location._4: {
				// Two lines of archers spawn at once. Columns of 7 follow at 2 and 4 seconds, and
				// a hero at 6.
				SpawnEnemy(MyUtils.GetPositionListAlongAxis(new Vector3(160, 405), new Vector3(410, 450), 8), Unit.Type.Arrow);
				SpawnEnemy(MyUtils.GetPositionListAlongAxis(new Vector3(110, 570), new Vector3(390, 570), 8), Unit.Type.Arrow);
				FunctionTimer.NewFunc(delegate {
					SpawnEnemy(MyUtils.GetPositionListAlongAxis(new Vector3(900, 380), new Vector3(900, 44), 7));
				}, 2f, "ProvideSupport_SpawnUnit");
				FunctionTimer.NewFunc(delegate {
					SpawnEnemy(MyUtils.GetPositionListAlongAxis(new Vector3(900, 380), new Vector3(900, 44), 7));
				}, 4f, "ProvideSupport_SpawnUnit");
				FunctionTimer.NewFunc(delegate {
					// Spawn Hero
					CustomHero_Info customHeroInfo = new CustomHero_Info(true,
						150,
						3,
						30,
						65f,
						100,
						30,
						5f,
						30f, 30, null,
						Hero_ActionInfo_FovAttack.Spawn(120, 10, 1.5f, 60f),
						Hero_ActionInfo_Passive_ArrowDeflect.Spawn(1.6f, 6));
					SpawnHero(customHeroInfo, new Vector3(260, 90), new BehaviourHero_Challenge_ProvideSupport(GetEnemyMoveToPosition));
				}, 6f, "ProvideSupport_SpawnUnit");
				break;
			}
			// Hoek Links Onder
			case Location._5: {
				SpawnEnemy(MyUtils.GetPositionListAlongAxis(new Vector3(-140, 613), new Vector3(-100, 865), 8));
				SpawnEnemy(MyUtils.GetPositionListAlongAxis(new Vector3(-288, 660), new Vector3(-277, 786), 8));

				break;
			}
			// Hoek Rechts Onder
			case Location._6: {
				// Three groups spawn at once. The first and third groups then come again in pairs
				// at 2/4, 8/10 and 14/16 seconds, and a hero arrives at 6.
				SpawnEnemy(MyUtils.GetPositionListAlongAxis(new Vector3(496, 969), new Vector3(789, 870), 6));
				SpawnEnemy(MyUtils.GetPositionListAlongAxis(new Vector3(790, 550), new Vector3(790, 640), 4));
				SpawnEnemy(MyUtils.GetPositionListAlongAxis(new Vector3(150, 575), new Vector3(160, 720), 8));
				FunctionTimer.NewFunc(delegate {
					SpawnEnemy(MyUtils.GetPositionListAlongAxis(new Vector3(496, 969), new Vector3(789, 870), 6));
				}, 2f, "ProvideSupport_SpawnUnit");
				FunctionTimer.NewFunc(delegate {
					SpawnEnemy(MyUtils.GetPositionListAlongAxis(new Vector3(150, 575), new Vector3(160, 720), 8));
				}, 4f, "ProvideSupport_SpawnUnit");
				FunctionTimer.NewFunc(delegate {
					SpawnEnemy(MyUtils.GetPositionListAlongAxis(new Vector3(496, 969), new Vector3(789, 870), 6));
				}, 8f, "ProvideSupport_SpawnUnit");
				FunctionTimer.NewFunc(delegate {
					SpawnEnemy(MyUtils.GetPositionListAlongAxis(new Vector3(150, 575), new Vector3(160, 720), 8));
				}, 10f, "ProvideSupport_SpawnUnit");
				FunctionTimer.NewFunc(delegate {
					SpawnEnemy(MyUtils.GetPositionListAlongAxis(new Vector3(496, 969), new Vector3(789, 870), 6));
				}, 14f, "ProvideSupport_SpawnUnit");
				FunctionTimer.NewFunc(delegate {
					SpawnEnemy(MyUtils.GetPositionListAlongAxis(new Vector3(150, 575), new Vector3(160, 720), 8));
				}, 16f, "ProvideSupport_SpawnUnit");
				FunctionTimer.NewFunc(delegate {
					// Spawn Hero
					CustomHero_Info customHeroInfo = new CustomHero_Info(true,
						200,
						4,
						30,
						65f,
						100,
						30,
						5f,
						30f, 30, null,
						Hero_ActionInfo_FovAttack.Spawn(140, 10, 1.8f, 60f),
						Hero_ActionInfo_Passive_ArrowDeflect.Spawn(1.0f, 6));
					SpawnHero(customHeroInfo, new Vector3(780, 970), new BehaviourHero_Challenge_ProvideSupport(GetEnemyMoveToPosition));
				}, 6f, "ProvideSupport_SpawnUnit");
				break;
			}
			}
		}

		/// <summary>
		/// Overload chain: a list becomes single positions, a position gets a random type among
		/// Minion, Shielder and Arrow, a type gets a level from GetEnemyLevel, and the final
		/// overload spawns.
		/// </summary>
		private void SpawnEnemy(List<Vector3> positionList) {
			foreach (Vector3 pos in positionList) {
				SpawnEnemy(pos);
			}
		}

		private void SpawnEnemy(List<Vector3> positionList, Unit.Type unitType) {
			foreach (Vector3 pos in positionList) {
				SpawnEnemy(pos, unitType);
			}
		}

		private void SpawnEnemy(Vector3 pos) {
			Unit.Type[] unitTypeArray = new Unit.Type[] { Unit.Type.Minion, Unit.Type.Shielder, Unit.Type.Arrow };
			Unit.Type unitType = unitTypeArray[UnityEngine.Random.Range(0, unitTypeArray.Length)];
			SpawnEnemy(pos, unitType);
		}

		private void SpawnEnemy(Vector3 pos, Unit.Type unitType) {
			int enemyLevel = GetEnemyLevel();
			SpawnEnemy(pos, unitType, enemyLevel);
		}

		private void SpawnEnemy(Vector3 pos, Unit.Type unitType, int level) {
			// Blocks spawns after game over, including ones from timers that have already fired.
			if (GameHandlerLogic_Challenge_ProvideSupport.instance.state != State.Play) {
				return;
			}
			Unit unit = GameHandler.SpawnUnit(unitType, pos, level, new BehaviourUnit_Challenge_ProvideSupport_Enemy(GetEnemyMoveToPosition));
			// Enemies may not target the player, so they press toward the convoy goal. Their base
			// speed is 1.5 times normal.
			unit.ValidateTarget_Unit = ValidateTarget_Unit;
			unit.unitParameters.distTooFarToContinueAttack = 60;
			unit.SetBaseSpeed(unit.GetBaseSpeed() * 1.5f);

			// Every enemy death adds to unitsKilled, whoever the killer is.
			unit.OnStateDead = (Unit u) => {
				GameHandlerLogic_Challenge_ProvideSupport.instance.unitsKilled++;
			};
			unit.OnKilledBy = Unit_OnKilledBy;
			unit.OnKilledByObject = Unit_OnKilledByObject;
			unit.DestroySquadIcon();
		}

		private bool ValidateTarget_Unit(Unit unit, ITargetable target) {
			return !(target is Player);
		}

		/// <summary>
		/// Tied to the level tick: level 15 comes 52 seconds into play and level 25 after 92
		/// seconds.
		/// </summary>
		private int GetEnemyLevel() {
			if (GameHandlerLogic_Challenge_ProvideSupport.instance.level >= 25) return 2;
			if (GameHandlerLogic_Challenge_ProvideSupport.instance.level >= 15) return 1;
			return 0;
		}

		/// <summary>
		/// friendlyKills counts deaths caused by a Friendly attacker and every death caused by an
		/// object, whatever its source.
		/// </summary>
		private void Unit_OnKilledBy(Unit unit, ITargetable attacker) {
			if (attacker is Friendly) {
				GameHandlerLogic_Challenge_ProvideSupport.instance.friendlyKills++;
			}
		}

		private void Unit_OnKilledByObject(Unit unit, ITargetableObject attackerObject) {
			GameHandlerLogic_Challenge_ProvideSupport.instance.friendlyKills++;
		}

		/// <summary>
		/// The hero gets no intro, cannot respawn, and moves by the given behaviour toward
		/// GetEnemyMoveToPosition.
		/// </summary>
		private Hero SpawnHero(CustomHero_Info customHeroInfo, Vector3 position, BehaviourHero behaviourHero) {
			Hero hero = GameHandler.SpawnHero(position, customHeroInfo);
			hero.heroParameters.showHeroIntro = false;
			hero.b_CanRespawn = false;
			hero.SetBehaviourHero(behaviourHero);
			return hero;
		}

	}
	#endregion
	
}
