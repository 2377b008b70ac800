using UnityEngine;

/// <summary>
/// Plays a frame animation on a UI Image.
/// </summary>
public class ImageAnimator : MonoBehaviour {

    // Plays from the first frame.
    public void PlayStart() {
        throw new System.NotImplementedException();
    }

    // Jumps to the last frame and stops there.
    public void StopAtLastFrame() {
        throw new System.NotImplementedException();
    }
}
