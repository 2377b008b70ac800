/*
 * Runs a cooperative wave-defense match over three areas played one after another, with one player
 * holding network authority. That host drives a state machine: pick upgrades in Prepare, wait in
 * the centre circle in GoToBegin, then Fight waves with a single Pause halfway, ending in
 * LevelOver (scene reload into the next area) or GameOver when every tent falls. Each state
 * change, score, hit counter, bar fill and wave index is broadcast as a simple game action and
 * applied by SetGameSimpleAction on the other peers, which only display messages and never spawn
 * waves themselves. Per-player statistics sit in static fields so they carry over the reload
 * between areas; only level 0's Awake resets them. Awake must run before Start, because Start uses
 * instance, tentList and logicTransform, which Awake creates.
 */
using UnityEngine;
using System.Collections.Generic;
using Rewired;

public class GameHandlerLogic_Multiplayer_Defense : IGameHandlerLogic {
	/// <summary>
	/// Set in Awake to the current area's logic. Static helpers such as AddScore, TriggerUpgrade
	/// and SpawnUpgradeBox reach the live object through it, so it must be assigned before any of
	/// them run.
	/// </summary>
	public static GameHandlerLogic_Multiplayer_Defense instance;

	/// <summary>
	/// Network_ExtraData_GlobalUpgrade sends each member as its byte value, so reordering or
	/// inserting members changes what a peer on another build decodes.
	/// </summary>
	public enum Upgrade {
		Speed,
		Health,
		DashRecharge,
		SpecialsCharge,
		ArmySize,
		MinionUpgrades,
		ShielderUpgrades,
		ArrowUpgrades,
		Combo_Spike,
		Combo_Healing,
		Combo_Whirlwind,
		Combo_Refresh,
		Combo_Bolt,
		Combo_Shield,
		Combo_Flurry,
		Combo_Inspire,
		Combo_Earthshatter,
		Combo_SuperSlash,
		Combo_SuperSelf
	}

	/// <summary>
	/// Network_ExtraData_State sends this as one byte. Client_SetState on the receiving peer relies
	/// on the numeric order being the same on both sides.
	/// </summary>
	public enum State {
		Prepare,
		WaitingForPlayerTwo,
		GoToBegin,
		Fight,
		Pause,
		LevelOver,
		GameOver
	}

	/// <summary>
	/// Picks the base score in AddScore: 10 for a killed enemy, 50 for a broken crate, before the
	/// multiplier is applied.
	/// </summary>
	public enum ScoreType {
		UnitKilled,
		Crate
	}

	/// <summary>
	/// Holds 17 of the 19 upgrade kinds; Combo_SuperSlash and Combo_SuperSelf are left out. Awake
	/// builds each per-player dictionary from these keys, and GetRandomUpgrade draws from the same
	/// list, so neither super combo is ever offered at random.
	/// </summary>
	public static Upgrade[] upgradeArr;

	/// <summary>
	/// One dictionary per player, in player-list order, mapping each upgrade to that player's
	/// current level. It is static, so levels earned in one area remain when the scene reloads for
	/// the next.
	/// </summary>
	public static List<Dictionary<Upgrade, int>> playerUpgrades;

	private List<Vector3> enemySpawnPositionList;
	private List<Building_Tent> tentList;
	private Transform logicTransform;

	private int waveIndex;
	private int level;
	private float spawnFriendlyUnitsTimer;
	/// <summary>
	/// Running hit counter for each player, indexed like the player list. The sum over all players
	/// chooses the score multiplier tier in UpdateHitCounters. It is zeroed at every area start,
	/// while the highest counters below are kept.
	/// </summary>
	private static List<int> playerHitCounter;
	/// <summary>
	/// Multiplier applied in AddScore. It is recomputed from the summed hit counters on every
	/// hit-counter change and starts at 1 in each area.
	/// </summary>
	private float scoreMultiplier;
	/// <summary>
	/// Static like time and the lists below, so score, elapsed fight time, kills and deaths add up
	/// across all three areas until level 0 resets them.
	/// </summary>
	private static int score;
	private static float time;
	private static int highestHitCounterTotal;
	/// <summary>
	/// Best hit counter each player ever reached, and above it the best combined total. Both only
	/// rise, inside UpdateHitCounters, and are shown on the game-over window.
	/// </summary>
	private static List<int> highestHitCounter;
	private static List<int> unitsKilled;
	private static List<int> deaths;
	/// <summary>
	/// The crate timer fills by bonusCrateTimerIncreaseAmount per second and drops a crate each
	/// time it reaches bonusCrateTimerMax. The increase amount is raised by the hit-counter tiers.
	/// </summary>
	private float bonusCrateTimer;
	private float bonusCrateTimerMax;
	private float bonusCrateTimerIncreaseAmount;

	/// <summary>
	/// Target share of each unit type, passed to GameHandler.GetNextSpawnType. Awake fills both
	/// dictionaries with equal thirds.
	/// </summary>
	private Dictionary<Unit.Type, float> dicUnitRatioEnemy;
	private Dictionary<Unit.Type, float> dicUnitRatioFriendly;

	private State state;
	/// <summary>
	/// Allows only one halfway Pause per area. It is cleared the first time wave index 4 is reached
	/// with no enemies left.
	/// </summary>
	private bool b_SetStatePauseOnWaveHalf;

	/// <summary>
	/// This peer's position in the player list; it indexes every per-player list when recording
	/// local kills, deaths, hits and upgrades.
	/// </summary>
	private static int myPlayerIndex;

	/// <summary>
	/// Seconds the players have stood in the centre circle. GoToBegin (3 s goal) and LevelOver (5 s
	/// goal) share it, and it is set back to zero on any frame when a measured player is outside
	/// the circle.
	/// </summary>
	private float allPlayersInsidePrepareAreaTimer;
	/// <summary>
	/// Counts up through the 20-second Pause. A Pause happens at most once per area, and each area
	/// creates a new logic object, so it starts from the field's default of zero.
	/// </summary>
	private float pauseTimer;

	/// <summary>
	/// Number of destroyed tents while at least one still stands. SpawnWave adds it into both the
	/// difficulty and the unit count of every following wave.
	/// </summary>
	private int extraDifficulty;

	/// <summary>
	/// SpawnUpgradeBox adds each live crate's repaint callback to both delegates, so every crate's
	/// level pips update when the local player (TriggerUpgrade) or a remote player
	/// (SyncTriggerUpgrade) gains a level.
	/// </summary>
	private delegate void DelOnTriggerUpgrade(Upgrade upgrade);
	private DelOnTriggerUpgrade onTriggerUpgrade;
	private DelOnTriggerUpgrade onTriggerUpgrade_PlayerTwo;

	/// <summary>
	/// Round-robin slot for unit state syncing. Each 60 FPS tick it advances by one, wrapping at
	/// sendMinionStateIndexMax, and only units whose unique id modulo 60 equals it are sent.
	/// Example: a unit with id 125 goes out on ticks where the index is 5, so once every 60 ticks.
	/// </summary>
	private int sendMinionStateIndex;
	private const int sendMinionStateIndexMax = 60;

	public GameHandlerLogic_Multiplayer_Defense() {}
	public void Awake_Before() {}

	/// <summary>
	/// Sets up one area: it works out the level from the node map, resets or keeps the static
	/// stats, places the local player, and creates and wires a RemotePlayer for every other peer.
	/// It also registers the network delegates for units and fills the spawn ratios.
	/// </summary>
	public void Awake() {
		instance = this;

		level = 0;
		// The same logic serves all three areas; any other node map leaves level at 0.
		switch ( GameHandler.overmapNode.nodeMap ) {
			case OvermapNode.NodeMap.Multiplayer_Defense_1: level = 0; break;
			case OvermapNode.NodeMap.Multiplayer_Defense_2: level = 1; break;
			case OvermapNode.NodeMap.Multiplayer_Defense_3: level = 2; break;
		}

		// The centre circle marks the gathering area. It stays hidden until a GoToBegin or
		// LevelOver transition shows it at (0, 400) with scale 100.
		logicTransform = Object.Instantiate(SpriteHolder.instance.t_pfGameHandlerLogic_Multiplayer_Defense);
		logicTransform.Find("CenterCircle").gameObject.SetActive(false);

		tentList = new List<Building_Tent>();
		

		// Must be read before the per-player lists are indexed below and by the death, kill and
		// hit callbacks.
		myPlayerIndex = Multiplayer_Match.GetPlayerIndexMe();

		upgradeArr = new Upgrade[] {
			Upgrade.Speed,
			Upgrade.Health,
			Upgrade.DashRecharge,
			Upgrade.SpecialsCharge,
			Upgrade.ArmySize,
			Upgrade.MinionUpgrades,
			Upgrade.ShielderUpgrades,
			Upgrade.ArrowUpgrades,
			Upgrade.Combo_Spike,
			Upgrade.Combo_Healing,
			Upgrade.Combo_Whirlwind,
			Upgrade.Combo_Refresh,
			Upgrade.Combo_Bolt,
			Upgrade.Combo_Shield,
			Upgrade.Combo_Flurry,
			Upgrade.Combo_Inspire,
			Upgrade.Combo_Earthshatter
		};

		// Only the first area builds the per-player lists, one entry per player in list order.
		// Later areas reuse the static lists left by the previous scene, so their lengths match
		// the player count from level 0.
		if ( level == 0 ) {
			playerHitCounter = new List<int>();
			playerUpgrades = new List<Dictionary<Upgrade, int>>();

			highestHitCounter = new List<int>();
			unitsKilled = new List<int>();
			deaths = new List<int>();
			foreach ( Multiplayer_Player mp in Multiplayer_Match.GetPlayerList() ) {
				Dictionary<Upgrade, int> dic = new Dictionary<Upgrade, int>();
				for ( int i = 0; i < upgradeArr.Length; i++ ) {
					// Every player's entry, remote players included, is seeded from the local
					// GameState's current levels.
					dic[upgradeArr[i]] = GetUpgradeLevel(upgradeArr[i], GameState.playerInfo, GameState.comboInfo);
				}
				playerUpgrades.Add(dic);

				highestHitCounter.Add(0);
				unitsKilled.Add(0);
				deaths.Add(0);
				playerHitCounter.Add(0);
			}

			score = 0;
			time = 0f;
			highestHitCounterTotal = 0;
		}
		// Hit counters start from zero in every area. The highest-counter lists are left as they
		// are, so their records carry over.
		for ( int i = 0; i < playerHitCounter.Count; i++ ) {
			playerHitCounter[i] = 0;
		}

		scoreMultiplier = 1f;

		// With the increase amount at 1, a crate drops every 30 s in a one- or two-player match. A
		// four-player match adds another 0.5 per second in HandleBonusCrates, so it drops one
		// every 20 s.
		bonusCrateTimer = 0f;
		bonusCrateTimerIncreaseAmount = 1f;
		bonusCrateTimerMax = 30f;

		Debug.Log("PlayerIndex: " + myPlayerIndex + "; PlayerCount: " + Multiplayer.playerCount);
		// Each player index spawns at the centre of the ring of pick-up crates that Start builds
		// for the same index. At level 0 these are (-100,400), (100,400), (0,500) and (0,300) for
		// indexes 0 to 3.
		switch(myPlayerIndex ) {
			case 0:
				switch ( level ) {
					case 0: Player.instance.TeleportTo(new Vector3(-100f, 400f)); break;
					case 1:
						if ( Multiplayer.playerCount == Multiplayer.PlayerCount._4 ) {
							Player.instance.TeleportTo(new Vector3(-75f, 500f));
						} else {
							Player.instance.TeleportTo(new Vector3(0f, 500f));
						}
						break;
					case 2:
						if ( Multiplayer.playerCount == Multiplayer.PlayerCount._4 ) {
							Player.instance.TeleportTo(new Vector3(-100f, 500f));
						} else {
							Player.instance.TeleportTo(new Vector3(-100f, 500f));
						}
						break;
				}
				break;
			case 1:
				switch ( level ) {
					case 0: Player.instance.TeleportTo(new Vector3(100f, 400f)); break;
					case 1:
						if ( Multiplayer.playerCount == Multiplayer.PlayerCount._4 ) {
							Player.instance.TeleportTo(new Vector3(75f, 500f));
						} else {
							Player.instance.TeleportTo(new Vector3(0f, 300f));
						}
						break;
					case 2:
						if ( Multiplayer.playerCount == Multiplayer.PlayerCount._4 ) {
							Player.instance.TeleportTo(new Vector3(100f, 500f));
						} else {
							Player.instance.TeleportTo(new Vector3(100f, 500f));
						}
						break;
				}
				break;
			case 2:
				switch ( level ) {
					case 0: Player.instance.TeleportTo(new Vector3(0f, 500f)); break;
					case 1: Player.instance.TeleportTo(new Vector3(-75f, 300f)); break;
					case 2: Player.instance.TeleportTo(new Vector3(-100f, 300f)); break;
				}
				break;
			case 3:
				switch ( level ) {
					case 0: Player.instance.TeleportTo(new Vector3(0f, 300f)); break;
					case 1: Player.instance.TeleportTo(new Vector3(75f, 300f)); break;
					case 2: Player.instance.TeleportTo(new Vector3(100f, 300f)); break;
				}
				break;
		}

		state = State.Prepare;
		b_SetStatePauseOnWaveHalf = true;

		extraDifficulty = 0;

		// Every death in this mode gives a fixed 15-second respawn wait.
		GameHandler.GetPlayerRespawnTimer = () => 15f;
		// Local deaths are counted only here; a remote player's deaths are counted through its own
		// RemotePlayer subscription in the loop below.
		Player.instance.OnPlayerDeath += (object sender) => {
			AddPlayerDeath_One();
		};

		List<Multiplayer_Player> playerList = Multiplayer_Match.GetPlayerList();
		// The loop resets the loading progress of every player, including this one, before
		// skipping the local player. Each remote player then gets a RemotePlayer object whose
		// setters receive that peer's network messages.
		for ( int i = 0; i < playerList.Count; i++ ) {
			Multiplayer_Player mp = playerList[i];
			mp.ResetLoadingProgress();
			if ( mp.isMe ) continue;

			Transform remotePlayerTransform = Object.Instantiate(SpriteHolder.instance.t_pfRemotePlayer, Vector3.zero, Quaternion.identity);
			RemotePlayer remotePlayer = remotePlayerTransform.GetComponent<RemotePlayer>();
			remotePlayer.OnPlayerDeath += (object sender) => {
				AddPlayerDeath_Two(remotePlayer);
			};
			mp.SetPlayerRemotePlayer(remotePlayer);

			// In the first area a remote player's skeleton is rebuilt from the string it sent, and
			// given fresh info with 999 upgrade and combo points. Later areas reuse the playerInfo
			// and comboInfo already stored on the Multiplayer_Player, so upgrades earned earlier
			// are kept.
			if ( level == 0 ) {
				ISkeleton skeleton = Skeleton.LoadSkeleton(mp.skeletonString, Skeleton.SaveType.SpriteName, Skeleton.SeparatorType.SingleCharacter);
				PlayerInfo playerInfo = new PlayerInfo();
				playerInfo.skeleton = skeleton;
				playerInfo.upgradePoints = 999;
				playerInfo.upgradeLevelSpecialsBarsMax = 3;
				ComboInfo comboInfo = new ComboInfo();
				comboInfo.comboPoints = 999;
				comboInfo.healing = 1;
				mp.skeleton = skeleton;
				mp.playerInfo = playerInfo;
				mp.comboInfo = comboInfo;
			}

			// Hands the RemotePlayer's setters to the match, so full state, dash, attack, combo,
			// damage, simple action and target packets from that peer move this avatar.
			mp.SetupGameSceneDelegates(
				remotePlayer.SetNetworkPlayerFullState,
				remotePlayer.SetNetworkPlayerDash,
				remotePlayer.SetNetworkPlayerAttack,
				remotePlayer.SetNetworkPlayerCombo,
				remotePlayer.SetNetworkPlayerDamage,
				remotePlayer.SetNetworkPlayerSimpleAction,
				remotePlayer.SetNetworkPlayerAttackTarget
			);

			// Remote avatars get ids starting from 1: a player with id 2 gets 3.
			ushort uniqueId = (ushort) (1 + mp.id);
			remotePlayer.SetUniqueId(uniqueId);
			remotePlayer.Init(mp.playerInfo, mp.comboInfo);
		}

		// Incoming unit packets (spawn, state, death, actions, movement, targets) go to the static
		// Unit handlers on every peer.
		Multiplayer_Match.SetupGameSceneDelegates(
			Unit.SetUnitSpawn, Unit.SetUnitFullState, Unit.SetUnitDeath,
			Unit.SetUnitSimpleAction, Unit.SetUnitTarget, Unit.SetUnitMoveTo,
			Unit.SetUnitTeleportTo, Unit.SetUnitTargetAttack
		);

		// Each listed type gets 1 / count of the total share: with three types each gets about
		// 0.333. The ContainsKey guard lets a repeated entry add up, so listing Minion twice among
		// four entries would give it 0.5.
		dicUnitRatioEnemy = new Dictionary<Unit.Type, float>();
		List<Unit.Type> unitTypeList;
		unitTypeList = new List<Unit.Type> { Unit.Type.Minion, Unit.Type.Arrow, Unit.Type.Shielder };
		float ratioForEachType = 1f / unitTypeList.Count;
		foreach ( Unit.Type type in unitTypeList ) {
			if ( !dicUnitRatioEnemy.ContainsKey(type) ) dicUnitRatioEnemy[type] = 0f;
			dicUnitRatioEnemy[type] += ratioForEachType;
		}

		dicUnitRatioFriendly = new Dictionary<Unit.Type, float>();
		unitTypeList = new List<Unit.Type> { Unit.Type.FMinion, Unit.Type.FArrow, Unit.Type.FShielder };
		ratioForEachType = 1f / unitTypeList.Count;
		foreach ( Unit.Type type in unitTypeList ) {
			if ( !dicUnitRatioFriendly.ContainsKey(type) ) dicUnitRatioFriendly[type] = 0f;
			dicUnitRatioFriendly[type] += ratioForEachType;
		}

		// Nothing calls OnDestroy (this is no MonoBehaviour): the last area's subscription goes here
		Multiplayer.OnAddChat -= Window_Multiplayer_Defense_Chat.AddChat;
		Multiplayer.OnAddChat += Window_Multiplayer_Defense_Chat.AddChat;
	}

