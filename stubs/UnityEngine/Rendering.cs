// Stand-in for Unity's materials, meshes and renderers: they hold their data; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        /// <summary>
        /// Find makes a new shader for any name, so it never gives null; Unity returns null when no
        /// shader of that name exists.
        /// </summary>
        public static Shader Find(string name) { Shader shader = new Shader(); shader.name = name; return shader; }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        public Shader shader;

        internal Material() { }
        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            shader = source.shader;
            foreach (KeyValuePair<string, Color> pair in source.colors) colors[pair.Key] = pair.Value;
            foreach (KeyValuePair<string, float> pair in source.floats) floats[pair.Key] = pair.Value;
            foreach (KeyValuePair<string, Texture> pair in source.textures) textures[pair.Key] = pair.Value;
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public void SetColor(string name, Color value) { colors[name] = value; }
        public Color GetColor(string name) { Color c; return colors.TryGetValue(name, out c) ? c : Color.white; }
        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { float f; return floats.TryGetValue(name, out f) ? f : 0f; }
        public void SetTexture(string name, Texture value) { textures[name] = value; }
        public Texture GetTexture(string name) { Texture t; return textures.TryGetValue(name, out t) ? t : null; }
    }

    public class Mesh : Object
    {
        /// <summary>
        /// These are plain arrays held by the mesh, so writing into an element changes the mesh; in
        /// Unity each read returns a copy, and a change takes effect only when the array is
        /// assigned back.
        /// </summary>
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];
        public Bounds bounds;

        public void RecalculateBounds()
        {
            if (vertices.Length == 0) { bounds = new Bounds(); return; }
            Vector3 min = vertices[0], max = vertices[0];
            foreach (Vector3 v in vertices) { min = Vector3.Min(min, v); max = Vector3.Max(max, v); }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        // Normals and tangents only light a drawn mesh; nothing is drawn here.
        public void RecalculateNormals() { }
        public void RecalculateTangents() { }
    }

    public class MeshFilter : Component
    {
        private Mesh m_Mesh;
        public Mesh mesh
        {
            get { if (m_Mesh == null) m_Mesh = new Mesh(); return m_Mesh; }
            set { m_Mesh = value; }
        }
    }

    public class Renderer : Component
    {
        private Material m_Material;
        private bool m_Enabled = true;
        public int sortingOrder;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        // Reading material makes one when none is set, as Unity gives each renderer its own.
        public Material material
        {
            get
            {
                if (m_Material == null) m_Material = new Material();
                return m_Material;
            }
            set { m_Material = value; }
        }

        /// <summary>
        /// A zero-size box at the transform's position, unlike Unity, whose renderer bounds enclose
        /// the drawn geometry in world space.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class TextMesh : Component
    {
        public string text = "";
        public Font font;
        public Color color = Color.white;
        public int fontSize;
    }

    public class TextAsset : Object
    {
        private readonly string m_Text;
        public TextAsset() : this("") { }
        public TextAsset(string text) { m_Text = text; }
        public string text { get { return m_Text; } }
        public byte[] bytes { get { return System.Text.Encoding.UTF8.GetBytes(m_Text); } }
    }
}
