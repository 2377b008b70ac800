using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Typewriter text: AddWriter reveals a string in a Text one character at a time.
/// </summary>
public class Text_Writer : MonoBehaviour {

    // timePerCharacter seconds per character; invisibleCharacters keeps the hidden rest of the
    // string in place (transparent) so the layout does not move; onComplete runs when all is shown.
    public static void AddWriter(Text uiText, string textToWrite, float timePerCharacter, bool invisibleCharacters, bool removeWriterBeforeAdd, MyUtils.DelVoid onComplete) {
        throw new System.NotImplementedException();
    }

    public static void ClearWriter(Text uiText) {
        throw new System.NotImplementedException();
    }
}
