// Stand-in for the A* Pathfinding Project's AstarPath: the scene's pathfinder, its graph and its path queue.
using System.Collections.Generic;
using Pathfinding;
using UnityEngine;

public class AstarPath : MonoBehaviour
{
    public static AstarPath active;

    AstarData data;
    readonly List<Path> pathQueue = new List<Path>();

    public AstarData astarData
    {
        get
        {
            if (data == null) data = new AstarData();
            return data;
        }
    }

    // The graph is scanned at once, as the inspector's Scan On Startup (on by default) does.
    void Awake()
    {
        active = this;
        Scan();
    }

    void OnDestroy()
    {
        if (active == this) active = null;
    }

    // Checks every node of the grid against the obstacle colliders.
    public void Scan()
    {
        astarData.gridGraph.Scan();
    }

    // Checks again the nodes that the bounds touch (say, a gate whose collider was just removed).
    public void UpdateGraphs(Bounds bounds)
    {
        astarData.gridGraph.UpdateArea(bounds);
    }

    internal void QueuePath(Path path)
    {
        pathQueue.Add(path);
    }

    // Paths asked for are searched here, a frame after the request at most, and handed back to
    // their seekers: as the real pathfinder returns its paths from its own Update.
    void Update()
    {
        if (pathQueue.Count == 0) return;
        Path[] pathArr = pathQueue.ToArray();
        pathQueue.Clear();
        foreach (Path path in pathArr)
        {
            astarData.gridGraph.Search(path);
            path.seeker.OnPathComplete(path);
        }
    }
}
