/*
 * Each frame, places one arrow just short of its target and inside the screen edges, turns it to
 * face the target, and bobs its image along that direction. Position and removal come from
 * delegates passed to Setup, which must run before the first Update.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeMonkey.Utils;

public class Window_ObjectiveArrow_Single : MonoBehaviour {

    private enum AnimState {
        Forward,
        Back,
    }

    private Camera uiCamera;
    public string Name;
    private Window_ObjectiveArrow.GetArrowPosition getArrowPosition;
    private Window_ObjectiveArrow.CanDestroy canDestroy;
    private AnimState animState;
    private RectTransform imageRectTransform;

    private void Awake() {
        imageRectTransform = transform.Find("Image").GetComponent<RectTransform>();
    }

    private void Update() {
        Vector3 arrowTargetPosition = getArrowPosition();

        Vector3 globalPos = arrowTargetPosition;
        // Steps back from the target toward the main camera, within the screen plane, by at most
        // one world unit, so the arrow sits beside the target rather than on top of it.
        Vector3 dirToBear = (arrowTargetPosition - Camera.main.transform.position).normalized;
        dirToBear.z = 0;
        globalPos += -dirToBear;

        CapPointInsideScreen(ref globalPos);

        // Maps the main camera's screen position back through the UI camera into the parent's
        // local space.
        Vector3 localPos = transform.parent.InverseTransformPoint(uiCamera.ScreenToWorldPoint(Camera.main.WorldToScreenPoint(globalPos)));
        localPos.z = 0;
        transform.localPosition = localPos;

        // Direction Arrow
        Vector3 targetPosition = arrowTargetPosition;
        Vector3 dir = targetPosition - globalPos;
        float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
        transform.localEulerAngles = new Vector3(0, 0, angle);

        // Wiggle animation!
        if (animState == AnimState.Forward) {
            // The image moves at 200 units per second and reverses above x = -50 and below x =
            // -100, so it bobs between roughly those points.
            imageRectTransform.anchoredPosition += new Vector2(+100, 0) * 2f * Time.deltaTime;
            if (imageRectTransform.anchoredPosition.x > -50) {
                // Change anim direction
                animState = AnimState.Back;
            }
        } else {
            imageRectTransform.anchoredPosition += new Vector2(-100, 0) * 2f * Time.deltaTime;
            if (imageRectTransform.anchoredPosition.x < -100f) {
                // Change anim direction
                animState = AnimState.Forward;
            }
        }

        if (canDestroy()) {
            // Destroy arrow
            DestroySelf();
        }
    }

    private void CapPointInsideScreen(ref Vector3 globalPos) {
        Vector3 screenPosition = Camera.main.WorldToScreenPoint(globalPos);
        // Keeps the point 130 pixels from each edge, so on a 1920-wide screen x stays between 130
        // and 1790. The z value from WorldToScreenPoint keeps the depth for the conversion back.
        float borderSize = 130f;
        if (screenPosition.x > Screen.width - borderSize) { screenPosition.x = Screen.width - borderSize; }
        if (screenPosition.x < borderSize) { screenPosition.x = borderSize; }
        if (screenPosition.y > Screen.height - borderSize) { screenPosition.y = Screen.height - borderSize; }
        if (screenPosition.y < borderSize) { screenPosition.y = borderSize; }
        globalPos = Camera.main.ScreenToWorldPoint(screenPosition);
    }

    /// <summary>
    /// Leaves the static list before being destroyed, so RemoveArrows never meets this arrow again.
    /// </summary>
    public void DestroySelf() {
        Window_ObjectiveArrow.RemoveArrowSingle(this);
        Destroy(gameObject);
    }

    public void Setup(Camera uiCamera, Window_ObjectiveArrow.GetArrowPosition getArrowPosition, Window_ObjectiveArrow.CanDestroy canDestroy, string Name = "") {
        this.uiCamera = uiCamera;
        this.getArrowPosition = getArrowPosition;
        this.canDestroy = canDestroy;
        this.Name = Name;
    }
}
