/*
 * Keeps a static table of integer counters, one per Type member, and feeds some of them to Steam
 * achievements, stats and leaderboards. Init or Load must run before any other call, because every
 * method indexes the dictionary directly. Counters grow through the params AddStats, which also
 * checks achievement thresholds, or through the amount overload, which checks nothing; record
 * values go through ReplaceStatsIfBetter. Save writes the table as one delimited string, and Load
 * reads it back, zero-fills any members it lacks and re-uploads the three leaderboard records.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class GameState_Stats {

	public enum Type {
		PlayerUnitsKilled,
		UnitsKilled,
		UnitsLost,
		UnitsStunned,
		Deaths,
		ConvoyRaided,
		CastleRaided,
		VillageRaided,
		OutpostRaided,
		RoamerRaided,
		ConvoyDefended,
		CastleDefended,
		VillageDefended,
		OutpostDefended,
		RoamerDefended,
		PlayerKnightsKilled,
		KnightKilled,
		FriendlyKnightKilled,
		KnightDefeated,
		ComboKills,
		ComboUsedCount,
		Combo_Spike,
		Combo_Whirlwind,
		Combo_Healing,
		Combo_Refresh,
		Combo_Flurry,
		Combo_Bolt,
		Combo_Inspire,
		Combo_Shield,
		Combo_Earthshatter,
		Combo_SuperSelf,
		Combo_SuperSlash,
		RegionTaken,
		RegionLost,
		GrassBattle,
		GrassBattleWon,
		GrassBattleLost,
		DesertBattle,
		DesertBattleWon,
		DesertBattleLost,
		VolcanoBattle,
		VolcanoBattleWon,
		VolcanoBattleLost,
		BattleWon,
		BattleLost,
		BuiltOvermapBuilding,
		BuiltOvermapBuilding_Trebuchet,
		BuiltOvermapBuilding_Mine,
		BuiltOvermapBuilding_Safehouse,
		GoldGained,
		GoldSpent,
		TrebuchetBattleUnitDamage,
		TrebuchetBattleUnitKills,
		TrebuchetBattleBuildingDamage,
		TrebuchetBattleBuildingKills,
		TrebuchetOvermapKills,
		BestKillCountWithSingleCombo,
		MostGoldAtOnce,
		BiggestBattleFriendlies,
		BiggestBattleEnemies,
		BiggestBattleTotal,
		MostKillsInSingleBattle,
		MostCombosInSingleBattle,
		MostGoldInSingleBattle,
		MostExperienceInSingleBattle,
		MostKillsWithoutTakingDamage
	}

	/// <summary>
	/// Null until Init or Load runs; afterwards it holds an entry for every Type member.
	/// </summary>
	private static Dictionary<Type, int> stats;

	public static int GetStats(Type type) {
		// Every key exists after Init or Load, so this indexer only fails when neither has run and
		// the table is null.
		return stats[type];
	}

	public static void Init() {
		stats = new Dictionary<Type, int>();
		// Seeding each member with zero lets later ++ and += calls assume the key is present.
		foreach (Type type in Enum.GetValues(typeof(Type))) {
			stats[type] = 0;
		}
	}

	/// <summary>
	/// Each argument is counted in order, so a repeated type counts twice: AddStats(X, X) adds 2.
	/// The thresholds use &gt;=, so the achievement call repeats on every increment past them; the
	/// fifth and sixth CastleRaided both call TryAchievement.
	/// </summary>
	public static void AddStats(params Type[] types) {
		foreach(Type type in types) {
			stats[type]++;
			switch (type) {
				case Type.CastleRaided:
					if (stats[type] >= 5) {
						Steamworks_Stats.TryAchievement("take5castles");
					}
					break;
				case Type.VillageRaided:
					if (stats[type] >= 10) {
						Steamworks_Stats.TryAchievement("raid10villages");
					}
					break;
				case Type.KnightDefeated:
					if (stats[type] >= 10) {
						Steamworks_Stats.TryAchievement("defeat10knights");
					}
					break;
				case Type.ConvoyRaided:
					if (stats[type] >= 10) {
						Steamworks_Stats.TryAchievement("raid10Convoys");
					}
					break;
				case Type.RoamerRaided:
					if (stats[type] >= 10) {
						Steamworks_Stats.TryAchievement("defeat10Roamers");
					}
					break;
				case Type.ConvoyDefended:
					// No threshold here, so the achievement call happens on the first defended
					// convoy.
					Steamworks_Stats.TryAchievement("defendConvoy");
					break;
				case Type.BuiltOvermapBuilding:
					if (stats[type] >= 6) {
						Steamworks_Stats.TryAchievement("build6OvermapBuildings");
					}
					break;
				case Type.UnitsStunned:
					if (stats[type] >= 50) {
						Steamworks_Stats.TryAchievement("stun50Units");
					}
					break;
				case Type.Combo_Spike:
				case Type.Combo_Whirlwind:
				case Type.Combo_Healing:
				case Type.Combo_Refresh:
				case Type.Combo_Flurry:
				case Type.Combo_Bolt:
				case Type.Combo_Inspire:
				case Type.Combo_Shield:
				case Type.Combo_Earthshatter:
				case Type.Combo_SuperSelf:
				case Type.Combo_SuperSlash:
					// The array lists all eleven combo members. The check passes only when each of
					// them is above zero, and since the current one was just incremented, only the
					// others can fail it.
					Type[] comboTypes = new Type[] {
						Type.Combo_Spike,
						Type.Combo_Whirlwind,
						Type.Combo_Healing,
						Type.Combo_Refresh,
						Type.Combo_Flurry,
						Type.Combo_Bolt,
						Type.Combo_Inspire,
						Type.Combo_Shield,
						Type.Combo_Earthshatter,
						Type.Combo_SuperSelf,
						Type.Combo_SuperSlash
					};
					bool usedAllComboOnce = true;
					foreach (Type t in comboTypes) {
						if (stats[t] <= 0) {
							usedAllComboOnce = false;
							break;
						}
					}
					if (usedAllComboOnce) {
						Steamworks_Stats.TryAchievement("useEveryComboOnce");
					}
					break;
				// These cases send an increment of one to the matching Steam stat, whatever the
				// local total is.
				case Type.PlayerUnitsKilled:
					Steamworks_Stats.TriggerStats(Steamworks_Stats.Stat.UnitKilled, 1);
					break;
				case Type.BattleWon:
					Steamworks_Stats.TriggerStats(Steamworks_Stats.Stat.BattleWon, 1);
					break;
				case Type.BattleLost:
					Steamworks_Stats.TriggerStats(Steamworks_Stats.Stat.BattleLost, 1);
					break;
				case Type.RegionTaken:
					Steamworks_Stats.TriggerStats(Steamworks_Stats.Stat.RegionTaken, 1);
					break;
				case Type.ComboUsedCount:
					Steamworks_Stats.TriggerStats(Steamworks_Stats.Stat.ComboUsed, 1);
					break;
			}
		}
	}

	/// <summary>
	/// Skips every achievement and Steam call; amount is added unchecked and may be negative.
	/// </summary>
	public static void AddStats(Type type, int amount) {
		stats[type] += amount;
	}

	/// <summary>
	/// Thresholds are tested against the incoming amount before it is compared, so a qualifying
	/// value triggers the call even when it doesn't beat the stored record.
	/// </summary>
	public static bool ReplaceStatsIfBetter(Type type, int amount) {
		if (type == Type.MostKillsInSingleBattle) {
			if (amount >= 100) {
				Steamworks_Stats.TryAchievement("kill100unitsSingleBattle");
			}
		}
		if (type == Type.MostKillsWithoutTakingDamage) {
			if (amount >= 50) {
				Steamworks_Stats.TryAchievement("kill50unitsNoDamage");
			}
		}
		if (type == Type.BestKillCountWithSingleCombo) {
			if (amount >= 15) {
				Steamworks_Stats.TryAchievement("kill15UnitsSingleCombo");
			}
		}
		if (type == Type.MostGoldAtOnce) {
			if (amount >= 5000) {
				Steamworks_Stats.TryAchievement("hold5000Gold");
			}
		}

		// Strictly greater only: with 40 stored, an amount of 40 leaves the record and returns
		// false.
		if (amount > stats[type]) {
			stats[type] = amount;
			return true;
		}
		return false;
	}

	/// <summary>
	/// Adds one to the environment total and one to its won or lost counter through the params
	/// overload; any other environment changes nothing.
	/// </summary>
	public static void AddStatsEnvironment(OvermapNode.Environment environment, bool playerWin) {
		switch (environment) {
			case OvermapNode.Environment.Grass:
				AddStats(GameState_Stats.Type.GrassBattle, playerWin ? GameState_Stats.Type.GrassBattleWon : GameState_Stats.Type.GrassBattleLost);
				break;
			case OvermapNode.Environment.Desert:
				AddStats(GameState_Stats.Type.DesertBattle, playerWin ? GameState_Stats.Type.DesertBattleWon : GameState_Stats.Type.DesertBattleLost);
				break;
			case OvermapNode.Environment.Volcano:
				AddStats(GameState_Stats.Type.VolcanoBattle, playerWin ? GameState_Stats.Type.VolcanoBattleWon : GameState_Stats.Type.VolcanoBattleLost);
				break;
		}
	}

	public static void BattleOver() {
		// The three uploads are staggered at 0, 3 and 6 seconds, and the delayed lambdas read
		// stats when their timers fire, so changes made in between are uploaded.
		Steamworks_Stats.UploadLeaderboardScores(Steamworks_Stats.Leaderboard.MostKillsWithoutTakingDamage, stats[GameState_Stats.Type.MostKillsWithoutTakingDamage]);
		FunctionTimer.NewTimer(() => {
			Steamworks_Stats.UploadLeaderboardScores(Steamworks_Stats.Leaderboard.MostKillsSingleBattle, stats[Type.MostKillsInSingleBattle]);
		}, 3f);
		FunctionTimer.NewTimer(() => {
			Steamworks_Stats.UploadLeaderboardScores(Steamworks_Stats.Leaderboard.MostKillsSingleCombo, stats[Type.BestKillCountWithSingleCombo]);
		}, 6f);
	}

	public static string Save() {
		string[] saveArray = {
			"" + MyUtils.Save_Dictionary<GameState_Stats.Type, int>(stats, (GameState_Stats.Type t) => "" + t, (int _i) => "" + _i, ":", "#DIC#"),
		};
		// With a single element, Join returns it without a separator, and Load's split then yields
		// that one string.
		return string.Join("#GAMESTATESTATS#", saveArray);
	}

	public static void Load(string save) {
		string[] loadArray = MyUtils.SplitString(save, "#GAMESTATESTATS#");
		// Replaces the whole table with the parsed one instead of merging into the current counts.
		stats = MyUtils.Load_Dictionary<GameState_Stats.Type, int>(loadArray[0], MyUtils.GetEnumFromString<GameState_Stats.Type>, MyUtils.Parse_Int, ":", "#DIC#");

		// A save string lacking some members would otherwise leave missing keys for GetStats and
		// AddStats; each one is logged and set to zero.
		foreach (Type type in Enum.GetValues(typeof(Type))) {
			if (!stats.ContainsKey(type)) {
				Debug.Log("Stats dic doesn't contain key: "+ type);
				stats[type] = 0;
			}
		}

		// Same staggered leaderboard uploads as BattleOver, now using the loaded values.
		Steamworks_Stats.UploadLeaderboardScores(Steamworks_Stats.Leaderboard.MostKillsWithoutTakingDamage, stats[GameState_Stats.Type.MostKillsWithoutTakingDamage]);
		FunctionTimer.NewTimer(() => {
			Steamworks_Stats.UploadLeaderboardScores(Steamworks_Stats.Leaderboard.MostKillsSingleBattle, stats[Type.MostKillsInSingleBattle]);
		}, 3f);
		FunctionTimer.NewTimer(() => {
			Steamworks_Stats.UploadLeaderboardScores(Steamworks_Stats.Leaderboard.MostKillsSingleCombo, stats[Type.BestKillCountWithSingleCombo]);
		}, 6f);
	}
}
