using UnityEngine;

/// <summary>
/// A Twitch screamer (the t_pfScreamer prefab): a unit sprite carrying a chatter's name that runs
/// across the screen.
/// </summary>
public class Screamer : MonoBehaviour {

    public void Setup(int index, Vector3 direction, Material spriteSheet, string text) {
        throw new System.NotImplementedException();
    }
}
