using Pathfinding;
using UnityEngine;

/// <summary>
/// Requires a Seeker on the same object. The path is computed asynchronously, so Update waits until
/// OnPathComplete stores it.
/// </summary>
public class Test_Pathfinder : MonoBehaviour {

    private Path path;
    private float speed = 20f;
    private const float nextWaypointDistance = 5f;
    private int currentWaypoint = 0;

	void Start() {
        Seeker seeker = transform.GetComponent<Seeker>();
        seeker.StartPath(transform.position, new Vector3(76,38), OnPathComplete);
	}

	void Update() {
        if (path == null) {
            return;
        }

        if (currentWaypoint >= path.vectorPath.Count) {
            Debug.Log("End Of Path Reached");
            path = null;
            return;
        }

        // Direction to the next waypoint
        Vector3 dir = (path.vectorPath[currentWaypoint] - transform.position).normalized;
        transform.position += dir * speed * Time.deltaTime;

        // Check if we are close enough to the next waypoint
        // If we are, proceed to follow the next waypoint
        if (Vector3.Distance(transform.position, path.vectorPath[currentWaypoint]) < nextWaypointDistance) {
            // A waypoint counts as reached within 5 units. The early return means movement toward
            // the new waypoint starts next frame.
            currentWaypoint++;
            return;
        }

    }

    private void OnPathComplete(Path p) {
        path = p;
    }

}
