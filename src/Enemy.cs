using System.Collections.Generic;
using UnityEngine;

/*
 * Unit on the enemy side
**/
public class Enemy : Unit {

    // The buttons it had before they all became All (Combo_SuperSelf)
    private List<Player.GamepadButton> healthButtonListBeforeAny;

    /// <summary>
    /// While set, every health button is All: any press takes it.
    /// </summary>
    public void SetHealthButtonsAsAny(bool asAny) {
        if (asAny) {
            if (healthButtonListBeforeAny == null) healthButtonListBeforeAny = new List<Player.GamepadButton>(healthButtonList);
            for (int i = 0; i < healthButtonList.Count; i++) {
                healthButtonList[i] = Player.GamepadButton.All;
            }
        } else if (healthButtonListBeforeAny != null) {
            for (int i = 0; i < healthButtonList.Count; i++) {
                healthButtonList[i] = healthButtonListBeforeAny[healthButtonListBeforeAny.Count - healthButtonList.Count + i];
            }
            healthButtonListBeforeAny = null;
        }
    }

    public void SetHealthButtonsToNMaximum(int maximum) {
        while (healthButtonList.Count > maximum) {
            healthButtonList.RemoveAt(0);
        }
    }
}
