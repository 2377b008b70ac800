/*
 * Runs the pause menu shown over the overmap. Awake localizes the labels, builds a six-entry
 * CursorMenu whose cursor wraps from bottom to top, wires the options window's back action and
 * starts the menu hidden. Showing the menu disables overmap controls and resets the cursor to the
 * first entry. Each click handler either resumes, saves, opens options, the character creator or
 * the customize scene, or asks whether to quit to the main menu. Static Show, Hide,
 * IsVisible_Static and ShowControllerDisconnectedMessage all go through the instance set in Awake.
 */
using UnityEngine;
using Invector;
using UnityEngine.UI;

public class Window_OvermapMenu : MonoBehaviour {
	/// <summary>
	/// Awake gives this window a back action that reopens this menu and reloads the fog-of-war
	/// texture that Click_Options saved.
	/// </summary>
	public Window_Options window_Options;

	private static Window_OvermapMenu instance;

	private CursorMenu cursorMenu;

	private MyUtils.DelVoid localizeFunc;

	private void Awake () {
		// When this returns early, instance and localizeFunc stay unset, so OnDestroy checks
		// localizeFunc before unsubscribing.
		if (!MainMenuHandler.alreadyInit) {
			return;
		}

		instance = this;
		transform.GetComponent<RectTransform> ().anchoredPosition = Vector2.zero;

		//Localize:
		localizeFunc = delegate() {
			transform.Find ("Label_Menu").GetComponent<Text> ().font = Localization.GetFont ();
			transform.Find ("Resume").Find ("Text").GetComponent<Text> ().font = Localization.GetFont ();
			transform.Find ("Save").Find ("Text").GetComponent<Text> ().font = Localization.GetFont ();
			transform.Find ("Options").Find ("Text").GetComponent<Text> ().font = Localization.GetFont ();
			transform.Find ("QuitDesktop").Find ("Text").GetComponent<Text> ().font = Localization.GetFont ();
			transform.Find ("QuitMainMenu").Find ("Text").GetComponent<Text> ().font = Localization.GetFont ();
			transform.Find ("ControlledDisconnectedMessage").GetComponent<Text>().font = Localization.GetFont();
			transform.Find ("CharacterCreator").Find ("Text").GetComponent<Text>().font = Localization.GetFont();
			transform.Find ("Customize").Find ("Text").GetComponent<Text>().font = Localization.GetFont();

			transform.Find ("Label_Menu").GetComponent<Text> ().text = Localization.GetString (Localization.Key.Menu).ToUpper();
			transform.Find ("Resume").Find ("Text").GetComponent<Text> ().text = Localization.GetString (Localization.Key.Resume).ToUpper();
			transform.Find ("Save").Find ("Text").GetComponent<Text> ().text = Localization.GetString (Localization.Key.Save).ToUpper();
			transform.Find ("Options").Find ("Text").GetComponent<Text> ().text = Localization.GetString (Localization.Key.Menu_Options).ToUpper();
			transform.Find ("QuitDesktop").Find ("Text").GetComponent<Text> ().text = Localization.GetString (Localization.Key.Menu_Quit).ToUpper();
			transform.Find ("QuitMainMenu").Find ("Text").GetComponent<Text> ().text = Localization.GetString (Localization.Key.MainMenu).ToUpper();
			transform.Find ("ControlledDisconnectedMessage").GetComponent<Text>().text = Localization.GetString (Localization.Key.ControllerDisconnected).ToUpper();
			transform.Find ("CharacterCreator").Find ("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.CharacterCreator).ToUpper();
			transform.Find ("Customize").Find ("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Customize).ToUpper();
		};
		localizeFunc();
		Localization.onChangeLanguage += localizeFunc;

		cursorMenu = new CursorMenu ();
		// Each entry passes its own index and then the indices before and after it. Entries 0 and
		// 5 point at each other, which closes the loop. The two -1 values are the same for every
		// entry.
		cursorMenu.AddCursorAction (0, 5, 1, -1, -1, SetBackgroundVisibility ("Resume", false), SetBackgroundVisibility ("Resume", true), Click_Resume);
		cursorMenu.AddCursorAction (1, 0, 2, -1, -1, SetBackgroundVisibility ("Save", false), SetBackgroundVisibility ("Save", true), Click_Save);
		cursorMenu.AddCursorAction (2, 1, 3, -1, -1, SetBackgroundVisibility ("Options", false), SetBackgroundVisibility ("Options", true), Click_Options);
		cursorMenu.AddCursorAction (3, 2, 4, -1, -1, SetBackgroundVisibility ("CharacterCreator", false), SetBackgroundVisibility ("CharacterCreator", true), Click_CharacterCreator);
		cursorMenu.AddCursorAction (4, 3, 5, -1, -1, SetBackgroundVisibility ("Customize", false), SetBackgroundVisibility ("Customize", true), Click_Customize);
		cursorMenu.AddCursorAction (5, 4, 0, -1, -1, SetBackgroundVisibility ("QuitMainMenu", false), SetBackgroundVisibility ("QuitMainMenu", true), Click_QuitMainMenu);

		// QuitDesktop has no cursor entry and is hidden, leaving six reachable entries.
		transform.Find ("QuitDesktop").gameObject.SetActive (false);

		cursorMenu.SetupDirections ();
		cursorMenu.SelectFirstAction ();

		window_Options.SetBackFunc (delegate() {
			Show ();
			FogOfWarRenderTextureSave.Load();
		});

		Hide_Instance ();
	}

	/// <summary>
	/// Returns a closure that shows or hides the named child's Background. Each entry gets one
	/// closure built with false and one built with true.
	/// </summary>
	private MyUtils.DelVoid SetBackgroundVisibility (string transformName, bool visibility) {
		return delegate() {
			transform.Find (transformName).Find ("Background").gameObject.SetActive (visibility);
		};
	}

	private void Click_Resume () {
		OvermapControls.isEnabled = true;
		Hide_Instance ();
	}

	/// <summary>
	/// The menu hides before saving. Overmap controls come back only when the info dialog's
	/// callback runs.
	/// </summary>
	private void Click_Save () {
		Hide_Instance ();
		SaveLoad.Save (null);
		Window_InfoDialog.Show (Localization.GetString (Localization.Key.GameSaved) + "...", delegate() {
			OvermapControls.isEnabled = true;
		});
	}

	/// <summary>
	/// The editor gets a clone of the player's skeleton. Only the callback writes the edited
	/// skeleton back into GameState.playerInfo.
	/// </summary>
	private void Click_CharacterCreator () {
		Hide ();
		Window_EditCharacterCreator.Show (GameState.playerInfo.playerName, GameState.playerInfo.skeleton.Clone (), delegate(ISkeleton skeleton) {
			GameState.playerInfo.skeleton = skeleton;
		});
	}

	private void Click_Customize () {
		Loader.Load ("EditGameSettings");
	}

	/// <summary>
	/// Yes loads the main menu scene. No re-enables overmap controls, and the menu itself stays
	/// hidden.
	/// </summary>
	private void Click_QuitMainMenu () {
		Hide_Instance ();

		Window_QuestionDialog.Show (Localization.GetString(Localization.Key.QuitToMainMenu), Window_QuestionDialog.Buttons.YesNo, delegate() {
			Loader.Load ("MainMenu");
		}, delegate() {
			OvermapControls.isEnabled = true;
		}, 1);
	}

	/// <summary>
	/// Saving the fog-of-war texture here pairs with the Load in the options back action set in
	/// Awake.
	/// </summary>
	private void Click_Options () {
		FogOfWarRenderTextureSave.Save();
		Hide_Instance ();
		window_Options.Show ();
	}

	private void OnDestroy () {
		if (localizeFunc != null) {
			Localization.onChangeLanguage -= localizeFunc;
		}
	}

	private void Update () {
		cursorMenu.Update ();
		if (!gameObject.activeSelf) {
			return;
		}

		// Start and Back close the menu only while neither the options window nor the question
		// dialog is showing, so that input stays with the dialog on top.
		if (!Window_Options.IsVisible () && !Window_QuestionDialog.IsVisible_Static ()) {
			if (InputHandler.GetButtonDown (InputHandler.ButtonAction.StartButton) || InputHandler.GetButtonDown (InputHandler.ButtonAction.Menu_Back)) {
				OvermapControls.isEnabled = true;
				Hide_Instance ();
			}
		}
	}

	/// <summary>
	/// Opening disables overmap controls, and Resume, Back and Start turn them on again.
	/// SelectFirstAction puts the cursor back on Resume every time.
	/// </summary>
	private void Show_Instance () {
		gameObject.SetActive (true);
		OvermapControls.isEnabled = false;
		cursorMenu.SelectFirstAction();

		// An empty lastSaveName clears the label. Otherwise the label shows the save's name and
		// time.
		if (Save_Load_Handler.lastSaveName == string.Empty) {
			transform.Find ("LastSave").GetComponent<Text> ().text = string.Empty;
		} else {
			transform.Find ("LastSave").GetComponent<Text>().text = "Last Save: " + Save_Load_Handler.lastSaveName + " at " + Save_Load_Handler.lastSaveTime;
		}
	}

	//Static:
	public static void ShowControllerDisconnectedMessage () {
		// Hide_Instance turns this message off, so it shows only until the menu next closes.
		instance.transform.Find ("ControlledDisconnectedMessage").gameObject.SetActive (true);
	}

	public static void Hide () {
		instance.Hide_Instance ();
	}

	private void Hide_Instance () {
		transform.Find ("ControlledDisconnectedMessage").gameObject.SetActive (false);
		gameObject.SetActive (false);
	}

	public static void Show () {
		instance.Show_Instance ();
	}

	public static bool IsVisible_Static () {
		return instance.IsVisible ();
	}

	private bool IsVisible () {
		return gameObject.activeSelf;
	}

}
