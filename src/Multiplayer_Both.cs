/*
 * Routes every outgoing multiplayer message to either the server or the client implementation,
 * depending on the role stored by Instantiate. Instantiate must run first: it records the role,
 * clears IgnoreSendData and sets up the chosen side with the transport ids. Each Send_ method
 * returns at once when Multiplayer reports no active session. The data senders read the type byte
 * and the reliability flag from the payload object. The client receives both, while the server
 * receives only the type byte and the object.
 */
using System;
using UnityEngine;
using UnityEngine.Networking;
using BuildingModule;
using UnitModule;
using MapModule;

public static class Multiplayer_Both {
	
	public enum Type {
		Server,
		Client,
	}
	
	/// <summary>
	/// Role of this peer. IsServer and every Send_ method branch on it, so Instantiate must set it
	/// before any send.
	/// </summary>
	public static Multiplayer_Both.Type type;
	/// <summary>
	/// When true, the unit, game and building senders drop their data. Chat, lobby, loading,
	/// disconnect and player data are still sent. Instantiate resets it to false.
	/// </summary>
	public static bool IgnoreSendData;
	
	public static void Instantiate(Multiplayer_Both.Type type, int hostId, int connectionId, int reliableChannelId, int unreliableChannelId) {
		Multiplayer_Both.type = type;
		IgnoreSendData = false;
		// Any value other than Server, including an out-of-range cast, falls through to the client
		// setup.
		switch (type) {
		case Multiplayer_Both.Type.Server: Multiplayer_Server.Instantiate(hostId, connectionId, reliableChannelId, unreliableChannelId); break;
		case Multiplayer_Both.Type.Client:
		default: Multiplayer_Client.Instantiate(hostId, connectionId, reliableChannelId, unreliableChannelId); break;
		}
	}
	
	public static int GetRTT() {
		if (Multiplayer_Both.IsServer()) {
			return Multiplayer_Server.GetRTT();
		} else {
			return Multiplayer_Client.GetRTT();
		}
	}
	
	public static bool IsServer() {
		return (type == Multiplayer_Both.Type.Server);
	}
	
	public static void Send_LoadingState(int statePercent) {
		if (!Multiplayer.IsActive()) {return;}
		if (IsServer()) {
			Multiplayer_Server.Send_LoadingState(statePercent);
		} else {
			Multiplayer_Client.Send_LoadingState(statePercent);
		}
	}
	
	public static void Send_Chat(string text) {
		if (!Multiplayer.IsActive()) {return;}
		if (IsServer()) {
			Multiplayer_Server.Send_Chat(text);
		} else {
			Multiplayer_Client.Send_Chat(text);
		}
	}
	
	public static void Send_Lobby_Ready(bool ready) {
		if (!Multiplayer.IsActive()) {return;}
		if (IsServer()) {
			Multiplayer_Server.Send_Lobby_Ready(ready);
		} else {
			Multiplayer_Client.Send_Lobby_Ready(ready);
		}
	}
	
	public static void Send_Disconnect() {
		if (!Multiplayer.IsActive()) {return;}
		if (IsServer()) {
			Multiplayer_Server.Send_Disconnect();
		} else {
			Multiplayer_Client.Send_Disconnect();
		}
	}
	
	public static void Send_PlayerData(Player.Network_PlayerData networkPlayerData) {
		if (!Multiplayer.IsActive()) {return;}
		// The payload object decides its own type byte and channel. Unlike the unit, game and
		// building senders, this one does not check IgnoreSendData.
		byte typeByte = networkPlayerData.GetNetworkTypeByte();
		bool reliable = networkPlayerData.DoSendAsReliable();
		
		if (IsServer()) {
			Multiplayer_Server.Send_PlayerData(typeByte, networkPlayerData);
		} else {
			if (reliable) {
				Multiplayer_Client.Send_PlayerData_Reliable(typeByte, networkPlayerData);	
			} else {
				Multiplayer_Client.Send_PlayerData(typeByte, networkPlayerData);
			}
		}
	}
	
