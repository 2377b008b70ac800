/*
 * Draws a spinning rock on the overmap. Spawn instantiates the rock prefab and calls Setup, which
 * places it at a random starting angle. Each MyUpdate follows the rock's position and turns it
 * about z.
 */
using System;
using UnityEngine;

public class OvermapHandler_Rock : MonoBehaviour {
    public Overmap_Rock overmapRock;
    private float rot;

    private Vector3 eulerAngles;

    public void Setup(Overmap_Rock overmapRock) {
        this.overmapRock = overmapRock;

        transform.localPosition = overmapRock.GetPosition();

        // The integer overload of Random.Range excludes the maximum, so the start angle is a whole
        // number from 0 to 359.
        rot = UnityEngine.Random.Range(0, 360);
        eulerAngles = new Vector3(0, 0, rot);
        transform.localEulerAngles = eulerAngles;
    }

    public void MyUpdate() {
        transform.localPosition = overmapRock.GetPosition();

        // The spin is 720 degrees per unit of Overmap.deltaTime, so a step of 0.5 adds one full
        // turn.
        rot += 720 * Overmap.deltaTime;
        eulerAngles.z = rot;
        transform.localEulerAngles = eulerAngles;
    }

    public Vector3 GetPosition() {
        return overmapRock.GetPosition();
    }

    public void DestroySelf() {
        UnityEngine.Object.Destroy(gameObject);
    }

    public static OvermapHandler_Rock Spawn(Overmap_Rock overmapRock) {
        Transform t = UnityEngine.Object.Instantiate(Resource_Loader.Load("Overmap/pfOvermapHandler_Rock")).transform;
        t.parent = OvermapHandler.instance.transform;

        OvermapHandler_Rock ret = t.GetComponent<OvermapHandler_Rock>();
        ret.Setup(overmapRock);

        return ret;
    }
}
