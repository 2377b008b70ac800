/*
 * Builds the join-game form: a four-entry cursor menu covers the game name, password, Join and
 * Back, and the name and password buttons open a keyboard window whose callback stores the string
 * and redraws the buttons. Join rejects an empty name; otherwise it shows a loading message and
 * asks Multiplayer.FindMatches for matches with that name and password. OnFindMatches connects to
 * the last match in the returned list, and OnConnectToMatch opens the lobby or shows an error
 * dialog. Label texts follow language changes through a handler added in Awake and removed in
 * OnDestroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking.Match;
using UnityEngine.Networking;
using UnityEngine.Networking.Types;

public class MultiplayerScene_Menu_JoinGame : MonoBehaviour
{
    public MultiplayerScene multiplayerScene;

    private CursorMenu cursorMenu;

    private string gameName;
    private string password;
    /// <summary>
    /// Holds the handler added in Awake so OnDestroy can remove that same delegate.
    /// </summary>
    private MyUtils.DelVoid languageChangeHandler;

    private void Awake()
    {
        // Refresh inside Setup runs before gameName and password are reset below; Show redraws
        // them later.
        Setup();

        // The labels are localized now and again on language change. The handler is removed on destroy.
        MyUtils.DelVoid delFunc = delegate ()
        {
            transform.Find("Label_GameName").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Label_Password").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("BtnJoin").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("BtnBack").Find("Text").GetComponent<Text>().font = Localization.GetFont();

            transform.Find("Label_GameName").GetComponent<Text>().text      = Localization.GetString(Localization.Key.GameName) + ":";
            transform.Find("Label_Password").GetComponent<Text>().text      = Localization.GetString(Localization.Key.Password) + ":";
            transform.Find("BtnJoin").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Join).ToUpper();
            transform.Find("BtnBack").Find("Text").GetComponent<Text>().text    = Localization.GetString(Localization.Key.Back).ToUpper();
        };
        delFunc();
        Localization.onChangeLanguage += delFunc;
        languageChangeHandler = delFunc;

        // Setup
        gameName = string.Empty;
        password = string.Empty;
    }

    private void Update()
    {
        cursorMenu.Update();
    }

    private void OnDestroy()
    {
        // Awake assigns this handler before any destroy can follow, so the delegate removed here
        // is the one that was added.
        Localization.onChangeLanguage -= languageChangeHandler;
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Show()
    {
        gameObject.SetActive(true);
        // Each opening starts the cursor on the game name entry and redraws the stored values,
        // which persist between openings.
        cursorMenu.SelectFirstAction();
        Refresh();
    }

    private void Setup()
    {
        cursorMenu = new CursorMenu();
        // Four entries in one chain, each linked to the entry before and after it, with -1 at both
        // ends.
        cursorMenu.AddCursorAction(0, -1, 1, -1, -1,
            SetBackgroundVisibility("BtnGameName", false), SetBackgroundVisibility("BtnGameName", true),
            Click_GameName);
        cursorMenu.AddCursorAction(1, 0, 2, -1, -1,
            SetBackgroundVisibility("BtnPassword", false), SetBackgroundVisibility("BtnPassword", true),
            Click_Password);
        cursorMenu.AddCursorAction(2, 1, 3, -1, -1,
            SetBackgroundVisibility("BtnJoin", false), SetBackgroundVisibility("BtnJoin", true),
            Click_Join);
        cursorMenu.AddCursorAction(3, 2, -1, -1, -1,
            SetBackgroundVisibility("BtnBack", false), SetBackgroundVisibility("BtnBack", true),
            Click_Back);
        cursorMenu.SetupDirections();
        cursorMenu.SelectFirstAction();

        Refresh();
    }

    private void Click_GameName()
    {
        gameObject.SetActive(false);
        // Hidden while the keyboard window is up; only the callback reactivates the panel.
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

    private void Click_Join()
    {
        // Same empty-name rule as the create form: a dialog instead of a search.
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
            Window_LoadingMessages.Show("Name: " + gameName + "\nPassword: " + password + "\nLooking for game...");
            // The password goes with the search and is passed again to ConnectToMatch in
            // OnFindMatches.
            Multiplayer.FindMatches(gameName, password, OnFindMatches);
        }
    }

    private void Click_Back()
    {
        multiplayerScene.SetActiveSub(MultiplayerScene.Sub.Main);
    }

    private void Refresh()
    {
        // Only the two texts are set here; no fonts are reapplied.
        transform.Find("BtnGameName").Find("Text").GetComponent<Text>().text = gameName;
        transform.Find("BtnPassword").Find("Text").GetComponent<Text>().text = password;
    }

    private void OnFindMatches(bool success, List<MatchInfoSnapshot> matches)
    {
        Window_LoadingMessages.Hide();
        if (success)
        {
            // Several matches can share the name, and the last one in the list is chosen: with
            // three results, matches[2] is joined.
            if (matches != null && matches.Count > 0)
            {
                // A new loading message replaces the one hidden above while ConnectToMatch runs.
                Window_LoadingMessages.Show(Localization.GetString(Localization.Key.JoiningGame));
                Multiplayer.ConnectToMatch(matches[matches.Count - 1], password, OnConnectToMatch);
            } else
            {
                // A successful search that returns a null or empty list is reported as no matches
                // found rather than as a failed search.
                gameObject.SetActive(false);
                Window_InfoDialog.Show(Localization.GetString(Localization.Key.NoMatchesFound), delegate ()
                {
                    gameObject.SetActive(true);
                });
            }
        } else
        {
            gameObject.SetActive(false);
            Window_InfoDialog.Show(Localization.GetString(Localization.Key.FindMatchFailed), delegate ()
            {
                gameObject.SetActive(true);
            });
        }
    }

    private void OnConnectToMatch(bool success, NetworkError networkError)
    {
        Window_LoadingMessages.Hide();
        if (success)
        {
            // The NetworkError value's name is appended in parentheses to the generic message, so
            // the dialog shows which error occurred.
            if (networkError != NetworkError.Ok)
            {
                // Join failed
                gameObject.SetActive(false);
                Window_InfoDialog.Show(Localization.GetString(Localization.Key.SomethingWentWrong) + " (" + networkError + ")", delegate ()
                {
                    gameObject.SetActive(true);
                });
                
            } else
            {
                // Connected to match
                multiplayerScene.SetActiveSub(MultiplayerScene.Sub.Lobby);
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
    /// Returns a delegate that finds the Background child each time it runs; Setup uses the string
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
