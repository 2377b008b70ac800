/*
 * Stores the canvas RectTransform statically in Awake so any code can read canvas width and
 * height, and brings a window to the front by making it the last sibling.
 */
using UnityEngine;

public class Window_Handler : MonoBehaviour {

    public static RectTransform canvasRect;

    private void Awake() {
        canvasRect = transform.GetComponent<RectTransform>();
    }

    private void Start() {

        SendToTop(null);
    }

    public static void SendToTop(Transform trans) {
        if (trans != null) {
            trans.SetAsLastSibling();
        }
    }

    public static float GetCanvasWidth() {
        return canvasRect.rect.width;
    }

    public static float GetCanvasHeight() {
        return canvasRect.rect.height;
    }
}
