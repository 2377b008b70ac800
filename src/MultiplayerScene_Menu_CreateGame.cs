/*
 * Builds the create-game form: a six-entry cursor menu covers the game name, password, mode,
 * player count, Create and Back buttons. Each field button hides this panel while a keyboard or
 * choice window collects a value, and that window's callback reactivates the panel, stores the
 * value and calls Refresh to redraw the button texts. Create checks that the name is not empty,
 * shows a loading message and passes the four stored values to Multiplayer.CreateMatch. Its
 * callback, OnCreateMatch, opens the lobby, waits for the relay connection, or shows an error
 * dialog. Labels are localized in Awake and again on every language change until OnDestroy removes
 * that handler.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking.Match;
using UnityEngine.Networking;
using UnityEngine.Networking.Types;

public class MultiplayerScene_Menu_CreateGame : MonoBehaviour
{
    public MultiplayerScene multiplayerScene;

    /// <summary>
    /// Built in Setup and pumped each frame by Update; it routes selection and clicks to the Click_
    /// methods.
    /// </summary>
    private CursorMenu cursorMenu;

    /// <summary>
    /// Form values that Refresh draws on the buttons and Click_Create passes to CreateMatch; Awake
    /// resets them to an empty name and password, Defense mode and two players.
    /// </summary>
    private string gameName;
    private string password;
    private Multiplayer.GameMode gameMode;
    private Multiplayer.PlayerCount playerCount;

    /// <summary>
    /// Kept so OnDestroy can unsubscribe the same delegate instance that was added to
    /// Localization.onChangeLanguage.
    /// </summary>
    private MyUtils.DelVoid onChangeLanguageFunc;

    private void Awake()
    {
        // Setup runs before the fields below are reset, so its Refresh sees them as they were
        // before the reset; Show calls Refresh again.
        Setup();

        MyUtils.DelVoid delFunc = delegate ()
        {
            transform.Find("Label_GameName").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Label_Password").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Label_GameMode").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Label_PlayerCount").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("BtnCreate").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("BtnBack").Find("Text").GetComponent<Text>().font = Localization.GetFont();

            transform.Find("Label_GameName").GetComponent<Text>().text     = Localization.GetString(Localization.Key.GameName) + ":";
            transform.Find("Label_Password").GetComponent<Text>().text     = Localization.GetString(Localization.Key.Password) + ":";
            transform.Find("Label_GameMode").GetComponent<Text>().text     = Localization.GetString(Localization.Key.GameMode) + ":";
            transform.Find("Label_PlayerCount").GetComponent<Text>().text  = Localization.GetString(Localization.Key.Players) + ":";
            transform.Find("BtnCreate").Find("Text").GetComponent<Text>().text  = Localization.GetString(Localization.Key.Create).ToUpper();
            transform.Find("BtnBack").Find("Text").GetComponent<Text>().text    = Localization.GetString(Localization.Key.Back).ToUpper();
        };
        // Apply labels and fonts now, then again on every language change. This handler is
        // removed in OnDestroy.
        delFunc();
        onChangeLanguageFunc = delFunc;
        Localization.onChangeLanguage += delFunc;

        // Setup
        gameName = string.Empty;
        password = string.Empty;
        gameMode = Multiplayer.GameMode.Defense;
        playerCount = Multiplayer.PlayerCount._2;
    }

    private void Update()
    {
        // Unity calls Update only while this GameObject is active, so the cursor menu ignores
        // input whenever the panel is hidden by SetActive(false).
        cursorMenu.Update();
    }

    private void OnDestroy()
    {
        // The null check and reset make the removal happen at most once.
        if (onChangeLanguageFunc != null)
        {
            Localization.onChangeLanguage -= onChangeLanguageFunc;
            onChangeLanguageFunc = null;
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Show()
    {
        gameObject.SetActive(true);
        // Every opening puts the cursor back on the first entry and redraws the stored values,
        // which are kept between openings.
        cursorMenu.SelectFirstAction();
        Refresh();
    }

    private void Setup()
    {
        cursorMenu = new CursorMenu();
        // Entries 0 to 5 form one chain: the two numbers after each index link to the entry before
        // and after it, with -1 at the ends, and the last two -1 values leave the other links
        // empty. The two delegates hide and show that button's Background child as its highlight.
        cursorMenu.AddCursorAction(0, -1, 1, -1, -1,
            SetBackgroundVisibility("BtnGameName", false), SetBackgroundVisibility("BtnGameName", true),
            Click_GameName);
        cursorMenu.AddCursorAction(1, 0, 2, -1, -1,
            SetBackgroundVisibility("BtnPassword", false), SetBackgroundVisibility("BtnPassword", true),
            Click_Password);
        cursorMenu.AddCursorAction(2, 1, 3, -1, -1,
            SetBackgroundVisibility("BtnGameMode", false), SetBackgroundVisibility("BtnGameMode", true),
            Click_GameMode);
        cursorMenu.AddCursorAction(3, 2, 4, -1, -1,
            SetBackgroundVisibility("BtnPlayerCount", false), SetBackgroundVisibility("BtnPlayerCount", true),
            Click_PlayerCount);
        cursorMenu.AddCursorAction(4, 3, 5, -1, -1,
            SetBackgroundVisibility("BtnCreate", false), SetBackgroundVisibility("BtnCreate", true),
            Click_Create);
        cursorMenu.AddCursorAction(5, 4, -1, -1, -1,
            SetBackgroundVisibility("BtnBack", false), SetBackgroundVisibility("BtnBack", true),
            Click_Back);
        cursorMenu.SetupDirections();
        cursorMenu.SelectFirstAction();

        Refresh();
    }

    private void Click_GameName()
    {
        // The panel stays hidden while the keyboard window is open; only the callback brings it
        // back.
        gameObject.SetActive(false);
        Window_GamepadKeyboard.Show("GAME NAME", string.Empty, delegate (string str)
        {
            gameObject.SetActive(true);
            this.gameName = str;
            Refresh();
        }, 20, false, true, false, true);
    }

    private void Click_Password()
    {
        gameObject.SetActive(false);
        Window_GamepadKeyboard.Show("PASSWORD", string.Empty, delegate (string str)
        {
            gameObject.SetActive(true);
            this.password = str;
            Refresh();
        }, 20, false, true, false, true);
    }

    private void Click_GameMode()
    {
        gameObject.SetActive(false);
        // Only one mode is offered, so this window can only confirm Defense; the choice callback
        // sets the value and reactivates the panel.
        Window_MultipleChoice.Choice[] choiceArray = new Window_MultipleChoice.Choice[] {
            new Window_MultipleChoice.Choice(Localization.GetString(Localization.Key.GameMode_Defense), delegate { SetGameMode(Multiplayer.GameMode.Defense); gameObject.SetActive(true); }),
        };
        Window_MultipleChoice.Show(Localization.GetString(Localization.Key.GameMode), choiceArray);
    }

    private void SetGameMode(Multiplayer.GameMode gameMode)
    {
        this.gameMode = gameMode;
        Refresh();
    }

    private void Click_PlayerCount()
    {
        gameObject.SetActive(false);
        // Offers 1, 2 or 4 players, the same three counts the lobby's minimum-player check
        // handles.
        Window_MultipleChoice.Choice[] choiceArray = new Window_MultipleChoice.Choice[] {
            new Window_MultipleChoice.Choice(Multiplayer.GetString(Multiplayer.PlayerCount._1), delegate { SetPlayerCount(Multiplayer.PlayerCount._1); gameObject.SetActive(true); }),
            new Window_MultipleChoice.Choice(Multiplayer.GetString(Multiplayer.PlayerCount._2), delegate { SetPlayerCount(Multiplayer.PlayerCount._2); gameObject.SetActive(true); }),
            new Window_MultipleChoice.Choice(Multiplayer.GetString(Multiplayer.PlayerCount._4), delegate { SetPlayerCount(Multiplayer.PlayerCount._4); gameObject.SetActive(true); }),
        };
        Window_MultipleChoice.Show(Localization.GetString(Localization.Key.GameMode), choiceArray);
    }

    private void SetPlayerCount(Multiplayer.PlayerCount playerCount)
    {
        this.playerCount = playerCount;
        Refresh();
    }

    private void Click_Create()
    {
        // A null or empty name stops here with a dialog and no network call, and the dialog
        // callback only restores the panel. Any non-empty name, even one made only of spaces,
        // passes.
        if (gameName == null || gameName == string.Empty)
        {
            gameObject.SetActive(false);
            Window_InfoDialog.Show(Localization.GetString(Localization.Key.GameNameCannotBeEmpty), delegate ()
            {
                gameObject.SetActive(true);
            });
        } else
        {
            gameObject.SetActive(false);
            Window_LoadingMessages.Show("Name: " + gameName + "\nPassword: " + password + "\nCreating game...");
            // The panel stays hidden and the loading message stays up until OnCreateMatch runs and
            // closes it.
            Multiplayer.CreateMatch(gameName, password, gameMode, playerCount, OnCreateMatch);
        }
    }

    private void Click_Back()
    {
        // The form values are not cleared, so reopening the panel shows what was last entered.
        multiplayerScene.SetActiveSub(MultiplayerScene.Sub.Main);
    }

    private void Refresh()
    {
        // The language handler in Awake does not touch these four button texts, so their font is
        // reapplied here whenever the values are redrawn.
        transform.Find("BtnGameName").Find("Text").GetComponent<Text>().font = Localization.GetFont();
        transform.Find("BtnPassword").Find("Text").GetComponent<Text>().font = Localization.GetFont();
        transform.Find("BtnGameMode").Find("Text").GetComponent<Text>().font = Localization.GetFont();
        transform.Find("BtnPlayerCount").Find("Text").GetComponent<Text>().font = Localization.GetFont();

        transform.Find("BtnGameName").Find("Text").GetComponent<Text>().text      = gameName;
        transform.Find("BtnPassword").Find("Text").GetComponent<Text>().text      = password;
        // Mode and count enums are shown through Multiplayer.GetString, not as raw enum names.
        transform.Find("BtnGameMode").Find("Text").GetComponent<Text>().text      = Multiplayer.GetString(gameMode);
        transform.Find("BtnPlayerCount").Find("Text").GetComponent<Text>().text   = Multiplayer.GetString(playerCount);
    }

    private void OnCreateMatch(bool success, NetworkError networkError)
    {
        // The loading message from Click_Create is closed first on every path.
        Window_LoadingMessages.Hide();
        if (success)
        {
            // A successful call can still carry a NetworkError other than Ok; that case gets the
            // generic error dialog rather than the join-failed one.
            if (networkError != NetworkError.Ok)
            {
                // Join failed
                gameObject.SetActive(false);
                Window_InfoDialog.Show(Localization.GetString(Localization.Key.SomethingWentWrong), delegate ()
                {
                    gameObject.SetActive(true);
                });

            } else
            {
                // Connected to match
                if (Multiplayer_Server.IsRelayConnectionReady())
                {
                    multiplayerScene.SetActiveSub(MultiplayerScene.Sub.Lobby);
                } else
                {
                    // When the relay is not ready yet, the lobby opens only after
                    // Multiplayer_Server raises OnRelayConnectionReady with true; false shows the
                    // error dialog instead.
                    Window_LoadingMessages.Show("Waiting for relay connection...");
                    // Declared as null first so the anonymous method can refer to itself and
                    // unsubscribe; it is removed on its first call, so one create attempt reacts
                    // to a single relay event.
                    Multiplayer_Server.OnRelayConnectionReadyEvent OnRelayConnectionReadyFunc = null;
                    OnRelayConnectionReadyFunc = delegate (bool relayConnectionReady)
                    {
                        Multiplayer_Server.OnRelayConnectionReady -= OnRelayConnectionReadyFunc;
                        Window_LoadingMessages.Hide();
                        if (relayConnectionReady)
                        {
                            multiplayerScene.SetActiveSub(MultiplayerScene.Sub.Lobby);
                        } else
                        {
                            gameObject.SetActive(false);
                            Window_InfoDialog.Show(Localization.GetString(Localization.Key.SomethingWentWrong), delegate ()
                            {
                                gameObject.SetActive(true);
                            });
                        }
                    };
                    // Subscribed after the waiting message is shown, so the handler's Hide closes
                    // that message.
                    Multiplayer_Server.OnRelayConnectionReady += OnRelayConnectionReadyFunc;
                }
            }
        } else
        {
            // Failed to connect to match
            gameObject.SetActive(false);
            Window_InfoDialog.Show(Localization.GetString(Localization.Key.JoinMatchFailed), delegate ()
            {
                gameObject.SetActive(true);
            });
        }
    }

    /// <summary>
    /// Each overload returns a delegate that looks up the Background child when it is invoked, not
    /// when it is built, so it acts on the hierarchy as it is at that moment.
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

    /// <summary>
    /// Variant taking the button transform directly; the Find still runs on each call.
    /// </summary>
    private MyUtils.DelVoid SetBackgroundVisibility(Transform backgroundParent, bool visibility)
    {
        return delegate ()
        {
            backgroundParent.Find("Background").gameObject.SetActive(visibility);
        };
    }

}
