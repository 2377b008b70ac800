/// <summary>
/// Holds a player's level (0 to 3) in each combo plus the unspent combo points, and supplies
/// per-combo data: effect values by level, upgrade cost, bar cost, display text and gamepad input
/// sequence. TryUpgrade is the spending path: it checks the cap and the cost, deducts points,
/// raises the level and reports achievements through Steamworks_Stats. Save writes the twelve
/// numbers joined by a separator, and the string constructor reads them back by the same positions,
/// passing the last three through StringArrPushIfIndex before parsing.
/// </summary>
public class ComboInfo {
	public int spike;
	public int whirlwind;
	public int healing;
	public int shield;
	public int flurry;
	public int inspire;
	public int earthshatter;
	public int refresh;
	public int bolt;
	public int superslash;
	public int superself;
	public int comboPoints;



	//// Init

	public ComboInfo() { }



	/// <summary>
	/// Fields are read by position, not by declaration order: superslash is index 7, comboPoints 8,
	/// then refresh, bolt and superself at 9 to 11, matching Save. Any non-numeric field makes
	/// int.Parse throw.
	/// </summary>
	public ComboInfo(string save) {
		string[] splitsave = MyUtils.SplitString(save, "#COMBOINFO#");

		spike               = int.Parse(splitsave[0]);
		whirlwind           = int.Parse(splitsave[1]);
		healing             = int.Parse(splitsave[2]);
		shield              = int.Parse(splitsave[3]);
		flurry              = int.Parse(splitsave[4]);
		inspire             = int.Parse(splitsave[5]);
		earthshatter        = int.Parse(splitsave[6]);
		superslash          = int.Parse(splitsave[7]);
		comboPoints         = int.Parse(splitsave[8]);
		// Added in v0.18
		MyUtils.StringArrPushIfIndex(9, ref splitsave, "0");
		refresh             = int.Parse(splitsave[9]);
		// Added in v0.22
		MyUtils.StringArrPushIfIndex(10, ref splitsave, "0");
		bolt                = int.Parse(splitsave[10]);
		// Added in v0.25
		MyUtils.StringArrPushIfIndex(11, ref splitsave, "0");
		superself           = int.Parse(splitsave[11]);
	}



	// Setup combos
	//

	public void SetupMaxLevel() {
		// Puts every combo at the cap of 3 that CanUpgrade checks and leaves no points to spend.
		comboPoints         = 0;
		spike               = 3;
		whirlwind           = 3;
		healing             = 3;
		shield              = 3;
		flurry              = 3;
		inspire             = 3;
		earthshatter        = 3;
		superslash          = 3;
		refresh             = 3;
		bolt                = 3;
		superself           = 3;
	}



	// Get combo stats

	public bool IsComboUnlocked(Player.Combo combo) {
		return GetLevel(combo) > 0;
	}

	/// <summary>
	/// Returns -1 for a combo not in the switch, so IsComboUnlocked is false for it.
	/// </summary>
	public int GetLevel(Player.Combo combo) {
		switch (combo) {
			case Player.Combo.Spike:     return spike;
			case Player.Combo.Whirlwind: return whirlwind;
			case Player.Combo.Healing:   return healing;
			case Player.Combo.Shield:    return shield;
			case Player.Combo.Flurry:    return flurry;
			case Player.Combo.Inspire:   return inspire;
			case Player.Combo.Earthshatter:return earthshatter;
			case Player.Combo.Refresh:   return refresh;
			case Player.Combo.Bolt:      return bolt;
			case Player.Combo.SuperSlash:return superslash;
			case Player.Combo.SuperSelf: return superself;
		}
		return -1;
	}

	public bool CanUpgrade(Player.Combo combo) {
		return GetLevel(combo) < 3;
	}

	/// <summary>
	/// Spends no points; TryUpgrade does that. A combo already at 3 is left unchanged.
	/// </summary>
	public void Upgrade(Player.Combo combo) {
		if (!CanUpgrade(combo)) {
			return;
		}

		switch (combo) {
			case Player.Combo.Spike:       spike++; break;
			case Player.Combo.Whirlwind:   whirlwind++; break;
			case Player.Combo.Healing:     healing++; break;
			case Player.Combo.Shield:      shield++; break;
			case Player.Combo.Flurry:      flurry++; break;
			case Player.Combo.Inspire:     inspire++; break;
			case Player.Combo.Earthshatter:earthshatter++; break;
			case Player.Combo.Refresh:     refresh++; break;
			case Player.Combo.Bolt:        bolt++; break;
			case Player.Combo.SuperSlash:  superslash++; break;
			case Player.Combo.SuperSelf:   superself++; break;
		}
	}
	
