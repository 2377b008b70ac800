using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;
using myNameSpace;
using System.Linq;

/*
 * Window that shows info about a node and allows interaction with the node
 * Interaction involves recruiting heroes that are currently at a settlement etc.
 * */
public class Window_RecruitHero : MonoBehaviour {
    /// <summary>
    /// Static Instance
    /// </summary>
    public static Window_RecruitHero instance;
    /// <summary>
    /// Prefab used to Instantiate a Hero to be recruited item
    /// </summary>
    public Transform pfWindow_RecruitHero_HeroItem;
    /// <summary>
    /// Prefab used to Instantiate a Hero skill item, used for recruiting
    /// </summary>
    public Transform pfWindow_RecruitHero_SkillsItem;
    /// <summary>
    /// Prefab used to Instantiate a skeleton displaying a Hero, used for recruiting
    /// </summary>
    public Transform pfSkeleton_Camera;

    private enum Dir {Left, Right, Up, Down}

    /// <summary>
    /// Current CursorAction that is selected in this Window
    /// </summary>
    private CursorAction cursorAction;
    /// <summary>
    /// Current map position
    /// </summary>
    private Vector3 cursorMapPosition;
    /// <summary>
    /// Transform reference to Cursor that Window uses to navigate menu
    /// </summary>
    private Transform cursor;
    /// <summary>
    /// Transform reference to the Back item
    /// </summary>
    private Transform backVisual;
    /// <summary>
    /// Transform reference to the Map
    /// </summary>
    private Transform cursorMap;
    /// <summary>
    /// Flag used to enforce only single cursor input per key/push
    /// </summary>
    private bool ignoreNextMovement;
    /// <summary>
    /// List of Heroes available at the current settlement to be recruited
    /// </summary>
    private List<Hero_Recruit_Info> heroRecruitInfoList;
    /// <summary>
    /// Currently / last selected recruitment hero
    /// </summary>
    private Hero_Recruit_Info selectedHero;
    /// <summary>
    /// List of currently instantiated Skeleton_Camera prefab objects displaying recruitable heroes 
    /// </summary>
    private List<Skeleton_Camera> skeletonCameraList;
    /// <summary>
    /// Current/Last selected Overmap Node
    /// </summary>
    private OvermapNode overmapNode;
    private MyUtils.DelVoid func;

