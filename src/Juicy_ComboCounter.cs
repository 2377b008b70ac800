using UnityEngine;

/// <summary>
/// The player's on-screen combo counter.
/// </summary>
public class Juicy_ComboCounter {

    // The run of hits drops when no hit lands for this long, as the hit counter's does
    private const float DROP_TIME = 3f;

    private static int counter;
    private static float lastAddTime;

    public static int GetCounter() {
        if (Time.time - lastAddTime > DROP_TIME) return 0;
        return counter;
    }

    public static void Add(int amount) {
        counter = GetCounter() + amount;
        lastAddTime = Time.time;
    }

    public static void Reset() {
        counter = 0;
    }
}
