/*
 * An expanding ring that eases out toward maxSize, fades once it nears that size, and destroys
 * itself when it is fully transparent, all in unscaled time.
 */
using UnityEngine;

public class Effect_BoostMinionsCircle : MonoBehaviour {

    private float size;
    private Vector3 sizeVec;
    private Color color;
    private float colorA;
    private SpriteRenderer spriteRenderer;
    public float maxSize;

    private void Awake() {
        size = .1f;
        sizeVec.x = sizeVec.y;
        transform.localScale = sizeVec;
        colorA = 1f;
        color = new Color(1f, 1f, 1f, colorA);
        spriteRenderer = transform.GetComponent<SpriteRenderer>();
    }

    /// <summary>
    /// Keeps the ring's current alpha, so setting the colour does not undo any fade.
    /// </summary>
    public void SetColor(Color color) {
        this.color = color;
        this.color.a = colorA;
    }

    private void Update() {
        float remainingSize = maxSize - size;
        // Growth is 8 times the remaining gap per second, so the size approaches maxSize without
        // quite reaching it. Within 10 units of maxSize, alpha falls by 4 per second, gone in
        // about 0.25 s.
        float speed = remainingSize * Time.unscaledDeltaTime * 8f;
        if (remainingSize < 10f) {
            colorA -= Time.unscaledDeltaTime * 4f;
            color.a = colorA;
        }
        size += speed;
        sizeVec.x = sizeVec.y = size;
        transform.localScale = sizeVec;
        spriteRenderer.color = color;

        if (colorA <= 0f) {
            GameObject.Destroy(gameObject);
        }
    }
}
