/*
 * Destroys its object after 20 seconds of scaled time, or after the time set by SetTimer once
 * Awake has run.
 */
using UnityEngine;

public class Effect_BoostMinionsFire : MonoBehaviour {

    private float timer;

    private void Awake() {
        timer = 20f;
    }

    public void SetTimer(float timer) {
        this.timer = timer;
    }

    private void Update() {
        timer -= Time.deltaTime;

        if (timer <= 0f) {
            GameObject.Destroy(gameObject);
        }
    }
}
