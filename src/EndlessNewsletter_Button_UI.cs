using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// A clickable element of the newsletter form (EndlessNewsletter).
/// </summary>
public class EndlessNewsletter_Button_UI : MonoBehaviour, IPointerClickHandler {

    public MyUtils.DelVoid ClickFunc;

    public void OnPointerClick(PointerEventData eventData) {
        if (ClickFunc != null) ClickFunc();
    }
}