	/// <summary>
	/// Looks up the stored level and passes it on; a combo with no case gives 0f.
	/// </summary>
	public virtual object GetEffect(Player.Combo combo) {
		switch (combo) {
			case Player.Combo.Spike:       return GetEffect(combo, spike);
			case Player.Combo.Whirlwind:   return GetEffect(combo, whirlwind);
			case Player.Combo.Shield:      return GetEffect(combo, shield);
			case Player.Combo.Healing:     return GetEffect(combo, healing);
			case Player.Combo.Refresh:     return GetEffect(combo, refresh);
			case Player.Combo.Bolt:        return GetEffect(combo, bolt);
			case Player.Combo.Inspire:     return GetEffect(combo, inspire);
			case Player.Combo.Flurry:      return GetEffect(combo, flurry);
			case Player.Combo.Earthshatter:return GetEffect(combo, earthshatter);
			case Player.Combo.SuperSlash:  return GetEffect(combo, superslash);
			case Player.Combo.SuperSelf:   return GetEffect(combo, superself);
		}
		return 0f;
	}
	
	/// <summary>
	/// Return types differ per combo: float[] for Spike, Shield, Refresh, Bolt, Inspire,
	/// Earthshatter and SuperSelf, a float for Whirlwind and SuperSlash, and an int for Healing and
	/// Flurry, so callers must unbox to the matching type. Any level outside 1 to 3, including 0
	/// for a locked combo, breaks out of the inner switch and returns 0f, a float even where an
	/// array is normally expected.
	/// </summary>
	public virtual object GetEffect(Player.Combo combo, int level) {
		switch (combo) {
			// 1 shard
			case Player.Combo.Spike:
				switch (level) {
					case 1: return new float[] {50f, 60f};
					case 2: return new float[] {65f, 75f};
					case 3: return new float[] {80f, 90f};
				}
				break;

			// 1 shard
			case Player.Combo.Whirlwind:
				switch (level) {
					case 1: return  35f;
					case 2: return  42f;
					case 3: return  50f;
				}
				break;
			
			// 1 shard
			case Player.Combo.Shield:
				switch (level) {
					case 1: return new float[] {10f, 20f};
					case 2: return new float[] {10f, 25f};
					case 3: return new float[] {10f, 30f};
				}
				break;
			
			// 1 shard
			case Player.Combo.Healing:
				switch (level) {
					case 1: return   70;
					case 2: return  125;
					case 3: return  200;
				}
				break;

			// 1 shard
			case Player.Combo.Refresh:
				switch (level) {
					case 1: return new float[] {3f, 4f};
					case 2: return new float[] {4f, 4.5f};
					case 3: return new float[] {5f, 5f};
				}
				break;

			// 1 shard
			case Player.Combo.Bolt:
				switch (level) {
					// Bolt's array holds four values per level, while Spike, Shield, Refresh,
					// Inspire and Earthshatter hold two and SuperSelf holds one.
					case 1: return new float[] {160f, 1f,   5f, 30f};
					case 2: return new float[] {220f, 1.3f, 8f, 50f};
					case 3: return new float[] {310f, 1.6f,15f, 80f};
				}
				break;

			// 2 shards
			case Player.Combo.Inspire:
				switch (level) {
					case 1: return new float[] {90f, 20f};
					case 2: return new float[] {120f, 25f};
					case 3: return new float[] {140f, 30f};
				}
				break;

			// 1 shard
			case Player.Combo.Flurry:
				switch (level) {
					case 1: return 2;
					case 2: return 3;
					case 3: return 4;
				}
				break;

			// 2 shards
			case Player.Combo.Earthshatter:
				switch (level) {
					case 1: return new float[] {100f, 15f};
					case 2: return new float[] {125f, 22f};
					case 3: return new float[] {150f, 30f};
				}
				break;

			// 4 shards
			case Player.Combo.SuperSlash:
				switch (level) {
					case 1: return  180f;
					case 2: return  200f;
					case 3: return  250f;
				}
				break;

			// 4 shards
			case Player.Combo.SuperSelf:
				switch (level) {
					case 1: return new float[] {8f};
					case 2: return new float[] {11f};
					case 3: return new float[] {15f};
				}
				break;
		}

		return 0f;
	}

