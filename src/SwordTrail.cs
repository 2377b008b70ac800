/*
 * Fades the attached sprite out, then destroys its own GameObject.
 */
using UnityEngine;
using CodeMonkey.Utils;

public class SwordTrail : MonoBehaviour {

    SpriteRenderer spriteRenderer;
    Color color = new Color(1, 1, 1, 1f);
    float alpha = 1;

    private void Awake() {
        spriteRenderer = transform.GetComponent<SpriteRenderer>();
    }

    private void Update() {
        // Alpha starts at 1 and falls 10 per second, so the trail vanishes after about 0.1
        // seconds.
        alpha -= Time.deltaTime * 10f;
        color.a = alpha;
        spriteRenderer.color = color;
        if (alpha <= 0) {
            Destroy(gameObject);
        }
    }

}
