using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking.Match;

/// <summary>
/// One online match: its name, password, relay info and players. The static methods work on
/// Multiplayer.activeMultiplayerMatch, which lives on across scene loads.
/// </summary>
public class Multiplayer_Match {

    // Handlers for the unit data blocks (type bytes 48-55); each gets the payload after the data-type byte.
    public delegate void DelSetUnitData(byte[] byteArr);

    private static DelSetUnitData onUnitSpawn;
    private static DelSetUnitData onUnitFullState;
    private static DelSetUnitData onUnitDeath;
    private static DelSetUnitData onUnitSimpleAction;
    private static DelSetUnitData onUnitTarget;
    private static DelSetUnitData onUnitMoveTo;
    private static DelSetUnitData onUnitTeleportTo;
    private static DelSetUnitData onUnitTargetAttack;

    public MatchInfo matchInfo;
    public string matchName;
    public string matchPassword;
    public List<Multiplayer_Player> playerList = new List<Multiplayer_Player>();

    public Multiplayer_Match(string matchName, string matchPassword) {
        this.matchName = matchName;
        this.matchPassword = matchPassword;
    }

    // Client side: adds the local player before the host has given it an id.
    public Multiplayer_Player AddPlayer(string name, string skeletonString, bool isServer, bool isMe) {
        throw new System.NotImplementedException();
    }

    // Server side: adds a player for a connection (0 is the host itself) and gives it an id.
    public Multiplayer_Player AddPlayer(int connectionId, bool isServer, bool isMe, string name, string skeletonString) {
        throw new System.NotImplementedException();
    }

    public static List<Multiplayer_Player> GetPlayerList() {
        throw new System.NotImplementedException();
    }

    public static int GetPlayerCount() {
        throw new System.NotImplementedException();
    }

    public static Multiplayer_Player GetPlayer(int id) {
        throw new System.NotImplementedException();
    }

    public static Multiplayer_Player GetPlayerMe() {
        throw new System.NotImplementedException();
    }

    public static Multiplayer_Player GetPlayerOther() {
        throw new System.NotImplementedException();
    }

    public static int GetPlayerIndexMe() {
        throw new System.NotImplementedException();
    }

    public static int GetPlayerIndex(RemotePlayer remotePlayer) {
        throw new System.NotImplementedException();
    }

    public static int GetId(int connectionId) {
        throw new System.NotImplementedException();
    }

    public static void SetMyId(int id) {
        throw new System.NotImplementedException();
    }

    public static void SetReadyState(int id, bool ready) {
        throw new System.NotImplementedException();
    }

    public static void RemovePlayer(int id) {
        throw new System.NotImplementedException();
    }

    public static void SetPlayerName_ConnectionId(int connectionId, string name) {
        throw new System.NotImplementedException();
    }

    public static void SetPlayerSkeletonString_ConnectionId(int connectionId, string skeletonString) {
        throw new System.NotImplementedException();
    }

    // Every player as text, sent by the server as type 3 so each client can rebuild the list.
    public static string GetSaveStringAllPlayers() {
        throw new System.NotImplementedException();
    }

    public static void LoadSaveStringAllPlayers(string saveString) {
        throw new System.NotImplementedException();
    }

    // Must give the same order on every peer: the player index is used as an array index everywhere.
    public static void SortPlayerList() {
        throw new System.NotImplementedException();
    }

    public static List<string> GetAllWorkshopInUse() {
        throw new System.NotImplementedException();
    }

    public static void SetupGameSceneDelegates(
        DelSetUnitData onUnitSpawn, DelSetUnitData onUnitFullState, DelSetUnitData onUnitDeath,
        DelSetUnitData onUnitSimpleAction, DelSetUnitData onUnitTarget, DelSetUnitData onUnitMoveTo,
        DelSetUnitData onUnitTeleportTo, DelSetUnitData onUnitTargetAttack
    ) {
        Multiplayer_Match.onUnitSpawn = onUnitSpawn;
        Multiplayer_Match.onUnitFullState = onUnitFullState;
        Multiplayer_Match.onUnitDeath = onUnitDeath;
        Multiplayer_Match.onUnitSimpleAction = onUnitSimpleAction;
        Multiplayer_Match.onUnitTarget = onUnitTarget;
        Multiplayer_Match.onUnitMoveTo = onUnitMoveTo;
        Multiplayer_Match.onUnitTeleportTo = onUnitTeleportTo;
        Multiplayer_Match.onUnitTargetAttack = onUnitTargetAttack;
    }

    // Player data (types 16-23) for the player with this id, without the id byte.
    public static void SetPlayerData(int id, byte[] byteArr) {
        throw new System.NotImplementedException();
    }

    // Unit data (types 48-55).
    public static void SetUnitData(byte[] byteArr) {
        throw new System.NotImplementedException();
    }

    // Game data (types 80-83), handed on to GameHandler.SetGame*.
    public static void SetGameData(byte[] byteArr) {
        throw new System.NotImplementedException();
    }

    // Building data (types 112-115).
    public static void SetBuildingData(byte[] byteArr) {
        throw new System.NotImplementedException();
    }
}
