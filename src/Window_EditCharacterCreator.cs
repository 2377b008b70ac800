using System.Collections.Generic;
using UnityEngine;

// Character creator opened from the overmap menu to edit the player's look; hands the edited
// skeleton to the callback.
public class Window_EditCharacterCreator : MonoBehaviour {

    public static void Show(string playerName, ISkeleton skeleton, System.Action<ISkeleton> onSave) {
        throw new System.NotImplementedException();
    }
}
