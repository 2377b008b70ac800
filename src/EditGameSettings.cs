/*
 * Builds and drives a controller-navigable screen for choosing which weapons, secondaries,
 * helmets, armors and full knights go into a new game, and for editing each item's use, team and
 * max-use settings before loading the "Overmap" scene. Awake localizes the texts, registers a main
 * CursorMenu over five item panels plus a start button, and an action CursorMenu for the selected
 * item's settings. It then fills each panel with one tile per item through SetupContainer and
 * ReorganizeContainer. Update sends input to one cursor menu at a time, chosen by activeMenu and
 * actionMenuActive, and SelectMenu switches between the main view and one enlarged category grid.
 * Tiles are SpriteStructTransform values that call back into the static instance, so that instance
 * has to be set before any tile is built or refreshed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EditGameSettings : MonoBehaviour
{
	public static bool preSelect_Defaults = true;
	public static bool preSelect_Workshop = true;
	/// <summary>
	/// The tile the action menu currently shows and edits; ShowActionMenu stores a copy of the
	/// SpriteStructTransform struct here, and every Click_Action_* handler reads its spriteStruct.
	/// </summary>
	private EditGameSettings.SpriteStructTransform selectedSpriteStructTransform;
	/// <summary>
	/// Set in Awake and read by SpriteStructTransform, whose methods reach the icon sprites and
	/// ShowActionMenu through it.
	/// </summary>
	private static EditGameSettings instance;
	public Transform NewGameSettings_SpriteStructSingle;
	/// <summary>
	/// Off/on icon pairs: SpriteStructTransform.Update uses the _0 sprite when the matching team
	/// flag is false and the _1 sprite when it is true.
	/// </summary>
	public Sprite spawnAsEnemy_0;
	public Sprite spawnAsEnemy_1;
	public Sprite spawnAsFriendly_0;
	public Sprite spawnAsFriendly_1;
	private Transform weaponContainer;
	private Transform secondaryContainer;
	private Transform helmetContainer;
	private Transform bodyContainer;
	private Transform knightsContainer;
	/// <summary>
	/// Panel masks that SelectMenu moves and resizes: each has a small slot in the main view and
	/// grows to the full grid area while its category is open.
	/// </summary>
	private RectTransform weaponContainerMask;
	private RectTransform secondaryContainerMask;
	private RectTransform helmetContainerMask;
	private RectTransform bodyContainerMask;
	private RectTransform knightsContainerMask;
	/// <summary>
	/// Defaults to Main, the first enum value, so before any SelectMenu call Update drives the main
	/// cursorMenu.
	/// </summary>
	private EditGameSettings.Menu activeMenu;
	/// <summary>
	/// Main-view navigation over the five panels (indices 0 to 4) and the start button (index 5);
	/// the five per-category menus below are rebuilt by ReorganizeContainer each time a grid
	/// changes shape.
	/// </summary>
	private CursorMenu cursorMenu;
	private CursorMenu weaponCursorMenu;
	private CursorMenu secondaryCursorMenu;
	private CursorMenu helmetCursorMenu;
	private CursorMenu bodyCursorMenu;
	private CursorMenu knightsCursorMenu;
	/// <summary>
	/// Navigation over the four rows of the action menu: Use, Friendly, Enemy and UseCountMax.
	/// </summary>
	private CursorMenu actionsCursorMenu;
	/// <summary>
	/// One entry per tile, in display order; SetupContainer fills each list in reverse source
	/// order, so index 0 holds the last item of the source list.
	/// </summary>
	private List<EditGameSettings.SpriteStructTransform> weaponSpriteStructTransformList;
	private List<EditGameSettings.SpriteStructTransform> secondarySpriteStructTransformList;
	private List<EditGameSettings.SpriteStructTransform> helmetSpriteStructTransformList;
	private List<EditGameSettings.SpriteStructTransform> bodySpriteStructTransformList;
	private List<EditGameSettings.SpriteStructTransform> knightsSpriteStructTransformList;
	/// <summary>
	/// True while input goes to actionsCursorMenu instead of the category grid; only
	/// SetActionMenuActive changes it.
	/// </summary>
	private bool actionMenuActive;
	/// <summary>
	/// Item data taken from GameSettings.GetUnusedSpriteStructs in Awake; the tiles edit these
	/// entries and Click_NewGame hands the ones flagged inUse to GameSettings.AddSpriteStruct.
	/// </summary>
	private List<GameSettings.SpriteStruct> weaponList;
	private List<GameSettings.SpriteStruct> secondaryList;
	private List<GameSettings.SpriteStruct> armorList;
	private List<GameSettings.SpriteStruct> helmetList;
	private List<GameSettings.SpriteStruct> fullKnightList;
	/// <summary>
	/// Sets up the whole screen once; the steps depend on each other, so their order matters.
	/// </summary>
	private void Awake()
	{
		// Without the main menu's initialization the screen is not built: another scene is loaded
		// and every field stays unset.
		if (!MainMenuHandler.alreadyInit)
		{
			Loader.Load("ControllerRecommended");
			return;
		}
		global::UnityEngine.Debug.Log("EditGameSettings.Awake();");
		// Must be set before SetupContainer and UpdateAllSpriteStructTransforms run, because tile
		// callbacks and SpriteStructTransform.Update dereference it.
		EditGameSettings.instance = this;
		// Reapplies the localized font and upper-cased text to every static label; kept as a
		// delegate so it can run now and again on each language change.
		MyUtils.DelVoid delVoid = delegate
		{
			base.transform.Find("Label_Title").GetComponent<Text>().font = Localization.GetFont();
			base.transform.Find("BtnAll").Find("Text").GetComponent<Text>().font = Localization.GetFont();
			base.transform.Find("BtnWorkshop").Find("Text").GetComponent<Text>().font = Localization.GetFont();
			base.transform.Find("BtnOnlyDefaults").Find("Text").GetComponent<Text>().font = Localization.GetFont();
			base.transform.Find("BtnNone").Find("Text").GetComponent<Text>().font = Localization.GetFont();
			base.transform.Find("BtnNewGame").Find("Text").GetComponent<Text>().font = Localization.GetFont();
			base.transform.Find("BtnBack").Find("Text").GetComponent<Text>().font = Localization.GetFont();
			base.transform.Find("ActionMenu").Find("Use").Find("Label").GetComponent<Text>().font = Localization.GetFont();
			base.transform.Find("ActionMenu").Find("Friendly").Find("Label").GetComponent<Text>().font = Localization.GetFont();
			base.transform.Find("ActionMenu").Find("Enemy").Find("Label").GetComponent<Text>().font = Localization.GetFont();
			base.transform.Find("ActionMenu").Find("UseCountMax").Find("Label").GetComponent<Text>().font = Localization.GetFont();
			base.transform.Find("ActionMenu").Find("Controls_Activate").Find("Label_ToggleUse").GetComponent<Text>().font = Localization.GetFont();
			base.transform.Find("ActionMenu").Find("Controls_Activate").Find("Label_ActivateSubMenu").GetComponent<Text>().font = Localization.GetFont();
			base.transform.Find("ActionMenu").Find("Controls_Activate").Find("Label_ToggleTeam").GetComponent<Text>().font = Localization.GetFont();
			base.transform.Find("ActionMenu").Find("Controls_Activate").Find("Label_Back").GetComponent<Text>().font = Localization.GetFont();
			base.transform.Find("ActionMenu").Find("Controls_Toggle").Find("Label_Toggle").GetComponent<Text>().font = Localization.GetFont();
			base.transform.Find("ActionMenu").Find("Controls_Toggle").Find("Label_Back").GetComponent<Text>().font = Localization.GetFont();
			base.transform.Find("ActionMenu").Find("Controls_IncreaseDecrease").Find("Label_Increase").GetComponent<Text>().font = Localization.GetFont();
			base.transform.Find("ActionMenu").Find("Controls_IncreaseDecrease").Find("Label_Decrease").GetComponent<Text>().font = Localization.GetFont();
			base.transform.Find("ActionMenu").Find("Controls_IncreaseDecrease").Find("Label_Back").GetComponent<Text>().font = Localization.GetFont();
			base.transform.Find("Label_Title").GetComponent<Text>().text = Localization.GetString(Localization.Key.NewGameSettings).ToUpper();
			base.transform.Find("BtnAll").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.All).ToUpper();
			base.transform.Find("BtnWorkshop").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.BrowseWorkshop).ToUpper();
			base.transform.Find("BtnOnlyDefaults").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.OnlyDefaults).ToUpper();
			base.transform.Find("BtnNone").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.None).ToUpper();
			base.transform.Find("BtnNewGame").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Ok).ToUpper();
			base.transform.Find("BtnBack").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Back).ToUpper();
			base.transform.Find("ActionMenu").Find("Use").Find("Label").GetComponent<Text>().text = Localization.GetString(Localization.Key.Use).ToUpper();
			base.transform.Find("ActionMenu").Find("Friendly").Find("Label").GetComponent<Text>().text = Localization.GetString(Localization.Key.Friendly).ToUpper();
			base.transform.Find("ActionMenu").Find("Enemy").Find("Label").GetComponent<Text>().text = Localization.GetString(Localization.Key.Enemy).ToUpper();
			base.transform.Find("ActionMenu").Find("UseCountMax").Find("Label").GetComponent<Text>().text = Localization.GetString(Localization.Key.MaxUses).ToUpper();
			base.transform.Find("ActionMenu").Find("Controls_Activate").Find("Label_ToggleUse").GetComponent<Text>().text = Localization.GetString(Localization.Key.ToggleUse).ToUpper();
			base.transform.Find("ActionMenu").Find("Controls_Activate").Find("Label_ActivateSubMenu").GetComponent<Text>().text = Localization.GetString(Localization.Key.ActivateMenu).ToUpper();
			base.transform.Find("ActionMenu").Find("Controls_Activate").Find("Label_ToggleTeam").GetComponent<Text>().text = Localization.GetString(Localization.Key.ToggleTeam).ToUpper();
			base.transform.Find("ActionMenu").Find("Controls_Activate").Find("Label_Back").GetComponent<Text>().text = Localization.GetString(Localization.Key.Back).ToUpper();
			base.transform.Find("ActionMenu").Find("Controls_Toggle").Find("Label_Toggle").GetComponent<Text>().text = Localization.GetString(Localization.Key.ToggleUse).ToUpper();
			base.transform.Find("ActionMenu").Find("Controls_Toggle").Find("Label_Back").GetComponent<Text>().text = Localization.GetString(Localization.Key.Back).ToUpper();
			base.transform.Find("ActionMenu").Find("Controls_IncreaseDecrease").Find("Label_Increase").GetComponent<Text>().text = Localization.GetString(Localization.Key.Increase).ToUpper();
			base.transform.Find("ActionMenu").Find("Controls_IncreaseDecrease").Find("Label_Decrease").GetComponent<Text>().text = Localization.GetString(Localization.Key.Decrease).ToUpper();
			base.transform.Find("ActionMenu").Find("Controls_IncreaseDecrease").Find("Label_Back").GetComponent<Text>().text = Localization.GetString(Localization.Key.Back).ToUpper();
		};
		delVoid();
		// Appends the delegate to the shared onChangeLanguage chain, so a later language switch
		// relabels this screen without rebuilding it.
		Localization.onChangeLanguage = (MyUtils.DelVoid)Delegate.Combine(Localization.onChangeLanguage, delVoid);
		// Each entry's deselect and select delegates hide or show the Background child of the
		// named panel or button, and its click delegate opens that panel's category or starts the
		// game.
		this.cursorMenu = new CursorMenu();
		this.cursorMenu.AddCursorAction(0, 5, 2, -1, 1, this.SetBackgroundVisibility("WeaponContainer_Mask", false), this.SetBackgroundVisibility("WeaponContainer_Mask", true), new MyUtils.DelVoid(this.Click_Weapon));
		this.cursorMenu.AddCursorAction(1, 5, 3, 0, -1, this.SetBackgroundVisibility("SecondaryContainer_Mask", false), this.SetBackgroundVisibility("SecondaryContainer_Mask", true), new MyUtils.DelVoid(this.Click_Secondary));
		this.cursorMenu.AddCursorAction(2, 0, 4, -1, 3, this.SetBackgroundVisibility("HelmetContainer_Mask", false), this.SetBackgroundVisibility("HelmetContainer_Mask", true), new MyUtils.DelVoid(this.Click_Helmet));
		this.cursorMenu.AddCursorAction(3, 1, 4, 2, -1, this.SetBackgroundVisibility("BodyContainer_Mask", false), this.SetBackgroundVisibility("BodyContainer_Mask", true), new MyUtils.DelVoid(this.Click_Body));
		this.cursorMenu.AddCursorAction(4, 2, 5, -1, -1, this.SetBackgroundVisibility("KnightsContainer_Mask", false), this.SetBackgroundVisibility("KnightsContainer_Mask", true), new MyUtils.DelVoid(this.Click_Knights));
		this.cursorMenu.AddCursorAction(5, 4, 0, -1, -1, this.SetBackgroundVisibility("BtnNewGame", false), this.SetBackgroundVisibility("BtnNewGame", true), new MyUtils.DelVoid(this.Click_NewGame));
		// Directions are resolved only after all six actions are registered, since entries refer
		// to each other by index.
		this.cursorMenu.SetupDirections();
		this.cursorMenu.SelectFirstAction();
		// The select delegates both highlight the row and swap the hint strip: the three boolean
		// rows show the Toggle hints, and UseCountMax shows the IncreaseDecrease hints.
		this.actionsCursorMenu = new CursorMenu();
		Transform actionMenu = base.transform.Find("ActionMenu");
		this.actionsCursorMenu.AddCursorAction(0, 3, 1, -1, -1, this.SetBackgroundVisibility(actionMenu.Find("Use"), false), delegate
		{
			actionMenu.Find("Use").Find("Background").gameObject.SetActive(true);
			this.ShowActionMenuControls("Toggle");
		}, new MyUtils.DelVoid(this.Click_Action_Use));
		this.actionsCursorMenu.AddCursorAction(1, 0, 2, -1, -1, this.SetBackgroundVisibility(actionMenu.Find("Friendly"), false), delegate
		{
			actionMenu.Find("Friendly").Find("Background").gameObject.SetActive(true);
			this.ShowActionMenuControls("Toggle");
		}, new MyUtils.DelVoid(this.Click_Action_Friendly));
		this.actionsCursorMenu.AddCursorAction(2, 1, 3, -1, -1, this.SetBackgroundVisibility(actionMenu.Find("Enemy"), false), delegate
		{
			actionMenu.Find("Enemy").Find("Background").gameObject.SetActive(true);
			this.ShowActionMenuControls("Toggle");
		}, new MyUtils.DelVoid(this.Click_Action_Enemy));
		this.actionsCursorMenu.AddCursorAction(3, 2, 0, -1, -1, this.SetBackgroundVisibility(actionMenu.Find("UseCountMax"), false), delegate
		{
			actionMenu.Find("UseCountMax").Find("Background").gameObject.SetActive(true);
			this.ShowActionMenuControls("IncreaseDecrease");
		}, new MyUtils.DelVoid(this.Click_Action_UseCountMax), new MyUtils.DelVoid(this.Click_Action_UseCountMaxDecrease), null);
		this.actionsCursorMenu.SetupDirections();
		this.actionsCursorMenu.SelectFirstAction();
		this.RefreshLabelAmounts();
		this.weaponContainerMask = base.transform.Find("WeaponContainer_Mask").GetComponent<RectTransform>();
		this.secondaryContainerMask = base.transform.Find("SecondaryContainer_Mask").GetComponent<RectTransform>();
		this.helmetContainerMask = base.transform.Find("HelmetContainer_Mask").GetComponent<RectTransform>();
		this.bodyContainerMask = base.transform.Find("BodyContainer_Mask").GetComponent<RectTransform>();
		this.knightsContainerMask = base.transform.Find("KnightsContainer_Mask").GetComponent<RectTransform>();
		// Each category gets its own list of unused items; helmets and armors come from the
		// downward-facing sprite types.
		this.weaponList = GameSettings.GetUnusedSpriteStructs(GameSettings.SpriteType.Weapon);
		this.secondaryList = GameSettings.GetUnusedSpriteStructs(GameSettings.SpriteType.Secondary);
		this.helmetList = GameSettings.GetUnusedSpriteStructs(GameSettings.SpriteType.Helmet_Down);
		this.armorList = GameSettings.GetUnusedSpriteStructs(GameSettings.SpriteType.Body_Down);
		this.fullKnightList = GameSettings.GetUnusedSpriteStructs(GameSettings.SpriteType.FullKnight);
		// Category grids use two rows in the main view; the knights panel is a single row because
		// its mask is only 80 units high.
		this.SetupContainer(ref this.weaponCursorMenu, ref this.weaponSpriteStructTransformList, base.transform.Find("WeaponContainer_Mask").Find("Container"), this.weaponList, 2);
		this.SetupContainer(ref this.secondaryCursorMenu, ref this.secondarySpriteStructTransformList, base.transform.Find("SecondaryContainer_Mask").Find("Container"), this.secondaryList, 2);
		this.SetupContainer(ref this.helmetCursorMenu, ref this.helmetSpriteStructTransformList, base.transform.Find("HelmetContainer_Mask").Find("Container"), this.helmetList, 2);
		this.SetupContainer(ref this.bodyCursorMenu, ref this.bodySpriteStructTransformList, base.transform.Find("BodyContainer_Mask").Find("Container"), this.armorList, 2);
		this.SetupContainer(ref this.knightsCursorMenu, ref this.knightsSpriteStructTransformList, base.transform.Find("KnightsContainer_Mask").Find("Container"), this.fullKnightList, 1);
		// Comes after the containers are built, because a tile's select callback (OnSelect)
		// activates the ActionMenu object through ShowActionMenu.
		this.HideActionMenu();
		// Gives every tile its thumbnail, team icons, count, name, border and workshop icon; the
		// tiles are created blank by CreateSpriteStructDisplay.
		this.UpdateAllSpriteStructTransforms();
	}
	/// <summary>
	/// Rewrites the five category headers as the localized name plus "(in use/total)". For example,
	/// 3 weapons in use out of a 10-entry weapon array gives "... (3/10)". Called again after each
	/// Use toggle so the count follows the edit.
	/// </summary>
	private void RefreshLabelAmounts()
	{
		base.transform.Find("Label_Weapon").GetComponent<Text>().font = Localization.GetFont();
		base.transform.Find("Label_Secondary").GetComponent<Text>().font = Localization.GetFont();
		base.transform.Find("Label_Helmet").GetComponent<Text>().font = Localization.GetFont();
		base.transform.Find("Label_Body").GetComponent<Text>().font = Localization.GetFont();
		base.transform.Find("Label_Knights").GetComponent<Text>().font = Localization.GetFont();
		base.transform.Find("Label_Weapon").GetComponent<Text>().text = string.Concat(new object[]
		{
			Localization.GetString(Localization.Key.Weapon).ToUpper(),
			" (",
			GameSettings.GetAmountInUse(GameSettings.SpriteType.Weapon),
			"/",
			GameSettings.GetSpriteArr(GameSettings.SpriteType.Weapon).Length,
			")"
		});
		base.transform.Find("Label_Secondary").GetComponent<Text>().text = string.Concat(new object[]
		{
			Localization.GetString(Localization.Key.Secondary).ToUpper(),
			" (",
			GameSettings.GetAmountInUse(GameSettings.SpriteType.Secondary),
			"/",
			GameSettings.GetSpriteArr(GameSettings.SpriteType.Secondary).Length,
			")"
		});
		base.transform.Find("Label_Helmet").GetComponent<Text>().text = string.Concat(new object[]
		{
			Localization.GetString(Localization.Key.Helmet).ToUpper(),
			" (",
			GameSettings.GetAmountInUse(GameSettings.SpriteType.Helmet_Down),
			"/",
			GameSettings.GetSpriteArr(GameSettings.SpriteType.Helmet_Down).Length,
			")"
		});
		base.transform.Find("Label_Body").GetComponent<Text>().text = string.Concat(new object[]
		{
			Localization.GetString(Localization.Key.Armor).ToUpper(),
			" (",
			GameSettings.GetAmountInUse(GameSettings.SpriteType.Body_Down),
			"/",
			GameSettings.GetSpriteArr(GameSettings.SpriteType.Body_Down).Length,
			")"
		});
		base.transform.Find("Label_Knights").GetComponent<Text>().text = string.Concat(new object[]
		{
			Localization.GetString(Localization.Key.Knights).ToUpper(),
			" (",
			GameSettings.GetAmountInUse(GameSettings.SpriteType.FullKnight),
			"/",
			GameSettings.GetSpriteArr(GameSettings.SpriteType.FullKnight).Length,
			")"
		});
	}
	/// <summary>
	/// Rebuilds one category panel from scratch. The cursorMenu and list parameters are ref so that
	/// the new objects replace the caller's fields.
	/// </summary>
	private void SetupContainer(ref CursorMenu cursorMenu, ref List<EditGameSettings.SpriteStructTransform> spriteStructTransformList, Transform container, List<GameSettings.SpriteStruct> spriteStructList, int maxRows = 2)
	{
		// Clears any earlier tiles so that a rebuild does not stack duplicates in the container.
		MyUtils.DestroyChildren(container);
		spriteStructTransformList = new List<EditGameSettings.SpriteStructTransform>();
		// Walks the source list backwards, so the last item becomes the first tile at the top-left
		// of the grid.
		for (int i = spriteStructList.Count - 1; i >= 0; i--)
		{
			GameSettings.SpriteStruct spriteStruct = spriteStructList[i];
			EditGameSettings.SpriteStructTransform item = new EditGameSettings.SpriteStructTransform(this.CreateSpriteStructDisplay(spriteStruct, container, 0f, 0f), spriteStruct);
			spriteStructTransformList.Add(item);
		}
		this.ReorganizeContainer(ref cursorMenu, spriteStructTransformList, maxRows);
		// Clears the highlight left by ReorganizeContainer's first-action selection, so no tile
		// looks selected while the main view is active.
		cursorMenu.TriggerDeselectFunc();
	}
	/// <summary>
	/// Lays tiles out column by column on an 84-unit grid and builds a fresh CursorMenu whose
	/// neighbour links follow that layout. With 5 tiles and maxRows 2 the cells are (col,row)
	/// (0,0),(0,1),(1,0),(1,1),(2,0), at positions (0,0),(0,-84),(84,0),(84,-84),(168,0). The grid
	/// array has 100 columns, so at most 100×maxRows tiles fit.
	/// </summary>
	private void ReorganizeContainer(ref CursorMenu cursorMenu, List<EditGameSettings.SpriteStructTransform> spriteStructTransformList, int maxRows)
	{
		// Deselects the old menu first so that its highlighted tile loses its Background before
		// the menu is replaced.
		if (cursorMenu != null)
		{
			cursorMenu.TriggerDeselectFunc();
		}
		cursorMenu = new CursorMenu();
		// Indexed [column, row]; cells left null mark empty slots in a partly filled last column.
		CursorMenu.Single[,] array = new CursorMenu.Single[100, maxRows];
		int num = 0;
		int num2 = 0;
		using (List<EditGameSettings.SpriteStructTransform>.Enumerator enumerator = spriteStructTransformList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				EditGameSettings.SpriteStructTransform spriteStructTransform = enumerator.Current;
				spriteStructTransform.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2((float)(84 * num2), (float)(-84 * num));
				// The column and tile are copied into locals so each select closure keeps its own
				// values instead of sharing loop state.
				int tmpCol = num2;
				EditGameSettings.SpriteStructTransform tmpSpriteStructTransform = spriteStructTransform;
				array[num2, num] = cursorMenu.AddCursorAction(new MyUtils.DelVoid(spriteStructTransform.OnDeselect), delegate
				{
					// Scrolls the whole container when the cursor reaches column 10 or beyond:
					// column 12 shifts it left by 84×2 = 168, and any column below 10 resets it to
					// 0.
					if (tmpCol >= 10)
					{
						tmpSpriteStructTransform.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2((float)(-84 * (tmpCol - 10)), 0f);
					}
					else
					{
						tmpSpriteStructTransform.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, 0f);
					}
					tmpSpriteStructTransform.OnSelect();
				}, new MyUtils.DelVoid(spriteStructTransform.OnClick), new MyUtils.DelVoid(this.Click_Action_Use), new MyUtils.DelVoid(this.Click_Action_ToggleTeam));
				num++;
				if (num >= maxRows)
				{
					num = 0;
					num2++;
				}
			}
		}
		// Links each filled cell to its right and lower neighbours, and sets the reverse link on
		// the neighbour too. A null neighbour gives no link, so in the 5-tile example cell (2,0)
		// has no down link and (1,1) has no right link.
		for (int i = 0; i < array.GetLength(0) - 1; i++)
		{
			for (int j = 0; j < array.GetLength(1); j++)
			{
				CursorMenu.Single single = array[i, j];
				CursorMenu.Single single2 = array[i + 1, j];
				CursorMenu.Single single3 = (j + 1 < array.GetLength(1)) ? array[i, j + 1] : null;
				if (single != null)
				{
					if (single2 != null)
					{
						single.rightIndex = single2.index;
						single2.leftIndex = single.index;
					}
					if (single3 != null)
					{
						single.downIndex = single3.index;
						single3.upIndex = single.index;
					}
				}
			}
		}
		// Directions are set up after the links are filled in, and the first tile is then
		// selected, which runs its select closure.
		cursorMenu.SetupDirections();
		cursorMenu.SelectFirstAction();
	}
	/// <summary>
	/// Sets the action menu's hint icons to the sprites of the current input device; Start runs it
	/// once and it also runs on every input change.
	/// </summary>
	private void OnChangeInput()
	{
		base.transform.Find("ActionMenu").Find("Controls_Activate").Find("Image_ToggleUse").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Action_1);
		base.transform.Find("ActionMenu").Find("Controls_Activate").Find("Image_ToggleTeam").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Action_2);
		base.transform.Find("ActionMenu").Find("Controls_Activate").Find("Image_ActivateSubMenu").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Select);
		base.transform.Find("ActionMenu").Find("Controls_Activate").Find("Image_Back").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Back);
		base.transform.Find("ActionMenu").Find("Controls_Toggle").Find("Image_Back").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Back);
		base.transform.Find("ActionMenu").Find("Controls_Toggle").Find("Image_Toggle").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Select);
		base.transform.Find("ActionMenu").Find("Controls_IncreaseDecrease").Find("Image_Back").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Back);
		base.transform.Find("ActionMenu").Find("Controls_IncreaseDecrease").Find("Image_Increase").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Select);
		base.transform.Find("ActionMenu").Find("Controls_IncreaseDecrease").Find("Image_Decrease").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Action_1);
	}
	private void Start()
	{
		// Subscribes before the first refresh, so a device change right after startup still
		// updates the hint icons.
		InputHandler.onChangeInput = (MyUtils.DelVoid)Delegate.Combine(InputHandler.onChangeInput, new MyUtils.DelVoid(this.OnChangeInput));
		this.OnChangeInput();
	}
	/// <summary>
	/// Returns a deferred action. The child is looked up by name each time the delegate runs, not
	/// when it is created, and the named object must have a "Background" child.
	/// </summary>
	private MyUtils.DelVoid SetBackgroundVisibility(string transformName, bool visibility)
	{
		return delegate
		{
			base.transform.Find(transformName).Find("Background").gameObject.SetActive(visibility);
		};
	}
	/// <summary>
	/// Same as the string overload, but it captures an already found Transform, which the action
	/// menu rows use.
	/// </summary>
	private MyUtils.DelVoid SetBackgroundVisibility(Transform backgroundParent, bool visibility)
	{
		return delegate
		{
			backgroundParent.Find("Background").gameObject.SetActive(visibility);
		};
	}
	/// <summary>
	/// Commits the choices: for each category list in turn (weapon, secondary, armor, helmet,
	/// knights) it passes every entry flagged inUse to GameSettings.AddSpriteStruct, then loads the
	/// overmap. Entries with inUse off are not added.
	/// </summary>
	private void Click_NewGame()
	{
		using (List<GameSettings.SpriteStruct>.Enumerator enumerator = this.weaponList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				GameSettings.SpriteStruct current = enumerator.Current;
				if (current.inUse)
				{
					GameSettings.AddSpriteStruct(current);
				}
			}
		}
		using (List<GameSettings.SpriteStruct>.Enumerator enumerator2 = this.secondaryList.GetEnumerator())
		{
			while (enumerator2.MoveNext())
			{
				GameSettings.SpriteStruct current2 = enumerator2.Current;
				if (current2.inUse)
				{
					GameSettings.AddSpriteStruct(current2);
				}
			}
		}
		using (List<GameSettings.SpriteStruct>.Enumerator enumerator3 = this.armorList.GetEnumerator())
		{
			while (enumerator3.MoveNext())
			{
				GameSettings.SpriteStruct current3 = enumerator3.Current;
				if (current3.inUse)
				{
					GameSettings.AddSpriteStruct(current3);
				}
			}
		}
		using (List<GameSettings.SpriteStruct>.Enumerator enumerator4 = this.helmetList.GetEnumerator())
		{
			while (enumerator4.MoveNext())
			{
				GameSettings.SpriteStruct current4 = enumerator4.Current;
				if (current4.inUse)
				{
					GameSettings.AddSpriteStruct(current4);
				}
			}
		}
		using (List<GameSettings.SpriteStruct>.Enumerator enumerator5 = this.fullKnightList.GetEnumerator())
		{
			while (enumerator5.MoveNext())
			{
				GameSettings.SpriteStruct current5 = enumerator5.Current;
				if (current5.inUse)
				{
					GameSettings.AddSpriteStruct(current5);
				}
			}
		}
		Loader.Load("Overmap");
	}
	private void Click_Weapon()
	{
		this.SelectMenu(EditGameSettings.Menu.Weapon);
	}
	private void Click_Secondary()
	{
		this.SelectMenu(EditGameSettings.Menu.Secondary);
	}
	private void Click_Helmet()
	{
		this.SelectMenu(EditGameSettings.Menu.Helmet);
	}
	private void Click_Body()
	{
		this.SelectMenu(EditGameSettings.Menu.Body);
	}
	private void Click_Knights()
	{
		this.SelectMenu(EditGameSettings.Menu.Knights);
	}
	/// <summary>
	/// Flips inUse, then refreshes the tile, the action menu text and the header counts, so all
	/// three show the new value.
	/// </summary>
	private void Click_Action_Use()
	{
		this.selectedSpriteStructTransform.spriteStruct.inUse = !this.selectedSpriteStructTransform.spriteStruct.inUse;
		this.selectedSpriteStructTransform.Update();
		this.UpdateActionMenu();
		this.RefreshLabelAmounts();
	}
	/// <summary>
	/// Cycles the team flags through friendly only, enemy only, both, and back to friendly only.
	/// The key is friendly bit then enemy bit: "10" (friendly only) becomes "01" (enemy only), "01"
	/// becomes "11" (both), and "00" or "11" become "10".
	/// </summary>
	private void Click_Action_ToggleTeam()
	{
		GameSettings.SpriteStruct spriteStruct = this.selectedSpriteStructTransform.spriteStruct;
		string a = ((!spriteStruct.canUseFriendly) ? "0" : "1") + ((!spriteStruct.canUseEnemy) ? "0" : "1");
		switch (a)
		{
		case "00":
			spriteStruct.canUseFriendly = true;
			spriteStruct.canUseEnemy = false;
			break;
		case "10":
			spriteStruct.canUseFriendly = false;
			spriteStruct.canUseEnemy = true;
			break;
		case "01":
			spriteStruct.canUseFriendly = true;
			spriteStruct.canUseEnemy = true;
			break;
		case "11":
			spriteStruct.canUseFriendly = true;
			spriteStruct.canUseEnemy = false;
			break;
		}
		this.selectedSpriteStructTransform.Update();
		this.UpdateActionMenu();
	}
	private void Click_Action_Friendly()
	{
		this.selectedSpriteStructTransform.spriteStruct.canUseFriendly = !this.selectedSpriteStructTransform.spriteStruct.canUseFriendly;
		this.selectedSpriteStructTransform.Update();
		this.UpdateActionMenu();
	}
	private void Click_Action_Enemy()
	{
		this.selectedSpriteStructTransform.spriteStruct.canUseEnemy = !this.selectedSpriteStructTransform.spriteStruct.canUseEnemy;
		this.selectedSpriteStructTransform.Update();
		this.UpdateActionMenu();
	}
	/// <summary>
	/// No upper bound is applied here; 0 shows as infinite in the action menu.
	/// </summary>
	private void Click_Action_UseCountMax()
	{
		this.selectedSpriteStructTransform.spriteStruct.useCountMax++;
		this.selectedSpriteStructTransform.Update();
		this.UpdateActionMenu();
	}
	/// <summary>
	/// Clamped at 0, so lowering from 1 gives 0, shown as infinite, and lowering from 0 stays at 0.
	/// </summary>
	private void Click_Action_UseCountMaxDecrease()
	{
		this.selectedSpriteStructTransform.spriteStruct.useCountMax--;
		if (this.selectedSpriteStructTransform.spriteStruct.useCountMax < 0)
		{
			this.selectedSpriteStructTransform.spriteStruct.useCountMax = 0;
		}
		this.selectedSpriteStructTransform.Update();
		this.UpdateActionMenu();
	}
	/// <summary>
	/// Used by a tile click: shows the tile's values and then hands input to the action menu. The
	/// single-argument overload only previews the values, and OnSelect uses that one.
	/// </summary>
	private void ShowActionMenu(EditGameSettings.SpriteStructTransform spriteStructTransform, bool active)
	{
		this.ShowActionMenu(spriteStructTransform);
		this.SetActionMenuActive(active);
	}
	private void ShowActionMenu(EditGameSettings.SpriteStructTransform spriteStructTransform)
	{
		// Activated here because HideActionMenu turns it off and nothing else turns it back on.
		base.transform.Find("ActionMenu").gameObject.SetActive(true);
		this.selectedSpriteStructTransform = spriteStructTransform;
		this.UpdateActionMenu();
	}
	/// <summary>
	/// Turning it on selects the first row (Use), whose select delegate shows the Toggle hints.
	/// Turning it off clears the row highlight and goes back to the Activate hints used while
	/// browsing tiles.
	/// </summary>
	private void SetActionMenuActive(bool set)
	{
		this.actionMenuActive = set;
		if (set)
		{
			this.actionsCursorMenu.SelectFirstAction();
		}
		else
		{
			this.actionsCursorMenu.TriggerDeselectFunc();
			this.ShowActionMenuControls("Activate");
		}
	}
	private void HideActionMenu()
	{
		base.transform.Find("ActionMenu").gameObject.SetActive(false);
	}
	/// <summary>
	/// Shows exactly one hint group. The name must be "Activate", "Toggle" or "IncreaseDecrease",
	/// because Transform.Find returns null for any other child name.
	/// </summary>
	private void ShowActionMenuControls(string name)
	{
		Transform transform = base.transform.Find("ActionMenu");
		transform.Find("Controls_Activate").gameObject.SetActive(false);
		transform.Find("Controls_Toggle").gameObject.SetActive(false);
		transform.Find("Controls_IncreaseDecrease").gameObject.SetActive(false);
		transform.Find("Controls_" + name).gameObject.SetActive(true);
	}
	/// <summary>
	/// Writes the selected item's values into the panel, with localized yes/no for the three flags.
	/// A useCountMax of 0 shows the localized infinite text, and 3 shows "3".
	/// </summary>
	private void UpdateActionMenu()
	{
		Transform transform = base.transform.Find("ActionMenu");
		transform.Find("Name").GetComponent<Text>().font = Localization.GetFont();
		transform.Find("Use").Find("Text").GetComponent<Text>().font = Localization.GetFont();
		transform.Find("Friendly").Find("Text").GetComponent<Text>().font = Localization.GetFont();
		transform.Find("Enemy").Find("Text").GetComponent<Text>().font = Localization.GetFont();
		transform.Find("UseCountMax").Find("Text").GetComponent<Text>().font = Localization.GetFont();
		transform.Find("Name").GetComponent<Text>().text = this.selectedSpriteStructTransform.spriteStruct.nameReadable;
		transform.Find("Use").Find("Text").GetComponent<Text>().text = ((!this.selectedSpriteStructTransform.spriteStruct.inUse) ? Localization.GetString(Localization.Key.No).ToUpper() : Localization.GetString(Localization.Key.Yes).ToUpper());
		transform.Find("Friendly").Find("Text").GetComponent<Text>().text = ((!this.selectedSpriteStructTransform.spriteStruct.canUseFriendly) ? Localization.GetString(Localization.Key.No).ToUpper() : Localization.GetString(Localization.Key.Yes).ToUpper());
		transform.Find("Enemy").Find("Text").GetComponent<Text>().text = ((!this.selectedSpriteStructTransform.spriteStruct.canUseEnemy) ? Localization.GetString(Localization.Key.No).ToUpper() : Localization.GetString(Localization.Key.Yes).ToUpper());
		transform.Find("UseCountMax").Find("Text").GetComponent<Text>().text = ((this.selectedSpriteStructTransform.spriteStruct.useCountMax != 0) ? (string.Empty + this.selectedSpriteStructTransform.spriteStruct.useCountMax) : Localization.GetString(Localization.Key.Infinite).ToUpper());
	}
	/// <summary>
	/// Per-frame input routing: only one cursor menu gets Update each frame. In a category view,
	/// Back first leaves the action menu and returns to the tile grid; a second Back returns to the
	/// main view.
	/// </summary>
	private void Update()
	{
		switch (this.activeMenu)
		{
		case EditGameSettings.Menu.Main:
			this.cursorMenu.Update();
			break;
		case EditGameSettings.Menu.Weapon:
		case EditGameSettings.Menu.Secondary:
		case EditGameSettings.Menu.Helmet:
		case EditGameSettings.Menu.Body:
		case EditGameSettings.Menu.Knights:
			if (this.actionMenuActive)
			{
				this.actionsCursorMenu.Update();
				if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back))
				{
					this.SetActionMenuActive(false);
				}
			}
			else
			{
				switch (this.activeMenu)
				{
				case EditGameSettings.Menu.Weapon:
					this.weaponCursorMenu.Update();
					break;
				case EditGameSettings.Menu.Secondary:
					this.secondaryCursorMenu.Update();
					break;
				case EditGameSettings.Menu.Helmet:
					this.helmetCursorMenu.Update();
					break;
				case EditGameSettings.Menu.Body:
					this.bodyCursorMenu.Update();
					break;
				case EditGameSettings.Menu.Knights:
					this.knightsCursorMenu.Update();
					break;
				}
				if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back))
				{
					this.SelectMenu(EditGameSettings.Menu.Main);
				}
			}
			break;
		}
	}
	/// <summary>
	/// Leaves the current view, then enters the new one. Leaving a category puts its mask back in
	/// the small slot, restores the main cursor's previous selection, and rebuilds the grid with 2
	/// rows (1 for knights) for the main view.
	/// </summary>
	private void SelectMenu(EditGameSettings.Menu menu)
	{
		switch (this.activeMenu)
		{
		case EditGameSettings.Menu.Main:
			// Dims the main buttons while a category is open; SetMainButtonsAccessible only
			// changes text color.
			this.SetMainButtonsAccessible(false);
			break;
		case EditGameSettings.Menu.Secondary:
			this.secondaryContainerMask.anchoredPosition = new Vector2(8.4f, 193f);
			this.secondaryContainerMask.sizeDelta = new Vector2(510f, 168f);
			this.cursorMenu.SelectPreviouslySelectedIndex();
			this.ReorganizeContainer(ref this.secondaryCursorMenu, this.secondarySpriteStructTransformList, 2);
			this.secondaryCursorMenu.TriggerDeselectFunc();
			this.HideActionMenu();
			break;
		case EditGameSettings.Menu.Helmet:
			this.helmetContainerMask.anchoredPosition = new Vector2(-525f, -0.9f);
			this.helmetContainerMask.sizeDelta = new Vector2(510f, 168f);
			this.cursorMenu.SelectPreviouslySelectedIndex();
			this.ReorganizeContainer(ref this.helmetCursorMenu, this.helmetSpriteStructTransformList, 2);
			this.helmetCursorMenu.TriggerDeselectFunc();
			this.HideActionMenu();
			break;
		case EditGameSettings.Menu.Body:
			this.bodyContainerMask.anchoredPosition = new Vector2(8.4f, -0.9f);
			this.bodyContainerMask.sizeDelta = new Vector2(510f, 168f);
			this.cursorMenu.SelectPreviouslySelectedIndex();
			this.ReorganizeContainer(ref this.bodyCursorMenu, this.bodySpriteStructTransformList, 2);
			this.bodyCursorMenu.TriggerDeselectFunc();
			this.HideActionMenu();
			break;
		case EditGameSettings.Menu.Weapon:
			this.weaponContainerMask.anchoredPosition = new Vector2(-525f, 193f);
			this.weaponContainerMask.sizeDelta = new Vector2(510f, 168f);
			this.cursorMenu.SelectPreviouslySelectedIndex();
			this.ReorganizeContainer(ref this.weaponCursorMenu, this.weaponSpriteStructTransformList, 2);
			this.weaponCursorMenu.TriggerDeselectFunc();
			this.HideActionMenu();
			break;
		case EditGameSettings.Menu.Knights:
			this.knightsContainerMask.anchoredPosition = new Vector2(-524.9999f, -196.8f);
			this.knightsContainerMask.sizeDelta = new Vector2(1042.9f, 80f);
			this.cursorMenu.SelectPreviouslySelectedIndex();
			this.ReorganizeContainer(ref this.knightsCursorMenu, this.knightsSpriteStructTransformList, 1);
			this.knightsCursorMenu.TriggerDeselectFunc();
			this.HideActionMenu();
			break;
		}
		// Set between the two switches: the leave step reads the old value and the enter step
		// follows the new one.
		this.activeMenu = menu;
		switch (menu)
		{
		case EditGameSettings.Menu.Main:
			this.SetMainButtonsAccessible(true);
			this.SetAllLabelVisibility(true);
			this.SetAllContainerVisibility(true);
			break;
		// Entering a category hides the other panels and headers, enlarges this mask to
		// 1043.3×336, and rebuilds the grid with 4 rows. Deselecting before the rebuild clears the
		// old highlight; SetActionMenuActive(false) then starts the view in tile browsing with the
		// Activate hints.
		case EditGameSettings.Menu.Secondary:
			this.SetAllLabelVisibility(false);
			this.SetAllContainerVisibility(false);
			this.secondaryContainerMask.gameObject.SetActive(true);
			this.secondaryContainerMask.anchoredPosition = new Vector2(-525f, 193f);
			this.secondaryContainerMask.sizeDelta = new Vector2(1043.3f, 336f);
			this.secondaryCursorMenu.TriggerDeselectFunc();
			this.ReorganizeContainer(ref this.secondaryCursorMenu, this.secondarySpriteStructTransformList, 4);
			this.cursorMenu.TriggerDeselectFunc();
			this.SetActionMenuActive(false);
			break;
		case EditGameSettings.Menu.Helmet:
			this.SetAllLabelVisibility(false);
			this.SetAllContainerVisibility(false);
			this.helmetContainerMask.gameObject.SetActive(true);
			this.helmetContainerMask.anchoredPosition = new Vector2(-525f, 193f);
			this.helmetContainerMask.sizeDelta = new Vector2(1043.3f, 336f);
			this.helmetCursorMenu.TriggerDeselectFunc();
			this.ReorganizeContainer(ref this.helmetCursorMenu, this.helmetSpriteStructTransformList, 4);
			this.cursorMenu.TriggerDeselectFunc();
			this.SetActionMenuActive(false);
			break;
		case EditGameSettings.Menu.Body:
			this.SetAllLabelVisibility(false);
			this.SetAllContainerVisibility(false);
			this.bodyContainerMask.gameObject.SetActive(true);
			this.bodyContainerMask.anchoredPosition = new Vector2(-525f, 193f);
			this.bodyContainerMask.sizeDelta = new Vector2(1043.3f, 336f);
			this.bodyCursorMenu.TriggerDeselectFunc();
			this.ReorganizeContainer(ref this.bodyCursorMenu, this.bodySpriteStructTransformList, 4);
			this.cursorMenu.TriggerDeselectFunc();
			this.SetActionMenuActive(false);
			break;
		case EditGameSettings.Menu.Weapon:
			this.SetAllLabelVisibility(false);
			this.SetAllContainerVisibility(false);
			this.weaponContainerMask.gameObject.SetActive(true);
			this.weaponContainerMask.anchoredPosition = new Vector2(-525f, 193f);
			this.weaponContainerMask.sizeDelta = new Vector2(1043.3f, 336f);
			this.weaponCursorMenu.TriggerDeselectFunc();
			this.ReorganizeContainer(ref this.weaponCursorMenu, this.weaponSpriteStructTransformList, 4);
			this.cursorMenu.TriggerDeselectFunc();
			this.SetActionMenuActive(false);
			break;
		case EditGameSettings.Menu.Knights:
			this.SetAllLabelVisibility(false);
			this.SetAllContainerVisibility(false);
			this.knightsContainerMask.gameObject.SetActive(true);
			this.knightsContainerMask.anchoredPosition = new Vector2(-525f, 193f);
			this.knightsContainerMask.sizeDelta = new Vector2(1043.3f, 336f);
			this.knightsCursorMenu.TriggerDeselectFunc();
			this.ReorganizeContainer(ref this.knightsCursorMenu, this.knightsSpriteStructTransformList, 4);
			this.cursorMenu.TriggerDeselectFunc();
			this.SetActionMenuActive(false);
			break;
		}
	}
	private void SetAllLabelVisibility(bool set)
	{
		base.transform.Find("Label_Weapon").gameObject.SetActive(set);
		base.transform.Find("Label_Secondary").gameObject.SetActive(set);
		base.transform.Find("Label_Helmet").gameObject.SetActive(set);
		base.transform.Find("Label_Body").gameObject.SetActive(set);
		base.transform.Find("Label_Knights").gameObject.SetActive(set);
	}
	/// <summary>
	/// Shows or hides all five panels at once; SelectMenu re-enables the chosen panel right after
	/// hiding them all.
	/// </summary>
	public void SetAllContainerVisibility(bool set)
	{
		base.transform.Find("WeaponContainer_Mask").gameObject.SetActive(set);
		base.transform.Find("SecondaryContainer_Mask").gameObject.SetActive(set);
		base.transform.Find("HelmetContainer_Mask").gameObject.SetActive(set);
		base.transform.Find("BodyContainer_Mask").gameObject.SetActive(set);
		base.transform.Find("KnightsContainer_Mask").gameObject.SetActive(set);
	}
	/// <summary>
	/// Text alpha is 0.3 when dimmed and 1 when active; the buttons' behaviour is not changed.
	/// </summary>
	private void SetMainButtonsAccessible(bool set)
	{
		base.transform.Find("BtnNone").Find("Text").GetComponent<Text>().color = ((!set) ? new Color(1f, 1f, 1f, 0.3f) : new Color(1f, 1f, 1f, 1f));
		base.transform.Find("BtnAll").Find("Text").GetComponent<Text>().color = ((!set) ? new Color(1f, 1f, 1f, 0.3f) : new Color(1f, 1f, 1f, 1f));
		base.transform.Find("BtnOnlyDefaults").Find("Text").GetComponent<Text>().color = ((!set) ? new Color(1f, 1f, 1f, 0.3f) : new Color(1f, 1f, 1f, 1f));
		base.transform.Find("BtnWorkshop").Find("Text").GetComponent<Text>().color = ((!set) ? new Color(1f, 1f, 1f, 0.3f) : new Color(1f, 1f, 1f, 1f));
		base.transform.Find("BtnBack").Find("Text").GetComponent<Text>().color = ((!set) ? new Color(1f, 1f, 1f, 0.3f) : new Color(1f, 1f, 1f, 1f));
		base.transform.Find("BtnNewGame").Find("Text").GetComponent<Text>().color = ((!set) ? new Color(1f, 1f, 1f, 0.3f) : new Color(1f, 1f, 1f, 1f));
	}
	/// <summary>
	/// Instantiates the tile prefab under the container. SetParent with worldPositionStays false
	/// keeps the prefab's local layout instead of its world placement; the 0,0 position from
	/// SetupContainer is replaced later by ReorganizeContainer.
	/// </summary>
	private Transform CreateSpriteStructDisplay(GameSettings.SpriteStruct spriteStruct, Transform container, float positionX, float positionY)
	{
		Transform transform = (Transform)UnityEngine.Object.Instantiate(this.NewGameSettings_SpriteStructSingle);
		transform.SetParent(container, false);
		transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(positionX, positionY);
		return transform;
	}
	/// <summary>
	/// Runs SpriteStructTransform.Update on every tile in all five categories; Awake calls it once,
	/// after the lists exist and instance is set.
	/// </summary>
	private void UpdateAllSpriteStructTransforms()
	{
		using (List<EditGameSettings.SpriteStructTransform>.Enumerator enumerator = this.weaponSpriteStructTransformList.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				EditGameSettings.SpriteStructTransform current = enumerator.Current;
				current.Update();
			}
		}
		using (List<EditGameSettings.SpriteStructTransform>.Enumerator enumerator2 = this.secondarySpriteStructTransformList.GetEnumerator())
		{
			while (enumerator2.MoveNext())
			{
				EditGameSettings.SpriteStructTransform current2 = enumerator2.Current;
				current2.Update();
			}
		}
		using (List<EditGameSettings.SpriteStructTransform>.Enumerator enumerator3 = this.helmetSpriteStructTransformList.GetEnumerator())
		{
			while (enumerator3.MoveNext())
			{
				EditGameSettings.SpriteStructTransform current3 = enumerator3.Current;
				current3.Update();
			}
		}
		using (List<EditGameSettings.SpriteStructTransform>.Enumerator enumerator4 = this.bodySpriteStructTransformList.GetEnumerator())
		{
			while (enumerator4.MoveNext())
			{
				EditGameSettings.SpriteStructTransform current4 = enumerator4.Current;
				current4.Update();
			}
		}
		using (List<EditGameSettings.SpriteStructTransform>.Enumerator enumerator5 = this.knightsSpriteStructTransformList.GetEnumerator())
		{
			while (enumerator5.MoveNext())
			{
				EditGameSettings.SpriteStructTransform current5 = enumerator5.Current;
				current5.Update();
			}
		}
	}
	/// <summary>
	/// Pairs one on-screen tile with its item data. Being a struct, it is copied into closures,
	/// lists and selectedSpriteStructTransform, and every copy points to the same Transform.
	/// </summary>
	private struct SpriteStructTransform
	{
		public Transform transform;
		public GameSettings.SpriteStruct spriteStruct;
		public SpriteStructTransform(Transform transform, GameSettings.SpriteStruct spriteStruct)
		{
			this.transform = transform;
			this.spriteStruct = spriteStruct;
		}
		/// <summary>
		/// Redraws the tile from its data: the thumbnail, team icons from the instance's _0/_1
		/// sprites, the max-use count (blank when 0), a white border when in use or black when not,
		/// and the workshop badge.
		/// </summary>
		public void Update()
		{
			this.transform.Find("Sprite").GetComponent<RawImage>().texture = this.spriteStruct.GetThumbnail();
			this.transform.Find("SpawnAsFriendly").GetComponent<Image>().sprite = ((!this.spriteStruct.canUseFriendly) ? EditGameSettings.instance.spawnAsFriendly_0 : EditGameSettings.instance.spawnAsFriendly_1);
			this.transform.Find("SpawnAsEnemy").GetComponent<Image>().sprite = ((!this.spriteStruct.canUseEnemy) ? EditGameSettings.instance.spawnAsEnemy_0 : EditGameSettings.instance.spawnAsEnemy_1);
			this.transform.Find("UseCountMax").GetComponent<Text>().text = ((this.spriteStruct.useCountMax != 0) ? (string.Empty + this.spriteStruct.useCountMax) : string.Empty);
			this.transform.Find("Name").GetComponent<Text>().text = this.spriteStruct.nameReadable;
			this.transform.Find("Border").GetComponent<Image>().color = ((!this.spriteStruct.inUse) ? new Color(0f, 0f, 0f) : new Color(1f, 1f, 1f));
			this.transform.Find("WorkshopIcon").gameObject.SetActive(this.spriteStruct.IsWorkshop());
		}
		/// <summary>
		/// Runs when the cursor lands on the tile: it highlights the tile and previews its values
		/// in the action menu, but input stays with the tile grid.
		/// </summary>
		public void OnSelect()
		{
			this.transform.Find("Background").gameObject.SetActive(true);
			EditGameSettings.instance.ShowActionMenu(this);
		}
		public void OnDeselect()
		{
			this.transform.Find("Background").gameObject.SetActive(false);
		}
		/// <summary>
		/// Opens the action menu for this tile and moves input to it, through the two-argument
		/// ShowActionMenu.
		/// </summary>
		public void OnClick()
		{
			EditGameSettings.instance.ShowActionMenu(this, true);
		}
	}
	/// <summary>
	/// Update and SelectMenu only handle Main and the five category values.
	/// </summary>
	private enum Menu
	{
		Main,
		Weapon,
		Secondary,
		Helmet,
		Body,
		Actions,
		Knights
	}
}
