/*
 * Unity MonoBehaviour that runs a menu screen with three panels: a grid of loaded custom objects,
 * a form that makes a new object from an image file in the workshop location, and a form that
 * packs chosen objects with a thumbnail and uploads them through Steamworks. Awake finds the panel
 * containers and builds one CursorMenu for each panel (main buttons, new-object form, upload
 * form), along with the card grids, then shows the loaded-objects panel. Update passes input only
 * to the menu of the active panel. Before a modal keyboard, choice or info window opens, this
 * GameObject is deactivated, and the window's callbacks reactivate it, so no menu input runs while
 * one is open. The static instance lets the nested sprite struct and the static Refresh reach the
 * live scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Steamworks;

public class WorkshopScene : MonoBehaviour {

    /// <summary>
    /// Which panel is shown. SetActiveSub switches it, and Update uses it to pick the CursorMenu
    /// that gets input. LoadedObjects is value 0, so it is also the value before the first
    /// SetActiveSub call.
    /// </summary>
    private enum Sub {
        LoadedObjects,
        NewObject,
        UploadWorkshop,
        Instructions,
    }

    /// <summary>
    /// Set in Awake and read by NewObjectSpriteStruct.OnClick and Refresh. If several WorkshopScene
    /// objects wake, this holds the last one.
    /// </summary>
    private static WorkshopScene instance;

    /// <summary>
    /// Prefabs cloned by the creation helpers: an object card for both object grids, an image card
    /// for the new-object list, and a thumbnail card for the upload form.
    /// </summary>
    public Transform pfWorkshop_Single;
    public Transform pfWorkshop_SingleSprite;
    public Transform pfWorkshop_SingleThumbnail;
    /// <summary>
    /// One CursorMenu per panel follows; SetActiveSub and Update pick between them using this
    /// value.
    /// </summary>
    private Sub activeSub;
    private CursorMenu cursorMenu;
    private CursorMenu newObjectCursorMenu;
    private CursorMenu uploadWorkshopCursorMenu;
    private Transform container_LoadedObjects;
    private Transform container_NewObject;
    private Transform container_Instructions;
    private Transform container_UploadWorkshop;
    private List<NewObjectSpriteStruct> newObjectSpriteStructList;
    /// <summary>
    /// The image card currently chosen in the new-object form; Click_NewObject_Type and
    /// Click_NewObject_Create read its fileSprite. Being a struct, it is copied on assignment, but
    /// the copy refers to the same card Transform.
    /// </summary>
    private NewObjectSpriteStruct newObject_NewObjectSpriteStructSelected;
    /// <summary>
    /// Starting values of the form; NewObjectSpriteStruct.OnClick overwrites type, spawn-as and max
    /// uses whenever an image is picked. A max uses of 0 is displayed as Infinite.
    /// </summary>
    private string newObject_Type = "Weapon";
    private string newObject_SpawnAs = "Both";
    private int newObject_MaxUses;
    private string uploadWorkshop_PackName;
    /// <summary>
    /// Card of the chosen thumbnail, marked by a white Border, or null when no thumbnail cards
    /// exist. uploadWorkshop_ThumbnailFile holds that card's texture name, which is passed to
    /// Workshop.CreatePack.
    /// </summary>
    private Transform uploadWorkshop_ThumbnailFileTransform;
    private string uploadWorkshop_ThumbnailFile;
    /// <summary>
    /// One entry per card in the upload grid, in creation order; Click_UploadWorkshop_Upload
    /// collects the entries whose include flag is set.
    /// </summary>
    private List<UploadWorkshopObjectTransform> uploadWorkshopObjectTransformList;
    /// <summary>
    /// Kept so OnDestroy can remove the same delegate from Localization.onChangeLanguage, since the
    /// anonymous delegate built in Awake has no other reference.
    /// </summary>
    private MyUtils.DelVoid setTranslationTextDelegate;

    /// <summary>
    /// The containers are found first because the translation delegate, the menus and the grid
    /// setup all look things up through them.
    /// </summary>
    private void Awake() {
        instance = this;
        container_LoadedObjects = transform.Find("Container_LoadedObjects");
        container_NewObject = transform.Find("Container_NewObject");
        container_Instructions = transform.Find("Container_Instructions");
        container_UploadWorkshop = transform.Find("Container_UploadWorkshop");

        // Applies the current Localization font and upper-cased text to the screen's labels and
        // buttons; it runs once now and again on each language change. Field captions get a
        // trailing colon, and the thumbnail caption also gets the required size and format
        // appended.
        MyUtils.DelVoid SetTranslationText = delegate () {
            transform.Find("Label_Title").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("BtnNewObject").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("BtnInstructions").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("BtnUploadWorkshop").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("BtnBrowseWorkshop").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("BtnBack").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Container_NewObject").Find("Label_Sprite").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Container_NewObject").Find("Label_Name").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Container_NewObject").Find("Label_Type").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Container_NewObject").Find("Label_SpawnAs").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Container_NewObject").Find("Label_MaxUses").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Container_NewObject").Find("BtnCreate").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Container_NewObject").Find("BtnBack").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Container_LoadedObjects").Find("Label_Loaded").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Container_UploadWorkshop").Find("Label_PackName").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Container_UploadWorkshop").Find("Label_SelectObjects").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Container_UploadWorkshop").Find("Label_Thumbnail").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Container_UploadWorkshop").Find("BtnUpload").Find("Text").GetComponent<Text>().font = Localization.GetFont();
            transform.Find("Container_UploadWorkshop").Find("BtnBack").Find("Text").GetComponent<Text>().font = Localization.GetFont();

            transform.Find("Label_Title").GetComponent<Text>().text = Localization.GetString(Localization.Key.CustomObjects).ToUpper();
            transform.Find("BtnNewObject").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.NewObject).ToUpper();
            transform.Find("BtnInstructions").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Instructions).ToUpper();
            transform.Find("BtnUploadWorkshop").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.UploadWorkshop).ToUpper();
            transform.Find("BtnBrowseWorkshop").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.BrowseWorkshop).ToUpper();
            transform.Find("BtnBack").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Back).ToUpper();
            transform.Find("Container_NewObject").Find("Label_Sprite").GetComponent<Text>().text = Localization.GetString(Localization.Key.Sprite).ToUpper() + ":";
            transform.Find("Container_NewObject").Find("Label_Name").GetComponent<Text>().text = Localization.GetString(Localization.Key.Name).ToUpper() + ":";
            transform.Find("Container_NewObject").Find("Label_Type").GetComponent<Text>().text = Localization.GetString(Localization.Key.Type).ToUpper() + ":";
            transform.Find("Container_NewObject").Find("Label_SpawnAs").GetComponent<Text>().text = Localization.GetString(Localization.Key.SpawnAs).ToUpper() + ":";
            transform.Find("Container_NewObject").Find("Label_MaxUses").GetComponent<Text>().text = Localization.GetString(Localization.Key.MaxUses).ToUpper() + ":";
            transform.Find("Container_NewObject").Find("BtnCreate").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Create).ToUpper();
            transform.Find("Container_NewObject").Find("BtnBack").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Back).ToUpper();
            transform.Find("Container_LoadedObjects").Find("Label_Loaded").GetComponent<Text>().text = Localization.GetString(Localization.Key.LoadedObjects).ToUpper();
            transform.Find("Container_UploadWorkshop").Find("Label_PackName").GetComponent<Text>().text = Localization.GetString(Localization.Key.PackName).ToUpper() + ":";
            transform.Find("Container_UploadWorkshop").Find("Label_SelectObjects").GetComponent<Text>().text = Localization.GetString(Localization.Key.SelectObjectsToIncludeInPack).ToUpper();
            transform.Find("Container_UploadWorkshop").Find("Label_Thumbnail").GetComponent<Text>().text = Localization.GetString(Localization.Key.Thumbnail).ToUpper() + " (256x256 .JPG)";
            transform.Find("Container_UploadWorkshop").Find("BtnUpload").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Upload).ToUpper();
            transform.Find("Container_UploadWorkshop").Find("BtnBack").Find("Text").GetComponent<Text>().text = Localization.GetString(Localization.Key.Back).ToUpper();
        };
        SetTranslationText();
        Localization.onChangeLanguage += SetTranslationText;
        setTranslationTextDelegate = SetTranslationText;

        transform.Find("WorkshopLoc").GetComponent<Text>().text = Workshop.WORKSHOP_LOC;

        // Main buttons. Judging by the upIndex and downIndex arguments in the sprite loop below,
        // the four numbers after each index are the left, right, up and down neighbours, with -1
        // for none. Indices 0 to 3 form a vertical chain, and each has BtnBack (4) to its right;
        // BtnBack leads left to 0 and up to 1. The first delegate hides the button Background
        // (deselect), the second shows it (select), and the third is the click.
        cursorMenu = new CursorMenu();
        cursorMenu.AddCursorAction(0, -1, 4, -1, 1, SetBackgroundVisibility("BtnNewObject", false), SetBackgroundVisibility("BtnNewObject", true), () => Click_NewObject());
        cursorMenu.AddCursorAction(1, -1, 4, 0, 2, SetBackgroundVisibility("BtnInstructions", false), SetBackgroundVisibility("BtnInstructions", true), () => Click_Instructions());
        cursorMenu.AddCursorAction(2, -1, 4, 1, 3, SetBackgroundVisibility("BtnUploadWorkshop", false), SetBackgroundVisibility("BtnUploadWorkshop", true), () => Click_UploadWorkshop());
        cursorMenu.AddCursorAction(3, -1, 4, 2, -1, SetBackgroundVisibility("BtnBrowseWorkshop", false), SetBackgroundVisibility("BtnBrowseWorkshop", true), () => Click_BrowseWorkshop());
        cursorMenu.AddCursorAction(4, 0, -1, 1, -1, SetBackgroundVisibility("BtnBack", false), SetBackgroundVisibility("BtnBack", true), () => Click_Back());
        cursorMenu.SetupDirections();
        cursorMenu.SelectFirstAction();

        Workshop.MakeSureDefaultPreviewExists();

        SetupLoadedObjects();
        SetupUploadWorkshopLoadedObjects();

        // The sprite list is built before the menu because the menu indexes into it.
        SetupNewObjectSprites();
        newObjectCursorMenu = new CursorMenu();
        // With N images the actions are numbered 0..N-1 for the image cards, then N Name, N+1
        // Type, N+2 SpawnAs, N+3 MaxUses, N+4 Create and N+5 Back, linked left and right in that
        // order. Each image card's right neighbour is N. Example with N=3: cards 0-2 go right to
        // Name (3), and Back (8) goes left to Create (7). If no images are found, no action is
        // added.
        if (newObjectSpriteStructList.Count > 0) {
            // The selection is set to card 0 before its OnClick runs, because OnClick first resets
            // the Border of the previous selection, and that must be a real card rather than a
            // default struct with a null transform.
            newObject_NewObjectSpriteStructSelected = newObjectSpriteStructList[0];
            newObjectSpriteStructList[0].OnClick();
            for (int i = 0; i < newObjectSpriteStructList.Count; i++) {
                // The image cards form a vertical chain; the first has no up neighbour and the
                // last has no down neighbour.
                int upIndex = i - 1 >= 0 ? i - 1 : -1;
                int downIndex = i + 1 < newObjectSpriteStructList.Count ? i + 1 : -1;
                newObjectCursorMenu.AddCursorAction(
                        i, -1, newObjectSpriteStructList.Count, upIndex, downIndex,
                        newObjectSpriteStructList[i].OnDeselect, newObjectSpriteStructList[i].OnSelect, newObjectSpriteStructList[i].OnClick
                );
            }
            newObjectCursorMenu.AddCursorAction(newObjectSpriteStructList.Count + 0, 0, newObjectSpriteStructList.Count + 1, -1, -1, SetBackgroundVisibility(container_NewObject.Find("BtnName"), false), SetBackgroundVisibility(container_NewObject.Find("BtnName"), true), () => Click_NewObject_Name());
            newObjectCursorMenu.AddCursorAction(newObjectSpriteStructList.Count + 1, newObjectSpriteStructList.Count + 0, newObjectSpriteStructList.Count + 2, -1, -1, SetBackgroundVisibility(container_NewObject.Find("BtnType"), false), SetBackgroundVisibility(container_NewObject.Find("BtnType"), true), () => Click_NewObject_Type());
            newObjectCursorMenu.AddCursorAction(newObjectSpriteStructList.Count + 2, newObjectSpriteStructList.Count + 1, newObjectSpriteStructList.Count + 3, -1, -1, SetBackgroundVisibility(container_NewObject.Find("BtnSpawnAs"), false), SetBackgroundVisibility(container_NewObject.Find("BtnSpawnAs"), true), () => Click_NewObject_SpawnAs());
            // When selected, the max-uses entry shows both its Background and its Controls. It
            // takes two extra callbacks, the increase and decrease handlers, whose button icons
            // OnChangeInput sets to Menu_Select and Menu_Action_1.
            newObjectCursorMenu.AddCursorAction(newObjectSpriteStructList.Count + 3, newObjectSpriteStructList.Count + 2, newObjectSpriteStructList.Count + 4, -1, -1, delegate () {
                container_NewObject.Find("BtnMaxUses").Find("Background").gameObject.SetActive(false);
                container_NewObject.Find("BtnMaxUses").Find("Controls").gameObject.SetActive(false);
            }, delegate () {
                container_NewObject.Find("BtnMaxUses").Find("Background").gameObject.SetActive(true);
                container_NewObject.Find("BtnMaxUses").Find("Controls").gameObject.SetActive(true);
            }, () => Click_NewObject_MaxUses_Increase(), () => Click_NewObject_MaxUses_Decrease(), null);
            newObjectCursorMenu.AddCursorAction(newObjectSpriteStructList.Count + 4, newObjectSpriteStructList.Count + 3, newObjectSpriteStructList.Count + 5, -1, -1, SetBackgroundVisibility(container_NewObject.Find("BtnCreate"), false), SetBackgroundVisibility(container_NewObject.Find("BtnCreate"), true), () => Click_NewObject_Create());
            newObjectCursorMenu.AddCursorAction(newObjectSpriteStructList.Count + 5, newObjectSpriteStructList.Count + 4, -1, -1, -1, SetBackgroundVisibility(container_NewObject.Find("BtnBack"), false), SetBackgroundVisibility(container_NewObject.Find("BtnBack"), true), () => Click_BackToLoadedObjects());
        }
        newObjectCursorMenu.SetupDirections();
        newObjectCursorMenu.SelectFirstAction();

        // SetActiveSub reads the old activeSub first. Here that is the default LoadedObjects, so
        // the main menu is deselected and dimmed and then immediately restored.
        SetActiveSub(Sub.LoadedObjects);
    }

    /// <summary>
    /// Sets the two max-uses icons to the sprites InputHandler reports for the increase and
    /// decrease buttons under the current input.
    /// </summary>
    private void OnChangeInput() {
        container_NewObject.Find("BtnMaxUses").Find("Controls").Find("IncreaseImage").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Select);
        container_NewObject.Find("BtnMaxUses").Find("Controls").Find("DecreaseImage").GetComponent<Image>().sprite = InputHandler.GetSprite(InputHandler.ButtonAction.Menu_Action_1);
    }

    /// <summary>
    /// Subscribes to input changes and paints the icons once, so they are right before the first
    /// change event; OnDestroy removes the handler.
    /// </summary>
    private void Start () {
        InputHandler.onChangeInput += OnChangeInput;
        OnChangeInput();
	}

    /// <summary>
    /// Removes both handlers so the static events stop calling into this destroyed object.
    /// </summary>
    private void OnDestroy() {
        InputHandler.onChangeInput -= OnChangeInput;
        if (setTranslationTextDelegate != null) {
            Localization.onChangeLanguage -= setTranslationTextDelegate;
        }
    }

    /// <summary>
    /// Hides all four containers, runs the exit work for the old panel, then enters the new one.
    /// Only leaving LoadedObjects has exit work: it deselects the main cursor and dims the main
    /// buttons. Entering LoadedObjects reverses both and reselects the last main button.
    /// </summary>
    private void SetActiveSub(Sub sub) {
        container_LoadedObjects.gameObject.SetActive(false);
        container_NewObject.gameObject.SetActive(false);
        container_UploadWorkshop.gameObject.SetActive(false);
        container_Instructions.gameObject.SetActive(false);

        switch (activeSub) {
            case Sub.LoadedObjects:         cursorMenu.TriggerDeselectFunc();       SetMainButtonsAccessible(false);           break;
            case Sub.NewObject: break;
            case Sub.UploadWorkshop: break;
            case Sub.Instructions: break;
        }

        activeSub = sub;

        switch (activeSub) {
            case Sub.LoadedObjects:
                SetMainButtonsAccessible(true);
                container_LoadedObjects.gameObject.SetActive(true);
                cursorMenu.SelectPreviouslySelectedIndex();
                break;
            case Sub.NewObject:
                container_NewObject.gameObject.SetActive(true);
                newObjectCursorMenu.SelectFirstAction();
                // Entering the form resets it. The cursor goes to the first action, image 0 is
                // picked again (which resets type, spawn-as and max uses), and the name label gets
                // its placeholder. The name exists only in that label, so Create uses whatever
                // text the label shows.
                if (newObjectSpriteStructList.Count > 0) {
                    newObjectSpriteStructList[0].OnClick();
                    container_NewObject.Find("BtnName").Find("Text").GetComponent<Text>().text = "Object Name";
                }
                break;
            case Sub.UploadWorkshop:
                container_UploadWorkshop.gameObject.SetActive(true);
                uploadWorkshopCursorMenu.SelectFirstAction();
                // The pack name resets to a placeholder on each entry, while the thumbnail choice
                // carries over: its file name is read back from the card chosen last, or stays
                // "defaultPreview" when there are no thumbnail cards.
                uploadWorkshop_PackName = "Pack Name";
                uploadWorkshop_ThumbnailFile = "defaultPreview";
                if (uploadWorkshop_ThumbnailFileTransform != null) {
                    uploadWorkshop_ThumbnailFile = uploadWorkshop_ThumbnailFileTransform.Find("Sprite").GetComponent<RawImage>().texture.name;
                }
                container_UploadWorkshop.Find("BtnPackName").Find("Text").GetComponent<Text>().text = uploadWorkshop_PackName;
                break;
            case Sub.Instructions:
                container_Instructions.gameObject.SetActive(true);
                break;
        }
    }

    /// <summary>
    /// Rebuilds the display-only grid of all loaded objects in the order
    /// Workshop.GetAllList_SortDateModified returns them: five per row, 205 px apart across and 105
    /// px down. Example: the seventh entry (index 6) gets col 1, row 1 and is placed at (205,
    /// -105). An entry that is neither type still advances the column, which leaves an empty cell.
    /// </summary>
    private void SetupLoadedObjects() {
        int row = 0;
        int col = 0;
        int maxCol = 5;
        Transform container = container_LoadedObjects.Find("LoadedObjects_Mask").Find("Container");
        // Clearing first lets Refresh run this again without duplicating cards.
        MyUtils.DestroyChildren(container);

        List<Workshop_Base> workshopBaseList = Workshop.GetAllList_SortDateModified();
        foreach (Workshop_Base workshopBase in workshopBaseList) {
            if (workshopBase is Workshop_Knight) {
                CreateWorkshopSingle(workshopBase as Workshop_Knight, container, 205 * col, -105 * row);
            }
            if (workshopBase is Workshop_IndividualSprite) {
                CreateWorkshopSingle(workshopBase as Workshop_IndividualSprite, container, 205 * col, -105 * row);
            }

            col++;
            if (col >= maxCol) {
                col = 0;
                row++;
            }
        }
    }

    /// <summary>
    /// Builds the upload form's cursor menu in a fixed order: the pack-name button (index 0), one
    /// card per loaded object in a two-row grid, the Upload and Back buttons, then one card per
    /// thumbnail. Afterwards it links the grid, thumbnails and buttons by direction. Each call
    /// replaces both the menu and the include list, so earlier include choices are dropped.
    /// </summary>
    private void SetupUploadWorkshopLoadedObjects() {
        uploadWorkshopObjectTransformList = new List<UploadWorkshopObjectTransform>();
        uploadWorkshopCursorMenu = new CursorMenu();
        // Index 0 is fixed; grid cells in row 0 are pointed up to it further down.
        uploadWorkshopCursorMenu.AddCursorAction(0, -1, 1, -1, -1, SetBackgroundVisibility(container_UploadWorkshop, "BtnPackName", false), SetBackgroundVisibility(container_UploadWorkshop, "BtnPackName", true), () => Click_UploadWorkshop_Name());
        int row = 0;
        int col = 0;
        // Cells fill column by column: entry 0 goes to (col 0, row 0), entry 1 to (0, 1) at y
        // -105, and entry 2 to (1, 0) at x 205.
        int maxRow = 2;
        Transform container = container_UploadWorkshop.Find("LoadedObjects_Mask").Find("Container");
        MyUtils.DestroyChildren(container);
        CursorMenu.Single firstCursorMenuSingle = null;
        // Array width example: 7 objects give max(100, (7+1)/2+1) = 100 columns, and 250 objects
        // give max(100, 126) = 126.
        List<Workshop_Base> workshopBaseList = Workshop.GetAllList_SortDateModified();
        // This is indexed [col, row]. With two rows, the first dimension holds every column plus
        // one spare, and is at least 100.
        CursorMenu.Single[,] singleArray = new CursorMenu.Single[Mathf.Max(100, (workshopBaseList.Count + 1) / 2 + 1), 2];

        foreach (Workshop_Base workshopBase in workshopBaseList) {
            Transform singleTransform;
            // Any entry that is not a Workshop_Knight is drawn here as a
            // Workshop_IndividualSprite.
            if (workshopBase is Workshop_Knight) {
                singleTransform = CreateWorkshopSingle(workshopBase as Workshop_Knight, container, 205 * col, -105 * row);
            } else {
                singleTransform = CreateWorkshopSingle(workshopBase as Workshop_IndividualSprite, container, 205 * col, -105 * row);
            }

            UploadWorkshopObjectTransform uploadWorkshopObjectTransform = new UploadWorkshopObjectTransform(singleTransform, workshopBase);
            uploadWorkshopObjectTransformList.Add(uploadWorkshopObjectTransform);

            // tmpCol copies col for the closures below, because col is declared outside the loop
            // and keeps changing, so a closure over col would see its final value.
            int tmpCol = col;
            // This overload returns the new Single, whose index is used for the direction linking
            // below.
            singleArray[col, row] = uploadWorkshopCursorMenu.AddCursorAction(
                delegate () {
                    singleTransform.Find("Background").gameObject.SetActive(false);
                }, delegate () {
                    singleTransform.Find("Background").gameObject.SetActive(true);
                    // Selecting column 2 or later shifts the grid left by 205 px per column past
                    // 1; column 4 gives x = -205*2 = -410. Columns 0 and 1 reset it to 0.
                    if (tmpCol >= 2) {
                        container_UploadWorkshop.Find("LoadedObjects_Mask").Find("Container").GetComponent<RectTransform>().anchoredPosition = new Vector2(-205 * (tmpCol - 2), 0);
                    } else {
                        container_UploadWorkshop.Find("LoadedObjects_Mask").Find("Container").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
                    }
                }, delegate () {
                    // A click toggles whether the object goes into the pack; a white Border marks
                    // an included card and black an excluded one. Every entry starts out excluded.
                    uploadWorkshopObjectTransform.include = !uploadWorkshopObjectTransform.include;
                    singleTransform.Find("Border").GetComponent<Image>().color = uploadWorkshopObjectTransform.include ? new Color(1,1,1) : new Color(0, 0, 0);
                }
            );
            // Remembers the first cell in row 1, which is the second object's card; thumbnails
            // point up to it.
            if (row == 1 && firstCursorMenuSingle == null) {
                firstCursorMenuSingle = singleArray[col, row];
            }

            row++;
            if (row >= maxRow) {
                row = 0;
                col++;
            }
        }

        // Upload and Back are added after the grid, so their indices come after all grid cells;
        // the next two lines link them to each other vertically.
        CursorMenu.Single btnUploadSingle = uploadWorkshopCursorMenu.AddCursorAction(SetBackgroundVisibility(container_UploadWorkshop, "BtnUpload", false), SetBackgroundVisibility(container_UploadWorkshop, "BtnUpload", true), () => Click_UploadWorkshop_Upload());
        CursorMenu.Single btnBackLoadedSingle = uploadWorkshopCursorMenu.AddCursorAction(SetBackgroundVisibility(container_UploadWorkshop, "BtnBack", false), SetBackgroundVisibility(container_UploadWorkshop, "BtnBack", true), () => Click_BackToLoadedObjects());
        btnUploadSingle.downIndex = btnBackLoadedSingle.index;
        btnBackLoadedSingle.upIndex = btnUploadSingle.index;

        // One 105 px wide card per thumbnail texture, in a single row. The first card becomes the
        // choice, with a white Border and its texture name stored.
        List<Texture2D> textureList = Workshop.GetPossibleThumbnailsInWorkshopLoc();
        col = 0;
        CursorMenu.Single firstThumbnailCursorMenuSingle = null;
        // Reset so that the first thumbnail of this pass becomes the choice; a choice from an
        // earlier Refresh is dropped.
        uploadWorkshop_ThumbnailFileTransform = null;
        List<CursorMenu.Single> thumbnailCursorMenuList = new List<CursorMenu.Single>();
        container = container_UploadWorkshop.Find("Thumbnail_Mask").Find("Container");
        MyUtils.DestroyChildren(container);
        foreach (Texture2D texture in textureList) {
            Transform thumbnailTransform = CreateWorkshopSingleThumbnail(container, 105 * col, 0);
            thumbnailTransform.Find("Sprite").GetComponent<RawImage>().texture = texture;
            Texture2D tmpTexture = texture;
            if (uploadWorkshop_ThumbnailFileTransform == null) {
                uploadWorkshop_ThumbnailFileTransform = thumbnailTransform;
                uploadWorkshop_ThumbnailFile = tmpTexture.name;
                thumbnailTransform.Find("Border").GetComponent<Image>().color = new Color(1, 1, 1);
            }

            int tmpCol = col;
            CursorMenu.Single thumbnailCursorMenuSingle = uploadWorkshopCursorMenu.AddCursorAction(
                delegate () {
                    thumbnailTransform.Find("Background").gameObject.SetActive(false);
                }, delegate () {
                    thumbnailTransform.Find("Background").gameObject.SetActive(true);
                    // Scrolling starts at column 7; column 9 shifts the row by -105*2 = -210.
                    if (tmpCol >= 7) {
                        container_UploadWorkshop.Find("Thumbnail_Mask").Find("Container").GetComponent<RectTransform>().anchoredPosition = new Vector2(-105 * (tmpCol - 7), 0);
                    } else {
                        container_UploadWorkshop.Find("Thumbnail_Mask").Find("Container").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, 0);
                    }
                }, delegate () {
                    // The previous choice is non-null here, because the first card created became
                    // the choice. The white Border moves to this card and its texture name is
                    // stored for CreatePack.
                    uploadWorkshop_ThumbnailFileTransform.Find("Border").GetComponent<Image>().color = new Color(0, 0, 0);
                    uploadWorkshop_ThumbnailFileTransform = thumbnailTransform;
                    uploadWorkshop_ThumbnailFile = tmpTexture.name;
                    thumbnailTransform.Find("Border").GetComponent<Image>().color = new Color(1, 1, 1);
                }
            );
            thumbnailCursorMenuList.Add(thumbnailCursorMenuSingle);

            col++;
            // Each thumbnail leads down to Upload.
            thumbnailCursorMenuSingle.downIndex = btnUploadSingle.index;
            if (firstThumbnailCursorMenuSingle == null) {
                firstThumbnailCursorMenuSingle = thumbnailCursorMenuSingle;
            }
        }

        // Chains the thumbnails left and right, and when the grid has a second row, points each
        // one up to the first row-1 card. With a single thumbnail this loop does not run, so its
        // up link can come only from the grid pass below.
        for (int i = 0; i < thumbnailCursorMenuList.Count-1; i++) {
            thumbnailCursorMenuList[i].rightIndex = thumbnailCursorMenuList[i+1].index;
            thumbnailCursorMenuList[i+1].leftIndex = thumbnailCursorMenuList[i].index;
            if (firstCursorMenuSingle != null) {
                thumbnailCursorMenuList[i].upIndex = firstCursorMenuSingle.index;
                thumbnailCursorMenuList[i+1].upIndex = firstCursorMenuSingle.index;
            }
        }
        // Upload leads up to the first thumbnail.
        btnUploadSingle.upIndex = firstThumbnailCursorMenuSingle.index;


        // Visits every column but the last, which is the empty spare, so e+1 stays in range. Each
        // cell links right to its neighbour and down to the cell below, and row-0 cells also go up
        // to the pack-name button. A cell with nothing below it (row 1, or row 0 in a final column
        // holding one object) goes down to the first thumbnail, which takes that cell as its up
        // link if its upIndex is still -1. Example with 3 objects: (0,1) and (1,0) both lead down
        // to the first thumbnail.
        for (int e = 0; e < singleArray.GetLength(0)-1; e++) {
            for (int r = 0; r < singleArray.GetLength(1); r++) {
                CursorMenu.Single cursorMenuSingle = singleArray[e, r];
                CursorMenu.Single cursorMenuSingle_Right = singleArray[e+1, r];
                CursorMenu.Single cursorMenuSingle_Bottom = (r + 1 < singleArray.GetLength(1)) ? singleArray[e, r+1] : null;
                if (cursorMenuSingle != null) {
                    if (r == 0) {
                        cursorMenuSingle.upIndex = 0;
                    }
                    if (cursorMenuSingle_Right != null) {
                        cursorMenuSingle.rightIndex = cursorMenuSingle_Right.index;
                        cursorMenuSingle_Right.leftIndex = cursorMenuSingle.index;
                    }
                    if (cursorMenuSingle_Bottom != null) {
                        cursorMenuSingle.downIndex = cursorMenuSingle_Bottom.index;
                        cursorMenuSingle_Bottom.upIndex = cursorMenuSingle.index;
                    } else {
                        cursorMenuSingle.downIndex = firstThumbnailCursorMenuSingle.index;
                        if (firstThumbnailCursorMenuSingle.upIndex == -1) {
                            firstThumbnailCursorMenuSingle.upIndex = cursorMenuSingle.index;
                        }
                    }
                }
            }
        }

        // Directions are finalised only after all the manual links above are in place.
        uploadWorkshopCursorMenu.SetupDirections();
        uploadWorkshopCursorMenu.SelectFirstAction();
    }

    /// <summary>
    /// Creates one card per image file in the workshop location, in a single row 105 px apart, and
    /// stores each card with its FileSprite. Awake builds the new-object menu from this list, so
    /// its order fixes action indices 0..N-1.
    /// </summary>
    private void SetupNewObjectSprites() {
        newObjectSpriteStructList = new List<NewObjectSpriteStruct>();
        Transform container = container_NewObject.Find("Sprites_Mask").Find("Container");
        MyUtils.DestroyChildren(container);
        List<Workshop.FileSprite> fileSpriteList = Workshop.GetFileSpriteListInWorkshopLoc();

        int col = 0;
        foreach (var fileSprite in fileSpriteList) {
            newObjectSpriteStructList.Add(new NewObjectSpriteStruct(CreateWorkshopSingleSprite(fileSprite, container, 105 * col, 0), fileSprite));
            col++;
        }
    }

    /// <summary>
    /// Only the active panel's menu gets input. In both forms Menu_Back returns to the
    /// loaded-objects panel; on the main panel Menu_Back is not checked here. Instructions has no
    /// case, so nothing is updated then. While this object is inactive during a modal window, Unity
    /// does not call Update at all.
    /// </summary>
    private void Update() {
        switch (activeSub) {
            case Sub.LoadedObjects:     cursorMenu.Update();        break;
            case Sub.NewObject:
                newObjectCursorMenu.Update();
                if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
                    Click_BackToLoadedObjects();
                }
                break;
            case Sub.UploadWorkshop:
                uploadWorkshopCursorMenu.Update();
                if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
                    Click_BackToLoadedObjects();
                }
                break;
        }
	}

    private void Click_NewObject() {
        SetActiveSub(Sub.NewObject);
    }

    private void Click_BackToLoadedObjects() {
        SetActiveSub(Sub.LoadedObjects);
    }

    /// <summary>
    /// Opens the instructions page for the active language in the Steam overlay. Languages without
    /// their own case fall through to the English page, and both Portuguese variants share one
    /// page.
    /// </summary>
    private void Click_Instructions() {
        switch (Localization.activeLanguage) {
            default:
            case Localization.Language.English: SteamFriends.ActivateGameOverlayToWebPage("http://steamcommunity.com/sharedfiles/filedetails/?id=924674634"); break;
            case Localization.Language.French: SteamFriends.ActivateGameOverlayToWebPage("http://steamcommunity.com/sharedfiles/filedetails/?id=928622210"); break;
            case Localization.Language.Italian: SteamFriends.ActivateGameOverlayToWebPage("http://steamcommunity.com/sharedfiles/filedetails/?id=928620718"); break;
            case Localization.Language.German: SteamFriends.ActivateGameOverlayToWebPage("http://steamcommunity.com/sharedfiles/filedetails/?id=928625013"); break;
            case Localization.Language.Spanish: SteamFriends.ActivateGameOverlayToWebPage("http://steamcommunity.com/sharedfiles/filedetails/?id=928623515"); break;
            case Localization.Language.Polish: SteamFriends.ActivateGameOverlayToWebPage("http://steamcommunity.com/sharedfiles/filedetails/?id=928618402"); break;
            case Localization.Language.Portuguese_Brazil: SteamFriends.ActivateGameOverlayToWebPage("http://steamcommunity.com/sharedfiles/filedetails/?id=928611778"); break;
            case Localization.Language.Portuguese: SteamFriends.ActivateGameOverlayToWebPage("http://steamcommunity.com/sharedfiles/filedetails/?id=928611778"); break;
        }
    }

    private void Click_UploadWorkshop() {
        SetActiveSub(Sub.UploadWorkshop);
    }

    /// <summary>
    /// Opens a fixed workshop page in the Steam overlay.
    /// </summary>
    private void Click_BrowseWorkshop() {
        SteamFriends.ActivateGameOverlayToWebPage("http://steamcommunity.com/app/597150/workshop/");
    }

    private void Click_Back() {
        Loader.Load("MainMenu");
    }

    /// <summary>
    /// Hides this screen while the on-screen keyboard is open. The entered text goes straight into
    /// the name label, which is where Create reads the name from.
    /// </summary>
    private void Click_NewObject_Name() {
        gameObject.SetActive(false);
        Window_GamepadKeyboard.Show(Localization.GetString(Localization.Key.ObjectName).ToUpper(), string.Empty, delegate (string str) {
            gameObject.SetActive(true);
            container_NewObject.Find("BtnName").Find("Text").GetComponent<Text>().text = str;
        }, 30, false, false, true, false);
    }

    /// <summary>
    /// Offers only the types that the selected image allows, as listed by GetPossibleObjectType; if
    /// the first entry is Unknown, the only choice is Weapon. Each choice passes the enum name (for
    /// example "Helmet") to SetNewObjectType, whose cases use the same names. The screen is hidden
    /// before the window opens, and each choice shows it again.
    /// </summary>
    private void Click_NewObject_Type() {
        List<Window_MultipleChoice.Choice> choiceList = new List<Window_MultipleChoice.Choice>();
        Workshop.ObjectType[] possibleTypeArray = newObject_NewObjectSpriteStructSelected.fileSprite.GetPossibleObjectType();
        if (possibleTypeArray[0] == Workshop.ObjectType.Unknown) {
            choiceList.Add(new Window_MultipleChoice.Choice(Localization.GetString(Localization.Key.Weapon), delegate () {
                gameObject.SetActive(true);
                SetNewObjectType("Weapon");
            }));
        } else {
            foreach (var objectType in possibleTypeArray) {
                // Weapon text is the fallback for any type without a case below.
                string desc = Localization.GetString(Localization.Key.Weapon);
                switch(objectType) {
                    case Workshop.ObjectType.Weapon: desc = Localization.GetString(Localization.Key.Weapon); break;
                    case Workshop.ObjectType.Secondary: desc = Localization.GetString(Localization.Key.Secondary); break;
                    case Workshop.ObjectType.Helmet: desc = Localization.GetString(Localization.Key.Helmet); break;
                    case Workshop.ObjectType.Armor: desc = Localization.GetString(Localization.Key.Armor); break;
                    case Workshop.ObjectType.Knight: desc = Localization.GetString(Localization.Key.Knights); break;
                }
                choiceList.Add(new Window_MultipleChoice.Choice(desc, delegate () {
                    gameObject.SetActive(true);
                    SetNewObjectType(""+objectType);
                }));
            }
        }
        gameObject.SetActive(false);
        Window_MultipleChoice.Show(Localization.GetString(Localization.Key.ObjectType).ToUpper(), choiceList.ToArray());
    }

    /// <summary>
    /// Three fixed choices. The stored string is what Workshop.CreateObject later receives as
    /// spawn-as.
    /// </summary>
    private void Click_NewObject_SpawnAs() {
        List<Window_MultipleChoice.Choice> choiceList = new List<Window_MultipleChoice.Choice>();
        choiceList.Add(new Window_MultipleChoice.Choice(Localization.GetString(Localization.Key.Both), delegate () {
            gameObject.SetActive(true);
            SetNewObjectSpawnAs("Both");
        }));
        choiceList.Add(new Window_MultipleChoice.Choice(Localization.GetString(Localization.Key.Friendly), delegate () {
            gameObject.SetActive(true);
            SetNewObjectSpawnAs("Friendly");
        }));
        choiceList.Add(new Window_MultipleChoice.Choice(Localization.GetString(Localization.Key.Enemy), delegate () {
            gameObject.SetActive(true);
            SetNewObjectSpawnAs("Enemy");
        }));
        gameObject.SetActive(false);
        Window_MultipleChoice.Show(Localization.GetString(Localization.Key.SpawnAs).ToUpper(), choiceList.ToArray());
    }

    /// <summary>
    /// There is no upper bound. Since 0 is shown as Infinite, increasing from Infinite gives 1.
    /// </summary>
    private void Click_NewObject_MaxUses_Increase() {
        newObject_MaxUses++;
        container_NewObject.Find("BtnMaxUses").Find("Text").GetComponent<Text>().text = newObject_MaxUses == 0 ? Localization.GetString(Localization.Key.Infinite).ToUpper() : "" + newObject_MaxUses;
    }

    /// <summary>
    /// Clamps at 0 (Infinite): decreasing from 1 gives Infinite, and decreasing again stays there.
    /// </summary>
    private void Click_NewObject_MaxUses_Decrease() {
        newObject_MaxUses--;
        if (newObject_MaxUses < 0) {
            newObject_MaxUses = 0;
        }
        container_NewObject.Find("BtnMaxUses").Find("Text").GetComponent<Text>().text = newObject_MaxUses == 0 ? Localization.GetString(Localization.Key.Infinite).ToUpper() : "" + newObject_MaxUses;
    }

    /// <summary>
    /// Called when an image is picked: Knight images start at 1 and all others at 0 (Infinite).
    /// Negative input is raised to 0.
    /// </summary>
    private void SetNewObjectMaxUses(int max) {
        newObject_MaxUses = max;
        if (newObject_MaxUses < 0) {
            newObject_MaxUses = 0;
        }
        container_NewObject.Find("BtnMaxUses").Find("Text").GetComponent<Text>().text = newObject_MaxUses == 0 ? Localization.GetString(Localization.Key.Infinite).ToUpper() : "" + newObject_MaxUses;
    }

    /// <summary>
    /// A string without a case is stored as given but labelled Both through the default case.
    /// </summary>
    private void SetNewObjectSpawnAs(string spawnAs) {
        newObject_SpawnAs = spawnAs;
        string desc;
        switch (newObject_SpawnAs) {
            default:
            case "Both":    desc = Localization.GetString(Localization.Key.Both);       break;
            case "Friendly":desc = Localization.GetString(Localization.Key.Friendly);   break;
            case "Enemy":   desc = Localization.GetString(Localization.Key.Enemy);      break;
        }
        container_NewObject.Find("BtnSpawnAs").Find("Text").GetComponent<Text>().text = desc;
    }

    /// <summary>
    /// A string without a case is stored unchanged but labelled Weapon. The Knight case uses the
    /// Knights text key.
    /// </summary>
    private void SetNewObjectType(string newType) {
        newObject_Type = newType;
        string desc;
        switch (newObject_Type) {
            default:
            case "Weapon":  desc = Localization.GetString(Localization.Key.Weapon);     break;
            case "Secondary":desc = Localization.GetString(Localization.Key.Secondary); break;
            case "Helmet":  desc = Localization.GetString(Localization.Key.Helmet);     break;
            case "Armor":   desc = Localization.GetString(Localization.Key.Armor);      break;
            case "Knight":  desc = Localization.GetString(Localization.Key.Knights);    break;
        }
        container_NewObject.Find("BtnType").Find("Text").GetComponent<Text>().text = desc;
    }

    /// <summary>
    /// Trims the label text and rejects an empty name with a dialog. Otherwise it writes the object
    /// from the selected image and the form values, reloads all workshop data, and loads the scene
    /// named Workshop through Loader.
    /// </summary>
    private void Click_NewObject_Create() {
        string objectName = container_NewObject.Find("BtnName").Find("Text").GetComponent<Text>().text;
        objectName = objectName.Trim();
        if (objectName == string.Empty) {
            gameObject.SetActive(false);
            Window_InfoDialog.Show(Localization.GetString(Localization.Key.NameCannotBeEmpty), delegate() {
                gameObject.SetActive(true);
            });
        } else {
            Workshop.CreateObject(newObject_NewObjectSpriteStructSelected.fileSprite, objectName, newObject_Type, newObject_SpawnAs, newObject_MaxUses);
            Workshop.LoadAll(false);
            Loader.Load("Workshop");
        }
    }

    /// <summary>
    /// Stores the typed text as the pack name and displays it; trimming happens only at upload.
    /// </summary>
    private void Click_UploadWorkshop_Name() {
        gameObject.SetActive(false);
        Window_GamepadKeyboard.Show(Localization.GetString(Localization.Key.PackName), string.Empty, delegate (string str) {
            gameObject.SetActive(true);
            uploadWorkshop_PackName = str;
            container_UploadWorkshop.Find("BtnPackName").Find("Text").GetComponent<Text>().text = uploadWorkshop_PackName;
        }, 30, false, false, true, false);
    }

    private void Click_UploadWorkshop_Description() {
        gameObject.SetActive(false);
        Window_GamepadKeyboard.Show("Pack Description", string.Empty, delegate (string str) {
            gameObject.SetActive(true);
            container_UploadWorkshop.Find("BtnDescription").Find("Text").GetComponent<Text>().text = str;
        }, 15, false, false, true, false);
    }

    /// <summary>
    /// Checks first that at least one object is included, then that the trimmed pack name is not
    /// empty; a failed check shows a dialog that restores this screen. Otherwise it creates the
    /// pack folder, shows progress messages and starts the upload, and the screen stays hidden
    /// until a callback runs.
    /// </summary>
    private void Click_UploadWorkshop_Upload() {
        List<Workshop_Base> includeList = new List<Workshop_Base>();
        foreach (UploadWorkshopObjectTransform uploadWorkshopObjectTransform in uploadWorkshopObjectTransformList) {
			if (uploadWorkshopObjectTransform.include) {
				includeList.Add(uploadWorkshopObjectTransform.workshopBase);
			}
		}
		if (includeList.Count == 0) {
            gameObject.SetActive(false);
            Window_InfoDialog.Show(Localization.GetString(Localization.Key.MustSelectOneObject), delegate () {
                gameObject.SetActive(true);
            });
        } else {
            uploadWorkshop_PackName = uploadWorkshop_PackName.Trim();
            if (uploadWorkshop_PackName == string.Empty) {
                gameObject.SetActive(false);
                Window_InfoDialog.Show(Localization.GetString(Localization.Key.NameCannotBeEmpty), delegate () {
                    gameObject.SetActive(true);
                });
            } else {
                gameObject.SetActive(false);
				WorkshopScene_WorkshopResult.Show(string.Empty);
				WorkshopScene_WorkshopResult.AddMessage(Localization.GetString(Localization.Key.CreatingWorkshopPack));
				Debug.Log("Creating workshop pack...");
				// CreatePack returns the pack folder path, which is shown in the progress log and
				// then handed to the upload.
				string ugcPackFolderPath = Workshop.CreatePack(includeList, uploadWorkshop_PackName, uploadWorkshop_ThumbnailFile);
				WorkshopScene_WorkshopResult.AddMessage(Localization.GetString(Localization.Key.WorkshopPackCreated) + " " + ugcPackFolderPath);
				WorkshopScene_WorkshopResult.AddMessage(Localization.GetString(Localization.Key.UploadingToWorkshop));
				// On success the progress window closes, a dialog opens whose confirm loads the
				// Workshop scene, and the workshop item with the returned id is shown. On failure
				// the message is appended to the dialog text, and closing the dialog brings this
				// screen back with the form unchanged for another try.
				Workshop.Try_Upload_Workshop_Pack(ugcPackFolderPath, uploadWorkshop_PackName, delegate (string workshopId) {
					WorkshopScene_WorkshopResult.Hide();
					Debug.Log("Workshop upload success!");
					Window_InfoDialog.Show(Localization.GetString(Localization.Key.SuccessfullyUploadedToWorkshop), delegate () {
						Loader.Load("Workshop");
					});
					SteamManager.ShowWorkshop(workshopId);
				}, delegate (string failMessage) {
					WorkshopScene_WorkshopResult.Hide();
					Debug.Log("Workshop upload Failed: " + failMessage);
					Window_InfoDialog.Show(Localization.GetString(Localization.Key.FailedToUploadPackToWorkshop) + "\n" + failMessage, delegate () {
						gameObject.SetActive(true);
					});
				});
			}
        }
    }

    /// <summary>
    /// Each overload returns a closure for CursorMenu, and the Find runs each time the closure is
    /// called rather than when it is built. This overload looks up a named child of parent.
    /// </summary>
    private MyUtils.DelVoid SetBackgroundVisibility(Transform parent, string transformName, bool visibility) {
        return delegate () {
            parent.Find(transformName).Find("Background").gameObject.SetActive(visibility);
        };
    }

    /// <summary>
    /// Looks up the named child on this scene's own transform; used for the main buttons.
    /// </summary>
    private MyUtils.DelVoid SetBackgroundVisibility(string transformName, bool visibility) {
        return delegate () {
            transform.Find(transformName).Find("Background").gameObject.SetActive(visibility);
        };
    }

    /// <summary>
    /// Takes a transform that was already found and looks up its Background child on each call.
    /// </summary>
    private MyUtils.DelVoid SetBackgroundVisibility(Transform backgroundParent, bool visibility) {
        return delegate () {
            backgroundParent.Find("Background").gameObject.SetActive(visibility);
        };
    }

    /// <summary>
    /// Full white text when true, 30% alpha when false. SetActiveSub dims the main buttons while a
    /// sub-panel is open and restores them on returning to LoadedObjects.
    /// </summary>
    private void SetMainButtonsAccessible(bool set) {
        transform.Find("BtnNewObject").Find("Text").GetComponent<Text>().color = set ? new Color(1,1,1,1.0f) : new Color(1,1,1,0.3f);
        transform.Find("BtnInstructions").Find("Text").GetComponent<Text>().color = set ? new Color(1,1,1,1.0f) : new Color(1,1,1,0.3f);
        transform.Find("BtnUploadWorkshop").Find("Text").GetComponent<Text>().color = set ? new Color(1,1,1,1.0f) : new Color(1,1,1,0.3f);
        transform.Find("BtnBrowseWorkshop").Find("Text").GetComponent<Text>().color = set ? new Color(1,1,1,1.0f) : new Color(1,1,1,0.3f);
        transform.Find("BtnBack").Find("Text").GetComponent<Text>().color = set ? new Color(1,1,1,1.0f) : new Color(1,1,1,0.3f);
    }

    /// <summary>
    /// Card for a knight: its name, a fixed "Knight" type text that is not localised, and its full
    /// texture.
    /// </summary>
    private Transform CreateWorkshopSingle(Workshop_Knight workshopKnight, Transform container, float positionX, float positionY) {
        Transform workshopSingleTransform = CreateWorkshopSingle(container, positionX, positionY);
        workshopSingleTransform.Find("Name").GetComponent<Text>().text = workshopKnight.knightName;
        workshopSingleTransform.Find("Type").GetComponent<Text>().text = "Knight";
        workshopSingleTransform.Find("Sprite").GetComponent<RawImage>().texture = workshopKnight.texture;
        return workshopSingleTransform;
    }

    /// <summary>
    /// Card for a single image. The type is shown through Localization, with Weapon text for types
    /// that have no case, and the picture is the image's thumbnail texture.
    /// </summary>
    private Transform CreateWorkshopSingle(Workshop_IndividualSprite workshopIndividualSprite, Transform container, float positionX, float positionY) {
        Transform workshopSingleTransform = CreateWorkshopSingle(container, positionX, positionY);
        workshopSingleTransform.Find("Name").GetComponent<Text>().text = ""+workshopIndividualSprite.spriteName;
        string desc = Localization.GetString(Localization.Key.Weapon);
        switch (workshopIndividualSprite.type) {
            case Workshop_IndividualSprite.Type.Weapon: desc = Localization.GetString(Localization.Key.Weapon); break;
            case Workshop_IndividualSprite.Type.Secondary: desc = Localization.GetString(Localization.Key.Secondary); break;
            case Workshop_IndividualSprite.Type.Helmet: desc = Localization.GetString(Localization.Key.Helmet); break;
            case Workshop_IndividualSprite.Type.Armor: desc = Localization.GetString(Localization.Key.Armor); break;
        }
        workshopSingleTransform.Find("Type").GetComponent<Text>().text = desc;
        workshopSingleTransform.Find("Sprite").GetComponent<RawImage>().texture = workshopIndividualSprite.GetTextureThumbnail();
        return workshopSingleTransform;
    }

    /// <summary>
    /// Clones the card prefab under container. SetParent with false keeps the prefab's local
    /// layout, and anchoredPosition places the card at its grid offset.
    /// </summary>
    private Transform CreateWorkshopSingle(Transform container, float positionX, float positionY) {
        Transform workshopSingleTransform = Instantiate(pfWorkshop_Single);
        workshopSingleTransform.SetParent(container, false);
        workshopSingleTransform.GetComponent<RectTransform>().anchoredPosition = new Vector2(positionX, positionY);

        return workshopSingleTransform;
    }

    /// <summary>
    /// Card for an image file in the new-object list, showing its thumbnail and file name.
    /// </summary>
    private Transform CreateWorkshopSingleSprite(Workshop.FileSprite fileSprite, Transform container, float positionX, float positionY) {
        Transform workshopSingleTransform = Instantiate(pfWorkshop_SingleSprite);
        workshopSingleTransform.SetParent(container, false);
        workshopSingleTransform.GetComponent<RectTransform>().anchoredPosition = new Vector2(positionX, positionY);

        workshopSingleTransform.Find("Sprite").GetComponent<RawImage>().texture = fileSprite.GetTextureThumbnail();
        workshopSingleTransform.Find("Name").GetComponent<Text>().text = fileSprite.fileName;

        return workshopSingleTransform;
    }

    private Transform CreateWorkshopSingleSprite(Transform container, float positionX, float positionY) {
        Transform workshopSingleTransform = Instantiate(pfWorkshop_SingleSprite);
        workshopSingleTransform.SetParent(container, false);
        workshopSingleTransform.GetComponent<RectTransform>().anchoredPosition = new Vector2(positionX, positionY);

        return workshopSingleTransform;
    }

    /// <summary>
    /// Thumbnail card; the caller sets its texture.
    /// </summary>
    private Transform CreateWorkshopSingleThumbnail(Transform container, float positionX, float positionY) {
        Transform workshopSingleTransform = Instantiate(pfWorkshop_SingleThumbnail);
        workshopSingleTransform.SetParent(container, false);
        workshopSingleTransform.GetComponent<RectTransform>().anchoredPosition = new Vector2(positionX, positionY);

        return workshopSingleTransform;
    }

    /// <summary>
    /// Rebuilds the two object grids, including the upload menu; the main menu and the new-object
    /// image list are left as they are.
    /// </summary>
    private void Refresh_Instance() {
        Debug.Log("Refreshing WorkshopScene...");
        SetupLoadedObjects();
        SetupUploadWorkshopLoadedObjects();
    }

    /// <summary>
    /// Static entry point for other code; does nothing when no WorkshopScene has woken.
    /// </summary>
    public static void Refresh() {
        if (instance != null) {
            instance.Refresh_Instance();
        }
    }

    /// <summary>
    /// Pairs an upload-grid card with its object and with the include flag that a click on the card
    /// toggles.
    /// </summary>
    private class UploadWorkshopObjectTransform {
        public Transform transform;
        public Workshop_Base workshopBase;
        public bool include;
        public UploadWorkshopObjectTransform(Transform transform, Workshop_Base workshopBase) {
            this.transform = transform;
            this.workshopBase = workshopBase;
            this.include = false;
        }
    }

    /// <summary>
    /// Image card in the new-object list together with its source file. Its three methods are
    /// handed to the cursor menu as the select, deselect and click callbacks.
    /// </summary>
    private struct NewObjectSpriteStruct {
        public Transform transform;
        public Workshop.FileSprite fileSprite;

        public NewObjectSpriteStruct(Transform transform, Workshop.FileSprite fileSprite) {
            this.transform = transform;
            this.fileSprite = fileSprite;
        }

        public void OnSelect() {
            transform.Find("Background").gameObject.SetActive(true);
        }

        public void OnDeselect() {
            transform.Find("Background").gameObject.SetActive(false);
        }

        /// <summary>
        /// Moves the white Border from the previously selected card to this one, then resets type,
        /// spawn-as and max uses from the image's possible types. Example: an image whose first
        /// possible type is Knight gets type "Knight", spawn-as Both and max uses 1.
        /// </summary>
        public void OnClick() {
            instance.newObject_NewObjectSpriteStructSelected.transform.Find("Border").GetComponent<Image>().color = new Color(0, 0, 0);
            instance.newObject_NewObjectSpriteStructSelected = this;
            instance.newObject_NewObjectSpriteStructSelected.transform.Find("Border").GetComponent<Image>().color = new Color(1, 1, 1);

            Workshop.ObjectType[] possibleTypeArray = fileSprite.GetPossibleObjectType();
            // An Unknown first type falls back to Weapon; otherwise the enum name becomes the type
            // string.
            if (possibleTypeArray[0] == Workshop.ObjectType.Unknown) {
                instance.SetNewObjectType("Weapon");
            } else {
                instance.SetNewObjectType(""+possibleTypeArray[0]);
            }
            instance.SetNewObjectSpawnAs("Both");
            if (possibleTypeArray[0] == Workshop.ObjectType.Knight) {
                instance.SetNewObjectMaxUses(1);
            } else {
                instance.SetNewObjectMaxUses(0);
            }
        }
    }

}
