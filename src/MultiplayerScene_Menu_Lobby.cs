/*
 * Drives the lobby panel: Show fetches the active match and calls Setup, which rebuilds the
 * three-button cursor menu, the match labels and one row per player from the match's player list.
 * A static instance lets other code call Refresh to rebuild the panel, CursorMenuActive to lock or
 * unlock input, and AddChat, which is subscribed to Multiplayer.OnAddChat, to append chat lines.
 * Ready sends this player's toggled ready state; for the server it acts as Begin and first checks
 * the player count and whether the others are ready. Leave and Chat send a disconnect or a chat
 * message through Multiplayer_Both.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.Networking.Match;
using Rewired;

public class MultiplayerScene_Menu_Lobby : MonoBehaviour
{
    // Singleton
    private static MultiplayerScene_Menu_Lobby instance;

    public MultiplayerScene multiplayerScene;
    /// <summary>
    /// Prefab cloned once per player row in Setup.
    /// </summary>
    public Transform pfWindow_MultiplayerScene_Menu_Lobby_Single;

    private Transform container;
    private Text chatText;

    private CursorMenu cursorMenu;
    /// <summary>
    /// Fetched fresh on each Show; Setup reads its name, password and player list.
    /// </summary>
    private Multiplayer_Match multiplayerMatch;

    /// <summary>
    /// This client's ready flag, reset to false on every Show and flipped before each
    /// Send_Lobby_Ready.
    /// </summary>
    private bool myReadyState;

    private void Awake()
    {
        // Set singleton
        instance = this;

        // Reset variables
        chatText = transform.Find("Chat").GetComponent<Text>();
        // The chat is cleared only here, once per Awake; Show and Setup leave it as it is, so
        // messages persist when the lobby is reopened.
        chatText.text = string.Empty;
        Multiplayer.OnAddChat += AddChat;
    }

    private void OnDestroy()
    {
        Multiplayer.OnAddChat -= AddChat;
    }

    private void Update()
    {
        // cursorMenu is assigned only in Setup, which is reached through Show or the static
        // Refresh.
        cursorMenu.Update();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Show()
    {
        gameObject.SetActive(true);

        // Reset before Setup so each lobby visit starts not ready.
        myReadyState = false;

        multiplayerMatch = Multiplayer.GetActiveMultiplayerMatch();
        Setup();

        // Auto-ready for the server in 1-player mode
        if (Multiplayer_Both.IsServer() && Multiplayer.playerCount == Multiplayer.PlayerCount._1)
        {
            Click_Ready();
        }
    }

    private void Setup()
    {
        // Runs the old menu's deselect delegate so its highlighted Background is hidden before the
        // menu is replaced.
        if (cursorMenu != null) { cursorMenu.TriggerDeselectFunc(); }

        cursorMenu = new CursorMenu();
        // The three buttons form one line, Chat, Ready, Leave, with Ready in the middle: entry 0
        // links to 2 and 1 in the last two slots, 1 links back to 0, and 2 links to 0. The first
        // two link slots are -1 everywhere.
        cursorMenu.AddCursorAction(0, -1, -1, 2, 1,
            SetBackgroundVisibility("BtnReady", false), SetBackgroundVisibility("BtnReady", true),
            Click_Ready);
        cursorMenu.AddCursorAction(1, -1, -1, 0, -1,
            SetBackgroundVisibility("BtnLeave", false), SetBackgroundVisibility("BtnLeave", true),
            Click_Leave);
        cursorMenu.AddCursorAction(2, -1, -1, -1, 0,
            SetBackgroundVisibility("BtnChat", false), SetBackgroundVisibility("BtnChat", true),
            Click_Chat);
        cursorMenu.SetupDirections();
        cursorMenu.SelectFirstAction();

        // Clear players
        container = transform.Find("Container");
        transform.Find("BtnLeave").Find("Text").GetComponent<Text>().font = Localization.GetFont();
        transform.Find("BtnChat").Find("Text").GetComponent<Text>().font = Localization.GetFont();
        transform.Find("Label_GameName").GetComponent<Text>().font = Localization.GetFont();
        transform.Find("Label_Password").GetComponent<Text>().font = Localization.GetFont();

        transform.Find("BtnLeave").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Leave).ToUpper();
        transform.Find("BtnChat").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Controls_Chat).ToUpper();
        transform.Find("Label_GameName").GetComponent<Text>().text        = Localization.GetString(Localization.Key.GameName) + ": " + multiplayerMatch.matchName;
        transform.Find("Label_Password").GetComponent<Text>().text        = Localization.GetString(Localization.Key.Password) + ": " + multiplayerMatch.matchPassword;

        // Old rows are destroyed before new ones are created, so repeated Refresh calls do not
        // stack duplicate rows.
        MyUtils.DestroyChildren(container);

        // Add new player list
        for (int i = 0; i < multiplayerMatch.playerList.Count; ++i)
        {
            Multiplayer_Player player = multiplayerMatch.playerList[i];

            // Instantiate single-player window
            Transform lobbyPlayerInfoTransform = Instantiate(pfWindow_MultiplayerScene_Menu_Lobby_Single);
            lobbyPlayerInfoTransform.SetParent(container, false);
            // Rows are stacked 60 units apart going down: the third player (i = 2) sits at y =
            // -120.
            lobbyPlayerInfoTransform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -60 * i);

            // Set username
            lobbyPlayerInfoTransform.Find("Username").GetComponent<Text>().font = Localization.GetFont();
            lobbyPlayerInfoTransform.Find("Username").GetComponent<Text>().text = player.name;

            // Handle ready text
            string readyText = player.lobbyReadyState ? Localization.GetString(Localization.Key.Ready).ToUpper() : Localization.GetString(Localization.Key.NotReady).ToUpper();
            // The host's row shows Host instead of its ready state.
            if (player.isServer)
            {
                readyText = Localization.GetString(Localization.Key.Host).ToUpper();
            }
            lobbyPlayerInfoTransform.Find("Ready").GetComponent<Text>().font = Localization.GetFont();
            lobbyPlayerInfoTransform.Find("Ready").GetComponent<Text>().text = readyText;
        }

        transform.Find("BtnReady").Find("Text").GetComponent<Text>().font = Localization.GetFont();
        // The server sees Begin on the same button, and Click_Ready branches on the same IsServer
        // check.
        if (Multiplayer_Both.IsServer())
        {
            transform.Find("BtnReady").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Begin).ToUpper();
        } else
        {
            transform.Find("BtnReady").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Ready).ToUpper();
        }

        transform.Find("Label_Players").GetComponent<Text>().font = Localization.GetFont();
        // Shows the joined count against the text for the configured player count.
        transform.Find("Label_Players").GetComponent<Text>().text = Localization.GetString(Localization.Key.Players) + ": " + multiplayerMatch.playerList.Count + "/" + Multiplayer.GetString(Multiplayer.playerCount);
    }

    private void Click_Ready()
    {
        if (Multiplayer_Both.IsServer())
        {
            // Server attempting to start the game
            bool minPlayers = false;
            // default shares the one-player case, so any other count value needs only one player.
            switch (Multiplayer.playerCount)
            {
                default:
                case Multiplayer.PlayerCount._1:    minPlayers = multiplayerMatch.playerList.Count >= 1; break;
                case Multiplayer.PlayerCount._2:    minPlayers = multiplayerMatch.playerList.Count >= 2; break;
                case Multiplayer.PlayerCount._4:    minPlayers = multiplayerMatch.playerList.Count >= 4; break;
            }
            if (minPlayers)
            {
                // Minimum number of Players met, check for ready state
                bool allPlayersReady = true;
                for (int i = 0; i < multiplayerMatch.playerList.Count; i++)
                {
                    Multiplayer_Player thisPlayer = multiplayerMatch.playerList[i];
                    // The entry for this client (isMe) is skipped, because its readiness is what
                    // this click sets.
                    if (!thisPlayer.lobbyReadyState && !thisPlayer.isMe)
                    {
                        // Not ready
                        allPlayersReady = false;
                        break;
                    }
                }

                if (allPlayersReady)
                {
                    // All players ready, toggle my own ready state and send data
                    myReadyState = !myReadyState;
                    Multiplayer_Both.Send_Lobby_Ready(myReadyState);
                } else
                {
                    // Display confirmation for unready players
                    cursorMenu.active = false;
                    Window_QuestionDialog.Show(Localization.GetString(Localization.Key.NotAllPlayersAreReady) + "\n" + Localization.GetString(Localization.Key.BeginGameAnyway), Window_QuestionDialog.Buttons.YesNo,
                    delegate ()
                    {
                        // Yes clicked
                        myReadyState = !myReadyState;
                        Multiplayer_Both.Send_Lobby_Ready(myReadyState);
                    },
                    delegate ()
                    {
                        // No clicked
                        cursorMenu.active = true;
                    }, 0);
                }
            } else
            {
                // Not enough minimum players
                cursorMenu.active = false;
                Window_InfoDialog.Show(Localization.GetString(Localization.Key.WaitingForOtherPlayers), delegate ()
                {
                    cursorMenu.active = true;
                });
            }
        } else
        {
            // Toggle my own ready state and send data
            myReadyState = !myReadyState;
            Multiplayer_Both.Send_Lobby_Ready(myReadyState);
        }
    }

    public static void CursorMenuActive(bool set)
    {
        // Does nothing until an Awake has set instance.
        if (instance != null)
        {
            instance.cursorMenu.active = set;
        }
    }

    private void Click_Leave()
    {
        gameObject.SetActive(false);
        // The loading message's callback reopens the panel and switches to the main sub-menu; it
        // is registered before the disconnect is sent.
        Window_LoadingMessages.Show(Localization.GetString(Localization.Key.LeavingLobby), delegate ()
        {
            gameObject.SetActive(true);
            multiplayerScene.SetActiveSub(MultiplayerScene.Sub.Main);
        });
        Multiplayer_Both.Send_Disconnect();
    }

    private void Click_Chat()
    {
        gameObject.SetActive(false);
        Window_GamepadKeyboard.Show("Text", string.Empty, delegate (string str)
        {
            gameObject.SetActive(true);
            // Nothing is added to chatText here; a line appears only when AddChat is called for
            // it.
            Multiplayer_Both.Send_Chat(str);
        }, 20, false, false, false, true);
    }

    public static void Refresh()
    {
        if (instance != null)
        {
            // Rebuilds everything, including a new cursor menu, so the selection returns to the
            // first entry.
            instance.Setup();
        }
    }

    public static void AddChat(Multiplayer_Player player, string text)
    {
        string playerName = player.name;
        // Each message is added after a newline, so the text starts with an empty line when
        // chatText was empty.
        string newChat = instance.chatText.text + "\n" + playerName + ": " + text;
        int newlineCount = MyUtils.GetStringRepititionCount(newChat, "\n");
        // Once there are more than five newlines, everything up to and including the first one is
        // cut. Starting empty, the sixth message A to F gives six newlines, and the leading empty
        // line is dropped, leaving six lines. The seventh message then drops line A, so at most
        // six lines remain.
        if (newlineCount > 5)
        {
            newChat = newChat.Substring(newChat.IndexOf("\n") + "\n".Length);
        }
        instance.chatText.text = newChat;
    }

    /// <summary>
    /// Returns a delegate that finds the Background child when invoked; Setup uses the string
    /// overload.
    /// </summary>
    private MyUtils.DelVoid SetBackgroundVisibility(Transform parent, string transformName, bool visibility)
    {
        return delegate ()
        {
            parent.Find(transformName).Find("Background").gameObject.SetActive(visibility);
        };
    }

    private MyUtils.DelVoid SetBackgroundVisibility(string transformName, bool visibility)
    {
        return delegate ()
        {
            transform.Find(transformName).Find("Background").gameObject.SetActive(visibility);
        };
    }

    private MyUtils.DelVoid SetBackgroundVisibility(Transform backgroundParent, bool visibility)
    {
        return delegate ()
        {
            backgroundParent.Find("Background").gameObject.SetActive(visibility);
        };
    }

}
