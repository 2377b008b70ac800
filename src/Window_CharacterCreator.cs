using System.Collections.Generic;
using UnityEngine;

// Character creator shown at the start of a new game.
public class Window_CharacterCreator : MonoBehaviour {

    public static void Show() {
        throw new System.NotImplementedException();
    }
}
