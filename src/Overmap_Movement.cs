using System.Collections.Generic;
using UnityEngine;

// Moves an overmap unit towards a target through delegates, so the unit keeps its own position.
public class Overmap_Movement {

    private MyUtils.DelVector3 getPosition;
    private System.Action<Vector3> setPosition;
    private float speed;

    public Overmap_Movement(MyUtils.DelVector3 getPosition, System.Action<Vector3> setPosition, float speed) {
        this.getPosition = getPosition;
        this.setPosition = setPosition;
        this.speed = speed;
    }

    public void SetSpeed(float speed) {
        this.speed = speed;
    }

    public void Update() {
        throw new System.NotImplementedException();
    }

    public void MoveTo1s(Vector3 position) {
        throw new System.NotImplementedException();
    }

    public void StopMoving() {
        throw new System.NotImplementedException();
    }
}