	/// <summary>
	/// Lets shared game code call a send on both peers while only the server transmits; on a client
	/// the call does nothing. The ClientOnly variants are the mirror image.
	/// </summary>
	public static void Send_UnitData_ServerOnly(Unit.Network_UnitData networkUnitData) {
		if (IsServer()) {
			Multiplayer_Both.Send_UnitData(networkUnitData);
		}
	}
	
	public static void Send_UnitData_ClientOnly(Unit.Network_UnitData networkUnitData) {
		if (!IsServer()) {
			Multiplayer_Both.Send_UnitData(networkUnitData);
		}
	}
	
	public static void Send_UnitData(Unit.Network_UnitData networkUnitData) {
		// Both the inactive-session check and IgnoreSendData end the call before the payload
		// object is read.
		if (!Multiplayer.IsActive() || Multiplayer_Both.IgnoreSendData) {return;}
		
		byte typeByte = networkUnitData.GetNetworkTypeByte();
		bool reliable = networkUnitData.DoSendAsReliable();
		
		if (IsServer()) {
			Multiplayer_Server.Send_UnitData(typeByte, networkUnitData);
		} else {
			// On the client the reliable flag selects the reliable channel id; otherwise the
			// message goes over the unreliable channel id.
			if (reliable) {
				Multiplayer_Client.Send_UnitData_Reliable(typeByte, networkUnitData);	
			} else {
				Multiplayer_Client.Send_UnitData(typeByte, networkUnitData);
			}
		}
	}
	
	public static void Send_GameData_ServerOnly(GameHandler.Network_GameData networkGameData) {
		if (IsServer()) {
			Multiplayer_Both.Send_GameData(networkGameData);
		}
	}
	
	public static void Send_GameData_ClientOnly(GameHandler.Network_GameData networkGameData) {
		if (!IsServer()) {
			Multiplayer_Both.Send_GameData(networkGameData);
		}
	}
	
	public static void Send_GameData(GameHandler.Network_GameData networkGameData) {
		if (!Multiplayer.IsActive() || Multiplayer_Both.IgnoreSendData) {return;}
		
		byte typeByte = networkGameData.GetNetworkTypeByte();
		bool reliable = networkGameData.DoSendAsReliable();
		
		if (IsServer()) {
			Multiplayer_Server.Send_GameData(typeByte, networkGameData);
		} else {
			if (reliable) {
				Multiplayer_Client.Send_GameData_Reliable(typeByte, networkGameData);	
			} else {
				Multiplayer_Client.Send_GameData(typeByte, networkGameData);
			}
		}
	}
	
	public static void Send_BuildingData_ServerOnly(Building.Network_BuildingData networkBuildingData) {
		if (IsServer()) {
			Multiplayer_Both.Send_BuildingData(networkBuildingData);
		}
	}
	
	public static void Send_BuildingData_ClientOnly(Building.Network_BuildingData networkBuildingData) {
		if (!IsServer()) {
			Multiplayer_Both.Send_BuildingData(networkBuildingData);
		}
	}
	
	public static void Send_BuildingData(Building.Network_BuildingData networkBuildingData) {
		if (!Multiplayer.IsActive() || Multiplayer_Both.IgnoreSendData) {return;}
		
		byte typeByte = networkBuildingData.GetNetworkTypeByte();
		bool reliable = networkBuildingData.DoSendAsReliable();
		
		if (IsServer()) {
			Multiplayer_Server.Send_BuildingData(typeByte, networkBuildingData);
		} else {
			if (reliable) {
				Multiplayer_Client.Send_BuildingData_Reliable(typeByte, networkBuildingData);	
			} else {
				Multiplayer_Client.Send_BuildingData(typeByte, networkBuildingData);
			}
		}
	}
}
