/*
 * Runs online matches through Unity's matchmaker and the low-level NetworkTransport. Init must run
 * first, because it starts the matchmaker and caches it. CreateMatch, FindMatches and
 * ConnectToMatch store a new Multiplayer_Match and a caller callback in static fields, then send
 * an asynchronous request. The response handler configures the transport, connects through the
 * matchmaker's relay and creates Multiplayer_Both as server or client before it calls the stored
 * callback. The authority checks read the same shared match, so play without a match and play as
 * server are treated alike. The nested ExtraData types pack small payload values into bytes, and
 * BeginGame builds the shared defense map and loads the scene.
 */
using Pathfinding.Poly2Tri;
using Rewired;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml.Serialization;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Multiplayer {

	public enum GameMode {
		Defense,
	}
	public enum PlayerCount {
		_1,
		_2,
		_4,
	}
	/// <summary>
	/// The values are set explicitly, so reordering or adding members does not change the number of
	/// an existing member.
	/// </summary>
	public enum NetworkType { GameData_FlyingDeadBody = 80, GameData_SimpleAction = 81, GameData_ObjectArrowSpawn = 82, GameData_ObjectStunRockSpawn = 83 }

	public delegate void DelOnCreateMatch(bool success, NetworkError networkError);
	public delegate void DelOnConnectToMatch(bool success, NetworkError networkError);
	public delegate void DelOnFindMatches(bool success, List<MatchInfoSnapshot> matches);

	public delegate void DelOnAddChat(Multiplayer_Player player, string text);

	/// <summary>
	/// Base payload that carries raw bytes. Each subclass decodes byteArr in its constructor that
	/// takes a Network_ExtraData and encodes its value in Save. The base Save returns null.
	/// </summary>
	public class Network_ExtraData {
		public byte[] byteArr;
		public Network_ExtraData() {}
		public Network_ExtraData(byte[] byteArr) {
			this.byteArr = byteArr;
		}
		public virtual byte[] Save() {
			return null;
		}

		/// <summary>
		/// Copies only when the array reaches past storeStartingIndex. Otherwise byteArr keeps its
		/// current value, which is null for the instance built by StoreByteArr_Static.
		/// </summary>
		public void StoreByteArr(byte[] byteArr, int storeStartingIndex) {
			if (byteArr.Length > storeStartingIndex) {
				this.byteArr = MyUtils.SubstringByteArr(byteArr, storeStartingIndex);
			}
		}

		public static Network_ExtraData StoreByteArr_Static(byte[] byteArr, int storeStartingIndex) {
			Network_ExtraData network_ExtraData = new Network_ExtraData();
			network_ExtraData.StoreByteArr(byteArr, storeStartingIndex);
			return network_ExtraData;
		}
	}
	public class Network_ExtraData_Byte : Network_ExtraData {
		public byte b;
		public Network_ExtraData_Byte(byte b) {
			this.b = b;
		}
		/// <summary>
		/// Reads the first stored byte, so at least one byte must be present.
		/// </summary>
		public Network_ExtraData_Byte(Network_ExtraData extraData) {
			byteArr = extraData.byteArr;
			b = byteArr[0];
		}
		public override byte[] Save() {
			List<byte> byteList = new List<byte>();
			byteList.Add(b);
			return byteList.ToArray();
		}
	}
	public class Network_ExtraData_UShort : Network_ExtraData {
		public ushort us;
		public Network_ExtraData_UShort(ushort us) {
			this.us = us;
		}
		public Network_ExtraData_UShort(Network_ExtraData extraData) {
			byteArr = extraData.byteArr;
			us = MyUtils.Load_ByteUShort(byteArr);
		}
		public override byte[] Save() {
			List<byte> byteList = new List<byte>();
			byteList.AddRange(MyUtils.Save_ByteUShort(us));
			return byteList.ToArray();
		}
	}
	/// <summary>
	/// Sends a target as its ushort unique id, and a null target is written as 0. The receiving
	/// side turns the id back into an object through GameHandler.GetITargetableWithUniqueId.
	/// </summary>
	public class Network_ExtraData_ITargetable : Network_ExtraData {
		public ITargetable target;
		public Network_ExtraData_ITargetable(ITargetable target) {
			this.target = target;
		}
		public Network_ExtraData_ITargetable(Network_ExtraData extraData) {
			byteArr = extraData.byteArr;
			ushort us = MyUtils.Load_ByteUShort(byteArr);
			target = GameHandler.GetITargetableWithUniqueId(us);
		}
		public override byte[] Save() {
			List<byte> byteList = new List<byte>();
			ushort v;
			if (target == null) {
				v = 0;
			} else {
				v = target.GetUniqueId();
			}
			byteList.AddRange(MyUtils.Save_ByteUShort(v));
			return byteList.ToArray();
		}
	}
	/// <summary>
	/// Stores the value in one byte scaled by 100, so it covers 0 to 2.55 in steps of 0.01. For
	/// example, 0.37 is saved as 37 and read back as 0.37.
	/// </summary>
	public class Network_ExtraData_Float01 : Network_ExtraData {
		public float f;
		public Network_ExtraData_Float01(float f) {
			this.f = f;
		}
		public Network_ExtraData_Float01(Network_ExtraData extraData) {
			byteArr = extraData.byteArr;
			f = byteArr[0] / 100f;
		}
		public override byte[] Save() {
			List<byte> byteList = new List<byte>();
			byteList.Add((byte)Mathf.RoundToInt(f * 100f));
			return byteList.ToArray();
		}
	}
	/// <summary>
	/// Stores the value as a ushort scaled by 10, so it has 0.1 precision and tops out at 6553.5.
	/// For example, 123.46 becomes 1235 and is read back as 123.5.
	/// </summary>
	public class Network_ExtraData_FloatMax6500 : Network_ExtraData {
		public float f;
		public Network_ExtraData_FloatMax6500(float f) {
			this.f = f;
		}
		public Network_ExtraData_FloatMax6500(Network_ExtraData extraData) {
			byteArr = extraData.byteArr;
			f = MyUtils.Load_ByteUShort(byteArr) / 10f;
		}
		public override byte[] Save() {
			List<byte> byteList = new List<byte>();
			byteList.AddRange(MyUtils.Save_ByteUShort(Mathf.RoundToInt(f * 10f)));
			return byteList.ToArray();
		}
	}
	/// <summary>
	/// Packs and unpacks the vector with MyUtils.Save_BytePos and MyUtils.Load_BytePos, so both
	/// sides must use the same pair.
	/// </summary>
	public class Network_ExtraData_Vector2 : Network_ExtraData {
		public Vector2 vec;
		public Network_ExtraData_Vector2(Vector2 vec) {
			this.vec = vec;
		}
		public Network_ExtraData_Vector2(Network_ExtraData extraData) {
			byteArr = extraData.byteArr;
			vec = MyUtils.Load_BytePos(byteArr);
		}
		public override byte[] Save() {
			List<byte> byteList = new List<byte>();
			byteList.AddRange(MyUtils.Save_BytePos(vec));
			return byteList.ToArray();
		}
	}

	/// <summary>
	/// Guards Init so that the skeleton load and the matchmaker start run once per process.
	/// </summary>
	private static bool isInit = false;
	private static NetworkMatch networkMatch;
	/// <summary>
	/// A non-null value means a multiplayer session. It is set at the start of create, find and
	/// connect, and it is cleared on their failure paths and in Disconnect.
	/// </summary>
	public static Multiplayer_Match activeMultiplayerMatch;

	public static ISkeleton multiplayerSkeleton;
	public static int matchDomain = 0; //Should be the same for all players, since they only play together.
	public static GameMode gameMode;
	public static PlayerCount playerCount;

	/// <summary>
	/// Must run before CreateMatch, because networkMatch is only assigned here. Later calls return
	/// at once and keep the existing state.
	/// </summary>
	public static void Init() {
		if (isInit) return;
		isInit = true;
		Debug.Log("Multiplayer.Init();");

		multiplayerSkeleton = Skeleton.LoadSkeleton(Options.GetMultiplayerSkeleton(), Skeleton.SaveType.SpriteName, Skeleton.SeparatorType.SingleCharacter);

		NetworkManager.singleton.StartMatchMaker();
		matchDomain = 0;
		networkMatch = NetworkManager.singleton.matchMaker;
		activeMultiplayerMatch = null;
	}

	public static bool IsActive() {
		return activeMultiplayerMatch != null;
	}

	/// <summary>
	/// Offline play, or the server in a match, may spawn units. Clients leave spawning to the
	/// server.
	/// </summary>
	public static bool CanSpawnUnits() {
		return !IsActive() || HasAuthority();
	}

	public static bool CanDamageUnits() {
		return !IsActive() || HasAuthority();
	}

	/// <summary>
	/// False whenever no match is active, even though the Can... methods allow offline play.
	/// </summary>
	public static bool HasAuthority() {
		return IsActive() && Multiplayer_Both.IsServer();
	}

	public static bool InactiveOrHasAuthority() {
		return !IsActive() || HasAuthority();
	}

	/// <summary>
	/// When there is no active match or no subscriber, the chat line is dropped.
	/// </summary>
	public static void AddChat(Multiplayer_Player player, string text) {
		if (IsActive() && OnAddChat != null) {
			OnAddChat(player, text);
		}
	}

	public static Multiplayer_Match GetActiveMultiplayerMatch() {
		return activeMultiplayerMatch;
	}

	/// <summary>
	/// Needs an active match, and matchInfo is only filled after a successful create or join
	/// response.
	/// </summary>
	public static MatchInfo GetMatchInfo() {
		return activeMultiplayerMatch.matchInfo;
	}

	/// <summary>
	/// Afterwards IsActive returns false, so the authority checks fall back to offline behaviour.
	/// </summary>
	public static void Disconnect() {
		activeMultiplayerMatch = null;
		NetworkTransport.Shutdown();
	}

	/// <summary>
	/// The match, mode and count are stored before the asynchronous request. A second call before
	/// the response overwrites the stored callback.
	/// </summary>
	public static void CreateMatch(string matchName, string matchPassword, GameMode gameMode, PlayerCount playerCount, DelOnCreateMatch onCreateMatch) {
		activeMultiplayerMatch = new Multiplayer_Match(matchName, matchPassword);
		Multiplayer.onCreateMatch = onCreateMatch;
		Multiplayer.gameMode = gameMode;
		Multiplayer.playerCount = playerCount;

		Debug.Log("Playercount: " + Multiplayer.playerCount);
		uint matchSize;
		// _1 asks for a two-slot match, the same as _2, and any value not listed falls through to
		// _1.
		switch (playerCount) {
		default:
		case PlayerCount._1: Debug.Log("#### FAKE SOLO MATCH SIZE"); matchSize = 2; break;
		case PlayerCount._2: matchSize = 2; break;
		case PlayerCount._4: matchSize = 4; break;
		}
		// The match is advertised, with empty client addresses and a score of 0, in the shared
		// matchDomain. OnInternetMatchCreate receives the result.
		networkMatch.CreateMatch(matchName, matchSize, true, matchPassword, string.Empty, string.Empty, 0, matchDomain, new NetworkMatch.DataResponseDelegate<MatchInfo>(OnInternetMatchCreate));
	}
	/// <summary>
	/// On success, sets up the transport as the relay host and creates the server-side
	/// Multiplayer_Both. On failure, clears the match.
	/// </summary>
	private static void OnInternetMatchCreate(bool success, string extendedInfo, MatchInfo matchInfo) {
		if (success) {
			MatchInfo hostInfo = matchInfo;
			activeMultiplayerMatch.matchInfo = hostInfo;
			NetworkTransport.Init(new GlobalConfig() {
				MaxPacketSize = 1024
			});
			ConnectionConfig connectionConfig = new ConnectionConfig();
			connectionConfig.PacketSize = 1024;
			connectionConfig.NetworkDropThreshold = 50;
			connectionConfig.OverflowDropThreshold = 50;
			connectionConfig.PingTimeout = 1000;
			connectionConfig.DisconnectTimeout = 5000;

			// Channel ids depend on the order in which channels are added. OnJoinInternetMatch
			// adds the same two channels in the same order, so host and client ids match.
			int smallSizeChannel = connectionConfig.AddChannel(QosType.UnreliableFragmented);
			int bytesDataChannel = connectionConfig.AddChannel(QosType.ReliableSequenced);
			connectionConfig.MinUpdateTimeout = 10;

			//host with an amount of connections
			HostTopology topology = new HostTopology(connectionConfig, 4);
			int nextAvailablePort = 27056; //IMPORTANT: NEED TO SET A MANUAL PORT + FORWARD IT!
			// Binds the host socket to the fixed port above.
			int socketId = NetworkTransport.AddHost(topology, nextAvailablePort);
 
			Debug.Log("CONNECTING AS NETWORK HOST: " + hostInfo.address + ":" + hostInfo.port);
 
			byte error;
			NetworkTransport.ConnectAsNetworkHost(
				socketId,
				hostInfo.address,
				hostInfo.port,
				hostInfo.networkId,
				Utility.GetSourceID(),
				hostInfo.nodeId,
				out error
			);
			// The host never opens an outgoing connection, so 0 is passed as its connection id.
			int connectionId = 0;
			Debug.Log("Error: " + (NetworkError)error);
			NetworkError networkError = (NetworkError)error;
			if (networkError == NetworkError.Ok) {
				Multiplayer_Both.Instantiate(
					Multiplayer_Both.Type.Server,
					socketId,
					connectionId,
					bytesDataChannel,
					smallSizeChannel
				);
			}
			// Success is reported as soon as the matchmaker succeeded, even if the relay connect
			// failed, so the caller must also check networkError.
			onCreateMatch(true, networkError);
		} else {
			Debug.Log("Create match failed!");
			activeMultiplayerMatch = null;
			// On this path NetworkError.Ok is passed only as a placeholder next to false.
			onCreateMatch(false, NetworkError.Ok);
		}
	}

	/// <summary>
	/// Requests the first page of up to 10 matches with no name filter and hands the result
	/// straight to the caller.
	/// </summary>
	public static void BrowseMatches(NetworkMatch.DataResponseDelegate<List<MatchInfoSnapshot>> OnBrowseMatchesList) {
		NetworkManager.singleton.matchMaker.ListMatches(0, 10, string.Empty, false, 0, matchDomain, OnBrowseMatchesList);
	}

	/// <summary>
	/// Prepares a match with the given name and password, then lists only the matches whose names
	/// fit matchName.
	/// </summary>
	public static void FindMatches(string matchName, string matchPassword, DelOnFindMatches onFindMatches) {
		activeMultiplayerMatch = new Multiplayer_Match(matchName, matchPassword);
		Multiplayer.onFindMatches = onFindMatches;
		NetworkManager.singleton.matchMaker.ListMatches(0, 10, matchName, false, 0, matchDomain, OnFindMatchesList);
	}
	/// <summary>
	/// The callback gets one of three outcomes: (true, matches), (true, null) when nothing was
	/// found, or (false, null) when the matchmaker failed. The last two also clear the active
	/// match.
	/// </summary>
	private static void OnFindMatchesList(bool success, string extendedInfo, List<MatchInfoSnapshot> matches) {
		if (success) {
			if (matches.Count > 0) {
				onFindMatches(true, matches);
			} else {
				Debug.Log("No matches in requested room! " + extendedInfo);
				activeMultiplayerMatch = null;
				onFindMatches(true, null);
			}
		} else {
			Debug.Log("Couldn't connect to match maker " + extendedInfo);
			activeMultiplayerMatch = null;
			onFindMatches(false, null);
		}
	}

	public static void ConnectToMatch(MatchInfoSnapshot matchInfoSnapshot, string matchPassword, DelOnConnectToMatch onConnectToMatch) {
		activeMultiplayerMatch = new Multiplayer_Match(matchInfoSnapshot.name, matchPassword);
		Multiplayer.onConnectToMatch = onConnectToMatch;
		// Joins by the snapshot's networkId, and the reply goes to OnJoinInternetMatch.
		NetworkManager.singleton.matchMaker.JoinMatch(matchInfoSnapshot.networkId, matchPassword, string.Empty, string.Empty, 0, matchDomain, OnJoinInternetMatch);
	}
	private static void OnJoinInternetMatch(bool success, string extendedInfo, MatchInfo matchInfo) {
		if (success) {
			MatchInfo hostInfo = matchInfo;
			activeMultiplayerMatch.matchInfo = hostInfo;
			NetworkTransport.Init(new GlobalConfig() {
				MaxPacketSize = 1024
			});
			ConnectionConfig connectionConfig = new ConnectionConfig();
			connectionConfig.PacketSize = 1024;
			connectionConfig.NetworkDropThreshold = 50;
			connectionConfig.OverflowDropThreshold = 50;
			connectionConfig.PingTimeout = 1000;
			connectionConfig.DisconnectTimeout = 5000;

			int smallSizeChannel = connectionConfig.AddChannel(QosType.UnreliableFragmented);
			int bytesDataChannel = connectionConfig.AddChannel(QosType.ReliableSequenced);
			connectionConfig.MinUpdateTimeout = 10;

			//host with an amount of connections
			HostTopology topology = new HostTopology(connectionConfig, 4);
			// No port is given, so the transport picks one for the client socket.
			int socketId = NetworkTransport.AddHost(topology);

			Debug.Log("CONNECTING TO NETWORK PEER: " + hostInfo.address + ":" + hostInfo.port);
 
			byte error;
			// The returned connection id is the one Multiplayer_Both uses to talk to the host.
			int connectionId = NetworkTransport.ConnectToNetworkPeer(
				socketId,
				hostInfo.address,
				hostInfo.port,
				0,
				0,
				hostInfo.networkId,
				Utility.GetSourceID(),
				hostInfo.nodeId,
				out error
			);
			Debug.Log(((NetworkError)error) + " " + connectionId);
			NetworkError networkError = (NetworkError)error;
			if (networkError == NetworkError.Ok) {
				Multiplayer_Both.Instantiate(
					Multiplayer_Both.Type.Client,
					socketId,
					connectionId,
					bytesDataChannel,
					smallSizeChannel
				);
			}
			// As in the host path, true only means the matchmaker join succeeded, so the caller
			// must check networkError.
			onConnectToMatch(true, networkError);
		} else {
			Debug.Log("Join match failed");
			activeMultiplayerMatch = null;
			onConnectToMatch(false, NetworkError.Ok);
		}
	}

	public static int GetRTT() {
		return Multiplayer_Both.GetRTT();
	}

	/// <summary>
	/// Returns true only when every Workshop file id in use is already downloaded, and an empty
	/// list counts as ready. The loop keeps going after the first missing item so that every id is
	/// shown in the loading window.
	/// </summary>
	public static bool SyncWorkshopItems() {
		Window_LoadingMessages.Show("Syncing Workshop items...");
		Debug.Log("Syncing Workshop items...");
		List<string> allWorkshopInUse = Multiplayer_Match.GetAllWorkshopInUse();
		List<string> fileIdList = GameSettings.GetWorkshopFileIdList(allWorkshopInUse);
		bool isAllReady = true;
		foreach (string fileId in fileIdList) {
			Debug.Log("Checking Workshop File Id: " + fileId);
			Window_LoadingMessages.AddMessage("Checking Workshop File Id: " + fileId);
			if (Workshop.Is_Downloaded(fileId)) {
				Debug.Log("Already downloaded " + fileId);
				Window_LoadingMessages.AddMessage("Already downloaded " + fileId);
			} else {
				Debug.Log("Downloading " + fileId);
				Window_LoadingMessages.AddMessage("Downloading " + fileId);
				isAllReady = false;
			}
		}
		return isAllReady;
	}

	public static void BeginGame() {
		// Sorts the player list first so that every peer works from the same player order.
		Multiplayer_Match.SortPlayerList();

		Overmap.ResetInit();
		GameSettings.Init_DefaultsAndOnline();
		GameSettings.ChangeInUse_SelectAll();
		GameSettings.PrepareNewGame();
		
		Overmap.Init(GameState.GameMode.Multiplayer_Defense);
		OvermapNode overmapNode = new OvermapNode();
		overmapNode.type = OvermapNode.Type.Multiplayer_Defense;
		overmapNode.SetupNodeMap(OvermapNode.NodeMap.Multiplayer_Defense_1);
		

		// The player army starts with no soldiers.
		GameState.playerInfo.GetArmy().soldierAmount = 0;
		//All players share an army.
		
		//Base overmapNode army
		Overmap_NodeArmyHolder opponentArmy = new Overmap_NodeArmyHolder(overmapNode, true, 0);
		overmapNode.overmapNodeArmyHolder = opponentArmy;
		// The maximum and base soldier counts are both taken from the opponent army that was just
		// built.
		overmapNode.armySoldierAmountMax = opponentArmy.GetArmy().soldierAmount;
		overmapNode.armySoldierAmountMaxBase = overmapNode.armySoldierAmountMax;

		ArmyCombined playerArmyCombined = new ArmyCombined(new List<Army>() { GameState.playerInfo.GetArmy() });
		ArmyCombined opponentArmyCombined = new ArmyCombined(new List<Army>() { opponentArmy.GetArmy() });

		GameHandler.overmapNode = overmapNode;
		GameHandler.mapArmiesFighting = new MapArmiesFighting(playerArmyCombined, opponentArmyCombined);
		
		Overmap.temporaryNode = GameHandler.overmapNode;
		Overmap.temporaryNode.DisablePlayerReinforcements();	//Done to enhance tower defense challenge(not too easy)

		// Once this peer's scene load is done, it marks itself as fully loaded and sends 100 to
		// the others. The second callback reports true only when every player in the list has
		// finished loading.
		Loader.LoadAsync("GameScene", () => {
			Multiplayer_Match.GetPlayerMe().SetLoadingProgress(1f);
			Multiplayer_Both.Send_LoadingState(100);
		}, () => {
			bool allPlayersLoaded = true;
			foreach (Multiplayer_Player player in Multiplayer_Match.GetPlayerList()) {
				if (!player.IsLoadingComplete())
					allPlayersLoaded = false;
			}
			return allPlayersLoaded;
		});
	}

	/// <summary>
	/// Only Defense exists, and any other value also returns its prefix.
	/// </summary>
	public static string GetPrefix(GameMode gameMode) {
		switch (gameMode) {
		default:
		case GameMode.Defense: return "def";
		}
	}

	public static string GetString(GameMode gameMode) {
		switch (gameMode) {
		default:
		case GameMode.Defense: return Localization.GetString(Localization.Key.GameMode_Defense);
		}
	}

	public static string GetString(PlayerCount playerCount) {
		switch (playerCount) {
		default:
		case PlayerCount._1: return "1";
		case PlayerCount._2: return "2";
		case PlayerCount._4: return "4";
		}
	}

	/// <summary>
	/// Public hook that UI code subscribes to. The three private fields below each hold a single
	/// callback, and the next request overwrites it.
	/// </summary>
	public static DelOnAddChat OnAddChat;
	private static DelOnCreateMatch onCreateMatch;
	private static DelOnFindMatches onFindMatches;
	private static DelOnConnectToMatch onConnectToMatch;
}
