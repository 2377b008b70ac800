/*
 * Forwards pointer click, enter and exit events from the UI event system to three optional
 * delegates; a delegate left null makes its event do nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A clickable element of the cross-promotion widget (CalneVelWidget).
/// </summary>
public class CalneVelWidget_Button_UI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler {

    public MyUtils.DelVoid ClickFunc;
    public MyUtils.DelVoid MouseOverOnceFunc;
    public MyUtils.DelVoid MouseOutOnceFunc;

    /// <summary>
    /// Unlike Button_UI's, this click handler is not virtual, so a subclass cannot replace it.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData) {
        if (ClickFunc != null) ClickFunc();
    }

    public void OnPointerEnter(PointerEventData eventData) {
        if (MouseOverOnceFunc != null) MouseOverOnceFunc();
    }

    public void OnPointerExit(PointerEventData eventData) {
        if (MouseOutOnceFunc != null) MouseOutOnceFunc();
    }
}
