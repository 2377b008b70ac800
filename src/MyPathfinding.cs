using System.Collections.Generic;
using UnityEngine;

// Overmap path grid of width x height cells, read from a region colour-area texture. The map
// builds one when it is made or loaded (the instance is kept in MyPathfinding.instance); overmap
// units walk its cells. A cell is open where the texture under its centre has a colour (every
// region has one) and closed where it is black, which is no region (a blank texture reads black
// everywhere), or where a wall stands (OvermapBuilder.Build_Walls).
public class MyPathfinding {

    public static MyPathfinding instance;

    // Map units per texture pixel: 70 units for 100 pixels, the scale Region reads its area
    // textures with.
    private const float UNITS_PER_PIXEL = 70f / 100f;

    private const int MOVE_STRAIGHT_COST = 10;
    private const int MOVE_DIAGONAL_COST = 14;

    private int width;
    private int height;
    private float cellWidth;
    private float cellHeight;
    private MapPos[,] grid;
    private int searchId;

    public MyPathfinding(int width, int height, Texture2D texRegionColorAreas) {
        instance = this;
        this.width = width;
        this.height = height;

        int texWidth = texRegionColorAreas.width;
        int texHeight = texRegionColorAreas.height;
        cellWidth = texWidth * UNITS_PER_PIXEL / width;
        cellHeight = texHeight * UNITS_PER_PIXEL / height;

        // Every region colour differs from black by at least 20 on one channel, so black within 5
        // is never a region.
        Color black = new Color(0f, 0f, 0f, 1f);
        grid = new MapPos[width, height];
        for (int x = 0; x < width; x++) {
            for (int y = 0; y < height; y++) {
                int pixelX = (int)((x + .5f) * texWidth / width);
                int pixelY = (int)((y + .5f) * texHeight / height);
                bool isWalkable = !MyUtils.IsColorSimilar255(texRegionColorAreas.GetPixel(pixelX, pixelY), black, 5);
                grid[x, y] = new MapPos(x, y, isWalkable);
            }
        }
    }

    private MapPos GetMapPos(Vector3 worldPosition) {
        int x = Mathf.FloorToInt(worldPosition.x / cellWidth);
        int y = Mathf.FloorToInt(worldPosition.y / cellHeight);
        if (x < 0 || y < 0 || x >= width || y >= height) return null;
        return grid[x, y];
    }

    private Vector3 GetWorldPosition(MapPos mapPos) {
        return new Vector3((mapPos.x + .5f) * cellWidth, (mapPos.y + .5f) * cellHeight);
    }

    // Outside the grid counts as closed.
    public bool IsWalkable(Vector3 worldPosition) {
        MapPos mapPos = GetMapPos(worldPosition);
        return mapPos != null && mapPos.isWalkable;
    }

    public void SetWalkable(Vector3 worldPosition, bool isWalkable) {
        MapPos mapPos = GetMapPos(worldPosition);
        if (mapPos != null) {
            mapPos.isWalkable = isWalkable;
        }
    }

    // True when every cell on the straight line is open.
    private bool IsLineWalkable(Vector3 start, Vector3 end) {
        float distance = Vector3.Distance(start, end);
        float step = Mathf.Min(cellWidth, cellHeight) * .5f;
        int steps = Mathf.CeilToInt(distance / step);
        for (int i = 0; i <= steps; i++) {
            Vector3 position = steps == 0 ? end : Vector3.Lerp(start, end, (float)i / steps);
            if (!IsWalkable(position)) return false;
        }
        return true;
    }

    // The way from start to end over open cells, as the points to walk through (the end itself
    // last); null when there is none: the start or the end is not on an open cell, or no open
    // cells join them. A straight line over open cells is taken as it is.
    public List<Vector3> FindPath(Vector3 start, Vector3 end) {
        MapPos startPos = GetMapPos(start);
        MapPos endPos = GetMapPos(end);
        if (startPos == null || endPos == null || !startPos.isWalkable || !endPos.isWalkable) return null;

        if (IsLineWalkable(start, end)) {
            return new List<Vector3>() { end };
        }

        List<MapPos> mapPosPath = FindPath(startPos, endPos);
        if (mapPosPath == null) return null;

        List<Vector3> path = new List<Vector3>();
        // The first cell is the one the unit stands in; the last is replaced by the end itself.
        for (int i = 1; i < mapPosPath.Count - 1; i++) {
            path.Add(GetWorldPosition(mapPosPath[i]));
        }
        path.Add(end);
        return path;
    }

