using UnityEngine;

/// <summary>
/// A clickable UI element: ClickFunc runs on click, MouseOverOnceFunc and MouseOutOnceFunc once
/// each time the pointer enters or leaves.
/// </summary>
public class Button_UI : MonoBehaviour {

    public MyUtils.DelVoid ClickFunc;
    public MyUtils.DelVoid MouseOverOnceFunc;
    public MyUtils.DelVoid MouseOutOnceFunc;

    public virtual void OnPointerClick(UnityEngine.EventSystems.PointerEventData eventData) {
        throw new System.NotImplementedException();
    }
}
