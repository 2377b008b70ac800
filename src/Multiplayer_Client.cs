/*
 * Implements the client side of a Unity NetworkTransport session: it keeps the ids handed over by
 * Instantiate, frames outgoing messages and dispatches incoming ones. Every message is one type
 * byte followed by a payload, sent on the reliable or unreliable channel. Instantiate adds the
 * local player to the match and hooks Update into a per-frame callback. Update drains pending
 * transport events and routes data messages by their first byte into Multiplayer_Match, the lobby
 * and the chat. HandleDisconnect removes the host and unhooks Update, with user feedback depending
 * on whether the game scene is loaded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using MapModule;

public static class Multiplayer_Client {
	
	/// <summary>
	/// Transport ids set by Instantiate and reused by every send, RTT query and disconnect.
	/// </summary>
	private static int hostId;
	private static int connectionId;
	private static int reliableChannelId;
	private static int unreliableChannelId;
	
	private static bool connectionAccepted;
	
	public static void Instantiate(int hostId, int connectionId, int reliableChannelId, int unreliableChannelId) {
		Multiplayer_Client.hostId = hostId;
		Multiplayer_Client.connectionId = connectionId;
		Multiplayer_Client.reliableChannelId = reliableChannelId;
		Multiplayer_Client.unreliableChannelId = unreliableChannelId;
		connectionAccepted = false;
		
		// Registers the local player from the saved name and a skeleton string; this record later
		// supplies the name and skeleton sent in the type 4 reply.
		Multiplayer.activeMultiplayerMatch.AddPlayer(Options.GetMultiplayerName(), Multiplayer.multiplayerSkeleton.SaveSkeleton(Skeleton.SaveType.SpriteName, Skeleton.SeparatorType.SingleCharacter), false, true);
		
		Dont_Destroy_Creator.updateFunc += Update;
	}
	
	public static int GetRTT() {
		byte error;
		int rtt = NetworkTransport.GetCurrentRTT(hostId, 1, out error);
		return rtt;
	}
	
	private static void Send_Unreliable(byte typeByte, byte[] byteArr) {
		Send(unreliableChannelId, typeByte, byteArr);
	}
	
	private static void Send_Unreliable(byte typeByte, string text) {
		Send(unreliableChannelId, typeByte, text);
	}
	
	private static void Send_Unreliable(byte typeByte, int i) {
		Send(unreliableChannelId, typeByte, i);
	}
	
	private static void Send_Unreliable(byte typeByte, byte b) {
		Send(unreliableChannelId, typeByte, b);
	}
	
	private static void Send_Reliable(byte typeByte, byte[] byteArr) {
		Send(reliableChannelId, typeByte, byteArr);
	}
	
	private static void Send_Reliable(byte typeByte, string text) {
		Send(reliableChannelId, typeByte, text);
	}
	
	private static void Send_Reliable(byte typeByte, int i) {
		Send(reliableChannelId, typeByte, i);
	}
	
	private static void Send_Reliable(byte typeByte, byte b) {
		Send(reliableChannelId, typeByte, b);
	}
	
	/// <summary>
	/// Frames a message as the type byte followed by the payload, e.g. type 5 with text "hi"
	/// becomes the bytes 5, 104, 105.
	/// </summary>
	private static void Send(int channelId, byte typeByte, byte[] byteArr) {
		
		List<byte> byteList = new List<byte> {typeByte};
		byteList.AddRange(byteArr);
		Send(channelId, byteList);
	}
	
	private static void Send(int channelId, byte typeByte, string text) {
		List<byte> byteList = new List<byte> {typeByte};
		byteList.AddRange(System.Text.Encoding.UTF8.GetBytes(text));
		Send(channelId, byteList);
	}
	
	private static void Send(int channelId, byte typeByte, int i) {
		List<byte> byteList = new List<byte> {typeByte};
		byteList.AddRange(BitConverter.GetBytes(i));
		Send(channelId, byteList);
	}
	
	private static void Send(int channelId, byte typeByte, byte b) {
		Send(channelId, new byte[] {typeByte, b});
	}
	
	private static void Send(int channelId, List<byte> byteList) {
		Send(channelId, byteList.ToArray());
	}
	
	private static void Send(int channelId, byte[] byteArr) {
		byte error;
		NetworkTransport.Send(hostId, connectionId, channelId, byteArr, byteArr.Length, out error);
		NetworkError networkError = (NetworkError) error;
	}
	
	public static void Send_Chat(string text) {
		Send_Reliable(5, text);
	}
	
	public static void Send_Lobby_Ready(bool ready) {
		// The bool travels as a 4-byte int through the int overload: true becomes type 6 followed
		// by 1, 0, 0, 0 on a little-endian machine.
		Send_Reliable(6, ready ? 1 : 0);
	}
	
	public static void Send_LoadingState(int statePercent) {
		// Only the low 8 bits of statePercent survive the byte cast, so it is meant to stay within
		// 0 to 255; 50 goes out as 8, 50.
		Send_Reliable(8, new byte[] {(byte) statePercent});
	}
	
	public static void Send_Disconnect() {
		byte error;
		NetworkTransport.Disconnect(hostId, connectionId, out error);
		
		NetworkError networkError = (NetworkError) error;
		// When the transport rejects the disconnect, HandleDisconnect runs directly so the local
		// teardown still happens.
		if (networkError != NetworkError.Ok) {
			HandleDisconnect(connectionId, 0);
		}
	}
	
	public static void Send_PlayerData(byte typeByte, Player.Network_PlayerData networkPlayerData) {
		Send_Unreliable(typeByte, networkPlayerData.Save());
	}
	
	public static void Send_PlayerData_Reliable(byte typeByte, Player.Network_PlayerData networkPlayerData) {
		Send_Reliable(typeByte, networkPlayerData.Save());
	}
	
	public static void Send_UnitData(byte typeByte, Unit.Network_UnitData networkUnitData) {
		Send_Unreliable(typeByte, networkUnitData.Save());
	}
	
	public static void Send_UnitData_Reliable(byte typeByte, Unit.Network_UnitData networkUnitData) {
		Send_Reliable(typeByte, networkUnitData.Save());
	}
	
	public static void Send_GameData(byte typeByte, GameHandler.Network_GameData networkGameData) {
		Send_Unreliable(typeByte, networkGameData.Save());
	}
	
	public static void Send_GameData_Reliable(byte typeByte, GameHandler.Network_GameData networkGameData) {
		Send_Reliable(typeByte, networkGameData.Save());
	}
	
	public static void Send_BuildingData(byte typeByte, Building.Network_BuildingData networkBuildingData) {
		Send_Unreliable(typeByte, networkBuildingData.Save());
	}
	
	public static void Send_BuildingData_Reliable(byte typeByte, Building.Network_BuildingData networkBuildingData) {
		Send_Reliable(typeByte, networkBuildingData.Save());
	}
	
	private static void Update() {
		int recHostId;
		int connectionId;
		int channelId;
		// One 1024-byte buffer is reused for every event this frame; the first byte of a data
		// message is its type.
		byte[] recBuffer = new byte[1024];
		int bufferSize = 1024;
		int dataSize;
		byte error;
		NetworkEventType recNetworkEvent;
		NetworkError networkError;
		
		// Loops until the transport reports no more events, an error, or the session ends, so all
		// queued messages are handled in one frame.
		do {
			if (!Multiplayer.IsActive()) {break;}
			
			recNetworkEvent = NetworkTransport.Receive(out recHostId, out connectionId, out channelId, recBuffer, bufferSize, out dataSize, out error);
			networkError = (NetworkError) error;
			
			switch (networkError) {
			default: Debug.Log("Network Error: " + networkError); break;
				
			case NetworkError.Ok:
				
				switch (recNetworkEvent) {
				case NetworkEventType.ConnectEvent:
					connectionAccepted = true;
					Debug.Log("Connect Event recHostId:" + recHostId + "; connectionId:" + connectionId + "; channelId:" + channelId);
					break;
					
				case NetworkEventType.DataEvent:
					// Messages of one byte or less are skipped; data is everything after the type
					// byte, so below it always holds at least one byte.
					if (dataSize > 1) {
						byte[] data = MyUtils.SubstringByteArr(recBuffer, 1, dataSize - 1);
						switch (recBuffer[0]) {
						case 0: break; //Connected!
						case 1: break; //Connection Refused
						case 2: //Accepted
							// Accepted payload: assigned player id, server version, game mode,
							// player count. The length checks ignore a short message instead of
							// indexing past it.
							if (data.Length < 2) {break;}
							int newPlayerId = (int) data[0];
							byte serverVersion = data[1];
							Debug.Log("Server version: " + serverVersion + "; My Version: " + GameHandler.versionByte);
							if (serverVersion != GameHandler.versionByte) {
								//Version mismatch
								MultiplayerScene.instance.SetActiveSub(MultiplayerScene.Sub.Main);
								MultiplayerScene.instance.SetCursorMenuActive(false);
								Window_InfoDialog.Show(Localization.GetString(Localization.Key.HostRunningDifferentVersion), () => {
									MultiplayerScene.instance.SetCursorMenuActive(true);
								});
								// On a version mismatch the menu returns to its main page, a
								// dialog is shown and the client disconnects without taking the
								// assigned id.
								Send_Disconnect();
							} else {
								if (data.Length < 4) {break;}
								Multiplayer_Match.SetMyId(newPlayerId);
								Multiplayer.GameMode gameMode = (Multiplayer.GameMode) data[2];
								Multiplayer.PlayerCount playerCount = (Multiplayer.PlayerCount) data[3];
								Multiplayer.gameMode = gameMode;
								Multiplayer.playerCount = playerCount;
								
								// Replies on the reliable channel with type 4 carrying
								// "name:skeleton" of the local player.
								Send_Reliable(4, Multiplayer_Match.GetPlayerMe().name + ":" + Multiplayer_Match.GetPlayerMe().skeletonString);
							}
							break;
						case 3: //Player Sync
							// The whole payload is one UTF-8 string describing all players, loaded
							// by Multiplayer_Match before the lobby view is refreshed.
							string syncStr = System.Text.Encoding.UTF8.GetString(data);
							Multiplayer_Match.LoadSaveStringAllPlayers(syncStr);
							MultiplayerScene_Menu_Lobby.Refresh();
							break;
						case 4: break; //"Sync Ready" Server receives
						case 5: //Chat Message Receive
							string chatText = System.Text.Encoding.UTF8.GetString(data);
							string[] chatSplit = MyUtils.SplitString(chatText, ":");
							// Chat format is "playerId:text". Everything after the first ':' is
							// the text. An unparsable id becomes -1.
							if (chatSplit == null || chatSplit.Length < 2) {break;}
							int fromPlayerId = MyUtils.Parse_Int(chatSplit[0], -1);
							Multiplayer.AddChat(Multiplayer_Match.GetPlayer(fromPlayerId), chatText.Substring(chatText.IndexOf(':') + 1));
							break;
						case 6: //Ready State
							if (data.Length < 2) {break;}
							int readyState_playerId = (int) data[0];
							// Payload is player id then a flag byte; only a value of exactly 1
							// counts as ready.
							bool ready = data[1] == (byte) 1;
							Multiplayer_Match.SetReadyState(readyState_playerId, ready);
							MultiplayerScene_Menu_Lobby.Refresh();
							break;
						case 7: //Strt Mltplyr Lvl
							MultiplayerScene_Menu_Lobby.CursorMenuActive(false);
							SyncWorkshopItems();
							break;
						case 8: //Loading State receive
							if (data.Length < 2) {break;}
							int loading_playerId = (int) data[0];
							int loading_Percent = (int) data[1];
							var loadingPlayer = Multiplayer_Match.GetPlayer(loading_playerId);
							if (loadingPlayer == null) {break;}
							// Percent is scaled to 0..1, e.g. 50 becomes 0.5; an unknown player id
							// is ignored.
							loadingPlayer.SetLoadingProgress((float) loading_Percent / 100f);
							break;
						case 9: //Player disconnected receive
							// The payload has at least one byte here, so data[0], the leaving
							// player's id, is always present.
							int dc_playerId = (int) data[0];
							Multiplayer_Match.RemovePlayer(dc_playerId);
							MultiplayerScene_Menu_Lobby.Refresh();
							break;
						case 16: //Player Data
						case 17:
						case 18:
						case 19:
						case 20:
						case 21:
						case 22:
						case 23:
							// Type bytes 16 to 23 share this path: the first payload byte is the
							// player id, and the rest, possibly empty, is handed over as that
							// player's data.
							int pData_playerId = (int) data[0];
							byte[] playerdata = MyUtils.SubstringByteArr(data, 1, data.Length - 1);
							Multiplayer_Match.SetPlayerData(pData_playerId, playerdata);
							break;
						case 48: //Unit Data
						case 49:
						case 50:
						case 51:
						case 52:
						case 53:
						case 54:
						case 55:
							// Unit, game and building payloads are passed whole to
							// Multiplayer_Match, without the type byte.
							Multiplayer_Match.SetUnitData(data);
							break;
						case 80: //Game Data
						case 81:
						case 82:
						case 83:
							Multiplayer_Match.SetGameData(data);
							break;
						case 112: //Building Data
						case 113:
						case 114:
						case 115:
							Multiplayer_Match.SetBuildingData(data);
							break;
						}
					}
					
					break;
					
				case NetworkEventType.DisconnectEvent:
					HandleDisconnect(connectionId, 0);
					break;
				}
				break;
				
			// A timeout reports disconnect method 1, and the loop then stops because the error is
			// not Ok.
			case NetworkError.Timeout:
				Debug.Log("Network Error: " + networkError + "; recHostId:" + recHostId + "; connectionId:" + connectionId + "; channelId:" + channelId);
				HandleDisconnect(connectionId, 1);
				break;
			}
			
		} while (networkError == NetworkError.Ok && recNetworkEvent != NetworkEventType.Nothing && Multiplayer.IsActive());
	}
	
	/// <summary>
	/// Retries every 0.5 seconds via FunctionTimer until Multiplayer.SyncWorkshopItems reports
	/// true, then starts the game.
	/// </summary>
	private static void SyncWorkshopItems() {
		if (Multiplayer.SyncWorkshopItems()) {
			Multiplayer.BeginGame();
		} else {
			FunctionTimer.NewFunc(SyncWorkshopItems, 0.5f);
		}
	}

	private static void HandleDisconnect(int connectionId, int disconnectMethodType) {
		//disconnectMethodType
		//0 - Safe Disconnect
		//1 - Timed Out
		
		int disconnectPlayerType = 0; //0 - my player; 1 - server; 2 - different player
		
		// The own connection id is tested first, then 0 counts as the server and any other id as
		// another player; e.g. id 3 while this client holds 1 gives type 2.
		if (connectionId == Multiplayer_Client.connectionId) {
			disconnectPlayerType = 0;
		} else if (connectionId == 0) {
			disconnectPlayerType = 1;
		} else {
			disconnectPlayerType = 2;
		}
		
		// In the game scene, losing this player or the server removes the host and unhooks Update
		// so Receive stops polling it. Another player's loss only goes to the defense logic, which
		// is told in every case.
		if (SceneManager.GetActiveScene().name == "GameScene") {
			//In Game
			switch (disconnectPlayerType) {
			case 0: //My player
			case 1: //Server
				NetworkTransport.RemoveHost(hostId);
				Multiplayer.Disconnect();
				Dont_Destroy_Creator.updateFunc -= Update;
				break;
			case 2: break; //Different player
			}
			
			GameHandlerLogic_Multiplayer_Defense.HandleDisconnect(disconnectPlayerType, disconnectMethodType);
		} else {
			//In Menu
			switch (disconnectMethodType) {
			case 0:
				NetworkTransport.RemoveHost(hostId);
				Multiplayer.Disconnect();
				Dont_Destroy_Creator.updateFunc -= Update;
				Window_LoadingMessages.FinalMessage(null);
				break;
			case 1:
				NetworkTransport.RemoveHost(hostId);
				Multiplayer.Disconnect();
				Dont_Destroy_Creator.updateFunc -= Update;
				MultiplayerScene.instance.SetActiveSub(MultiplayerScene.Sub.Main);
				MultiplayerScene.instance.gameObject.SetActive(false);
				Window_InfoDialog.Show(Localization.GetString(Localization.Key.TimedOut), () => {
					MultiplayerScene.instance.gameObject.SetActive(true);
				});
				break;
			}
			
		}
	}

}
