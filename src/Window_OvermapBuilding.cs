/*
 * Lets the player pick one of three overmap buildings and build it where the overmap player
 * stands. The Up, Left and Right buttons map to Trebuchet, Safehouse and Mine. SelectButton stores
 * the choice in activeDir and refreshes the highlight, name, description and range visuals. Update
 * moves the selection from menu input and on Select calls Overmap_Building.TryBuild: on success it
 * closes the window and re-enables overmap controls, and on failure it shows a flashing warning.
 * Other classes open and close the window through static methods that forward to the one instance
 * set in Awake.
 */
using UnityEngine;
using UnityEngine.UI;
using Invector;

public class Window_OvermapBuilding : MonoBehaviour {
	/// <summary>
	/// Directions of the build buttons. Down has a case in each switch, where it maps to Trebuchet,
	/// but Update never selects it.
	/// </summary>
	private enum Dir {
		Up,
		Down,
		Left,
		Right
	}

	/// <summary>
	/// Single instance set in Awake and used by the static Show, Hide and IsVisible_Static. It
	/// stays unset when Awake returns early because MainMenuHandler.alreadyInit is false.
	/// </summary>
	private static Window_OvermapBuilding instance;

	/// <summary>
	/// Currently highlighted direction. It is kept while the window is hidden, so Show_Instance
	/// reselects the same button.
	/// </summary>
	private Dir activeDir;

	private MyUtils.DelVoid localizeFunc;

	private void Awake () {
		// Before the main menu has initialised, Awake exits without setting instance or
		// localizeFunc, which is why OnDestroy checks localizeFunc for null.
		if (!MainMenuHandler.alreadyInit) {
			return;
		}

		instance = this;
		transform.GetComponent<RectTransform> ().anchoredPosition = Vector2.zero;

		//Localize:
		localizeFunc = delegate() {
			transform.Find ("BtnUp").Find ("Text").GetComponent<Text> ().font = Localization.GetFont ();
			transform.Find ("BtnLeft").Find ("Text").GetComponent<Text> ().font = Localization.GetFont ();
			transform.Find ("BtnRight").Find ("Text").GetComponent<Text> ().font = Localization.GetFont ();

			transform.Find ("BtnUp").Find ("Text").GetComponent<Text> ().text = Localization.GetString (Localization.Key.Building_Trebuchet).ToUpper ();
			transform.Find ("BtnLeft").Find ("Text").GetComponent<Text> ().text = Localization.GetString (Localization.Key.Building_Safehouse).ToUpper ();
			transform.Find ("BtnRight").Find ("Text").GetComponent<Text> ().text = Localization.GetString (Localization.Key.Building_Mine).ToUpper ();
		};
		// Runs once now so the labels are correct before any language change fires the event.
		localizeFunc ();
		// The handler is added here and removed again in OnDestroy.
		Localization.onChangeLanguage += localizeFunc;

		//Init:
		SelectButton (Dir.Up);
		// SelectButton(Dir.Up) has already set the highlight, texts and range visuals. Hiding now
		// clears those range visuals until Show is called.
		Hide_Instance ();
	}

	/// <summary>
	/// Gives all three buttons the sprite of the current Menu_Select binding. It is subscribed in
	/// Start and also called by Show_Instance, so the icon is current each time the window opens.
	/// </summary>
	private void OnChangeInput () {
		transform.Find ("BtnUp").Find ("GamepadButton").GetComponent<Image> ().sprite = InputHandler.GetSprite (InputHandler.ButtonAction.Menu_Select);
		transform.Find ("BtnLeft").Find ("GamepadButton").GetComponent<Image> ().sprite = InputHandler.GetSprite (InputHandler.ButtonAction.Menu_Select);
		transform.Find ("BtnRight").Find ("GamepadButton").GetComponent<Image> ().sprite = InputHandler.GetSprite (InputHandler.ButtonAction.Menu_Select);
	}

