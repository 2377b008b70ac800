/*
 * Runs the campaign battle rules. Event_Callback receives game events and updates kill stats,
 * incoming reinforcements, objective arrows and reinforcement messages. After deaths, captures and
 * destroyed buildings it calls TestMapOver, which checks each side for defeat using rules that
 * depend on the overmap node type. Every ending follows the same sequence: write survivor counts
 * back to both armies, compute and show MapResults, disable controls, call BattleOver, then
 * MapOver to award achievements and flush stats. All state is static and shared through
 * GameHandler.overmapNode, GameHandler.mapArmiesFighting, the Unit and Hero lists, and MapResults.
 */
using UnityEngine;
using System;
using myNameSpace;

/// <summary>
/// The lifecycle methods are empty. All behaviour is driven from Event_Callback and the static
/// Retreat.
/// </summary>
public class GameHandlerLogic_Campaign : IGameHandlerLogic {
	
	public GameHandlerLogic_Campaign() {
	}

	public void Awake_Before() {
	}

	public void Awake() {
	}

	public void Start() {
	}
	
	public void Update() {
	}

	/// <summary>
	/// What obj holds depends on the trigger. For UnitDied_ByHero it must be an object array with
	/// the killing Hero at index 1. For Overmap_RoamerReinforcedNode it must be the Overmap_Roamer
	/// itself. Any other shape makes the casts throw.
	/// </summary>
	public void Event_Callback(Event_Trigger trigger, System.Object obj) {
		OvermapNode overmapNode = GameHandler.overmapNode;
		switch (trigger) {
		case Event_Trigger.UnitDied_ByPlayer:
			MapResults.Trigger(MapResults.Type.PlayerKill);
			GameState_Stats.AddStats(GameState_Stats.Type.PlayerUnitsKilled);
			break;
		case Event_Trigger.CapturePointTaken:
			switch (overmapNode.type) {
			case OvermapNode.Type.Village:
			case OvermapNode.Type.Outpost:
				// The flag becomes true as soon as any capture point is on the same side as the
				// node. Reinforcements are cancelled only while it stays false. For example, on a
				// friendly village whose two capture points are both enemy, the loop finds no
				// match, the flag stays false, and CancelIncomingReinforcements runs. With no
				// capture points at all the same happens.
				bool cancelReinforcements = false;
				foreach (CapturePoint c in CapturePoint.instanceList) {
					if (c.IsEnemy() == overmapNode.IsEnemy()) {
						cancelReinforcements = true;
						break;
					}
				}
				if (!cancelReinforcements) {
					overmapNode.CancelIncomingReinforcements();
				}
				break;
			default:
				break;
			}
			// Runs after every capture, whatever the node type, because Village and Outpost
			// victories also require the losing side to hold no capture point.
			TestMapOver();
			break;
		case Event_Trigger.UnitDied:
		case Event_Trigger.Hero_Died:
			TestMapOver();
			Window_Info.RefreshReinforcementAmount();
			// All "LastEnemiesAlive" arrows are removed on each death before any are spawned
			// again. Without this, every further death would add a second arrow to each survivor.
			Window_ObjectiveArrow.RemoveArrows("LastEnemiesAlive");
			// The count includes null or dead entries, which the loop then skips. Enemy heroes get
			// arrows whenever this threshold is met, however many heroes remain.
			if (Unit.enemyList.Count <= 5) {
				foreach (Unit unit in Unit.enemyList) {
					if (unit == null || unit.IsDead()) continue;
					// Each pair of lambdas captures its own unit. The first returns the unit's
					// position, or Vector3.zero once it is gone. The second reports whether the
					// unit is null or dead.
					Unit tmpUnit = unit;
					Window_ObjectiveArrow.SpawnArrow(() => {
						if (tmpUnit == null || tmpUnit.IsDead()) {
							return Vector3.zero;
						} else {
							return tmpUnit.GetPosition();
						}
					}, () => {
						if (tmpUnit == null || tmpUnit.IsDead()) {
							return true;
						} else {
							return false;
						}
					}, "LastEnemiesAlive");
				}
				foreach (Hero hero in Hero.instanceList) {
					if (hero == null || hero.IsDead() || !hero.IsEnemy()) continue;
					Hero tmpHero = hero;
					Window_ObjectiveArrow.SpawnArrow(() => {
						if (tmpHero == null || tmpHero.IsDead()) {
							return Vector3.zero;
						} else {
							return tmpHero.GetPosition();
						}
					}, () => {
						if (tmpHero == null || tmpHero.IsDead()) {
							return true;
						} else {
							return false;
						}
					}, "LastEnemiesAlive");
				}
			}
			break;
		case Event_Trigger.UnitDied_ByHero:
			// The killer is read from index 1 of the payload array. A shorter array or a non-Hero
			// at that index throws here.
			Hero killer = (Hero)((object[])obj)[1];
			killer.AddKill();
			break;
		case Event_Trigger.Building_DamagedToDeath:
			TestMapOver();
			break;
		case Event_Trigger.Map_Time_Over:
			Debug.Log("time limit over!");
			break;
		case Event_Trigger.Time_Tick_10:
			break;
		case Event_Trigger.Overmap_RoamerReinforcedNode:
			Overmap_Roamer roamer = (Overmap_Roamer)obj;
			OvermapNode roamingReinforceNode = roamer.GetReinforceNode();
			// Roamers reinforcing some other node are ignored. Only the node being fought on
			// changes the battle.
			if (roamingReinforceNode == overmapNode) {
				// Whether the roamer joins the defenders or the attackers only changes the debug
				// text. The on-screen message depends solely on the roamer's side, with the third
				// argument true for enemy reinforcements.
				if (roamer.IsEnemy() == roamingReinforceNode.IsEnemy()) {
					// Reinforced defender
					int reinforceUnits = roamer.GetArmy().soldierAmount;
					Debug.Log(reinforceUnits + " units added to defenders!");

					if (roamer.IsEnemy()) {
						Window_Info.SetMessageText(Localization.GetString(Localization.Key.EnemiesReinforcedWith, reinforceUnits + ""), false, true);
					} else {
						Window_Info.SetMessageText(Localization.GetString(Localization.Key.FriendliesReinforcedWith, reinforceUnits + ""), false, false);
					}
				} else {
					// Reinforced attacker
					int reinforceUnits = roamer.GetArmy().soldierAmount;
					Debug.Log(reinforceUnits + " units added to attackers!");

					if (roamer.IsEnemy()) {
						Window_Info.SetMessageText(Localization.GetString(Localization.Key.EnemiesReinforcedWith, reinforceUnits + ""), false, true);
					} else {
						Window_Info.SetMessageText(Localization.GetString(Localization.Key.FriendliesReinforcedWith, reinforceUnits + ""), false, false);
					}
				}
				// After soldiers are added, squads are refreshed and the unit cap is recalculated
				// for the headquarters of the roamer's side, so the new soldiers can be fielded.
				Headquarters.RefreshSquadUnits();
				Headquarters.GetHeadquarters(roamer.IsEnemy()).ReCalculateUnitsMax();
				Window_Info.RefreshReinforcementAmount();
			}
			break;
		case Event_Trigger.Overmap_HeroReinforcedNode:
			break;
		}
	}


