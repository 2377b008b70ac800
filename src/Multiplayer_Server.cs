/*
 * Runs the host side of a relay-based multiplayer match on Unity's low-level NetworkTransport API,
 * both as a message hub and as a player. Every message is a byte array whose first byte is a type
 * code and whose remaining bytes are the payload. Instantiate stores the host and channel ids,
 * adds the local player, and hooks Update into the per-frame loop. Update first waits for the
 * relay connect event, then drains incoming client events into HandleServerData. HandleServerData
 * rebroadcasts each message by type, and anything addressed to connection 0 is applied in-process
 * by HandleLocalData. The public Send_ methods feed the host's own actions through the same
 * HandleServerData path as client messages.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System;

public static class Multiplayer_Server {

    /// <summary>
    /// Signature of the callback raised from Update when the relay reports its connect event; the
    /// argument is always true there.
    /// </summary>
    public delegate void OnRelayConnectionReadyEvent(bool relayConnectionReady);
    public static event OnRelayConnectionReadyEvent OnRelayConnectionReady;
    /// <summary>
    /// Reset by Instantiate and set only by the relay ConnectEvent in Update; until it is true,
    /// Update does not poll for client traffic.
    /// </summary>
    private static bool relayConnectionReady;

    /// <summary>
    /// Filled by Instantiate. connectionId is the server's own connection: it tags locally
    /// originated messages as their sender, and HandleDisconnect compares against it to recognise a
    /// server-side disconnect.
    /// </summary>
    private static int hostId, connectionId, reliableChannelId, unreliableChannelId;

    /// <summary>
    /// Must run before any Send_ or receive call, since every send uses these ids and
    /// Multiplayer.activeMultiplayerMatch must already exist.
    /// </summary>
    public static void Instantiate(int hostId, int connectionId, int reliableChannelId, int unreliableChannelId) {
        relayConnectionReady = false;
        Multiplayer_Server.hostId = hostId;
        Multiplayer_Server.connectionId = connectionId;
        Multiplayer_Server.reliableChannelId = reliableChannelId;
        Multiplayer_Server.unreliableChannelId = unreliableChannelId;

        // The local player is registered under connection id 0, the id that SendTo diverts to
        // HandleLocalData instead of the network.
        Multiplayer.activeMultiplayerMatch.AddPlayer(0, true, true, Options.GetMultiplayerName(), Multiplayer.multiplayerSkeleton.SaveSkeleton(Skeleton.SaveType.SpriteName, Skeleton.SeparatorType.SingleCharacter));
        // Update runs every frame from here on, until a teardown branch in HandleDisconnect
        // removes it.
        Dont_Destroy_Creator.updateFunc += Update;
    }

    public static bool IsRelayConnectionReady()
    {
        return relayConnectionReady;
    }

    private static List<Multiplayer_Player> GetPlayerList() {
        return Multiplayer.activeMultiplayerMatch.playerList;
    }

    public static int GetRTT() {
        byte ByteError;
        int roundTripTime = NetworkTransport.GetCurrentRTT(hostId, 1, out ByteError);
        return roundTripTime;
    }

    //////////
    // Send Messages
    private static void SendToAll_Reliable(byte typeByte, string text)
    {
        SendToAll(reliableChannelId, typeByte, text);
    }
    private static void SendToAll_Reliable(byte typeByte, byte b)
    {
        SendToAll(reliableChannelId, typeByte, b);
    }
    private static void SendToAll_Reliable(byte typeByte, byte[] byteArr)
    {
        SendToAll(reliableChannelId, typeByte, byteArr);
    }

    /// <summary>
    /// Iterates every player, including the local one on connection 0, so the host also receives
    /// its own broadcasts through HandleLocalData.
    /// </summary>
    private static void SendToAll(int channelId, byte typeByte, string text)
    {
        foreach (Multiplayer_Player server_Player in GetPlayerList())
        {
            SendTo(server_Player.connectionId, channelId, typeByte, text);
        }
    }
    private static void SendToAll(int channelId, byte typeByte, byte b)
    {
        foreach (Multiplayer_Player server_Player in GetPlayerList())
        {
            SendTo(server_Player.connectionId, channelId, typeByte, b);
        }
    }
    private static void SendToAll(int channelId, byte typeByte, byte[] byteArr)
    {
        foreach (Multiplayer_Player server_Player in GetPlayerList())
        {
            SendTo(server_Player.connectionId, channelId, typeByte, byteArr);
        }
    }

    private static void SendToAllExcept_Unreliable(int exceptConnectionId, byte typeByte, List<byte> byteList)
    {
        SendToAllExcept(exceptConnectionId, unreliableChannelId, typeByte, byteList.ToArray());
    }
    private static void SendToAllExcept_Unreliable(int exceptConnectionId, byte typeByte, byte[] byteArr)
    {
        SendToAllExcept(exceptConnectionId, unreliableChannelId, typeByte, byteArr);
    }
    private static void SendToAllExcept_Unreliable(int exceptConnectionId, byte typeByte, string text)
    {
        SendToAllExcept(exceptConnectionId, unreliableChannelId, typeByte, text);
    }
    private static void SendToAllExcept_Reliable(int exceptConnectionId, byte typeByte, List<byte> byteList)
    {
        SendToAllExcept(exceptConnectionId, reliableChannelId, typeByte, byteList.ToArray());
    }
    private static void SendToAllExcept_Reliable(int exceptConnectionId, byte typeByte, byte[] byteArr)
    {
        SendToAllExcept(exceptConnectionId, reliableChannelId, typeByte, byteArr);
    }
    private static void SendToAllExcept_Reliable(int exceptConnectionId, byte typeByte, string text)
    {
        SendToAllExcept(exceptConnectionId, reliableChannelId, typeByte, text);
    }
    /// <summary>
    /// Skips only the player whose connectionId matches, so a sender does not get its own update
    /// echoed back.
    /// </summary>
    private static void SendToAllExcept(int exceptConnectionId, int channelId, byte typeByte, byte[] byteArr)
    {
        foreach (Multiplayer_Player server_Player in GetPlayerList()) {
            if (server_Player.connectionId == exceptConnectionId) continue;
            SendTo(server_Player.connectionId, channelId, typeByte, byteArr);
        }
    }
    private static void SendToAllExcept(int exceptConnectionId, int channelId, byte typeByte, string text) {
        foreach (Multiplayer_Player server_Player in GetPlayerList()) {
            if (server_Player.connectionId == exceptConnectionId) continue;
            SendTo(server_Player.connectionId, channelId, typeByte, text);
        }
    }

    private static void SendTo_Reliable(int connectionId, byte typeByte, string text)
    {
        SendTo(connectionId, reliableChannelId, typeByte, text);
    }
    private static void SendTo_Reliable(int connectionId, byte typeByte, int i)
    {
        SendTo(connectionId, reliableChannelId, typeByte, i);
    }
    private static void SendTo_Reliable(int connectionId, byte typeByte, byte b)
    {
        SendTo(connectionId, reliableChannelId, typeByte, b);
    }
    private static void SendTo_Reliable(int connectionId, byte typeByte, byte[] byteArr)
    {
        SendTo(connectionId, reliableChannelId, typeByte, byteArr);
    }

    private static void SendTo(int connectionId, int channelId, byte typeByte, string text)
    {
        // Frame layout: type byte first, then the UTF-8 text. For example, type 5 with "hi"
        // becomes {5, 104, 105}.
        List<byte> byteList = new List<byte>() { typeByte };
        byteList.AddRange(System.Text.Encoding.UTF8.GetBytes(text));
        SendTo(connectionId, channelId, byteList);
    }
    private static void SendTo(int connectionId, int channelId, byte typeByte, int i)
    {
        List<byte> byteList = new List<byte>() { typeByte };
        // BitConverter produces four bytes in the machine's byte order, so the frame is five bytes
        // long.
        byteList.AddRange(BitConverter.GetBytes(i));
        SendTo(connectionId, channelId, byteList);
    }
    private static void SendTo(int connectionId, int channelId, byte typeByte, byte b)
    {
        SendTo(connectionId, channelId, new byte[] { typeByte, b });
    }
    private static void SendTo(int connectionId, int channelId, byte typeByte, byte[] byteArr)
    {
        List<byte> byteList = new List<byte>() { typeByte };
        byteList.AddRange(byteArr);
        SendTo(connectionId, channelId, byteList.ToArray());
    }
    private static void SendTo(int connectionId, int channelId, List<byte> byteList)
    {
        SendTo(connectionId, channelId, byteList.ToArray());
    }
    /// <summary>
    /// The single exit point for every send: connection 0 is the local player, handled in-process,
    /// and any other id goes out through NetworkTransport.
    /// </summary>
    private static void SendTo(int connectionId, int channelId, byte[] byteArr)
    {
        if (connectionId == 0)
        {
            HandleLocalData(byteArr);
        }
        else {
            byte ByteError;
            NetworkTransport.Send(hostId, connectionId, channelId, byteArr, byteArr.Length, out ByteError);
            NetworkError networkError = (NetworkError)ByteError;
            // A failed send is only logged; the message is neither retried nor queued.
            if (networkError != NetworkError.Ok) Debug.Log("Send Error: " + networkError);
        }
    }

    /// <summary>
    /// Builds the same frame as SendTo but returns it, so the host can inject its own messages into
    /// HandleServerData.
    /// </summary>
    private static byte[] GetSendByteArr(byte typeByte, string text)
    {
        List<byte> byteList = new List<byte>() { typeByte };
        byteList.AddRange(System.Text.Encoding.UTF8.GetBytes(text));
        return byteList.ToArray();
    }
    private static byte[] GetSendByteArr(byte typeByte, int i)
    {
        List<byte> byteList = new List<byte>() { typeByte };
        byteList.AddRange(BitConverter.GetBytes(i));
        return byteList.ToArray();
    }


    //////////
    // Sync Calls
    public static void Send_Chat(string text) {
        // The host's chat takes the same route as a client's chat, so it is prefixed with the
        // host's id and reaches every player, the host included.
        HandleServerData((byte)5, text);
    }
    public static void Send_Lobby_Ready(bool ready) {
        Debug.Log("Begin Match!");
        // Type 7 is the begin-match message; its payload byte is fixed at 1 and the ready argument
        // is not read.
        byte[] byteArr = new byte[] { 7, 1 };
        HandleServerData(byteArr);
    }

    public static void Send_Disconnect() {
        // Type 9 is broadcast to all players before the host is torn down.
        byte[] disconnectByteArr = new byte[] { 9, 0 };
        HandleServerData(disconnectByteArr);
        byte ByteError;
        // If the host cannot be disconnected cleanly, HandleDisconnect is called with the server's
        // own connectionId, which selects its server teardown branch.
        NetworkTransport.DisconnectNetworkHost(hostId, out ByteError);
        NetworkError networkError = (NetworkError)ByteError;
        if (networkError == NetworkError.Ok) {
        } else HandleDisconnect(connectionId, 0);
    }

    public static void Send_LoadingState(int statePercent)
    {
        // The cast keeps only the low byte, so the value should stay within 0..255. For example,
        // 300 would arrive as 44.
        byte[] byteArr = new byte[] { 8, (byte)statePercent };
        HandleServerData(byteArr);
    }

    /// <summary>
    /// typeByte decides the routing in HandleServerData. For types 16 to 23 the sender's id is
    /// inserted before the Save() bytes.
    /// </summary>
    public static void Send_PlayerData(byte typeByte, Player.Network_PlayerData networkPlayerData) {
        HandleServerData(typeByte, networkPlayerData.Save());
    }

    public static void Send_UnitData(byte typeByte, Unit.Network_UnitData networkUnitData) {
        HandleServerData(typeByte, networkUnitData.Save());
    }
    public static void Send_GameData(byte typeByte, GameHandler.Network_GameData networkGameData) {
        HandleServerData(typeByte, networkGameData.Save());
    }
    public static void Send_BuildingData(byte typeByte, Building.Network_BuildingData networkBuildingData)
    {
        HandleServerData(typeByte, networkBuildingData.Save());
    }

    //////////
    // Receive Data
    private static void Update() {
        int recHostId, connectionId, channelId;
        // A single 1024-byte buffer is reused for every Receive this frame; a message longer than
        // bufferSize comes back as a non-Ok error and falls into the default log branch.
        byte[] recBuffer = new byte[1024];
        int bufferSize = 1024;
        int dataSize;
        byte ByteError;
        NetworkError networkError;
        NetworkEventType recData;
        // Drains relay events until the relay reports Nothing. In a do-while, continue jumps to
        // the condition, so a non-Ok error ends the loop for this frame.
        do
        {
            if (!Multiplayer.IsActive()) break;
            recData = NetworkTransport.ReceiveRelayEventFromHost(hostId, out ByteError);
            networkError = (NetworkError)ByteError;
            if (networkError != NetworkError.Ok) continue;

            switch (recData) {
                case NetworkEventType.Nothing: break;
                case NetworkEventType.ConnectEvent:
                    Debug.Log("ReceiveRelayEventFromHost: recData:" + recData + "; networkError:" + networkError);
                    // Stays true from here on; it opens the client receive loop below and is
                    // reported to any OnRelayConnectionReady subscribers.
                    relayConnectionReady = true;
                    if (OnRelayConnectionReady != null) OnRelayConnectionReady(true);
                    break;
                default:
                    Debug.Log("ReceiveRelayEventFromHost: recData:" + recData + "; networkError:" + networkError);
                    break;
            }
        } while (networkError == NetworkError.Ok && recData != NetworkEventType.Nothing);

        if (relayConnectionReady) {
            NetworkEventType networkEvent;
            do {
                if (!Multiplayer.IsActive()) break;
                // Keeps receiving until Nothing or any error, so a burst of messages is all
                // handled within one frame.
                networkEvent = NetworkTransport.Receive(out recHostId, out connectionId, out channelId, recBuffer, bufferSize, out dataSize, out ByteError);
                networkError = (NetworkError)ByteError;
                switch (networkError) {
                    case NetworkError.Ok:
                        switch (networkEvent) {
                            case NetworkEventType.Nothing: break;
                            case NetworkEventType.ConnectEvent:
                                Debug.Log("Connect Event recHostId:" + recHostId + "; connectionId:" + connectionId + "; channelId:" + channelId);
                                // The new player gets an id from the match. The name and skeleton
                                // start empty and are filled in later by a type 4 message.
                                Multiplayer_Player server_Player = Multiplayer.activeMultiplayerMatch.AddPlayer(connectionId, false, false, "", "");
                                MultiplayerScene_Menu_Lobby.Refresh();
                                // Type 2 handshake to the new client: its assigned player id, the
                                // game version byte, the game mode and the player count, one byte
                                // each.
                                SendTo_Reliable(connectionId, (byte)2, new byte[] { (byte)server_Player.id, GameHandler.versionByte, (byte)(int)Multiplayer.gameMode, (byte)(int)Multiplayer.playerCount });
                                break;
                            case NetworkEventType.DataEvent:
                                // Only frames with at least one payload byte are processed. A lone
                                // type byte is dropped, because handlers such as type 6 read
                                // byteArrNoType[0].
                                if (dataSize > 1) {
                                    HandleServerData(recHostId, connectionId, channelId, recBuffer, dataSize);
                                }
                                break;
                            case NetworkEventType.DisconnectEvent:
                                HandleDisconnect(connectionId, 0);
                                break;
                            case NetworkEventType.BroadcastEvent: break;
                        } break;
                    // A timeout is treated as a lost connection and passed to HandleDisconnect
                    // with method 1; it also ends the receive loop for this frame.
                    case NetworkError.Timeout:
                        Debug.Log("Network Error: " + networkError + "; recHostId:" + recHostId + "; connectionId:" + connectionId + "; channelId:" + channelId);
                        HandleDisconnect(connectionId, 1);
                        break;
                    default:
                        Debug.Log("Network Error: " + networkError);
                        break;
                }
            } while (networkError == NetworkError.Ok && networkEvent != NetworkEventType.Nothing);
        }
    }


    private static void HandleServerData(byte typeByte, string str) {
        byte[] byteArr = GetSendByteArr(typeByte, str);
        HandleServerData(byteArr);
    }
    private static void HandleServerData(byte typeByte, byte[] byteArr) {
        List<byte> byteList = new List<byte>() { typeByte };
        byteList.AddRange(byteArr);
        HandleServerData(byteList.ToArray());
    }
    private static void HandleServerData(byte[] recBuffer) {
        // Locally originated messages borrow the server's own connectionId and the reliable
        // channel, so HandleServerData treats them like a client message from the host.
        HandleServerData(hostId, connectionId, reliableChannelId, recBuffer, recBuffer.Length);
    }

    private static void HandleServerData(int recHostId, int connectionId, int channelId, byte[] recBuffer, int dataSize) {
        // id is the sender's player id; idByte is prepended to rebroadcasts so receivers know
        // which player the data belongs to.
        int id = Multiplayer_Match.GetId(connectionId);
        byte idByte = (byte)id;
        // The payload is the bytes after the type byte. It is bounded by dataSize because
        // recBuffer may be the 1024-byte receive buffer, most of which is unused.
        byte[] byteArrNoType = MyUtils.SubstringByteArr(recBuffer, 1, dataSize - 1);
        byte typeByte = recBuffer[0];
        switch (typeByte) {
            // Types 0 to 3 are ignored when received; the server only sends 2 and 3 to clients.
            case 0: break;
            case 1: break;
            case 2: break;
            case 3: break;
            case 4:
                // Expects "name:skeleton". Input that splits into fewer than two parts is dropped
                // without changing the player.
                string nameSkeleton = System.Text.Encoding.UTF8.GetString(byteArrNoType);
                string[] nameSkeletonArr = MyUtils.SplitString(nameSkeleton, ":");
                if (nameSkeletonArr == null || nameSkeletonArr.Length < 2) break;
                Multiplayer_Match.SetPlayerName_ConnectionId(connectionId, nameSkeletonArr[0]);
                Multiplayer_Match.SetPlayerSkeletonString_ConnectionId(connectionId, nameSkeletonArr[1]);
                MultiplayerScene_Menu_Lobby.Refresh();
                // After any profile change, every player receives the full player list as a type 3
                // message, so clients stay in sync with the server's copy.
                SendToAll_Reliable((byte)3, Multiplayer_Match.GetSaveStringAllPlayers());
                break;
            case 5:
                string text = System.Text.Encoding.UTF8.GetString(byteArrNoType);
                // Prefixes the sender id, so "hi" from player 2 is broadcast as "2:hi".
                string data = id + ":" + text;
                SendToAll_Reliable((byte)5, data);
                break;
            case 6:
                // Ready state: only the first payload byte is forwarded, with the sender id placed
                // before it.
                SendToAll_Reliable((byte)6, new byte[] { idByte, byteArrNoType[0] });
                break;
            case 7:
                SendToAll_Reliable(typeByte, byteArrNoType);
                break;
            case 8:
                List<byte> stateLoadingPercentList = new List<byte>() { idByte };
                stateLoadingPercentList.AddRange(byteArrNoType);
                // Loading progress goes to everyone except the sender, as {senderId, percent}.
                SendToAllExcept_Reliable(connectionId, typeByte, stateLoadingPercentList);
                break;
            case 9:
                SendToAll_Reliable(typeByte, byteArrNoType);
                break;

            // Unreliable
            case 16:
                // Player data on the unreliable channel: sender id first, then the payload, sent
                // to everyone but the sender.
                List<byte> playerDataList = new List<byte>() { idByte };
                playerDataList.AddRange(byteArrNoType);
                SendToAllExcept_Unreliable(connectionId, typeByte, playerDataList);
                break;

            // Reliable
            case 17:
            case 18:
            case 19:
            case 20:
            case 21:
            case 22:
            case 23:
                // Types 17 to 23 carry player data like type 16, but on the reliable channel.
                List<byte> dataList = new List<byte>() { idByte };
                dataList.AddRange(byteArrNoType);
                SendToAllExcept_Reliable(connectionId, typeByte, dataList);
                break;

            //Unit
            case 48:
            case 50:
            case 51:
            case 52:
            case 53:
            case 54:
            case 55:
                // Unit messages are forwarded unchanged, without a sender id, to everyone but the
                // sender. Type 49 alone uses the unreliable channel.
                SendToAllExcept_Reliable(connectionId, typeByte, byteArrNoType);
                break;
            case 49:
                SendToAllExcept_Unreliable(connectionId, typeByte, byteArrNoType);
                break;

            //Game
            case 80:
            case 81:
            case 82:
            case 83:
                // Game-state types 80 to 83 are forwarded reliably and unchanged to everyone but
                // the sender.
                SendToAllExcept_Reliable(connectionId, typeByte, byteArrNoType);
                break;

            //Building
            case 112:
            case 113:
            case 114:
            case 115:
                // Building types 112 to 115 follow the same pattern as the game-state types.
                SendToAllExcept_Reliable(connectionId, typeByte, byteArrNoType);
                break;
        }
    }

    // Receive Data, Handle Server Data Locally to avoid network traffic
    private static void HandleLocalData(byte[] byteArr) {
        // Splits a complete frame into its type byte and payload, the same split HandleServerData
        // makes.
        byte[] byteArrNoType = MyUtils.SubstringByteArr(byteArr, 1, byteArr.Length - 1);
        byte typeByte = byteArr[0];

        HandleLocalData(typeByte, byteArrNoType);
    }

    /// <summary>
    /// Applies broadcasts to the host's own game state. Types the server only sends to clients,
    /// such as 2 and 3, have no case here and are ignored.
    /// </summary>
    private static void HandleLocalData(byte typeByte, byte[] byteArrNoType) {
        switch (typeByte) {
            case 5:
                string text = System.Text.Encoding.UTF8.GetString(byteArrNoType);
                // Splitting at most into two parts keeps colons inside the message: "2:a:b" gives
                // id "2" and text "a:b". An unparsable id becomes -1.
                string[] textArr = text.Split(new char[] { ':' }, 2);
                int id = MyUtils.Parse_Int(textArr[0], -1);
                Multiplayer.AddChat(Multiplayer_Match.GetPlayer(id), textArr[1]);
                break;
            case 6:
                int playerId = byteArrNoType[0];
                // Any second byte other than 1 means not ready.
                bool state = (byteArrNoType[1] == 1);
                Multiplayer_Match.SetReadyState(playerId, state);
                MultiplayerScene_Menu_Lobby.Refresh();
                break;
            case 7:
                MultiplayerScene_Menu_Lobby.CursorMenuActive(false);
                // Starts the polling loop in SyncWorkshopItems, which starts the game once syncing
                // succeeds.
                SyncWorkshopItems();
                break;
            case 8:
                int loadingPlayerId = byteArrNoType[0];
                int percent = byteArrNoType[1];
                // The percent byte is scaled to 0..1, so 50 becomes 0.5.
                Multiplayer_Match.GetPlayer(loadingPlayerId).SetLoadingProgress((float)percent / 100f);
                break;
            case 9:
                int disconnectPlayerId = byteArrNoType[0];
                MultiplayerScene_Menu_Lobby.Refresh();
                break;

            // Player
            case 16:
            case 17:
            case 18:
            case 19:
            case 20:
            case 21:
            case 22:
            case 23:
                // The first payload byte is the owning player id inserted by HandleServerData; the
                // rest is passed to SetPlayerData.
                int pid = byteArrNoType[0];
                byte[] nodeId = MyUtils.SubstringByteArr(byteArrNoType, 1, byteArrNoType.Length - 1);
                Multiplayer_Match.SetPlayerData(pid, nodeId);
                break;

            // Unit
            case 48:
            case 49:
            case 50:
            case 51:
            case 52:
            case 53:
            case 54:
            case 55:
                // Unit, game and building payloads carry no sender id, so the whole payload is
                // handed over.
                Multiplayer_Match.SetUnitData(byteArrNoType);
                break;

            // Game
            case 80:
            case 81:
            case 82:
            case 83:
                Multiplayer_Match.SetGameData(byteArrNoType);
                break;

            // Building
            case 112:
            case 113:
            case 114:
            case 115:
                Multiplayer_Match.SetBuildingData(byteArrNoType);
                break;
        }
    }


    private static void SyncWorkshopItems()
    {
        // Retries every 0.5 seconds through FunctionTimer until Multiplayer.SyncWorkshopItems
        // returns true, then calls BeginGame once.
        if (Multiplayer.SyncWorkshopItems()) {
            Multiplayer.BeginGame();
        } else {
            FunctionTimer.NewFunc(SyncWorkshopItems, .5f);
        }
    }

    //////////
    // Handle Disconnect
    private static void HandleDisconnect(int connectionId, int disconnectMethodType) {
        // disconnectMethodType: 0 means clean disconnect, 1 means timeout
        int localServerClientMethod = 0;
        // The server's own connection is checked first, so if it were also 0 it would count as a
        // server disconnect, not a client disconnect.
        if (connectionId == Multiplayer_Server.connectionId)        localServerClientMethod = 0;
        else if (connectionId == 0)                                 localServerClientMethod = 1;
        else                                                        localServerClientMethod = 2;
        // localServerClientMethod: 0 - Server Disconnected, 1 - Client Disconnected, 2 - External Disconnect

        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "GameScene") {
            // In Game, kill everybody and go back to lobby
            switch (localServerClientMethod) {
                case 0:
                    NetworkTransport.RemoveHost(hostId);
                    Multiplayer.Disconnect();
                    Dont_Destroy_Creator.updateFunc -= Update;
                    break;
                case 1:
                    NetworkTransport.RemoveHost(hostId);
                    Multiplayer.Disconnect();
                    Dont_Destroy_Creator.updateFunc -= Update;
                    break;
                case 2:
                    NetworkTransport.RemoveHost(hostId);
                    Multiplayer.Disconnect();
                    Dont_Destroy_Creator.updateFunc -= Update;
                    break;
            }
            // Once the transport is torn down, the game logic is told who disconnected and how.
            GameHandlerLogic_Multiplayer_Defense.HandleDisconnect(localServerClientMethod, disconnectMethodType);
        } else {
            switch (localServerClientMethod) {
                // Outside the game, losing the server or the local player tears down the host,
                // removes the per-frame Update hook and shows a final message.
                case 0:
                case 1:
                    NetworkTransport.RemoveHost(hostId);
                    Multiplayer.Disconnect();
                    Dont_Destroy_Creator.updateFunc -= Update;
                    Window_LoadingMessages.FinalMessage(null);
                    break;
                case 2:
                    // Losing a remote client only removes that player, and all remaining players
                    // are sent a type 9 message with its id.
                    int id = Multiplayer_Match.GetId(connectionId);
                    byte idByte = (byte)id;
                    Multiplayer_Match.RemovePlayer(id);
                    SendToAll_Reliable((byte)9, idByte);
                    break;
            }
        }
    }
}
