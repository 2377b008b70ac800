/*
 * Builds a flat disc mesh once in Start: 128 rim points at radius 0.75 surround a center vertex,
 * everything sits 3 units up local Y, and the same fan triangulation as AngleMeshMaker is used,
 * always closing the ring.
 */
using UnityEngine;

public class CircleMeshMaker : MonoBehaviour {



	private float distance = 0.75f;

	private Vector3[] vertices;
	private Vector2[] vertices2d;
	private int[] triangles;
	private Mesh mesh;

	private int RaysToShoot = 128;

	private float meshYoffset = 3f;

	private void Start() {
		mesh = GetComponent<MeshFilter>().mesh;

		vertices2d = new Vector2[RaysToShoot];
		int i = 0;
		float angleRad = 0f;
		// The step is 2π / 128, about 0.049 radians, and the first point lies along +Z.
		float angleIncrease = 2 * Mathf.PI / RaysToShoot;
		for (i = 0; i < RaysToShoot; i++) {

			float X = Mathf.Sin(angleRad);
			float Y = Mathf.Cos(angleRad);

			angleRad += angleIncrease;

			Vector3 dir = new Vector3(X, 0, Y);
			// Converting the world point back to local space cancels the object's scale, so an
			// unrotated object shows a 0.75 unit radius in world units; the local y is then
			// dropped.
			Vector3 vertex = transform.InverseTransformPoint(transform.position + dir * distance);
			vertices2d[i] = new Vector2(vertex.x, vertex.z);
		}

		//resize arrays
		Vector2[] newUVs = new Vector2[vertices2d.Length + 1];
		Vector3[] verticies3d = new Vector3[vertices2d.Length + 1];

		for (int ix = 0; ix < verticies3d.Length - 1; ix++) {
			verticies3d[ix] = new Vector3(vertices2d[ix].x, meshYoffset, vertices2d[ix].y);
		}

		triangles = new int[verticies3d.Length * 3];

		i = -1;

		for (int j = 0; j < triangles.Length - 3; j += 3) {
			i++;
			triangles[j] = verticies3d.Length - 1;

			if (i >= verticies3d.Length)
				triangles[j + 1] = 0;
			else
				triangles[j + 1] = i + 1;

			triangles[j + 2] = i;
		}
		i++;

		verticies3d[verticies3d.Length-1] = new Vector3(0, meshYoffset, 0);

		// The closing triangle uses i - 1 = 127, the last rim point, together with rim point 0 and
		// the center at index 128.
		triangles[triangles.Length - 3] = verticies3d.Length - 1;
		triangles[triangles.Length - 2] = 0;
		triangles[triangles.Length - 1] = i - 1;

		int[] triangles2 = new int[triangles.Length];

		for (i = 0; i < triangles.Length; i++) {
			triangles2[i] = triangles[triangles.Length - 1 - i];
		}

		//add Calcuated variables
		mesh.vertices = verticies3d;
		mesh.triangles = triangles2;
		mesh.uv = newUVs;
	}
}