	void OnDestroy() {
		Multiplayer.OnAddChat -= Window_Multiplayer_Defense_Chat.AddChat;
	}

	/// <summary>
	/// Only the authority builds the world: tents, the enemy spawn ring and the first pick-up
	/// crates. Their spawns reach the other peers through the building spawn messages sent inside
	/// SpawnTent and SpawnUpgradeBox. Every peer then opens the HUD windows and a control tutorial
	/// that hides itself after 10 seconds.
	/// </summary>
	public void Start() {
		if ( Multiplayer.HasAuthority() ) {
			// Create tents
			switch ( level ) {
				// Levels 0, 1 and 2 get one, two and four tents. TentDestroyed ends the game only
				// when every tent in tentList is dead.
				case 0: tentList.Add(SpawnTent(new Vector3(0f, 400f))); break;
				case 1:
					tentList.Add(SpawnTent(new Vector3(-100f, 400f)));
					tentList.Add(SpawnTent(new Vector3(100f, 400f)));
					break;
				case 2:
					tentList.Add(SpawnTent(new Vector3(-150f, 400f)));
					tentList.Add(SpawnTent(new Vector3(150f, 400f)));
					tentList.Add(SpawnTent(new Vector3(0f, 530f)));
					tentList.Add(SpawnTent(new Vector3(0f, 270f)));
					break;
			}

			// Find spawn positions
			enemySpawnPositionList = new List<Vector3>();
			// Enemies appear on a circle around the same (0, 400) centre the players defend,
			// radius 350, or 400 in the last area.
			Vector3 center = new Vector3(0f, 400f);
			float radius = 350f;
			if ( level == 2 ) {
				radius = 400f;
			}
			int points = 50;
			Vector3 dir = new Vector3(0, 1).normalized;
			// Integer division gives 360 / 50 = 7 degrees, so the 50 points run from 0 to 343
			// degrees.
			int angleStep = 360 / points;
			for ( int i = 0; i < points; i++ ) {
				Vector3 dirNext = MyUtils.ApplyRotationToVector(dir, angleStep * i);
				Vector3 pos = center + dirNext * radius;
				enemySpawnPositionList.Add(pos);
			}

			// Add upgrade boxes for picking initial upgrades
			switch ( level ) {
				case 0:
					int upgradesPerPlayer;
					// Level 0 offers a fixed loadout of ten crates: four combos plus two of each
					// stat upgrade. This local array hides the static upgradeArr inside this case.
					Upgrade[] upgradeArr = new Upgrade[] {
							Upgrade.Combo_Spike, Upgrade.Combo_Bolt, Upgrade.Combo_Whirlwind, Upgrade.Combo_Flurry,
							Upgrade.Speed, Upgrade.Speed,
							Upgrade.DashRecharge, Upgrade.DashRecharge,
							Upgrade.SpecialsCharge, Upgrade.SpecialsCharge
						};
					// Ten crates are spread 36 degrees apart on a radius of 50 around each
					// player's base position; any five of them must be broken.
					upgradesPerPlayer = upgradeArr.Length;

					dir = new Vector3(0, 1).normalized;
					angleStep = 360 / upgradesPerPlayer;

					Vector3[] basePositionArr;
					switch ( Multiplayer.playerCount ) {
						default:
						case Multiplayer.PlayerCount._1:
							basePositionArr = new Vector3[] { new Vector3(-100f, 400f) };
							break;
						case Multiplayer.PlayerCount._2:
							basePositionArr = new Vector3[] { new Vector3(-100f, 400f), new Vector3(100f, 400f) };
							break;
						case Multiplayer.PlayerCount._4:
							basePositionArr = new Vector3[] { new Vector3(-100f, 400f), new Vector3(100f, 400f), new Vector3(0f, 500f), new Vector3(0f, 300f) };
							break;
					}

					// One flag per crate ring, shared by every ring's closure. The game moves on
					// only when all of them are true.
					List<bool> alreadyPickedUpgrades = new List<bool>();
					for ( int i = 0; i < basePositionArr.Length; i++ ) {
						alreadyPickedUpgrades.Add(false);

						int playerIndex = i;
						Vector3 basePosition = basePositionArr[i];
						int initialUpgradesChosen = 0;
						List<Building_UpgradeBox> upgradeBoxList = new List<Building_UpgradeBox>();
						for ( int j = 0; j < upgradesPerPlayer; j++ ) {
							Vector3 dirNext = MyUtils.ApplyRotationToVector(dir, angleStep * j);
							// Each crate's destroy callback counts toward the ring it belongs to,
							// not toward whoever broke it. playerIndex, the counter and the box
							// list are captured separately for each ring.
							upgradeBoxList.Add(SpawnUpgradeBox(basePosition + dirNext * 50f, upgradeArr[j], () => {
								initialUpgradesChosen++;
								// On the fifth break the ring's remaining live crates are
								// demolished, on this peer and through a Demolish message to the
								// others, so no further picks are possible from that ring.
								if ( initialUpgradesChosen >= 5 ) {
									// Has chosen enough initial upgrades
									foreach ( Building_UpgradeBox upgradeBox in upgradeBoxList ) {
										if ( !upgradeBox.IsDead() ) {
											Multiplayer_Both.Send_BuildingData(new Building.Network_BuildingSimpleAction(upgradeBox, Building.Network_BuildingSimpleAction.Type.Demolish));
											upgradeBox.Demolish();
										}
									}

									// Rings are checked with a short-circuit loop: one false flag
									// is enough to keep waiting.
									alreadyPickedUpgrades[playerIndex] = true;
									bool allPlayerAlreadyPicked = true;
									foreach ( bool already in alreadyPickedUpgrades ) {
										if ( !already ) { allPlayerAlreadyPicked = false; break; }
									}
									// When the last ring finishes, the picked loadout goes to
									// analytics and the host enters GoToBegin. SendState makes the
									// other peers show the circle and the bar through
									// Client_SetState, and the host shows the circle here itself.
									if ( allPlayerAlreadyPicked ) {	// All players have picked initial upgrades
										Analytics_SendInitialUpgrades();

										state = State.GoToBegin;
										SendState();
										logicTransform.Find("CenterCircle").gameObject.SetActive(true);
										logicTransform.Find("CenterCircle").localPosition = new Vector3(0f, 400f);
										logicTransform.Find("CenterCircle").localScale = new Vector3(100f, 100f, 1f);
									} else {
										// Wait for the other player
										if ( playerIndex == 0 ) {
											this.state = State.WaitingForPlayerTwo;
										} else {
											SendState(State.WaitingForPlayerTwo);
										}
									}
								}
							}));
						}
					}
					break;
				case 1:
				case 2:
					// Later areas offer six random crates per player, 60 degrees apart, of which
					// any two must be broken. The completion logic is the same as in level 0.
					upgradesPerPlayer = 6;
					dir = new Vector3(0, 1).normalized;
					angleStep = 360 / upgradesPerPlayer;
					Vector3[] basePositionArr2;
					switch ( level ) {
						default:
						case 1:
							switch ( Multiplayer.playerCount ) {
								default:
								case Multiplayer.PlayerCount._1: basePositionArr2 = new Vector3[] { new Vector3(0f, 500f) }; break;
								case Multiplayer.PlayerCount._2: basePositionArr2 = new Vector3[] { new Vector3(0f, 500f), new Vector3(0f, 300f) }; break;
								case Multiplayer.PlayerCount._4: basePositionArr2 = new Vector3[] { new Vector3(-75f, 500f), new Vector3(75f, 500f), new Vector3(-75f, 300f), new Vector3(75f, 300f) }; break;
							}
							break;
						case 2:
							switch ( Multiplayer.playerCount ) {
								default:
								case Multiplayer.PlayerCount._1: basePositionArr2 = new Vector3[] { new Vector3(-100f, 500f) }; break;
								case Multiplayer.PlayerCount._2: basePositionArr2 = new Vector3[] { new Vector3(-100f, 500f), new Vector3(100f, 500f) }; break;
								case Multiplayer.PlayerCount._4: basePositionArr2 = new Vector3[] { new Vector3(-100f, 500f), new Vector3(100f, 500f), new Vector3(-100f, 300f), new Vector3(100f, 300f) }; break;
							}
							break;
					}

					alreadyPickedUpgrades = new List<bool>();
					for ( int i = 0; i < basePositionArr2.Length; i++ ) {
						alreadyPickedUpgrades.Add(false);

						int playerIndex = i;
						Vector3 basePosition = basePositionArr2[i];
						int upgradesChosen = 0;
						List<Building_UpgradeBox> upgradeBoxList = new List<Building_UpgradeBox>();
						for ( int j = 0; j < upgradesPerPlayer; j++ ) {
							Vector3 dirNext = MyUtils.ApplyRotationToVector(dir, angleStep * j);
							// Each crate draws independently, so one ring may show the same
							// upgrade more than once.
							upgradeBoxList.Add(SpawnUpgradeBox(basePosition + dirNext * 50f, GetRandomUpgrade(), () => {
								upgradesChosen++;
								if ( upgradesChosen >= 2 ) {
									// Has chosen enough initial upgrades
									foreach ( Building_UpgradeBox upgradeBox in upgradeBoxList ) {
										if ( !upgradeBox.IsDead() ) {
											Multiplayer_Both.Send_BuildingData(new Building.Network_BuildingSimpleAction(upgradeBox, Building.Network_BuildingSimpleAction.Type.Demolish));
											upgradeBox.Demolish();
										}
									}

									alreadyPickedUpgrades[playerIndex] = true;
									bool allPlayerAlreadyPicked = true;
									foreach ( bool already in alreadyPickedUpgrades ) {
										if ( !already ) { allPlayerAlreadyPicked = false; break; }
									}
									if ( allPlayerAlreadyPicked ) {	// All players have picked initial upgrades
										state = State.GoToBegin;
										SendState();

										logicTransform.Find("CenterCircle").gameObject.SetActive(true);
										logicTransform.Find("CenterCircle").localPosition = new Vector3(0f, 400f);
										logicTransform.Find("CenterCircle").localScale = new Vector3(100f, 100f, 1f);
									} else {
										// Wait for the other player
										if ( playerIndex == 0 ) {
											this.state = State.WaitingForPlayerTwo;
										} else {
											SendState(State.WaitingForPlayerTwo);
										}
									}
								}
							}));
						}
					}
					break;
			}
		}

		// Runs on every peer, authority or not.
		Window_Info.HideTop();
		Window_Multiplayer_Defense_Upgrades.Show();
		Window_Multiplayer_Defense_Info.Show();

		Window_Tutorial.Show(Window_Tutorial.State.Controls);
		Window_Tutorial.Show(Window_Tutorial.State.MultiplayerControls_Chat);
		// Removes both tutorial panels 10 seconds after Start.
		FunctionTimer.NewFunc(() => {
			Window_Tutorial.Hide(Window_Tutorial.State.Controls);
			Window_Tutorial.Hide(Window_Tutorial.State.MultiplayerControls_Chat);
		}, 10f);
	}

