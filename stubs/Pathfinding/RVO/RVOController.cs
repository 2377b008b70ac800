// Stand-in for the A* Pathfinding Project's RVOController: marks an object as driven by local avoidance.
using UnityEngine;

namespace Pathfinding.RVO
{
    public class RVOController : MonoBehaviour
    {
    }
}
