/*
 * Builds and drives the pre-game settings screen, where the player picks which weapons,
 * secondaries, helmets, armor and knights are in play before a new game starts. Awake fills five
 * grids with one tile per GameSettings entry, builds a separate CursorMenu for the main buttons,
 * the intro message, the per-item action panel and each grid, and then applies the preselection
 * flags. Update sends input to one of these menus according to activeMenu. SelectMenu swaps a grid
 * between its compact overview layout and an expanded full-screen layout. Tile changes edit the
 * selected item's settings and redraw its tile, the action panel and the in-use counts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class NewGameSettings : MonoBehaviour {

    /// <summary>
    /// Static, so the value survives scene loads; Awake reads it after clearing every selection, to
    /// decide whether the default items start selected.
    /// </summary>
    public static bool preSelect_Defaults = true;
    /// <summary>
    /// Also read in Awake, after preSelect_Defaults, so when it is true Click_All runs last and
    /// every item ends up selected.
    /// </summary>
    public static bool preSelect_Workshop = true;

    /// <summary>
    /// Set in Awake. The nested SpriteStructTransform struct uses it to reach the sprites and
    /// ShowActionMenu, and Refresh uses it to reach the live screen.
    /// </summary>
    private static NewGameSettings instance;

    /// <summary>
    /// Prefab cloned once per item by CreateSpriteStructDisplay; its child names (Sprite, Border,
    /// Name and the rest) must match the lookups in SpriteStructTransform.
    /// </summary>
    public Transform NewGameSettings_SpriteStructSingle;
    /// <summary>
    /// The _0 and _1 sprite pairs are the off and on icons a tile shows for the enemy and friendly
    /// flags.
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
    /// The mask RectTransforms are moved and resized by SelectMenu to switch each grid between its
    /// compact and expanded layout.
    /// </summary>
    private RectTransform weaponContainerMask;
    private RectTransform secondaryContainerMask;
    private RectTransform helmetContainerMask;
    private RectTransform bodyContainerMask;
    private RectTransform knightsContainerMask;

    /// <summary>
    /// Main screen menu, covering the buttons and the five grids as single targets. Each grid gets
    /// its own menu, rebuilt by ReorganizeContainer whenever its row count changes.
    /// </summary>
    private CursorMenu cursorMenu;
    private CursorMenu weaponCursorMenu;
    private CursorMenu secondaryCursorMenu;
    private CursorMenu helmetCursorMenu;
    private CursorMenu bodyCursorMenu;
    private CursorMenu knightsCursorMenu;
    private CursorMenu actionsCursorMenu;
    private CursorMenu introMessageMenu;

    private List<SpriteStructTransform> weaponSpriteStructTransformList;
    private List<SpriteStructTransform> secondarySpriteStructTransformList;
    private List<SpriteStructTransform> helmetSpriteStructTransformList;
    private List<SpriteStructTransform> bodySpriteStructTransformList;
    private List<SpriteStructTransform> knightsSpriteStructTransformList;

    /// <summary>
    /// Tile last passed to ShowActionMenu; every Click_Action_* method edits this entry's
    /// spriteStruct and then redraws it.
    /// </summary>
    private SpriteStructTransform selectedSpriteStructTransform;

    /// <summary>
    /// Starts on IntroMessage, so Update drives introMessageMenu until Click_Customize switches to
    /// Main.
    /// </summary>
    private Menu activeMenu = Menu.IntroMessage;
    /// <summary>
    /// When true, Update gives input to the action panel instead of the open grid; only
    /// SetActionMenuActive changes it.
    /// </summary>
    private bool actionMenuActive = false;
    /// <summary>
    /// Stored so OnDestroy can unsubscribe the same delegate. It stays null when Awake returns
    /// early, which is why OnDestroy checks it.
    /// </summary>
    private MyUtils.DelVoid refreshTextHandler;


    /// <summary>
    /// Pairs one item's settings with its instantiated tile. It is a struct, so lists and
    /// selectedSpriteStructTransform each hold their own copy of the pair.
    /// </summary>
    private struct SpriteStructTransform {
        public Transform transform;
        public GameSettings.SpriteStruct spriteStruct;

        public SpriteStructTransform(Transform transform, GameSettings.SpriteStruct spriteStruct) {
            this.transform = transform;
            this.spriteStruct = spriteStruct;
        }

        /// <summary>
        /// Redraws the tile from the settings: thumbnail, team icons, the max-use count, the name,
        /// a white border when in use (black otherwise) and the workshop marker. A useCountMax of 0
        /// leaves the count blank.
        /// </summary>
        public void Update() {
            transform.Find("Sprite").GetComponent<RawImage>().texture = spriteStruct.GetThumbnail();
            transform.Find("SpawnAsFriendly").GetComponent<Image>().sprite = spriteStruct.canUseFriendly ? instance.spawnAsFriendly_1 : instance.spawnAsFriendly_0;
            transform.Find("SpawnAsEnemy").GetComponent<Image>().sprite = spriteStruct.canUseEnemy ? instance.spawnAsEnemy_1 : instance.spawnAsEnemy_0;
            transform.Find("UseCountMax").GetComponent<Text>().text = spriteStruct.useCountMax == 0 ? "" : "" + spriteStruct.useCountMax;
            transform.Find("Name").GetComponent<Text>().text = spriteStruct.nameReadable;
            transform.Find("Border").GetComponent<Image>().color = spriteStruct.inUse ? new Color(1, 1, 1) : new Color(0, 0, 0);
            transform.Find("WorkshopIcon").gameObject.SetActive(spriteStruct.IsWorkshop());
        }

        /// <summary>
        /// Runs when the grid cursor lands on the tile. It highlights the tile and fills the action
        /// panel with this item's values, without giving the panel input focus.
        /// </summary>
        public void OnSelect() {
            transform.Find("Background").gameObject.SetActive(true);
            instance.ShowActionMenu(this);
        }

        public void OnDeselect() {
            transform.Find("Background").gameObject.SetActive(false);
        }

        /// <summary>
        /// Confirming a tile opens the action panel and makes it active, so Update moves input from
        /// the grid to actionsCursorMenu.
        /// </summary>
        public void OnClick() {
            instance.ShowActionMenu(this, true);
        }

    }

    /// <summary>
    /// Builds every menu and grid, then applies the preselection flags. Without MainMenuHandler
    /// init it loads a different scene and returns before anything is set up, including instance.
    /// </summary>
    void Awake() {
        if (!MainMenuHandler.alreadyInit) {
            Loader.Load("ControllerRecommended");
            return;
        }
        Debug.Log("NewGameSettings.Awake();");

        instance = this;

        // Sets the font and then the text of every static label from the current language. It runs
        // once now and again on each language change.
        MyUtils.DelVoid RefreshText = delegate () {
            transform.Find("Label_Title").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("BtnAll").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("BtnWorkshop").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("BtnOnlyDefaults").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("BtnNone").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("BtnNewGame").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("BtnBack").Find("Text").GetComponent<Text>().font = Localization.GetFont();

            transform.Find("IntroMessage").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("IntroMessage").Find("BtnCustomize").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("IntroMessage").Find("BtnUseDefaults").Find("Text").GetComponent<Text>().font = Localization.GetFont();

            transform.Find("ActionMenu").Find("Use").Find("Label").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("ActionMenu").Find("Friendly").Find("Label").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("ActionMenu").Find("Enemy").Find("Label").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("ActionMenu").Find("UseCountMax").Find("Label").GetComponent<Text>().font = Localization.GetFont();

            transform.Find("ActionMenu").Find("Controls_Activate").Find("Label_ToggleUse").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("ActionMenu").Find("Controls_Activate").Find("Label_ActivateSubMenu").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("ActionMenu").Find("Controls_Activate").Find("Label_ToggleTeam").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("ActionMenu").Find("Controls_Activate").Find("Label_Back").GetComponent<Text>().font = Localization.GetFont();

            transform.Find("ActionMenu").Find("Controls_Toggle").Find("Label_Toggle").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("ActionMenu").Find("Controls_Toggle").Find("Label_Back").GetComponent<Text>().font = Localization.GetFont();

            transform.Find("ActionMenu").Find("Controls_IncreaseDecrease").Find("Label_Increase").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("ActionMenu").Find("Controls_IncreaseDecrease").Find("Label_Decrease").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("ActionMenu").Find("Controls_IncreaseDecrease").Find("Label_Back").GetComponent<Text>().font = Localization.GetFont();

            // Button captions are upper-cased; the intro body text keeps its case.
            transform.Find("Label_Title").GetComponent<Text>().text = Localization.GetString(Localization.Key.NewGameSettings).ToUpper();
            transform.Find("BtnAll").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.All).ToUpper();
            transform.Find("BtnWorkshop").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.BrowseWorkshop).ToUpper();
            transform.Find("BtnOnlyDefaults").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.OnlyDefaults).ToUpper();
            transform.Find("BtnNone").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.None).ToUpper();
            transform.Find("BtnNewGame").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Menu_NewGame).ToUpper();
            transform.Find("BtnBack").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Back).ToUpper();

            transform.Find("IntroMessage").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.HereYouCanCustomize);
            transform.Find("IntroMessage").Find("BtnCustomize").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Customize).ToUpper();
            transform.Find("IntroMessage").Find("BtnUseDefaults").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.UseDefaults).ToUpper();

            transform.Find("ActionMenu").Find("Use").Find("Label").GetComponent<Text>().text = Localization.GetString(Localization.Key.Use).ToUpper();
            transform.Find("ActionMenu").Find("Friendly").Find("Label").GetComponent<Text>().text = Localization.GetString(Localization.Key.Friendly).ToUpper();
            transform.Find("ActionMenu").Find("Enemy").Find("Label").GetComponent<Text>().text = Localization.GetString(Localization.Key.Enemy).ToUpper();
            transform.Find("ActionMenu").Find("UseCountMax").Find("Label").GetComponent<Text>().text = Localization.GetString(Localization.Key.MaxUses).ToUpper();

            transform.Find("ActionMenu").Find("Controls_Activate").Find("Label_ToggleUse").GetComponent<Text>().text = Localization.GetString(Localization.Key.ToggleUse).ToUpper();
            transform.Find("ActionMenu").Find("Controls_Activate").Find("Label_ActivateSubMenu").GetComponent<Text>().text = Localization.GetString(Localization.Key.ActivateMenu).ToUpper();
            transform.Find("ActionMenu").Find("Controls_Activate").Find("Label_ToggleTeam").GetComponent<Text>().text = Localization.GetString(Localization.Key.ToggleTeam).ToUpper();
            transform.Find("ActionMenu").Find("Controls_Activate").Find("Label_Back").GetComponent<Text>().text = Localization.GetString(Localization.Key.Back).ToUpper();

            transform.Find("ActionMenu").Find("Controls_Toggle").Find("Label_Toggle").GetComponent<Text>().text = Localization.GetString(Localization.Key.ToggleUse).ToUpper();
            transform.Find("ActionMenu").Find("Controls_Toggle").Find("Label_Back").GetComponent<Text>().text = Localization.GetString(Localization.Key.Back).ToUpper();

            transform.Find("ActionMenu").Find("Controls_IncreaseDecrease").Find("Label_Increase").GetComponent<Text>().text = Localization.GetString(Localization.Key.Increase).ToUpper();
            transform.Find("ActionMenu").Find("Controls_IncreaseDecrease").Find("Label_Decrease").GetComponent<Text>().text = Localization.GetString(Localization.Key.Decrease).ToUpper();
            transform.Find("ActionMenu").Find("Controls_IncreaseDecrease").Find("Label_Back").GetComponent<Text>().text = Localization.GetString(Localization.Key.Back).ToUpper();
        };
        RefreshText();
        // The handler is added on every Awake and removed in OnDestroy.
        refreshTextHandler = RefreshText;
        Localization.onChangeLanguage += refreshTextHandler;

        // Must run before RefreshLabelAmounts and SetupContainer, because both read the item
        // arrays from GameSettings.
        GameSettings.Init();

        // MAIN MENU
        cursorMenu = new CursorMenu();
        // Reading the four numbers after each index as the up, down, left and right targets (-1
        // for none): None and All, Only Defaults and Workshop sit on top; below them Weapon and
        // Secondary, then Helmet and Body; Knights spans the bottom, with Back and New Game under
        // it. New Game is index 0, so SelectFirstAction starts there.
        cursorMenu.AddCursorAction(0, 10, -1, 1, -1, SetBackgroundVisibility("BtnNewGame", false), SetBackgroundVisibility("BtnNewGame", true), () => Click_NewGame());
        cursorMenu.AddCursorAction(1, 10, -1, -1, 0, SetBackgroundVisibility("BtnBack", false), SetBackgroundVisibility("BtnBack", true), () => Click_Back());

        cursorMenu.AddCursorAction(2, -1, 5, 9, 3, SetBackgroundVisibility("BtnAll", false), SetBackgroundVisibility("BtnAll", true), () => Click_All());
        cursorMenu.AddCursorAction(3, -1, 6, 2, 4, SetBackgroundVisibility("BtnOnlyDefaults", false), SetBackgroundVisibility("BtnOnlyDefaults", true), () => Click_OnlyDefaults());
        cursorMenu.AddCursorAction(4, -1, 6, 3, -1, SetBackgroundVisibility("BtnWorkshop", false), SetBackgroundVisibility("BtnWorkshop", true), () => Click_Workshop());

        // Whole containers are single targets here; clicking one calls SelectMenu, which expands
        // that grid and gives it input.
        cursorMenu.AddCursorAction(5, 9, 7, -1, 6, SetBackgroundVisibility("WeaponContainer_Mask", false), SetBackgroundVisibility("WeaponContainer_Mask", true), () => Click_Weapon());
        cursorMenu.AddCursorAction(6, 3, 8, 5, -1, SetBackgroundVisibility("SecondaryContainer_Mask", false), SetBackgroundVisibility("SecondaryContainer_Mask", true), () => Click_Secondary());
        cursorMenu.AddCursorAction(7, 5, 10, -1, 8, SetBackgroundVisibility("HelmetContainer_Mask", false), SetBackgroundVisibility("HelmetContainer_Mask", true), () => Click_Helmet());
        cursorMenu.AddCursorAction(8, 6, 10, 7, -1, SetBackgroundVisibility("BodyContainer_Mask", false), SetBackgroundVisibility("BodyContainer_Mask", true), () => Click_Body());

        cursorMenu.AddCursorAction(9, -1, 5, -1, 2, SetBackgroundVisibility("BtnNone", false), SetBackgroundVisibility("BtnNone", true), () => Click_None());
        cursorMenu.AddCursorAction(10, 7, 1, -1, -1, SetBackgroundVisibility("KnightsContainer_Mask", false), SetBackgroundVisibility("KnightsContainer_Mask", true), () => Click_Knights());

        cursorMenu.SetupDirections();
        cursorMenu.SelectFirstAction();


        // INTRO MESSAGE
        transform.Find("IntroMessage").gameObject.SetActive(true);
        // Two buttons side by side. Use Defaults is index 0, so it is preselected.
        introMessageMenu = new CursorMenu();
        introMessageMenu.AddCursorAction(0, -1, -1, 1, -1, SetBackgroundVisibility(transform.Find("IntroMessage").Find("BtnUseDefaults"), false), SetBackgroundVisibility(transform.Find("IntroMessage").Find("BtnUseDefaults"), true), () => Click_UseDefaults());
        introMessageMenu.AddCursorAction(1, -1, -1, -1, 0, SetBackgroundVisibility(transform.Find("IntroMessage").Find("BtnCustomize"), false), SetBackgroundVisibility(transform.Find("IntroMessage").Find("BtnCustomize"), true), () => Click_Customize());
        introMessageMenu.SetupDirections();
        introMessageMenu.SelectFirstAction();


        // ACTIONS MENU
        actionsCursorMenu = new CursorMenu();
        Transform actionMenu = transform.Find("ActionMenu");

        // Vertical list whose ends wrap: up from Use goes to UseCountMax and down from UseCountMax
        // returns to Use. Each select delegate also swaps the control hint shown under the panel.
        actionsCursorMenu.AddCursorAction(0, 3, 1, -1, -1, SetBackgroundVisibility(actionMenu.Find("Use"), false), delegate () {
            actionMenu.Find("Use").Find("Background").gameObject.SetActive(true);
            ShowActionMenuControls("Toggle");
        }, () => Click_Action_Use());
        actionsCursorMenu.AddCursorAction(1, 0, 2, -1, -1, SetBackgroundVisibility(actionMenu.Find("Friendly"), false), delegate () {
            actionMenu.Find("Friendly").Find("Background").gameObject.SetActive(true);
            ShowActionMenuControls("Toggle");
        }, () => Click_Action_Friendly());
        actionsCursorMenu.AddCursorAction(2, 1, 3, -1, -1, SetBackgroundVisibility(actionMenu.Find("Enemy"), false), delegate () {
            actionMenu.Find("Enemy").Find("Background").gameObject.SetActive(true);
            ShowActionMenuControls("Toggle");
        }, () => Click_Action_Enemy());
        // The extra delegates give this row an increase action on confirm and a decrease action.
        // OnChangeInput labels these with the Menu_Select and Menu_Action_1 icons, so the two must
        // stay in step.
        actionsCursorMenu.AddCursorAction(3, 2, 0, -1, -1, SetBackgroundVisibility(actionMenu.Find("UseCountMax"), false), delegate () {
            actionMenu.Find("UseCountMax").Find("Background").gameObject.SetActive(true);
            ShowActionMenuControls("IncreaseDecrease");
        }, () => Click_Action_UseCountMax(), () => Click_Action_UseCountMaxDecrease(), null);
        actionsCursorMenu.SetupDirections();
        actionsCursorMenu.SelectFirstAction();

        // Writes the "(in use/total)" category labels, which needs the GameSettings arrays loaded
        // by Init above.
        RefreshLabelAmounts();

        // CONTAINERS
        weaponContainerMask = transform.Find("WeaponContainer_Mask").GetComponent<RectTransform>();
        secondaryContainerMask = transform.Find("SecondaryContainer_Mask").GetComponent<RectTransform>();
        helmetContainerMask = transform.Find("HelmetContainer_Mask").GetComponent<RectTransform>();
        bodyContainerMask = transform.Find("BodyContainer_Mask").GetComponent<RectTransform>();
        knightsContainerMask = transform.Find("KnightsContainer_Mask").GetComponent<RectTransform>();

        // Helmets and bodies are listed by their Helmet_Down and Body_Down sprite types. Grids
        // start compact: two rows for most, one row for knights.
        SetupContainer(ref weaponCursorMenu, ref weaponSpriteStructTransformList, transform.Find("WeaponContainer_Mask").Find("Container"), GameSettings.SpriteType.Weapon);
        SetupContainer(ref secondaryCursorMenu, ref secondarySpriteStructTransformList, transform.Find("SecondaryContainer_Mask").Find("Container"), GameSettings.SpriteType.Secondary);
        SetupContainer(ref helmetCursorMenu, ref helmetSpriteStructTransformList, transform.Find("HelmetContainer_Mask").Find("Container"), GameSettings.SpriteType.Helmet_Down);
        SetupContainer(ref bodyCursorMenu, ref bodySpriteStructTransformList, transform.Find("BodyContainer_Mask").Find("Container"), GameSettings.SpriteType.Body_Down);
        SetupContainer(ref knightsCursorMenu, ref knightsSpriteStructTransformList, transform.Find("KnightsContainer_Mask").Find("Container"), GameSettings.SpriteType.FullKnight, 1);

        // Building the grids selects a first tile, and a tile's OnSelect opens the action panel,
        // so the panel is hidden again here.
        HideActionMenu();

        UpdateAllSpriteStructTransforms();

        // Clears every selection first, then layers the preselect flags on top, so the starting
        // state depends only on those two flags.
        Click_None();

        if (preSelect_Defaults) {
            Click_OnlyDefaults();
        }
        if (preSelect_Workshop) {
            Click_All();
        }
        // In New Game Plus the intro is skipped and the screen opens straight on the main menu.
        if (GameState.IsGameMode_NewGamePlus()) {
            Click_Customize();
        }
    }

    /// <summary>
    /// Rebuilds the screen by reloading its scene, so every grid is recreated from the current
    /// GameSettings data.
    /// </summary>
    private void Refresh_Instance() {
        Debug.Log("Refreshing NewGameSettings...");
        Loader.Load("NewGameSettings");
    }

    /// <summary>
    /// Static entry point; it does nothing while no screen has set instance.
    /// </summary>
    public static void Refresh() {
        if(instance != null) {
            instance.Refresh_Instance();
        }
    }

    /// <summary>
    /// Sets each category label to its localized name plus the in-use and total counts, for example
    /// "WEAPON (3/12)" when 3 of 12 weapon entries have inUse set.
    /// </summary>
    private void RefreshLabelAmounts() {
        transform.Find("Label_Weapon").GetComponent<Text>().font = Localization.GetFont();
        transform.Find("Label_Secondary").GetComponent<Text>().font = Localization.GetFont();
        transform.Find("Label_Helmet").GetComponent<Text>().font = Localization.GetFont();
        transform.Find("Label_Body").GetComponent<Text>().font = Localization.GetFont();
        transform.Find("Label_Knights").GetComponent<Text>().font = Localization.GetFont();

        transform.Find("Label_Weapon").GetComponent<Text>().text = Localization.GetString(Localization.Key.Weapon).ToUpper() + " (" + GameSettings.GetAmountInUse(GameSettings.SpriteType.Weapon) + "/" + GameSettings.GetSpriteArr(GameSettings.SpriteType.Weapon).Length + ")";
        transform.Find("Label_Secondary").GetComponent<Text>().text = Localization.GetString(Localization.Key.Secondary).ToUpper() + " (" + GameSettings.GetAmountInUse(GameSettings.SpriteType.Secondary) + "/" + GameSettings.GetSpriteArr(GameSettings.SpriteType.Secondary).Length + ")";
        transform.Find("Label_Helmet").GetComponent<Text>().text = Localization.GetString(Localization.Key.Helmet).ToUpper() + " (" + GameSettings.GetAmountInUse(GameSettings.SpriteType.Helmet_Down) + "/" + GameSettings.GetSpriteArr(GameSettings.SpriteType.Helmet_Down).Length + ")";
        transform.Find("Label_Body").GetComponent<Text>().text = Localization.GetString(Localization.Key.Armor).ToUpper() + " (" + GameSettings.GetAmountInUse(GameSettings.SpriteType.Body_Down) + "/" + GameSettings.GetSpriteArr(GameSettings.SpriteType.Body_Down).Length + ")";
        transform.Find("Label_Knights").GetComponent<Text>().text = Localization.GetString(Localization.Key.Knights).ToUpper() + " (" + GameSettings.GetAmountInUse(GameSettings.SpriteType.FullKnight) + "/" + GameSettings.GetSpriteArr(GameSettings.SpriteType.FullKnight).Length + ")";
    }

    /// <summary>
    /// Replaces the grid's tiles with one fresh tile per item of the given type, then builds a new
    /// cursor menu over them. The ref parameters let it assign the caller's menu and list fields.
    /// </summary>
    private void SetupContainer(ref CursorMenu cursorMenu, ref List<SpriteStructTransform> spriteStructTransformList, Transform container, GameSettings.SpriteType spriteType, int maxRows = 2) {
        MyUtils.DestroyChildren(container);
        spriteStructTransformList = new List<SpriteStructTransform>();

        GameSettings.SpriteStruct[] spriteStructArr = GameSettings.GetSpriteArr(spriteType);
        // The array is walked from its last element, so the list and the grid are in reverse
        // order: array [A, B, C] gives list [C, B, A], with C in the top-left slot.
        for(int i = spriteStructArr.Length - 1; i >= 0; i--) {
            GameSettings.SpriteStruct spriteStruct = spriteStructArr[i];
            SpriteStructTransform spriteStructTransform = new SpriteStructTransform(CreateSpriteStructDisplay(spriteStruct, container, 0, 0), spriteStruct);
            spriteStructTransformList.Add(spriteStructTransform);
        }

        ReorganizeContainer(ref cursorMenu, spriteStructTransformList, maxRows);
        // Clears the highlight left by ReorganizeContainer's SelectFirstAction, so no tile looks
        // selected until the grid is opened.
        cursorMenu.TriggerDeselectFunc();
    }

    /// <summary>
    /// Lays tiles on an 84-pixel grid, filling each column top to bottom before moving right. It
    /// then builds a new cursor menu in which neighbours are linked left, right, up and down.
    /// </summary>
    private void ReorganizeContainer(ref CursorMenu cursorMenu, List<SpriteStructTransform> spriteStructTransformList, int maxRows) {
        // The old menu's current tile is deselected first; otherwise its background highlight
        // would stay on after the menu is replaced.
        if(cursorMenu != null) {
            cursorMenu.TriggerDeselectFunc();
        }
        cursorMenu = new CursorMenu();
        // Indexed [column, row] with room for 100 columns. Slots left empty stay null, and the
        // linking loop below skips them.
        CursorMenu.Single[,] namesArr = new CursorMenu.Single[100, maxRows];

        int row = 0;
        int col = 0;
        foreach (SpriteStructTransform spriteStructTransform in spriteStructTransformList) {
            // Example with maxRows 2: item 0 goes to (0, 0), item 1 to (0, -84), and item 2 to
            // (84, 0) at the top of column 1.
            spriteStructTransform.transform.GetComponent<RectTransform>().anchoredPosition = new Vector2(84 * col, -84 * row);
            
            // The column and tile are copied into locals so that each select delegate captures its
            // own values.
            int tmpCol = col;
            SpriteStructTransform tmpSpriteStructTransform = spriteStructTransform;
            namesArr[col, row] = cursorMenu.AddCursorAction(spriteStructTransform.OnDeselect, delegate () {
                // Scrolls the container so the selected column stays in view: columns 0 to 9 leave
                // it at x 0, and column 12 shifts it to x -168, two tile widths left.
                if (tmpCol >= 10) {
                    tmpSpriteStructTransform.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(-84 * (tmpCol - 10), 0);
                } else {
                    tmpSpriteStructTransform.transform.parent.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
                }

                tmpSpriteStructTransform.OnSelect();
            }, spriteStructTransform.OnClick, () => Click_Action_Use(), () => Click_Action_ToggleTeam());

            // Row advances first and wraps at maxRows, which makes the fill column-major.
            row += 1;
            if (row >= maxRows) {
                row = 0;
                col += 1;
            }
        }

        // Stops one column early because each cell links to column i + 1. Right and down links are
        // set together with their reverse left and up links, so movement is symmetric.
        for(int i = 0; i < namesArr.GetLength(0) - 1; i++) {
            for (int j = 0; j < namesArr.GetLength(1); j++) {
                CursorMenu.Single singleA = namesArr[i, j];
                CursorMenu.Single singleB = namesArr[i + 1, j];
                // The bottom row has no cell below it, so no down link is made there.
                CursorMenu.Single singleC = j+1 < namesArr.GetLength(1) ? namesArr[i, j + 1] : null;

                if (singleA != null) {
                    if (singleB != null) {
                        singleA.rightIndex = singleB.index;
                        singleB.leftIndex = singleA.index;
                    }

                    if (singleC != null) {
                        singleA.downIndex = singleC.index;
                        singleC.upIndex = singleA.index;
                    }
                }
            }
        }

        // SetupDirections runs after the links are set above; SelectFirstAction then runs the
        // first tile's select delegate.
        cursorMenu.SetupDirections();
        cursorMenu.SelectFirstAction();
    }


    /// <summary>
    /// Points the control-hint icons at the current input device's button sprites. The button
    /// actions chosen here must match the delegates bound to the grids and to the action panel.
    /// </summary>
    private void OnChangeInput() {
        transform.Find("ActionMenu").Find("Controls_Activate").Find("Image_ToggleUse").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Action_1);
        transform.Find("ActionMenu").Find("Controls_Activate").Find("Image_ToggleTeam").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Action_2);
        transform.Find("ActionMenu").Find("Controls_Activate").Find("Image_ActivateSubMenu").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Select);
        transform.Find("ActionMenu").Find("Controls_Activate").Find("Image_Back").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Back);
        transform.Find("ActionMenu").Find("Controls_Toggle").Find("Image_Back").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Back);
        transform.Find("ActionMenu").Find("Controls_Toggle").Find("Image_Toggle").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Select);
        transform.Find("ActionMenu").Find("Controls_IncreaseDecrease").Find("Image_Back").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Back);
        transform.Find("ActionMenu").Find("Controls_IncreaseDecrease").Find("Image_Increase").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Select);
        transform.Find("ActionMenu").Find("Controls_IncreaseDecrease").Find("Image_Decrease").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Action_1);
    }

    /// <summary>
    /// Subscribes first and then calls once, so the icons are right on the first frame and follow
    /// later input changes.
    /// </summary>
    void Start() {
        InputHandler.onChangeInput += OnChangeInput;
        OnChangeInput();
    }

    /// <summary>
    /// Both unsubscriptions are needed because the events are static and would otherwise keep
    /// calling into a destroyed screen.
    /// </summary>
    void OnDestroy() {
        InputHandler.onChangeInput -= OnChangeInput;
        if (refreshTextHandler != null) {
            Localization.onChangeLanguage -= refreshTextHandler;
        }
    }



    /// <summary>
    /// Returns a closure that looks up the named child's Background each time it runs; the name
    /// must be a direct child of this screen.
    /// </summary>
    private MyUtils.DelVoid SetBackgroundVisibility(string transformName, bool visibility) {
        return delegate () {
            transform.Find(transformName).Find("Background").gameObject.SetActive(visibility);
        };
    }
    /// <summary>
    /// Overload for objects outside the screen's direct children; the Transform is captured rather
    /// than looked up by name.
    /// </summary>
    private MyUtils.DelVoid SetBackgroundVisibility(Transform backgroundParent, bool visibility) {
        return delegate () {
            backgroundParent.Find("Background").gameObject.SetActive(visibility);
        };
    }

    /// <summary>
    /// Skips validation and the main screen: it applies the defaults, prepares the game and loads
    /// the overmap.
    /// </summary>
    private void Click_UseDefaults() {
        Analytics.CustomEvent("gameSettings_useDefaults");
        GameSettings.UseDefaults();
        GameSettings.PrepareNewGame();
        Loader.Load("Overmap");
    }
    /// <summary>
    /// The analytics event is skipped in New Game Plus, where Awake calls this method
    /// automatically.
    /// </summary>
    private void Click_Customize() {
        if (!GameState.IsGameMode_NewGamePlus()) {
            Analytics.CustomEvent("gameSettings_customize");
        }
        transform.Find("IntroMessage").gameObject.SetActive(false);
        activeMenu = Menu.Main;
    }
    /// <summary>
    /// On invalid settings the whole screen is hidden while the error dialog is up, and the
    /// dialog's close delegate shows it again.
    /// </summary>
    private void Click_NewGame() {
        string errorMessage;
        if (GameSettings.AreGameSettingsValid(out errorMessage)) {
            GameSettings.PrepareNewGame();
            Loader.Load("Overmap");
        } else {
            this.gameObject.SetActive(false);
            Window_InfoDialog.Show(errorMessage, delegate () {
                this.gameObject.SetActive(true);
            });
        }
    }
    private void Click_Back() {
        Loader.Load("MainMenu");
    }

    /// <summary>
    /// Each preset changes the in-use flags in GameSettings and then redraws every tile and the
    /// count labels.
    /// </summary>
    private void Click_None() {
        GameSettings.ChangeInUse_SelectNone();
        UpdateAllSpriteStructTransforms();
        RefreshLabelAmounts();
    }
    private void Click_All() {
        GameSettings.ChangeInUse_SelectAll();
        UpdateAllSpriteStructTransforms();
        RefreshLabelAmounts();
    }
    private void Click_OnlyDefaults() {
        GameSettings.ChangeInUse_SelectDefaults();
        UpdateAllSpriteStructTransforms();
        RefreshLabelAmounts();
    }
    /// <summary>
    /// Opens the game's workshop page in the Steam overlay; the overlay must be available for
    /// anything to appear.
    /// </summary>
    private void Click_Workshop() {
        Steamworks.SteamFriends.ActivateGameOverlayToWebPage("http://steamcommunity.com/app/597150/workshop/");
    }
    private void Click_Weapon() {
        SelectMenu(Menu.Weapon);
    }
    private void Click_Secondary() {
        SelectMenu(Menu.Secondary);
    }
    private void Click_Helmet() {
        SelectMenu(Menu.Helmet);
    }
    private void Click_Body() {
        SelectMenu(Menu.Body);
    }
    private void Click_Knights() {
        SelectMenu(Menu.Knights);
    }


    /// <summary>
    /// Toggles use and also refreshes the count labels, since inUse is the only value those labels
    /// depend on.
    /// </summary>
    private void Click_Action_Use() {
        selectedSpriteStructTransform.spriteStruct.inUse = !selectedSpriteStructTransform.spriteStruct.inUse;
        selectedSpriteStructTransform.Update();
        UpdateActionMenu();
        RefreshLabelAmounts();
    }
    /// <summary>
    /// Cycles the two team flags through friendly only, enemy only, and both, then back to friendly
    /// only. An item allowed on neither team moves to friendly only.
    /// </summary>
    private void Click_Action_ToggleTeam() {
        GameSettings.SpriteStruct spriteStruct = selectedSpriteStructTransform.spriteStruct;

        // Example: canUseFriendly true and canUseEnemy false gives "10", which moves to enemy
        // only.
        string codeString = (spriteStruct.canUseFriendly ? "1" : "0") + (spriteStruct.canUseEnemy ? "1" : "0");
        switch (codeString) {
            case "00":
                spriteStruct.canUseFriendly = true; spriteStruct.canUseEnemy = false;
                break;
            case "10":
                spriteStruct.canUseFriendly = false; spriteStruct.canUseEnemy = true;
                break;
            case "01":
                spriteStruct.canUseFriendly = true; spriteStruct.canUseEnemy = true;
                break;
            case "11":
                spriteStruct.canUseFriendly = true; spriteStruct.canUseEnemy = false;
                break;
        }

        selectedSpriteStructTransform.Update();
        UpdateActionMenu();
    }
    private void Click_Action_Friendly() {
        selectedSpriteStructTransform.spriteStruct.canUseFriendly = !selectedSpriteStructTransform.spriteStruct.canUseFriendly;
        selectedSpriteStructTransform.Update();
        UpdateActionMenu();
    }
    private void Click_Action_Enemy() {
        selectedSpriteStructTransform.spriteStruct.canUseEnemy = !selectedSpriteStructTransform.spriteStruct.canUseEnemy;
        selectedSpriteStructTransform.Update();
        UpdateActionMenu();
    }
    /// <summary>
    /// No upper limit is applied. A value of 0 means unlimited, so increasing from 0 gives a limit
    /// of 1.
    /// </summary>
    private void Click_Action_UseCountMax() {
        selectedSpriteStructTransform.spriteStruct.useCountMax++;
        selectedSpriteStructTransform.Update();
        UpdateActionMenu();
    }
    /// <summary>
    /// Clamped at 0: decreasing from 1 gives 0, which is unlimited, and decreasing from 0 stays at
    /// 0.
    /// </summary>
    private void Click_Action_UseCountMaxDecrease() {
        selectedSpriteStructTransform.spriteStruct.useCountMax--;
        if(selectedSpriteStructTransform.spriteStruct.useCountMax < 0) {
            selectedSpriteStructTransform.spriteStruct.useCountMax = 0;
        }
        selectedSpriteStructTransform.Update();
        UpdateActionMenu();
    }
    /// <summary>
    /// Used by OnClick: fills the panel and then sets whether it takes input.
    /// </summary>
    private void ShowActionMenu(SpriteStructTransform spriteStructTransform, bool active) {
        ShowActionMenu(spriteStructTransform);
        SetActionMenuActive(active);
    }
    private void ShowActionMenu(SpriteStructTransform spriteStructTransform) {
        transform.Find("ActionMenu").gameObject.SetActive(true);
        selectedSpriteStructTransform = spriteStructTransform;
        UpdateActionMenu();
    }
    /// <summary>
    /// Activating selects the panel's first row, Use; deactivating clears the row highlight and
    /// shows the "Activate" control hints again.
    /// </summary>
    private void SetActionMenuActive(bool set) {
        actionMenuActive = set;
        if (set) {
            actionsCursorMenu.SelectFirstAction();
        } else {
            actionsCursorMenu.TriggerDeselectFunc();
            ShowActionMenuControls("Activate");
        }
    }
    /// <summary>
    /// Only hides the panel; actionMenuActive and the selected tile stay as they are.
    /// </summary>
    private void HideActionMenu() {
        transform.Find("ActionMenu").gameObject.SetActive(false);
    }
    /// <summary>
    /// Exactly one hint group is shown at a time; name must be "Activate", "Toggle" or
    /// "IncreaseDecrease" to match a child.
    /// </summary>
    private void ShowActionMenuControls(string name) {
        Transform actionMenu = transform.Find("ActionMenu");
        actionMenu.Find("Controls_Activate").gameObject.SetActive(false);
        actionMenu.Find("Controls_Toggle").gameObject.SetActive(false);
        actionMenu.Find("Controls_IncreaseDecrease").gameObject.SetActive(false);
        actionMenu.Find("Controls_" + name).gameObject.SetActive(true);
    }
    /// <summary>
    /// Redraws the panel for selectedSpriteStructTransform, which must already be set; a
    /// useCountMax of 0 is shown as the localized "infinite".
    /// </summary>
    private void UpdateActionMenu() {
        Transform actionMenu = transform.Find("ActionMenu");

        actionMenu.Find("Name").GetComponent<Text>().font = Localization.GetFont();
        actionMenu.Find("Use").Find("Text").GetComponent<Text>().font = Localization.GetFont();
        actionMenu.Find("Friendly").Find("Text").GetComponent<Text>().font = Localization.GetFont();
        actionMenu.Find("Enemy").Find("Text").GetComponent<Text>().font = Localization.GetFont();
        actionMenu.Find("UseCountMax").Find("Text").GetComponent<Text>().font = Localization.GetFont();

        actionMenu.Find("Name").GetComponent<Text>().text = selectedSpriteStructTransform.spriteStruct.nameReadable;
        actionMenu.Find("Use").Find("Text").GetComponent<Text>().text = selectedSpriteStructTransform.spriteStruct.inUse ? Localization.GetString(Localization.Key.Yes).ToUpper() : Localization.GetString(Localization.Key.No).ToUpper();
        actionMenu.Find("Friendly").Find("Text").GetComponent<Text>().text = selectedSpriteStructTransform.spriteStruct.canUseFriendly ? Localization.GetString(Localization.Key.Yes).ToUpper() : Localization.GetString(Localization.Key.No).ToUpper();
        actionMenu.Find("Enemy").Find("Text").GetComponent<Text>().text = selectedSpriteStructTransform.spriteStruct.canUseEnemy ? Localization.GetString(Localization.Key.Yes).ToUpper() : Localization.GetString(Localization.Key.No).ToUpper();
        actionMenu.Find("UseCountMax").Find("Text").GetComponent<Text>().text = selectedSpriteStructTransform.spriteStruct.useCountMax == 0 ? Localization.GetString(Localization.Key.Infinite).ToUpper() : "" + selectedSpriteStructTransform.spriteStruct.useCountMax;
    }


    #region Update

    /// <summary>
    /// Only one menu reads input each frame. For the grids, Back first leaves the action panel and
    /// a second Back returns to the main screen.
    /// </summary>
    void Update() {
        switch (activeMenu) {
            case Menu.Main: cursorMenu.Update(); break;
            case Menu.IntroMessage: introMessageMenu.Update(); break;
            case Menu.Weapon:
            case Menu.Secondary:
            case Menu.Helmet:
            case Menu.Body:
            case Menu.Knights:
                if (actionMenuActive) {
                    // more options
                    actionsCursorMenu.Update();
                    if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
                        SetActionMenuActive(false);
                    }
                } else {
                    // select
                    switch (activeMenu) {
                        case Menu.Weapon: weaponCursorMenu.Update(); break;
                        case Menu.Secondary: secondaryCursorMenu.Update(); break;
                        case Menu.Helmet: helmetCursorMenu.Update(); break;
                        case Menu.Body: bodyCursorMenu.Update(); break;
                        case Menu.Knights: knightsCursorMenu.Update(); break;
                    }
                    if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
                        SelectMenu(Menu.Main);
                    }
                }
                break;
        }
    }

    #endregion



    /// <summary>
    /// Leaves the current menu first, then enters the new one. Grids return to their compact layout
    /// when left and become the single expanded grid when entered.
    /// </summary>
    private void SelectMenu(Menu menu) {

        // Leaving a grid restores its compact mask, with height 168 for two 84-pixel rows (80 and
        // one row for knights). It also returns the main cursor to the previous target, rebuilds
        // the grid at compact size and hides the action panel.
        switch (activeMenu) {
            case Menu.Main:
                // Entering any grid from the main screen dims the main buttons to 30% opacity.
                SetMainButtonsAccessible(false);
                break;
            case Menu.Body:
                bodyContainerMask.anchoredPosition = new Vector2(8.4f, -0.9f);
                bodyContainerMask.sizeDelta = new Vector2(510, 168);
                cursorMenu.SelectPreviouslySelectedIndex();
                ReorganizeContainer(ref bodyCursorMenu, bodySpriteStructTransformList, 2);
                bodyCursorMenu.TriggerDeselectFunc();
                HideActionMenu();
                break;
            case Menu.Helmet:
                helmetContainerMask.anchoredPosition = new Vector2(-525f, -0.9f);
                helmetContainerMask.sizeDelta = new Vector2(510, 168);
                cursorMenu.SelectPreviouslySelectedIndex();
                ReorganizeContainer(ref helmetCursorMenu, helmetSpriteStructTransformList, 2);
                helmetCursorMenu.TriggerDeselectFunc();
                HideActionMenu();
                break;
            case Menu.Weapon:
                weaponContainerMask.anchoredPosition = new Vector2(-525f, 193f);
                weaponContainerMask.sizeDelta = new Vector2(510, 168);
                cursorMenu.SelectPreviouslySelectedIndex();
                ReorganizeContainer(ref weaponCursorMenu, weaponSpriteStructTransformList, 2);
                weaponCursorMenu.TriggerDeselectFunc();
                HideActionMenu();
                break;
            case Menu.Secondary:
                secondaryContainerMask.anchoredPosition = new Vector2(8.4f, 193);
                secondaryContainerMask.sizeDelta = new Vector2(510, 168);
                cursorMenu.SelectPreviouslySelectedIndex();
                ReorganizeContainer(ref secondaryCursorMenu, secondarySpriteStructTransformList, 2);
                secondaryCursorMenu.TriggerDeselectFunc();
                HideActionMenu();
                break;
            case Menu.Knights:
                knightsContainerMask.anchoredPosition = new Vector2(-524.9999f, -196.8f);
                knightsContainerMask.sizeDelta = new Vector2(1042.9f, 80f);
                cursorMenu.SelectPreviouslySelectedIndex();
                ReorganizeContainer(ref knightsCursorMenu, knightsSpriteStructTransformList, 1);
                knightsCursorMenu.TriggerDeselectFunc();
                HideActionMenu();
                break;
        }

        // Set Active Menu
        activeMenu = menu;
        // Entering a grid hides all labels and other grids, then enlarges this grid's mask to 336
        // high for four rows and rebuilds the grid with 4 rows. The main cursor's highlight is
        // cleared and the action panel starts inactive.
        switch (menu) {
            case Menu.Main:
                SetMainButtonsAccessible(true);
                SetAllLabelVisibility(true);
                SetAllContainerVisibility(true);
                break;
            case Menu.Body:
                SetAllLabelVisibility(false);
                SetAllContainerVisibility(false);
                bodyContainerMask.gameObject.SetActive(true);
                bodyContainerMask.anchoredPosition = new Vector2(-525f, 193f);
                bodyContainerMask.sizeDelta = new Vector2(1043.3f, 336);
                bodyCursorMenu.TriggerDeselectFunc();
                ReorganizeContainer(ref bodyCursorMenu, bodySpriteStructTransformList, 4);
                cursorMenu.TriggerDeselectFunc();
                SetActionMenuActive(false);
                break;
            case Menu.Helmet:
                SetAllLabelVisibility(false);
                SetAllContainerVisibility(false);
                helmetContainerMask.gameObject.SetActive(true);
                helmetContainerMask.anchoredPosition = new Vector2(-525f, 193f);
                helmetContainerMask.sizeDelta = new Vector2(1043.3f, 336);
                helmetCursorMenu.TriggerDeselectFunc();
                ReorganizeContainer(ref helmetCursorMenu, helmetSpriteStructTransformList, 4);
                cursorMenu.TriggerDeselectFunc();
                SetActionMenuActive(false);
                break;
            case Menu.Weapon:
                SetAllLabelVisibility(false);
                SetAllContainerVisibility(false);
                weaponContainerMask.gameObject.SetActive(true);
                weaponContainerMask.anchoredPosition = new Vector2(-525f, 193f);
                weaponContainerMask.sizeDelta = new Vector2(1043.3f, 336);
                weaponCursorMenu.TriggerDeselectFunc();
                ReorganizeContainer(ref weaponCursorMenu, weaponSpriteStructTransformList, 4);
                cursorMenu.TriggerDeselectFunc();
                SetActionMenuActive(false);
                break;
            case Menu.Secondary:
                SetAllLabelVisibility(false);
                SetAllContainerVisibility(false);
                secondaryContainerMask.gameObject.SetActive(true);
                secondaryContainerMask.anchoredPosition = new Vector2(-525f, 193f);
                secondaryContainerMask.sizeDelta = new Vector2(1043.3f, 336);
                secondaryCursorMenu.TriggerDeselectFunc();
                ReorganizeContainer(ref secondaryCursorMenu, secondarySpriteStructTransformList, 4);
                cursorMenu.TriggerDeselectFunc();
                SetActionMenuActive(false);
                break;
            case Menu.Knights:
                SetAllLabelVisibility(false);
                SetAllContainerVisibility(false);
                knightsContainerMask.gameObject.SetActive(true);
                knightsContainerMask.anchoredPosition = new Vector2(-525f, 193f);
                knightsContainerMask.sizeDelta = new Vector2(1043.3f, 336);
                knightsCursorMenu.TriggerDeselectFunc();
                ReorganizeContainer(ref knightsCursorMenu, knightsSpriteStructTransformList, 4);
                cursorMenu.TriggerDeselectFunc();
                SetActionMenuActive(false);
                break;
        }
    }

    private void SetAllLabelVisibility(bool set) {
        transform.Find("Label_Weapon").gameObject.SetActive(set);
        transform.Find("Label_Secondary").gameObject.SetActive(set);
        transform.Find("Label_Helmet").gameObject.SetActive(set);
        transform.Find("Label_Body").gameObject.SetActive(set);
        transform.Find("Label_Knights").gameObject.SetActive(set);
    }
    /// <summary>
    /// Toggles all five grid masks at once; SelectMenu uses it before re-enabling the one grid
    /// being opened.
    /// </summary>
    public void SetAllContainerVisibility(bool set) {
        transform.Find("WeaponContainer_Mask").gameObject.SetActive(set);
        transform.Find("SecondaryContainer_Mask").gameObject.SetActive(set);
        transform.Find("HelmetContainer_Mask").gameObject.SetActive(set);
        transform.Find("BodyContainer_Mask").gameObject.SetActive(set);
        transform.Find("KnightsContainer_Mask").gameObject.SetActive(set);
    }
    /// <summary>
    /// Only changes text opacity; the buttons stay in cursorMenu while dimmed.
    /// </summary>
    private void SetMainButtonsAccessible(bool set) {
        transform.Find("BtnNone").Find("Text").GetComponent<Text>().color = set ? new Color(1, 1, 1, 1) : new Color(1, 1, 1, .3f);
        transform.Find("BtnAll").Find("Text").GetComponent<Text>().color = set ? new Color(1, 1, 1, 1) : new Color(1, 1, 1, .3f);
        transform.Find("BtnOnlyDefaults").Find("Text").GetComponent<Text>().color = set ? new Color(1, 1, 1, 1) : new Color(1, 1, 1, .3f);
        transform.Find("BtnWorkshop").Find("Text").GetComponent<Text>().color = set ? new Color(1, 1, 1, 1) : new Color(1, 1, 1, .3f);
        transform.Find("BtnBack").Find("Text").GetComponent<Text>().color = set ? new Color(1, 1, 1, 1) : new Color(1, 1, 1, .3f);
        transform.Find("BtnNewGame").Find("Text").GetComponent<Text>().color = set ? new Color(1, 1, 1, 1) : new Color(1, 1, 1, .3f);
    }



    /// <summary>
    /// Clones the tile prefab under the container; the final false keeps the prefab's local layout
    /// instead of its world position.
    /// </summary>
    private Transform CreateSpriteStructDisplay(GameSettings.SpriteStruct spriteStruct, Transform container, float positionX, float positionY) {
        Transform spriteStructTransform = Instantiate(NewGameSettings_SpriteStructSingle);
        spriteStructTransform.SetParent(container, false);
        spriteStructTransform.GetComponent<RectTransform>().anchoredPosition = new Vector2(positionX, positionY);

        return spriteStructTransform;
    }

    /// <summary>
    /// Redraws every tile in all five grids. The preset buttons need this because they change many
    /// items at once.
    /// </summary>
    private void UpdateAllSpriteStructTransforms() {
        foreach (SpriteStructTransform spriteStructTransform in weaponSpriteStructTransformList) {
            spriteStructTransform.Update();
        }
        foreach (SpriteStructTransform spriteStructTransform in secondarySpriteStructTransformList) {
            spriteStructTransform.Update();
        }
        foreach (SpriteStructTransform spriteStructTransform in helmetSpriteStructTransformList) {
            spriteStructTransform.Update();
        }
        foreach (SpriteStructTransform spriteStructTransform in bodySpriteStructTransformList) {
            spriteStructTransform.Update();
        }
        foreach (SpriteStructTransform spriteStructTransform in knightsSpriteStructTransformList) {
            spriteStructTransform.Update();
        }
    }


    /// <summary>
    /// The states Update and SelectMenu switch on: the main screen, the intro message, and one
    /// state per grid.
    /// </summary>
    private enum Menu {
        Main,
        Weapon,
        Secondary,
        Helmet,
        Body,
        Actions,
        IntroMessage,
        Knights,
    }
}
