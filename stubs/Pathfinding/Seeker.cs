// Stand-in for the A* Pathfinding Project's Seeker: asks AstarPath for paths and calls back with them.
using UnityEngine;

namespace Pathfinding
{
    public class Seeker : MonoBehaviour
    {
        Path currentPath;

        // The callback comes from AstarPath's Update, not from this call. A new request cancels
        // the one still pending (its callback never comes), as in the real Seeker.
        public Path StartPath(Vector3 start, Vector3 end, OnPathDelegate callback)
        {
            if (currentPath != null) currentPath.canceled = true;
            Path path = new Path(start, end, this, callback);
            if (AstarPath.active == null)
            {
                Debug.LogError("There is no AstarPath object in the scene or it has not been initialized yet");
                return path;
            }
            currentPath = path;
            AstarPath.active.QueuePath(path);
            return path;
        }

        internal void OnPathComplete(Path path)
        {
            // A seeker destroyed meanwhile gets nothing.
            if (this == null || path.canceled) return;
            if (currentPath == path) currentPath = null;
            if (path.callback != null) path.callback(path);
        }
    }
}
