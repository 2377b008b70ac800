// Stand-in for Unity's Resources: the assets are not here, so Load answers a blank placeholder of the asked type.
using System;

namespace UnityEngine
{
    public static class Resources
    {
        /// <summary>
        /// Unity's untyped Load returns whatever asset type is at the path; this stub always makes
        /// a Texture2D placeholder.
        /// </summary>
        public static Object Load(string path) { return Load(path, typeof(Texture2D)); }
        public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
        public static Object Load(string path, Type systemTypeInstance)
        {
            string name = path.Substring(path.LastIndexOf('/') + 1);
            if (systemTypeInstance == typeof(GameObject) || typeof(Component).IsAssignableFrom(systemTypeInstance))
            {
                GameObject asset = new GameObject(name, true, true);
                if (Placeholders.ResourceData != null) Placeholders.ResourceData(path, asset.transform);
                return systemTypeInstance == typeof(GameObject) ? (Object)asset : asset.GetComponent(systemTypeInstance);
            }
            return Placeholders.Blank(systemTypeInstance, name);
        }
    }
}