	/// <summary>
	/// Every listed combo shares the same level-based price; anything else costs 0.
	/// </summary>
	public virtual int GetUpgradeCost(Player.Combo combo) {
		switch (combo) {
			case Player.Combo.Whirlwind:
			case Player.Combo.Spike:
			case Player.Combo.Healing:
			case Player.Combo.Inspire:
			case Player.Combo.SuperSlash:
			case Player.Combo.Shield:
			case Player.Combo.Flurry:
			case Player.Combo.Earthshatter:
			case Player.Combo.Refresh:
			case Player.Combo.Bolt:
			case Player.Combo.SuperSelf:
				return GetUpgradeCost(GetLevel(combo));
			default:
				return 0;
		}
	}

	/// <summary>
	/// The price is for the next level up: 0 to 1 costs 1, 1 to 2 costs 2 and 2 to 3 costs 3, so
	/// maxing one combo takes 6 points. Levels outside 0 to 2 fall to default and cost 1.
	/// </summary>
	public int GetUpgradeCost(int level) {
		switch (level) {
			case 0:
			default:
				return 1;
			case 1:
				return 2;
			case 2:
				return 3;
		}
	}
	
	public bool TryUpgrade(Player.Combo combo) {
		if (!CanUpgrade(combo)) { return false; }
		// The cost is read before Upgrade runs because it depends on the current level; reading it
		// afterwards would charge the next level's price. Example: level 1 with 5 points pays 2,
		// leaving 3 points at level 2.
		if (comboPoints < GetUpgradeCost(combo)) { return false; }
		comboPoints -= GetUpgradeCost(combo);
		Upgrade(combo);

		// "Unlock every combo" and "Max out a combo"
		//
		if (GetKnownCombos().Length >= 10) {
			Steamworks_Stats.TryAchievement("unlockEveryCombo");
		}
		if (!CanUpgrade(combo)) {
			Steamworks_Stats.TryAchievement("maxOutOneCombo");
		}

		return true;
	}



	//// Save/Load
	//
	public string Save() {
		// Index order here must match the string constructor; new fields go at the end so earlier
		// positions keep their meaning.
		string[] arrSave = {
			string.Empty + spike         ,	// 0
			string.Empty + whirlwind     ,	// 1
			string.Empty + healing       ,	// 2
			string.Empty + shield        ,	// 3
			string.Empty + flurry        ,	// 4
			string.Empty + inspire       ,	// 5
			string.Empty + earthshatter  ,	// 6
			string.Empty + superslash    ,	// 7
			string.Empty + comboPoints   ,	// 8
			// Added in v0.18
			string.Empty + refresh       ,	// 9
			// Added in v0.22
			string.Empty + bolt          ,	// 10
			// Added in v0.25
			string.Empty + superself     ,// 11
		};
		return string.Join("#COMBOINFO#", arrSave);
	}
	public static ComboInfo Load(string save) {
		return new ComboInfo(save);
	}



	//// Util
	//

	private void ResetComboPoints() {
		spike              = 0;
		whirlwind          = 0;
		healing            = 0;
		shield             = 0;
		flurry             = 0;
		inspire            = 0;
		earthshatter       = 0;
		superslash         = 0;
		refresh            = 0;
		bolt               = 0;
		superself          = 0;
		// 66 equals 11 combos times the 6 points needed to raise each one from 0 to 3.
		comboPoints        = 66;
	}

	/// <summary>
	/// Builds the full list and removes every combo at level 0 or less; the result keeps this
	/// list's order, not the enum order.
	/// </summary>
	public Player.Combo[] GetKnownCombos() {

		//
		// create a list with all combos
		System.Collections.Generic.List<Player.Combo>
		maxLevelCombos = new System.Collections.Generic.List<Player.Combo> {
			Player.Combo.Spike,
			Player.Combo.Healing,
			Player.Combo.Whirlwind,
			Player.Combo.Shield,
			Player.Combo.Flurry,
			Player.Combo.Inspire,
			Player.Combo.Refresh,
			Player.Combo.Bolt,
			Player.Combo.Earthshatter,
			Player.Combo.SuperSlash,
			Player.Combo.SuperSelf,
		};



		//
		// remove locked combos
		for (int i = 0; i < maxLevelCombos.Count; i++) {
			// After RemoveAt shifts later items down, i is stepped back so the item moved into
			// slot i is still tested.
			if (!IsComboUnlocked(maxLevelCombos[i])) {
				maxLevelCombos.RemoveAt(i);
				i -= 1;
			}
		}
		return maxLevelCombos.ToArray();
	}

