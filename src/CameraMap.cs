/*
 * Answers whether a world position is blocked by rendering a small patch of the map around it and
 * sampling one pixel. Each query moves the camera to the position, renders into a 16×16 render
 * texture, copies that to a CPU texture and reads the pixel at the centre plus an offset. The R
 * and G variants report blocked when their channel is exactly 1.
 */
using CodeMonkey.Utils;
using UnityEngine;

/*
 * Camera that renders the map around a position to test where units can stop
**/
public class CameraMap : MonoBehaviour {

    private static CameraMap instance;


    private Camera camera;
    private RenderTexture renderTexture;
    private float pixelPerUnit;
    private Texture2D renderResult;
    private Rect renderRect;
    private int centerPixelX;
    private int centerPixelY;

    private void Awake() {
        instance = this;
        camera = transform.GetComponent<Camera>();
        renderTexture = new RenderTexture(16, 16, 24);
        // 0.3125 pixels per world unit, so the 16-pixel texture spans 51.2 units around the centre
        // pixel (8, 8).
        pixelPerUnit = 16f / (16f * 3.2f);
        camera.targetTexture = renderTexture;
        renderResult = new Texture2D(renderTexture.width, renderTexture.height, TextureFormat.RGB24, false);
        renderRect = new Rect(0, 0, renderTexture.width, renderTexture.height);
        centerPixelX = 8;
        centerPixelY = 8;
    }

    public static bool CanStopHereR(Vector3 pos, Vector3 testPointOffset = new Vector3()) {
        // Calls go through the instance set in Awake, so none may run before that Awake.
        return instance.CanStopHere_InstanceR(pos, testPointOffset);
    }

    private bool CanStopHere_InstanceR(Vector3 pos, Vector3 testPointOffset) {
        if (GetPixel(pos, testPointOffset).r == 1f) {
            return false;
        }
        return true;
    }

    public static bool CanStopHereG(Vector3 pos, Vector3 testPointOffset = new Vector3()) {
        return instance.CanStopHere_InstanceG(pos, testPointOffset);
    }

    private bool CanStopHere_InstanceG(Vector3 pos, Vector3 testPointOffset) {
        if (GetPixel(pos, testPointOffset).g == 1f) {
            return false;
        }
        return true;
    }

    private Color GetPixel(Vector3 pos, Vector3 testPointOffset) {
        pos.z = -10;
        transform.position = pos;
        RenderTexture.active = renderTexture;
        camera.Render();
        renderResult.ReadPixels(renderRect, 0, 0);
        RenderTexture.active = null;

        // An offset of x = 10 rounds 3.125 to 3 and samples pixel 11.
        int xOffset = Mathf.RoundToInt(pixelPerUnit * testPointOffset.x);
        int yOffset = Mathf.RoundToInt(pixelPerUnit * testPointOffset.y);
        return renderResult.GetPixel(centerPixelX + xOffset, centerPixelY + yOffset);
    }

}