	/// <summary>
	/// Tests the enemy side (true) first, then the friendly side (false). In each pass "enemy"
	/// names the side under test, which has lost if both its army and its on-map forces are gone. A
	/// pass is skipped once MapResults.IsMapOver returns true.
	/// </summary>
	private static void TestMapOver() {
		OvermapNode overmapNode = GameHandler.overmapNode;
		MapArmiesFighting mapArmiesFighting = GameHandler.mapArmiesFighting;

		bool[] sideToTest = new bool[] { true, false };
		foreach (bool side in sideToTest) {
			if (MapResults.IsMapOver()) {
				break;
			}

			// With side = true, otherSide is false, so sideWin and friendlyWin are true.
			// friendlyWin is written before any check, so it holds the tested side's value when a
			// result is shown, and stays false after a second pass that ends nothing.
			bool otherSide = !side;
			bool sideWin = !otherSide;
			MapResults.friendlyWin = !(otherSide);


			// Depleted means no soldiers are left in the army's reserve, as opposed to the units
			// alive on the map checked below.
			bool enemyHasNoSoldiers = GameHandler.mapArmiesFighting.IsArmyDepleted(side);
			bool enemyHasNoUnits;
			if (side) {
				enemyHasNoUnits = Unit.enemyList.Count <= 0;
			}
			else {
				enemyHasNoUnits = Unit.friendlyList.Count <= 0;
			}
			// The on-map side is gone only when its unit list is empty and all of its heroes are
			// dead.
			enemyHasNoUnits = enemyHasNoUnits && Hero.AreAllHeroesDead(side);

			// Decides whether the tested side is the node's defender. A beaten defender means the
			// node falls. A beaten attacker means the attack failed.
			bool hasOvermapUnitDefended = overmapNode.IsDefending(side);

			switch (overmapNode.type) {
			case OvermapNode.Type.Village:
				if (hasOvermapUnitDefended) {
					if (enemyHasNoSoldiers && enemyHasNoUnits) {
						// Player / Enemies victory
						bool noCapturePointRemains = true;
						foreach (CapturePoint c in CapturePoint.instanceList) {
							if (c.IsEnemy() == side) {
								noCapturePointRemains = false;
								break;
							}
						}
						
						if (noCapturePointRemains) {
							Debug.Log("Map Win!");
							ReplenishArmyWithLivingSoldiers();
							
							// Selects which stats are recorded. Only the branch logged as a player
							// win collects the node's gold, removing it from the node and
							// crediting it to both the player's gold and the results screen.
							if (overmapNode.IsAttacking()) {
								Debug.Log("Player won Village attack");
								GameState_Stats.AddStats(GameState_Stats.Type.BattleWon);
								GameState_Stats.AddStatsEnvironment(overmapNode.environment, true);
								GameState_Stats.AddStats(GameState_Stats.Type.VillageRaided);
								int scavengedGold = overmapNode.GetAndRemoveGoldAmount();
								GameState.AddGold(scavengedGold);
								MapResults.AddGoldScavengedAmount(scavengedGold);
							} else {
								Debug.Log("Enemies won Village attack");
								GameState_Stats.AddStats(GameState_Stats.Type.BattleLost);
								GameState_Stats.AddStatsEnvironment(overmapNode.environment, false);
							}

							// Both MapResults calculations run before ShowResults in every ending.
							// Controls are then disabled and the battle is closed before the node
							// changes and MapOver runs.
							MapResults.CalculateGoldScavengedPerKill();
							MapResults.CalculatePlayerExperience();

							MapResults.ShowResults();

							GameHandler.activeControls = false;
							mapArmiesFighting.BattleOver();
							overmapNode.NodeRaided();

							MapOver();
						}
					}
				} else {
					if (enemyHasNoUnits && enemyHasNoSoldiers) {
						if (overmapNode.IsAttacking()) {
							Debug.Log("Player lost Village attack");
							GameState_Stats.AddStats(GameState_Stats.Type.BattleLost);
							GameState_Stats.AddStatsEnvironment(overmapNode.environment, false);
						} else {
							Debug.Log("Enemies lost Village attack");
							GameState_Stats.AddStats(GameState_Stats.Type.BattleWon);
							GameState_Stats.AddStatsEnvironment(overmapNode.environment, true);
							GameState_Stats.AddStats(GameState_Stats.Type.VillageDefended);
						}
						// A beaten attacker ends through FailedAttack, which cancels all incoming
						// reinforcements instead of marking the node raided.
						FailedAttack();
					}
				}
				break;
			case OvermapNode.Type.Outpost:
				if (hasOvermapUnitDefended) {
					if (enemyHasNoSoldiers && enemyHasNoUnits) {
						bool noCapturePointRemains = true;
						foreach (CapturePoint c in CapturePoint.instanceList) {
							if (c.IsEnemy() == side) {
								noCapturePointRemains = false;
								break;
							}
						}

						if (noCapturePointRemains) {
							Debug.Log("Map Win!");
							ReplenishArmyWithLivingSoldiers();

							if (overmapNode.IsAttacking()) {
								Debug.Log("Player won Outpost attack");
								GameState_Stats.AddStats(GameState_Stats.Type.BattleWon);
								GameState_Stats.AddStatsEnvironment(overmapNode.environment, true);
								GameState_Stats.AddStats(GameState_Stats.Type.OutpostRaided);
								int scavengedGold = overmapNode.GetAndRemoveGoldAmount();
								GameState.AddGold(scavengedGold);
								MapResults.AddGoldScavengedAmount(scavengedGold);
							} else {
								Debug.Log("Enemies won Outpost attack");
								GameState_Stats.AddStats(GameState_Stats.Type.BattleLost);
								GameState_Stats.AddStatsEnvironment(overmapNode.environment, false);
							}

							MapResults.CalculateGoldScavengedPerKill();
							MapResults.CalculatePlayerExperience();

							MapResults.ShowResults();

							GameHandler.activeControls = false;
							mapArmiesFighting.BattleOver();
							overmapNode.NodeRaided();

							MapOver();
						}
					}
				} else {
					if (enemyHasNoUnits && enemyHasNoSoldiers) {
						if (overmapNode.IsAttacking()) {
							Debug.Log("Player lost Outpost attack");
							GameState_Stats.AddStats(GameState_Stats.Type.BattleLost);
							GameState_Stats.AddStatsEnvironment(overmapNode.environment, false);
						} else {
							Debug.Log("Enemies lost Outpost attack");
							GameState_Stats.AddStats(GameState_Stats.Type.BattleWon);
							GameState_Stats.AddStatsEnvironment(overmapNode.environment, true);
							GameState_Stats.AddStats(GameState_Stats.Type.OutpostDefended);
						}
						FailedAttack();
					}
				}
				break;
			// Castles use no capture point check. A beaten defender ends the map only once
			// GameState_CastleSiege reports the siege over, so an earlier wipe leaves the battle
			// running.
			case OvermapNode.Type.Castle:
				if (enemyHasNoUnits && enemyHasNoSoldiers) {
					if (hasOvermapUnitDefended) {
						// Defender
						if (GameState_CastleSiege.IsSiegeOver()) {
							Debug.Log("Castle siege end!");
							ReplenishArmyWithLivingSoldiers();

							// The gold is removed from the node on both outcomes but credited to
							// the player only in the attacking branch.
							int scavengedGold = overmapNode.GetAndRemoveGoldAmount();

							if (overmapNode.IsAttacking()) {
								Debug.Log("Player won Castle attack");
								GameState_Stats.AddStats(GameState_Stats.Type.BattleWon);
								GameState_Stats.AddStatsEnvironment(overmapNode.environment, true);
								GameState_Stats.AddStats(GameState_Stats.Type.CastleRaided);
								GameState_Stats.AddStats(GameState_Stats.Type.RegionTaken);
								GameState.AddGold(scavengedGold);
								MapResults.AddGoldScavengedAmount(scavengedGold);

								// The achievement is only tried on the Large map for one specific
								// region entry.
								if (Overmap.map == Overmap.Map.Large && overmapNode.region == Overmap.regionList[18]) {
									Steamworks_Stats.TryAchievement("defeatMainCastle");
								}
							} else {
								Debug.Log("Enemies won Castle attack");
								GameState_Stats.AddStats(GameState_Stats.Type.BattleLost);
								GameState_Stats.AddStatsEnvironment(overmapNode.environment, false);
							}

							MapResults.CalculateGoldScavengedPerKill();
							MapResults.CalculatePlayerExperience();

							MapResults.ShowResults();

							GameHandler.activeControls = false;
							mapArmiesFighting.BattleOver();
							overmapNode.NodeRaided();
							MapOver();
						}
					} else {
						// Attacker
						if (overmapNode.IsAttacking()) {
							Debug.Log("Player lost Castle attack");
							GameState_Stats.AddStats(GameState_Stats.Type.BattleLost);
							GameState_Stats.AddStatsEnvironment(overmapNode.environment, false);
						} else {
							Debug.Log("Enemies lost Castle attack");
							GameState_Stats.AddStats(GameState_Stats.Type.BattleWon);
							GameState_Stats.AddStatsEnvironment(overmapNode.environment, true);
							GameState_Stats.AddStats(GameState_Stats.Type.CastleDefended);
						}

						ReplenishArmyWithLivingSoldiers();

						MapResults.CalculateGoldScavengedPerKill();
						MapResults.CalculatePlayerExperience();

						MapResults.ShowResults();

						GameHandler.activeControls = false;
						mapArmiesFighting.BattleOver();

						MapOver();
					}
				}
				break;
			// Wilderness has no defender distinction. sideWin, which equals side, picks the stats,
			// so wiping the enemy side counts as a player win.
			case OvermapNode.Type.Wilderness:
				if (enemyHasNoUnits && enemyHasNoSoldiers) {
					Debug.Log("Wilderness end!");
					if (sideWin) {
						Debug.Log("Player won Wilderness");
						GameState_Stats.AddStats(GameState_Stats.Type.BattleWon);
						GameState_Stats.AddStatsEnvironment(overmapNode.environment, true);
					} else {
						Debug.Log("Enemies won Wilderness");
						GameState_Stats.AddStats(GameState_Stats.Type.BattleLost);
						GameState_Stats.AddStatsEnvironment(overmapNode.environment, false);
					}

					ReplenishArmyWithLivingSoldiers();

					MapResults.CalculateGoldScavengedPerKill();
					MapResults.CalculatePlayerExperience();

					MapResults.ShowResults();

					GameHandler.activeControls = false;
					mapArmiesFighting.BattleOver();
					overmapNode.NodeRaided();

					MapOver();
				}
				break;
			case OvermapNode.Type.Convoy:
				if (enemyHasNoUnits && enemyHasNoSoldiers) {
					if (hasOvermapUnitDefended) {
						// A beaten convoy defender ends the map only once
						// Building_Convoy.AllConvoysDead is true.
						if (Building_Convoy.AllConvoysDead()) {
							ReplenishArmyWithLivingSoldiers();

							// Throws if the node's overmap unit is not an Overmap_Convoy. The gold
							// comes from the convoy, not from the node.
							Overmap_Convoy overmap_Convoy = (Overmap_Convoy)overmapNode.overmapUnit;
							if (overmapNode.IsAttacking()) {
								Debug.Log("Player won Convoy attack");

								GameState.AddGold(overmap_Convoy.goldAmount);
								MapResults.AddGoldScavengedAmount(overmap_Convoy.goldAmount);
								GameState_Stats.AddStats(GameState_Stats.Type.ConvoyRaided);

								GameState_Stats.AddStats(GameState_Stats.Type.BattleWon);
								GameState_Stats.AddStatsEnvironment(overmapNode.environment, true);
							} else {
								Debug.Log("Enemies won Convoy attack");
								GameState_Stats.AddStats(GameState_Stats.Type.BattleLost);
								GameState_Stats.AddStatsEnvironment(overmapNode.environment, false);
							}

							MapResults.CalculateGoldScavengedPerKill();
							MapResults.CalculatePlayerExperience();

							MapResults.ShowResults();

							GameHandler.activeControls = false;
							mapArmiesFighting.BattleOver();
							overmapNode.NodeRaided();

							MapOver();
						}
					} else {
						// Unlike the other attacker defeats, this path still calls NodeRaided.
						if (overmapNode.IsAttacking()) {
							Debug.Log("Player lost Convoy attack");
							GameState_Stats.AddStats(GameState_Stats.Type.BattleLost);
							GameState_Stats.AddStatsEnvironment(overmapNode.environment, false);
						} else {
							Debug.Log("Enemies lost Convoy attack");
							GameState_Stats.AddStats(GameState_Stats.Type.BattleWon);
							GameState_Stats.AddStatsEnvironment(overmapNode.environment, true);
							GameState_Stats.AddStats(GameState_Stats.Type.ConvoyDefended);
						}

						ReplenishArmyWithLivingSoldiers();

						MapResults.CalculateGoldScavengedPerKill();
						MapResults.CalculatePlayerExperience();

						MapResults.ShowResults();

						GameHandler.activeControls = false;
						mapArmiesFighting.BattleOver();
						overmapNode.NodeRaided();

						MapOver();
					}
				}
				break;
			}
		}
	}

