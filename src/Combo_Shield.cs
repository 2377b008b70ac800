/*
 * Counts down a shield's life in scaled time (10 seconds unless SetTimer overrides it after
 * Awake), fades the "Sprite" child over the last half second, and destroys the object at zero.
 */
using UnityEngine;

/*
 * Creates a strong shield that protects the player for a limited amount of time
**/
public class Combo_Shield : MonoBehaviour {

    private SpriteRenderer spriteRenderer;
    private Color color;
    private float timer;

    private void Awake() {
        spriteRenderer = transform.Find("Sprite").GetComponent<SpriteRenderer>();
        timer = 10f;
        color = new Color(1f, 1f, 1f, 1f);
    }

    public void SetTimer(float timer) {
        this.timer = timer;
    }

    private void Update() {
        timer -= Time.deltaTime;

        if (timer <= .5f) {
            // Alpha drops 2 per second, so starting from 1 it reaches 0 in the same 0.5 s window.
            color.a -= 2f * Time.deltaTime;
            spriteRenderer.color = color;
        }

        if (timer <= 0f) {
            DestroySelf();
        }
    }

    private void DestroySelf() {
        GameObject.Destroy(gameObject);
    }
}
