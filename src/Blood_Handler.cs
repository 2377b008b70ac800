using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Blood splatters on the battle ground, reset and ticked by GameHandler.
/// </summary>
public class Blood_Handler {

    // A splatter runs along the ground for a moment, then dries where it stopped
    private class Blood {
        public Vector3 position;
        public Vector3 dir;
        public float timer;
    }

    private const float FLOW_TIME = .3f;
    private const float FLOW_SPEED = 40f;

    private static List<Blood> flowingList = new List<Blood>();

    public static void ResetStatic() {
        flowingList = new List<Blood>();
    }

    public static void Update_Static() {
        for (int i = 0; i < flowingList.Count; i++) {
            Blood blood = flowingList[i];
            blood.position += blood.dir * FLOW_SPEED * Time.deltaTime;
            blood.timer -= Time.deltaTime;
            if (blood.timer <= 0f) {
                flowingList.RemoveAt(i);
                i--;
            }
        }
    }

    public static void SpawnBlood(Vector3 position, Vector3 dir) {
        Blood blood = new Blood();
        blood.position = position;
        blood.dir = dir;
        blood.timer = FLOW_TIME;
        flowingList.Add(blood);
    }
}
