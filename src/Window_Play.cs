/*
 * Drives the Play window of the main menu, from which the player continues, starts or loads a
 * game, or opens the multiplayer or workshop scenes. Awake localizes the labels and builds the
 * CursorMenu, leaving Continue out when Save_Load_Handler reports nothing to continue. Selection
 * changes animate the entry and toggle its Background. Back returns to the main window through
 * MainMenuHandler.
 */
using UnityEngine;
using Invector;
using UnityEngine.UI;

public class Window_Play : MonoBehaviour, IMainMenuWindow
{
	private CursorMenu cursorMenu;
	private MyUtils.DelVoid localizeFunc;

	private void Awake()
	{
		transform.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

		//Localize:
		localizeFunc = delegate () {
			transform.Find("Continue").Find("Text").GetComponent<Text>().font = Localization.GetFont();
			transform.Find("NewGame").Find("Text").GetComponent<Text>().font = Localization.GetFont();
			transform.Find("NewGame").Find("Text2").GetComponent<Text>().font = Localization.GetFont();
			transform.Find("LoadGame").Find("Text").GetComponent<Text>().font = Localization.GetFont();
			transform.Find("Multiplayer").Find("Text").GetComponent<Text>().font = Localization.GetFont();

			transform.Find("Continue").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Menu_Continue).ToUpper();
			transform.Find("NewGame").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Menu_NewGame).ToUpper();
			transform.Find("NewGame").Find("Text2").GetComponent<Text>().text = "(" + Localization.GetString(Localization.Key.NewChallengesMode).ToUpper() + ")";
			transform.Find("LoadGame").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Menu_LoadGame).ToUpper();
			transform.Find("Multiplayer").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Menu_Multiplayer).ToUpper();
		};
		localizeFunc();
		Localization.onChangeLanguage += localizeFunc;

		cursorMenu = new CursorMenu();
		// With a game to continue, Continue is entry 0 and five entries loop over 0–4. Without
		// one, Continue is greyed out and left out of the cursor, so NewGame becomes 0 and four
		// entries loop over 0–3. Workshop takes the last index in both cases.
		if (Save_Load_Handler.CanContinue())
		{
			cursorMenu.AddCursorAction(0, 4, 1, -1, -1, SetBackgroundVisibility("Continue", false), SetBackgroundVisibility("Continue", true), Click_Continue);
			cursorMenu.AddCursorAction(1, 0, 2, -1, -1, SetBackgroundVisibility("NewGame", false), SetBackgroundVisibility("NewGame", true), Click_NewGame);
			cursorMenu.AddCursorAction(2, 1, 3, -1, -1, SetBackgroundVisibility("LoadGame", false), SetBackgroundVisibility("LoadGame", true), Click_LoadGame);
			cursorMenu.AddCursorAction(3, 2, 4, -1, -1, SetBackgroundVisibility("Multiplayer", false), SetBackgroundVisibility("Multiplayer", true), Click_Multiplayer);
			cursorMenu.AddCursorAction(4, 3, 0, -1, -1, SetBackgroundVisibility("Workshop", false), SetBackgroundVisibility("Workshop", true), Click_Workshop);
		}
		else
		{
			transform.Find("Continue").Find("Text").GetComponent<Text>().color = new Color(0.6f, 0.6f, 0.6f);
			cursorMenu.AddCursorAction(0, 3, 1, -1, -1, SetBackgroundVisibility("NewGame", false), SetBackgroundVisibility("NewGame", true), Click_NewGame);
			cursorMenu.AddCursorAction(1, 0, 2, -1, -1, SetBackgroundVisibility("LoadGame", false), SetBackgroundVisibility("LoadGame", true), Click_LoadGame);
			cursorMenu.AddCursorAction(2, 1, 3, -1, -1, SetBackgroundVisibility("Multiplayer", false), SetBackgroundVisibility("Multiplayer", true), Click_Multiplayer);
			cursorMenu.AddCursorAction(3, 2, 0, -1, -1, SetBackgroundVisibility("Workshop", false), SetBackgroundVisibility("Workshop", true), Click_Workshop);
		}

		cursorMenu.SetupDirections();
		cursorMenu.SelectFirstAction();
	}

	private void OnDestroy()
	{
		// Awake always sets localizeFunc, so it is removed here without a null check.
		Localization.onChangeLanguage -= localizeFunc;
	}

	private void Start()
	{
		// With fewer than 10 load files, the NewGame sub-label is hidden and the main label is
		// moved to the centre of its button.
		if (Save_Load_Handler.GetLoadFileCount() < 10)
		{
			transform.Find("NewGame").Find("Text2").gameObject.SetActive(false);
			transform.Find("NewGame").Find("Text").GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		}
	}

	private void Update()
	{
		cursorMenu.Update();

		// Back switches to the main window regardless of which entry is selected.
		if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back))
		{
			MainMenuHandler.ActiveWindow_Static(MainMenuHandler.WindowType.Main);
		}
	}

	/// <summary>
	/// These static flags tell the overmap scene to load a saved game instead of starting a new
	/// one. Overmap init is reset before Save_Load_Handler.Continue and the scene load.
	/// </summary>
	private void Click_Continue()
	{
		GameState.autosave = false;
		OvermapSceneHandler.load = true;
		OvermapSceneHandler.newGame = false;
		Overmap.ResetInit();
		Save_Load_Handler.Continue();
		Loader.Load("Overmap");
	}

	private void Click_NewGame()
	{
		MainMenuHandler.ActiveWindow_Static(MainMenuHandler.WindowType.GameMode);
	}

	private void Click_LoadGame()
	{
		MainMenuHandler.ActiveWindow_Static(MainMenuHandler.WindowType.LoadGame);
	}

	private void Click_Workshop()
	{
		Loader.Load("Workshop");
	}

	private void Click_Multiplayer()
	{
		Loader.Load("Multiplayer");
	}

	/// <summary>
	/// Besides toggling the Background, the returned closure plays a bubble tween on a selected
	/// entry and an out tween on a deselected one.
	/// </summary>
	private MyUtils.DelVoid SetBackgroundVisibility(string transformName, bool visibility)
	{
		return delegate ()
		{
			if (visibility)
			{
				MyUtils.LeanTweenBubble(transform.Find(transformName).gameObject);
			}
			else
			{
				MyUtils.LeanTweenOut(transform.Find(transformName).gameObject);
			}
			transform.Find(transformName).Find("Background").gameObject.SetActive(visibility);
		};
	}

	/// <summary>
	/// Show and Hide only toggle the GameObject. Unlike the overmap menu, this window does not
	/// reset the cursor on showing.
	/// </summary>
	public void Show()
	{
		transform.gameObject.SetActive(true);
	}

	public void Hide()
	{
		transform.gameObject.SetActive(false);
	}
}