	private void Start () {
		InputHandler.onChangeInput += OnChangeInput;
	}

	private void OnDestroy () {
		if (localizeFunc != null) {
			Localization.onChangeLanguage -= localizeFunc;
		}
		InputHandler.onChangeInput -= OnChangeInput;
	}

	private void Update () {
		if (InputHandler.GetButtonDown (InputHandler.ButtonAction.Menu_Up)) {
			SelectButton (Dir.Up);
		}
		if (InputHandler.GetButtonDown (InputHandler.ButtonAction.Menu_Left)) {
			SelectButton (Dir.Left);
		}
		if (InputHandler.GetButtonDown (InputHandler.ButtonAction.Menu_Right)) {
			SelectButton (Dir.Right);
		}

		// The chosen type is built at the overmap player's current position. When TryBuild fails,
		// it reports the reason through warningError, and that code picks the warning text.
		if (InputHandler.GetButtonDown (InputHandler.ButtonAction.Menu_Select)) {
			Overmap_Building.Type type;
			switch (activeDir) {
				default:
				case Dir.Up:	type = Overmap_Building.Type.Trebuchet; break;
				case Dir.Down:	type = Overmap_Building.Type.Trebuchet; break;
				case Dir.Left:	type = Overmap_Building.Type.Safehouse; break;
				case Dir.Right:	type = Overmap_Building.Type.Mine; break;
			}
			int warningError;
			if (Overmap_Building.TryBuild (type, Overmap.overmapPlayer.GetPosition (), false, out warningError)) {
				OvermapControls.isEnabled = true;
				Hide_Instance ();
			} else {
				ShowWarning (warningError);
			}
		}

		// Back or Prev closes the window without building and hands control back to the overmap.
		if (InputHandler.GetButtonDown (InputHandler.ButtonAction.Menu_Back) || InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Prev)) {
			OvermapControls.isEnabled = true;
			Hide_Instance ();
		}
	}

	/// <summary>
	/// Cost labels are refilled on every opening. SelectButton(activeDir) restores the range
	/// visuals that Hide_Instance cleared and hides any earlier warning.
	/// </summary>
	private void Show_Instance () {
		OnChangeInput ();
		gameObject.SetActive (true);
		transform.Find ("BtnUp").Find ("Cost").GetComponent<Text>().text = ""+Overmap_Building.GetBuildCost (Overmap_Building.Type.Trebuchet);
		transform.Find ("BtnLeft").Find ("Cost").GetComponent<Text>().text = ""+Overmap_Building.GetBuildCost (Overmap_Building.Type.Safehouse);
		transform.Find ("BtnRight").Find ("Cost").GetComponent<Text>().text = ""+Overmap_Building.GetBuildCost (Overmap_Building.Type.Mine);
		SelectButton (activeDir);
	}

	/// <summary>
	/// Resets all three buttons to the unselected look (black at alpha 173/255, gamepad icon
	/// hidden), then marks the chosen one white and shows its icon. The child name is built from
	/// the enum name, so Dir.Left finds "BtnLeft".
	/// </summary>
	private void SelectButton (Dir dir) {
		activeDir = dir;
		transform.Find ("BtnUp").Find ("Background").GetComponent<Image> ().color = new Color (0,0,0, 173f/255f);
		transform.Find ("BtnLeft").Find ("Background").GetComponent<Image> ().color = new Color (0,0,0, 173f/255f);
		transform.Find ("BtnRight").Find ("Background").GetComponent<Image> ().color = new Color (0,0,0, 173f/255f);
		transform.Find ("BtnUp").Find ("GamepadButton").gameObject.SetActive (false);
		transform.Find ("BtnLeft").Find ("GamepadButton").gameObject.SetActive (false);
		transform.Find ("BtnRight").Find ("GamepadButton").gameObject.SetActive (false);

		transform.Find ("Btn" + dir).Find ("Background").GetComponent<Image> ().color = new Color (1,1,1, 173f/255f);
		transform.Find ("Btn" + dir).Find ("GamepadButton").gameObject.SetActive (true);

		Overmap_Building.Type buildingType;
		switch (dir) {
			default:	
			case Dir.Up:
				buildingType = Overmap_Building.Type.Trebuchet;
				break;
			case Dir.Down:
				buildingType = Overmap_Building.Type.Trebuchet;
				break;
			case Dir.Left:
				buildingType = Overmap_Building.Type.Safehouse;
				break;
			case Dir.Right:
				buildingType = Overmap_Building.Type.Mine;
				break;
		}
		transform.Find ("Text").GetComponent<Text> ().font = Localization.GetFont ();
		transform.Find ("Text2").GetComponent<Text> ().font = Localization.GetFont ();
		transform.Find ("Text").GetComponent<Text> ().text = Overmap_Building.GetName (buildingType).ToUpper ();
		transform.Find ("Text2").GetComponent<Text> ().text = Overmap_Building.GetDescription (buildingType);

		// Range visuals are cleared first so that only buildings of the selected type show their
		// range.
		OvermapHandler.HideAllBuildingRangeVisual ();
		OvermapHandler.ShowAllBuildingRangeVisualOfType (buildingType);

		transform.Find ("Warning").gameObject.SetActive (false);
	}

	/// <summary>
	/// Error code 0 means too close to another building, and the message names the selected type.
	/// Code 1 means not enough gold. Any other code keeps the text from the previous warning.
	/// </summary>
	private void ShowWarning (int errorCode) {
		Text warningText = transform.Find ("Warning").GetComponent<Text> (); 
		warningText.font = Localization.GetFont ();
		if (errorCode == 0) {
			//Too close to other building 
			Overmap_Building.Type buildingType;
			switch (activeDir) {
			default:	
			case Dir.Up:
				buildingType = Overmap_Building.Type.Trebuchet;
				break;
			case Dir.Down:
				buildingType = Overmap_Building.Type.Trebuchet;
				break;
			case Dir.Left:
				buildingType = Overmap_Building.Type.Safehouse;
				break;
			case Dir.Right:
				buildingType = Overmap_Building.Type.Mine;
				break;
			}
			warningText.text = Localization.GetString (Localization.Key.CannotBuild).ToUpper () + "\n" + Localization.GetString (Localization.Key.TooCloseToOtherBuilding).ToUpper () + " " + Overmap_Building.GetName (buildingType).ToUpper();
		}
		if (errorCode == 1) {
			//Cannot afford
			warningText.text = Localization.GetString (Localization.Key.NotEnoughGold).ToUpper();
		}

		transform.Find ("Warning").gameObject.SetActive (true);

		//Flash red
		int state = 0;
		float timer = 0.1f;
		FunctionUpdater.NewFunc (delegate() {
			timer -= Time.deltaTime;
			if (timer <= 0f) {
				//Timer up, advance state
				switch(state) {
				default:
				case 0:
				case 2:
				case 4:
				case 6:
				case 8:
					warningText.color = new Color (1,1,1);
					timer = 0.05f;
					if (state == 8) {
						timer = 3;
					}
					break;
				case 1:
				case 3:
				case 5:
				case 7:
					warningText.color = new Color (1,0,0);
					timer = 0.05f;
					break;
				case 9:
					//Hide warning
					transform.Find ("Warning").gameObject.SetActive (false);
					// Returns true once the warning is hidden. Every other call returns false.
					return true;
				}
				state++;
			}
			return false;
		}, "WINDOW_OVERMAPBUILDING_WARNING", true);
	}

	//Static
	public static void Hide () {
		instance.Hide_Instance ();
	}

	/// <summary>
	/// Also clears range visuals so they do not stay on the overmap after the window closes.
	/// </summary>
	private void Hide_Instance () {
		gameObject.SetActive (false);
		OvermapHandler.HideAllBuildingRangeVisual ();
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