	/// <summary>
	/// Survivors are counted from the unit lists only, so heroes are not included. With 12 friendly
	/// and 0 enemy units left, MapResults records 12/0 and each army's soldier amount is
	/// replenished from those counts. Every ending calls this before the results are calculated.
	/// </summary>
	private static void ReplenishArmyWithLivingSoldiers() {
		Window_Info.PrintCasualties();
		Debug.Log("Living friendlies: " + Unit.friendlyList.Count + " \t Living Enemies: " + Unit.enemyList.Count);
		MapResults.SetupLivingAmounts(Unit.friendlyList.Count, Unit.enemyList.Count);
		GameHandler.mapArmiesFighting.GetArmyPlayer().ReplenishSoldierAmount(Unit.friendlyList.Count);
		GameHandler.mapArmiesFighting.GetArmyEnemy().ReplenishSoldierAmount(Unit.enemyList.Count);
	}

	/// <summary>
	/// Shared final step of every ending. It cancels an active SuperSelf combo and pending Twitch
	/// timers, then counts heroes by side for the achievements. friendlyWin here is the value set
	/// by the TestMapOver pass that ended the map. Stats are closed and sent last.
	/// </summary>
	private static void MapOver() {
		MapArmiesFighting mapArmiesFighting = GameHandler.mapArmiesFighting;
		if (Combo_SuperSelf.IsActive()) {
			Combo_SuperSelf.Cancel();
		}
		GameHandler_Twitch.Twitch_StopPendingTimers();

		int enemyHeroes = 0;
		int friendlyHeroes = 0;
		foreach (Overmap_Hero overmapHero in mapArmiesFighting.GetHeroesInBattle()) {
			if (overmapHero.IsEnemy()) {
				enemyHeroes++;
			} else {
				friendlyHeroes++;
			}
		}
		// Four or more friendly heroes qualify whether the battle was won or lost. The enemy-hero
		// achievement also requires a friendly win.
		if (friendlyHeroes >= 4) {
			Steamworks_Stats.TryAchievement("fightAlongside4FriendlyKnights");
		}
		if (MapResults.friendlyWin && enemyHeroes >= 4) {
			Steamworks_Stats.TryAchievement("winVersus4Knights");
		}

		GameState_Stats.BattleOver();
		Steamworks_Stats.SendAllStats();
	}

