using UnityEngine;

/// <summary>
/// A label drawn with a bitmap font, one child transform per letter.
/// </summary>
public class BitmapFontLabel : MonoBehaviour {

    public void SetText(string text) {
        throw new System.NotImplementedException();
    }

    public void SetColor(Color color) {
        throw new System.NotImplementedException();
    }

    public void SetScale(float scale) {
        throw new System.NotImplementedException();
    }

    // Null when the label is empty.
    public Transform GetLeftmostLetter() {
        throw new System.NotImplementedException();
    }

    public Transform GetRightmostLetter() {
        throw new System.NotImplementedException();
    }
}
