using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Typewriter text: AddWriter reveals a string in a Text one character at a time.
/// </summary>
public class Text_Writer : MonoBehaviour {

    // The object that steps every writer; made by the first AddWriter of a scene and gone with it.
    private static Text_Writer instance;

    // One string being typed into one Text.
    private class TextWriterSingle {
        public Text uiText;
        public string textToWrite;
        public float timePerCharacter;
        public bool invisibleCharacters;
        public MyUtils.DelVoid onComplete;
        public int characterIndex;
        public float timer;
    }

    private List<TextWriterSingle> writerList = new List<TextWriterSingle>();

    // timePerCharacter seconds per character; invisibleCharacters keeps the hidden rest of the
    // string in place (transparent) so the layout does not move; onComplete runs when all is shown.
    public static void AddWriter(Text uiText, string textToWrite, float timePerCharacter, bool invisibleCharacters, bool removeWriterBeforeAdd, MyUtils.DelVoid onComplete) {
        // Unity's null check: the object went with the previous scene.
        if (instance == null) {
            GameObject gameObject = new GameObject("Text_Writer", typeof(Text_Writer));
            instance = gameObject.GetComponent<Text_Writer>();
        }
        if (removeWriterBeforeAdd) {
            ClearWriter(uiText);
        }
        TextWriterSingle writer = new TextWriterSingle();
        writer.uiText = uiText;
        writer.textToWrite = textToWrite;
        writer.timePerCharacter = timePerCharacter;
        writer.invisibleCharacters = invisibleCharacters;
        writer.onComplete = onComplete;
        instance.writerList.Add(writer);
        // Nothing of the string shows before the first character is due.
        writer.uiText.text = GetShownText(writer);
    }

    // Stops every writer typing into uiText; the text keeps what it shows.
    public static void ClearWriter(Text uiText) {
        if (instance == null) return;
        instance.writerList.RemoveAll(writer => writer.uiText == uiText);
    }

    private static string GetShownText(TextWriterSingle writer) {
        string text = writer.textToWrite.Substring(0, writer.characterIndex);
        if (writer.invisibleCharacters) {
            text += "<color=#00000000>" + writer.textToWrite.Substring(writer.characterIndex) + "</color>";
        }
        return text;
    }

    // Real time (unscaled), so a message types at the same pace while the game is slowed.
    private void Update() {
        foreach (TextWriterSingle writer in writerList.ToArray()) {
            writer.timer -= Time.unscaledDeltaTime;
            while (writer.timer <= 0f && writer.characterIndex < writer.textToWrite.Length) {
                writer.timer += writer.timePerCharacter;
                writer.characterIndex++;
            }
            if (writer.characterIndex >= writer.textToWrite.Length) {
                writer.uiText.text = writer.textToWrite;
                writerList.Remove(writer);
                if (writer.onComplete != null) writer.onComplete();
            } else {
                writer.uiText.text = GetShownText(writer);
            }
        }
    }
}
