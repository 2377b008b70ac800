// Stand-in for the A* Pathfinding Project's Polygon: 2D geometry helpers.
using UnityEngine;

namespace Pathfinding
{
    public static class Polygon
    {
        // True when p lies on the clockwise side of the line a -> b (the cross product of b - a
        // and p - a is negative): the side NRVOAgent turns its cone leg toward with ang + ang1.
        public static bool Left(Vector2 a, Vector2 b, Vector2 p)
        {
            return (b.x - a.x) * (p.y - a.y) - (p.x - a.x) * (b.y - a.y) < 0;
        }
    }
}
