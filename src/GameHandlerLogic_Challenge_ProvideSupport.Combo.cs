using UnityEngine;
using System;
using System.Collections.Generic;

// The other part of GameHandlerLogic_Challenge_ProvideSupport: the combo effects this challenge's
// upgrades give, handed to CustomComboInfo.CustomGetEffect in Awake_Before.
public partial class GameHandlerLogic_Challenge_ProvideSupport {

	private object Combo_CustomGetEffect(Player.Combo combo) {
		switch (combo) {
		// The shield grows with its upgrade; the other combos keep their effect at the level
		// Awake_Before gave them.
		case Player.Combo.Shield: return challengeUpgrades.GetLevelEffect_Object(GameMode_Challenge_ProvideSupport.Upgrades.Type.ComboShield);
		default: return comboInfo.GetEffect(combo, comboInfo.GetLevel(combo));
		}
	}
}
