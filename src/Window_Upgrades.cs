/*
 * Drives an upgrade menu navigated with the left stick. A cursor moves over a graph of
 * CursorAction nodes, and each node holds its position, a button callback, a cost callback and
 * links to its four neighbours. Update reads the stick, moves the cursor one node per push and
 * hides the window on Menu_Back; each move places the cursor at the node's position and shows that
 * node's current cost. SetupCapturePoints rebuilds one row per CapturePoint from a prefab. The
 * window registers itself as the static instance in Awake and starts hidden, and the static Show,
 * Hide and ToggleShow calls act on that instance.
 */
using UnityEngine;
using UnityEngine.UI;
using myNameSpace;


public class Window_Upgrades : MonoBehaviour {

    public static Window_Upgrades instance;


    private enum Dir {
        Left,
        Right,
        Up,
        Down,
    }

    /// <summary>
    /// A node in the cursor graph; a link left null marks a direction in which the cursor cannot
    /// leave this node.
    /// </summary>
    private class CursorAction {
        public CursorAction left, right, up, down;
        public Vector3 position;
        public MyUtils.DelVoid buttonFunc;
        public MyUtils.DelInt getCostFunc;
        public CursorAction(Vector3 position, MyUtils.DelVoid buttonFunc, MyUtils.DelInt getCostFunc) {
            this.position = position;
            this.buttonFunc = buttonFunc;
            this.getCostFunc = getCostFunc;
        }
        /// <summary>
        /// Wraps a fixed cost in a delegate, so selection code can call getCostFunc whichever
        /// constructor built the node.
        /// </summary>
        public CursorAction(Vector3 position, MyUtils.DelVoid buttonFunc, int staticCost) {
            this.position = position;
            this.buttonFunc = buttonFunc;
            this.getCostFunc = delegate () {
                return staticCost;
            };
        }
    }

    public Transform pfWindow_Upgrades_CapturePoint;

    private CursorAction cursorAction;
    private Transform cursor;
    /// <summary>
    /// Movement lock: every MoveCursor call sets it, and it clears only once the stick is back at
    /// rest, so holding the stick moves the cursor a single step.
    /// </summary>
    private bool ignoreNextMovement;
    private CursorAction lastSquadCursorAction;


    private void Awake() {
        instance = this;
        this.transform.localPosition = Vector3.zero;

        // Cached once here; SelectCursorAction and UpdateCost both use it.
        cursor = transform.Find("Cursor");


        Hide_Instance();
    }

    private void Event_Callback(Event_Trigger trigger, object obj) {
        switch (trigger) {
        default:
        break;
        case Event_Trigger.First_Tick:
        // First_Tick refreshes both visuals and resources; ResourcesChanged refreshes only
        // resources, and other triggers are ignored.
        RefreshVisuals();
        UpdateResources();
        break;
        case Event_Trigger.ResourcesChanged:
        UpdateResources();
        break;
        }
    }

    private void SetupCapturePoints() {
        int i = 0;
        Transform capturePointTemplate = transform.Find("CapturePoints");
        MyUtils.DestroyChildren(capturePointTemplate);
        foreach (CapturePoint capturePoint in CapturePoint.instanceList) {
            Transform itemTransform = Instantiate(pfWindow_Upgrades_CapturePoint);
            itemTransform.name = "CapturePoint_" + i;
            itemTransform.SetParent(capturePointTemplate, false);
            // Each row sits 70 units below the previous one; for example, the third row (i = 2) is
            // placed at y = -140.
            itemTransform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -70 * i);
            
            itemTransform.Find("Name").GetComponent<Text>().text = "Capture Point " + capturePoint.Name;

            i++;
        }
    }

    private void UpdateResources() {
    }

    private void Update() {
        Vector3 dir = Vector3.zero;
        dir.x = Input.GetAxis("LeftJoystickHorizontal");
        dir.y = Input.GetAxis("LeftJoystickVertical");


        if (ignoreNextMovement) {
            // Vector3 == compares approximately, so the stick must come back to within a tiny
            // distance of the centre before the lock lifts.
            if (dir == Vector3.zero) {
                ignoreNextMovement = false;
            }
        } else {
            // The four checks are independent: a diagonal beyond 0.5 on both axes moves the cursor
            // twice in one frame, for example left and then up, because the lock is only read
            // before the checks.
            if (dir.x < -.5f) MoveCursor(Dir.Left);
            if (dir.x > .5f) MoveCursor(Dir.Right);
            if (dir.y < -.5f) MoveCursor(Dir.Down);
            if (dir.y > .5f) MoveCursor(Dir.Up);
        }

        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Select)) {
        }
        // Menu_Back closes the window; Update does not run while the object is inactive, so input
        // is read only while the window is shown.
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Back)) {
            Hide_Instance();
        }
    }

    private void Show_Instance() {
        this.gameObject.SetActive(true);
        RefreshVisuals();
    }

    private void RefreshVisuals() {
    }

    private void UpdateCost(int cost) {
        cursor.Find("Cost").GetComponent<Text>().text = "" + cost;
    }

    private void SelectCursorAction(CursorAction cursorAction) {
        this.cursorAction = cursorAction;
        cursor.localPosition = cursorAction.position;
        // Cost is read once on selection, so a cost that changes later shows only after the cursor
        // moves onto the node again.
        UpdateCost(cursorAction.getCostFunc());
    }

    /// <summary>
    /// Sets the lock even when no neighbour exists, so a blocked push still needs a release.
    /// Until a cursorAction is selected there is nothing to move from.
    /// </summary>
    private void MoveCursor(Dir dir) {
        ignoreNextMovement = true;
        if (cursorAction == null) return;
        // A missing neighbour leaves the current node, the cursor position and the shown cost
        // unchanged.
        switch (dir) {
        case Dir.Left:
        if (cursorAction.left != null) {
            SelectCursorAction(cursorAction.left);
        }
        break;
        case Dir.Right:
        if (cursorAction.right != null) {
            SelectCursorAction(cursorAction.right);
        }
        break;
        case Dir.Up:
        if (cursorAction.up != null) {
            SelectCursorAction(cursorAction.up);
        }
        break;
        case Dir.Down:
        if (cursorAction.down != null) {
            SelectCursorAction(cursorAction.down);
        }
        break;
        }
    }

    private void TryUpgradeCapturePointUnitMaxAmount(CapturePoint capturePoint) {
        RefreshVisuals();
    }

    private void TryAddDefenderMaxAmount(CapturePoint capturePoint) {
        RefreshVisuals();
    }

    private void TryAddRoamerMaxAmount(CapturePoint capturePoint) {
        RefreshVisuals();
    }



    public static void Hide() {
        instance.Hide_Instance();
    }

    private void Hide_Instance() {
        this.gameObject.SetActive(false);
    }

    public static void Show() {
        instance.Show_Instance();
    }

    public static void ToggleShow() {
        instance.ToggleShow_Instance();
    }

    public static bool IsVisible_Static() {
        return instance.IsVisible();
    }

    private bool IsVisible() {
        return gameObject.activeSelf;
    }

    /// <summary>
    /// Show_Instance calls RefreshVisuals, so every opening refreshes the window, whereas hiding
    /// does not.
    /// </summary>
    private void ToggleShow_Instance() {
        if (IsVisible()) {
            Hide_Instance();
        } else {
            Show_Instance();
        }
    }

}
