using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Text typed out letter by letter in the world (the t_pfEffect_Text prefab), as Hero_Intro's
/// knight line.
/// </summary>
public class Effect_Text : MonoBehaviour {

    private string text;
    private float timePerCharacter;
    private float timer;
    private int characterCount;
    private Text textComponent;

    public void Setup(string text, float timePerCharacter, Font font) {
        this.text = text;
        this.timePerCharacter = timePerCharacter;
        textComponent = transform.Find("Text").GetComponent<Text>();
        textComponent.font = font;
        textComponent.text = string.Empty;
        characterCount = 0;
        timer = 0f;
    }

    // Types on in real time, as the knight intro around it slows the game
    private void Update() {
        if (text == null || characterCount >= text.Length) return;
        timer += Time.unscaledDeltaTime;
        while (timer >= timePerCharacter && characterCount < text.Length) {
            timer -= timePerCharacter;
            characterCount++;
        }
        textComponent.text = text.Substring(0, characterCount);
    }

    public void DestroySelf() {
        Destroy(gameObject);
    }
}
