using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One dash trail of Combo_SuperSlash (the t_pfEffect_SuperSlash_Dash prefab), from one position to
/// the next: it stretches along the dash in the given time, stays while the slash goes on and
/// fades once all dashes are spawned.
/// </summary>
public class Effect_SuperSlash_Dash : MonoBehaviour {

    private const float FADE_TIME = .3f;

    // The trails of the running Super Slash
    private static List<Effect_SuperSlash_Dash> dashList = new List<Effect_SuperSlash_Dash>();

    public static void AllDashesSpawned() {
        foreach (Effect_SuperSlash_Dash dash in dashList) {
            if (dash != null) dash.fading = true;
        }
        dashList.Clear();
    }

    private float length;
    private float time;
    private float timer;
    private bool fading;

    public void Setup(Vector3 startPosition, Vector3 endPosition, float time) {
        dashList.Add(this);
        Vector3 dir = endPosition - startPosition;
        length = dir.magnitude;
        this.time = time;
        transform.position = startPosition;
        transform.localEulerAngles = new Vector3(0f, 0f, Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg);
        transform.localScale = new Vector3(0f, 1f, 1f);
    }

    // The slash runs in real time
    private void Update() {
        timer += Time.unscaledDeltaTime;
        if (!fading) {
            transform.localScale = new Vector3(length * Mathf.Clamp01(timer / time), 1f, 1f);
            return;
        }
        transform.localScale = new Vector3(length, transform.localScale.y - Time.unscaledDeltaTime / FADE_TIME, 1f);
        if (transform.localScale.y <= 0f) Destroy(gameObject);
    }
}
