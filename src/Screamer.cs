using UnityEngine;

/// <summary>
/// A Twitch screamer (the t_pfScreamer prefab): a unit sprite carrying a chatter's name that runs
/// across the screen.
/// </summary>
public class Screamer : MonoBehaviour {

    // How fast it runs, and how far past the view's edge it starts and ends
    private const float SPEED = 100f;
    private const float EDGE = 20f;

    private Vector3 direction;
    private float distanceLeft;

    // Starts EDGE units past the top or bottom of the view and runs in direction to as far past the
    // other one. index (0 to 2) is the caller's pick among the prefab's variants, art that is not here.
    public void Setup(int index, Vector3 direction, Material spriteSheet, string text) {
        this.direction = direction;
        transform.Find("Sprite").GetComponent<SpriteRenderer>().material = spriteSheet;
        transform.Find("Text").GetComponent<TextMesh>().text = text;
        distanceLeft = (Camera.main.orthographicSize + EDGE) * 2f / Mathf.Abs(direction.y);
    }

    private void Update() {
        float moveAmount = SPEED * Time.deltaTime;
        transform.position += direction * moveAmount;
        distanceLeft -= moveAmount;
        if (distanceLeft <= 0f) {
            Destroy(gameObject);
        }
    }
}
