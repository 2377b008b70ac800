using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A label drawn with a bitmap font, one child transform per letter.
/// </summary>
public class BitmapFontLabel : MonoBehaviour {

    // What the label shows (the host's screen listing reads it as the label's text).
    public string text { get { return labelText; } }

    private string labelText = "";
    private Color color = Color.white;
    // Each letter sits in a square cell scale units wide, its sprite scaled to fill it.
    private float scale = 1f;
    private List<Transform> letterList = new List<Transform>();
    // Each letter's place in labelText, spaces counted.
    private List<int> letterCharIndexList = new List<int>();

    // One child per letter, named "Letter_" + the character, left to right and centred on the
    // label; a space is an empty cell. The glyph sprites are art that is not here, so each
    // letter's renderer holds none.
    public void SetText(string text) {
        labelText = text;
        foreach (Transform letter in letterList) {
            Destroy(letter.gameObject);
        }
        letterList.Clear();
        letterCharIndexList.Clear();
        for (int i = 0; i < labelText.Length; i++) {
            if (labelText[i] == ' ') continue;
            GameObject letterGameObject = new GameObject("Letter_" + labelText[i], typeof(SpriteRenderer));
            letterGameObject.transform.SetParent(transform, false);
            letterGameObject.GetComponent<SpriteRenderer>().color = color;
            letterList.Add(letterGameObject.transform);
            letterCharIndexList.Add(i);
        }
        Layout();
    }

    public void SetColor(Color color) {
        this.color = color;
        foreach (Transform letter in letterList) {
            letter.GetComponent<SpriteRenderer>().color = color;
        }
    }

    public void SetScale(float scale) {
        this.scale = scale;
        Layout();
    }

    private void Layout() {
        float firstCellX = -(labelText.Length - 1) * scale / 2f;
        for (int i = 0; i < letterList.Count; i++) {
            letterList[i].localPosition = new Vector3(firstCellX + letterCharIndexList[i] * scale, 0f);
            letterList[i].localScale = new Vector3(scale, scale, 1f);
        }
    }

    // Null when the label is empty.
    public Transform GetLeftmostLetter() {
        return letterList.Count > 0 ? letterList[0] : null;
    }

    public Transform GetRightmostLetter() {
        return letterList.Count > 0 ? letterList[letterList.Count - 1] : null;
    }
}
