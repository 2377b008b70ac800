/*
 * Caches a SpriteRenderer for each direct child, lives for 10 s of scaled time, fades every child
 * together in the last second and destroys its object at zero.
 */
using System.Collections.Generic;
using UnityEngine;

public class Effect_Earthshatter : MonoBehaviour {

    private List<SpriteRenderer> spriteRendererList;

    private float timer = 10f;
    private Color color = new Color(1f, 1f, 1f, 1f);

    private void Awake() {
        spriteRendererList = new List<SpriteRenderer>();
        // Enumerating a Transform yields only its direct children, so deeper descendants are not
        // faded.
        foreach (Transform child in transform) {
            spriteRendererList.Add(child.GetComponent<SpriteRenderer>());
        }
    }

    private void Update() {
        timer -= Time.deltaTime;

        if (timer < 1f) {
            // Alpha falls 1 per second from 1, reaching 0 over the one-second fade window.
            color.a -= Time.deltaTime;
            foreach (SpriteRenderer spriteRenderer in spriteRendererList) {
                spriteRenderer.color = color;
            }
        }

        if (timer <= 0f) {
            DestroySelf();
        }
    }

    private void DestroySelf() {
        GameObject.Destroy(gameObject);
    }
}