    /*
     * Function called at setup
     * */
    private void Awake() {
        // Without initialisation instance is never set, and any static Show, Hide or
        // IsVisible_Static call would then hit a null reference.
        if (!MainMenuHandler.alreadyInit) {
            return;
        }
        instance = this;

        transform.GetComponent<RectTransform>().anchoredPosition = Vector3.zero;


        //Set Text
        func = delegate () {
            transform.Find("Label_NoKnights").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Back").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Cursor").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("RBText").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Label_KnightList").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Label_FriendlyKnights").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Label_NoKnights").GetComponent<Text>().text = Localization.GetString(Localization.Key.NoKnightsHere).ToUpper();
            transform.Find("Back").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Back).ToUpper();
            transform.Find("Cursor").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Recruit).ToUpper();
            transform.Find("RBText").GetComponent<Text>().text = Localization.GetString(Localization.Key.NodeInfo).ToUpper();
            transform.Find("Label_KnightList").GetComponent<Text>().text = Localization.GetString(Localization.Key.Knights);
            // Count and cap are baked into the string here; Show_Instance rewrites this label so
            // the numbers are current each time the window opens.
            transform.Find("Label_FriendlyKnights").GetComponent<Text>().text = Localization.GetString(Localization.Key.KnightAmount).ToUpper() 
                + ": " + Overmap.GetFriendlyHeroAmount() + "/" + GameState.overmapUpgrades.GetMaxFriendlyKnights();
        };
        func(); //call once first time
        Localization.onChangeLanguage += func; //subscribe now so we are reminded whenever language is changed


        cursor = transform.Find("Cursor");
        backVisual = transform.Find("Back");

        skeletonCameraList = new List<Skeleton_Camera>();

        // The listener is added in Awake, so it receives events even while the window is hidden.
        Event_Speaker.Add_Listener(Event_Callback, "Window_RecruitHero");
        // Awake hides the window after setup, so it appears only through Show.
        Hide_Instance();
    }

    /*
     * Function that updates UI elements to match up with the current input method
     * */
    private void OnChangeInput() {
        transform.Find("RBIcon").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Next);
        transform.Find("Back").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Back);
        transform.Find("Cursor").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Select);
    }

    /*
    * Function called at the first frame
    * */
    void Start() {
        //Subscribe to input methods delegates
        InputHandler.onChangeInput += OnChangeInput;
    }

    private void OnDestroy() {
        InputHandler.onChangeInput -= OnChangeInput;
        Localization.onChangeLanguage -= func;
    }


    /*
     * Event_Speaker function that is triggered whenever we have a event to notify our subscribers about
     * */
    private void Event_Callback(Event_Trigger trigger, object obj) {
        switch(trigger) {
            case Event_Trigger.GameState_GoldChanged:
            break;
        }

    }

    /*
     * Update is called once per frame
     * */
    private void Update() {

        Vector3 movementVector = Vector3.zero;
        movementVector = InputHandler.GetMovementVector();

        // After one cursor step, input is ignored until the stick or keys return to neutral,
        // giving one step per push instead of one per frame.
        if(ignoreNextMovement) {
            if(movementVector == Vector3.zero) {
                ignoreNextMovement = false;
            }
        } else {
            //Move cursor
            if(movementVector.x < -.5f) MoveCursor(Dir.Left);
            // The checks are independent, so a diagonal past 0.5 on both axes calls MoveCursor
            // twice; the first call sets ignoreNextMovement but the second still runs.
            if(movementVector.x > +.5f) MoveCursor(Dir.Right);
            if(movementVector.y < -.5f) MoveCursor(Dir.Down);
            if(movementVector.y > +.5f) MoveCursor(Dir.Up);

        }


        //Player wants to buy the selected Recruitable Hero
        if(InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Select) && cursorAction != null) {
            Sound_Manager.PlaySound(Sound.Menu_Click);

            cursorAction.buttonFunc();
        }

        //Player Canceled the recruitment window, and want to go back to OvermapWindow_Info
        if(InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
            // Overmap controls are restored before hiding, so the map takes input again on the
            // Back path.
            OvermapControls.isEnabled = true;
            Hide_Instance();
        }

        //Player want to go back to OvermapWindow_Info, so we instantiate that Window
        if(InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Next)) {
            // The node info window is opened before this one hides, using the same node.
            Window_NodeInfo.Show(overmapNode);
            Hide_Instance();
        }
    }




    /*
     * Private function that will spit out a list of generated Heroes where we return to the
     * currently selected Overmap Node
     * */
    private List<Hero_Recruit_Info> GetHeroRecruitInfoList() {
        // Returns the node's own list, not a copy, so RemoveHeroRecruit on the node changes what
        // this window holds.
        return overmapNode.heroRecruitInfoList;
    }

    /// <summary>
    /// Function that spits out random skills that the Recruitable Hero got.
    /// </summary>
    private List<Temp_HeroSkills> GetHeroSkills() {
        List<Temp_HeroSkills> heroSkills = new List<Temp_HeroSkills>();

        //Temporary list of skills
        List<Temp_HeroSkills> heroSkillsTemp = new List<Temp_HeroSkills>() { new Temp_HeroSkills("Blocks arrows"), new Temp_HeroSkills("Angle attack"), 
            new Temp_HeroSkills("Area attack"), new Temp_HeroSkills("Dashes"), new Temp_HeroSkills("Health regen")};
        
        // Range(2, 5) is re-rolled on every loop test, so the count is not fixed up front; because
        // each pick is removed from the pool, no skill repeats and at most the five listed can be
        // drawn.
        for(int i = 0; i < UnityEngine.Random.Range(2, 5); i++) {
            int j = UnityEngine.Random.Range(0, heroSkillsTemp.Count);
            heroSkills.Add(heroSkillsTemp[j]);
            heroSkillsTemp.RemoveAt(j);
        }

        return heroSkills;
    }



    /// <summary>
    /// Show current Window Instance, without using a static membervariable (Singleton shebang)
    /// </summary>
    /// <param name="overmapNode">Current/last selected Overmap Node</param>
    private void Show_Instance(OvermapNode overmapNode) {
        OnChangeInput();
        this.overmapNode = overmapNode; //Current/Last selected Overmap Node
        // The window is shown before its content is rebuilt.
        gameObject.SetActive(true); //shows the actual window

        //Number of Friendly Heroes/Knights
        transform.Find("Label_FriendlyKnights").GetComponent<Text>().text = Localization.GetString(Localization.Key.KnightAmount).ToUpper()
                + ": " + Overmap.GetFriendlyHeroAmount() + "/" + GameState.overmapUpgrades.GetMaxFriendlyKnights();
        

        heroRecruitInfoList = GetHeroRecruitInfoList(); //Fetch recruitable Heroes

        //Activate "NoHeroesHere label if the list is emty - that also shows the actual label
        transform.Find("Label_NoKnights").gameObject.SetActive(heroRecruitInfoList.Count == 0);
        //Activate Cursor if we have recruitable heroes - that also shows the cursor
        cursor.gameObject.SetActive(heroRecruitInfoList.Count > 0);

        //Destroy Skeleton_Cameras
        foreach(Skeleton_Camera sc in skeletonCameraList) {
            // Skeleton cameras from an earlier Show are destroyed first, so each visit leaves only
            // one per listed hero.
            sc.DestroySelf();
        }
        skeletonCameraList.Clear();
        selectedHero = null;
        
        //Instantiate Heroes to be recruited

        Transform heroContainer = transform.Find("HeroContainer");
        MyUtils.DestroyChildren(heroContainer);
        int n = 0;
        CursorAction prev = null, first = null;
        cursorAction = null;
        
        //Instantiates a Recruitable Hero - we go through the generated list of playerHeroInfo and create corresponding prefabs
        foreach(Hero_Recruit_Info playerHeroInfo in heroRecruitInfoList) {
            //Insantiate prefab object for containing Recruitable Hero info
            Transform playerHeroItem = Instantiate(pfWindow_RecruitHero_HeroItem);
            playerHeroItem.SetParent(heroContainer, false);
            // Hero items are stacked 145 units apart, e.g. the third hero (n = 2) sits at y =
            // -290.
            Vector2 pos = new Vector2(0, -145 * n);
            playerHeroItem.GetComponent<RectTransform>().anchoredPosition = pos;

            //Set Info
            playerHeroItem.Find("Name").GetComponent<Text>().text = playerHeroInfo.heroInfo.GetName();
            // The rank icon is rolled at random on each Show, so the same hero can show a
            // different rank each time.
            playerHeroItem.Find("RankIcon").GetComponent<Image>().sprite = SpriteHolder.GetHeroRank(UnityEngine.Random.Range(0, 4));
            playerHeroItem.Find("ArmySize").GetComponent<Text>().text = "" + playerHeroInfo.soldierAmount;
            playerHeroItem.Find("Stats_Health").Find("Bar").Find("BarIn").localScale = new Vector3(playerHeroInfo.heroInfo.GetLevelHealthNorm(), 1);
            playerHeroItem.Find("Stats_Speed").Find("Bar").Find("BarIn").localScale = new Vector3(playerHeroInfo.heroInfo.GetLevelSpeedNorm(), 1);
            playerHeroItem.Find("Stats_Defense").Find("Bar").Find("BarIn").localScale = new Vector3(playerHeroInfo.heroInfo.GetLevelDefenseNorm(), 1);
            playerHeroItem.Find("Stats_Attack").Find("Bar").Find("BarIn").localScale = new Vector3(playerHeroInfo.heroInfo.GetLevelAttackNorm(), 1);
            playerHeroItem.Find("Cost").GetComponent<Text>().text = "" + playerHeroInfo.cost;
            // level is stored zero-based, so level 0 is shown as 1.
            playerHeroItem.Find("Level").GetComponent<Text>().text = "" + (playerHeroInfo.heroInfo.level + 1);


            //Clear Skills
            Transform skillGroup = playerHeroItem.Find("SkillsContainer");
            MyUtils.DestroyChildren(skillGroup);

            int skillInd = 0;
            foreach(Hero_ActionInfo info in playerHeroInfo.heroInfo.actionInfoList) {
                // Normal actions are skipped, so only special skills are listed, 20 units apart.
                if(info.type == Hero_ActionInfo.Type.CombatAction) {
                    continue;
                }
                Transform skillsItem = Instantiate(pfWindow_RecruitHero_SkillsItem);
                skillsItem.SetParent(skillGroup, false);
                skillsItem.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -20 * skillInd);
                skillsItem.Find("Icon").GetComponent<Image>().sprite = SpriteHolder.GetSprite(info.type);
                skillsItem.Find("Text").GetComponent<Text>().font = Localization.GetFont();
                skillsItem.Find("Text").GetComponent<Text>().text = Hero_ActionInfo.GetName(info.type).ToUpper();
                skillInd++;
            }
            //Skills Out

            //Initiate "cursor selection" visual thing
            playerHeroItem.Find("Background").gameObject.SetActive(false);

            //Set up Skeleton_Camera Prefab object
            Skeleton_Camera skeletonCamera = Instantiate(pfSkeleton_Camera,
                new Vector3(-1000*n, 0), Quaternion.identity).GetComponent<Skeleton_Camera>();
            skeletonCameraList.Add(skeletonCamera);
            
            //Setup skeleton camera with info based on Hero Info (that we are about to recruit)
            skeletonCamera.Setup(playerHeroInfo);
            
            //Set the RawImage Texture for skeletonCamera to get the right feed
            playerHeroItem.Find("SkeletonCamera").GetComponent<RawImage>().texture = skeletonCamera.renderTexture;

            //Recruitable Hero - temp variable to separate from selected Recruitble Hero
            //We make a lanmbda for the CursorAction which we want to trigger when we select an item to recruit
            //More or less an onSelect event
            Hero_Recruit_Info tmpHero = playerHeroInfo;
            // The cursor sits at the item position plus (575, -55), offset by the container's
            // local position, e.g. the second item puts it at container + (575, -200).
            CursorAction current = new CursorAction(heroContainer.localPosition + (Vector3)(pos + new Vector2(575, -55)), playerHeroInfo, playerHeroItem, delegate () {
                RecruitHero(tmpHero);
            }, delegate () {
                DeSelectHero(playerHeroItem);
            });
            //List of CursorActions
            if(first == null) {
                first = current;
            }
            // Items are linked only up and down, so left and right moves do nothing in this
            // window.
            if(prev != null) {
                prev.down = current;
                current.up = prev;
            }
            prev = current;
            n++;
        }

        if(first != null) {
            // Selecting the first item here means the cursor always opens on the top hero when the
            // list is non-empty.
            SelectCursorAction(first);
        }

    }

    /// <summary>
    /// Function to handle the CursorAction select- and deselect events
    /// </summary>
    /// <param name="cursorAction"></param>
    private void SelectCursorAction(CursorAction cursorAction) {
        //If we have an already selected CursorAction - just deSelect it.
        if(this.cursorAction != null) {
            // The previous item's highlight is cleared before the new one is shown, so only one
            // Background is active.
            this.cursorAction.deselectFunc();
        }
        this.cursorAction = cursorAction; //Set CurrentSelectedCursorAction to latest CursorAction, either through button/mouse input
        cursor.localPosition = cursorAction.position; //Move the CursorItem UI control item to current selected CursorAction
        cursorAction.heroItem.Find("Background").gameObject.SetActive(true); //Activate the SelectCursorAction visual control item

    }

    /// <summary>
    /// Function which is registered to triggered a CursorAction item
    /// </summary>
    /// <param name="heroItem">UI control item which will be the thing we deSelect</param>
    private void DeSelectHero(Transform heroItem) {
        heroItem.Find("Background").gameObject.SetActive(false);
    }

    /// <summary>
    /// Function that tries to recruit the stated heroRecruitInfo
    /// </summary>
    private void RecruitHero(Hero_Recruit_Info heroRecruitInfo) {
        // Gold is checked before party size, so a player short on both sees only the gold flash.
        if(GameState.CanAfford(heroRecruitInfo.cost)) {
            if(Overmap.GetFriendlyHeroAmount() < GameState.overmapUpgrades.GetMaxFriendlyKnights()) {
                // Gold is removed and the hero taken off the node before the overmap hero is
                // created.
                GameState.RemoveGold(heroRecruitInfo.cost);
                overmapNode.RemoveHeroRecruit(heroRecruitInfo);

                // The new hero starts at the node's position and region.
                Overmap_Hero overmapHero = new Overmap_Hero(overmapNode.GetPosition(), overmapNode.region, heroRecruitInfo);
                OvermapControls.isEnabled = true;

                Overmap.NewFriendlyHero(overmapHero);

                Hide_Instance();
            }
            else {
                FlashTooManyFriendlyKnights();
            }
        } else OvermapWindow_Info.FlashGold();
    }

    public void FlashTooManyFriendlyKnights() {
        Image image = transform.Find("FlashingFriendlyKnights").GetComponent<Image>();
        Color color = new Color(1f, 1f, 1f, 1f);
        image.color = color;
        // Alpha falls by 2 per second, so the flash fades out in about half a second; returning
        // true ends the updater.
        FunctionUpdater.NewFunc(delegate () {
            color.a -= Time.deltaTime * 2f;
            image.color = color;
            if(color.a <= 0f) {
                return true;
            }
            // The name and true flag are passed to FunctionUpdater with the same name on each
            // flash.
            return false;
        }, "FlashingFriendlyKnights", true);
    }


    /// <summary>
    ///  Function that moves the CursorAction based on the directional input in a meaningful way, so if the action we are in has an actions to the left, and we press Left, we will actuall slide over to that action. The same way goes for Right, etc
    /// </summary>
    /// <param name="dir">The given direction</param>
    private void MoveCursor(Dir dir) {
        //make cursor be able to move again
        if(cursorAction == null) {
            return;
        }

        // Set even when no neighbour exists in that direction, so the stick must be released
        // before the next move.
        ignoreNextMovement = true;

        //Do action if the cursorActions directional references are assigned, also, if we are moving
        //in a direction where we don't have a cursorAction (setting this in MapItemBuilder ie.) we just do nothing
        switch(dir) {
            case Dir.Left: 
                if(cursorAction.left != null) SelectCursorAction(cursorAction.left); 
                break;
            case Dir.Right: 
                if(cursorAction.right != null) SelectCursorAction(cursorAction.right); 
                break;
            case Dir.Up: 
                if(cursorAction.up != null) SelectCursorAction(cursorAction.up); 
                break;
            case Dir.Down: 
                if(cursorAction.down != null) SelectCursorAction(cursorAction.down); 
                break;
        }
    }

    /// <summary>
    /// The CursorAction simply holds information about where we are on the map, and where we want to move the cursor when
    /// we are to move the cursor, so for example, down, up, left, right.
    /// </summary>
    private class CursorAction {
        /// <summary>
        /// Neighbour links stay null where there is no item in that direction; MoveCursor treats
        /// null as no move.
        /// </summary>
        public CursorAction left, right, up, down;
        public Vector3 position;
        public Hero_Recruit_Info hero;
        public MyUtils.DelVoid buttonFunc;
        public MyUtils.DelVoid deselectFunc;
        public Transform heroItem;

        /// <summary>
        /// Constructor setting the variables relevant for the CursorActions instance
        /// </summary>
        /// <param name="position">UI control item position</param>
        /// <param name="hero">Placeholder info about the hero we recruit</param>
        /// <param name="heroItem">Object that the prefab might need as a helping hand to set fitting UI control items</param>
        /// <param name="buttonFunc">Function to call on button press - mainly recruit in this case</param>
        /// <param name="deselectFunc">Function to deselect the UI representation</param>
        public CursorAction(Vector3 position, Hero_Recruit_Info hero, Transform heroItem, MyUtils.DelVoid buttonFunc, MyUtils.DelVoid deselectFunc) {
            this.position = position;
            this.hero = hero;
            this.heroItem = heroItem;
            this.buttonFunc = buttonFunc;
            this.deselectFunc = deselectFunc;
        }
    }


    /// <summary>
    /// Struct for skills on the Recruitable Hero
    /// </summary>
    private struct Temp_HeroSkills {
        public string description;

        public Temp_HeroSkills(string description) {
            this.description = description;
        }
    }

    /*
     * API function to hide Window
     * */
    public static void Hide() {
        instance.Hide_Instance();
    }

    /*
     * Instance EF to hide Window
     * */
    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Overload of Show_Instance(), to be used outside of the class - simply the static reference
    /// </summary>
    public static void Show(OvermapNode overmapNode) {
        instance.Show_Instance(overmapNode);
    }


    /*
     * API function that returns if the window is visible
     * */
    public static bool IsVisible_Static() {
        return instance.IsVisible();
    }

    /*
     * Function that returns if the window is visible
     * */
    private bool IsVisible() {
        return gameObject.activeSelf;
    }
}
