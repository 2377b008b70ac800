using System.Collections.Generic;

/// <summary>
/// Gamepad and keyboard navigation for a menu: each action has a deselect, select and click
/// function and the indices of its up, down, left and right neighbours (-1: none). Update reads
/// the Menu_* inputs; it does nothing while active is false.
/// </summary>
public class CursorMenu {

    /// <summary>
    /// One entry of a menu, as the automatic-index AddCursorAction returns it so its neighbours
    /// can be linked afterwards.
    /// </summary>
    public class Single {
        public int index;
        public int upIndex = -1;
        public int downIndex = -1;
        public int leftIndex = -1;
        public int rightIndex = -1;
    }

    // An action with its functions and the neighbours SetupDirections found for it (null: none).
    private class CursorAction {
        public Single single;
        public MyUtils.DelVoid deselectFunc;
        public MyUtils.DelVoid selectFunc;
        public MyUtils.DelVoid clickFunc;
        public MyUtils.DelVoid action1Func;
        public MyUtils.DelVoid action2Func;
        public CursorAction up;
        public CursorAction down;
        public CursorAction left;
        public CursorAction right;
    }

    public bool active = true;

    // In the order they were added; SelectFirstAction and SetupCursorMatrix_UpDown follow it.
    private List<CursorAction> actionList = new List<CursorAction>();
    private Dictionary<int, CursorAction> actionDic = new Dictionary<int, CursorAction>();
    // The selected action's index, -1 before the first selection.
    private int cursorActionIndex = -1;

    public void AddCursorAction(int index, int upIndex, int downIndex, int leftIndex, int rightIndex, MyUtils.DelVoid deselectFunc, MyUtils.DelVoid selectFunc, MyUtils.DelVoid clickFunc) {
        AddCursorAction(index, upIndex, downIndex, leftIndex, rightIndex, deselectFunc, selectFunc, clickFunc, null, null);
    }

    // action1Func and action2Func run on Menu_Action_1 and Menu_Action_2.
    public void AddCursorAction(int index, int upIndex, int downIndex, int leftIndex, int rightIndex, MyUtils.DelVoid deselectFunc, MyUtils.DelVoid selectFunc, MyUtils.DelVoid clickFunc, MyUtils.DelVoid action1Func, MyUtils.DelVoid action2Func) {
        Single single = new Single();
        single.index = index;
        single.upIndex = upIndex;
        single.downIndex = downIndex;
        single.leftIndex = leftIndex;
        single.rightIndex = rightIndex;
        Add(single, deselectFunc, selectFunc, clickFunc, action1Func, action2Func);
    }

    // The index is the next free one; the neighbours start at -1.
    public Single AddCursorAction(MyUtils.DelVoid deselectFunc, MyUtils.DelVoid selectFunc, MyUtils.DelVoid clickFunc) {
        return AddCursorAction(deselectFunc, selectFunc, clickFunc, null, null);
    }

    public Single AddCursorAction(MyUtils.DelVoid deselectFunc, MyUtils.DelVoid selectFunc, MyUtils.DelVoid clickFunc, MyUtils.DelVoid action1Func, MyUtils.DelVoid action2Func) {
        Single single = new Single();
        single.index = GetNextFreeIndex();
        Add(single, deselectFunc, selectFunc, clickFunc, action1Func, action2Func);
        return single;
    }

    private int GetNextFreeIndex() {
        int nextIndex = 0;
        foreach (CursorAction cursorAction in actionList) {
            if (cursorAction.single.index >= nextIndex) {
                nextIndex = cursorAction.single.index + 1;
            }
        }
        return nextIndex;
    }

    // An action added again under the same index replaces the earlier one in its place.
    private void Add(Single single, MyUtils.DelVoid deselectFunc, MyUtils.DelVoid selectFunc, MyUtils.DelVoid clickFunc, MyUtils.DelVoid action1Func, MyUtils.DelVoid action2Func) {
        CursorAction cursorAction = new CursorAction();
        cursorAction.single = single;
        cursorAction.deselectFunc = deselectFunc;
        cursorAction.selectFunc = selectFunc;
        cursorAction.clickFunc = clickFunc;
        cursorAction.action1Func = action1Func;
        cursorAction.action2Func = action2Func;

        CursorAction previous;
        if (actionDic.TryGetValue(single.index, out previous)) {
            actionList[actionList.IndexOf(previous)] = cursorAction;
        } else {
            actionList.Add(cursorAction);
        }
        actionDic[single.index] = cursorAction;
    }

    private CursorAction GetCursorAction(int index) {
        CursorAction cursorAction;
        if (actionDic.TryGetValue(index, out cursorAction)) {
            return cursorAction;
        }
        return null;
    }

