/*
 * Shows an overmap window that lists every friendly hero that is not the player and lets the user
 * give them orders. Show_Instance rebuilds the list and registers one CursorMenu action per hero.
 * One callback shows the hero's info and highlights it on the map. Another calls SelectHero, which
 * switches Mode to OrderingHero. In that mode Update moves a map cursor, and confirming sends
 * selectedHero and every multi-selected hero to roam the region under the cursor or to follow the
 * player. The fields selectedHero, displayHero, selectedHeroList and heroRegionLinesList are
 * shared between these steps. The static Show/Hide entry points need Awake to have set instance
 * first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using myNameSpace;

public class Window_HeroOrders : MonoBehaviour {
    /// <summary>
    /// Set only in Awake, and only when MainMenuHandler.alreadyInit is true; the static Show, Hide,
    /// ToggleShow and IsVisible_Static all dereference it.
    /// </summary>
    public static Window_HeroOrders instance;

    /// <summary>
    /// Instantiated once per listed hero; the code expects child objects named "Name", "Level",
    /// "Background" and "MultiSelect".
    /// </summary>
    public Transform pfWindow_HeroOrders_HeroItem;
    /// <summary>
    /// Instantiated once per non-combat skill row in the info panel; needs "Icon" and "Text"
    /// children.
    /// </summary>
    public Transform pfWindow_RecruitHero_SkillsItem;

    /// <summary>
    /// Converts screen pixels back into UI world space in LocateCursorMap.
    /// </summary>
    public Camera uiCamera;

    /// <summary>
    /// World-space map position of the order cursor: reset to the selected hero's position on
    /// entering OrderingHero, moved by input each frame, and followed by the camera while ordering.
    /// </summary>
    private Vector3 cursorMapPosition;

    private Transform cursor;
    private Transform backVisual;
    private Transform cursorMap;
    private Mode mode;
    /// <summary>
    /// Hero being given orders. It must be non-null whenever SetMode(OrderingHero) runs, because
    /// that reads its position.
    /// </summary>
    private Overmap_Hero selectedHero;
    /// <summary>
    /// Hero whose info panel is shown and whose overmap visual is highlighted; DisplayHeroInfo
    /// removes the old highlight before replacing it.
    /// </summary>
    private Overmap_Hero displayHero;
    /// <summary>
    /// Extra heroes toggled with Menu_Action_1 that receive the same order as selectedHero; emptied
    /// on every SetMode(SelectingHero).
    /// </summary>
    private System.Collections.Generic.List<Overmap_Hero> selectedHeroList;

    /// <summary>
    /// True once at least one hero item is listed; SetMode(SelectingHero) restores the list cursor
    /// from it.
    /// </summary>
    bool cursorVisible;

    Text orderText;

    /// <summary>
    /// Arrows made by SetupHeroRegionLines are parented to hero visuals, not to this window, so
    /// they are tracked here in order to be destroyed.
    /// </summary>
    List<GameObject> heroRegionLinesList;
    
    /// <summary>
    /// Pairs a list item with its hero so the MultiSelect marker of a given hero can be found.
    /// </summary>
    private struct HeroItemTransform {
        public Transform transform;
        public Overmap_Hero overmapHero;
    }

    private List<HeroItemTransform> heroItemTransformList;

    private enum Mode {
        SelectingHero,
        OrderingHero,
    }

    private CursorMenu cursorMenu;
    /// <summary>
    /// Kept in a field so the same delegate instance can be removed from
    /// Localization.onChangeLanguage in OnDestroy.
    /// </summary>
    private MyUtils.DelVoid OnChangeLanguage;

    private void Awake() {
        // Returning here leaves instance, the cached child transforms and the language handler
        // unset.
        if(!MainMenuHandler.alreadyInit) return;

        instance = this;

        // Centres the panel in its parent whatever its placement in the scene.
        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        // Registered on the language change event, so the labels are refreshed every time the
        // language changes. The handler is removed in OnDestroy.
        OnChangeLanguage = () => {
            transform.Find("Label_NoKnights").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Label_KnightList").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("RBText").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Back").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Cursor").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("MultiSelectBtn").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("FollowPlayer").Find("Text").GetComponent<Text>().font = Localization.GetFont();


            transform.Find("Label_NoKnights").GetComponent<Text>().text = Localization.GetString(Localization.Key.NoFriendlyKnights).ToUpper();
            transform.Find("Label_KnightList").GetComponent<Text>().text = Localization.GetString(Localization.Key.Knights);
            transform.Find("RBText").GetComponent<Text>().text = Localization.GetString(Localization.Key.Info).ToUpper();
            transform.Find("Back").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Back).ToUpper();
            transform.Find("Cursor").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Button_Select).ToUpper();
            transform.Find("MultiSelectBtn").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.MultiSelect).ToUpper();
            transform.Find("FollowPlayer").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.FollowPlayer).ToUpper();
        };
        // Run once now so the labels are correct before any language change happens.
        OnChangeLanguage();
        Localization.onChangeLanguage += OnChangeLanguage;



        cursor = transform.Find("Cursor");
        backVisual = transform.Find("Back");
        cursorMap = transform.Find("CursorMap");
        cursorMapPosition = Vector3.zero;
        Event_Speaker.Add_Listener(Event_Callback, "Window_HeroOrders");
        orderText = transform.Find("OrderText").GetComponent<Text>();
        orderText.text = string.Empty;
        cursorVisible = false;
        cursor.gameObject.SetActive(false);

        // The window starts hidden, so Update does not run until Show_Instance activates it.
        Hide_Instance();
    }

    /// <summary>
    /// Swaps the button prompt sprites for the current input. MultiSelectBtn and FollowPlayer share
    /// Menu_Action_1 because SetMode only ever shows one of them.
    /// </summary>
    private void OnChangeInput()
    {
        transform.Find("RBIcon").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Next);
        transform.Find("Back").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Back);
        transform.Find("Cursor").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Select);
        transform.Find("MultiSelectBtn").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Action_1);
        transform.Find("FollowPlayer").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Action_1);
    }

    void Start()
    {
        // Start runs on the first activation, which comes from Show_Instance; that method also
        // calls OnChangeInput directly, so the icons are right on the first show.
        InputHandler.onChangeInput += OnChangeInput;
    }

    private void OnDestroy()
    {
        // Both handlers are static events, so they are removed here to stop them reaching a
        // destroyed window.
        InputHandler.onChangeInput -= OnChangeInput;
        Localization.onChangeLanguage -= OnChangeLanguage;
    }

    private void Event_Callback(myNameSpace.Event_Trigger trigger, object obj) {
        switch(trigger) {
            case Event_Trigger.GameState_GoldChanged:
                break;
        }
    }

    /// <summary>
    /// Handles input for the current mode. Afterwards Menu_Next, pressed in either mode, leaves for
    /// the upgrades window.
    /// </summary>
    private void Update() {
        switch(mode) {
            case Mode.SelectingHero: 
                // cursorMenu handles list navigation and runs the callbacks registered in
                // Show_Instance.
                cursorMenu.Update();
                // Back while selecting closes the window. It undoes everything Show_Instance set
                // up on the overmap: controls, region overlay, arrows, highlight, zoom and camera
                // follow.
                if(InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
                    OvermapControls.isEnabled = true;
                    OvermapHandler.instance.HideRegionOverlay();
                    Hide_Instance();
                    DeleteHeroRegionLines();
                    // The highlight lives on the shared overmap visual, so it must be removed
                    // explicitly or it outlives the window.
                    if(displayHero != null) DeSelectOvermapHandlerHero(displayHero);
                    OvermapHandler.SetZoomReset();
                    OvermapHandler.GetCameraFollowPosition = null;
                }
                if(InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Action_1)) {
                    // Toggles the currently hovered hero in or out of the multi-selection.
                    MultiSelectHero(displayHero);
                }
            break;
            case Mode.OrderingHero: 
                // Frame-rate independent movement at 250 units per second per unit of movement
                // vector; at 0.016 s per frame, a vector of length 1 moves the cursor 4 units.
                cursorMapPosition += InputHandler.GetMovementVector() * Time.deltaTime * 250;

                LocateCursorMap(cursorMapPosition);

                // Null when the cursor lies outside every region; the overlay is then left as it
                // was and Select is ignored.
                Region newRegion = Region.GetRegionWithPosition(cursorMapPosition);
                if(newRegion != null) {
                    OvermapHandler.instance.ShowRegionOverlay(newRegion);
                }

                // Orders the hero to the chosen region. Follow-player is cleared first, then each
                // hero gets the region and an immediate new roam position.
                if(InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Select) && newRegion != null) {
                    selectedHero.SetFollowPlayer(false);
                    foreach (var hero in selectedHeroList)
                    {
                        hero.SetFollowPlayer(false);
                    }

                    selectedHero.SetRoamRegion(newRegion);
                    selectedHero.SetupNewRoamPositionImmediate();
                    foreach (var hero in selectedHeroList) {
                        hero.SetRoamRegion(newRegion);
                        hero.SetupNewRoamPositionImmediate();
                    }
                    // Must come after the loops, because entering SelectingHero clears
                    // selectedHeroList through ClearMultiSelect.
                    SetMode(Mode.SelectingHero);

                    // Replaces the camera follow on cursorMapPosition that OrderingHero set.
                    OvermapHandler.GetCameraFollowPosition = () => selectedHero.GetPosition();
                    // The confirmation says attack or defend depending on whether the target
                    // region is an enemy region.
                    if(newRegion.IsEnemy()) {
                        orderText.text = Localization.GetString(Localization.Key.KnightSetTo).ToUpper() + "\n" + Localization.GetString(Localization.Key.KnightSetToAttack).ToUpper();
                    } else {
                        orderText.text = Localization.GetString(Localization.Key.KnightSetTo).ToUpper() + "\n" + Localization.GetString(Localization.Key.KnightSetToDefend).ToUpper();
                    }
                    // Clears the confirmation text after 2 seconds.
                    FunctionTimer.NewTimer(() => {
                        orderText.text = string.Empty;
                    }, 2f, "HeroOrders_ClearOrderText");
                    // Deselect removes the old highlight arrow, SetupHeroRegionLines rebuilds all
                    // normal arrows toward the new destinations, and Select redraws the highlight.
                    // Select must come last so that it hides the newly built normal arrow.
                    DeSelectOvermapHandlerHero(selectedHero);
                    SetupHeroRegionLines();
                    SelectOvermapHandlerHero(selectedHero);
                }
                // Cancels without issuing orders; SetMode also drops the multi-selection.
                if(InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
                    SetMode(Mode.SelectingHero);
                }
                // Follow-player order: each hero's roam region becomes the region under the
                // player's current position, and the follow flag is set for all of them.
                if(InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Action_1)) {
                    newRegion = Region.GetRegionWithPosition(Overmap.overmapPlayer.GetPosition());
                    selectedHero.SetFollowPlayer(true);
                    foreach (var hero in selectedHeroList)
                    {
                        hero.SetFollowPlayer(true);
                    }

                    selectedHero.SetRoamRegion(newRegion);
                    selectedHero.SetupNewRoamPositionImmediate();
                    foreach (var hero in selectedHeroList)
                    {
                        hero.SetRoamRegion(newRegion);
                        hero.SetupNewRoamPositionImmediate();
                    }
                    SetMode(Mode.SelectingHero);

                    OvermapHandler.GetCameraFollowPosition = () => selectedHero.GetPosition();
                    orderText.font = Localization.GetFont();
                    orderText.text = Localization.GetString(Localization.Key.KnightSetTo).ToUpper() + "\n" + Localization.GetString(Localization.Key.KnightSetToFollowPlayer).ToUpper();
                    FunctionTimer.NewTimer(() => {
                        orderText.text = string.Empty;
                    }, 2f, "HeroOrders_ClearOrderText");
                    DeSelectOvermapHandlerHero(selectedHero);
                    SetupHeroRegionLines();
                    SelectOvermapHandlerHero(selectedHero);
                }
            break;
        }


        // Same teardown as Back, but it opens Window_PlayerUpgrades_2 and leaves
        // OvermapControls.isEnabled untouched.
        if(InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Next)) {
            OvermapHandler.GetCameraFollowPosition = null;
            Window_PlayerUpgrades_2.Show();
            OvermapHandler.instance.HideRegionOverlay();
            Hide_Instance();
            DeleteHeroRegionLines();
            if(displayHero != null) DeSelectOvermapHandlerHero(displayHero);
            OvermapHandler.SetZoomReset();
        }
    }

    /// <summary>
    /// Rebuilds the whole window state on each show. Any previous selection, multi-selection, list
    /// items and cursor actions are discarded.
    /// </summary>
    private void Show_Instance() {
        OnChangeInput();
        gameObject.SetActive(true);
        OvermapHandler.SetZoom(200f);
        cursorMenu = new CursorMenu();
        selectedHero = null;
        selectedHeroList = new System.Collections.Generic.List<Overmap_Hero>();
        Transform heroContainerMask = transform.Find("HeroContainer_Mask");
        Transform heroContainer = heroContainerMask.Find("HeroContainer");
        // Removes the items from the previous show before new ones are added.
        MyUtils.DestroyChildren(heroContainer);

        int index = 0;
        heroItemTransformList = new List<HeroItemTransform>();
        heroRegionLinesList = new List<GameObject>();

        // The "no knights" label and an empty info panel are the default. The first listed hero
        // turns the label off, and DisplayHeroInfo(null) also clears any earlier highlight.
        transform.Find("Label_NoKnights").gameObject.SetActive(true);
        DisplayHeroInfo(null);

        foreach (Overmap_Hero overmapHero in Overmap.heroList) {
            if(overmapHero.IsPlayer()) continue;
            if(overmapHero.IsEnemy()) continue;

            cursor.gameObject.SetActive(true);
            cursorVisible = true;
            transform.Find("Label_NoKnights").gameObject.SetActive(false);

            Transform heroItem = Instantiate(pfWindow_HeroOrders_HeroItem);            
            heroItem.SetParent(heroContainer, false);
            // Items are stacked 30 units apart, so the third hero (index 2) sits at y = -60.
            Vector2 pos = new Vector2(0, -30 * index);
            heroItem.GetComponent<RectTransform>().anchoredPosition = pos;
            heroItem.Find("Name").GetComponent<Text>().text = overmapHero.heroInfo.GetName();
            // Level is shown plus one, so a stored level of 0 displays as 1.
            heroItem.Find("Level").GetComponent<Text>().text = "" + (overmapHero.heroInfo.level+1);

            // The lambdas below capture tmpHero and heroItem, so each cursor action refers to its
            // own hero and item.
            Overmap_Hero tmpHero = overmapHero;

            HeroItemTransform tmpHeroItemTransform = new HeroItemTransform();
            tmpHeroItemTransform.transform = heroItem;
            tmpHeroItemTransform.overmapHero = tmpHero;
            heroItemTransformList.Add(tmpHeroItemTransform);

            // Three callbacks are registered. One hides the item background, one makes the item
            // the current one on screen and on the map, and one makes the hero selectedHero and
            // enters ordering.
            cursorMenu.AddCursorAction(index, index - 1, index + 1, -1, -1, SetBackgroundVisibility(heroItem, false), () => {
                HandleScrolling(heroItem);
                heroItem.Find("Background").gameObject.SetActive(true);

                // HandleScrolling runs first, so the container's scrolled localPosition is already
                // included and the cursor lands 250 units to the right of the item.
                cursor.localPosition = heroContainerMask.localPosition + heroContainer.localPosition + (Vector3)(pos + new Vector2(250, 0f));
                OvermapHandler.instance.ShowRegionOverlay(tmpHero.GetRegion());
                OvermapHandler.GetCameraFollowPosition = () => tmpHero.GetPosition();
                DisplayHeroInfo(tmpHero);
            }, () => {
                SelectHero(tmpHero);
            });

            index++;
        }

        SetupHeroRegionLines();

        // Directions can only be set up once every action exists; SetMode then resets the buttons
        // and the multi-selection for a fresh start.
        cursorMenu.SetupDirections();
        cursorMenu.SelectFirstAction();
        SetMode(Mode.SelectingHero);
    }

    /// <summary>
    /// Toggles membership in selectedHeroList and shows or hides the MultiSelect marker on every
    /// item bound to that hero.
    /// </summary>
    private void MultiSelectHero(Overmap_Hero overmapHero)
    {
        if (selectedHeroList.IndexOf(overmapHero) == -1)
        {
            selectedHeroList.Add(overmapHero);
            foreach (var choice in heroItemTransformList)
            {
                if (choice.overmapHero == overmapHero)
                {
                    choice.transform.Find("MultiSelect").gameObject.SetActive(true);
                }
            }
        }
        else
        {
            selectedHeroList.Remove(overmapHero);
            foreach (var choice in heroItemTransformList)
            {
                if (choice.overmapHero == overmapHero)
                {
                    choice.transform.Find("MultiSelect").gameObject.SetActive(false);
                }
            }
        }
        
    }

    private void ClearMultiSelect()
    {
        selectedHeroList.Clear();
        foreach (var choice in heroItemTransformList)
        {
            choice.transform.Find("MultiSelect").gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Keeps the current item between world y 70 and 5 by shifting the container. For example, an
    /// item at y 82 gives diff -12, and the container moves down 12 so the item sits at 70. An item
    /// at -3 moves the container up 8.
    /// </summary>
    private void HandleScrolling(Transform item) {
        float topY = 70f;
        float bottomY = 5f;

        Transform heroContainer = transform.Find("HeroContainer_Mask").Find("HeroContainer");
        if(item.position.y > topY) {
            float diff = topY - item.position.y;
            Vector3 pos = heroContainer.position;
            pos.y += diff;
            heroContainer.position = pos;
        }
        if(item.position.y < bottomY) {
            float diff = bottomY - item.position.y;
            Vector3 pos = heroContainer.position;
            pos.y += diff;
            heroContainer.position = pos;
        }
    }

    /// <summary>
    /// Returns a delegate rather than acting at once. Its parameter shadows the component's
    /// transform, so it affects the given item.
    /// </summary>
    private MyUtils.DelVoid SetBackgroundVisibility(Transform transform, bool visibility) {
        return () => {
            transform.Find("Background").gameObject.SetActive(visibility);
        };
    }

    /// <summary>
    /// Maps a map world position to the window's local space. It goes through screen pixels via the
    /// main camera, then back to world space via the UI camera. z is zeroed so the marker stays on
    /// the canvas plane.
    /// </summary>
    private void LocateCursorMap(Vector3 worldPosition) {
        // screen pixels
        Vector3 screenPosition = Camera.main.WorldToScreenPoint(worldPosition);
        //UI worldspace
        Vector3 halfCanvasPos = uiCamera.ScreenToWorldPoint(screenPosition);

        Vector3 cursorMapPos = transform.InverseTransformPoint(halfCanvasPos);
        cursorMapPos.z = 0;
        cursorMap.localPosition = cursorMapPos;

    }

    private void SelectHero(Overmap_Hero hero) {
        selectedHero = hero;
        // A null hero falls back to selection mode, so OrderingHero is only entered with a hero
        // set.
        SetMode(hero == null ? Mode.SelectingHero : Mode.OrderingHero);
    }

    static public void Hide() {
        instance.Hide_Instance();
    }
    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Fills the info panel for a hero, or hides it for null, and moves the map highlight from the
    /// old displayHero to the new one.
    /// </summary>
    private void DisplayHeroInfo(Overmap_Hero hero) {
        Transform infoTransform = transform.Find("SelectedHeroInfo");
        MyUtils.DestroyChildren(infoTransform.Find("SkillsContainer"));
        infoTransform.gameObject.SetActive(hero != null);

        if(displayHero != null) DeSelectOvermapHandlerHero(displayHero);
        displayHero = hero;

        if(hero != null) {
            infoTransform.Find("Name").GetComponent<Text>().text = hero.heroInfo.GetName();
            infoTransform.Find("Rank").GetComponent<Text>().text = "" + (hero.heroInfo.level+1);
            infoTransform.Find("Army").GetComponent<Text>().text = hero.GetArmy().soldierAmount + "/" + hero.GetMaxSoldierAmount();

            // Only x is scaled by the stat value, so a value of 0.5 draws the inner bar at half
            // width; z is 0 from the two-argument Vector3 constructor.
            infoTransform.Find("Stats_Health").Find("Bar").Find("BarIn").localScale = new Vector3(hero.heroInfo.GetLevelHealthNorm(), 1);
            infoTransform.Find("Stats_Speed").Find("Bar").Find("BarIn").localScale = new Vector3(hero.heroInfo.GetLevelSpeedNorm(), 1);
            infoTransform.Find("Stats_Defense").Find("Bar").Find("BarIn").localScale = new Vector3(hero.heroInfo.GetLevelDefenseNorm(), 1);
            infoTransform.Find("Stats_Attack").Find("Bar").Find("BarIn").localScale = new Vector3(hero.heroInfo.GetLevelAttackNorm(), 1);

            int SkillRowIndex = 0;
            foreach(var actionInfo in hero.heroInfo.actionInfoList) {
                // Combat actions are skipped; the remaining skills are stacked 20 units apart.
                if(actionInfo.type == Hero_ActionInfo.Type.CombatAction) continue;

                Transform skillItemTransform = Instantiate(pfWindow_RecruitHero_SkillsItem);
                skillItemTransform.SetParent(infoTransform.Find("SkillsContainer"), false);
                skillItemTransform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -20 * SkillRowIndex);

                skillItemTransform.Find("Icon").GetComponent<Image>().sprite = SpriteHolder.GetSprite(actionInfo.type);
                skillItemTransform.Find("Text").GetComponent<Text>().font = Localization.GetFont();
                skillItemTransform.Find("Text").GetComponent<Text>().text = Hero_ActionInfo.GetName(actionInfo.type).ToUpper();
                SkillRowIndex++;
            }

            SelectOvermapHandlerHero(hero);
        }
    }

    /// <summary>
    /// Draws one colored arrow per friendly hero from above the hero toward its region centre, or
    /// toward the player if it follows the player. Colors restart each rebuild so heroes get the
    /// same color sequence every time.
    /// </summary>
    private void SetupHeroRegionLines() {
        DeleteHeroRegionLines();

        MyUtils.ResetSequencialColors();
        foreach (Overmap_Hero hero in Overmap.heroList)
        {
            if (hero.IsPlayer()) continue;
            if (hero.IsEnemy()) continue;

            OvermapHandler_Hero overmapHandlerHero = OvermapHandler.GetOvermapHeroVisual(hero);

            Vector3 dest = Region.GetRegionCenterPosition(hero.GetRegion());
            if(hero.IsFollowingPlayer()) {
                dest = Overmap.overmapPlayer.GetPosition();
            }

            var gameObject = new GameObject("SelectedHero_RegionLine_Normal", typeof(SpriteRenderer));
            gameObject.transform.parent = overmapHandlerHero.transform;
            SpriteRenderer lineSpriteRenderer = gameObject.GetComponent<SpriteRenderer>();
            lineSpriteRenderer.sortingOrder = 0;
            lineSpriteRenderer.sprite = SpriteHolder.instance.s_Arrow_Full;

            Color Norm = MyUtils.GetSequencialColor();
            lineSpriteRenderer.color = Norm;

            // The 6.25 lift matches the local offset added at 432, so the arrow starts at the same
            // point it measures from.
            Vector3 source = hero.GetPosition() + new Vector3(0, 6.25f);
            float distance = Vector3.Distance(source, dest);
            Vector3 differance = dest - source;
            differance.Normalize();
            float angle = Mathf.Atan2 (differance.y, differance.x) * Mathf.Rad2Deg;
            gameObject.transform.localEulerAngles = new Vector3(0f,0f,angle);

            // The arrow is a child of the scaled hero visual, so world length is divided by the
            // parent's x scale to get local units. It is placed halfway along the direction. For a
            // distance of 100 at scale 1, the x scale is 100 and the centre sits 50 units along
            // the direction.
            gameObject.transform.localPosition = differance * ((distance / overmapHandlerHero.transform.localScale.x) / 2f) + new Vector3(0, 6.25f);
            gameObject.transform.localScale = new Vector3((distance / overmapHandlerHero.transform.localScale.x), 8);


            heroRegionLinesList.Add(gameObject);
        }
    }
    private void DeleteHeroRegionLines() {
        foreach (GameObject o in heroRegionLinesList) {
            // Destroy takes effect only at the end of the frame; detaching first removes the arrow
            // from its hero at once. Without this, a Find for "SelectedHero_RegionLine_Normal"
            // later in the same frame could return the old arrow.
            if (o != null) o.transform.SetParent(null, false);
            Destroy(o);
        }
        heroRegionLinesList.Clear();
    }

    /// <summary>
    /// Select Hero
    /// </summary>
    private void SelectOvermapHandlerHero(Overmap_Hero overmapHero) {
        // Heroes without an overmap visual are left untouched.
        OvermapHandler_Hero overmapHandlerHero = OvermapHandler.GetOvermapHeroVisual(overmapHero);

        if(overmapHandlerHero != null) {
            GameObject selectedHeroCircle = new GameObject("SelectedHeroCircle", typeof(SpriteRenderer));
            selectedHeroCircle.transform.parent = overmapHandlerHero.transform;
            selectedHeroCircle.transform.localPosition = new Vector3(0, 
                5.85f);

            SpriteRenderer selectedHeroCircleSR = selectedHeroCircle.GetComponent<SpriteRenderer>();
            // Circle 4900, arrow 4899, and body and circle sprites at 5000/5001 draw the selected
            // hero above the unselected ones, which use 7 and 0/1.
            selectedHeroCircleSR.sortingOrder = 4900;
            selectedHeroCircleSR.sprite = SpriteHolder.instance.s_Circle;

            
            selectedHeroCircle.transform.localScale = new Vector3(20, 25);

            // The 1.3 scale set here is why the arrow below divides by 1.3 where
            // SetupHeroRegionLines divides by the current scale.
            overmapHandlerHero.transform.localScale = new Vector3(1.3f, 1.3f, 1f);

            overmapHandlerHero.transform.Find("Body").GetComponent<PositionMeshSorter>().offset = 5000;
            overmapHandlerHero.transform.Find("CircleSprite").GetComponent<SpriteRenderer>().sortingOrder = 5000;
            overmapHandlerHero.transform.Find("CircleOutline").GetComponent<SpriteRenderer>().sortingOrder = 5001;

            overmapHandlerHero.RecalculateNormals();

            
            Vector3 dest = Region.GetRegionCenterPosition(overmapHero.GetRegion());
            if(overmapHandlerHero.overmapHero.IsFollowingPlayer()) {
                dest = Overmap.overmapPlayer.GetPosition();
            }

            var gameObject = new GameObject("SelectedHero_RegionLine", typeof(SpriteRenderer));
            gameObject.transform.parent = overmapHandlerHero.transform;
            SpriteRenderer lineSpriteRenderer = gameObject.GetComponent<SpriteRenderer>();
            lineSpriteRenderer.sortingOrder = 4899;
            lineSpriteRenderer.sprite = SpriteHolder.instance.s_Arrow_Full;

            Vector3 source = overmapHero.GetPosition() + new Vector3(0, 6.25f);
            float distance = Vector3.Distance(source, dest);
            Vector3 differance = dest - source;
            differance.Normalize();
            float angle = Mathf.Atan2 (differance.y, differance.x) * Mathf.Rad2Deg;
            gameObject.transform.localEulerAngles = new Vector3(0f,0f,angle);

            gameObject.transform.localPosition = differance * ((distance / 1.3f) / 2f) + new Vector3(0, 6.25f);
            gameObject.transform.localScale = new Vector3(distance / 1.3f, 8);

            // Only the highlight arrow stays visible; DeSelectOvermapHandlerHero turns the normal
            // arrow back on.
            if(overmapHandlerHero.transform.Find("SelectedHero_RegionLine_Normal") != null) {
                overmapHandlerHero.transform.Find("SelectedHero_RegionLine_Normal").gameObject.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Reverts everything SelectOvermapHandlerHero changed: it removes the circle and the highlight
    /// arrow, reshows the normal arrow, and restores scale 1, body offset 7 and sorting orders 0/1.
    /// </summary>
    private void DeSelectOvermapHandlerHero(Overmap_Hero overmapHero) {
        OvermapHandler_Hero overmapHandlerHero = OvermapHandler.GetOvermapHeroVisual(overmapHero);
        if(overmapHandlerHero != null) {
            if(overmapHandlerHero.transform.Find("SelectedHeroCircle") != null) {
                Destroy(overmapHandlerHero.transform.Find("SelectedHeroCircle").gameObject);
            }
            if(overmapHandlerHero.transform.Find("SelectedHero_RegionLine") != null) {
                Destroy(overmapHandlerHero.transform.Find("SelectedHero_RegionLine").gameObject);
            }
            if(overmapHandlerHero.transform.Find("SelectedHero_RegionLine_Normal") != null) {
                overmapHandlerHero.transform.Find("SelectedHero_RegionLine_Normal").gameObject.SetActive(true);
            }

            overmapHandlerHero.transform.localScale = new Vector3(1f, 1f, 1f);

            overmapHandlerHero.transform.Find("Body").GetComponent<PositionMeshSorter>().offset = 7;
            overmapHandlerHero.transform.Find("CircleSprite").GetComponent<SpriteRenderer>().sortingOrder = 0;
            overmapHandlerHero.transform.Find("CircleOutline").GetComponent<SpriteRenderer>().sortingOrder = 1;

            overmapHandlerHero.RecalculateNormals();
        }
    }

    /// <summary>
    /// Stores the mode and swaps which buttons, cursors and camera target are active for it.
    /// </summary>
    private void SetMode(Mode mode) {
        this.mode = mode;
        switch(mode) {
            case Mode.SelectingHero:
                cursor.gameObject.SetActive(cursorVisible);
                backVisual.gameObject.SetActive(false);
                transform.Find("FollowPlayer").gameObject.SetActive(false);
                transform.Find("MultiSelectBtn").gameObject.SetActive(true);
                cursorMap.gameObject.SetActive(false);
                // Runs on every entry into selection mode, including cancelling an order, so a
                // multi-selection never survives a mode change back.
                ClearMultiSelect();
                if(selectedHero != null) OvermapHandler.instance.ShowRegionOverlay(selectedHero.GetRegion());
                break;
            case Mode.OrderingHero:
                cursor.gameObject.SetActive(false);
                backVisual.gameObject.SetActive(true);
                transform.Find("FollowPlayer").gameObject.SetActive(true);
                transform.Find("MultiSelectBtn").gameObject.SetActive(false);
                cursorMap.gameObject.SetActive(true);
                // The map cursor starts on the selected hero, and the camera follows the cursor
                // until an order is given or cancelled.
                cursorMapPosition = selectedHero.GetPosition();
                LocateCursorMap(cursorMapPosition);
                OvermapHandler.GetCameraFollowPosition = () => cursorMapPosition;

                Event_Speaker.Broadcast(Event_Trigger.Window_HeroOrders_OrderingHero);
                break;
        }
    }

    static public void Show() {
        instance.Show_Instance();
    }
    static public void ToggleShow() {
        instance.ToggleShow_Instance();
    }

    static public bool IsVisible_Static() {
        return instance.IsVisible();
    }

    private bool IsVisible() {
        // activeSelf reports only this object's own flag, regardless of whether its parents are
        // active.
        return gameObject.activeSelf;
    }

    private void ToggleShow_Instance() {
        if(IsVisible()) {
            Hide_Instance();
        } else {
            Show_Instance();
        }
    }
}
