using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A full-screen black overlay.
/// </summary>
public class Window_FadeToBlack : MonoBehaviour {

    private static Window_FadeToBlack instance;

    private void Awake() {
        instance = this;
        Hide_Instance();
    }

    private void Hide_Instance() {
        gameObject.SetActive(false);
    }

    // Fades the overlay's alpha from alphaStart to alphaEnd over time seconds (0: at once). The
    // fade counts real time, and a fade that ends transparent hides the overlay.
    public static void Show(float time, float alphaStart, float alphaEnd) {
        instance.Show_Instance(time, alphaStart, alphaEnd);
    }

    private void Show_Instance(float time, float alphaStart, float alphaEnd) {
        gameObject.SetActive(true);
        Image image = GetComponent<Image>();
        if (time <= 0f) {
            SetAlpha(image, alphaEnd);
            if (alphaEnd <= 0f) Hide_Instance();
            return;
        }
        SetAlpha(image, alphaStart);
        LeanTween.value(gameObject, alphaStart, alphaEnd, time).setIgnoreTimeScale(true).setOnUpdate((float alpha) => {
            SetAlpha(image, alpha);
        }).setOnComplete(() => {
            if (alphaEnd <= 0f) Hide_Instance();
        });
    }

    private static void SetAlpha(Image image, float alpha) {
        image.color = new Color(0f, 0f, 0f, alpha);
    }
}
