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

    // The player snapshot (GetSaveStringAllPlayers) joins players and their fields with these; neither is in a
    // name from the keyboard or in a skeleton string.
    private const string SEPARATOR_PLAYER = "#PLAYER#";
    private const string SEPARATOR_FIELD = "#FIELD#";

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
        Multiplayer_Player player = new Multiplayer_Player() { id = -1, name = name, skeletonString = skeletonString, isServer = isServer, isMe = isMe };
        playerList.Add(player);
        return player;
    }

    // Server side: adds a player for a connection (0 is the host itself) and gives it an id.
    public Multiplayer_Player AddPlayer(int connectionId, bool isServer, bool isMe, string name, string skeletonString) {
        // The lowest id no player holds, so the host (the first) is 0.
        int id = 0;
        while (GetPlayer(playerList, id) != null) id++;
        Multiplayer_Player player = AddPlayer(name, skeletonString, isServer, isMe);
        player.id = id;
        player.connectionId = connectionId;
        return player;
    }

    private static Multiplayer_Player GetPlayer(List<Multiplayer_Player> playerList, int id) {
        return playerList.Find(player => player.id == id);
    }

    public static List<Multiplayer_Player> GetPlayerList() {
        return Multiplayer.activeMultiplayerMatch.playerList;
    }

    public static int GetPlayerCount() {
        return GetPlayerList().Count;
    }

    public static Multiplayer_Player GetPlayer(int id) {
        return GetPlayer(GetPlayerList(), id);
    }

    public static Multiplayer_Player GetPlayerMe() {
        return GetPlayerList().Find(player => player.isMe);
    }

    public static Multiplayer_Player GetPlayerOther() {
        return GetPlayerList().Find(player => !player.isMe);
    }

    public static int GetPlayerIndexMe() {
        return GetPlayerList().FindIndex(player => player.isMe);
    }

    public static int GetPlayerIndex(RemotePlayer remotePlayer) {
        return GetPlayerList().FindIndex(player => player.remotePlayer == remotePlayer);
    }

    public static int GetId(int connectionId) {
        Multiplayer_Player player = GetPlayerList().Find(p => p.connectionId == connectionId);
        return player != null ? player.id : -1;
    }

    public static void SetMyId(int id) {
        GetPlayerMe().id = id;
    }

    public static void SetReadyState(int id, bool ready) {
        Multiplayer_Player player = GetPlayer(id);
        if (player != null) player.lobbyReadyState = ready;
    }

    public static void RemovePlayer(int id) {
        GetPlayerList().RemoveAll(player => player.id == id);
    }

    public static void SetPlayerName_ConnectionId(int connectionId, string name) {
        GetPlayerList().Find(player => player.connectionId == connectionId).name = name;
    }

    public static void SetPlayerSkeletonString_ConnectionId(int connectionId, string skeletonString) {
        GetPlayerList().Find(player => player.connectionId == connectionId).skeletonString = skeletonString;
    }

    // Every player as text, sent by the server as type 3 so each client can rebuild the list.
    public static string GetSaveStringAllPlayers() {
        List<string> playerStrings = new List<string>();
        foreach (Multiplayer_Player player in GetPlayerList()) {
            playerStrings.Add(string.Join(SEPARATOR_FIELD, new string[] { player.id + "", player.connectionId + "", player.name, player.skeletonString, player.isServer ? "1" : "0", player.lobbyReadyState ? "1" : "0" }));
        }
        return string.Join(SEPARATOR_PLAYER, playerStrings.ToArray());
    }

    public static void LoadSaveStringAllPlayers(string saveString) {
        // The list is rebuilt from the server's; the player with my id stays mine.
        int myId = GetPlayerMe().id;
        List<Multiplayer_Player> playerList = GetPlayerList();
        playerList.Clear();
        foreach (string playerString in MyUtils.SplitString(saveString, SEPARATOR_PLAYER)) {
            string[] fields = MyUtils.SplitString(playerString, SEPARATOR_FIELD);
            Multiplayer_Player player = new Multiplayer_Player();
            player.id = int.Parse(fields[0]);
            player.connectionId = int.Parse(fields[1]);
            player.name = fields[2];
            player.skeletonString = fields[3];
            player.isServer = fields[4] == "1";
            player.lobbyReadyState = fields[5] == "1";
            player.isMe = player.id == myId;
            playerList.Add(player);
        }
    }

    // Must give the same order on every peer: the player index is used as an array index everywhere.
    public static void SortPlayerList() {
        GetPlayerList().Sort((a, b) => a.id.CompareTo(b.id));
    }

    public static List<string> GetAllWorkshopInUse() {
        List<string> spriteNames = new List<string>();
        foreach (Multiplayer_Player player in GetPlayerList()) {
            ISkeleton skeleton = Skeleton.LoadSkeleton(player.skeletonString, Skeleton.SaveType.SpriteName, Skeleton.SeparatorType.SingleCharacter);
            if (skeleton is SkeletonFullKnight) {
                spriteNames.Add(((SkeletonFullKnight)skeleton).fullKnightSpriteName);
            } else {
                foreach (GameSettings.SpriteType spriteType in new GameSettings.SpriteType[] { GameSettings.SpriteType.Weapon, GameSettings.SpriteType.Secondary, GameSettings.SpriteType.Body_Down, GameSettings.SpriteType.Helmet_Down }) {
                    spriteNames.Add(((Skeleton)skeleton).GetSpriteName(spriteType));
                }
            }
        }
        return spriteNames;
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
