using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A clickable UI element: ClickFunc runs on click, MouseOverOnceFunc and MouseOutOnceFunc once
/// each time the pointer enters or leaves.
/// </summary>
public class Button_UI : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerClickHandler {

    public MyUtils.DelVoid ClickFunc;
    public MyUtils.DelVoid MouseOverOnceFunc;
    public MyUtils.DelVoid MouseOutOnceFunc;

    public virtual void OnPointerClick(PointerEventData eventData) {
        if (ClickFunc != null) ClickFunc();
    }

    public void OnPointerEnter(PointerEventData eventData) {
        if (MouseOverOnceFunc != null) MouseOverOnceFunc();
    }

    public void OnPointerExit(PointerEventData eventData) {
        if (MouseOutOnceFunc != null) MouseOutOnceFunc();
    }
}
