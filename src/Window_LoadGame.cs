/*
 * Lists save files for loading in the main menu. The list is rebuilt from Save_Load_Handler,
 * capped at 400 rows spaced 30 units apart, and chained top to bottom in a CursorMenu. Selecting a
 * row highlights it and scrolls the container so the row stays in view. Confirming sets the
 * overmap load flags, loads the file and switches to the Overmap scene. The back button returns to
 * the Play window.
 */
using UnityEngine;
using UnityEngine.UI;

    /// <summary>
    /// The window that is shown when the load game button is pressed
    /// </summary>
    public class Window_LoadGame : MonoBehaviour, IMainMenuWindow {

    private static Window_LoadGame instance;

    /// <summary>
    /// The Transform component of the object we want the load window ot have
    /// </summary>
    public Transform pfWindow_LoadGame_Item;

    private CursorMenu cursorMenu;

    private Transform loadItemSelected;

    private void Awake() {
        instance = this;

        GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

        // Building the list in Awake creates cursorMenu before the first Update uses it.
        SetupLoadFiles();
    }

    private void Update()
    {
        cursorMenu.Update();
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)){
            MainMenuHandler.ActiveWindow_Static(MainMenuHandler.WindowType.Play);
        }
    }

    public static void SetupLoadFiles_Static() {
        if (instance != null) {
            instance.SetupLoadFiles();
        }
    }

    private void SetupLoadFiles() {
        Transform container = transform.Find("Mask").Find("Container");
        // Each rebuild clears the old rows and starts a fresh CursorMenu, so stale actions are not
        // kept.
        MyUtils.DestroyChildren(container);

        cursorMenu = new CursorMenu();

        string[] fileNames = Save_Load_Handler.GetLoadFileList();
        for (int i = 0; i < fileNames.Length; i++) {
            if (i >= 400) { // Set hard limit to 400
                break;
            }

            Transform loadItem = Instantiate(pfWindow_LoadGame_Item);
            loadItem.SetParent(container, false);
            // Row i sits 30 units below the previous one: row 3 is at y = -90.
            Vector2 controllsPosition = new Vector2(0, -30 * i);
            ((RectTransform)loadItem).anchoredPosition = controllsPosition;
            
            string fileName = fileNames[i];
            loadItem.Find("Text").GetComponent<Text>().text = fileName;

            // The first row has no upward link, and the last file has no downward link.
            int cursorUp = i - 1;
            if (cursorUp < 0)
            {
                cursorUp = -1;
            }

            int cursorDown = i + 1;
            if (cursorDown >= fileNames.Length)
            {
                cursorDown = -1;
            }

            Transform tmpLoadItem = loadItem;

            // The first callback hides the row's highlight. The second records the row, shows its
            // highlight and scrolls to it. The third loads that file.
            cursorMenu.AddCursorAction(i, cursorUp, cursorDown, -1, -1,
                SetBackgroundVisibility(loadItem, false),
                () => {
                    loadItemSelected = tmpLoadItem;
                    tmpLoadItem.Find("Background").gameObject.SetActive(true);
                    HandleScrolling(tmpLoadItem);
                },
                () => {
                    Load(fileName);
                });

        }

        cursorMenu.SetupDirections();
        cursorMenu.SelectFirstAction();
    }

    private void HandleScrolling(Transform loadItem) {
        // These thresholds are compared against world positions. A row at y -30 moves the
        // container down 16 so the row lands at -46, and a row at -100 moves it up 15 to -85.
        float upperThreshold = -46f;
        float lowerThreshold = -85f;

        Transform container = transform.Find("Mask").Find("Container");
        if (loadItem.position.y > upperThreshold) {
            float offset = upperThreshold - loadItem.position.y;
            Vector3 newPosition = container.position;
            newPosition.y = newPosition.y + offset;
            container.position = newPosition;
        }
        else if (loadItem.position.y < lowerThreshold) {
            float offset = lowerThreshold - loadItem.position.y;
            Vector3 newPosition = container.position;
            newPosition.y = newPosition.y + offset;
            container.position = newPosition;
        }
    }

    private MyUtils.DelVoid SetBackgroundVisibility(Transform transform, bool visibility){
        return () => {
            transform.Find("Background").gameObject.SetActive(visibility);
        };
    }

    private void Load(string fileName)
    {
        // The flags are set and Overmap init is reset before the save is read, and the scene
        // switch comes last.
        GameState.autosave = false;
        OvermapSceneHandler.load = true;
        OvermapSceneHandler.newGame = false;
        Overmap.ResetInit();
        Save_Load_Handler.Load(fileName);
        Loader.Load("Overmap");
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }
    
    public void Hide(){
        gameObject.SetActive(false);
    }

}
