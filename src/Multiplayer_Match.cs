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

    // Unit, game and building data that came while this game was on its way to the match's scene: the server's
    // scene may start (and spawn) a few frames before this one does. It is handed on once the scene is here.
    private static List<MyUtils.DelVoid> heldDataList = new List<MyUtils.DelVoid>();

    public MatchInfo matchInfo;
    public string matchName;
    public string matchPassword;
    public List<Multiplayer_Player> playerList = new List<Multiplayer_Player>();

    public Multiplayer_Match(string matchName, string matchPassword) {
        this.matchName = matchName;
        this.matchPassword = matchPassword;
        heldDataList.Clear();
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
    // A sorted copy takes the list's place: the server sorts while it still walks the list to send the start (type 7).
    public static void SortPlayerList() {
        List<Multiplayer_Player> playerList = new List<Multiplayer_Player>(GetPlayerList());
        playerList.Sort((a, b) => a.id.CompareTo(b.id));
        Multiplayer.activeMultiplayerMatch.playerList = playerList;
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

    // The scene is here when it has loaded and every other player's handlers are set up (GameHandlerLogic_Multiplayer_Defense
    // sets them in its Awake and clears them before the next area).
    private static bool IsGameSceneReady() {
        return !Loader.loadAsync && !GetPlayerList().Exists(player => !player.isMe && !player.HasGameSceneDelegates());
    }

    private static void HandOn(MyUtils.DelVoid setData) {
        if (!IsGameSceneReady()) {
            heldDataList.Add(setData);
            return;
        }
        List<MyUtils.DelVoid> heldData = heldDataList;
        heldDataList = new List<MyUtils.DelVoid>();
        foreach (MyUtils.DelVoid held in heldData) held();
        setData();
    }

    // Player data (types 16-23) for the player with this id, without the id byte: the data-type byte, then the data.
    // Held data goes first; player data that comes before the scene is dropped, as newer comes all the time.
    public static void SetPlayerData(int id, byte[] byteArr) {
        Multiplayer_Player player = GetPlayer(id);
        if (player != null && IsGameSceneReady()) HandOn(() => player.SetPlayerData(byteArr));
    }

    // Unit data (types 48-55): the data-type byte (Unit.Network_UnitData_Type), then the data.
    public static void SetUnitData(byte[] byteArr) {
        HandOn(() => {
            DelSetUnitData onUnitData = null;
            switch ((Unit.Network_UnitData_Type)byteArr[0]) {
                case Unit.Network_UnitData_Type.Spawn: onUnitData = onUnitSpawn; break;
                case Unit.Network_UnitData_Type.FullState: onUnitData = onUnitFullState; break;
                case Unit.Network_UnitData_Type.Death: onUnitData = onUnitDeath; break;
                case Unit.Network_UnitData_Type.SimpleAction: onUnitData = onUnitSimpleAction; break;
                case Unit.Network_UnitData_Type.Target: onUnitData = onUnitTarget; break;
                case Unit.Network_UnitData_Type.MoveTo: onUnitData = onUnitMoveTo; break;
                case Unit.Network_UnitData_Type.TeleportTo: onUnitData = onUnitTeleportTo; break;
                case Unit.Network_UnitData_Type.TargetAttack: onUnitData = onUnitTargetAttack; break;
            }
            if (onUnitData != null) onUnitData(MyUtils.SubstringByteArr(byteArr, 1));
        });
    }

    // Game data (types 80-83), handed on to GameHandler.SetGame*.
    public static void SetGameData(byte[] byteArr) {
        byte[] data = MyUtils.SubstringByteArr(byteArr, 1);
        HandOn(() => {
            switch ((GameHandler.Network_GameData_Type)byteArr[0]) {
                case GameHandler.Network_GameData_Type.FlyingDeadBody: GameHandler.SetGameFlyingDeadBody(GameHandler.Network_GameFlyingDeadBody.Load(data)); break;
                case GameHandler.Network_GameData_Type.SimpleAction: GameHandler.SetGameSimpleAction(GameHandler.Network_GameSimpleAction.Load(data)); break;
                case GameHandler.Network_GameData_Type.ObjectArrowSpawn: GameHandler.SetGameObjectArrowSpawn(GameHandler.Network_GameObjectArrowSpawn.Load(data)); break;
                case GameHandler.Network_GameData_Type.ObjectStunRockSpawn: GameHandler.SetGameObjectStunRockSpawn(GameHandler.Network_GameObjectStunRockSpawn.Load(data)); break;
            }
        });
    }

    // Building data (types 112-115): the data-type byte (Building.Network_BuildingData_Type), then the data.
    public static void SetBuildingData(byte[] byteArr) {
        byte[] data = MyUtils.SubstringByteArr(byteArr, 1);
        HandOn(() => {
            switch ((Building.Network_BuildingData_Type)byteArr[0]) {
                case Building.Network_BuildingData_Type.Spawn: Building.SetBuildingSpawn(data); break;
                case Building.Network_BuildingData_Type.SimpleAction: Building.SetBuildingSimpleAction(data); break;
                case Building.Network_BuildingData_Type.DamagePlayer: Network_BuildingDamagePlayer.SetBuildingDamagePlayer(data); break;
            }
        });
    }
}
