using UnityEngine;
using System;
using System.Collections.Generic;

// The other part of GameHandlerLogic_Challenge_ProvideSupport: the combo effects this challenge's
// upgrades give, handed to CustomComboInfo.CustomGetEffect in Awake_Before.
public partial class GameHandlerLogic_Challenge_ProvideSupport {

	private object Combo_CustomGetEffect(Player.Combo combo) {
		throw new System.NotImplementedException();
	}
}
