// Stand-in for the A* Pathfinding Project's Path: one search from a start point to an end point.
using System.Collections.Generic;
using UnityEngine;

namespace Pathfinding
{
    public delegate void OnPathDelegate(Path p);

    public class Path
    {
        // The way to walk, start to end; empty when no path was found.
        public List<Vector3> vectorPath = new List<Vector3>();

        internal readonly Vector3 startPoint;
        internal readonly Vector3 endPoint;
        internal readonly Seeker seeker;
        internal readonly OnPathDelegate callback;
        internal bool canceled;

        internal Path(Vector3 startPoint, Vector3 endPoint, Seeker seeker, OnPathDelegate callback)
        {
            this.startPoint = startPoint;
            this.endPoint = endPoint;
            this.seeker = seeker;
            this.callback = callback;
        }
    }
}
