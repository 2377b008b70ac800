using System.Collections.Generic;
using UnityEngine;

// Gateway from the overmap to a battle: takes the battle node and both sides' armies and starts
// the GameScene battle.
public class OvermapWindow_Battle : MonoBehaviour {

    // isAttackedByHero: an enemy hero attacked the player, rather than the player attacking.
    public static void Show(OvermapNode overmapNode, List<Army> leftArmyList, List<Army> rightArmyList, Region region, bool isAttackedByHero) {
        throw new System.NotImplementedException();
    }
}