	public static string GetComboText(Player.Combo combo) {
		switch (combo) {
			case Player.Combo.Spike:
				return Localization.GetString(Localization.Key.Combo_Spike);
			case Player.Combo.Whirlwind:
				return Localization.GetString(Localization.Key.Combo_Whirlwind);
			case Player.Combo.Healing:
				return Localization.GetString(Localization.Key.Combo_Healing);
			case Player.Combo.Shield:
				return Localization.GetString(Localization.Key.Combo_Shield);
			case Player.Combo.Flurry:
				return Localization.GetString(Localization.Key.Combo_Flurry);
			case Player.Combo.Inspire:
				return Localization.GetString(Localization.Key.Combo_Inspire);
			case Player.Combo.Earthshatter:
				return Localization.GetString(Localization.Key.Combo_Earthshatter);
			case Player.Combo.Refresh:
				return Localization.GetString(Localization.Key.Combo_Refresh);
			case Player.Combo.Bolt:
				return Localization.GetString(Localization.Key.Combo_Bolt);
			case Player.Combo.SuperSlash:
				return Localization.GetString(Localization.Key.Combo_SuperSlash);
			case Player.Combo.SuperSelf:
				return Localization.GetString(Localization.Key.Combo_SuperSelf);
		}
		// A combo with no case returns the text "-1" rather than a localized string.
		return "-1";
	}

	/// <summary>
	/// Charge taken from the combo bar: 1, 2 or 4 per combo as grouped below, or -1 for any combo
	/// not listed.
	/// </summary>
	public static int GetComboBarCost(Player.Combo combo) {
		switch (combo) {
			case Player.Combo.Whirlwind:
			case Player.Combo.Spike:
			case Player.Combo.Healing:
			case Player.Combo.Shield:
			case Player.Combo.Flurry:
			case Player.Combo.Refresh:
			case Player.Combo.Bolt:
				return 1;
			case Player.Combo.Inspire:
			case Player.Combo.Earthshatter:
				return 2;
			case Player.Combo.SuperSlash:
			case Player.Combo.SuperSelf:
				return 4;
		}
		return -1;
	}

	/// <summary>
	/// Each combo maps to a four-press sequence of face buttons.
	/// </summary>
	public static Player.GamepadButton[] GetComboButtons(Player.Combo combo) {
		switch (combo) {
			case Player.Combo.Spike:
				return new Player.GamepadButton[4] {Player.GamepadButton.Y, Player.GamepadButton.Y, Player.GamepadButton.Y, Player.GamepadButton.Y};
			case Player.Combo.Whirlwind:
				return new Player.GamepadButton[4] {Player.GamepadButton.X, Player.GamepadButton.X, Player.GamepadButton.X, Player.GamepadButton.X};
			case Player.Combo.Healing:
				return new Player.GamepadButton[4] {Player.GamepadButton.A, Player.GamepadButton.A, Player.GamepadButton.A, Player.GamepadButton.A};
			case Player.Combo.Shield:
				return new Player.GamepadButton[4] {Player.GamepadButton.A, Player.GamepadButton.A, Player.GamepadButton.B, Player.GamepadButton.B};
			case Player.Combo.Flurry:
				return new Player.GamepadButton[4] {Player.GamepadButton.X, Player.GamepadButton.Y, Player.GamepadButton.X, Player.GamepadButton.Y};
			case Player.Combo.Inspire:
				return new Player.GamepadButton[4] {Player.GamepadButton.A, Player.GamepadButton.Y, Player.GamepadButton.Y, Player.GamepadButton.A};
			case Player.Combo.Earthshatter:
				return new Player.GamepadButton[4] {Player.GamepadButton.Y, Player.GamepadButton.X, Player.GamepadButton.X, Player.GamepadButton.Y};
			case Player.Combo.SuperSlash:
				return new Player.GamepadButton[4] {Player.GamepadButton.B, Player.GamepadButton.B, Player.GamepadButton.B, Player.GamepadButton.B};
			case Player.Combo.Refresh:
				return new Player.GamepadButton[4] {Player.GamepadButton.A, Player.GamepadButton.B, Player.GamepadButton.B, Player.GamepadButton.A};
			case Player.Combo.Bolt:
				return new Player.GamepadButton[4] {Player.GamepadButton.Y, Player.GamepadButton.Y, Player.GamepadButton.X, Player.GamepadButton.X};
			case Player.Combo.SuperSelf:
				return new Player.GamepadButton[4] {Player.GamepadButton.B, Player.GamepadButton.B, Player.GamepadButton.A, Player.GamepadButton.A};
		}
		// A combo with no case gets a one-element array holding the enum's default value, not a
		// four-press sequence.
		return new Player.GamepadButton[1];
	}
}
