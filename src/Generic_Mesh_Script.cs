using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Batches many sprites of one kind into a single mesh.
/// </summary>
public class Generic_Mesh_Script : MonoBehaviour {

    // The mesh objects of the scene by name, as they wake or are made.
    private static Dictionary<string, Generic_Mesh_Script> instanceDic = new Dictionary<string, Generic_Mesh_Script>();

    // One quad of the mesh.
    private struct Quad {
        public Vector3 position;
        public float rotation;
        public float z;
        public Vector3 scale;
    }

    private List<Quad> quadList = new List<Quad>();
    private bool needsRefresh;

    private void Awake() {
        instanceDic[gameObject.name] = this;
    }

    // meshName names the mesh to add to; the quad is placed at position, turned by rotation
    // degrees, with uvIndex picking its sprite, at depth z, sized scale. skipRefresh leaves the
    // mesh to be rebuilt once at the end of the frame, for many quads added in a row.
    public static void AddGeneric(string meshName, Vector3 position, float rotation, int uvIndex, float z, Vector3 scale, bool skipRefresh) {
        Generic_Mesh_Script genericMeshScript = GetInstance(meshName);
        Quad quad = new Quad();
        quad.position = position;
        quad.rotation = rotation;
        quad.z = z;
        quad.scale = scale;
        genericMeshScript.quadList.Add(quad);
        if (skipRefresh) {
            genericMeshScript.needsRefresh = true;
        } else {
            genericMeshScript.Refresh();
        }
    }

    // The scene's object of that name (its Awake may not have run yet when another Awake adds to
    // it); when the scene has none, one is made.
    private static Generic_Mesh_Script GetInstance(string meshName) {
        Generic_Mesh_Script genericMeshScript;
        // Unity's null check: an instance of an earlier scene is gone.
        if (instanceDic.TryGetValue(meshName, out genericMeshScript) && genericMeshScript != null) {
            return genericMeshScript;
        }
        GameObject meshGameObject = GameObject.Find(meshName);
        genericMeshScript = meshGameObject != null ? meshGameObject.GetComponent<Generic_Mesh_Script>() : null;
        if (genericMeshScript == null) {
            meshGameObject = new GameObject(meshName, typeof(MeshFilter), typeof(MeshRenderer), typeof(Generic_Mesh_Script));
            genericMeshScript = meshGameObject.GetComponent<Generic_Mesh_Script>();
        }
        instanceDic[meshName] = genericMeshScript;
        return genericMeshScript;
    }

    private void LateUpdate() {
        if (needsRefresh) {
            Refresh();
        }
    }

    // Four corners per quad, in this object's space, and two triangles.
    private void Refresh() {
        needsRefresh = false;
        Mesh mesh = GetComponent<MeshFilter>().mesh;

        Vector3[] vertices = new Vector3[quadList.Count * 4];
        Vector2[] uv = new Vector2[quadList.Count * 4];
        int[] triangles = new int[quadList.Count * 6];
        for (int i = 0; i < quadList.Count; i++) {
            Quad quad = quadList[i];
            Quaternion rotation = Quaternion.Euler(0f, 0f, quad.rotation);
            Vector3 halfSize = new Vector3(quad.scale.x / 2f, quad.scale.y / 2f);
            Vector3[] cornerArr = new Vector3[] {
                new Vector3(-halfSize.x, halfSize.y),
                new Vector3(halfSize.x, halfSize.y),
                new Vector3(halfSize.x, -halfSize.y),
                new Vector3(-halfSize.x, -halfSize.y),
            };
            for (int c = 0; c < 4; c++) {
                Vector3 world = quad.position + rotation * cornerArr[c];
                world.z = quad.z;
                vertices[i * 4 + c] = transform.InverseTransformPoint(world);
            }

            // The sheet's layout (which part of the texture each uvIndex names) is art that is
            // not here, so every quad maps the whole texture.
            uv[i * 4 + 0] = new Vector2(0f, 1f);
            uv[i * 4 + 1] = new Vector2(1f, 1f);
            uv[i * 4 + 2] = new Vector2(1f, 0f);
            uv[i * 4 + 3] = new Vector2(0f, 0f);

            triangles[i * 6 + 0] = i * 4 + 0;
            triangles[i * 6 + 1] = i * 4 + 1;
            triangles[i * 6 + 2] = i * 4 + 2;
            triangles[i * 6 + 3] = i * 4 + 0;
            triangles[i * 6 + 4] = i * 4 + 2;
            triangles[i * 6 + 5] = i * 4 + 3;
        }
        mesh.triangles = new int[0];
        mesh.vertices = vertices;
        mesh.uv = uv;
        mesh.triangles = triangles;
        mesh.RecalculateBounds();
    }
}
