/*
 * Keeps static references to the UI canvas, its camera and this component, set in Awake, and
 * offers static helpers that place UI panels and detect whether the pointer is over UI or scene
 * objects. The centering helpers read the size of a child named "BG" and pass it to GetCenterPos.
 * Without a BG child they fall back to the origin. Awake must run before any helper is called,
 * because every one of them reads uiCanvas.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;

public class UICanvas : MonoBehaviour {

    public static UICanvas instance;
    public static Canvas uiCanvas;
    public static Camera uiCamera;


    private void Awake() {
        instance = this;
        uiCanvas = transform.GetComponent<Canvas>();
        // The camera is looked up by name among the siblings under this object's parent, so the
        // canvas needs a parent with a child named UICamera; CenterOnMouse uses the canvas's own
        // worldCamera instead.
        uiCamera = transform.parent.Find("UICamera").GetComponent<Camera>();
    }

    public static void CloseAllWindows() {
        foreach(Transform child in uiCanvas.transform) {
            Transform closeBtn = child.Find("CloseBtn");
            if (closeBtn != null) {
            }
        }
    }

    /// <summary>
    /// Used when a panel has no BG child: the origin of the anchored space.
    /// </summary>
    public static Vector2 GetCenterPos() {
        return new Vector2(0, 0);
    }

    public static Vector2 GetCenterPos(float width, float height) {
        // For a 400 by 300 BG this returns (-200, 150), which moves the panel left by half its
        // width and up by half its height; CenterOnMouse treats this point as the panel's top-left
        // corner when clamping.
        return new Vector2(-width / 2, +height / 2);
    }

    public static void Center(Transform transform, float width, float height) {
        RectTransform rectTransform = transform.GetComponent<RectTransform>();
        rectTransform.anchoredPosition = GetCenterPos(width, height);
    }

    public static void Center(Transform transform) {
        RectTransform rectTransform = transform.GetComponent<RectTransform>();
        Transform transformBG = transform.Find("BG");
        if (transformBG != null) {
            rectTransform.anchoredPosition = GetCenterPos(
                transformBG.GetComponent<RectTransform>().rect.width,
                transformBG.GetComponent<RectTransform>().rect.height
                );
        } else {
            Debug.Log("No BG on " + transform);
            rectTransform.anchoredPosition = GetCenterPos();
        }
    }

    public static void CenterOffset(Transform transform, Vector2 offset) {
        RectTransform rectTransform = transform.GetComponent<RectTransform>();
        Transform transformBG = transform.Find("BG");
        if (transformBG != null) {
            rectTransform.anchoredPosition = offset + GetCenterPos(
                transformBG.GetComponent<RectTransform>().rect.width,
                transformBG.GetComponent<RectTransform>().rect.height
                );
        } else {
            Debug.Log("No BG on " + transform);
            rectTransform.anchoredPosition = offset + GetCenterPos();
        }
    }

    public static void CenterOnMouse(Transform transform) {
        RectTransform rectTransform = transform.GetComponent<RectTransform>();
        Transform transformBG = transform.Find("BG");
        Vector2 mousePosition;
        // Converts the screen-space mouse position into the canvas rectangle's local space, so it
        // uses the same units as anchoredPosition.
        RectTransformUtility.ScreenPointToLocalPointInRectangle(uiCanvas.transform as RectTransform, Input.mousePosition, uiCanvas.worldCamera, out mousePosition);

        if (transformBG != null) {
            float width = transformBG.GetComponent<RectTransform>().rect.width;
            float height = transformBG.GetComponent<RectTransform>().rect.height;
            // Example: with a canvas 1920 wide (Window_Handler.canvasRect, not uiCanvas), a BG 400
            // wide and the mouse at x 900, finalPos.x is 700; its right edge at 1100 passes 960,
            // so x becomes 560.
            Vector2 finalPos = mousePosition + GetCenterPos(width, height);

            // Clamp to canvas
            if (finalPos.x + width > Window_Handler.canvasRect.rect.width / 2) {
                // Move pos to stay within canvas
                finalPos.x = Window_Handler.canvasRect.rect.width / 2 - width;
            }
            // The right edge is clamped before the left edge and the bottom before the top, so a
            // panel larger than the canvas ends up pinned to the left and top.
            if (finalPos.x < -Window_Handler.canvasRect.rect.width / 2) {
                // Move pos to stay within canvas
                finalPos.x = -Window_Handler.canvasRect.rect.width / 2;
            }
            if (finalPos.y - height < -Window_Handler.canvasRect.rect.height / 2) {
                // Move pos to stay within canvas
                finalPos.y = -Window_Handler.canvasRect.rect.height / 2 + height;
            }
            if (finalPos.y > Window_Handler.canvasRect.rect.height / 2) {
                // Move pos to stay within canvas
                finalPos.y = Window_Handler.canvasRect.rect.height / 2;
            }

            rectTransform.anchoredPosition = finalPos;
        } else {
            rectTransform.anchoredPosition = mousePosition;
        }

    }


    public static bool IsPointerOverGameObject() {
        // Check for UI
        if (EventSystem.current.IsPointerOverGameObject())      // Mouse over UI element
            return true;

        // If the EventSystem check fails, this raycasts through every raycaster of the current
        // EventSystem; any hit, not only a UI one, counts as being over an object.
        PointerEventData eventData = new PointerEventData(EventSystem.current);
        eventData.position = Input.mousePosition;
        List<RaycastResult> raysastResults = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventData, raysastResults);

        return raysastResults.Count > 0;        // Mouse over editor / prefab
    }



}
