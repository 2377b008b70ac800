/*
 * Holds one match player: its lobby fields, which Multiplayer_Match fills in, its loading
 * progress, and seven handlers for its player data. A game scene fills the handlers through
 * SetupGameSceneDelegates and empties them with ClearGameSceneDelegates. SetPlayerData reads the
 * first byte to pick a handler and passes it the rest. Multiplayer_Match checks
 * HasGameSceneDelegates on every other player before it hands on network data.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One player in a Multiplayer_Match: who it is in the lobby, its upgrades in the game, and the
/// RemotePlayer handlers that its player data (types 16-22) goes to.
/// </summary>
public class Multiplayer_Player {

    // Handler for one kind of player data; gets the payload after the data-type byte.
    public delegate void DelSetPlayerData(byte[] byteArr);

    /// <summary>
    /// It is -1 until an id is given: the server gives the lowest free one, and a client gets its
    /// own through SetMyId.
    /// </summary>
    public int id;
    public int connectionId; // 0 for the host
    public string name;
    public string skeletonString;
    public ISkeleton skeleton;
    public bool isMe;
    public bool isServer;
    public bool lobbyReadyState;
    public PlayerInfo playerInfo;
    public ComboInfo comboInfo;
    public RemotePlayer remotePlayer;

    /// <summary>
    /// IsLoadingComplete is true only from 1 upward, so 0.99 still counts as loading;
    /// ResetLoadingProgress sets it back to 0 for the next load.
    /// </summary>
    private float loadingProgress; // 0 to 1

    private DelSetPlayerData onPlayerFullState;
    private DelSetPlayerData onPlayerDash;
    private DelSetPlayerData onPlayerAttack;
    private DelSetPlayerData onPlayerCombo;
    private DelSetPlayerData onPlayerDamage;
    private DelSetPlayerData onPlayerSimpleAction;
    private DelSetPlayerData onPlayerAttackTarget;

    public void SetLoadingProgress(float loadingProgress) {
        this.loadingProgress = loadingProgress;
    }

    public bool IsLoadingComplete() {
        return loadingProgress >= 1f;
    }

    public void ResetLoadingProgress() {
        loadingProgress = 0f;
    }

    public void SetPlayerRemotePlayer(RemotePlayer remotePlayer) {
        this.remotePlayer = remotePlayer;
    }

    public void SetupGameSceneDelegates(
        DelSetPlayerData onPlayerFullState, DelSetPlayerData onPlayerDash, DelSetPlayerData onPlayerAttack,
        DelSetPlayerData onPlayerCombo, DelSetPlayerData onPlayerDamage, DelSetPlayerData onPlayerSimpleAction,
        DelSetPlayerData onPlayerAttackTarget
    ) {
        this.onPlayerFullState = onPlayerFullState;
        this.onPlayerDash = onPlayerDash;
        this.onPlayerAttack = onPlayerAttack;
        this.onPlayerCombo = onPlayerCombo;
        this.onPlayerDamage = onPlayerDamage;
        this.onPlayerSimpleAction = onPlayerSimpleAction;
        this.onPlayerAttackTarget = onPlayerAttackTarget;
    }

    // Player data: the data-type byte (Player.Network_PlayerData_Type), then the data, for the handler set up for it.
    public void SetPlayerData(byte[] byteArr) {
        DelSetPlayerData onPlayerData = null;
        switch ((Player.Network_PlayerData_Type)byteArr[0]) {
            case Player.Network_PlayerData_Type.FullState: onPlayerData = onPlayerFullState; break;
            case Player.Network_PlayerData_Type.Dash: onPlayerData = onPlayerDash; break;
            case Player.Network_PlayerData_Type.Attack: onPlayerData = onPlayerAttack; break;
            case Player.Network_PlayerData_Type.Combo: onPlayerData = onPlayerCombo; break;
            case Player.Network_PlayerData_Type.Damage: onPlayerData = onPlayerDamage; break;
            case Player.Network_PlayerData_Type.SimpleAction: onPlayerData = onPlayerSimpleAction; break;
            case Player.Network_PlayerData_Type.AttackTarget: onPlayerData = onPlayerAttackTarget; break;
        }
        // If the type byte matches no case, or its handler was never set, the data is dropped
        // without error. For example, [type, a, b] reaches the handler as [a, b].
        if (onPlayerData != null) onPlayerData(MyUtils.SubstringByteArr(byteArr, 1));
    }

    public bool HasGameSceneDelegates() {
        // Only the full-state handler is checked, so a setup that passes null for it counts as not
        // ready even if the other six are set.
        return onPlayerFullState != null;
    }

    public void ClearGameSceneDelegates() {
        // Once this runs, HasGameSceneDelegates is false, so Multiplayer_Match holds incoming
        // unit, game and building data until the next scene sets the handlers again.
        onPlayerFullState = null;
        onPlayerDash = null;
        onPlayerAttack = null;
        onPlayerCombo = null;
        onPlayerDamage = null;
        onPlayerSimpleAction = null;
        onPlayerAttackTarget = null;
    }
}
