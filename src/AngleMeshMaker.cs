/*
 * Builds a flat fan-shaped mesh in the local XY plane: rim points spread over setupAngle degrees
 * at radius distance are each joined to a center vertex, and Awake builds a 45 degree, 20 unit
 * fan.
 */
using UnityEngine;

public class AngleMeshMaker : MonoBehaviour {

	private Vector3[] vertices;
	private Vector2[] vertices2d;
	private int[] triangles;
	private Mesh mesh;

	private int RaysToShoot = 128;

	private void Awake() {
		Setup(45,20);
	}

	public void Setup(int setupAngle,float distance) {
		mesh = GetComponent<MeshFilter>().mesh;

		// There is one ray per two degrees. For 45 degrees that gives 22.5, which Mathf.RoundToInt
		// rounds to the even 22.
		RaysToShoot = Mathf.RoundToInt(setupAngle / 2f);
		vertices2d = new Vector2[RaysToShoot];
		int i = 0;
		float angleInDegrees = setupAngle * (2 * Mathf.PI) / 360f;
		// The span above is in radians. With X = sin and Y = cos, this start puts the first ray
		// half the span above local +X, and each later ray turns clockwise by span / RaysToShoot.
		float angleRad = (Mathf.PI / 2f) - angleInDegrees / 2f;
		float angleIncrease = angleInDegrees / RaysToShoot;

		for (i = 0; i < RaysToShoot; i++) {

			float X = Mathf.Sin(angleRad);
			float Y = Mathf.Cos(angleRad);

			angleRad += angleIncrease;

			Vector3 dir = new Vector3(X, Y);
			Vector3 vertex = dir * distance;
			vertices2d[i] = new Vector2(vertex.x, vertex.y);
		}

		//resize arrays
		Vector2[] newUVs = new Vector2[vertices2d.Length + 1];
		Vector3[] verticies3d = new Vector3[vertices2d.Length + 1];

		for (int ix = 0; ix < verticies3d.Length - 1; ix++) {
			verticies3d[ix] = new Vector3(vertices2d[ix].x, vertices2d[ix].y);
		}

		triangles = new int[verticies3d.Length * 3];

		i = -1;

		// Each triple is (center, i + 1, i), where the center is the last vertex index.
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

		verticies3d[verticies3d.Length - 1] = new Vector3(0, 0);

		// Only a near-full circle fills the last triple, which joins the last rim point back to
		// rim point 0.
		if (setupAngle >= 359) {
			triangles[triangles.Length - 3] = verticies3d.Length - 1;
			triangles[triangles.Length - 2] = 0;
			triangles[triangles.Length - 1] = i - 1;
		}

		// Reversing the whole list flips every triangle's winding, and the winding sets which side
		// Unity renders as the front.
		int[] triangles2 = new int[triangles.Length];

		for (i = 0; i < triangles.Length; i++) {
			triangles2[i] = triangles[triangles.Length - 1 - i];
		}
		//clear mesh
		mesh.triangles = null;

		//add Calcuated variables
		mesh.vertices = verticies3d;
		mesh.triangles = triangles2;
		mesh.uv = newUVs;

		//recalc normals
		mesh.RecalculateNormals();

	}




}