	/// <summary>
	/// The player army is depleted first, so once the friendly units and living friendly heroes are
	/// killed, the friendly side meets both defeat conditions TestMapOver checks. Heroes already
	/// dead or on the enemy side are skipped.
	/// </summary>
	public static void Retreat() {
		GameHandler.mapArmiesFighting.GetArmyPlayer().Deplete();
		foreach (Unit unit in Unit.friendlyList) {
			unit.Suicide();
		}
		foreach (Hero hero in Hero.instanceList) {
			if (hero.IsDead()) continue;
			if (hero.IsEnemy()) continue;
			hero.Suicide();
		}
	}

	/// <summary>
	/// Ending for a beaten Village or Outpost attacker. It follows the common result sequence but
	/// cancels all incoming reinforcements to the node rather than marking it raided.
	/// </summary>
	private static void FailedAttack() {
		OvermapNode overmapNode = GameHandler.overmapNode;
		MapArmiesFighting mapArmiesFighting = GameHandler.mapArmiesFighting;

		Debug.Log("Failed attack!");
		ReplenishArmyWithLivingSoldiers();

		MapResults.CalculateGoldScavengedPerKill();
		MapResults.CalculatePlayerExperience();

		MapResults.ShowResults();

		GameHandler.activeControls = false;
		mapArmiesFighting.BattleOver();
		overmapNode.CancelAllIncomingReinforcements();
		MapOver();
	}
}
