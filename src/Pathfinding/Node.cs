/*
 * Declares an empty Node class whose use is a compile error, pointing to GraphNode.
 */
using UnityEngine;

namespace Pathfinding {
	[System.Obsolete("This class has been replaced with GraphNode, it may be removed in future versions", true)]
	public class Node {}
}
