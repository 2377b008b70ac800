// Stand-in for Unity's GameObject: components, active state, layer and tag, kept in the stand-in's scene.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        // A prefab or asset: outside the scene, never ticks, its scripts never wake.
        internal bool m_IsAsset;
        // Stands for scene or prefab data that is not here: Find and GetComponent fill what is missing.
        internal bool m_IsPlaceholder;
        internal bool m_KeepOnLoad;

        public int layer;
        /// <summary>
        /// A plain field, so setting an undefined tag is accepted here, while Unity's tag setter
        /// throws.
        /// </summary>
        public string tag = "Untagged";

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, false, false) { }
        public GameObject(string name, params Type[] components) : this(name, false, false)
        {
            foreach (Type type in components) AddComponent(type);
        }

        internal GameObject(string name, bool isAsset, bool isPlaceholder)
        {
            this.name = name;
            m_IsAsset = isAsset;
            m_IsPlaceholder = isPlaceholder;
            SetTransform(isPlaceholder ? new RectTransform() : new Transform());
            EngineLoop.Register(this);
        }

        internal void SetTransform(Transform transform)
        {
            transform.m_GameObject = this;
            if (m_Transform != null)
            {
                transform.CopyFrom(m_Transform);
                m_Components[m_Components.IndexOf(m_Transform)] = transform;
            }
            else
            {
                m_Components.Insert(0, transform);
            }
            m_Transform = transform;
        }

        public GameObject gameObject { get { return this; } }
        public Transform transform { get { return m_Transform; } }
        public bool activeSelf { get { return m_ActiveSelf; } }
        public bool activeInHierarchy
        {
            get
            {
                if (m_IsAsset || m_Destroyed) return false;
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                {
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool wasActive = activeInHierarchy;
            m_ActiveSelf = value;
            bool isActive = activeInHierarchy;
            if (wasActive != isActive) EngineLoop.ActiveChanged(this, isActive);
        }

        public bool CompareTag(string tag) { return this.tag == tag; }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType)
        {
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                if (!componentType.IsInstanceOfType(m_Transform)) SetTransform((Transform)Activator.CreateInstance(componentType, true));
                return m_Transform;
            }
            // Unity would also add any components that a RequireComponent attribute on the type
            // asks for; this stub adds only this one.
            Component component = (Component)Activator.CreateInstance(componentType, true);
            component.m_GameObject = this;
            m_Components.Add(component);
            EngineLoop.ComponentAdded(component);
            return component;
        }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            }
            // On a placeholder, a missing concrete component is created and returned, where
            // Unity's GetComponent gives null.
            if (m_IsPlaceholder && !type.IsAbstract && !type.IsInterface && typeof(Component).IsAssignableFrom(type))
            {
                return AddComponent(type);
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> list = new List<T>();
            foreach (Component c in m_Components)
            {
                if (!c.m_Destroyed && c is T) list.Add((T)(object)c);
            }
            return list.ToArray();
        }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> list = new List<T>();
            CollectInChildren(m_Transform, includeInactive, list);
            return list.ToArray();
        }
        private static void CollectInChildren<T>(Transform t, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !t.m_GameObject.m_ActiveSelf) return;
            foreach (Component c in t.m_GameObject.m_Components)
            {
                if (!c.m_Destroyed && c is T) list.Add((T)(object)c);
            }
            foreach (Transform child in t.m_Children.ToArray()) CollectInChildren(child, includeInactive, list);
        }

        /// <summary>
        /// Inactive objects are searched too, unlike Unity, whose GetComponentInParent by default
        /// looks only at active ones.
        /// </summary>
        public T GetComponentInParent<T>()
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                foreach (Component c in t.m_GameObject.m_Components)
                {
                    if (!c.m_Destroyed && c is T) return (T)(object)c;
                }
            }
            return default(T);
        }

        /// <summary>
        /// Only whole names match here; Unity's Find also takes a path of names separated by
        /// slashes.
        /// </summary>
        public static GameObject Find(string name)
        {
            foreach (GameObject go in EngineLoop.LiveObjects())
            {
                if (go.activeInHierarchy && go.name == name) return go;
            }
            return null;
        }
    }
}
