using UnityEngine;

/// <summary>
/// Pulses a sprite's alpha.
/// </summary>
public class SpriteAlphaAnimator : MonoBehaviour {

    private SpriteRenderer spriteRenderer;
    private Color color;
    private float period;
    private float timer;

    // Pulses spriteRenderer between transparent and color over period seconds.
    public void Setup(SpriteRenderer spriteRenderer, Color color, float period) {
        this.spriteRenderer = spriteRenderer;
        this.color = color;
        this.period = period;
        timer = 0f;
        Refresh();
    }

    private void Update() {
        timer += Time.deltaTime;
        Refresh();
    }

    // Transparent at the start of each period, full color half way through.
    private void Refresh() {
        float pulse = .5f - .5f * Mathf.Cos(timer / period * 2f * Mathf.PI);
        spriteRenderer.color = new Color(color.r, color.g, color.b, color.a * pulse);
    }
}
