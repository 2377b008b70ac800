using System.Collections.Generic;
using UnityEngine;

// Animates a body mesh from its sprite sheet (overmap markers, hero rows in the battle windows).
// The mesh is one quad per part of the knight, facing down, its UVs on the Sprite_Tiles tiles of
// the sheet the object's renderer holds; with an animation speed the knight bobs in its idle
// animation, with 0 it stands still.
public class UnitSkeleton : MonoBehaviour {

    // One quad of the mesh: the tile it shows, its centre and size in local units (a 256 pixel
    // tile is one unit), and how much of the idle bob it follows.
    private struct Part {
        public Sprite_Tiles.Tile tile;
        public Vector2 position;
        public float size;
        public float bob;

        public Part(Sprite_Tiles.Tile tile, Vector2 position, float size, float bob) {
            this.tile = tile;
            this.position = position;
            this.size = size;
            this.bob = bob;
        }
    }

    // Idle animation frames per second at animation speed 1.
    private const float FRAME_RATE = 8f;

    // In drawing order, back to front.
    private static Part[] partArr;
    // The bob (in units) of each idle frame.
    private static float[] idleFrameArr;

    private Mesh mesh;
    private float animationSpeed;
    private float frameTimer;
    private int frame;

    // Shared setup for every UnitSkeleton; called before a body is set up.
    public static void Init_Static() {
        if (partArr != null) return;

        partArr = new Part[] {
            new Part(Sprite_Tiles.Tile.Secondary, new Vector2(-.45f, .05f), 1f, .5f),
            new Part(Sprite_Tiles.Tile.Foot, new Vector2(-.18f, -.55f), .5f, 0f),
            new Part(Sprite_Tiles.Tile.Foot, new Vector2(.18f, -.55f), .5f, 0f),
            new Part(Sprite_Tiles.Tile.Body_Down, new Vector2(0f, -.1f), 1f, .5f),
            new Part(Sprite_Tiles.Tile.Head_Down, new Vector2(0f, .45f), 1f, 1f),
            new Part(Sprite_Tiles.Tile.Hand, new Vector2(-.4f, -.15f), .5f, .75f),
            new Part(Sprite_Tiles.Tile.Weapon, new Vector2(.5f, .15f), 1f, .75f),
            new Part(Sprite_Tiles.Tile.Hand, new Vector2(.4f, -.15f), .5f, .75f),
        };

        int frameCount = 8;
        idleFrameArr = new float[frameCount];
        for (int i = 0; i < frameCount; i++) {
            idleFrameArr[i] = Mathf.Sin(i * 2f * Mathf.PI / frameCount) * .03f;
        }
    }

    public void Init(Sprite_Tiles spriteTiles, float animationSpeed) {
        Init_Static();
        this.animationSpeed = animationSpeed;
        frameTimer = 0f;
        frame = 0;

        MeshFilter meshFilter = GetComponent<MeshFilter>();
        if (meshFilter == null) {
            meshFilter = gameObject.AddComponent<MeshFilter>();
        }
        mesh = new Mesh();

        Vector2[] uv = new Vector2[partArr.Length * 4];
        int[] triangles = new int[partArr.Length * 6];
        for (int i = 0; i < partArr.Length; i++) {
            Rect tileUV = spriteTiles.GetUV(partArr[i].tile);
            uv[i * 4 + 0] = new Vector2(tileUV.xMin, tileUV.yMin);
            uv[i * 4 + 1] = new Vector2(tileUV.xMin, tileUV.yMax);
            uv[i * 4 + 2] = new Vector2(tileUV.xMax, tileUV.yMax);
            uv[i * 4 + 3] = new Vector2(tileUV.xMax, tileUV.yMin);

            triangles[i * 6 + 0] = i * 4 + 0;
            triangles[i * 6 + 1] = i * 4 + 1;
            triangles[i * 6 + 2] = i * 4 + 2;
            triangles[i * 6 + 3] = i * 4 + 0;
            triangles[i * 6 + 4] = i * 4 + 2;
            triangles[i * 6 + 5] = i * 4 + 3;
        }
        mesh.vertices = GetFrameVertices(frame);
        mesh.uv = uv;
        mesh.triangles = triangles;
        mesh.RecalculateBounds();
        meshFilter.mesh = mesh;
    }

    private static Vector3[] GetFrameVertices(int frame) {
        Vector3[] vertices = new Vector3[partArr.Length * 4];
        for (int i = 0; i < partArr.Length; i++) {
            Part part = partArr[i];
            Vector2 center = part.position + new Vector2(0f, idleFrameArr[frame] * part.bob);
            float half = part.size * .5f;
            vertices[i * 4 + 0] = new Vector3(center.x - half, center.y - half);
            vertices[i * 4 + 1] = new Vector3(center.x - half, center.y + half);
            vertices[i * 4 + 2] = new Vector3(center.x + half, center.y + half);
            vertices[i * 4 + 3] = new Vector3(center.x + half, center.y - half);
        }
        return vertices;
    }

    private void Update() {
        if (mesh == null || animationSpeed <= 0f) return;

        frameTimer += Time.deltaTime * animationSpeed * FRAME_RATE;
        if (frameTimer >= 1f) {
            int frameSteps = (int)frameTimer;
            frameTimer -= frameSteps;
            frame = (frame + frameSteps) % idleFrameArr.Length;
            mesh.vertices = GetFrameVertices(frame);
        }
    }
}
