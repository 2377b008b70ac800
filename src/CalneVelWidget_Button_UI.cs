using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A clickable element of the cross-promotion widget (CalneVelWidget).
/// </summary>
public class CalneVelWidget_Button_UI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler {

    public MyUtils.DelVoid ClickFunc;
    public MyUtils.DelVoid MouseOverOnceFunc;
    public MyUtils.DelVoid MouseOutOnceFunc;

    // Whether the pointer is over the element, so each enter and leave is reported once.
    private bool mouseOver;

    public void OnPointerClick(PointerEventData eventData) {
        if (ClickFunc != null) ClickFunc();
    }

    public void OnPointerEnter(PointerEventData eventData) {
        if (mouseOver) return;
        mouseOver = true;
        if (MouseOverOnceFunc != null) MouseOverOnceFunc();
    }

    public void OnPointerExit(PointerEventData eventData) {
        if (!mouseOver) return;
        mouseOver = false;
        if (MouseOutOnceFunc != null) MouseOutOnceFunc();
    }
}
