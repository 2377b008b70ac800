/*
 * On wake, centres the camera on GameHandler's overmap node, keeping its z; skipped when no node.
 */
using UnityEngine;

public class GameSceneOvermapCamera : MonoBehaviour
{
    void Awake()
    {
        if (GameHandler.overmapNode == null) return;
        Vector3 pos = GameHandler.overmapNode.GetPosition();
        pos.z = transform.localPosition.z;
        transform.localPosition = pos;
    }
}
