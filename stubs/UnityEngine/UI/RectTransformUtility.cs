// Stand-in for UnityEngine.RectTransformUtility: maps a screen point into a rect's local space.
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        // With no camera (a screen-space overlay canvas) the screen point is the world point; with
        // a camera, the camera maps it into the world. The world point is then taken into the rect's
        // local space, relative to its pivot. A screen-space canvas faces its camera, so the depth
        // of the point does not change x and y. True when the point maps (always, here).
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 worldPoint;
            if (cam == null)
            {
                worldPoint = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            }
            else
            {
                worldPoint = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, 0f));
            }
            Vector3 local = rect.InverseTransformPoint(worldPoint);
            localPoint = new Vector2(local.x, local.y);
            return true;
        }
    }
}
