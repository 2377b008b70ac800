/*
 * Puffs live in puffList, and only Update, at the end of a puff's lifetime, or DestroySelf removes
 * them from the scene. The owner builds the emitter with the node's transform, calls Update every
 * frame while the node smokes, then calls DestroySelf.
 */
using System.Collections.Generic;
using UnityEngine;

// Smoke puffs over a destroyed overmap node; ticked by its OvermapHandler_Node. A grey puff rises
// from the node every little while, grows and fades out; DestroySelf clears them all.
public class Emiter_OvermapNodeSmoke {

    private const float SPAWN_TIME = .4f;
    private const float PUFF_LIFETIME = 2f;

    private class Puff {
        public Transform transform;
        public SpriteRenderer spriteRenderer;
        public float time;
    }

    private Transform parent;
    private List<Puff> puffList = new List<Puff>();
    private float spawnTimer;

    public Emiter_OvermapNodeSmoke(Transform parent) {
        this.parent = parent;
    }

    public void Update() {
        float deltaTime = Time.deltaTime;

        // spawnTimer starts at zero, so the first Update spawns a puff at once. Adding SPAWN_TIME
        // rather than resetting keeps about one puff per 0.4 s over uneven frames, though at most
        // one puff spawns per frame.
        spawnTimer -= deltaTime;
        if (spawnTimer <= 0f) {
            spawnTimer += SPAWN_TIME;
            SpawnPuff();
        }

        for (int i = 0; i < puffList.Count; i++) {
            Puff puff = puffList[i];
            puff.time += deltaTime;
            if (puff.time >= PUFF_LIFETIME) {
                Object.Destroy(puff.transform.gameObject);
                // Stepping i back keeps the puff that shifts into this slot from being skipped.
                puffList.RemoveAt(i);
                i--;
                continue;
            }
            // Over the 2 s life, progress runs from 0 to 1. At 1 s, for example, the scale is 6
            // and the alpha is .3. The puff rises 6 units a second, about 12 in all.
            float progress = puff.time / PUFF_LIFETIME;
            puff.transform.localPosition += new Vector3(0f, 6f * deltaTime);
            puff.transform.localScale = Vector3.one * (4f + 4f * progress);
            Color color = puff.spriteRenderer.color;
            color.a = .6f * (1f - progress);
            puff.spriteRenderer.color = color;
        }
    }

    private void SpawnPuff() {
        GameObject puffGameObject = new GameObject("Smoke", typeof(SpriteRenderer));
        // With false, the random offset below is local to the node, not a world position.
        puffGameObject.transform.SetParent(parent, false);
        puffGameObject.transform.localPosition = new Vector3(Random.Range(-3f, 3f), Random.Range(2f, 5f));
        puffGameObject.transform.localScale = Vector3.one * 4f;

        Puff puff = new Puff();
        puff.transform = puffGameObject.transform;
        puff.spriteRenderer = puffGameObject.GetComponent<SpriteRenderer>();
        puff.spriteRenderer.sprite = SpriteHolder.instance.s_Circle;
        puff.spriteRenderer.color = new Color(.35f, .35f, .35f, .6f);
        puff.spriteRenderer.sortingOrder = 10;
        puffList.Add(puff);
    }

    public void DestroySelf() {
        foreach (Puff puff in puffList) {
            Object.Destroy(puff.transform.gameObject);
        }
        puffList.Clear();
    }
}
