// Stand-in for Unity's player loop: keeps the scene's objects, wakes and ticks their scripts, steps coroutines,
// destroys at the end of the frame, clones for Instantiate, fills placeholders for missing scene data, and switches scenes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<Component> components = new List<Component>();
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<KeyValuePair<Object, float>> pendingDestroy = new List<KeyValuePair<Object, float>>();
        private static List<MonoBehaviour> sceneLoading;
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> messageCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

        // Builds the named scene's objects; set by the host. Answers false for a scene it does not know.
        public static Func<string, bool> SceneBuilder;
        public static string ActiveSceneName = "";
        public static string RequestedScene;
        // An async scene load waiting for its activation.
        public static AsyncOperation PendingLoad;
        public static bool QuitRequested;

        // ---- frame ----

        public static void Frame()
        {
            // Frame itself sends no FixedUpdate; Unity's loop calls FixedUpdate on its fixed time
            // step.
            Time.BeginFrame();
            Physics2D.SimulateTriggers();

            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (mb.m_Started || mb.m_Destroyed || !mb.m_Awoken || !mb.isActiveAndEnabled) continue;
                mb.m_Started = true;
                object result = Send(mb, "Start");
                IEnumerator routine = result as IEnumerator;
                if (routine != null) mb.StartCoroutine(routine);
            }
            // As in Unity, a script enabled while a phase runs joins that phase from the next frame on.
            foreach (MonoBehaviour mb in Running())
            {
                if (!mb.m_Destroyed && mb.isActiveAndEnabled) Send(mb, "Update");
            }
            StepCoroutines();
            foreach (MonoBehaviour mb in Running())
            {
                if (!mb.m_Destroyed && mb.isActiveAndEnabled) Send(mb, "LateUpdate");
            }
            // Each enabled camera renders (nothing is drawn); then the scripts on its object get OnPostRender.
            foreach (Object cam in FindLoaded(typeof(Camera)))
            {
                if (!((Camera)cam).enabled) continue;
                foreach (MonoBehaviour mb in ((Camera)cam).GetComponents<MonoBehaviour>())
                {
                    if (mb.m_Started && mb.isActiveAndEnabled) Send(mb, "OnPostRender");
                }
            }
            // OnGUI runs once for each event Input.TakeGuiEvents gives and not at all when it
            // gives none; Unity also calls OnGUI for its layout and repaint events every frame.
            foreach (Event e in Input.TakeGuiEvents())
            {
                Event.current = e;
                foreach (MonoBehaviour mb in LiveBehaviours())
                {
                    if (mb.m_Started && !mb.m_Destroyed && mb.isActiveAndEnabled) Send(mb, "OnGUI");
                }
            }
            Event.current = null;

            ProcessDestroys();
            Input.EndFrame();
            AsyncOperation loading = null;
            if (RequestedScene == null && PendingLoad != null && PendingLoad.allowSceneActivation)
            {
                loading = PendingLoad;
                PendingLoad = null;
                RequestedScene = loading.m_SceneName;
            }
            if (RequestedScene != null)
            {
                string scene = RequestedScene;
                RequestedScene = null;
                SwitchScene(scene);
                if (loading != null) loading.m_IsDone = true;
            }
        }

        // Destroys every object not kept with DontDestroyOnLoad, then builds the named scene.
        public static void SwitchScene(string sceneName)
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.m_Destroyed && go.m_Transform.m_Parent == null && !go.m_KeepOnLoad) DestroyNow(go);
            }
            ActiveSceneName = sceneName;
            if (SceneBuilder == null || !SceneBuilder(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
            }
        }

        // Builds a scene's objects, one per script and named after it; they stand for scene data that is not here. A
        // script whose code reaches for its parent gets its object under a blank parent of the given name.
        // As in Unity, every object of the scene exists before the first Awake runs, so inspector references can
        // point at the scene's objects.
        public static void BuildScene(Type[] scripts, Dictionary<Type, string> parentNames)
        {
            List<MonoBehaviour> loaded = new List<MonoBehaviour>();
            sceneLoading = loaded;
            foreach (Type script in scripts)
            {
                GameObject go = new GameObject(script.Name, false, true);
                string parentName;
                if (parentNames.TryGetValue(script, out parentName)) go.m_Transform.SetParent(new GameObject(parentName, false, true).m_Transform, false);
                go.AddComponent(script);
            }
            sceneLoading = null;
            foreach (MonoBehaviour mb in loaded)
            {
                if (!mb.m_Destroyed && mb.m_GameObject.activeInHierarchy) Wake(mb, true);
            }
        }

        // Destroys every object, kept ones too, and forgets pending work: a fresh start.
        public static void ResetAll()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.m_Destroyed && go.m_Transform.m_Parent == null) DestroyNow(go);
            }
            objects.Clear();
            components.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            RequestedScene = null;
            PendingLoad = null;
            QuitRequested = false;
            ActiveSceneName = "";
        }

        public static IEnumerable<GameObject> LiveObjects()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.m_Destroyed) yield return go;
            }
        }

        private static List<MonoBehaviour> Running()
        {
            List<MonoBehaviour> list = LiveBehaviours();
            list.RemoveAll(mb => !mb.m_Started || !mb.isActiveAndEnabled);
            return list;
        }

        private static List<MonoBehaviour> LiveBehaviours()
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (Component c in components)
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null && !mb.m_Destroyed) list.Add(mb);
            }
            return list;
        }

        internal static IEnumerable<Object> FindLoaded(Type type)
        {
            if (type == typeof(GameObject))
            {
                foreach (GameObject go in LiveObjects())
                {
                    if (go.activeInHierarchy) yield return go;
                }
                yield break;
            }
            foreach (Component c in components.ToArray())
            {
                if (!c.m_Destroyed && type.IsInstanceOfType(c) && c.m_GameObject.activeInHierarchy) yield return c;
            }
        }

        // ---- messages ----

        internal static object Send(Component target, string message, params object[] args)
        {
            MethodInfo method = FindMessage(target.GetType(), message);
            if (method == null) return null;
            try
            {
                return method.Invoke(target, method.GetParameters().Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
            return null;
        }

        private static MethodInfo FindMessage(Type type, string message)
        {
            Dictionary<string, MethodInfo> byName;
            if (!messageCache.TryGetValue(type, out byName))
            {
                byName = new Dictionary<string, MethodInfo>();
                messageCache[type] = byName;
            }
            MethodInfo found;
            if (byName.TryGetValue(message, out found)) return found;
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == message && m.GetParameters().Length <= 1 && !m.IsAbstract)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null) break;
            }
            byName[message] = found;
            return found;
        }

        internal static bool HasMessage(Component target, string message)
        {
            return FindMessage(target.GetType(), message) != null;
        }

        // ---- object registry and lifecycle ----

        internal static void Register(GameObject go)
        {
            if (!go.m_IsAsset) objects.Add(go);
        }

        internal static void ComponentAdded(Component component)
        {
            if (component.m_GameObject.m_IsAsset) return;
            components.Add(component);
            MonoBehaviour mb = component as MonoBehaviour;
            if (mb != null && sceneLoading != null) sceneLoading.Add(mb);
            else if (mb != null && mb.m_GameObject.activeInHierarchy) Wake(mb, false);
        }

        private static void Wake(MonoBehaviour mb, bool inScene)
        {
            if (mb.m_Awoken) return;
            mb.m_Awoken = true;
            if (mb.m_GameObject.m_IsPlaceholder) Placeholders.FillFields(mb, inScene);
            Send(mb, "Awake");
            if (!mb.m_Destroyed && mb.m_Enabled && mb.m_GameObject.activeInHierarchy && !mb.m_OnEnableSent)
            {
                mb.m_OnEnableSent = true;
                Send(mb, "OnEnable");
            }
        }

        internal static void ActiveChanged(GameObject go, bool isActive)
        {
            List<GameObject> tree = new List<GameObject>();
            CollectActiveTree(go.m_Transform, tree);
            foreach (GameObject node in tree)
            {
                foreach (Component c in node.m_Components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null || mb.m_Destroyed) continue;
                    if (isActive)
                    {
                        if (!node.activeInHierarchy) break;
                        if (!mb.m_Awoken) Wake(mb, false);
                        else if (mb.m_Enabled && !mb.m_OnEnableSent)
                        {
                            mb.m_OnEnableSent = true;
                            Send(mb, "OnEnable");
                        }
                    }
                    else
                    {
                        StopCoroutines(mb, null);
                        if (mb.m_OnEnableSent)
                        {
                            mb.m_OnEnableSent = false;
                            Send(mb, "OnDisable");
                        }
                    }
                }
            }
        }

        // The object and its descendants whose own switch is on: those follow the object's state.
        private static void CollectActiveTree(Transform t, List<GameObject> tree)
        {
            tree.Add(t.m_GameObject);
            foreach (Transform child in t.m_Children.ToArray())
            {
                if (child.m_GameObject.m_ActiveSelf) CollectActiveTree(child, tree);
            }
        }

        internal static void EnabledChanged(Behaviour behaviour)
        {
            MonoBehaviour mb = behaviour as MonoBehaviour;
            if (mb == null || !mb.m_Awoken || mb.m_GameObject == null || !mb.m_GameObject.activeInHierarchy) return;
            if (mb.m_Enabled && !mb.m_OnEnableSent)
            {
                mb.m_OnEnableSent = true;
                Send(mb, "OnEnable");
            }
            else if (!mb.m_Enabled && mb.m_OnEnableSent)
            {
                mb.m_OnEnableSent = false;
                Send(mb, "OnDisable");
            }
        }

        internal static void KeepOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target is Component ? ((Component)target).m_GameObject : null);
            if (go == null) return;
            Transform root = go.m_Transform;
            while (root.m_Parent != null) root = root.m_Parent;
            root.m_GameObject.m_KeepOnLoad = true;
        }

        // ---- destroy ----

        internal static void Destroy(Object obj, float delay)
        {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed) return;
            pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        private static void ProcessDestroys()
        {
            float now = Time.time;
            List<Object> due = new List<Object>();
            for (int i = 0; i < pendingDestroy.Count; i++)
            {
                if (pendingDestroy[i].Value <= now)
                {
                    due.Add(pendingDestroy[i].Key);
                    pendingDestroy.RemoveAt(i);
                    i--;
                }
            }
            foreach (Object obj in due) DestroyNow(obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                List<GameObject> tree = new List<GameObject>();
                CollectTree(go.m_Transform, tree);
                foreach (GameObject node in tree)
                {
                    foreach (Component c in node.m_Components.ToArray()) DisableForDestroy(c);
                }
                foreach (GameObject node in tree)
                {
                    foreach (Component c in node.m_Components.ToArray()) FinishDestroy(c);
                    node.m_Destroyed = true;
                    objects.Remove(node);
                }
                if (go.m_Transform.m_Parent != null) go.m_Transform.m_Parent.m_Children.Remove(go.m_Transform);
                return;
            }
            Component component = obj as Component;
            if (component != null)
            {
                // Destroying a Transform is silently ignored here; Unity logs an error telling the
                // caller to destroy the GameObject instead.
                if (component is Transform) return;
                DisableForDestroy(component);
                FinishDestroy(component);
                component.m_GameObject.m_Components.Remove(component);
                return;
            }
            obj.m_Destroyed = true;
        }

        private static void CollectTree(Transform t, List<GameObject> tree)
        {
            tree.Add(t.m_GameObject);
            foreach (Transform child in t.m_Children.ToArray()) CollectTree(child, tree);
        }

        private static void DisableForDestroy(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null) return;
            StopCoroutines(mb, null);
            if (mb.m_OnEnableSent)
            {
                mb.m_OnEnableSent = false;
                Send(mb, "OnDisable");
            }
        }

        private static void FinishDestroy(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && mb.m_Awoken && !mb.m_Destroyed) Send(mb, "OnDestroy");
            c.m_Destroyed = true;
            components.Remove(c);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine();
            co.m_Owner = owner;
            co.m_Stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Coroutine only)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.m_Owner == (object)owner && (only == null || co == only))
                {
                    co.m_Done = true;
                    coroutines.Remove(co);
                }
            }
        }

        private static void StepCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.m_Done) continue;
                if (co.m_Owner.m_Destroyed) { co.m_Done = true; coroutines.Remove(co); continue; }
                if (IsWaiting(co)) continue;
                Advance(co);
            }
        }

        private static bool IsWaiting(Coroutine co)
        {
            object wait = co.m_Wait;
            if (wait == null) return false;
            if (wait is WaitForSeconds) return Time.time < co.m_ResumeAt;
            Coroutine other = wait as Coroutine;
            if (other != null) return !other.m_Done;
            AsyncOperation op = wait as AsyncOperation;
            if (op != null) return !op.isDone;
            CustomYieldInstruction custom = wait as CustomYieldInstruction;
            if (custom != null) return custom.keepWaiting;
            // Any other yielded value, null included, resumes the coroutine at the next frame's
            // coroutine step, after Update. A yield type not checked above gets no timing of its
            // own here.
            return false;
        }

        private static void Advance(Coroutine co)
        {
            co.m_Wait = null;
            while (co.m_Stack.Count > 0)
            {
                IEnumerator top = co.m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    break;
                }
                if (!moved)
                {
                    co.m_Stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator && !(current is CustomYieldInstruction))
                {
                    co.m_Stack.Push((IEnumerator)current);
                    continue;
                }
                co.m_Wait = current;
                WaitForSeconds seconds = current as WaitForSeconds;
                if (seconds != null) co.m_ResumeAt = Time.time + seconds.m_Seconds;
                return;
            }
            co.m_Done = true;
            coroutines.Remove(co);
        }

        // ---- Instantiate ----

        internal static Object Clone(Object original, Transform parent, bool worldSpace, Vector3? position, Quaternion? rotation)
        {
            if (ReferenceEquals(original, null) || original.m_Destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject sourceRoot = original as GameObject ?? (original is Component ? ((Component)original).m_GameObject : null);
            if (sourceRoot == null) return CloneAsset(original);

            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<GameObject> created = new List<GameObject>();
            GameObject root = CloneTree(sourceRoot, map, created);
            root.name = sourceRoot.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map)
            {
                Component src = pair.Key as Component;
                if (src != null && !(src is Transform)) Placeholders.CopyFields(src, (Component)pair.Value, map);
            }

            Transform rootTransform = root.m_Transform;
            if (parent != null) rootTransform.SetParent(parent, worldSpace);
            if (position.HasValue) rootTransform.position = position.Value;
            if (rotation.HasValue) rootTransform.rotation = rotation.Value;

            foreach (GameObject go in created)
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    if (!(c is Transform)) ComponentAdded(c);
                }
            }
            return map[original];
        }

        private static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map, List<GameObject> created)
        {
            GameObject copy = new GameObject(source.name, false, source.m_IsPlaceholder);
            created.Add(copy);
            copy.m_ActiveSelf = source.m_ActiveSelf;
            copy.layer = source.layer;
            copy.tag = source.tag;
            if (source.m_Transform.GetType() != copy.m_Transform.GetType())
            {
                copy.SetTransform((Transform)Activator.CreateInstance(source.m_Transform.GetType(), true));
            }
            copy.m_Transform.CopyLocal(source.m_Transform);
            map[source] = copy;
            map[source.m_Transform] = copy.m_Transform;
            foreach (Component c in source.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                cc.m_GameObject = copy;
                Behaviour b = c as Behaviour;
                if (b != null) ((Behaviour)cc).m_Enabled = b.m_Enabled;
                copy.m_Components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in source.m_Transform.m_Children)
            {
                GameObject childCopy = CloneTree(child.m_GameObject, map, created);
                childCopy.m_Transform.m_Parent = copy.m_Transform;
                copy.m_Transform.m_Children.Add(childCopy.m_Transform);
            }
            return copy;
        }

        private static Object CloneAsset(Object original)
        {
            Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
            Placeholders.CopyAllFields(original, copy);
            copy.name = original.name + "(Clone)";
            return copy;
        }
    }
}
