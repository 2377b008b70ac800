using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays a frame animation on a UI Image.
/// </summary>
public class ImageAnimator : MonoBehaviour {

    // The animation's frames in order and the seconds each shows (0: one a frame), as set in the
    // inspector.
    public Sprite[] frameArray;
    public float timePerFrame;

    private int frameIndex;
    private float timer;
    private bool isPlaying;

    // Plays from the first frame, once, and stays on the last.
    public void PlayStart() {
        frameIndex = 0;
        timer = timePerFrame;
        isPlaying = frameArray.Length > 1;
        ShowFrame();
    }

    // Jumps to the last frame and stops there.
    public void StopAtLastFrame() {
        isPlaying = false;
        frameIndex = frameArray.Length - 1;
        ShowFrame();
    }

    // Real time (unscaled), so the flashes keep their pace while the game is slowed.
    private void Update() {
        if (!isPlaying) return;
        if (timePerFrame <= 0f) {
            frameIndex++;
        } else {
            timer -= Time.unscaledDeltaTime;
            while (timer <= 0f && frameIndex < frameArray.Length - 1) {
                timer += timePerFrame;
                frameIndex++;
            }
        }
        if (frameIndex >= frameArray.Length - 1) {
            frameIndex = frameArray.Length - 1;
            isPlaying = false;
        }
        ShowFrame();
    }

    private void ShowFrame() {
        if (frameIndex < 0 || frameIndex >= frameArray.Length) return;
        GetComponent<Image>().sprite = frameArray[frameIndex];
    }
}
