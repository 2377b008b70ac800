/*
 * Holds the setup data for one overmap node and turns it into one delimited string and back. The
 * data covers the node's type, map, environment, gold and soldier limits, timers, heroes, upgrade
 * costs and hero recruit ranges. Save joins the fields in a fixed order with a node-level
 * separator. Each nested struct first joins its own fields with a different separator, so
 * splitting the outer string never cuts inside a nested part. The string constructor reads the
 * parts back by the same indexes. Per-level values sit in slots named by level and are picked by
 * each struct's GetUpgradeLevel.
 */
using myNameSpace;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class OvermapNode_Info {

	public OvermapNode.Type type;
	public OvermapNode.NodeMap nodeMap;
	public OvermapNode.Environment environment;

	/*
     * There are two gold amounts
     *  One is the total space that is taken up
     *  The second one is what the player gets at the beginning of the battle
     */
	public int goldAmount;
	/// <summary>
	/// Paired with goldAmountMax, which holds the upper gold values for each upgrade level.
	/// </summary>
	public int goldAmountMin;
	public int armySoldierAmountMin;
	public bool isEnemy;
	public int maxRoamerAmount;

	// 0 = normal amount of gold, 1 = upgraded_1 amount of gold, 2 = upgraded_2 amount of gold
	public UpgradeInfoInt goldAmountMax;

	// 0 = normal soldier amount, 1 = upgraded_1 soldier amount, 2 = upgraded_2 soldier amount
	public UpgradeInfoInt armySoldierAmountMax;

	/// <summary>
	/// Per-level values, read through GetUpgradeLevel with the node's current level; the hideout
	/// fills only the _3 slots.
	/// </summary>
	public UpgradeInfoInt difficulty;
	public UpgradeInfoFloat goldGenerateTimerMax;
	public UpgradeInfoFloat soldierSpawnTimerMax;

	// The starting upgrade level
	public int presetUpgradeLevel;
	/// <summary>
	/// Hero presets per level; when a level's list is null or empty, GetUpgradeLevel returns _All
	/// instead.
	/// </summary>
	public UpgradeInfoHeroes nodeHeroes;

	/// <summary>
	/// Three costs indexed by the level being upgraded from, so level 1 yields the cost of going
	/// from 1 to 2.
	/// </summary>
	public UpgradeLevelCost upgradeLevelCost;

	public HeroRecruitInfoData heroRecruitInfoData;

	/// <summary>
	/// Leaves every field at its default; GetHideoutNodeInfo starts from this and then sets fields
	/// one by one.
	/// </summary>
	public OvermapNode_Info() {
	}

	public OvermapNode_Info(string save) {
		// Parts 0 to 15 must be present or indexing throws. Their order must match Save exactly,
		// since a swapped pair would load one field's text into another.
		string[] saveArr = MyUtils.SplitString(save, "#OVERMAPNODEINFO#");
		type = MyUtils.GetEnumFromString<OvermapNode.Type>(saveArr[0]);
		nodeMap = MyUtils.GetEnumFromString<OvermapNode.NodeMap>(saveArr[1]);
		goldAmount = int.Parse(saveArr[2]);
		goldAmountMin = int.Parse(saveArr[3]);
		armySoldierAmountMin = int.Parse(saveArr[4]);
		// Only the exact text "1" gives true; Save writes "1" or "0", and any other text loads as
		// false.
		isEnemy = saveArr[5] == "1";
		maxRoamerAmount = int.Parse(saveArr[6]);
		goldAmountMax = UpgradeInfoInt.Load(saveArr[7]);
		armySoldierAmountMax = UpgradeInfoInt.Load(saveArr[8]);
		difficulty = UpgradeInfoInt.Load(saveArr[9]);
		goldGenerateTimerMax = UpgradeInfoFloat.Load(saveArr[10]);
		soldierSpawnTimerMax = UpgradeInfoFloat.Load(saveArr[11]);
		presetUpgradeLevel = int.Parse(saveArr[12]);
		nodeHeroes = UpgradeInfoHeroes.Load(saveArr[13]);
		upgradeLevelCost = UpgradeLevelCost.Load(saveArr[14]);
		heroRecruitInfoData = HeroRecruitInfoData.Load(saveArr[15]);
		// Must run before saveArr[16] is read below. Save always writes environment as the
		// seventeenth part, so strings made by Save already have an index 16.
		MyUtils.StringArrPushIfIndex(16, ref saveArr, "Grass");  // Add for backwards compatibility
		environment = MyUtils.GetEnumFromString<OvermapNode.Environment>(saveArr[16]);
	}

	public string Save() {
		// This part order is the contract with the string constructor: index 0 is type and index
		// 16 is environment.
		string[] saveArr = {
			string.Empty + type,
			string.Empty + nodeMap,
			string.Empty + goldAmount,
			string.Empty + goldAmountMin,
			string.Empty + armySoldierAmountMin,
			(isEnemy ? "1" : "0"),
			string.Empty + maxRoamerAmount,
			goldAmountMax.Save(),
			armySoldierAmountMax.Save(),
			difficulty.Save(),
			goldGenerateTimerMax.Save(),
			soldierSpawnTimerMax.Save(),
			string.Empty + presetUpgradeLevel,
			nodeHeroes.Save(),
			upgradeLevelCost.Save(),
			heroRecruitInfoData.Save(),
			string.Empty + environment
		};
		return string.Join("#OVERMAPNODEINFO#", saveArr);
	}

	public static OvermapNode_Info Load(string save) {
		return new OvermapNode_Info(save);
	}

	/// <summary>
	/// Levels 0, 1 and 2 can still be raised and level 3 is the top. The default label shares case
	/// 0, so any other value, such as -1 or 7, also returns true.
	/// </summary>
	public static bool CanUpgradeLevel(int upgradeLevel) {
		switch (upgradeLevel) {
			default:
			case 0: return true;  // Normal
			case 1: return true;  // Upgraded_1
			case 2: return true;  // Upgraded_2
			case 3: return false; // Can never upgrade from Upgraded_2
		}
	}

	/// <summary>
	/// Builds the player's hideout node in code rather than from a save. It starts at upgrade level
	/// 3, so only the _3 slots are set, and GetUpgradeLevel(3) gives 100000 max gold, 50 soldiers,
	/// difficulty 4 and timers of 1.5 and 0.3. Fields not set here keep their defaults, so
	/// upgradeLevelCost and heroRecruitInfoData are all zeros and the hero lists for levels 0 to 2
	/// are null.
	/// </summary>
	public static OvermapNode_Info GetHideoutNodeInfo() {
		OvermapNode_Info nodeInfo = new OvermapNode_Info();
		nodeInfo.type = OvermapNode.Type.Hideout;
		nodeInfo.environment = OvermapNode.Environment.Grass;
		nodeInfo.goldAmount = 0;
		nodeInfo.goldAmountMin = 0;
		nodeInfo.armySoldierAmountMin = 0;
		nodeInfo.isEnemy = false;
		nodeInfo.goldAmountMax = new UpgradeInfoInt { _3 = 100000 };
		nodeInfo.armySoldierAmountMax = new UpgradeInfoInt { _3 = 50 };
		nodeInfo.difficulty = new UpgradeInfoInt { _3 = 4 };
		nodeInfo.goldGenerateTimerMax = new UpgradeInfoFloat { _3 = 1.5f };
		nodeInfo.soldierSpawnTimerMax = new UpgradeInfoFloat { _3 = 0.3f };
		nodeInfo.presetUpgradeLevel = 3;
		// Both _3 and _All are empty lists, so every level reads back the empty _All list: levels
		// 0 to 2 are null and level 3 is empty.
		nodeInfo.nodeHeroes = new UpgradeInfoHeroes {
			_3 = new List<Hero_Info.Preset_Hero>(),
			_All = new List<Hero_Info.Preset_Hero>(),
		};
		return nodeInfo;
	}

	/// <summary>
	/// Four values, one for each upgrade level from 0 to 3, saved as one string with their own
	/// separator.
	/// </summary>
	[System.Serializable]
	public struct UpgradeInfoInt {
		public int _0;
		public int _1;
		public int _2;
		public int _3;

		/// <summary>
		/// Needs at least four parts: fewer makes indexing throw, and non-numeric text makes
		/// int.Parse throw.
		/// </summary>
		public UpgradeInfoInt(string save) {
			string[] saveArr = MyUtils.SplitString(save, "#UPGRADEINFOINT#");
			_0 = int.Parse(saveArr[0]);
			_1 = int.Parse(saveArr[1]);
			_2 = int.Parse(saveArr[2]);
			_3 = int.Parse(saveArr[3]);
		}

		/// <summary>
		/// Maps a level to its slot. Default shares case 0, so an out-of-range level such as 5
		/// returns _0 instead of throwing.
		/// </summary>
		public int GetUpgradeLevel(int upgradeLevel) {
			switch (upgradeLevel) {
				default:
				case 0: return _0;
				case 1: return _1;
				case 2: return _2;
				case 3: return _3;
			}
		}

		public string Save() {
			string[] saveArr = {
				string.Empty + _0,
				string.Empty + _1,
				string.Empty + _2,
				string.Empty + _3
			};
			return string.Join("#UPGRADEINFOINT#", saveArr);
		}

		public static UpgradeInfoInt Load(string save) {
			return new UpgradeInfoInt(save);
		}

	}

	/// <summary>
	/// Float version of UpgradeInfoInt with the same four slots and lookup; its separator is
	/// different, so both can sit inside one node string.
	/// </summary>
	[System.Serializable]
	public struct UpgradeInfoFloat {
		public float _0;
		public float _1;
		public float _2;
		public float _3;

		public UpgradeInfoFloat(string save) {
			string[] saveArr = MyUtils.SplitString(save, "#UPGRADEINFOFLOAT#");
			_0 = float.Parse(saveArr[0]);
			_1 = float.Parse(saveArr[1]);
			_2 = float.Parse(saveArr[2]);
			_3 = float.Parse(saveArr[3]);
		}

		public float GetUpgradeLevel(int upgradeLevel) {
			switch (upgradeLevel) {
				default:
				case 0: return _0;
				case 1: return _1;
				case 2: return _2;
				case 3: return _3;
			}
		}

		public string Save() {
			string[] saveArr = {
				string.Empty + _0,
				string.Empty + _1,
				string.Empty + _2,
				string.Empty + _3
			};
			return string.Join("#UPGRADEINFOFLOAT#", saveArr);
		}

		public static UpgradeInfoFloat Load(string save) {
			return new UpgradeInfoFloat(save);
		}
	}

	/// <summary>
	/// Hero preset lists for each level, plus _All, a shared list that a level falls back to when
	/// its own list is null or empty.
	/// </summary>
	[System.Serializable]
	public struct UpgradeInfoHeroes {
		public List<Hero_Info.Preset_Hero> _0;
		public List<Hero_Info.Preset_Hero> _1;
		public List<Hero_Info.Preset_Hero> _2;
		public List<Hero_Info.Preset_Hero> _3;

		public List<Hero_Info.Preset_Hero> _All;

		public UpgradeInfoHeroes(string save) {
			string[] saveArr = MyUtils.SplitString(save, "#UPGRADEINFOHEROES#");
			_0 = MyUtils.Load_List(saveArr[0], s => MyUtils.GetEnumFromString<Hero_Info.Preset_Hero>(s), "#PRESETHEROLIST#");
			_1 = MyUtils.Load_List(saveArr[1], s => MyUtils.GetEnumFromString<Hero_Info.Preset_Hero>(s), "#PRESETHEROLIST#");
			_2 = MyUtils.Load_List(saveArr[2], s => MyUtils.GetEnumFromString<Hero_Info.Preset_Hero>(s), "#PRESETHEROLIST#");
			_3 = MyUtils.Load_List(saveArr[3], s => MyUtils.GetEnumFromString<Hero_Info.Preset_Hero>(s), "#PRESETHEROLIST#");
			// Runs before saveArr[4] is read; what it pushes at index 4 is the level-0 text, so
			// _All would then load the same heroes as _0.
			MyUtils.StringArrPushIfIndex(4, ref saveArr, saveArr[0]);  // Add for backwards compatibility
			_All = MyUtils.Load_List(saveArr[4], s => MyUtils.GetEnumFromString<Hero_Info.Preset_Hero>(s), "#PRESETHEROLIST#");
		}

		public List<Hero_Info.Preset_Hero> GetUpgradeLevel(int upgradeLevel) {
			switch (upgradeLevel) {
				default:
				// Example: with _0 = [] and _All = [a, b], level 0 returns [a, b]. The stored list
				// instance itself is returned, so changing it changes this struct's data.
				case 0: return _0 != null && _0.Count > 0 ? _0 : _All;
				case 1: return _1 != null && _1.Count > 0 ? _1 : _All;
				case 2: return _2 != null && _2.Count > 0 ? _2 : _All;
				case 3: return _3 != null && _3.Count > 0 ? _3 : _All;
			}
		}

		/// <summary>
		/// Writes five parts, the fifth being _All, so the constructor finds index 4 already
		/// present.
		/// </summary>
		public string Save() {
			string[] saveArr = {
				MyUtils.Save_List(_0, presetHero => string.Empty + presetHero, "#PRESETHEROLIST#"),
				MyUtils.Save_List(_1, presetHero => string.Empty + presetHero, "#PRESETHEROLIST#"),
				MyUtils.Save_List(_2, presetHero => string.Empty + presetHero, "#PRESETHEROLIST#"),
				MyUtils.Save_List(_3, presetHero => string.Empty + presetHero, "#PRESETHEROLIST#"),
				MyUtils.Save_List(_All, presetHero => string.Empty + presetHero, "#PRESETHEROLIST#")
			};
			return string.Join("#UPGRADEINFOHEROES#", saveArr);
		}

		public static UpgradeInfoHeroes Load(string save) {
			return new UpgradeInfoHeroes(save);
		}

	}

	/// <summary>
	/// Costs between adjacent levels; no slot exists for upgrading past level 3.
	/// </summary>
	[System.Serializable]
	public struct UpgradeLevelCost {
		public int _0_1; // The cost to upgrade from 0 to 1, the first cost
		public int _1_2; // The cost to upgrade from 1 to 2, the second cost
		public int _2_3; // The cost to upgrade from 2 to 3, the third cost

		public UpgradeLevelCost(string save) {
			string[] saveArr = MyUtils.SplitString(save, "#UPGRADELEVELCOST#");
			_0_1 = int.Parse(saveArr[0]);
			_1_2 = int.Parse(saveArr[1]);
			_2_3 = int.Parse(saveArr[2]);
		}

		/// <summary>
		/// Indexed by the current level: 0 gives _0_1, 1 gives _1_2 and 2 gives _2_3. Level 3 and
		/// any other value fall to default and return _0_1.
		/// </summary>
		public int GetUpgradeLevel(int upgradeLevel) {
			switch (upgradeLevel) {
				default:
				case 0: return _0_1;
				case 1: return _1_2;
				case 2: return _2_3;
			}
		}

		public string Save() {
			string[] saveArr = {
				string.Empty + _0_1,
				string.Empty + _1_2,
				string.Empty + _2_3
			};
			return string.Join("#UPGRADELEVELCOST#", saveArr);
		}

		public static UpgradeLevelCost Load(string save) {
			return new UpgradeLevelCost(save);
		}

	}

	/// <summary>
	/// Min and max pairs that bound recruited heroes, saved as sixteen parts in field order. The
	/// constructor reads them back by the same indexes and parses parts 12 and 13 as floats.
	/// </summary>
	[System.Serializable]
	public struct HeroRecruitInfoData {
		public int amountMin;
		public int amountMax;
		public int levelMin;
		public int levelMax;
		public int healthMin;
		public int healthMax;
		public int defenseMin;
		public int defenseMax;
		public int speedMin;
		public int speedMax;
		public int attackMin;
		public int attackMax;
		public float costModifierMin;
		public float costModifierMax;
		public int soldierAmountMin;
		public int soldierAmountMax;

		public HeroRecruitInfoData(string save) {
			string[] saveArr = MyUtils.SplitString(save, "#HERORECRUITINFODATA#");
			amountMin = int.Parse(saveArr[0]);
			amountMax = int.Parse(saveArr[1]);
			levelMin = int.Parse(saveArr[2]);
			levelMax = int.Parse(saveArr[3]);
			healthMin = int.Parse(saveArr[4]);
			healthMax = int.Parse(saveArr[5]);
			defenseMin = int.Parse(saveArr[6]);
			defenseMax = int.Parse(saveArr[7]);
			speedMin = int.Parse(saveArr[8]);
			speedMax = int.Parse(saveArr[9]);
			attackMin = int.Parse(saveArr[10]);
			attackMax = int.Parse(saveArr[11]);
			costModifierMin = float.Parse(saveArr[12]);
			costModifierMax = float.Parse(saveArr[13]);
			soldierAmountMin = int.Parse(saveArr[14]);
			soldierAmountMax = int.Parse(saveArr[15]);
		}

		public string Save() {
			string[] saveArr = {
				string.Empty + amountMin,
				string.Empty + amountMax,
				string.Empty + levelMin,
				string.Empty + levelMax,
				string.Empty + healthMin,
				string.Empty + healthMax,
				string.Empty + defenseMin,
				string.Empty + defenseMax,
				string.Empty + speedMin,
				string.Empty + speedMax,
				string.Empty + attackMin,
				string.Empty + attackMax,
				string.Empty + costModifierMin,
				string.Empty + costModifierMax,
				string.Empty + soldierAmountMin,
				string.Empty + soldierAmountMax
			};
			return string.Join("#HERORECRUITINFODATA#", saveArr);
		}

		public static HeroRecruitInfoData Load(string save) {
			return new HeroRecruitInfoData(save);
		}
	}
}
