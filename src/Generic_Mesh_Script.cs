using UnityEngine;

/// <summary>
/// Batches many sprites of one kind into a single mesh.
/// </summary>
public class Generic_Mesh_Script : MonoBehaviour {

    // meshName names the mesh to add to; the quad is placed at position, turned by rotation
    // degrees, with uvIndex picking its sprite, at depth z, sized scale.
    public static void AddGeneric(string meshName, Vector3 position, float rotation, int uvIndex, float z, Vector3 scale, bool skipRefresh) {
        throw new System.NotImplementedException();
    }
}
