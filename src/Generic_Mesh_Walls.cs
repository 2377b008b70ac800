/*
 * Replaces each child sprite of wallContainer with a mesh wall at the same position and z
 * rotation, scaling its size, then removes the child's SpriteRenderer.
 */
using UnityEngine;

public class Generic_Mesh_Walls : MonoBehaviour
{
    public Transform wallContainer;
    private void Awake()
    {
        Debug.Log("Destroying wall sprites");
        foreach (Transform tform in wallContainer)
        {
            Vector3 scale = new Vector3(tform.localScale.x * 1.94f, tform.localScale.y * 8.195f);
            Generic_Mesh_Script.AddGeneric("Mesh_Wall",tform.position, tform.eulerAngles.z, 0, 0f, scale, true);
            Destroy(tform.GetComponent<SpriteRenderer>());
        }
    }
}
