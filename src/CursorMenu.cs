using System.Collections.Generic;
using UnityEngine;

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

    public bool active = true;

    public void AddCursorAction(int index, int upIndex, int downIndex, int leftIndex, int rightIndex, MyUtils.DelVoid deselectFunc, MyUtils.DelVoid selectFunc, MyUtils.DelVoid clickFunc) {
        throw new System.NotImplementedException();
    }

    // action1Func and action2Func run on Menu_Action_1 and Menu_Action_2.
    public void AddCursorAction(int index, int upIndex, int downIndex, int leftIndex, int rightIndex, MyUtils.DelVoid deselectFunc, MyUtils.DelVoid selectFunc, MyUtils.DelVoid clickFunc, MyUtils.DelVoid action1Func, MyUtils.DelVoid action2Func) {
        throw new System.NotImplementedException();
    }

    // The index is the next free one; the neighbours start at -1.
    public Single AddCursorAction(MyUtils.DelVoid deselectFunc, MyUtils.DelVoid selectFunc, MyUtils.DelVoid clickFunc) {
        throw new System.NotImplementedException();
    }

    public Single AddCursorAction(MyUtils.DelVoid deselectFunc, MyUtils.DelVoid selectFunc, MyUtils.DelVoid clickFunc, MyUtils.DelVoid action1Func, MyUtils.DelVoid action2Func) {
        throw new System.NotImplementedException();
    }

    // Applies the neighbour indices once every action is added.
    public void SetupDirections() {
        throw new System.NotImplementedException();
    }

    // Links the actions top to bottom in the order they were added.
    public void SetupCursorMatrix_UpDown() {
        throw new System.NotImplementedException();
    }

    // loop: the last action also links down to the first.
    public void SetupCursorMatrix_UpDown(bool loop) {
        throw new System.NotImplementedException();
    }

    public void SelectFirstAction() {
        throw new System.NotImplementedException();
    }

    public void SelectActionIndex(int index) {
        throw new System.NotImplementedException();
    }

    public void SelectPreviouslySelectedIndex() {
        throw new System.NotImplementedException();
    }

    public int GetCursorActionIndex() {
        throw new System.NotImplementedException();
    }

    // Sets the remembered index without selecting it.
    public void SetCursorActionIndex(int index) {
        throw new System.NotImplementedException();
    }

    // Runs the selected action's deselect function.
    public void TriggerDeselectFunc() {
        throw new System.NotImplementedException();
    }

    public void Update() {
        throw new System.NotImplementedException();
    }
}
