using System.Collections.Generic;
using UnityEngine;

// A position on a movement path: one cell of the MyPathfinding grid, with what the A* search
// keeps for it while a path is looked for.
public class MapPos {

    public int x;
    public int y;
    public bool isWalkable;

    // Search data, reset at the start of each search
    public int gCost;
    public int hCost;
    public int fCost;
    public MapPos cameFrom;
    public int searchId;
    public bool isClosed;

    public MapPos(int x, int y, bool isWalkable) {
        this.x = x;
        this.y = y;
        this.isWalkable = isWalkable;
    }
}