	/// <summary>
	/// Per-frame driver. The authority advances the state machine and broadcasts each transition;
	/// other peers only render text and bars for whatever state Client_SetState last received. The
	/// chat menu toggle at the end works on every peer.
	/// </summary>
	public void Update() {
		if ( Multiplayer.HasAuthority() ) {
			switch ( state ) {
				// Messages are re-sent every frame with a one-second lifetime, so each stays on
				// screen as long as the state lasts.
				case State.Prepare:
					switch ( level ) {
						case 0: Window_Multiplayer_Defense_Info.SetMessageText(Localization.GetString(Localization.Key.ChooseYourLoadout) + "\n" + Localization.GetString(Localization.Key.PickUpgrades, "5"), 1f, new Color(1f, 1f, 1f)); break;
						case 1: Window_Multiplayer_Defense_Info.SetMessageText(Localization.GetString(Localization.Key.PickUpgrades, "2"), 1f, new Color(1f, 1f, 1f)); break;
						case 2: Window_Multiplayer_Defense_Info.SetMessageText(Localization.GetString(Localization.Key.PickUpgrades, "2"), 1f, new Color(1f, 1f, 1f)); break;
					}
					break;
				case State.WaitingForPlayerTwo:
					Window_Multiplayer_Defense_Info.SetMessageText(Localization.GetString(Localization.Key.WaitingForOtherPlayers), 1f, new Color(1f, 1f, 1f));
					break;
				case State.GoToBegin:
					Window_Multiplayer_Defense_Info.SetMessageText(Localization.GetString(Localization.Key.GoToCenterArea), 1f, new Color(1f, 1f, 1f));
					bool allPlayersInside = true;
					// A player counts as inside within 50 units of (0, 400). Only the local player
					// and the first entry of RemotePlayer.instanceList are measured.
					if ( Vector3.Distance(Player.instance.GetPosition(), new Vector3(0f, 400f)) > 50f ) allPlayersInside = false;
					if ( RemotePlayer.instanceList.Count > 0 && Vector3.Distance(RemotePlayer.instanceList[0].GetPosition(), new Vector3(0f, 400f)) > 50f ) allPlayersInside = false;
					if ( allPlayersInside ) {
						// The bar fills over 3 seconds and its fraction is sent every frame: after
						// 1.5 s inside it reads 0.5 on every peer. Leaving the circle drops it
						// back to 0.
						allPlayersInsidePrepareAreaTimer += Time.deltaTime;
						Window_Multiplayer_Defense_Info.ShowMainBar(allPlayersInsidePrepareAreaTimer / 3f);
						SendMainBarSize(allPlayersInsidePrepareAreaTimer / 3f);
						if ( allPlayersInsidePrepareAreaTimer >= 3f ) {
							Window_Multiplayer_Defense_Info.HideMainBar();
							Window_Multiplayer_Defense_Info.SetMessageText(Localization.GetString(Localization.Key.Fight).ToUpper(), 3f, new Color(1f, 0f, 0f));
							logicTransform.Find("CenterCircle").gameObject.SetActive(false);

							state = State.Fight;
							SendState();
						}
					} else {
						allPlayersInsidePrepareAreaTimer = 0f;
						Window_Multiplayer_Defense_Info.ShowMainBar(allPlayersInsidePrepareAreaTimer / 3f);
						SendMainBarSize(allPlayersInsidePrepareAreaTimer / 3f);
					}
					break;
				case State.Fight:
					time += Time.deltaTime;
					// The next step is decided only once the field is clear and the periodic
					// "SpawnWave" batch spawner has stopped, so a wave that is still spawning in
					// is never counted as beaten.
					if ( Unit.enemyList.Count == 0 && !FunctionPeriodic.IsFuncActive("SpawnWave") ) {
						// waveIndex rises after each SpawnWave call, so 4 means waves 1 to 4 have
						// been cleared. The break skips friendly spawning and crate timing for
						// this one frame.
						if ( waveIndex == 4 && b_SetStatePauseOnWaveHalf ) {
							b_SetStatePauseOnWaveHalf = false;
							state = State.Pause;
							SendState();

							int upgradesPerPlayer = 5;
							if ( Multiplayer.playerCount == Multiplayer.PlayerCount._4 ) {
								upgradesPerPlayer = 8;
							}
							for ( int i = 0; i < upgradesPerPlayer; i++ ) {
								// Five crates, or eight with four players, appear half a second
								// apart at random points 50 to 200 units from the centre.
								FunctionTimer.NewFunc(() => {
									SpawnUpgradeBox(new Vector3(0f, 400f) + MyUtils.GetRandomDir() * Random.Range(50f, 200f), GetRandomUpgrade());
								}, i * 0.50f);
							}
							break;
						} else if ( waveIndex >= 8 && !IsLastLevel() ) {
							state = State.LevelOver;
							SendState();

							logicTransform.Find("CenterCircle").gameObject.SetActive(true);
							logicTransform.Find("CenterCircle").localPosition = new Vector3(0f, 400f);
							logicTransform.Find("CenterCircle").localScale = new Vector3(100f, 100f, 1f);
							break;
						} else {
							// Spawning the wave before incrementing means SpawnWave sends and
							// displays the zero-based index of the wave it is starting.
							SpawnWave();
							waveIndex++;
						}
					}

					// Reached only in frames that did not break out above.
					SpawnFriendlyUnits();
					HandleBonusCrates();
					break;
				case State.LevelOver:
					Window_Multiplayer_Defense_Info.SetMessageText(Localization.GetString(Localization.Key.AreaSuccessfullyDefended) + "\n" + Localization.GetString(Localization.Key.ProceedToNextArea), 1f, new Color(1f, 1f, 1f));

					// The host moves to the next area once the measured players have stood in the
					// circle for 5 seconds. The bar works as in GoToBegin.
					bool playerIsInside = true;
					if ( Vector3.Distance(Player.instance.GetPosition(), new Vector3(0f, 400f)) > 50f ) playerIsInside = false;
					if ( RemotePlayer.instanceList.Count > 0 && Vector3.Distance(RemotePlayer.instanceList[0].GetPosition(), new Vector3(0f, 400f)) > 50f ) playerIsInside = false;

					if ( playerIsInside ) {
						allPlayersInsidePrepareAreaTimer += Time.deltaTime;
						Window_Multiplayer_Defense_Info.ShowMainBar(allPlayersInsidePrepareAreaTimer / 5f);
						SendMainBarSize(allPlayersInsidePrepareAreaTimer / 5f);
						// The load message goes out before the host reloads, so peers receive it
						// while the host's scene is still running; on arrival they call
						// LoadNextLevel themselves.
						if ( allPlayersInsidePrepareAreaTimer >= 5f ) {
							// Load next level
							SendLoadNextLevel();
							LoadNextLevel();
						}
					} else {
						allPlayersInsidePrepareAreaTimer = 0f;
						Window_Multiplayer_Defense_Info.ShowMainBar(allPlayersInsidePrepareAreaTimer / 5f);
						SendMainBarSize(allPlayersInsidePrepareAreaTimer / 5f);
					}
					break;

				case State.Pause:
					// The bar fills over 20 s. In the last five seconds the text becomes a bare
					// countdown whose colour alternates: at 16.2 s, Round(3.8) = 4 is even and
					// shows white; at 17.4 s, Round(2.6) = 3 is odd and shows red.
					pauseTimer += Time.deltaTime;
					Window_Multiplayer_Defense_Info.ShowMainBar(pauseTimer / 20f);
					Window_Multiplayer_Defense_Info.SetMessageText(Localization.GetString(Localization.Key.NextWaveIn, "" + Mathf.Round(20f - pauseTimer)), 1f, new Color(1f, 1f, 1f));
					if ( pauseTimer > 15f ) {
						Window_Multiplayer_Defense_Info.SetMessageText("" + Mathf.Round(20f - pauseTimer), 1f, Mathf.Round(20f - pauseTimer) % 2f == 0f ? new Color(1f, 1f, 1f) : new Color(1f, 0f, 0f));
					}
					// Fight resumes while the flag cleared earlier stays false, so wave index 4
					// never triggers a second Pause in this area.
					if ( pauseTimer >= 20f ) {
						Window_Multiplayer_Defense_Info.HideMainBar();
						state = State.Fight;
						SendState();
					}

					// Friendly reinforcements and the crate timer keep running through the pause.
					SpawnFriendlyUnits();
					HandleBonusCrates();
					break;

				case State.GameOver:
					break;
			}
		} else {
			switch ( state ) {
				case State.Prepare:
					switch ( level ) {
						case 0: Window_Multiplayer_Defense_Info.SetMessageText(Localization.GetString(Localization.Key.ChooseYourLoadout) + "\n" + Localization.GetString(Localization.Key.PickUpgrades, "5"), 1f, new Color(1f, 1f, 1f)); break;
						case 1: Window_Multiplayer_Defense_Info.SetMessageText(Localization.GetString(Localization.Key.PickUpgrades, "2"), 1f, new Color(1f, 1f, 1f)); break;
						case 2: Window_Multiplayer_Defense_Info.SetMessageText(Localization.GetString(Localization.Key.PickUpgrades, "2"), 1f, new Color(1f, 1f, 1f)); break;
					}
					break;
				case State.WaitingForPlayerTwo:
					Window_Multiplayer_Defense_Info.SetMessageText(Localization.GetString(Localization.Key.WaitingForOtherPlayers), 1f, new Color(1f, 1f, 1f));
					break;
				case State.GoToBegin:
					Window_Multiplayer_Defense_Info.SetMessageText(Localization.GetString(Localization.Key.GoToCenterArea), 1f, new Color(1f, 1f, 1f));
					break;
				case State.LevelOver:
					Window_Multiplayer_Defense_Info.SetMessageText(Localization.GetString(Localization.Key.AreaSuccessfullyDefended) + "\n" + Localization.GetString(Localization.Key.ProceedToNextArea), 1f, new Color(1f, 1f, 1f));
					break;
				case State.Pause:
					// This pause timer runs on local frame time from when Pause arrived; only the
					// resumed Fight state is synchronised from the host.
					pauseTimer += Time.deltaTime;
					Window_Multiplayer_Defense_Info.ShowMainBar(pauseTimer / 20f);
					Window_Multiplayer_Defense_Info.SetMessageText(Localization.GetString(Localization.Key.NextWaveIn, "" + Mathf.Round(20f - pauseTimer)), 1f, new Color(1f, 1f, 1f));
					if ( pauseTimer > 15f ) {
						Window_Multiplayer_Defense_Info.SetMessageText("" + Mathf.Round(20f - pauseTimer), 1f, Mathf.Round(20f - pauseTimer) % 2f == 0f ? new Color(1f, 1f, 1f) : new Color(1f, 0f, 0f));
					}
					if ( pauseTimer >= 20f ) {
						Window_Multiplayer_Defense_Info.HideMainBar();
					}
					break;
			}
		}

		// Every peer can open the chat menu, whatever the match state.
		if ( InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Prev) ) {
			Window_Multiplayer_Defense_ChatMenu.ToggleShow();
		}
	}

	/// <summary>
	/// Sends one analytics event per player listing only upgrades above level 0, with keys of the
	/// form "Upgrade_" plus the enum name. Player indexes run up to the match's player count, so
	/// playerUpgrades must have at least that many entries.
	/// </summary>
	private void Analytics_SendInitialUpgrades() {
		for ( int j = 0; j < Multiplayer_Match.GetPlayerCount(); j++ ) {
			Dictionary<Upgrade, int> dic = playerUpgrades[j];
			Dictionary<string, object> data = new Dictionary<string, object>();
			foreach ( Upgrade upgrade in dic.Keys ) {
				if ( dic[upgrade] > 0 ) {
					data["Upgrade_"+upgrade] = dic[upgrade];
				}
			}
			Analytics.CustomEvent("mp_"+Multiplayer.GetPrefix(Multiplayer.gameMode)+Multiplayer.GetString(Multiplayer.playerCount)+"_initialUpgrades", data);
		}
	}

	/// <summary>
	/// Counts deaths of the local player only; outside an active multiplayer session nothing is
	/// recorded.
	/// </summary>
	private static void AddPlayerDeath_One() {
		if ( !Multiplayer.IsActive() ) return;
		deaths[myPlayerIndex]++;
	}

	/// <summary>
	/// Maps the remote avatar back to its player-list index to count its death.
	/// </summary>
	private static void AddPlayerDeath_Two(RemotePlayer remotePlayer) {
		deaths[Multiplayer_Match.GetPlayerIndex(remotePlayer)]++;
	}

	/// <summary>
	/// Adds to the local total and broadcasts the new running total, not the increment, so a lost
	/// message is corrected by the next one.
	/// </summary>
	public static void AddPlayerKill_One(int amt) {
		if ( !Multiplayer.IsActive() ) return;
		unitsKilled[myPlayerIndex] += amt;
		SendUnitKills(unitsKilled[myPlayerIndex]);
	}

	/// <summary>
	/// Indexes received from the network are checked against the list before use; an index out of
	/// range is ignored.
	/// </summary>
	public static void Client_SetPlayerKills(int playerIndex, int amt) {
		if ( playerIndex < 0 || playerIndex >= unitsKilled.Count ) return;
		unitsKilled[playerIndex] = amt;
	}

	/// <summary>
	/// Advances the crate timer. Example with four players at the 1.4 tier: it gains 1.4 + 0.7 =
	/// 2.1 per second, so a crate drops about every 14.3 s. Subtracting the maximum instead of
	/// zeroing keeps the overshoot for the next cycle.
	/// </summary>
	private void HandleBonusCrates() {
		bonusCrateTimer += bonusCrateTimerIncreaseAmount * Time.deltaTime;
		if ( Multiplayer.playerCount == Multiplayer.PlayerCount._4 ) {
			bonusCrateTimer += bonusCrateTimerIncreaseAmount * 0.50f * Time.deltaTime;
		}
		// Each drop lands near one player picked at random among the local player and every remote
		// avatar. Peers learn of the drop only from the bar jumping back, which
		// SetGameSimpleAction turns into a flash.
		if ( bonusCrateTimer >= bonusCrateTimerMax ) {
			bonusCrateTimer -= bonusCrateTimerMax;

			List<Vector3> posList = new List<Vector3>();
			posList.Add(Player.instance.GetPosition());
			foreach ( RemotePlayer remotePlayer in RemotePlayer.instanceList ) {
				posList.Add(remotePlayer.GetPosition());
			}
			// SpawnUpgradeBox_Nearby moves the crate a random 20 to 80 units away from the chosen
			// player.
			SpawnUpgradeBox_Nearby(posList[Random.Range(0, posList.Count)], GetRandomUpgrade());

			Window_Multiplayer_Defense_Info.FlashCrateDrop();
		}
		Window_Multiplayer_Defense_Info.UpdateCrateBar(bonusCrateTimer / bonusCrateTimerMax);
		SendCrateBarSize(bonusCrateTimer / bonusCrateTimerMax);
	}

	/// <summary>
	/// Adds hits for the local player, broadcasts the new counter and recalculates the shared
	/// multiplier. The counter is sent as a ushort.
	/// </summary>
	public static void UpdateHitCounter_One(int add) {
		
		playerHitCounter[myPlayerIndex] += add;
		SendHitCounter(playerHitCounter[myPlayerIndex]);

		instance.UpdateHitCounters();
	}

	/// <summary>
	/// Clears only the local player's counter, then broadcasts and recalculates, so the total
	/// multiplier falls by this player's part.
	/// </summary>
	public static void ResetHitCounter_One() {
		playerHitCounter[myPlayerIndex] = 0;
		SendHitCounter(playerHitCounter[myPlayerIndex]);

		instance.UpdateHitCounters();
	}

	/// <summary>
	/// Sums every player's counter and picks the highest tier reached, which sets the multiplier
	/// and the crate timer speed. Example: a total of 250 hits the 200 tier, giving x1.6, crate
	/// speed 1.4, and a bar of (250 - 200) / 100 = 0.5.
	/// </summary>
	private void UpdateHitCounters() {
		int hitCounter = 0;
		for ( int i = 0; i < Multiplayer_Match.GetPlayerCount(); i++ ) {
			hitCounter += playerHitCounter[i];
		}
		Window_Multiplayer_Defense_Info.UpdateHitCounters(playerHitCounter);

		scoreMultiplier = 1f;
		int hitCounterStart, hitCounterEnd;
		hitCounterStart = hitCounterEnd = 0;
		// The tiers are checked in ascending order with no else, so each later match overwrites
		// the earlier one and the highest qualifying tier wins.
		if ( hitCounter >= 0 ) {
			scoreMultiplier = 1f;
			hitCounterStart = 0;
			hitCounterEnd = 100;
			bonusCrateTimerIncreaseAmount = 1f;
		}
		if ( hitCounter >= 100 ) {
			scoreMultiplier = 1.3f;
			hitCounterStart = 100;
			hitCounterEnd = 200;
			bonusCrateTimerIncreaseAmount = 1.2f;
		}
		if ( hitCounter >= 200 ) {
			scoreMultiplier = 1.6f;
			hitCounterStart = 200;
			hitCounterEnd = 300;
			bonusCrateTimerIncreaseAmount = 1.4f;
		}
		if ( hitCounter >= 300 ) {
			scoreMultiplier = 2f;
			hitCounterStart = 300;
			hitCounterEnd = 400;
			bonusCrateTimerIncreaseAmount = 1.6f;
		}
		if ( hitCounter >= 400 ) {
			scoreMultiplier = 2.5f;
			hitCounterStart = 400;
			hitCounterEnd = 500;
			bonusCrateTimerIncreaseAmount = 1.8f;
		}
		if ( hitCounter >= 500 ) {
			scoreMultiplier = 3f;
			hitCounterStart = 500;
			hitCounterEnd = 500;
			bonusCrateTimerIncreaseAmount = 2f;
		}
		// Every tier spans 100 hits, so the end is always start + 100, whatever each tier set. At
		// 500 or more the bar is simply full.
		hitCounterEnd = hitCounterStart + 100;
		float barSize = (float) (hitCounter - hitCounterStart) / (hitCounterEnd - hitCounterStart);
		if ( hitCounter >= 500 ) barSize = 1f;
		// The label is rounded to one decimal place: 1.3 shows as "x1.3" and 3 as "x3".
		Window_Multiplayer_Defense_Info.UpdateMultiplierBar("x" + (Mathf.RoundToInt(scoreMultiplier * 10f) / 10f), barSize);

		// The records are kept in the static lists, so they survive the move between areas.
		if ( hitCounter > highestHitCounterTotal ) highestHitCounterTotal = hitCounter;
		for ( int i = 0; i < Multiplayer_Match.GetPlayerCount(); i++ ) {
			if ( playerHitCounter[i] > highestHitCounter[i] ) highestHitCounter[i] = playerHitCounter[i];
		}
	}

	/// <summary>
	/// Only the authority scores. Peers get the total through SendScore, so a crate broken on a
	/// client adds score only on the host. Rounding example: a kill at x1.3 gives Round(13) = 13,
	/// and a crate at x1.6 gives 80.
	/// </summary>
	public static void AddScore(ScoreType scoreType) {
		if ( !Multiplayer.HasAuthority() ) {
			return;
		}

		int add = 0;
		switch ( scoreType ) {
			case ScoreType.UnitKilled: add = 10; break;
			case ScoreType.Crate: add = 50; break;
		}
		// The multiplier is read from the current instance, so Awake must have run.
		score += Mathf.RoundToInt(add * instance.scoreMultiplier);

		Window_Multiplayer_Defense_Info.UpdateScore(score);
		SendScore();
	}

	private bool IsLastLevel() {
		return level == 2;
	}

	/// <summary>
	/// Clears every player's network delegates before the reload, sets the next area's environment
	/// and node map, and reloads GameScene. The next scene's Awake works out its level from the
	/// node map set here; at level 2 no case applies and the map is left unchanged.
	/// </summary>
	private void LoadNextLevel() {
		List<Multiplayer_Player> playerList = Multiplayer_Match.GetPlayerList();
		for ( int i = 0; i < playerList.Count; i++ ) {
			Multiplayer_Player mp = playerList[i];
			mp.ClearGameSceneDelegates();
		}

		switch ( level ) {
			case 0:
				GameHandler.overmapNode.environment = OvermapNode.Environment.Desert;
				GameHandler.overmapNode.SetupNodeMap(OvermapNode.NodeMap.Multiplayer_Defense_2);
				break;
			case 1:
				GameHandler.overmapNode.environment = OvermapNode.Environment.Volcano;
				GameHandler.overmapNode.SetupNodeMap(OvermapNode.NodeMap.Multiplayer_Defense_3);
				break;
		}
		Loader.Load("GameScene");
	}

	/// <summary>
	/// Applies a state sent by the authority. Besides storing it, each case sets up the visuals the
	/// host created at the same transition: the bar reset, the centre circle, or the Fight banner.
	/// </summary>
	private void Client_SetState(State state) {
		this.state = state;
		switch ( state ) {
			case State.Prepare:
				break;

			case State.WaitingForPlayerTwo:
				break;

			case State.GoToBegin:
				Window_Multiplayer_Defense_Info.ShowMainBar(0f);
				logicTransform.Find("CenterCircle").gameObject.SetActive(true);
				logicTransform.Find("CenterCircle").localPosition = new Vector3(0f, 400f);
				logicTransform.Find("CenterCircle").localScale = new Vector3(100f, 100f, 1f);
				break;

			case State.Fight:
				Window_Multiplayer_Defense_Info.HideMainBar();
				Window_Multiplayer_Defense_Info.SetMessageText(Localization.GetString(Localization.Key.Fight).ToUpper(), 3f, new Color(1f, 0f, 0f));
				logicTransform.Find("CenterCircle").gameObject.SetActive(false);
				break;

			case State.Pause:
				Window_Multiplayer_Defense_Info.ShowMainBar(0f);
				break;

			case State.LevelOver:
				Window_Multiplayer_Defense_Info.ShowMainBar(0f);
				logicTransform.Find("CenterCircle").gameObject.SetActive(true);
				logicTransform.Find("CenterCircle").localPosition = new Vector3(0f, 400f);
				logicTransform.Find("CenterCircle").localScale = new Vector3(100f, 100f, 1f);
				break;

			case State.GameOver:
				break;
		}
	}

	/// <summary>
	/// Spawns at most one friendly unit per interval while the friendly army is below its cap. The
	/// timer grows by the interval rather than being reset, so a long frame does not shorten the
	/// next wait.
	/// </summary>
	private void SpawnFriendlyUnits() {
		spawnFriendlyUnitsTimer -= Time.deltaTime;
		if ( spawnFriendlyUnitsTimer <= 0f ) {
			float timeToSpawnNew;
			int maxUnits;
			// Cap and interval come from the shared army size level. An unknown level falls back
			// to level 0's values.
			switch ( GameState.overmapUpgrades.GetUpgradeLevelMaxArmy() ) {
				default:
				case 0: maxUnits = 15; timeToSpawnNew = 2f; break;
				case 1: maxUnits = 21; timeToSpawnNew = 1.7f; break;
				case 2: maxUnits = 27; timeToSpawnNew = 1.5f; break;
				case 3: maxUnits = 33; timeToSpawnNew = 1.3f; break;
				case 4: maxUnits = 40; timeToSpawnNew = 1f; break;
			}
			// Later areas raise the cap and shorten the interval. Example: army level 2 in the
			// last area gives Round(27 × 1.3) = 35 units, spawned every 1.5 × 0.7 = 1.05 s.
			switch ( level ) {
				case 0: break;
				case 1:
					maxUnits = Mathf.RoundToInt(maxUnits * 1.1f);
					timeToSpawnNew *= 0.9f;
					break;
				case 2:
					maxUnits = Mathf.RoundToInt(maxUnits * 1.3f);
					timeToSpawnNew *= 0.7f;
					break;
			}
			// The interval is counted even when the army is full, so a freed slot waits for the
			// next tick.
			spawnFriendlyUnitsTimer += timeToSpawnNew;
			if ( Unit.friendlyList.Count < maxUnits ) {
				SpawnFriendlyUnit();
			}
		}
	}

	/// <summary>
	/// Announces and starts one enemy wave. It sets the node difficulty used for spawn levels,
	/// works out how many units to send, and runs a periodic spawner named "SpawnWave" that
	/// releases them in batches every half second.
	/// </summary>
	private void SpawnWave() {
		SendWaveIndex(waveIndex);
		Window_Multiplayer_Defense_Info.SetMessageText(Localization.GetString(Localization.Key.Wave, "" + (waveIndex + 1)).ToUpper(), 4f, new Color(1f, 1f, 1f));

		int unitsToSpawn;
		switch ( level ) {
			default:
			case 0:
				// Example for level 1, wave index 3, one destroyed tent: difficulty 3 / 2 + 3 + 2
				// = 6 (integer division), units 25 + 24 + 10 = 59.
				GameHandler.overmapNode.difficulty = waveIndex / 2 + extraDifficulty * 3;
				unitsToSpawn = 12 + 6 * waveIndex + 5 * extraDifficulty;
				break;
			case 1:
				GameHandler.overmapNode.difficulty = waveIndex / 2 + 3 + extraDifficulty * 2;
				unitsToSpawn = 25 + 8 * waveIndex + 10 * extraDifficulty;
				break;
			case 2:
				GameHandler.overmapNode.difficulty = waveIndex / 2 + 6 + extraDifficulty * 2;
				unitsToSpawn = 35 + 12 * waveIndex + 20 * extraDifficulty;
				break;
		}

		// Four-player matches get 30% more: 59 becomes Round(76.7) = 77.
		if ( Multiplayer.playerCount == Multiplayer.PlayerCount._4 ) {
			unitsToSpawn = Mathf.RoundToInt(unitsToSpawn * 1.3f);
		}
		GameHandler.RefreshUnitTypeSpawnLevelDic();

		// Batches of 5, or 10 with four players. 59 units take 12 batches, the last one only 4,
		// since the loop returns as soon as the count reaches zero.
		int unitsPerWave = 5;
		if ( Multiplayer.playerCount == Multiplayer.PlayerCount._4 ) {
			unitsPerWave = 10;
		}

		// The callback and the stop condition share the captured unitsToSpawn, so the spawner ends
		// after the batch that empties it. From the third wave on, a crate is dropped near a
		// random player 3 s after the last batch.
		FunctionPeriodic.Callback callback = new FunctionPeriodic.Callback(() => {
			for ( int i = 0; i < unitsPerWave; i++ ) {
				SpawnEnemyUnit();
				unitsToSpawn--;
				if ( unitsToSpawn <= 0 ) {
					if ( waveIndex > 1 ) {
						FunctionTimer.NewFunc(() => {
							List<Vector3> posList = new List<Vector3>();
							posList.Add(Player.instance.GetPosition());
							foreach ( RemotePlayer remotePlayer in RemotePlayer.instanceList ) {
								posList.Add(remotePlayer.GetPosition());
							}
							SpawnUpgradeBox_Nearby(posList[Random.Range(0, posList.Count)], GetRandomUpgrade());
						}, 3f);
					}
					return;
				}
			}
		});
		float timeToNext = 0.5f;
		// SkipTimerTo(0) releases the first batch without waiting half a second. Update waits on
		// the "SpawnWave" name before judging the wave finished.
		FunctionPeriodic.NewFunc(callback, () => { return unitsToSpawn <= 0; }, timeToNext, "SpawnWave", true).SkipTimerTo(0f);
	}

	/// <summary>
	/// Enemies get a type that moves the live enemy mix toward the equal ratios, a level for that
	/// type, and a random point on the outer spawn ring, and then roam the map's shared roam
	/// points.
	/// </summary>
	private void SpawnEnemyUnit() {
		Unit.Type unitType = GameHandler.GetNextSpawnType(Unit.enemyList, dicUnitRatioEnemy);
		int level = GameHandler.GetNextSpawnLevel(unitType);
		Unit newUnit = GameHandler.SpawnUnit(unitType, enemySpawnPositionList[Random.Range(0, enemySpawnPositionList.Count)], Unit.BehaviourType.Roamer, level);
		newUnit.SetRoamPositionList(MapAreas.specialAreasDic["RoamPositions"], true);
	}

	/// <summary>
	/// Friendlies appear in the defended centre at (0, 400) and roam the same points as the
	/// enemies.
	/// </summary>
	private void SpawnFriendlyUnit() {
		Unit.Type unitType = GameHandler.GetNextSpawnType(Unit.friendlyList, dicUnitRatioFriendly);
		int level = GameHandler.GetNextSpawnLevel(unitType);
		Unit newUnit = GameHandler.SpawnUnit(unitType, new Vector3(0f, 400f), Unit.BehaviourType.Roamer, level);
		newUnit.SetRoamPositionList(MapAreas.specialAreasDic["RoamPositions"], true);
	}

	/// <summary>
	/// Runs on every peer when any tent falls. It recounts the whole list rather than trusting the
	/// tent passed in, so the count is right whatever order tents fall in.
	/// </summary>
	private void TentDestroyed(Building_Tent destroyedTent) {
		bool allTentsDestroyed = true;
		int destroyedTentCount = 0;
		foreach ( Building_Tent tent in tentList ) {
			if ( !tent.IsDead() ) {
				allTentsDestroyed = false;
			} else {
				destroyedTentCount++;
			}
		}

		// Every peer shows the Game Over banner, but only the authority sends the final stats and
		// ends the game here. The others end the game when those stats arrive, through
		// Client_GameOver.
		if ( allTentsDestroyed ) {
			Window_Multiplayer_Defense_Info.SetMessageText(Localization.GetString(Localization.Key.GameOver).ToUpper(), 5f, new Color(1f, 1f, 1f));
			if ( Multiplayer.HasAuthority() ) {
				SendGameOverStats();
				GameOver();
			}
		} else {
			// Example: with two of four tents down, every later wave at level 2 gets 2 × 2 = 4
			// more difficulty and 40 more units.
			extraDifficulty = destroyedTentCount;
		}
	}

	/// <summary>
	/// Takes the host's wave index and fight time so the client's summary and personal best use the
	/// same numbers before running the shared game-over path.
	/// </summary>
	private void Client_GameOver(int waveIndex, float time) {
		this.waveIndex = waveIndex;
		GameHandlerLogic_Multiplayer_Defense.time = time;

		GameOver();
	}

	/// <summary>
	/// Ends the match on this peer: posts the score to the leaderboard for the player count,
	/// updates the personal best, sends analytics from the host only, opens the summary window and
	/// kills every living unit and friendly hero before disabling controls.
	/// </summary>
	private void GameOver() {
		int score = GameHandlerLogic_Multiplayer_Defense.score;
		Steamworks_Stats.Leaderboard leaderboard;
		// The key is "mp_" plus the mode prefix plus the player-count string; an unmatched key
		// uses the one-player board.
		switch ( "mp_" + Multiplayer.GetPrefix(Multiplayer.gameMode) + Multiplayer.GetString(Multiplayer.playerCount) ) {
			default:
			case "mp_def1": leaderboard = Steamworks_Stats.Leaderboard.Multiplayer_Defense_P1; break;
			case "mp_def2": leaderboard = Steamworks_Stats.Leaderboard.Multiplayer_Defense_P2; break;
			case "mp_def4": leaderboard = Steamworks_Stats.Leaderboard.Multiplayer_Defense_P4; break;
		}
		Steamworks_Stats.UploadLeaderboardScores(leaderboard, score);

		bool isNewBestScore = false;
		string highestScorePlayerSteamName = "";

		// Waves survived across areas: each finished area counts eight. Example: wave index 5 in
		// the last area gives 8 × 2 + 5 = 21.
		int wavesSurvived = ((8 * level) + waveIndex);
		float time = GameHandlerLogic_Multiplayer_Defense.time;

		Multiplayer_Player myPlayer = Multiplayer_Match.GetPlayerMe();
		List<string> playerSteamNameList = new List<string>();
		List<int> playerUpgradeList = new List<int>();
		List<string> playerComboList = new List<string>();

		int totalUnitsKilled = 0;
		int totalUpgrades = 0;
		int totalDeaths = 0;

		List<Multiplayer_Player> playerList = Multiplayer_Match.GetPlayerList();
		for ( int i = 0; i < playerList.Count; i++ ) {
			Multiplayer_Player mp = playerList[i];
			playerSteamNameList.Add(mp.name);
			playerComboList.Add("");

			// A player's upgrade count is the sum of levels over all tracked upgrades, so one
			// upgrade at level 3 counts as 3.
			int upgradeCount = 0;
			foreach ( Upgrade upgrade in playerUpgrades[i].Keys ) {
				upgradeCount += playerUpgrades[i][upgrade];
			}
			playerUpgradeList.Add(upgradeCount);

			totalUnitsKilled += unitsKilled[i];
			totalUpgrades += upgradeCount;
			totalDeaths += deaths[i];
		}

		int highestScore, highestWaveSurvived;
		Options.GetPersonalBest_Defense(Multiplayer.playerCount, out highestScore, out highestWaveSurvived);

		// The stored best is replaced only when strictly beaten; the wave count saved with it
		// comes from this run.
		if ( score > highestScore ) {
			isNewBestScore = true;
			Options.SetPersonalBest_Defense(Multiplayer.playerCount, score, wavesSurvived);
		}

		if ( Multiplayer.HasAuthority() ) {
			string eventName = "mp_" + Multiplayer.GetPrefix(Multiplayer.gameMode) + Multiplayer.GetString(Multiplayer.playerCount) + "_gameOver";

			Dictionary<string, object> data = new Dictionary<string, object>();
			data.Add("score", score);
			data.Add("unitsKilled", totalUnitsKilled);
			data.Add("wavesSurvived", wavesSurvived);
			data.Add("time", Mathf.RoundToInt(time));
			data.Add("highestHitCounter", highestHitCounterTotal);
			data.Add("upgrades", totalUpgrades);
			data.Add("deaths", totalDeaths);
			Analytics.CustomEvent(eventName, data);
		}

		Window_Multiplayer_Defense_GameOver.Show(score, isNewBestScore, highestScorePlayerSteamName, wavesSurvived, time, highestHitCounterTotal, playerSteamNameList, unitsKilled, playerUpgradeList, highestHitCounter, playerComboList);

		Window_Multiplayer_Defense_Info.HideScore();
		// Enemies are removed too, so no unit keeps fighting behind the summary window; enemy
		// heroes are skipped.
		foreach ( Unit friendly in Unit.friendlyList ) {
			if ( friendly.IsDead() ) {
				continue;
			}
			friendly.Suicide();
		}

		foreach ( Unit enemy in Unit.enemyList ) {
			if ( enemy.IsDead() ) {
				continue;
			}

			enemy.Suicide();
		}

		foreach ( Hero instance in Hero.instanceList ) {
			if ( instance.IsDead() ) {
				continue;
			}

			if ( instance.IsEnemy() ) {
				continue;
			}

			instance.Suicide();
		}

		GameHandler.activeControls = false;
		state = State.GameOver;
	}

	/// <summary>
	/// Receives game-wide events. Enemy deaths become score on the host through AddScore. The 60
	/// FPS tick streams this peer's full player state, and on the server one sixtieth of the live
	/// units at a time.
	/// </summary>
	public void Event_Callback(myNameSpace.Event_Trigger trigger, object obj) {
		OvermapNode node = GameHandler.overmapNode;

		switch ( trigger ) {
			case myNameSpace.Event_Trigger.UnitDied_ByPlayer:
				object[] args = obj as object[];
				if ( args.Length >= 2 && args[1] is RemotePlayer ) {
				}
				break;
			case myNameSpace.Event_Trigger.UnitDied:
			case myNameSpace.Event_Trigger.Hero_Died:
				// Unit and hero deaths share this branch; the object passed is cast to Unit, and
				// only enemies score.
				if ( (obj as Unit).IsEnemy() ) {
					AddScore(ScoreType.UnitKilled);
				}
				break;
			case myNameSpace.Event_Trigger.Time_1FPS_Unscaled:
				break;
			case myNameSpace.Event_Trigger.Time_60FPS_Unscaled:
				// 60 FPS
				Multiplayer_Both.Send_PlayerData(Player.GetNetwork_PlayerFullState());

				// Only the server sends unit states, in the id-modulo-60 rotation described at
				// sendMinionStateIndex.
				if ( Multiplayer_Both.IsServer() ) {
					// Server updates the unit state of all units (one by one)
					
					sendMinionStateIndex = (sendMinionStateIndex + 1) % sendMinionStateIndexMax;
					foreach ( Unit unit in Unit.GetFullUnitList() ) {
						if ( unit.IsDead() ) {
							continue;
						}

						// Dead units are skipped above, so each full cycle covers only units alive
						// when their slot comes up.
						if ( unit.GetUniqueId() % sendMinionStateIndexMax == sendMinionStateIndex ) {
							Multiplayer_Both.Send_UnitData_ServerOnly(unit.GetNetwork_UnitFullState());
						}
					}
				}
				break;
			case myNameSpace.Event_Trigger.Time_50ms_Unscaled:
				break;
		}
	}

	/// <summary>
	/// Draws uniformly from upgradeArr after removing every upgrade that all players have already
	/// maxed. Example: Speed stays in the pool while any single player is below level 3.
	/// </summary>
	private static Upgrade GetRandomUpgrade() {
		List<Upgrade> upgradeList = new List<Upgrade>(upgradeArr);
		for ( int i = 0; i < upgradeList.Count; i++) {
			Upgrade upgrade = upgradeList[i];

			bool allMaxedLevel = true;
			for ( int j = 0; j < Multiplayer_Match.GetPlayerCount(); j++ ) {
				if ( playerUpgrades[j][upgrade] < GetUpgradeMax(upgrade) ) {
					allMaxedLevel = false;
					break;
				}
			}

			// Stepping i back after RemoveAt keeps the next entry, which has shifted into this
			// slot, from being skipped.
			if ( allMaxedLevel ) {
				upgradeList.RemoveAt(i);
				i--;
			}
		}
		return upgradeList[Random.Range(0, upgradeList.Count)];
	}

	/// <summary>
	/// Applies one upgrade picked up by the local player. Stat and combo upgrades change
	/// GameState's player and combo info; army upgrades change the shared overmap upgrades. It
	/// records the new level, broadcasts it, refreshes the player, spawn levels and windows, and
	/// tells every crate to repaint.
	/// </summary>
	private static void TriggerUpgrade(Upgrade upgrade) {
		switch ( upgrade ) {
			case Upgrade.Speed: GameState.playerInfo.UpgradeMovementSpeed(); break;
			case Upgrade.DashRecharge: GameState.playerInfo.UpgradeDashRecharge(); break;
			case Upgrade.Health: GameState.playerInfo.UpgradeHealth(); break;
			case Upgrade.SpecialsCharge: GameState.playerInfo.UpgradeSpecialsCounterMax(); break;
			case Upgrade.ArmySize: GameState.overmapUpgrades.UpgradeMaxArmy(); break;
			case Upgrade.MinionUpgrades: GameState.overmapUpgrades.UpgradeMinionLevel(); break;
			case Upgrade.ShielderUpgrades: GameState.overmapUpgrades.UpgradeShielderLevel(); break;
			case Upgrade.ArrowUpgrades: GameState.overmapUpgrades.UpgradeArrowLevel(); break;
			case Upgrade.Combo_Spike: GameState.comboInfo.Upgrade(Player.Combo.Spike); break;
			case Upgrade.Combo_Healing: GameState.comboInfo.Upgrade(Player.Combo.Healing); break;
			case Upgrade.Combo_Whirlwind: GameState.comboInfo.Upgrade(Player.Combo.Whirlwind); break;
			case Upgrade.Combo_Refresh: GameState.comboInfo.Upgrade(Player.Combo.Refresh); break;
			case Upgrade.Combo_Bolt: GameState.comboInfo.Upgrade(Player.Combo.Bolt); break;
			case Upgrade.Combo_Shield: GameState.comboInfo.Upgrade(Player.Combo.Shield); break;
			case Upgrade.Combo_Flurry: GameState.comboInfo.Upgrade(Player.Combo.Flurry); break;
			case Upgrade.Combo_Inspire: GameState.comboInfo.Upgrade(Player.Combo.Inspire); break;
			case Upgrade.Combo_Earthshatter: GameState.comboInfo.Upgrade(Player.Combo.Earthshatter); break;
			case Upgrade.Combo_SuperSlash: GameState.comboInfo.Upgrade(Player.Combo.SuperSlash); break;
			case Upgrade.Combo_SuperSelf: GameState.comboInfo.Upgrade(Player.Combo.SuperSelf); break;
		}
		// The level is read back from the upgraded objects rather than incremented here, so the
		// stored value matches what the game applied.
		playerUpgrades[myPlayerIndex][upgrade] = GetUpgradeLevel(upgrade, GameState.playerInfo, GameState.comboInfo);
		// Army upgrades come from one shared GameState object, so every player's entry is set to
		// the new level.
		switch ( upgrade ) {
			case Upgrade.ArmySize:
			case Upgrade.MinionUpgrades:
			case Upgrade.ShielderUpgrades:
			case Upgrade.ArrowUpgrades:
				for ( int i = 0; i < Multiplayer_Match.GetPlayerCount(); i++ ) {
					playerUpgrades[i][upgrade] = playerUpgrades[myPlayerIndex][upgrade];
				}
				break;
		}
		// Peers apply the same upgrade to this player's copy in SyncTriggerUpgrade.
		SendUpgrade(upgrade);

		Player.RefreshPlayerInfoUpgrades();
		GameHandler.RefreshPlayerInfo();
		GameHandler.RefreshUnitTypeSpawnLevelDic();
		Window_Combo.RefreshKnownComboList();
		Window_Multiplayer_Defense_Upgrades.Show();

		// Fires the repaint callback of every crate still alive.
		if ( instance.onTriggerUpgrade != null ) {
			instance.onTriggerUpgrade(upgrade);
		}
	}

	/// <summary>
	/// Mirrors another peer's upgrade. The player index and enum value from the network are checked
	/// first; an unknown value or an index out of range is ignored. Stat and combo upgrades go into
	/// that player's own info, so the remote avatar changes.
	/// </summary>
	private static void SyncTriggerUpgrade(int playerIndex, Upgrade upgrade) {
		if ( playerIndex < 0 || playerIndex >= playerUpgrades.Count ) return;
		if ( !System.Enum.IsDefined(typeof(Upgrade), upgrade) ) return;
		Multiplayer_Player otherPlayer = Multiplayer_Match.GetPlayerList()[playerIndex];
		switch ( upgrade ) {
			case Upgrade.Speed: otherPlayer.playerInfo.UpgradeMovementSpeed(); break;
			case Upgrade.DashRecharge: otherPlayer.playerInfo.UpgradeDashRecharge(); break;
			case Upgrade.Health: otherPlayer.playerInfo.UpgradeHealth(); break;
			case Upgrade.SpecialsCharge: otherPlayer.playerInfo.UpgradeSpecialsCounterMax(); break;
			// Army upgrades go into this peer's GameState, so the shared army levels stay the same
			// on both sides.
			case Upgrade.ArmySize: GameState.overmapUpgrades.UpgradeMaxArmy(); break;
			case Upgrade.MinionUpgrades: GameState.overmapUpgrades.UpgradeMinionLevel(); break;
			case Upgrade.ShielderUpgrades: GameState.overmapUpgrades.UpgradeShielderLevel(); break;
			case Upgrade.ArrowUpgrades: GameState.overmapUpgrades.UpgradeArrowLevel(); break;
			case Upgrade.Combo_Spike: otherPlayer.comboInfo.Upgrade(Player.Combo.Spike); break;
			case Upgrade.Combo_Healing: otherPlayer.comboInfo.Upgrade(Player.Combo.Healing); break;
			case Upgrade.Combo_Whirlwind: otherPlayer.comboInfo.Upgrade(Player.Combo.Whirlwind); break;
			case Upgrade.Combo_Refresh: otherPlayer.comboInfo.Upgrade(Player.Combo.Refresh); break;
			case Upgrade.Combo_Bolt: otherPlayer.comboInfo.Upgrade(Player.Combo.Bolt); break;
			case Upgrade.Combo_Shield: otherPlayer.comboInfo.Upgrade(Player.Combo.Shield); break;
			case Upgrade.Combo_Flurry: otherPlayer.comboInfo.Upgrade(Player.Combo.Flurry); break;
			case Upgrade.Combo_Inspire: otherPlayer.comboInfo.Upgrade(Player.Combo.Inspire); break;
			case Upgrade.Combo_Earthshatter: otherPlayer.comboInfo.Upgrade(Player.Combo.Earthshatter); break;
			case Upgrade.Combo_SuperSlash: otherPlayer.comboInfo.Upgrade(Player.Combo.SuperSlash); break;
			case Upgrade.Combo_SuperSelf: otherPlayer.comboInfo.Upgrade(Player.Combo.SuperSelf); break;
		}
		// The level is read from that player's info, so the local entry follows the remote
		// player's real state.
		playerUpgrades[playerIndex][upgrade] = GetUpgradeLevel(upgrade, otherPlayer.playerInfo, otherPlayer.comboInfo);
		switch ( upgrade ) {
			case Upgrade.ArmySize:
			case Upgrade.MinionUpgrades:
			case Upgrade.ShielderUpgrades:
			case Upgrade.ArrowUpgrades:
				for ( int i = 0; i < Multiplayer_Match.GetPlayerCount(); i++ ) {
					playerUpgrades[i][upgrade] = playerUpgrades[playerIndex][upgrade];
				}
				break;
		}
		// Refreshes the remote avatar from its upgraded info, then repeats the local refreshes,
		// because army upgrades affect this peer too.
		otherPlayer.remotePlayer.RefreshPlayerInfoUpgrades();

		Player.RefreshPlayerInfoUpgrades();
		GameHandler.RefreshPlayerInfo();
		GameHandler.RefreshUnitTypeSpawnLevelDic();
		Window_Combo.RefreshKnownComboList();
		Window_Multiplayer_Defense_Upgrades.Show();

		if ( instance.onTriggerUpgrade_PlayerTwo != null ) {
			instance.onTriggerUpgrade_PlayerTwo(upgrade);
		}
	}

	/// <summary>
	/// Shows the wave banner on a peer, using the same one-based text as the host.
	/// </summary>
	private static void SyncWaveIndex(int waveIndex) {
		instance.waveIndex = waveIndex;
		Window_Multiplayer_Defense_Info.SetMessageText(Localization.GetString(Localization.Key.Wave, "" + (waveIndex + 1)).ToUpper(), 4f, new Color(1f, 1f, 1f));
	}

	private static void SyncTimer(float timer) {
		switch ( instance.state ) {
			case State.Pause:
				break;

		}
	}

	/// <summary>
	/// Peers store the host's total and show it; they never add to it themselves.
	/// </summary>
	private static void SyncScore(int score) {
		GameHandlerLogic_Multiplayer_Defense.score = score;
		Window_Multiplayer_Defense_Info.UpdateScore(score);
	}

	/// <summary>
	/// Another peer's counter arrives whole; storing it and recalculating gives every peer the same
	/// multiplier tier.
	/// </summary>
	private static void SyncHitCounter(int playerIndex, int hitCounter) {
		if ( playerIndex < 0 || playerIndex >= playerHitCounter.Count ) return;
		playerHitCounter[playerIndex] = hitCounter;
		instance.UpdateHitCounters();
	}

	/// <summary>
	/// Current level of an upgrade. Stat and combo levels come from the info objects passed in;
	/// army levels always come from the shared GameState, whatever info is passed.
	/// </summary>
	private static int GetUpgradeLevel(Upgrade upgrade, PlayerInfo playerInfo, ComboInfo comboInfo) {
		switch ( upgrade ) {
			case Upgrade.Speed: return playerInfo.GetUpgradeLevelMovementSpeed();
			case Upgrade.DashRecharge: return playerInfo.GetUpgradeLevelDashRecharge();
			case Upgrade.Health: return playerInfo.GetUpgradeLevelHealth();
			case Upgrade.SpecialsCharge: return playerInfo.GetUpgradeLevelSpecialsCounterMax();
			case Upgrade.ArmySize: return GameState.overmapUpgrades.GetUpgradeLevelMaxArmy();
			case Upgrade.MinionUpgrades: return GameState.overmapUpgrades.GetUpgradeLevelMinionLevel();
			case Upgrade.ShielderUpgrades: return GameState.overmapUpgrades.GetUpgradeLevelShielderLevel();
			case Upgrade.ArrowUpgrades: return GameState.overmapUpgrades.GetUpgradeLevelArrowLevel();
			case Upgrade.Combo_Spike: return comboInfo.GetLevel(Player.Combo.Spike);
			case Upgrade.Combo_Healing: return comboInfo.GetLevel(Player.Combo.Healing);
			case Upgrade.Combo_Whirlwind: return comboInfo.GetLevel(Player.Combo.Whirlwind);
			case Upgrade.Combo_Refresh: return comboInfo.GetLevel(Player.Combo.Refresh);
			case Upgrade.Combo_Bolt: return comboInfo.GetLevel(Player.Combo.Bolt);
			case Upgrade.Combo_Shield: return comboInfo.GetLevel(Player.Combo.Shield);
			case Upgrade.Combo_Flurry: return comboInfo.GetLevel(Player.Combo.Flurry);
			case Upgrade.Combo_Inspire: return comboInfo.GetLevel(Player.Combo.Inspire);
			case Upgrade.Combo_Earthshatter: return comboInfo.GetLevel(Player.Combo.Earthshatter);
			case Upgrade.Combo_SuperSlash: return comboInfo.GetLevel(Player.Combo.SuperSlash);
			case Upgrade.Combo_SuperSelf: return comboInfo.GetLevel(Player.Combo.SuperSelf);
			default: return 0;
		}
	}

	/// <summary>
	/// Highest level of each upgrade: 4 for army upgrades, 3 for the others. GetRandomUpgrade uses
	/// it to drop maxed entries, and SpawnUpgradeBox hides the fourth pip below 4.
	/// </summary>
	public static int GetUpgradeMax(Upgrade upgrade) {
		switch ( upgrade ) {
			case Upgrade.Speed: return 3;
			case Upgrade.DashRecharge: return 3;
			case Upgrade.Health: return 3;
			case Upgrade.SpecialsCharge: return 3;
			case Upgrade.ArmySize: return 4;
			case Upgrade.MinionUpgrades: return 4;
			case Upgrade.ShielderUpgrades: return 4;
			case Upgrade.ArrowUpgrades: return 4;
			case Upgrade.Combo_Spike: return 3;
			case Upgrade.Combo_Healing: return 3;
			case Upgrade.Combo_Whirlwind: return 3;
			case Upgrade.Combo_Refresh: return 3;
			case Upgrade.Combo_Bolt: return 3;
			case Upgrade.Combo_Shield: return 3;
			case Upgrade.Combo_Flurry: return 3;
			case Upgrade.Combo_Inspire: return 3;
			case Upgrade.Combo_Earthshatter: return 3;
			case Upgrade.Combo_SuperSlash: return 3;
			case Upgrade.Combo_SuperSelf: return 3;
			default: return 0;
		}
	}

	/// <summary>
	/// True for the eleven combo members.
	/// </summary>
	public static bool IsCombo(Upgrade upgrade) {
		switch ( upgrade ) {
			default: return false;
			case Upgrade.Combo_Spike:
			case Upgrade.Combo_Healing:
			case Upgrade.Combo_Whirlwind:
			case Upgrade.Combo_Refresh:
			case Upgrade.Combo_Bolt:
			case Upgrade.Combo_Shield:
			case Upgrade.Combo_Flurry:
			case Upgrade.Combo_Inspire:
			case Upgrade.Combo_Earthshatter:
			case Upgrade.Combo_SuperSlash:
			case Upgrade.Combo_SuperSelf:
				return true;
		}
	}

	/// <summary>
	/// Maps a combo upgrade to its combo; any non-combo value falls into the default and returns
	/// Spike.
	/// </summary>
	public static Player.Combo GetCombo(Upgrade upgrade) {
		switch ( upgrade ) {
			default:
			case Upgrade.Combo_Spike: return Player.Combo.Spike;
			case Upgrade.Combo_Healing: return Player.Combo.Healing;
			case Upgrade.Combo_Whirlwind: return Player.Combo.Whirlwind;
			case Upgrade.Combo_Refresh: return Player.Combo.Refresh;
			case Upgrade.Combo_Bolt: return Player.Combo.Bolt;
			case Upgrade.Combo_Shield: return Player.Combo.Shield;
			case Upgrade.Combo_Flurry: return Player.Combo.Flurry;
			case Upgrade.Combo_Inspire: return Player.Combo.Inspire;
			case Upgrade.Combo_Earthshatter: return Player.Combo.Earthshatter;
			case Upgrade.Combo_SuperSlash: return Player.Combo.SuperSlash;
			case Upgrade.Combo_SuperSelf: return Player.Combo.SuperSelf;
		}
	}

	/// <summary>
	/// Localised label printed on a crate. Values not listed fall back to the Speed text; the two
	/// super combos are uppercased.
	/// </summary>
	public static string GetUpgradeText(Upgrade upgrade) {
		switch ( upgrade ) {
			default:
			case Upgrade.Speed: return Localization.GetString(Localization.Key.Upgrade_Speed);
			case Upgrade.Health: return Localization.GetString(Localization.Key.Upgrade_Health);
			case Upgrade.DashRecharge: return Localization.GetString(Localization.Key.Upgrade_DashRecharge);
			case Upgrade.SpecialsCharge: return Localization.GetString(Localization.Key.Upgrade_SpecialsCharge);
			case Upgrade.ArmySize: return Localization.GetString(Localization.Key.Upgrade_ArmySize);
			case Upgrade.MinionUpgrades: return Localization.GetString(Localization.Key.Upgrade_MinionUpgrades);
			case Upgrade.ShielderUpgrades: return Localization.GetString(Localization.Key.Upgrade_ShielderUpgrades);
			case Upgrade.ArrowUpgrades: return Localization.GetString(Localization.Key.Upgrade_ArcherUpgrades);
			case Upgrade.Combo_Spike: return Localization.GetString(Localization.Key.Combo_Spike);
			case Upgrade.Combo_Healing: return Localization.GetString(Localization.Key.Combo_Healing);
			case Upgrade.Combo_Whirlwind: return Localization.GetString(Localization.Key.Combo_Whirlwind);
			case Upgrade.Combo_Refresh: return Localization.GetString(Localization.Key.Combo_Refresh);
			case Upgrade.Combo_Bolt: return Localization.GetString(Localization.Key.Combo_Bolt);
			case Upgrade.Combo_Shield: return Localization.GetString(Localization.Key.Combo_Shield);
			case Upgrade.Combo_Flurry: return Localization.GetString(Localization.Key.Combo_Flurry);
			case Upgrade.Combo_Inspire: return Localization.GetString(Localization.Key.Combo_Inspire);
			case Upgrade.Combo_Earthshatter: return Localization.GetString(Localization.Key.Combo_Earthshatter);
			case Upgrade.Combo_SuperSlash: return Localization.GetString(Localization.Key.Combo_SuperSlash).ToUpper();
			case Upgrade.Combo_SuperSelf: return Localization.GetString(Localization.Key.Combo_SuperSelf).ToUpper();
		}
	}

	/// <summary>
	/// Host-side tent: 50 health, facing right, reporting to TentDestroyed when it falls. Its spawn
	/// is sent to the peers, and the caller adds it to tentList.
	/// </summary>
	public static Building_Tent SpawnTent(Vector3 position) {
		Transform tentTransform = Object.Instantiate(SpriteHolder.instance.t_pfBuilding_Tent, position, Quaternion.identity);
		Building_Tent tent = tentTransform.GetComponent<Building_Tent>();
		tent.Setup(false);
		tent.SetDirRight(true);
		tent.SetMaxHealth(50);
		tent.onDestroyed = () => {
			instance.TentDestroyed(tent);
		};
		Multiplayer_Both.Send_BuildingData_ServerOnly(tent.GetNetwork_BuildingSpawn());
		return tent;
	}

	/// <summary>
	/// Peer-side version for a tent the host announced: it sends nothing and adds the tent to
	/// tentList itself, so the peer's TentDestroyed sees the same tents.
	/// </summary>
	public static Building_Tent Client_SpawnTent(Vector3 position) {
		Transform tentTransform = Object.Instantiate(SpriteHolder.instance.t_pfBuilding_Tent, position, Quaternion.identity);
		Building_Tent tent = tentTransform.GetComponent<Building_Tent>();
		tent.Setup(false);
		tent.SetDirRight(true);
		tent.SetMaxHealth(50);
		tent.onDestroyed = () => {
			instance.TentDestroyed(tent);
		};
		instance.tentList.Add(tent);
		return tent;
	}

	/// <summary>
	/// Moves the crate 20 to 80 units in a random direction, so it never lands on the player's
	/// exact spot.
	/// </summary>
	public static Building_UpgradeBox SpawnUpgradeBox_Nearby(Vector3 position, Upgrade upgrade) {
		return SpawnUpgradeBox(position + MyUtils.GetRandomDir() * Random.Range(20f, 80f), upgrade);
	}

	/// <summary>
	/// Creates a breakable crate showing an upgrade and each player's current level as coloured
	/// pips. It can announce the spawn to the peers, keeps its pips in step with upgrades, and,
	/// when broken by the local player, grants the upgrade and then runs the optional callback.
	/// </summary>
	public static Building_UpgradeBox SpawnUpgradeBox(Vector3 position, Upgrade upgrade, MyUtils.DelVoid onDestroyed = null, bool sendMultiplayer = true) {
		Transform upgradeBoxTransform = Object.Instantiate(SpriteHolder.instance.t_pfBuilding_UpgradeBox, position, Quaternion.identity);
		upgradeBoxTransform.Find("Upgrade").GetComponent<TextMesh>().font = Localization.GetFont();
		upgradeBoxTransform.Find("Upgrade").GetComponent<TextMesh>().text = GetUpgradeText(upgrade);

		Building_UpgradeBox upgradeBox = upgradeBoxTransform.GetComponent<Building_UpgradeBox>();
		upgradeBox.Setup(true);
		if ( sendMultiplayer ) {
			Building.Network_BuildingSpawn spawnData = upgradeBox.GetNetwork_BuildingSpawn();
			// The upgrade travels with the spawn message, so peers show the same crate.
			spawnData.extraData = new Building_UpgradeBox.Network_ExtraData_UpgradeBoxSpawn(upgrade);
			Multiplayer_Both.Send_BuildingData_ServerOnly(spawnData);
		}

		// Upgrades capped at 3 hide every player's fourth pip and shrink each background to fit
		// three.
		int upgradeLevelMax = GetUpgradeMax(upgrade);
		if ( upgradeLevelMax < 4 ) {
			upgradeBoxTransform.Find("UpgradesPlayer_0").Find("_4").gameObject.SetActive(false);
			upgradeBoxTransform.Find("UpgradesPlayer_1").Find("_4").gameObject.SetActive(false);
			upgradeBoxTransform.Find("UpgradesPlayer_2").Find("_4").gameObject.SetActive(false);
			upgradeBoxTransform.Find("UpgradesPlayer_3").Find("_4").gameObject.SetActive(false);

			upgradeBoxTransform.Find("UpgradesPlayer_0").Find("Background").localPosition = new Vector3(-1.26f, 0.03f);
			upgradeBoxTransform.Find("UpgradesPlayer_0").Find("Background").localScale = new Vector3(4f, 2.71f);
			upgradeBoxTransform.Find("UpgradesPlayer_1").Find("Background").localPosition = new Vector3(1.26f, 0.03f);
			upgradeBoxTransform.Find("UpgradesPlayer_1").Find("Background").localScale = new Vector3(4f, 2.71f);
			upgradeBoxTransform.Find("UpgradesPlayer_2").Find("Background").localPosition = new Vector3(-1.26f, 0.03f);
			upgradeBoxTransform.Find("UpgradesPlayer_2").Find("Background").localScale = new Vector3(4f, 2.71f);
			upgradeBoxTransform.Find("UpgradesPlayer_3").Find("Background").localPosition = new Vector3(1.26f, 0.03f);
			upgradeBoxTransform.Find("UpgradesPlayer_3").Find("Background").localScale = new Vector3(4f, 2.71f);
		}

		// Pip groups for players not in the match are destroyed; the null checks in onDestroyed
		// cover them.
		switch ( Multiplayer.playerCount ) {
			case Multiplayer.PlayerCount._1:
				Object.Destroy(upgradeBoxTransform.Find("UpgradesPlayer_1").gameObject);
				Object.Destroy(upgradeBoxTransform.Find("UpgradesPlayer_2").gameObject);
				Object.Destroy(upgradeBoxTransform.Find("UpgradesPlayer_3").gameObject);
				break;
			case Multiplayer.PlayerCount._2:
				Object.Destroy(upgradeBoxTransform.Find("UpgradesPlayer_2").gameObject);
				Object.Destroy(upgradeBoxTransform.Find("UpgradesPlayer_3").gameObject);
				break;
			case Multiplayer.PlayerCount._4:
				break;
		}

		// Colours pips 1 to N of each player's group, where N is that player's current level.
		// Example: player 1 at level 2 gets pips _1 and _2 in the second colour; the rest keep
		// their prefab colour.
		MyUtils.DelVoid refreshUpgradeLevels = () => {
			Color[] colors = new Color[] {
				MyUtils.GetColorFromString("008BFF"),
				MyUtils.GetColorFromString("26D82F"),
				MyUtils.GetColorFromString("2ACBD2"),
				MyUtils.GetColorFromString("A9D826")
			};
			for ( int i = 0; i < Multiplayer_Match.GetPlayerCount(); i++ ) {
				// Player indexes run up to the match's player count, matching the groups left
				// after the destroy step above.
				for ( int j = 0; j < playerUpgrades[i][upgrade]; j++ ) {
					upgradeBoxTransform.Find("UpgradesPlayer_" + i).Find("_" + (j + 1)).GetComponent<SpriteRenderer>().color = colors[i];
				}
			}
		};
		refreshUpgradeLevels();

		// The same callback is added to both delegates so local and remote upgrades both repaint.
		// Demolish and destroy each remove it, so a removed crate stops repainting.
		DelOnTriggerUpgrade onTriggerUpgrade = (Upgrade up) => {
			refreshUpgradeLevels();
		};
		instance.onTriggerUpgrade += onTriggerUpgrade;
		instance.onTriggerUpgrade_PlayerTwo += onTriggerUpgrade;

		// Demolish is used when a pick-up ring closes; it only unsubscribes, granting neither
		// upgrade nor score.
		upgradeBox.onDemolished = () => {
			instance.onTriggerUpgrade -= onTriggerUpgrade;
			instance.onTriggerUpgrade_PlayerTwo -= onTriggerUpgrade;
		};
		// Runs on every peer that sees the crate break. Score counts only on the authority. Labels
		// and pips are hidden so the wreck shows nothing. The upgrade is granted only on the peer
		// whose local player struck last, and it reaches the others through SendUpgrade.
		upgradeBox.onDestroyed = () => {
			AddScore(ScoreType.Crate);

			instance.onTriggerUpgrade -= onTriggerUpgrade;
			instance.onTriggerUpgrade_PlayerTwo -= onTriggerUpgrade;
			upgradeBoxTransform.Find("Upgrade").gameObject.SetActive(false); // Hide Upgrade type text

			upgradeBoxTransform.Find("UpgradesPlayer_0").gameObject.SetActive(false);
			if ( upgradeBoxTransform.Find("UpgradesPlayer_1") != null ) upgradeBoxTransform.Find("UpgradesPlayer_1").gameObject.SetActive(false);
			if ( upgradeBoxTransform.Find("UpgradesPlayer_2") != null ) upgradeBoxTransform.Find("UpgradesPlayer_2").gameObject.SetActive(false);
			if ( upgradeBoxTransform.Find("UpgradesPlayer_3") != null ) upgradeBoxTransform.Find("UpgradesPlayer_3").gameObject.SetActive(false);

			// Comparing the last attacker with the local player ensures each broken crate gives
			// its upgrade once, to whoever broke it.
			if ( upgradeBox.lastAttacker == Player.instance ) {
				TriggerUpgrade(upgrade);
			}

			// The pick-up rings use this callback to count picks after the upgrade has been
			// applied.
			if ( onDestroyed != null ) onDestroyed();
		};
		return upgradeBox;
	}

	/// <summary>
	/// Battle-end bookkeeping: cancels a running SuperSelf combo, stops pending timers, closes the
	/// battle stats and sends all stats.
	/// </summary>
	private static void MapOver() {
		MapArmiesFighting mapArmiesFighting = GameHandler.mapArmiesFighting;

		if ( Combo_SuperSelf.IsActive() ) Combo_SuperSelf.Cancel();

		GameHandler_Twitch.Twitch_StopPendingTimers();

		GameState_Stats.BattleOver();
		Steamworks_Stats.SendAllStats();
	}

	/// <summary>
	/// Empties the player's army, kills every friendly unit, and kills every friendly hero that is
	/// still alive; enemy heroes are skipped.
	/// </summary>
	public static void Retreat() {
		GameHandler.mapArmiesFighting.GetArmyPlayer().Deplete();
		foreach ( Unit unit in Unit.friendlyList ) {
			unit.Suicide();
		}

		foreach ( Hero instance in Hero.instanceList ) {
			if ( instance.IsDead() ) {
				continue;
			}

			if ( instance.IsEnemy() ) {
				continue;
			}

			instance.Suicide();
		}
	}

	/// <summary>
	/// Types 0 and 1 mean the host was lost and type 2 that another player left. Both disable
	/// controls and show a dialog whose confirmation returns to the main menu, unless the game-over
	/// summary is already open. Other types are ignored.
	/// </summary>
	public static void HandleDisconnect(int disconnectType, int disconnectMethodType) {
		switch ( disconnectType ) {
			case 0:
			case 1:
				GameHandler.activeControls = false;
				Window_InfoDialog.Show(Localization.GetString(Localization.Key.LostConnectionToHost), () => {
					if ( !Window_Multiplayer_Defense_GameOver.IsVisible() ) Loader.Load("MainMenu");
				});
				break;
			case 2:
				GameHandler.activeControls = false;
				Window_InfoDialog.Show(Localization.GetString(Localization.Key.PlayerDisconnected), () => {
					if ( !Window_Multiplayer_Defense_GameOver.IsVisible() ) Loader.Load("MainMenu");
				});
				break;
		}
	}

	/// <summary>
	/// Dispatches every simple game action from the network to its handler, decoding each payload
	/// with the matching Network_ExtraData class. Types with an empty case are accepted and
	/// ignored.
	/// </summary>
	public static void SetGameSimpleAction(GameHandler.Network_GameSimpleAction networkGameSimpleAction) {
		switch ( networkGameSimpleAction.type ) {
			case GameHandler.Network_GameSimpleAction.Type.Nothing:
				break;
			case GameHandler.Network_GameSimpleAction.Type.Multiplayer_Defense_UpgradeLevels:
				break;
			case GameHandler.Network_GameSimpleAction.Type.Multiplayer_Defense_Score:
				// Payloads are rebuilt from their raw bytes; each class's constructor reads fixed
				// offsets.
				int syncedScore = new Network_ExtraData_Score(networkGameSimpleAction.extraData).score;
				SyncScore(syncedScore);
				break;
			case GameHandler.Network_GameSimpleAction.Type.Multiplayer_Defense_HitCounter:
				Network_ExtraData_HitCounter hitCounterData = new Network_ExtraData_HitCounter(networkGameSimpleAction.extraData);
				SyncHitCounter(hitCounterData.playerIndex, hitCounterData.hitCounter);
				break;
			case GameHandler.Network_GameSimpleAction.Type.Multiplayer_Defense_GlobalUpgrade:
				Network_ExtraData_GlobalUpgrade globalUpgradeData = new Network_ExtraData_GlobalUpgrade(networkGameSimpleAction.extraData);
				SyncTriggerUpgrade(globalUpgradeData.playerIndex, globalUpgradeData.upgrade);
				break;
			case GameHandler.Network_GameSimpleAction.Type.Multiplayer_Defense_State:
				State syncedState = new Network_ExtraData_State(networkGameSimpleAction.extraData).state;
				instance.Client_SetState(syncedState);
				break;
			case GameHandler.Network_GameSimpleAction.Type.Multiplayer_Defense_LoadNextLevel:
				instance.LoadNextLevel();
				break;
			case GameHandler.Network_GameSimpleAction.Type.Multiplayer_Defense_UnitKills:
				Network_ExtraData_UnitKills unitKillsData = new Network_ExtraData_UnitKills(networkGameSimpleAction.extraData);
				Client_SetPlayerKills(unitKillsData.playerIndex, unitKillsData.unitKills);
				break;
			case GameHandler.Network_GameSimpleAction.Type.Multiplayer_Defense_MainBarSize:
				float barSize = new Multiplayer.Network_ExtraData_Float01(networkGameSimpleAction.extraData).f;
				Window_Multiplayer_Defense_Info.SetMainBarSize(barSize);
				break;
			case GameHandler.Network_GameSimpleAction.Type.Multiplayer_Defense_CrateBarSize:
				barSize = new Multiplayer.Network_ExtraData_Float01(networkGameSimpleAction.extraData).f;
				float currentCrateBarSize = Window_Multiplayer_Defense_Info.GetUpdateCrateBarSize();
				// The host's crate flash is never sent, so a drop is inferred when the bar jumps
				// from above 0.9 to below 0.1, the wrap made in HandleBonusCrates.
				if ( currentCrateBarSize > 0.9f && barSize < 0.1f ) {
					Window_Multiplayer_Defense_Info.FlashCrateDrop();
				}
				Window_Multiplayer_Defense_Info.UpdateCrateBar(barSize);
				break;
			case GameHandler.Network_GameSimpleAction.Type.Multiplayer_Defense_GameOverStats:
				Network_ExtraData_GameOverStats gameOverStats = new Network_ExtraData_GameOverStats(networkGameSimpleAction.extraData);
				instance.Client_GameOver(gameOverStats.waveIndex, gameOverStats.time);
				break;
			case GameHandler.Network_GameSimpleAction.Type.Multiplayer_Defense_WaveIndex:
				SyncWaveIndex(new Multiplayer.Network_ExtraData_Byte(networkGameSimpleAction.extraData).b);
				break;
			case GameHandler.Network_GameSimpleAction.Type.Multiplayer_Defense_Timer:
				SyncTimer(new Multiplayer.Network_ExtraData_FloatMax6500(networkGameSimpleAction.extraData).f);
				break;
		}
	}

	/// <summary>
	/// Sends the whole score as four bytes, decoded by Network_ExtraData_Score on arrival.
	/// </summary>
	private static void SendScore() {
		Multiplayer_Both.Send_GameData(new GameHandler.Network_GameSimpleAction(GameHandler.Network_GameSimpleAction.Type.Multiplayer_Defense_Score, new Network_ExtraData_Score(score)));
	}

	/// <summary>
	/// Tags the counter with this peer's index; the cast to ushort keeps the counter modulo 65536.
	/// </summary>
	private static void SendHitCounter(int hitCounter) {
		Multiplayer_Both.Send_GameData(new GameHandler.Network_GameSimpleAction(GameHandler.Network_GameSimpleAction.Type.Multiplayer_Defense_HitCounter, new Network_ExtraData_HitCounter(myPlayerIndex, (ushort) hitCounter)));
	}

	private static void SendUpgrade(Upgrade upgrade) {
		Multiplayer_Both.Send_GameData(new GameHandler.Network_GameSimpleAction(GameHandler.Network_GameSimpleAction.Type.Multiplayer_Defense_GlobalUpgrade, new Network_ExtraData_GlobalUpgrade(myPlayerIndex, upgrade)));
	}

	/// <summary>
	/// Sends the host's current state; the overload below sends any given state without changing
	/// the local one.
	/// </summary>
	private static void SendState() {
		SendState(instance.state);
	}

	/// <summary>
	/// Peers apply it through Client_SetState.
	/// </summary>
	private static void SendState(State state) {
		Multiplayer_Both.Send_GameData(new GameHandler.Network_GameSimpleAction(GameHandler.Network_GameSimpleAction.Type.Multiplayer_Defense_State, new Network_ExtraData_State(state)));
	}

	private static void SendLoadNextLevel() {
		Multiplayer_Both.Send_GameData(new GameHandler.Network_GameSimpleAction(GameHandler.Network_GameSimpleAction.Type.Multiplayer_Defense_LoadNextLevel, null));
	}

	/// <summary>
	/// The running total is cast to ushort, as for the hit counter.
	/// </summary>
	private static void SendUnitKills(int amt) {
		Multiplayer_Both.Send_GameData(new GameHandler.Network_GameSimpleAction(GameHandler.Network_GameSimpleAction.Type.Multiplayer_Defense_UnitKills, new Network_ExtraData_UnitKills(myPlayerIndex, (ushort) amt)));
	}

	private static void SendMainBarSize(float barSize) {
		Multiplayer_Both.Send_GameData(new GameHandler.Network_GameSimpleAction(GameHandler.Network_GameSimpleAction.Type.Multiplayer_Defense_MainBarSize, new Multiplayer.Network_ExtraData_Float01(barSize)));
	}

	private static void SendCrateBarSize(float barSize) {
		Multiplayer_Both.Send_GameData(new GameHandler.Network_GameSimpleAction(GameHandler.Network_GameSimpleAction.Type.Multiplayer_Defense_CrateBarSize, new Multiplayer.Network_ExtraData_Float01(barSize)));
	}

	private static void SendGameOverStats() {
		int waveIndex = instance.waveIndex;
		float gameTime = time;
		Multiplayer_Both.Send_GameData(new GameHandler.Network_GameSimpleAction(GameHandler.Network_GameSimpleAction.Type.Multiplayer_Defense_GameOverStats, new Network_ExtraData_GameOverStats(waveIndex, gameTime)));
	}

	/// <summary>
	/// The index is sent as a single byte, modulo 256.
	/// </summary>
	private static void SendWaveIndex(int waveIndex) {
		Multiplayer_Both.Send_GameData(new GameHandler.Network_GameSimpleAction(GameHandler.Network_GameSimpleAction.Type.Multiplayer_Defense_WaveIndex, new Multiplayer.Network_ExtraData_Byte((byte) waveIndex)));
	}

	private static void SendTimer(float f) {
		Multiplayer_Both.Send_GameData(new GameHandler.Network_GameSimpleAction(GameHandler.Network_GameSimpleAction.Type.Multiplayer_Defense_Timer, new Multiplayer.Network_ExtraData_FloatMax6500(f)));
	}

	/// <summary>
	/// Stores one byte per level in the dictionary's key order. Only values travel, so the receiver
	/// must know the same key order to tell which upgrade each byte means.
	/// </summary>
	public class Network_ExtraData_UpgradeLevels : Multiplayer.Network_ExtraData {

		public List<int> upgradeLevels;

		public Network_ExtraData_UpgradeLevels(Dictionary<Upgrade, int> playerUpgrades) {
			upgradeLevels = new List<int>();
			foreach ( Upgrade upgrade in playerUpgrades.Keys ) {
				upgradeLevels.Add(playerUpgrades[upgrade]);
			}
		}

		/// <summary>
		/// Each received byte becomes one level, in the order sent.
		/// </summary>
		public Network_ExtraData_UpgradeLevels(Multiplayer.Network_ExtraData extraData) {
			this.byteArr = extraData.byteArr;

			upgradeLevels = new List<int>();
			for ( int i = 0; i < byteArr.Length; i++ ) {
				upgradeLevels.Add((int) byteArr[i]);
			}
		}

		public override byte[] Save() {
			List<byte> byteList = new List<byte>();
			foreach ( int i in upgradeLevels ) {
				byteList.Add((byte) i);
			}
			return byteList.ToArray();
		}

	}

	/// <summary>
	/// The score is four bytes in the machine's byte order; both ends use BitConverter, so matching
	/// byte order is assumed.
	/// </summary>
	public class Network_ExtraData_Score : Multiplayer.Network_ExtraData {

		public int score;

		public Network_ExtraData_Score(int score) {
			this.score = score;
		}

		public Network_ExtraData_Score(Multiplayer.Network_ExtraData extraData) {
			this.byteArr = extraData.byteArr;
			// Reads the first four bytes; any extra bytes are ignored.
			this.score = System.BitConverter.ToInt32(byteArr, 0);
		}

		public override byte[] Save() {
			List<byte> byteList = new List<byte>();
			byteList.AddRange(System.BitConverter.GetBytes(this.score));
			return byteList.ToArray();
		}

	}

	/// <summary>
	/// Layout: byte 0 is the player index, then the counter in MyUtils' ushort encoding starting at
	/// offset 1. UnitKills below uses the same layout.
	/// </summary>
	public class Network_ExtraData_HitCounter : Multiplayer.Network_ExtraData {

		public int playerIndex;
		public ushort hitCounter;

		public Network_ExtraData_HitCounter(int playerIndex, ushort hitCounter) {
			this.playerIndex = playerIndex;
			this.hitCounter = hitCounter;
		}

		/// <summary>
		/// The index is read from one byte, so only indexes 0 to 255 come through.
		/// </summary>
		public Network_ExtraData_HitCounter(Multiplayer.Network_ExtraData extraData) {
			this.byteArr = extraData.byteArr;
			playerIndex = byteArr[0];
			hitCounter = MyUtils.Load_ByteUShort(byteArr, 1);
		}

		public override byte[] Save() {
			List<byte> byteList = new List<byte>();
			byteList.Add((byte) playerIndex);
			byteList.AddRange(MyUtils.Save_ByteUShort((int) hitCounter));
			return byteList.ToArray();
		}

	}

	public class Network_ExtraData_UnitKills : Multiplayer.Network_ExtraData {

		public int playerIndex;
		public ushort unitKills;

		public Network_ExtraData_UnitKills(int playerIndex, ushort unitKills) {
			this.playerIndex = playerIndex;
			this.unitKills = unitKills;
		}

		public Network_ExtraData_UnitKills(Multiplayer.Network_ExtraData extraData) {
			this.byteArr = extraData.byteArr;
			playerIndex = byteArr[0];
			unitKills = MyUtils.Load_ByteUShort(byteArr, 1);
		}

		public override byte[] Save() {
			List<byte> byteList = new List<byte>();
			byteList.Add((byte) playerIndex);
			byteList.AddRange(MyUtils.Save_ByteUShort((int) unitKills));
			return byteList.ToArray();
		}

	}

	/// <summary>
	/// Two bytes: player index, then the upgrade enum value. SyncTriggerUpgrade checks both before
	/// use.
	/// </summary>
	public class Network_ExtraData_GlobalUpgrade : Multiplayer.Network_ExtraData {

		public int playerIndex;
		public Upgrade upgrade;

		public Network_ExtraData_GlobalUpgrade(int playerIndex, Upgrade upgrade) {
			this.playerIndex = playerIndex;
			this.upgrade = upgrade;
		}

		public Network_ExtraData_GlobalUpgrade(Multiplayer.Network_ExtraData extraData) {
			this.byteArr = extraData.byteArr;
			playerIndex = byteArr[0];
			// Any byte value casts to Upgrade, which is why the receiver checks Enum.IsDefined.
			upgrade = (Upgrade) byteArr[1];
		}

		public override byte[] Save() {
			List<byte> byteList = new List<byte>();
			byteList.Add((byte) playerIndex);
			byteList.Add((byte) upgrade);
			return byteList.ToArray();
		}

	}

	/// <summary>
	/// One byte holding the State value.
	/// </summary>
	public class Network_ExtraData_State : Multiplayer.Network_ExtraData {

		public State state;

		public Network_ExtraData_State(State state) {
			this.state = state;
		}

		public Network_ExtraData_State(Multiplayer.Network_ExtraData extraData) {
			this.byteArr = extraData.byteArr;
			state = (State) byteArr[0];
		}

		public override byte[] Save() {
			List<byte> byteList = new List<byte>();
			byteList.Add((byte) state);
			return byteList.ToArray();
		}

	}

	/// <summary>
	/// Wave index in one byte, then the fight time in tenths of a second in MyUtils' ushort
	/// encoding. Example: 95.26 s is saved as 953 and read back as 95.3.
	/// </summary>
	public class Network_ExtraData_GameOverStats : Multiplayer.Network_ExtraData {

		public int waveIndex;
		public float time;

		public Network_ExtraData_GameOverStats(int waveIndex, float time) {
			this.waveIndex = waveIndex;
			this.time = time;
		}

		public Network_ExtraData_GameOverStats(Multiplayer.Network_ExtraData extraData) {
			this.byteArr = extraData.byteArr;
			waveIndex = byteArr[0];
			// Dividing by 10 restores seconds from the tenths stored by Save.
			time = MyUtils.Load_ByteUShort(byteArr, 1) / 10f;
		}

		public override byte[] Save() {
			List<byte> byteList = new List<byte>();
			byteList.Add((byte) waveIndex);
			byteList.AddRange(MyUtils.Save_ByteUShort(Mathf.RoundToInt(time * 10f)));
			return byteList.ToArray();
		}

	}

}
