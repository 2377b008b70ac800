using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Root of the Multiplayer scene: switches between the main menu and the lobby sub-menus.
/// </summary>
public class MultiplayerScene : MonoBehaviour {

    public static MultiplayerScene instance;

    public enum Sub {
        Main,
        Lobby,
    }

    public void SetActiveSub(Sub sub) {
        throw new System.NotImplementedException();
    }

    public void SetCursorMenuActive(bool active) {
        throw new System.NotImplementedException();
    }
}
