using System.Collections.Generic;
using UnityEngine;

// Moves an overmap unit towards a target through delegates, so the unit keeps its own position.
// The way is asked of MyPathfinding; the unit then walks it at its speed in simulation time
// (Overmap.deltaTime), so a paused map holds it still.
public class Overmap_Movement {

    // MoveTo1s is called every update with the unit's current goal; the way is searched again at
    // most once a second (a chased target moves on meanwhile).
    private const float PATH_REFRESH_TIME = 1f;

    private MyUtils.DelVector3 getPosition;
    private System.Action<Vector3> setPosition;
    private float speed;

    private List<Vector3> pathVectorList;
    private int pathIndex;
    private float pathRefreshTimer;

    public Overmap_Movement(MyUtils.DelVector3 getPosition, System.Action<Vector3> setPosition, float speed) {
        this.getPosition = getPosition;
        this.setPosition = setPosition;
        this.speed = speed;
    }

    public void SetSpeed(float speed) {
        this.speed = speed;
    }

    public void Update() {
        pathRefreshTimer -= Overmap.deltaTime;
        if (pathVectorList == null) return;

        Vector3 position = getPosition();
        float moveAmount = speed * Overmap.deltaTime;
        // A step that reaches a point goes on towards the next one with what is left of it.
        while (moveAmount > 0f && pathIndex < pathVectorList.Count) {
            Vector3 target = pathVectorList[pathIndex];
            target.z = position.z;
            float distance = Vector3.Distance(position, target);
            if (distance <= moveAmount) {
                position = target;
                moveAmount -= distance;
                pathIndex++;
            } else {
                position += (target - position).normalized * moveAmount;
                moveAmount = 0f;
            }
        }
        setPosition(position);

        if (pathIndex >= pathVectorList.Count) {
            // Arrived
            pathVectorList = null;
        }
    }

    public void MoveTo1s(Vector3 position) {
        if (pathVectorList != null && pathRefreshTimer > 0f) return;
        pathRefreshTimer = PATH_REFRESH_TIME;

        List<Vector3> path = MyPathfinding.instance.FindPath(getPosition(), position);
        if (path == null) {
            // No way over open cells (the unit or its goal stands off them): it heads straight
            // for the goal.
            path = new List<Vector3>() { position };
        }
        pathVectorList = path;
        pathIndex = 0;
    }

    public void StopMoving() {
        pathVectorList = null;
    }
}
