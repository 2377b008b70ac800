/*
 * A fire particle emitter: two periodic functions spawn Fire and FireBase sprite objects under
 * this transform at random offsets until dead is set. Update advances every particle and drops the
 * finished ones, and once dead is set and both lists are empty the pit destroys its own object.
 * The sort order comes from the parent's "Sprite" renderer, through a callback on its
 * PositionSpriteSorter.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Effect_FirePit : MonoBehaviour {

    private List<Fire> fireList;
    private List<FireBase> fireBaseList;
    private Transform particleContainer;
    /// <summary>
    /// Stays 0 until SetBaseSortingOrder runs, so particles spawned before the callback sort from
    /// 0.
    /// </summary>
    public int baseSortingOrder;
    /// <summary>
    /// Setting this stops both spawners, whose stop conditions read it, and lets the pit destroy
    /// itself once its remaining particles expire.
    /// </summary>
    public bool dead;

    private void Awake() {
        dead = false;
        fireList = new List<Fire>();
        fireBaseList = new List<FireBase>();
        particleContainer = transform;

        // Fires spawn about every 0.032 s (around 32 per second) and bases about every 0.062 s
        // (around 16 per second).
        FunctionPeriodic.NewFunc(SpawnFire, () => dead, .0316f);
        FunctionPeriodic.NewFunc(SpawnFireBase, () => dead, .0616f);
        transform.parent.Find("Sprite").GetComponent<PositionSpriteSorter>().onSetSortingOrderOnce = SetBaseSortingOrder;
    }

    private void SetBaseSortingOrder() {
        // Six above the parent sprite's order, so the particles draw in front of it.
        baseSortingOrder = transform.parent.Find("Sprite").GetComponent<SpriteRenderer>().sortingOrder + 6;
    }

    private void Update() {
        // Stepping back after RemoveAt stops the element that shifts into slot i from being
        // skipped.
        for (int i = 0; i < fireList.Count; i++) {
            fireList[i].Update();
            if (fireList[i].dead) {
                fireList.RemoveAt(i);
                i--;
            }
        }
        for (int i = 0; i < fireBaseList.Count; i++) {
            fireBaseList[i].Update();
            if (fireBaseList[i].dead) {
                fireBaseList.RemoveAt(i);
                i--;
            }
        }

        if (dead && fireList.Count <= 0 && fireBaseList.Count <= 0) {
            GameObject.Destroy(transform.gameObject);
        }
    }

    private void SpawnFire() {
        // The offset is random in x from −3 to 3 and in y from −4 to 0, relative to the pit.
        fireList.Add(new Fire(particleContainer, new Vector3(UnityEngine.Random.Range(-3f, 3f), UnityEngine.Random.Range(-4f, 0f)), baseSortingOrder));
    }
    private void SpawnFireBase() {
        fireBaseList.Add(new FireBase(particleContainer, new Vector3(UnityEngine.Random.Range(-3f, 3f), UnityEngine.Random.Range(-4f, 0f)), baseSortingOrder));
    }

    /// <summary>
    /// A single rising flame sprite that shrinks, darkens and fades over one second, then destroys
    /// its object and flags itself dead for the pit to remove.
    /// </summary>
    private class Fire {

        public bool dead;

        private Transform transform;
        private float timer;
        private SpriteRenderer spriteRenderer;
        private Vector3 scale;
        private float scaleF;
        private Color color;
        private float colorF;
        private float colorA;
        private Vector3 moveDir;

        public Fire(Transform parent, Vector3 localPosition, int baseSortingOrder) {
            GameObject fireGameObject = new GameObject("Fire", typeof(SpriteRenderer));
            transform = fireGameObject.transform;
            transform.parent = parent;
            transform.localScale = Vector3.one;
            transform.localPosition = localPosition;
            spriteRenderer = fireGameObject.GetComponent<SpriteRenderer>();
            spriteRenderer.sprite = GetRandomFireSprite();
            // The int overload of Random.Range excludes its upper bound, so the order varies from
            // base − 5 to base + 4.
            spriteRenderer.sortingOrder = baseSortingOrder + UnityEngine.Random.Range(-5, 5);

            timer = 1f;
            scaleF = UnityEngine.Random.Range(1f, 1.5f);
            scale = new Vector3(scaleF, scaleF);
            color = new Color(1f, 1f, 1f, 1f);
            colorF = 1f;
            colorA = 1f;

            // Rises 15 units per second while drifting toward the centre: starting at x = 2.5 it
            // moves −2 per second, reaching 0.5 by the end of its one-second life.
            moveDir = new Vector3(-localPosition.x * .8f, 15f);
        }

        private Sprite GetRandomFireSprite() {
            // The value is always 0 to 7; the default label is there only so that every path
            // returns a sprite.
            switch (UnityEngine.Random.Range(0, 8)) {
                default:
                case 0: return SpriteHolder.instance.s_Particle_Fire_1;
                case 1: return SpriteHolder.instance.s_Particle_Fire_2;
                case 2: return SpriteHolder.instance.s_Particle_Fire_3;
                case 3: return SpriteHolder.instance.s_Particle_Fire_4;
                case 4: return SpriteHolder.instance.s_Particle_Fire_5;
                case 5: return SpriteHolder.instance.s_Particle_Fire_6;
                case 6: return SpriteHolder.instance.s_Particle_Fire_7;
                case 7: return SpriteHolder.instance.s_Particle_Fire_8;
            }
        }

        public void Update() {
            if (dead) return;

            // Each second the scale loses 1 (from 1–1.5 down to 0–0.5), brightness reaches 0 at
            // about 0.77 s, and alpha reaches 0 at 1 s.
            transform.localPosition += moveDir * Time.deltaTime;
            scaleF -= 1f * Time.deltaTime;
            scale.x = scaleF;
            scale.y = scaleF;
            transform.localScale = scale;
            colorF -= 1.3f * Time.deltaTime;
            color.r = colorF;
            color.g = colorF;
            color.b = colorF;
            colorA -= 1f * Time.deltaTime;
            color.a = colorA;
            spriteRenderer.color = color;

            timer -= Time.deltaTime;
            // Flagging dead lets the pit's list drop this particle; the early return keeps later
            // calls away from the destroyed transform.
            if (timer < 0f) {
                dead = true;
                GameObject.Destroy(transform.gameObject);
            }
        }
    }

    /// <summary>
    /// Follows the same one-second life as Fire, but rises at only 8 units per second, keeps the
    /// unmodified base sort order and always uses the round fire sprite.
    /// </summary>
    private class FireBase {

        public bool dead;

        private Transform transform;
        private float timer;
        private SpriteRenderer spriteRenderer;
        private Vector3 scale;
        private float scaleF;
        private Color color;
        private float colorF;
        private float colorA;
        private Vector3 moveDir;

        public FireBase(Transform parent, Vector3 localPosition, int baseSortingOrder) {
            GameObject fireGameObject = new GameObject("FireBase", typeof(SpriteRenderer));
            transform = fireGameObject.transform;
            transform.parent = parent;
            transform.localScale = Vector3.one;
            transform.localPosition = localPosition;
            spriteRenderer = fireGameObject.GetComponent<SpriteRenderer>();
            spriteRenderer.sprite = GetRandomFireSprite();
            spriteRenderer.sortingOrder = baseSortingOrder;

            timer = 1f;
            scaleF = UnityEngine.Random.Range(1f, 1.5f);
            scale = new Vector3(scaleF, scaleF);
            color = new Color(1f, 1f, 1f, 1f);
            colorF = 1f;
            colorA = 1f;

            // Rises at 8 units per second against Fire's 15, with the same pull toward the centre.
            moveDir = new Vector3(-localPosition.x * .8f, 8f);
        }

        private Sprite GetRandomFireSprite() {
            switch (UnityEngine.Random.Range(0, 8)) {
                default:
                case 0: return SpriteHolder.instance.s_Particle_Fire_Round_1;
                case 1: return SpriteHolder.instance.s_Particle_Fire_Round_1;
                case 2: return SpriteHolder.instance.s_Particle_Fire_Round_1;
                case 3: return SpriteHolder.instance.s_Particle_Fire_Round_1;
                case 4: return SpriteHolder.instance.s_Particle_Fire_Round_1;
                case 5: return SpriteHolder.instance.s_Particle_Fire_Round_1;
                case 6: return SpriteHolder.instance.s_Particle_Fire_Round_1;
                case 7: return SpriteHolder.instance.s_Particle_Fire_Round_1;
            }
        }

        public void Update() {
            if (dead) return;

            transform.localPosition += moveDir * Time.deltaTime;
            scaleF -= 1f * Time.deltaTime;
            scale.x = scaleF;
            scale.y = scaleF;
            transform.localScale = scale;
            colorF -= 1.3f * Time.deltaTime;
            color.r = colorF;
            color.g = colorF;
            color.b = colorF;
            colorA -= 1f * Time.deltaTime;
            color.a = colorA;
            spriteRenderer.color = color;

            timer -= Time.deltaTime;
            if (timer < 0f) {
                dead = true;
                GameObject.Destroy(transform.gameObject);
            }
        }
    }
}
