using UnityEngine;

/// <summary>
/// Text typed out letter by letter in the world (the t_pfEffect_Text prefab), as Hero_Intro's
/// knight line.
/// </summary>
public class Effect_Text : MonoBehaviour {

    public void Setup(string text, float timePerCharacter, Font font) {
        throw new System.NotImplementedException();
    }

    public void DestroySelf() {
        throw new System.NotImplementedException();
    }
}
