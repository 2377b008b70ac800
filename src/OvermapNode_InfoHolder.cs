/*
 * Lets a scene object carry one overmap node's settings, editable in the Inspector.
 */
using UnityEngine;

public class OvermapNode_InfoHolder : MonoBehaviour {
    public OvermapNode_Info overmapNodeInfo;
}
