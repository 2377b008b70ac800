using UnityEngine;

/// <summary>
/// Pulses a sprite's alpha.
/// </summary>
public class SpriteAlphaAnimator : MonoBehaviour {

    // Pulses spriteRenderer between transparent and color over period seconds.
    public void Setup(SpriteRenderer spriteRenderer, Color color, float period) {
        throw new System.NotImplementedException();
    }
}
