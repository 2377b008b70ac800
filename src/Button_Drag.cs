/// <summary>
/// Moves the dragger RectTransform with the pointer during a UI drag. OnBeginDrag stores the offset
/// between the pointer and the dragger in screen pixels. OnDrag turns the pointer back into canvas
/// units in dragPos, and LateUpdate writes dragPos to dragger only while dragging is set.
/// MouseDownOnceFunc runs on every pointer press, and AfterDragFunc runs when a drag ends.
/// </summary>
public class Button_Drag : UnityEngine.MonoBehaviour, UnityEngine.EventSystems.IBeginDragHandler, UnityEngine.EventSystems.IEndDragHandler, UnityEngine.EventSystems.IDragHandler, UnityEngine.EventSystems.IPointerDownHandler, UnityEngine.EventSystems.IPointerEnterHandler, UnityEngine.EventSystems.IPointerExitHandler {
	public MyUtils.DelVoid MouseDownOnceFunc;
	public MyUtils.DelVoid AfterDragFunc;

	public UnityEngine.RectTransform dragger;
	UnityEngine.Vector2 offset;
	UnityEngine.Vector2 dragPos;
	public UnityEngine.Canvas myCanvas;
	bool dragging = false;

	public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData) {
		if (MouseDownOnceFunc != null) { MouseDownOnceFunc();}
	}

	public void OnBeginDrag(UnityEngine.EventSystems.PointerEventData eventData) {
		dragging = true;
		dragPos = dragger.anchoredPosition;

		offset = eventData.position - dragger.anchoredPosition * myCanvas.scaleFactor;
	}

	public void OnEndDrag(UnityEngine.EventSystems.PointerEventData eventData) {
		dragging = false;
		if (AfterDragFunc != null) { AfterDragFunc(); }
	}

	public void OnDrag(UnityEngine.EventSystems.PointerEventData eventData) {
		// Example at scaleFactor 2: anchored position (100,50) and a press at (300,200) give
		// offset (100,100); a pointer at (320,200) then gives dragPos (110,50).
		dragPos = (eventData.position - offset) / myCanvas.scaleFactor;
	}

	public void OnPointerEnter(UnityEngine.EventSystems.PointerEventData eventData) {}
	public void OnPointerExit(UnityEngine.EventSystems.PointerEventData eventData) {}

	void LateUpdate() {
		if (dragging) {
			dragger.anchoredPosition = dragPos;
		}
	}
}
