/*
 * Holds the game-wide static state for one play session: gold, the player, combo and
 * overmap-upgrade objects, the squad list, the active game mode, and a private tutorial state
 * machine with one-shot flags. Init or Load must run before the rest is used, and both return
 * early once isInit is set until ResetInit clears it. OvermapScene_Loaded and GameScene_Loaded run
 * as scenes load: they register Event_Callback with Event_Speaker and advance the tutorial state
 * through chained Window_Message dialogs that switch OvermapControls off and on. Save joins the
 * fields with "#GAMESTATE#", and Load reads them back by the same positions.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using myNameSpace;

public static class GameState {

	/// <summary>
	/// Init, SpawnGameHandlerLogic and the IsGameMode_ checks switch on these members. Save writes
	/// the member name as text and Load parses it with GetEnumFromString, so renaming a member
	/// changes what saves contain.
	/// </summary>
	public enum GameMode {
		Campaign, NewGamePlus, Multiplayer_Lobby, Multiplayer_Defense, Generic, Challenge_Bleeding, Challenge_ArcherSurround, Challenge_ProvideSupport, Challenge_SuperSelf
	}

	/// <summary>
	/// Tutorial progression as the code advances it: TutorialComplete() sets TutorialComplete; the
	/// last overmap dialog sets WaitingForVillage; GameScene_Loaded moves that to
	/// TeachGrabReinforcements; the next overmap load sets WaitingToCaptureFirstCastle; owning
	/// region 0's castle gives WaitingForFirstRecruitedKnight; a hero spawn gives
	/// SelectKnightToOrder; ordering a hero ends in Waiting. It is saved by name as well.
	/// </summary>
	private enum State {
		/// <summary>
		/// Value after ResetInit, and the value a Campaign game keeps, because Init assigns no
		/// state for Campaign.
		/// </summary>
		None,
		TutorialComplete,
		WaitingForVillage,
		Waiting,
		TeachGrabReinforcements,
		WaitingToCaptureFirstCastle,
		WaitingForFirstRecruitedKnight,
		SelectKnightToOrder,
		/// <summary>
		/// Init assigns this for both multiplayer modes, and OvermapScene_Loaded has no case for
		/// it, so no tutorial step runs there.
		/// </summary>
		Multiplayer_Lobby_Waiting,
		Challenge_Bleeding_Waiting,
		Generic_Waiting,
	}

	/*********/
	/** VAR **/
	/*********/
	public static OvermapUpgrades overmapUpgrades;
	/// <summary>
	/// Null until Init or Load runs. CanBuildOvermapBuildings checks for null, but the other
	/// members that use it do not.
	/// </summary>
	public static PlayerInfo playerInfo;
	public static ComboInfo comboInfo;
	/// <summary>
	/// Init starts it with a single squad bound to X. UpgradeSquads appends the next squad
	/// according to the current count, so a list built through Init holds squadsLevel + 1 entries.
	/// </summary>
	public static List<SquadInfo> playerSquadList;

	/// <summary>
	/// Changed through AddGold and RemoveGold, which both broadcast GameState_GoldChanged. Init and
	/// Load set it directly and broadcast nothing.
	/// </summary>
	private static int gold;
	/// <summary>
	/// When true, OvermapScene_Loaded calls SaveLoad.AutoSave as its final step. This file only
	/// sets it false, in ResetInit and in the TutorialComplete branch.
	/// </summary>
	public static bool autosave = false;

	/// <summary>
	/// Filled by InitConstantArrays. The color getters index these arrays directly, so an index
	/// must lie between 0 and Length - 1.
	/// </summary>
	private static Color[] skinColorArray;
	private static Color[] hairColorArray;

	// Overmap Timer
	public static float overmapTimer = 0;
	/******************/

	public static void ResetInit() {
		// Clearing isInit is what lets the next Init or Load run. Gold, the info objects, the
		// squad list and the game mode are left alone here; they are replaced when Init or Load
		// runs.
		isInit = false;
		autosave = false;

		state = State.None;

		b_HasShownTutorial_Reinforcements = false;
		b_HasShown_OvermapBuildings 	  = false;
		b_HasShown_MainCastleTaken 		  = false;
		b_NinjaEventAlreadySpawned 		  = false;

		// These counters exist for this session only and never go into Save.
		session_BattleCount = 0;
		session_Twitch_LastScreamer = 0;
		session_Twitch_LastReinforcements = 0;
		session_Twitch_LastMeteorShower = 0;
	}

	private static bool isInit;
	/// <summary>
	/// Because of the early return below, a second call with a different mode does nothing until
	/// ResetInit has run.
	/// </summary>
	public static void Init(GameMode gameMode) {
		// If already init, exit
		if (isInit) { return; }

		// Setup base parts
		isInit = true;
		// Must run before any GetSkinColor or GetHairColor call, because those index the arrays
		// built here.
		InitConstantArrays();

		gold = 0;

		overmapUpgrades = new OvermapUpgrades();
		playerInfo 		= new PlayerInfo();
		comboInfo 		= new ComboInfo();

		playerSquadList = new List<SquadInfo>();
		// The first squad is bound to X. UpgradeSquads adds Y, A and B as the list grows to 2, 3
		// and 4 entries.
		playerSquadList.Add(new SquadInfo(Player.GamepadButton.X, MyUtils.GetColor255(62f, 117f, 182f, 255f)));

		// Lastly set Game Mode
		activeGameMode = gameMode;


		// Set init state for the selected game mode
		switch (activeGameMode) {
			// state is not assigned here, so it keeps its current value; after ResetInit that is
			// None, which ShouldForceAttackVillage treats as a state that forces the village
			// attack.
			case GameMode.Campaign:
				// One spike by default
				comboInfo.spike = 1;
			break;

			case GameMode.NewGamePlus:
				// Starts in Waiting, so none of the tutorial states run.
				state = State.Waiting;

				// Set all upgrades to max
				playerInfo.SetupMaxLevel();
				comboInfo.SetupMaxLevel();
				// OvermapUpgrades.SetupMaxLevel calls UpgradeSquads three times, which grows
				// playerSquadList from 1 to 4 entries. It therefore depends on the list being
				// created above.
				overmapUpgrades.SetupMaxLevel();

				// Skip tutorial stuff
				b_HasShownTutorial_Reinforcements = true;
				b_HasShown_OvermapBuildings 	  = true;
				
				playerInfo.GetArmy().soldierAmount = 50;

				Steamworks_Stats.TryAchievement("startNewGamePlus");
			break;

			case GameMode.Multiplayer_Lobby: case GameMode.Multiplayer_Defense:
				// Both lobby and defense share this state. The tutorial flags below are set so the
				// reinforcement and building hints never show.
				state = State.Multiplayer_Lobby_Waiting;

				// Set max unit possible
				playerInfo.upgradePoints 				= 999;
				comboInfo.comboPoints 					= 999;
				playerInfo.upgradeLevelSpecialsBarsMax  = 3;
				comboInfo.healing 						= 1;

				// Skip tutorial stuff
				b_HasShownTutorial_Reinforcements = true;
				b_HasShown_OvermapBuildings 	  = true;
				
				playerInfo.GetArmy().soldierAmount = 0;
			break;

			// The challenge modes have no case of their own and land here along with Generic.
			default:
			case GameMode.Generic:
				state = State.Generic_Waiting;

				// Skip tutorial stuff
				b_HasShownTutorial_Reinforcements = true;
				b_HasShown_OvermapBuildings 	  = true;
			break;
		}

		overmapTimer = 0;
	}

	/// <summary>
	/// Returns a new handler object for the given mode. Generic has no case, so it goes through
	/// default, which logs and returns the Campaign handler, as does any other unmatched value.
	/// </summary>
	public static IGameHandlerLogic SpawnGameHandlerLogic(GameMode gameMode) {
		switch(gameMode) {
			default:
				Debug.Log("#### DEFAULT SpawnGameHandlerLogic");
				return new GameHandlerLogic_Campaign();

			case GameMode.Campaign:
			case GameMode.NewGamePlus:
				return new GameHandlerLogic_Campaign();

			case GameMode.Multiplayer_Lobby:
				return new GameHandlerLogic_Multiplayer_Lobby();

			case GameMode.Multiplayer_Defense:
				return new GameHandlerLogic_Multiplayer_Defense();

			case GameMode.Challenge_Bleeding:
				return new GameHandlerLogic_Challenge_Bleeding();

			case GameMode.Challenge_ArcherSurround:
				return new GameHandlerLogic_Challenge_ArcherSurround();

			case GameMode.Challenge_ProvideSupport:
				return new GameHandlerLogic_Challenge_ProvideSupport();

			case GameMode.Challenge_SuperSelf:
				return new GameHandlerLogic_Challenge_SuperSelf();
		}
	}

	public static int GetSessionBattleCount() { return session_BattleCount; }
	/*********************************/
	/** SET/GET/IS GAME MODE STATES **/
	/*********************************/
	private static GameMode activeGameMode;
	/// <summary>
	/// Changes only the mode value; it does not rerun the per-mode setup in Init.
	/// </summary>
	public static void   SetGameMode(GameMode gameMode) { activeGameMode = gameMode; }
	public static GameMode GetGameMode() { return activeGameMode; }

	public static bool IsGameMode_NewGamePlus() { return activeGameMode == GameMode.NewGamePlus; }
	public static bool IsGameMode_Campaign() { return activeGameMode == GameMode.Campaign; }

	public static bool IsGameMode_Multiplayer_Lobby() { return activeGameMode == GameMode.Multiplayer_Lobby; }
	public static bool IsGameMode_Multiplayer_Defense() { return activeGameMode == GameMode.Multiplayer_Defense; }

	public static bool IsGameMode_Multiplayer() { return activeGameMode == GameMode.Multiplayer_Lobby || activeGameMode == GameMode.Multiplayer_Defense; }

	public static bool IsGameMode_Generic() { return activeGameMode == GameMode.Generic; }
	/**********************************/

	/*************/
	/** EORBITS **/
	/*************/
	public static bool PlayerHasSpaceToRecruitFriendlyKnight() {
		// Compares the current friendly hero count with the cap for maxFriendlyKnightsLevel. For
		// example, at level 0 the cap is 2, so with 2 heroes this returns false.
		return Overmap.GetFriendlyHeroAmount() < overmapUpgrades.GetMaxFriendlyKnights();
	}
	/************/

	private static State state;
	private static bool b_HasShownTutorial_Reinforcements;
	private static bool b_HasShown_OvermapBuildings;
	private static bool b_HasShown_MainCastleTaken;
	private static bool b_NinjaEventAlreadySpawned;

	//////
	// SESSION STATS
	// - For this gameplay session (will not be saved)
	//////
	private static int session_BattleCount;
	public static int session_Twitch_LastScreamer;
	public static int session_Twitch_LastReinforcements;
	public static int session_Twitch_LastMeteorShower;
	//////

	private static Event_Speaker.EventCallback event_Callback;

	/// <summary>
	/// Handles broadcasts after OvermapScene_Loaded or GameScene_Loaded has registered it. obj is
	/// not read in any case.
	/// </summary>
	private static void Event_Callback(Event_Trigger trigger, System.Object obj) {
		switch(trigger) {
			case Event_Trigger.CapturePointTaken:
				// Tutorial Village
				if (GameState_TutorialVillage.active) {
					// Counts the capture points still held by the enemy after a capture. When
					// exactly one remains, a hint is shown and then hidden by a timer after 10
					// seconds.
					int enemyCount = 0;
					foreach (CapturePoint cp in CapturePoint.instanceList) {
						if (cp.IsEnemy()) {
							enemyCount++;
						}
					}

					if (enemyCount == 1) {
						Window_Tutorial.Show(Window_Tutorial.State.VillageNode_TakeOverNextCapturePoint);

						FunctionTimer.NewTimer(delegate {
							Window_Tutorial.Hide(Window_Tutorial.State.VillageNode_TakeOverNextCapturePoint);
						}, 10);
					}
				}
			break;

			case Event_Trigger.HasIncomingReinforcements:
				// NOT GameState_TutorialVillage
				if (!b_HasShownTutorial_Reinforcements && !GameState_TutorialVillage.active) {
					// The flag is set before the hint is shown, so later reinforcement broadcasts
					// do not show it again; the hint is hidden after 7 seconds.
					b_HasShownTutorial_Reinforcements = true;
					Window_Tutorial.Show(Window_Tutorial.State.IncomingReinforcements);

					FunctionTimer.NewTimer(delegate {
						Window_Tutorial.Hide(Window_Tutorial.State.IncomingReinforcements);
					}, 7);
				}
			break;

			case Event_Trigger.Overmap_HeroSpawned:
				// Waiting for First Recruited Knight
				if (state == State.WaitingForFirstRecruitedKnight) {
					// The state moves on before the dialogs open, so another hero spawn does not
					// start the chain a second time.
					state = State.SelectKnightToOrder;
	
					OvermapControls.isEnabled = false;
					// Each nested message is shown from the callback of the one before it. The
					// third argument is a delegate returning bool: null for the first two, and a
					// window-visibility check for the later ones.
					Window_Message.Show(Localization.GetString(Localization.Key.WereGoingToNeedAllTheHelp), delegate {
						Window_Message.Show(Localization.GetString(Localization.Key.WeCanTellTheKnight), delegate {
							OvermapControls.isEnabled = true;

							// Shows the label "SELECT" when a gamepad is the active input, and
							// otherwise the text built from Options.K_SelectButton.
							Window_Message.Show(Localization.GetString(Localization.Key.OpenTheInfoWindow, new string[] { InputHandler.IsActiveInput_Gamepad() ? "SELECT" : string.Empty + Options.K_SelectButton }), delegate {
								Window_Message.Show(Localization.GetString(Localization.Key.SwitchToTheKnightsTab, new string[] { InputHandler.IsActiveInput_Gamepad() ? "RB" : string.Empty + Options.K_Menu_Next }), delegate {
									Window_Message.Show(Localization.GetString(Localization.Key.HereWeSeeTheListOfKnights), delegate {
									},
									delegate {
										// This predicate always returns false, so the final
										// message is never ended by this condition.
										return false;
									});
								},
								delegate {
									return Window_HeroOrders.IsVisible_Static();
								});
							},
							delegate {
								return Window_PlayerUpgrades_2.IsVisible_Static();
							});
						}, null);
					}, null);
				}
			break;

			case Event_Trigger.Window_HeroOrders_OrderingHero:
				// Select knight
				if (state == State.SelectKnightToOrder) {
					state = State.Waiting;

					// The local timer is captured by the predicate closure. Each call subtracts
					// Time.unscaledDeltaTime, which ignores Time.timeScale, and the predicate
					// turns true once 15 seconds have been subtracted in total.
					float timer = 15;
					Window_Message.Show(Localization.GetString(Localization.Key.NowYouCanMoveTheCursor), delegate {}, delegate {
						timer -= Time.unscaledDeltaTime;
						return timer <= 0;
					});
				}
			break;
		}
	}

	/// <summary>
	/// Called when the overmap scene loads. The delegate is created once and cached, so the same
	/// instance is passed to Add_Listener on every load; GameScene_Loaded passes the method group
	/// instead.
	/// </summary>
	public static void OvermapScene_Loaded() {
		if (event_Callback == null) {
			event_Callback = new Event_Speaker.EventCallback(Event_Callback);
		}

		Event_Speaker.Add_Listener(event_Callback, "GameState");

		/////////////////
		// KNIGHT BOOST OFFSET
		foreach(Overmap_Roamer roamer in Overmap.roamerList) {
			roamer.TestBoostPenalty();
		}

		foreach(Overmap_Convoy convoy in Overmap.convoyList) {
			convoy.TestEnemyMinionBoost();
		}

		foreach(Overmap_Hero hero in Overmap.heroList) {
			hero.TestBoostPenalty();
		}
		/////////////////
		// Catch uninitialized state
		switch (state) {
			case State.TutorialComplete:
				autosave = false;
				OvermapControls.isEnabled = false;
				// Controls stay off through three messages, and the camera is held at a fixed
				// point between the second and third. The state reaches WaitingForVillage only in
				// the last callback, so a reload before that plays the whole chain again.
				Window_Message.Show(Localization.GetString(Localization.Key.WeManagedToGetOut), delegate {
					// Show attack castle message
					Window_Message.Show(Localization.GetString(Localization.Key.NowWeNeedToFight), delegate {
						OvermapHandler.GetCameraFollowPosition = delegate {
							return new Vector3(740, 90);
						};

						// More dialog
						Window_Message.Show(Localization.GetString(Localization.Key.WeWillNeedResources), delegate {
							OvermapHandler.GetCameraFollowPosition = null;

							OvermapControls.isEnabled = true;
							state = State.WaitingForVillage;
						}, null);
					}, null);
				}, null);
			break;
			case State.WaitingForVillage:
			break;
			case State.Waiting:
				// One-shot step that runs only on the Large map once region 18 is no longer held
				// by the enemy.
				if (!b_HasShown_MainCastleTaken) {
					if (Overmap.map == Overmap.Map.Large) {
						if (!Overmap.regionList[18].IsEnemy()) {
							b_HasShown_MainCastleTaken = true;

							// Capture all nodes for Player 
							if (!Overmap.regionList[25].IsEnemy()) {
								// For region 25, when it is not enemy-held: each node and the
								// castle get zero soldiers, then OvermapBattleOver(false) is
								// called on them, and only after that are the garrisons set to 300
								// for the castle and 200 for each node.
								foreach(OvermapNode node in Overmap.regionList[25].nodeList) {
									node.GetArmy().soldierAmount = 0;
									node.OvermapBattleOver(false);
								}

								Overmap.regionList[25].castle.GetArmy().soldierAmount = 0;
								Overmap.regionList[25].castle.OvermapBattleOver(false);

								Overmap.regionList[25].castle.GetArmy().soldierAmount = 300;

								foreach(OvermapNode node in Overmap.regionList[25].nodeList) {
									node.GetArmy().soldierAmount = 200;
								}
							}

							// The same capture and restock sequence, with the same 300 and 200
							// garrisons, applied to region 32.
							if (!Overmap.regionList[32].IsEnemy()) {
								foreach(OvermapNode node in Overmap.regionList[32].nodeList) {
									node.GetArmy().soldierAmount = 0;
									node.OvermapBattleOver(false);
								}

								Overmap.regionList[32].castle.GetArmy().soldierAmount = 0;
								Overmap.regionList[32].castle.OvermapBattleOver(false);

								Overmap.regionList[32].castle.GetArmy().soldierAmount = 300;

								foreach(OvermapNode node in Overmap.regionList[32].nodeList) {
									node.GetArmy().soldierAmount = 200;
								}
							}


							// Spawn more knights
							Overmap_Hero hero = new Overmap_Hero(new Vector2(1202, 914), true, 150, Overmap.regionList[32], 5);
							hero.GetArmy().soldierAmount = 500;
							Overmap.heroList.Add(hero);

							hero = new Overmap_Hero(new Vector2(1211, 892), true, 150, Overmap.regionList[32], 5);
							hero.GetArmy().soldierAmount = 500;
							Overmap.heroList.Add(hero);

							hero = new Overmap_Hero(new Vector2(446, 855), true, 150, Overmap.regionList[25], 5);
							hero.GetArmy().soldierAmount = 500;
							Overmap.heroList.Add(hero);

							hero = new Overmap_Hero(new Vector2(433, 819), true, 150, Overmap.regionList[25], 5);
							hero.GetArmy().soldierAmount = 500;
							Overmap.heroList.Add(hero);


							OvermapControls.isEnabled = false;
							Window_Message.Show(Localization.GetString(Localization.Key.TheThroneIsOurs), delegate {
								// Show remaining nodes dialog
								Window_Message.Show(Localization.GetString(Localization.Key.NowLetsTakeOverTheRemaining), delegate {
									OvermapControls.isEnabled = true;
								}, null);
							}, null);
						}
					}
				}

				// The building hint needs player level 19 or higher and shows once. Because of the
				// else-if, the ninja event cannot spawn on the same load that shows the building
				// hint.
				if (CanBuildOvermapBuildings()) {
					if (!b_HasShown_OvermapBuildings) {
						b_HasShown_OvermapBuildings = true;

						float timer = 20;
						OvermapControls.isEnabled = false;
						Window_Message.Show(Localization.GetString(Localization.Key.YouCanNowConstructBuildings), delegate {
							OvermapControls.isEnabled = true;
							Window_Message.Show(Localization.GetString(Localization.Key.Press_Key, new string[] { InputHandler.IsActiveInput_Gamepad() ? "LB" : string.Empty + Options.K_Menu_Prev }), delegate {
							}, delegate {
								timer -= Time.unscaledDeltaTime;
								return timer <= 0;
							});
						}, null);

					// Spawn Ninja Event
					} else if (!b_NinjaEventAlreadySpawned) {
						// 1 battle
						// Map == Large
						// PlayerLevel >= 39
						// At least one of the castles 18, 25, 32 is enemy
						// AT LEAST one of these nodes is no longer enemy = { 10, 19, 21, 22, 28 }
						if (session_BattleCount >= 1) {
							if (playerInfo.level >= 39) {
								if (Overmap.map == Overmap.Map.Large) {
									if (Overmap.regionList[25].IsEnemy() || 
										Overmap.regionList[32].IsEnemy() || 
										Overmap.regionList[18].IsEnemy()) {

										if (!Overmap.regionList[10].IsEnemy() || !Overmap.regionList[19].IsEnemy() || 
											!Overmap.regionList[21].IsEnemy() || !Overmap.regionList[22].IsEnemy() || !Overmap.regionList[28].IsEnemy())	{

											b_NinjaEventAlreadySpawned = true;

											// Knight x5 for 5v1 map element
											Overmap_Hero hero = new Overmap_Hero(new Vector2(677, 316), true, 150, Overmap.regionList[3], 5);
											hero.GetArmy().soldierAmount = 300;
											Overmap.heroList.Add(hero);

											hero = new Overmap_Hero(new Vector2(823, 266), true, 150, Overmap.regionList[2], 5);
											hero.GetArmy().soldierAmount = 300;
											Overmap.heroList.Add(hero);

											hero = new Overmap_Hero(new Vector2(803, 307), true, 100, Overmap.regionList[2], 3);
											hero.GetArmy().soldierAmount = 300;
											Overmap.heroList.Add(hero);

											hero = new Overmap_Hero(new Vector2(663, 233), true, 100, Overmap.regionList[1], 3);
											hero.GetArmy().soldierAmount = 300;
											Overmap.heroList.Add(hero);

											hero = new Overmap_Hero(new Vector2(914, 248), true, 100, Overmap.regionList[2], 3);
											hero.GetArmy().soldierAmount = 300;
											Overmap.heroList.Add(hero);


											// Ninja Event
											int regionIndex = 25;
											if (!Overmap.regionList[25].IsEnemy()) { regionIndex = 32; }
											if (regionIndex == 32 && !Overmap.regionList[32].IsEnemy()) { regionIndex = 18; }
											
											// Fifteen roamers spawn from the chosen castle, five
											// for each of the roamer areas of regions 3, 2 and 1.
											Overmap.regionList[regionIndex].castle.SpawnRoamer(new Vector3(683, 355), Overmap.regionList[3].roamerAreas, 200);
											Overmap.regionList[regionIndex].castle.SpawnRoamer(new Vector3(733, 322), Overmap.regionList[3].roamerAreas, 200);
											Overmap.regionList[regionIndex].castle.SpawnRoamer(new Vector3(671, 291), Overmap.regionList[3].roamerAreas, 200);
											Overmap.regionList[regionIndex].castle.SpawnRoamer(new Vector3(708, 341), Overmap.regionList[3].roamerAreas, 150);
											Overmap.regionList[regionIndex].castle.SpawnRoamer(new Vector3(741, 280), Overmap.regionList[3].roamerAreas, 150);

											Overmap.regionList[regionIndex].castle.SpawnRoamer(new Vector3(835, 358), Overmap.regionList[2].roamerAreas, 200);
											Overmap.regionList[regionIndex].castle.SpawnRoamer(new Vector3(891, 297), Overmap.regionList[2].roamerAreas, 200);
											Overmap.regionList[regionIndex].castle.SpawnRoamer(new Vector3(780, 292), Overmap.regionList[2].roamerAreas, 200);
											Overmap.regionList[regionIndex].castle.SpawnRoamer(new Vector3(758, 310), Overmap.regionList[2].roamerAreas, 150);
											Overmap.regionList[regionIndex].castle.SpawnRoamer(new Vector3(820, 325), Overmap.regionList[2].roamerAreas, 150);

											Overmap.regionList[regionIndex].castle.SpawnRoamer(new Vector3(695, 248), Overmap.regionList[1].roamerAreas, 200);
											Overmap.regionList[regionIndex].castle.SpawnRoamer(new Vector3(830, 250), Overmap.regionList[1].roamerAreas, 200);
											Overmap.regionList[regionIndex].castle.SpawnRoamer(new Vector3(741, 207), Overmap.regionList[1].roamerAreas, 200);
											Overmap.regionList[regionIndex].castle.SpawnRoamer(new Vector3(865, 227), Overmap.regionList[1].roamerAreas, 150);
											Overmap.regionList[regionIndex].castle.SpawnRoamer(new Vector3(788, 232), Overmap.regionList[1].roamerAreas, 150);


											// The camera is held on a fixed point until the second
											// message's callback sets this back to null and turns
											// controls on again.
											OvermapHandler.GetCameraFollowPosition = delegate {
												return new Vector3(740, 300);
											};

											OvermapControls.isEnabled = false;
											Window_Message.Show(Localization.GetString(Localization.Key.TheEnemiesHaveInfiltrated), delegate {
												Window_Message.Show(Localization.GetString(Localization.Key.WeMustDefendOurLands), delegate {
													OvermapHandler.GetCameraFollowPosition = null;

													OvermapControls.isEnabled = true;
												}, null);
											}, null);
										}
									}
								}
							}
						}
					}
				}

			break;
			case State.TeachGrabReinforcements:
				OvermapControls.isEnabled = false;

				OvermapHandler.GetCameraFollowPosition = delegate {
					return new Vector3(770, 28);
				};

				// The state is set before the message opens, so this lesson runs on a single
				// overmap load only.
				state = State.WaitingToCaptureFirstCastle;
				Window_Message.Show(Localization.GetString(Localization.Key.WeTookSomeLosses), delegate {
					OvermapHandler.GetCameraFollowPosition = null;
					OvermapControls.isEnabled = true;
				}, null);

			break;
			case State.WaitingToCaptureFirstCastle:
				// Waits until region 0's castle is no longer enemy-held. The state moves on at
				// once, while the message chain continues on its own.
				if (!Overmap.regionList[0].castle.IsEnemy()) {
					OvermapControls.isEnabled = false;
					state = State.WaitingForFirstRecruitedKnight;

					Window_Message.Show(Localization.GetString(Localization.Key.ThisRegionIsNowOurs), delegate {
						Window_Message.Show(Localization.GetString(Localization.Key.ThereAreSomeKnightsToJoin), delegate {
							OvermapControls.isEnabled = true;

							Window_Message.Show(Localization.GetString(Localization.Key.OpenTheCastleInfo), delegate {
								Window_Message.Show(Localization.GetString(Localization.Key.SwitchToRecruitKnightsTab, new string[] { InputHandler.IsActiveInput_Gamepad() ? "RB" : string.Empty + Options.K_Menu_Next }), delegate {
									// The last message closes after 4 seconds of unscaled time,
									// counted the same way as the other timers.
									float timer = 4;
									Window_Message.Show(Localization.GetString(Localization.Key.HereYouCanSeeTheKnights) + "\n" + Localization.GetString(Localization.Key.RecruitOneWhenYouCan), delegate {
									},
									delegate {
										timer -= Time.unscaledDeltaTime;
										return timer <= 0f;
									});
								},
								delegate {
									return Window_RecruitHero.IsVisible_Static();
								});
							},
							delegate {
								// Returns true only while the node info window is open on region
								// 0's castle itself.
								if (Window_NodeInfo.IsVisible_Static()) {
									if (Window_NodeInfo.GetOvermapNode() == Overmap.regionList[0].castle) {
										return true;
									}
								}
								return false;
							});
						}, null);
					}, null);
				}
			break;
			case State.WaitingForFirstRecruitedKnight:
				// Every overmap load in this state shows this reminder again, and it closes after
				// 5 seconds.
				float forceContinueTimer = 5;

				Window_Message.Show(Localization.GetString(Localization.Key.RecruitAKnightWhenYouCan), delegate {
				}, delegate {
					forceContinueTimer -= Time.unscaledDeltaTime;
					return forceContinueTimer <= 0;
				});

			break;
			case State.SelectKnightToOrder:
				// Plays the same info-window chain as the hero-spawn case in Event_Callback,
				// without its two intro messages, so a reload in this state resumes partway
				// through the tutorial.
				Window_Message.Show(Localization.GetString(Localization.Key.OpenTheInfoWindow, new string[] { InputHandler.IsActiveInput_Gamepad() ? "SELECT" : string.Empty + Options.K_SelectButton }), delegate {
					Window_Message.Show(Localization.GetString(Localization.Key.SwitchToTheKnightsTab, new string[] { InputHandler.IsActiveInput_Gamepad() ? "RB" : string.Empty + Options.K_Menu_Next }), delegate {
						Window_Message.Show(Localization.GetString(Localization.Key.HereWeSeeTheListOfKnights), delegate {
						},
						delegate {
							return false;
						});
					},
					delegate {
						return Window_HeroOrders.IsVisible_Static();
					});
				},
				delegate {
					return Window_PlayerUpgrades_2.IsVisible_Static();
				});
			break;
		}

		// Runs after the state handling, so the TutorialComplete branch, which clears autosave,
		// skips the autosave on that load.
		if (autosave) { SaveLoad.AutoSave(); }
	}

	public static void GameScene_Loaded() {
		// Each battle scene load adds one to all four counters. This file resets them only in
		// ResetInit.
		session_BattleCount++;
		session_Twitch_LastScreamer++;
		session_Twitch_LastReinforcements++;
		session_Twitch_LastMeteorShower++;

		Event_Speaker.Add_Listener(Event_Callback, "GameState");

		switch (state) {
			case State.WaitingForVillage:
				// The village battle starts here, and the state moves to TeachGrabReinforcements
				// so the next overmap load gives that lesson.
				GameState_TutorialVillage.Begin();
				state = State.TeachGrabReinforcements;
			break;
			case State.Waiting:
			break;

		}
	}

	/// <summary>
	/// &amp;&amp; binds tighter than ||, so this is true for levels 59 to 74 and 99 to 114,
	/// inclusive. For example, 60 gives true and 75 gives false.
	/// </summary>
	public static bool IsEnemyMidGameMassiveBoostActive() {
		return playerInfo.level >= 59  && playerInfo.level <= 74  ||
			   playerInfo.level >= 99  && playerInfo.level <= 114;
 	}

	#region OVERMAP_BUILDINGS
	public static bool CanBuildOvermapBuildings() {
		// The null check lets this be called before Init or Load without throwing.
		return playerInfo != null && playerInfo.level >= 19;
	}
	#endregion
	
	#region TUTORIAL
	/// <summary>
	/// None is included, so a fresh Campaign game, which Init leaves in None, is forced to attack
	/// as well.
	/// </summary>
	public static bool ShouldForceAttackVillage() {
		// Force attacking castle for either beginning or post tutorial states
		//	- Until player attacks castle, the game will force player to do so
		return state == State.WaitingForVillage || state == State.None || state == State.TutorialComplete;
	}

	public static void PlayerTriedToAttackNonVillage() {
		// Points the camera at a fixed position until the message's callback clears the override
		// and turns controls back on.
		OvermapHandler.GetCameraFollowPosition = delegate {
			return new Vector3(740, 90);
		};

		OvermapControls.isEnabled = false;
		Window_Message.Show(Localization.GetString(Localization.Key.WeShouldReallyBegin), delegate {
			OvermapHandler.GetCameraFollowPosition = null;
			OvermapControls.isEnabled = true;
		}, null);
	}

	/// <summary>
	/// Region 0's castle must hold at least four roamers, because indexes 0 to 3 are written
	/// without checks.
	/// </summary>
	public static void TutorialComplete() {
		comboInfo.healing 					 = 1;
		playerInfo.GetArmy().soldierAmount 	 = 50;

		state = State.TutorialComplete;

		// Swap around roamers so AI pathfinding doesn't think a knight is still there
		List<Overmap_Roamer> roamerList = Overmap.regionList[0].GetCastle().roamerList;

		roamerList[0].position = new Vector2(790, 145);
		// Each roamer's roam position is set to its new position, so it stays at the moved point.
		roamerList[0].SetRoamPosition(roamerList[0].position);

		roamerList[1].position = new Vector2(875, 137);
		roamerList[1].SetRoamPosition(roamerList[1].position);

		roamerList[2].position = new Vector2(840, 100);
		roamerList[2].SetRoamPosition(roamerList[2].position);

		roamerList[3].position = new Vector2(815, 180);
		roamerList[3].SetRoamPosition(roamerList[3].position);
	}
	#endregion

	/// <summary>
	/// Init and Load both call this, and it builds new arrays on each call. The array lengths are
	/// what GetMaxSkinColorCount and GetMaxHairColorCount report.
	/// </summary>
	public static void InitConstantArrays() {
		skinColorArray = new Color[] {
			MyUtils.GetColor255(255f, 233f, 198f, 255f), 
			MyUtils.GetColor255(255f, 216f, 160f, 255f), 
			MyUtils.GetColor255(216f, 193f, 159f, 255f), 
			MyUtils.GetColor255(216f, 172f, 108f, 255f), 
			MyUtils.GetColor255(216f, 151f, 116f, 255f), 
			MyUtils.GetColor255(209f, 146f, 95f, 255f), 
			MyUtils.GetColor255(191f, 135f, 89f, 255f), 
			MyUtils.GetColor255(134f, 100f, 76f, 255f), 
			MyUtils.GetColor255(61f, 45f, 34f, 255f)
		};

		hairColorArray = new Color[] {
			MyUtils.GetColor255(80f, 61f, 48f, 255f), 
			MyUtils.GetColor255(212f, 182f, 12f, 255f), 
			MyUtils.GetColor255(91f, 70f, 54f, 255f),
			MyUtils.GetColor255(0f, 0f, 0f, 255f),
			MyUtils.GetColor255(91f, 91f, 91f, 255f),
			MyUtils.GetColor255(188f, 188f, 188f, 255f),
			MyUtils.GetColor255(86f, 67f, 54f, 255f)
		};
	}

	#region GOLD
	/// <summary>
	/// The stat is recorded before gold changes, and MostGoldAtOnce is then compared with the new
	/// total. Example: with 100 gold, AddGold(50) adds 50 to GoldGained, sets gold to 150, and
	/// MostGoldAtOnce becomes 150 if it was lower.
	/// </summary>
	public static void AddGold(int amount) {
		GameState_Stats.AddStats(GameState_Stats.Type.GoldGained, amount);

		gold += amount;

		GameState_Stats.ReplaceStatsIfBetter(GameState_Stats.Type.MostGoldAtOnce, gold);

		Event_Speaker.Broadcast(Event_Trigger.GameState_GoldChanged);
	}

	/// <summary>
	/// Does not call CanAfford, so gold goes below zero if a caller skips that check. Example: 30
	/// gold minus 50 leaves -20.
	/// </summary>
	public static void RemoveGold(int amount) {
		GameState_Stats.AddStats(GameState_Stats.Type.GoldSpent, amount);

		gold -= amount;

		Event_Speaker.Broadcast(Event_Trigger.GameState_GoldChanged);
	}

	public static int GetGold() { return gold; }

	/// <summary>
	/// Equality is enough: with 100 gold, a cost of 100 returns true.
	/// </summary>
	public static bool CanAfford(int goldCost) {
		return gold >= goldCost;
	}
	#endregion

	#region COLORS
	public static Color GetSkinColor(int skinColorIndex) { return skinColorArray[skinColorIndex]; }
	public static int GetMaxSkinColorCount() { return skinColorArray.Length; }

	public static Color GetHairColor(int hairColorIndex) { return hairColorArray[hairColorIndex]; }
	public static int GetMaxHairColorCount() { return hairColorArray.Length; }
	#endregion



	#region CLASS_OVERMAP_UPGRADES
	/// <summary>
	/// Each level field picks a value from a lookup table below. Each stat has Can, Upgrade, cost
	/// and Try methods, and the Can methods cap each level at the highest case of its table.
	/// </summary>
	public class OvermapUpgrades {
		public int speedLevel;
		public int scavengingLevel;
		public int maxArmyLevel;
		public int squadsLevel;

		public int minionLevel;
		public int shielderLevel;
		public int arrowLevel;

		public int buildingSpeedLevel;
		public int maxFriendlyKnightsLevel;

		public OvermapUpgrades() {
			speedLevel   = 0;
			scavengingLevel = 0;
			maxArmyLevel = 0;
			squadsLevel  = 0;

			minionLevel   		   = 0;
			shielderLevel 		   = 0;
			arrowLevel    		   = 0;

			buildingSpeedLevel     = 0;
			maxFriendlyKnightsLevel = 0;
		}

		/// <summary>
		/// Fields 0 to 3 must be present in the saved text. For fields 4 to 8, StringArrPushIfIndex
		/// is called with "0" before each is read, and those fields are read in the order Save
		/// writes them.
		/// </summary>
		public OvermapUpgrades(string save) {
			string[] saveSplit = MyUtils.SplitString(save, "#OVERMAPUPGRADES#");

			speedLevel   = int.Parse(saveSplit[0]);
			scavengingLevel = int.Parse(saveSplit[1]);
			maxArmyLevel = int.Parse(saveSplit[2]);
			squadsLevel  = int.Parse(saveSplit[3]);

			MyUtils.StringArrPushIfIndex(4, ref saveSplit, "0");
			minionLevel= int.Parse(saveSplit[4]);

			MyUtils.StringArrPushIfIndex(5, ref saveSplit, "0");
			shielderLevel= int.Parse(saveSplit[5]);

			MyUtils.StringArrPushIfIndex(6, ref saveSplit, "0");
			arrowLevel = int.Parse(saveSplit[6]);

			MyUtils.StringArrPushIfIndex(7, ref saveSplit, "0");
			buildingSpeedLevel = int.Parse(saveSplit[7]);

			MyUtils.StringArrPushIfIndex(8, ref saveSplit, "0");
			maxFriendlyKnightsLevel = int.Parse(saveSplit[8]);
		}

		/// <summary>
		/// Sets each level to its cap directly, but raises squads through UpgradeSquads so
		/// playerSquadList grows as well. When squadsLevel is already 3, those three calls change
		/// nothing.
		/// </summary>
		public void SetupMaxLevel() {
			speedLevel   = 3;
			scavengingLevel = 3;
			maxArmyLevel = 4;
			minionLevel   		   = 4;
			shielderLevel 		   = 4;
			arrowLevel    		   = 4;
			buildingSpeedLevel     = 3;
			maxFriendlyKnightsLevel = 4;

			UpgradeSquads();
			UpgradeSquads();
			UpgradeSquads();
		}

		#region TROOP UPGRADE DATA
		public int GetMinionLevel() {
			return GetMinionLevel(minionLevel);
		}
		/// <summary>
		/// Maps a level to its value: 0, 1, 2, 3 and 4 give 0, 1, 3, 7 and 10. Any other value
		/// falls to default, which shares case 0 and returns 0. The shielder and arrow tables below
		/// use the same mapping.
		/// </summary>
		public int GetMinionLevel(int level) {
			switch (level) {
				default:
				case 0: return 0;
				case 1: return 1;
				case 2: return 3;
				case 3: return 7;
				case 4: return 10;
			}
		}
		public int GetShielderLevel() {
			return GetShielderLevel(shielderLevel);
		}
		public int GetShielderLevel(int level) {
			switch (level) {
				default:
				case 0: return 0;
				case 1: return 1;
				case 2: return 3;
				case 3: return 7;
				case 4: return 10;
			}
		}
		public int GetArrowLevel() {
			return GetArrowLevel(arrowLevel);
		}
		public int GetArrowLevel(int level) {
			switch (level) {
				default:
				case 0: return 0;
				case 1: return 1;
				case 2: return 3;
				case 3: return 7;
				case 4: return 10;
			}
		}
		#endregion

		public float GetSpeed() {
			return GetSpeed(speedLevel);
		}

		/// <summary>
		/// Gives 30, 35, 40 or 45 for levels 0 to 3. Out-of-range levels return the level 0 value.
		/// </summary>
		public float GetSpeed(int level) {
			switch (level) {
				default:
				case 0: return 30f;
				case 1: return 35f;
				case 2: return 40f;
				case 3: return 45f;
			}
		}

		public float GetScavenging() {
			return GetScavenging(scavengingLevel);
		}

		/// <summary>
		/// Gives 0.7 to 1.3 in steps of 0.2 for levels 0 to 3. Out-of-range levels return 0.7.
		/// </summary>
		public float GetScavenging(int level) {
			switch (level) {
				default:
				case 0: return 0.7f;
				case 1: return 0.9f;
				case 2: return 1.1f;
				case 3: return 1.3f;
			}
		}

		public int GetMaxArmy() {
			return GetMaxArmy(maxArmyLevel);
		}

		/// <summary>
		/// Cap for levels 0 to 4 is 50, 80, 120, 160 and 200. Any other level gives 50.
		/// </summary>
		public int GetMaxArmy(int level) {
			switch (level) {
				default:
				case 0: return  50;
				case 1: return  80;
				case 2: return 120;
				case 3: return 160;
				case 4: return 200;
			}
		}

		public float GetBuildingSpeed() {
			return GetBuildingSpeed(buildingSpeedLevel);
		}
		/// <summary>
		/// Gives a factor from 1 up to 2 for levels 0 to 3. Any other level gives 1.
		/// </summary>
		public float GetBuildingSpeed(int level) {
			switch (level) {
				default:
				case 0: return 1f;
				case 1: return 1.3f;
				case 2: return 1.6f;
				case 3: return 2f;
			}
		}

		public int GetMaxFriendlyKnights() {
			return GetMaxFriendlyKnights(maxFriendlyKnightsLevel);
		}
		/// <summary>
		/// Gives 2, 4, 8, 11 or 15 for levels 0 to 4. PlayerHasSpaceToRecruitFriendlyKnight uses
		/// this cap.
		/// </summary>
		public int GetMaxFriendlyKnights(int level) {
			switch (level) {
				default:
				case 0: return 2;
				case 1: return 4;
				case 2: return 8;
				case 3: return 11;
				case 4: return 15;
			}
		}

		/// <summary>
		/// The squad count is the level plus one, so 1 to 4 squads.
		/// </summary>
		public int GetSquads() {
			switch (squadsLevel) {
				default: 
				case 0: return 1;
				case 1: return 2;
				case 2: return 3;
				case 3: return 4;
			}
		}

		public bool CanUpgradeMinionLevel() { return minionLevel < 4; }
		public bool CanUpgradeShielderLevel() { return shielderLevel < 4; }
		public bool CanUpgradeArrowLevel() { return arrowLevel < 4; }
		public bool CanUpgradeSpeed() { return speedLevel < 3; }
		public bool CanUpgradeScavenging() { return scavengingLevel < 3; }
		public bool CanUpgradeMaxArmy() { return maxArmyLevel < 4; }
		public bool CanUpgradeSquads() { return squadsLevel < 3; }

		public bool CanUpgradeBuildingSpeed() { return buildingSpeedLevel < 3; }
		public bool CanUpgradeMaxFriendlyKnights() { return maxFriendlyKnightsLevel < 4; }

		public void UpgradeMinionLevel() {
			if (CanUpgradeMinionLevel()) {
				minionLevel++;
			}
		}
		public void UpgradeShielderLevel() {
			if (CanUpgradeShielderLevel()) {
				shielderLevel++;
			}
		}

		public void UpgradeArrowLevel() {
			if (CanUpgradeArrowLevel()) {
				arrowLevel++;
			}
		}

		public void UpgradeSpeed() {
			if (CanUpgradeSpeed()) {
				speedLevel++;
			}
		}
		public void UpgradeScavenging() {
			if (CanUpgradeScavenging()) {
				scavengingLevel++;
			}
		} 
		public void UpgradeMaxArmy() {
			if (CanUpgradeMaxArmy()) {
				maxArmyLevel++;
			}
		}
		public void UpgradeBuildingSpeed() {
			if (CanUpgradeBuildingSpeed()) {
				buildingSpeedLevel++;
			}
		}
		public void UpgradeMaxFriendlyKnights() {
			if (CanUpgradeMaxFriendlyKnights()) {
				maxFriendlyKnightsLevel++;
			}
		}
		/// <summary>
		/// The new squad depends on the current list count, not on the level. Example: at level 0
		/// with one squad, the level becomes 1 and Y is added; when the list already holds 4,
		/// nothing is appended.
		/// </summary>
		public void UpgradeSquads() {
			if (CanUpgradeSquads()) {
				squadsLevel++;

				// Add Squad Info to playerSquadList
				switch (GameState.playerSquadList.Count) {
					case 1: GameState.playerSquadList.Add(new SquadInfo(Player.GamepadButton.Y, MyUtils.GetColor255(231f, 129f, 37f, 255f))); break;
					case 2: GameState.playerSquadList.Add(new SquadInfo(Player.GamepadButton.A, MyUtils.GetColor255(133f, 193f, 55f, 255f))); break;
					case 3: GameState.playerSquadList.Add(new SquadInfo(Player.GamepadButton.B, MyUtils.GetColor255(195f, 0f, 0f, 255f))); break;
				}
			}
		}

		public int GetUpgradeLevelMinionLevel() {
			return minionLevel;
		}
		public int GetUpgradeLevelShielderLevel() {
			return shielderLevel;
		}
		public int GetUpgradeLevelArrowLevel() {
			return arrowLevel;
		}
		public int GetUpgradeLevelSpeed() {
			return speedLevel;
		}
		public int GetUpgradeLevelScavenging() {
			return scavengingLevel;
		}
		public int GetUpgradeLevelMaxArmy() {
			return maxArmyLevel;
		}
		public int GetUpgradeLevelSquads() {
			return squadsLevel;
		}
		public int GetUpgradeLevelBuildingSpeed() {
			return buildingSpeedLevel;
		}
		public int GetUpgradeLevelMaxFriendlyKnights() {
			return maxFriendlyKnightsLevel;
		}

		/// <summary>
		/// Cost is the current level plus one. At the cap the default returns 1, but the Try
		/// methods check the Can methods first.
		/// </summary>
		public int GetUpgradeCostMinionLevel() {
			switch(minionLevel) {
				default:
				case 0: return 1;
				case 1: return 2;
				case 2: return 3;
				case 3: return 4;
			}
		}
		public int GetUpgradeCostShielderLevel() {
			switch(shielderLevel) {
				default:
				case 0: return 1;
				case 1: return 2;
				case 2: return 3;
				case 3: return 4;
			}
		}
		public int GetUpgradeCostArrowLevel() {
			switch(arrowLevel) {
				default:
				case 0: return 1;
				case 1: return 2;
				case 2: return 3;
				case 3: return 4;
			}
		}
		public int GetUpgradeCostSpeed() { 
			switch(speedLevel) {
				default:
				case 0: return 1;
				case 1: return 2;
				case 2: return 3;
			}
		} 
		public int GetUpgradeCostScavenging() { 
			switch(scavengingLevel) {
				default:
				case 0: return 1;
				case 1: return 2;
				case 2: return 3;
			}
		}
		public int GetUpgradeCostMaxArmy() { 
			switch(maxArmyLevel) {
				default:
				case 0: return 1;
				case 1: return 2;
				case 2: return 3;
				case 3: return 4;
			}
		}
		public int GetUpgradeCostBuildingSpeed() {
			switch(buildingSpeedLevel) {
				default:
				case 0: return 1;
				case 1: return 2;
				case 2: return 3;
			}
		}
		public int GetUpgradeCostMaxFriendlyKnights() { 
			switch(maxFriendlyKnightsLevel) {
				default:
				case 0: return 1;
				case 1: return 2;
				case 2: return 3;
				case 3: return 4;
			}
		}
		public int GetUpgradeCostSquads() { 
			switch(squadsLevel) {
				default:
				case 0: return 1;
				case 1: return 2;
				case 2: return 3;
			}
		}

		/// <summary>
		/// The cost is read and subtracted before UpgradeMinionLevel raises the level; reversing
		/// the order would charge the next level's price. Example: 5 points at level 2 pays 3,
		/// leaving 2 points and level 3. The other Try methods follow the same order.
		/// </summary>
		public bool TryUpgradeMinionLevel() {
			if (CanUpgradeMinionLevel() && playerInfo.upgradePoints >= GetUpgradeCostMinionLevel()) {
				playerInfo.upgradePoints -= GetUpgradeCostMinionLevel();
				UpgradeMinionLevel();
				return true;
			}
			return false;
		}
		public bool TryUpgradeShielderLevel() {
			if (CanUpgradeShielderLevel() && playerInfo.upgradePoints >= GetUpgradeCostShielderLevel()) {
				playerInfo.upgradePoints -= GetUpgradeCostShielderLevel();
				UpgradeShielderLevel();
				return true;
			}
			return false;
		}
		public bool TryUpgradeArrowLevel() {
			if (CanUpgradeArrowLevel() && playerInfo.upgradePoints >= GetUpgradeCostArrowLevel()) {
				playerInfo.upgradePoints -= GetUpgradeCostArrowLevel();
				UpgradeArrowLevel();
				return true;
			}
			return false;
		}

		public bool TryUpgradeSpeed() {
			if (CanUpgradeSpeed() && playerInfo.upgradePoints >= GetUpgradeCostSpeed()) {
				playerInfo.upgradePoints -= GetUpgradeCostSpeed();
				UpgradeSpeed();
				return true;
			}
			return false;
		}
		public bool TryUpgradeScavenging() { 
			if (CanUpgradeScavenging() && playerInfo.upgradePoints >= GetUpgradeCostScavenging()) {
				playerInfo.upgradePoints -= GetUpgradeCostScavenging();
				UpgradeScavenging();
				return true;
			}
			return false;
		} 
		public bool TryUpgradeMaxArmy() { 
			if (CanUpgradeMaxArmy() && playerInfo.upgradePoints >= GetUpgradeCostMaxArmy()) {
				playerInfo.upgradePoints -= GetUpgradeCostMaxArmy();
				UpgradeMaxArmy();
				return true;
			}
			return false;
		}
		public bool TryUpgradeBuildingSpeed() {
			if (CanUpgradeBuildingSpeed() && playerInfo.upgradePoints >= GetUpgradeCostBuildingSpeed()) {
				playerInfo.upgradePoints -= GetUpgradeCostBuildingSpeed();
				UpgradeBuildingSpeed();
				return true;
			}
			return false;
		}
		public bool TryUpgradeMaxFriendlyKnights() { 
			if (CanUpgradeMaxFriendlyKnights() && playerInfo.upgradePoints >= GetUpgradeCostMaxFriendlyKnights()) {
				playerInfo.upgradePoints -= GetUpgradeCostMaxFriendlyKnights();
				UpgradeMaxFriendlyKnights();
				return true;
			}
			return false;
		}
		public bool TryUpgradeSquads() { 
			if (CanUpgradeSquads() && playerInfo.upgradePoints >= GetUpgradeCostSquads()) {
				playerInfo.upgradePoints -= GetUpgradeCostSquads();
				UpgradeSquads();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Order of fields: speed, scavenging, max army, squads, minion, shielder, arrow, building
		/// speed, max friendly knights. This matches the indexes the string constructor reads.
		/// </summary>
		public string Save() {
			string[] saveArray = new string[] {
				speedLevel  + "", scavengingLevel  + "", maxArmyLevel  + "", squadsLevel  + "",
				minionLevel + "", shielderLevel + "", arrowLevel + "",
				buildingSpeedLevel + "", maxFriendlyKnightsLevel + ""
			};

			return string.Join("#OVERMAPUPGRADES#", saveArray);
		}

		public static OvermapUpgrades Load(string save) {
			return new OvermapUpgrades(save);
		}
	}
	#endregion

	#region CLASS_SQUAD_INFO
	/// <summary>
	/// Binds a squad to a gamepad button and a color. It is saved as two fields joined by
	/// "#SQUADINFO#".
	/// </summary>
	public class SquadInfo {
		public Player.GamepadButton gamepadButton;
		public Color squadColor;

		public SquadInfo(Player.GamepadButton gamepadButton, Color squadColor) {
			this.gamepadButton = gamepadButton;
			this.squadColor    = squadColor;
		}

		public SquadInfo(string save) {
			string[] saveSplit = MyUtils.SplitString(save, "#SQUADINFO#");

			gamepadButton = MyUtils.GetEnumFromString<Player.GamepadButton>(saveSplit[0]);
			squadColor    = MyUtils.GetColorFromString(saveSplit[1]);

			// For each previous save version that GameHandler reports, a "0.02" entry replaces the
			// loaded color of the A squad with the color that UpgradeSquads assigns to A.
			foreach (string version in GameHandler.GetPreviousSaveVersions()) {
				switch (version) {
					case "0.02":
						// Fixing squad color value for green squad (wrong predefined colors)
						if (gamepadButton == Player.GamepadButton.A) {
							Debug.Log("0.02 - Fixing green squad color");
							squadColor = MyUtils.GetColor255(133f, 193f, 55f, 255f);
						}
					break;
				}
			}
		}

		/// <summary>
		/// A static form of Save, so it can be passed as a delegate to MyUtils.Save_List.
		/// </summary>
		public static string Save_Static(SquadInfo squadInfo) { return squadInfo.Save(); }
		public string Save() {
			string[] saveArray = new string[] { gamepadButton + "", MyUtils.GetStringFromColor(squadColor) };
			return string.Join("#SQUADINFO#", saveArray);
		}

		public static SquadInfo Load(string save) {
			return new SquadInfo(save);
		}
	}
	#endregion

	/// <summary>
	/// Field order is gold, upgrades, player, squads, combo, state, reinforcements flag, timer,
	/// buildings flag, ninja flag, main castle flag, mode. Load reads the same indexes, so new
	/// fields must be added at the end.
	/// </summary>
	public static string Save() {
		string[] saveArray = new string[] { 
			gold + "", overmapUpgrades.Save(), playerInfo.Save(), MyUtils.Save_List<SquadInfo>(playerSquadList, SquadInfo.Save_Static, "#SQUADINFOLIST#"), comboInfo.Save(),
			state + "", b_HasShownTutorial_Reinforcements ? "1" : "0", MyUtils.Save_Float(overmapTimer, 1000), b_HasShown_OvermapBuildings ? "1" : "0", b_NinjaEventAlreadySpawned ? "1" : "0",
			b_HasShown_MainCastleTaken ? "1" : "0",

			activeGameMode + ""
		};

		return string.Join("#GAMESTATE#", saveArray);
	}

	/// <summary>
	/// Has the same isInit guard as Init, so a session takes either Init or Load unless ResetInit
	/// runs in between. It does not run Init's per-mode setup; it restores the saved values
	/// instead.
	/// </summary>
	public static void Load(string save) {
		if (isInit) { return; }

		string[] saveSplit = MyUtils.SplitString(save, "#GAMESTATE#");



		isInit = true;
		InitConstantArrays();


		gold = int.Parse(saveSplit[0]);
	
		// Fields 0 to 5 are read without defaults, so a save must contain at least six fields.
		overmapUpgrades = OvermapUpgrades.Load(saveSplit[1]);

		playerInfo      = PlayerInfo.Load(saveSplit[2]);
		playerSquadList = MyUtils.Load_List<SquadInfo>(saveSplit[3], SquadInfo.Load, "#SQUADINFOLIST#");

		comboInfo       = ComboInfo.Load(saveSplit[4]);


		state = MyUtils.GetEnumFromString<State>(saveSplit[5]);

		// Before each of fields 6 to 11 is read, StringArrPushIfIndex is called with a default:
		// "0" for the flags and the timer.
		MyUtils.StringArrPushIfIndex(6, ref saveSplit, "0");
		b_HasShownTutorial_Reinforcements = saveSplit[6] == "1" ? true : false;

		MyUtils.StringArrPushIfIndex(7, ref saveSplit, "0");
		overmapTimer = MyUtils.Load_Float(saveSplit[7], 1000);

		MyUtils.StringArrPushIfIndex(8, ref saveSplit, "0");
		b_HasShown_OvermapBuildings = saveSplit[8] == "1" ? true : false;

		MyUtils.StringArrPushIfIndex(9, ref saveSplit, "0");
		b_NinjaEventAlreadySpawned = saveSplit[9] == "1" ? true : false;

		MyUtils.StringArrPushIfIndex(10, ref saveSplit, "0");
		b_HasShown_MainCastleTaken = saveSplit[10] == "1" ? true : false;

		// Given "Campaign" as its default, a save whose text ends before the mode field loads in
		// Campaign mode.
		MyUtils.StringArrPushIfIndex(11, ref saveSplit, "Campaign");
		activeGameMode = MyUtils.GetEnumFromString<GameMode>(saveSplit[11]);
	}
}
