using UnityEngine;

/// <summary>
/// A full-screen black overlay.
/// </summary>
public class Window_FadeToBlack : MonoBehaviour {

    // Fades the overlay's alpha from alphaStart to alphaEnd over time seconds (0: at once).
    public static void Show(float time, float alphaStart, float alphaEnd) {
        throw new System.NotImplementedException();
    }
}