    // A* over the cells, in eight directions; a diagonal step may not cut a closed corner.
    private List<MapPos> FindPath(MapPos startPos, MapPos endPos) {
        searchId++;
        // A binary heap on fCost; a cell is pushed again when a cheaper way to it is found, and the
        // older entry is skipped when it comes out.
        List<MapPos> openHeap = new List<MapPos>();
        List<int> openHeapCost = new List<int>();
        Touch(startPos);
        startPos.gCost = 0;
        startPos.hCost = GetDistanceCost(startPos, endPos);
        startPos.fCost = startPos.hCost;
        HeapPush(openHeap, openHeapCost, startPos, startPos.fCost);

        while (openHeap.Count > 0) {
            int cost;
            MapPos current = HeapPop(openHeap, openHeapCost, out cost);
            if (current.isClosed || cost != current.fCost) continue;
            if (current == endPos) {
                return GetPath(endPos);
            }
            current.isClosed = true;

            for (int dx = -1; dx <= 1; dx++) {
                for (int dy = -1; dy <= 1; dy++) {
                    if (dx == 0 && dy == 0) continue;
                    int x = current.x + dx;
                    int y = current.y + dy;
                    if (x < 0 || y < 0 || x >= width || y >= height) continue;
                    MapPos neighbour = grid[x, y];
                    if (!neighbour.isWalkable) continue;
                    if (dx != 0 && dy != 0 && (!grid[current.x + dx, current.y].isWalkable || !grid[current.x, current.y + dy].isWalkable)) continue;
                    Touch(neighbour);
                    if (neighbour.isClosed) continue;

                    int gCost = current.gCost + (dx != 0 && dy != 0 ? MOVE_DIAGONAL_COST : MOVE_STRAIGHT_COST);
                    if (gCost < neighbour.gCost) {
                        neighbour.cameFrom = current;
                        neighbour.gCost = gCost;
                        neighbour.hCost = GetDistanceCost(neighbour, endPos);
                        neighbour.fCost = gCost + neighbour.hCost;
                        HeapPush(openHeap, openHeapCost, neighbour, neighbour.fCost);
                    }
                }
            }
        }
        // Out of cells to try
        return null;
    }

    private static void HeapPush(List<MapPos> heap, List<int> heapCost, MapPos mapPos, int cost) {
        heap.Add(mapPos);
        heapCost.Add(cost);
        int i = heap.Count - 1;
        while (i > 0) {
            int parent = (i - 1) / 2;
            if (heapCost[parent] <= heapCost[i]) break;
            Swap(heap, heapCost, i, parent);
            i = parent;
        }
    }

    private static MapPos HeapPop(List<MapPos> heap, List<int> heapCost, out int cost) {
        MapPos top = heap[0];
        cost = heapCost[0];
        int last = heap.Count - 1;
        heap[0] = heap[last];
        heapCost[0] = heapCost[last];
        heap.RemoveAt(last);
        heapCost.RemoveAt(last);
        int i = 0;
        while (true) {
            int left = i * 2 + 1;
            int right = left + 1;
            int smallest = i;
            if (left < heap.Count && heapCost[left] < heapCost[smallest]) smallest = left;
            if (right < heap.Count && heapCost[right] < heapCost[smallest]) smallest = right;
            if (smallest == i) break;
            Swap(heap, heapCost, i, smallest);
            i = smallest;
        }
        return top;
    }

    private static void Swap(List<MapPos> heap, List<int> heapCost, int a, int b) {
        MapPos mapPos = heap[a];
        heap[a] = heap[b];
        heap[b] = mapPos;
        int cost = heapCost[a];
        heapCost[a] = heapCost[b];
        heapCost[b] = cost;
    }

    // Resets a cell's search data the first time this search reaches it.
    private void Touch(MapPos mapPos) {
        if (mapPos.searchId == searchId) return;
        mapPos.searchId = searchId;
        mapPos.gCost = int.MaxValue;
        mapPos.cameFrom = null;
        mapPos.isClosed = false;
    }

    private List<MapPos> GetPath(MapPos endPos) {
        List<MapPos> path = new List<MapPos>();
        for (MapPos mapPos = endPos; mapPos != null; mapPos = mapPos.cameFrom) {
            path.Add(mapPos);
        }
        path.Reverse();
        return path;
    }

    private int GetDistanceCost(MapPos a, MapPos b) {
        int xDistance = Mathf.Abs(a.x - b.x);
        int yDistance = Mathf.Abs(a.y - b.y);
        int remaining = Mathf.Abs(xDistance - yDistance);
        return MOVE_DIAGONAL_COST * Mathf.Min(xDistance, yDistance) + MOVE_STRAIGHT_COST * remaining;
    }
}
