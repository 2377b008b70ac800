using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The combos of a challenge battle. Their effects come from the challenge's upgrades through
/// CustomGetEffect instead of the campaign's combo levels.
/// </summary>
public class CustomComboInfo : ComboInfo {

    public delegate object DelCustomGetEffect(Player.Combo combo);

    public event DelCustomGetEffect CustomGetEffect;

    public override object GetEffect(Player.Combo combo) {
        return CustomGetEffect(combo);
    }
}
