using UnityEngine;

/// <summary>
/// Debris flying off where a rock lands.
/// </summary>
public class Emiter_DebrisFlying {

    // The debris flies on along the rock's way, slowing, until it settles
    private const float FLY_TIME = .5f;
    private const float FLY_SPEED = 80f;

    public static void Spawn(Vector3 position, Vector3 dir) {
        Transform debris = new GameObject("DebrisFlying").transform;
        debris.position = position;
        float timer = 0f;
        FunctionUpdater.NewFunc(() => {
            timer += Time.deltaTime;
            if (timer >= FLY_TIME) {
                Object.Destroy(debris.gameObject);
                return true;
            }
            debris.position += dir * FLY_SPEED * (1f - timer / FLY_TIME) * Time.deltaTime;
            return false;
        });
    }
}
