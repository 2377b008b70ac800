/*
 * Records the camera's view frame by frame: it renders into a 250×250 texture and, after each
 * render, saves it as a numbered PNG until timerMax counts down to zero and the object deactivates
 * itself.
 */
using UnityEngine;
using CodeMonkey.Utils;


public class CameraSaveFrames : MonoBehaviour
{
    public float timerMax;

    Camera camera;
    RenderTexture target;

    int frame;

    private void Awake() {
        camera = transform.GetComponent<Camera>();
        target = new RenderTexture(50 * 5, 50 * 5, 24);
        camera.targetTexture = target;
    }

    private void Update() {
        timerMax -= Time.deltaTime;
        if (timerMax <= 0f) {
            gameObject.SetActive(false);
        }
    }

    // Called after camera finishes rendering, result to texture
    void OnPostRender() {
        Texture2D image = new Texture2D(target.width, target.height, TextureFormat.RGB24, false);
        Rect renderRect = new Rect(0, 0, target.width, target.height);
        image.ReadPixels(renderRect, 0, 0);
        byte[] pngBytes = image.EncodeToPNG();
        // Files are numbered from 0 upward, in a folder relative to the working directory.
        System.IO.File.WriteAllBytes("CameraSaveFrames/CameraSaveFrames_" + frame +  ".png", pngBytes);
        frame++;
    }

}
