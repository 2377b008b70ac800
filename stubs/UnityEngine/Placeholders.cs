// Stand-in for the scene and prefab data that is not here: blank placeholders for unset serialized fields,
// missing children made on Find, and the field copy that Instantiate does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Placeholders
    {
        // Inspector arrays and lists that the code indexes at fixed places: "Type.field" -> the length the code reads.
        public static readonly Dictionary<string, int> ArrayLengths = new Dictionary<string, int>();

        // Scene data that the host holds (the overmap's maps on SpriteHolder's map prefabs): called for each script of a
        // scene being built, once its blanks are filled and before its Awake.
        public static Action<MonoBehaviour> SceneData;

        // Prefab data that the host holds for Resources.Load (the battle maps): called with the path and the blank
        // prefab before it is handed out.
        public static Action<string, Transform> ResourceData;

        private const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        private static bool IsEngineType(Type t) { return t.Namespace != null && t.Namespace.StartsWith("UnityEngine"); }

        private static bool IsSerialized(FieldInfo f)
        {
            if (f.IsStatic || f.IsInitOnly || f.IsLiteral) return false;
            return f.IsPublic;
        }

        private static IEnumerable<FieldInfo> ScriptFields(Type type)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Fields)) yield return f;
            }
        }

        // inScene: the script is part of a scene being loaded, so a reference to a script type points at the scene's
        // object of that type where there is one (a prefab cannot point into a scene, so clones never do).
        internal static void FillFields(MonoBehaviour mb, bool inScene)
        {
            Type type = mb.GetType();
            if (IsEngineType(type)) return;
            foreach (FieldInfo f in ScriptFields(type))
            {
                if (!IsSerialized(f)) continue;
                Type ft = f.FieldType;
                object current = f.GetValue(mb);
                if (typeof(Object).IsAssignableFrom(ft))
                {
                    if ((Object)current != null) continue;
                    object blank = inScene ? SceneObject(ft) : null;
                    if (blank == null) blank = MakeFor(ft, f.Name, mb.transform);
                    if (blank != null) f.SetValue(mb, blank);
                }
                else if (current == null && ft.IsArray && IsSerializable(ft.GetElementType()))
                {
                    // Unity never leaves a serialized array unset: it has the inspector's length (empty here).
                    int length;
                    ArrayLengths.TryGetValue(f.DeclaringType.Name + "." + f.Name, out length);
                    Type element = ft.GetElementType();
                    Array array = Array.CreateInstance(element, length);
                    for (int i = 0; i < length; i++) array.SetValue(typeof(Object).IsAssignableFrom(element) ? MakeFor(element, f.Name + "_" + i, mb.transform) : Activator.CreateInstance(element), i);
                    f.SetValue(mb, array);
                }
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && IsSerializable(ft.GetGenericArguments()[0]) && (current == null || ArrayLengths.ContainsKey(f.DeclaringType.Name + "." + f.Name)))
                {
                    // A serialized list as well, whose inspector length replaces the field's first value where the code reads it.
                    int length;
                    ArrayLengths.TryGetValue(f.DeclaringType.Name + "." + f.Name, out length);
                    Type element = ft.GetGenericArguments()[0];
                    IList list = (IList)Activator.CreateInstance(ft);
                    for (int i = 0; i < length; i++) list.Add(typeof(Object).IsAssignableFrom(element) ? MakeFor(element, f.Name + "_" + i, mb.transform) : Activator.CreateInstance(element));
                    f.SetValue(mb, list);
                }
                else if (current == null && ft == typeof(string))
                {
                    f.SetValue(mb, "");
                }
                else if (current == null && ft.IsClass && ft.IsDefined(typeof(SerializableAttribute), false) && ft.GetConstructor(Type.EmptyTypes) != null)
                {
                    f.SetValue(mb, Activator.CreateInstance(ft));
                }
            }
            if (inScene && SceneData != null) SceneData(mb);
        }

        private static Object SceneObject(Type type)
        {
            if (!typeof(MonoBehaviour).IsAssignableFrom(type) || IsEngineType(type)) return null;
            foreach (GameObject go in EngineLoop.LiveObjects())
            {
                foreach (Component c in go.m_Components)
                {
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
                }
            }
            return null;
        }

        // A blank stand-in for an asset, a prefab or a scene reference of the given type.
        private static object MakeFor(Type type, string fieldName, Transform owner)
        {
            if (type.IsAbstract || type.IsInterface) return null;
            if (type == typeof(GameObject)) return MakeChild(owner, fieldName).gameObject;
            if (typeof(Transform).IsAssignableFrom(type)) return MakeChild(owner, fieldName);
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (IsEngineType(type)) return MakeChild(owner, fieldName).gameObject.GetComponent(type);
                // A script on a prefab: an asset object outside the scene; its clones wake.
                GameObject asset = new GameObject(fieldName, true, true);
                return asset.AddComponent(type);
            }
            return Blank(type, fieldName);
        }

        public static Object Blank(Type type, string name)
        {
            Object blank;
            if (type == typeof(Texture2D) || type == typeof(Texture)) blank = new Texture2D(2048, 2048);
            else if (type == typeof(RenderTexture)) blank = new RenderTexture(2048, 2048, 24);
            else if (type == typeof(Sprite)) blank = Sprite.Create(new Texture2D(2048, 2048), new Rect(0f, 0f, 2048f, 2048f), new Vector2(0.5f, 0.5f));
            else blank = (Object)Activator.CreateInstance(type, true);
            blank.name = name;
            return blank;
        }

        internal static Transform MakeChild(Transform parent, string name)
        {
            GameObject child = new GameObject(name, parent.m_GameObject.m_IsAsset, true);
            child.m_Transform.SetParent(parent, false);
            return child.m_Transform;
        }

        // Instantiate copies what Unity serializes: for scripts their serialized fields, for engine components all
        // their data; references inside the cloned tree point at the clones.
        internal static void CopyFields(Component src, Component dst, Dictionary<Object, Object> map)
        {
            bool engine = IsEngineType(src.GetType());
            foreach (FieldInfo f in ScriptFields(src.GetType()))
            {
                if (f.IsStatic || f.IsLiteral) continue;
                if (!engine && !IsSerialized(f)) continue;
                if (!engine && !IsSerializable(f.FieldType)) continue;
                f.SetValue(dst, Remap(f.GetValue(src), map));
            }
        }

        private static bool IsSerializable(Type t)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return IsSerializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(t.GetGenericArguments()[0]);
            if (typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.IsValueType && IsEngineType(t)) return true;
            return t.IsDefined(typeof(SerializableAttribute), false);
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            Object o = value as Object;
            if (!ReferenceEquals(o, null))
            {
                Object mapped;
                return map.TryGetValue(o, out mapped) ? mapped : value;
            }
            Array array = value as Array;
            if (array != null)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(Remap(array.GetValue(i), map), i);
                return copy;
            }
            IList list = value as IList;
            if (list != null && value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object item in list) copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }

        internal static void CopyAllFields(Object src, Object dst)
        {
            for (Type t = src.GetType(); t != null && t != typeof(Object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(Fields))
                {
                    if (!f.IsStatic && !f.IsLiteral && !f.IsInitOnly) f.SetValue(dst, f.GetValue(src));
                }
            }
        }
    }
}