    // Applies the neighbour indices once every action is added. A neighbour index with no
    // action behind it (-1, or one past the end of a list) is no neighbour: the cursor stays.
    public void SetupDirections() {
        foreach (CursorAction cursorAction in actionList) {
            cursorAction.up = GetCursorAction(cursorAction.single.upIndex);
            cursorAction.down = GetCursorAction(cursorAction.single.downIndex);
            cursorAction.left = GetCursorAction(cursorAction.single.leftIndex);
            cursorAction.right = GetCursorAction(cursorAction.single.rightIndex);
        }
    }

    // Links the actions top to bottom in the order they were added.
    public void SetupCursorMatrix_UpDown() {
        SetupCursorMatrix_UpDown(false);
    }

    // loop: the last action also links down to the first (and the first up to the last). The
    // links are applied at once, as SetupDirections does.
    public void SetupCursorMatrix_UpDown(bool loop) {
        int count = actionList.Count;
        for (int i = 0; i < count; i++) {
            Single single = actionList[i].single;
            if (i > 0) {
                single.upIndex = actionList[i - 1].single.index;
            } else {
                single.upIndex = loop ? actionList[count - 1].single.index : -1;
            }
            if (i < count - 1) {
                single.downIndex = actionList[i + 1].single.index;
            } else {
                single.downIndex = loop ? actionList[0].single.index : -1;
            }
        }
        SetupDirections();
    }

    // The first action added; nothing happens on an empty menu.
    public void SelectFirstAction() {
        if (actionList.Count > 0) {
            SelectActionIndex(actionList[0].single.index);
        }
    }

    // Every other action is deselected, then this one selected, so exactly one shows as
    // selected whatever state the entries started in. An index with no action changes nothing.
    public void SelectActionIndex(int index) {
        CursorAction selected = GetCursorAction(index);
        if (selected == null) return;
        cursorActionIndex = index;
        foreach (CursorAction cursorAction in actionList.ToArray()) {
            if (cursorAction != selected && cursorAction.deselectFunc != null) {
                cursorAction.deselectFunc();
            }
        }
        if (selected.selectFunc != null) {
            selected.selectFunc();
        }
    }

    // Selects the remembered index again, or the first action when that index has no action.
    public void SelectPreviouslySelectedIndex() {
        if (GetCursorAction(cursorActionIndex) != null) {
            SelectActionIndex(cursorActionIndex);
        } else {
            SelectFirstAction();
        }
    }

    public int GetCursorActionIndex() {
        return cursorActionIndex;
    }

    // Sets the remembered index without selecting it.
    public void SetCursorActionIndex(int index) {
        cursorActionIndex = index;
    }

    // Runs the selected action's deselect function; the index stays remembered.
    public void TriggerDeselectFunc() {
        CursorAction selected = GetCursorAction(cursorActionIndex);
        if (selected != null && selected.deselectFunc != null) {
            selected.deselectFunc();
        }
    }

    // Menu_Up/Down/Left/Right move to the neighbour (held, they repeat); Menu_Select clicks;
    // Menu_Action_1 and Menu_Action_2 run the selected action's two extra functions. One input
    // is handled per frame, directions first.
    public void Update() {
        if (!active) return;

        CursorAction selected = GetCursorAction(cursorActionIndex);
        if (selected == null) return;

        if (IsDirectionPressed(InputHandler.ButtonAction.Menu_Up)) {
            if (Move(selected.up)) return;
        }
        if (IsDirectionPressed(InputHandler.ButtonAction.Menu_Down)) {
            if (Move(selected.down)) return;
        }
        if (IsDirectionPressed(InputHandler.ButtonAction.Menu_Left)) {
            if (Move(selected.left)) return;
        }
        if (IsDirectionPressed(InputHandler.ButtonAction.Menu_Right)) {
            if (Move(selected.right)) return;
        }
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Select)) {
            Run(selected.clickFunc);
            return;
        }
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Action_1)) {
            Run(selected.action1Func);
            return;
        }
        if (InputHandler.GetButtonDown(InputHandler.ButtonAction.Menu_Action_2)) {
            Run(selected.action2Func);
            return;
        }
    }

    // A new press, or a held button's repeat. A press right after another of the same button
    // counts even when no frame without it came between (the repeat alone would take that for
    // one long hold).
    private static bool IsDirectionPressed(InputHandler.ButtonAction buttonAction) {
        return InputHandler.GetButtonDown(buttonAction) || InputHandler.GetButtonRepeating(buttonAction);
    }

    // False when there is no neighbour that way: the cursor stays and the input is not used.
    private bool Move(CursorAction target) {
        if (target == null) return false;
        SelectActionIndex(target.single.index);
        return true;
    }

    private void Run(MyUtils.DelVoid func) {
        if (func != null) {
            func();
        }
    }
}
