// Stand-in for Unity's Camera: the orthographic maths (world <-> screen) on the fixed screen; nothing is drawn.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public bool orthographic = true;
        public RenderTexture targetTexture;
        public Color backgroundColor = Color.black;

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        // The scene's main camera (tagged MainCamera). The scenes are not here, so where none exists one is made
        // in the active scene, standing for the scene's camera.
        public static Camera main
        {
            get
            {
                foreach (Object o in EngineLoop.FindLoaded(typeof(Camera)))
                {
                    Camera cam = (Camera)o;
                    if (cam.enabled && cam.CompareTag("MainCamera")) return cam;
                }
                GameObject go = new GameObject("Main Camera", false, true);
                go.tag = "MainCamera";
                return go.AddComponent<Camera>();
            }
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = position - transform.position;
            float halfHeight = orthographicSize;
            float halfWidth = orthographicSize * aspect;
            return new Vector3((local.x / halfWidth + 1f) * 0.5f * Screen.width, (local.y / halfHeight + 1f) * 0.5f * Screen.height, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float halfHeight = orthographicSize;
            float halfWidth = orthographicSize * aspect;
            Vector3 cam = transform.position;
            return new Vector3(cam.x + (position.x / Screen.width * 2f - 1f) * halfWidth, cam.y + (position.y / Screen.height * 2f - 1f) * halfHeight, cam.z + position.z);
        }

        // Nothing is drawn here.
        public void Render() { }
    }
}
