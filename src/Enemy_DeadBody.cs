using System.Collections.Generic;
using UnityEngine;

/*
 * Flying dead body of a killed unit, on a pooled object (GameHandler.SpawnUnit_DeadBody)
 * GameHandler adds a fresh one on every reuse of the object
**/
public class Enemy_DeadBody : MonoBehaviour {

    // How long the body flies and how fast it starts, how long it then lies on the ground
    private const float FLY_TIME = .4f;
    private const float FLY_SPEED = 120f;
    private const float LIE_TIME = 8f;

    // Flies off in a random direction instead of away from fromPos (set during Combo_SuperSlash)
    public bool useRandomDir;

    private Vector3 dir;
    private float timer;

    public void Setup(int level, Material spriteSheetMaterial, Vector3 fromPos) {
        transform.Find("Sprite").GetComponent<SpriteRenderer>().material = spriteSheetMaterial;
        dir = (transform.position - fromPos).normalized;
        timer = 0f;
    }

    private void Update() {
        timer += Time.deltaTime;
        if (timer < FLY_TIME) {
            if (useRandomDir) {
                dir = MyUtils.GetRandomDir();
                useRandomDir = false;
            }
            transform.position += dir * FLY_SPEED * (1f - timer / FLY_TIME) * Time.deltaTime;
        } else if (timer >= FLY_TIME + LIE_TIME) {
            // The pooled object goes back to the pool; its next use brings a body of its own
            gameObject.SetActive(false);
            Destroy(this);
        }
    }
}
