using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Root of the Challenges scene: the challenge list, the detail and upgrade panels and the DLC
/// notice.
/// </summary>
public class ChallengesScene : MonoBehaviour {

    public static void ShowDLCNotOwned() {
        throw new System.NotImplementedException();
    }

    // Loads the Challenges scene and opens the upgrades of this challenge once it is up.
    public static void LoadStraightIntoUpgrades(ChallengesMode.Challenge challenge) {
        throw new System.NotImplementedException();
    }
}
