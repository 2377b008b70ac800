// Stand-in for the A* Pathfinding Project's AstarData: the graphs of the scene (one grid graph).
namespace Pathfinding
{
    public class AstarData
    {
        readonly GridGraph grid = new GridGraph();

        public GridGraph gridGraph { get { return grid; } }
    }
}
