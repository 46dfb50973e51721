// Stand-in for the Unity player loop: the object registry, Awake/Start/Update, coroutines, end-of-frame
// destruction, scene loading and Instantiate. EngineHost is the one stand-in-only class; the host drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// What the host uses to run the engine stand-in: paths, frames, scene loading and the object lists.
    /// </summary>
    public static class EngineHost
    {
        public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static string PersistentDataPath = Path.Combine(AppContext.BaseDirectory, "SaveData");
        public static string StreamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static TextWriter Out = Console.Out;

        /// <summary>Set by the host: builds the named scene's objects.</summary>
        public static Action<string> BuildScene;

        /// <summary>Every exception a script threw in Awake, Start, Update or a coroutine (logged, as Unity does).</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        public static string ActiveSceneName { get; private set; } = "";

        /// <summary>
        /// Destroys every root object not kept by DontDestroyOnLoad, then builds the named scene.
        /// </summary>
        public static void LoadSceneNow(string name)
        {
            Engine.pendingScene = null;
            foreach (GameObject go in Roots())
            {
                if (!go.keepOnLoad)
                {
                    Engine.DestroyNow(go);
                }
            }
            ActiveSceneName = name;
            BuildScene?.Invoke(name);
        }

        /// <summary>
        /// One frame: time, Start, Update, coroutines, pending Destroy calls, then a pending scene load.
        /// </summary>
        public static void Frame(float dt)
        {
            Engine.frame++;
            Engine.time += dt;
            Time.deltaTime = dt;
            List<MonoBehaviour> live = AllObjects().Where(go => go.activeInHierarchy)
                .SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour b in live)
            {
                if (!b.started && Engine.Runs(b))
                {
                    b.started = true;
                    Engine.Call(b, "Start");
                }
            }
            foreach (MonoBehaviour b in live)
            {
                if (b.started && Engine.Runs(b))
                {
                    // Only Awake, Start and Update are ever called here; Unity also calls
                    // FixedUpdate, LateUpdate, OnEnable and OnDisable.
                    Engine.Call(b, "Update");
                }
            }
            foreach (Coroutine co in Engine.coroutines.ToList())
            {
                if (!co.done && Engine.Ready(co))
                {
                    Engine.Step(co);
                }
            }
            Engine.coroutines.RemoveAll(co => co.done);
            Engine.FinishDestroy();
            if (Engine.pendingScene != null)
            {
                LoadSceneNow(Engine.pendingScene);
            }
        }

        /// <summary>Frames of 1/30 s until that much virtual time has passed.</summary>
        public static void Run(float seconds)
        {
            double end = Engine.time + seconds - 1e-6;
            while (Engine.time < end)
            {
                Frame(1f / 30f);
            }
        }

        /// <summary>Live root objects, active or not, in creation order.</summary>
        public static List<GameObject> Roots()
        {
            return Engine.objects.Where(go => !go.destroyed && go.transform.parent == null).ToList();
        }

        /// <summary>Every live object, depth first in hierarchy order, active or not.</summary>
        public static List<GameObject> AllObjects()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject root in Roots())
            {
                Engine.AddTree(root.transform, list);
            }
            return list;
        }

        /// <summary>
        /// Forgets every object, coroutine, pending call, cached resource and legacy PlayerPrefs memory and
        /// sets time back to 0 (for a new run in the same process).
        /// </summary>
        public static void Reset()
        {
            foreach (GameObject go in Roots())
            {
                Engine.DestroyNow(go);
            }
            Engine.objects.Clear();
            Engine.coroutines.Clear();
            Engine.pendingDestroy.Clear();
            Engine.pendingScene = null;
            Engine.time = 0;
            Engine.frame = 0;
            Time.deltaTime = 0;
            ActiveSceneName = "";
            Resources.cache.Clear();
            PlayerPrefs.loadedFrom = null;
            Errors.Clear();
        }
    }

    /// <summary>
    /// The engine's own state and the work behind EngineHost and the engine classes.
    /// </summary>
    internal static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static string pendingScene;
        internal static double time;
        internal static int frame;
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        internal static void Register(GameObject go)
        {
            objects.Add(go);
        }

        internal static void AddTree(Transform t, List<GameObject> list)
        {
            list.Add(t.gameObject);
            foreach (Transform c in t.children.ToList())
            {
                if (!c.destroyed)
                {
                    AddTree(c, list);
                }
            }
        }

        internal static bool Runs(MonoBehaviour b)
        {
            return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;
        }

        /// <summary>A parameterless instance method by name, looked up through the base classes; cached per type.</summary>
        internal static MethodInfo FindMethod(Type type, string name)
        {
            MethodInfo m;
            if (!methods.TryGetValue((type, name), out m))
            {
                for (Type t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1
                            && (x.GetParameters().Length == 0 || x.ReturnType == typeof(IEnumerator)));
                }
                methods[(type, name)] = m;
            }
            return m;
        }

        /// <summary>Runs a message method (Awake, Start, Update); an IEnumerator Start runs as a coroutine.</summary>
        internal static void Call(MonoBehaviour b, string name)
        {
            MethodInfo m = FindMethod(b.GetType(), name);
            if (m == null || m.GetParameters().Length != 0)
            {
                return;
            }
            try
            {
                object r = m.Invoke(b, null);
                if (r is IEnumerator routine)
                {
                    StartCoroutine(b, routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException);
            }
        }

        internal static void Report(Exception e)
        {
            EngineHost.Errors.Add(e);
            Debug.LogException(e);
        }

        internal static void AwakeComponent(Component c)
        {
            if (c is MonoBehaviour b && !b.awoken && !b.destroyed)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
        }

        /// <summary>The object became active in the hierarchy: Awake on every component not yet awoken below it.</summary>
        internal static void Activated(GameObject go)
        {
            List<GameObject> tree = new List<GameObject>();
            AddTree(go.transform, tree);
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.components.ToList())
                {
                    if (g.activeInHierarchy)
                    {
                        AwakeComponent(c);
                    }
                }
            }
        }

        /// <summary>The object became inactive in the hierarchy: its behaviours' coroutines stop, as in Unity.</summary>
        internal static void Deactivated(GameObject go)
        {
            List<GameObject> tree = new List<GameObject>();
            AddTree(go.transform, tree);
            foreach (Coroutine co in coroutines)
            {
                if (tree.Contains(co.owner.gameObject))
                {
                    co.done = true;
                }
            }
        }

        internal static void StopCoroutines(MonoBehaviour b)
        {
            foreach (Coroutine co in coroutines)
            {
                if (co.owner == b)
                {
                    co.done = true;
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                return null;
            }
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine { owner = owner, methodName = routine.GetType().Name };
            int lt = co.methodName.IndexOf('<');
            int gt = co.methodName.IndexOf('>');
            co.methodName = lt >= 0 && gt > lt ? co.methodName.Substring(lt + 1, gt - lt - 1) : co.methodName;
            co.stack.Push(routine);
            coroutines.Add(co);
            Step(co);
            return co;
        }

        /// <summary>Whether the coroutine's wait is over (checked once per frame, after Update).</summary>
        internal static bool Ready(Coroutine co)
        {
            if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
            {
                co.done = true;
                return false;
            }
            if (co.stepFrame >= frame)
            {
                return false;
            }
            switch (co.waitFor)
            {
                case WaitForSeconds _:
                    return time >= co.waitUntilTime - 1e-6;
                case CustomYieldInstruction y:
                    try
                    {
                        return !y.keepWaiting;
                    }
                    catch (Exception e)
                    {
                        co.done = true;
                        Report(e);
                        return false;
                    }
                case Coroutine inner:
                    return inner.done;
                default:
                    return true;
            }
        }

        /// <summary>Runs the coroutine to its next yield; a yielded IEnumerator runs nested.</summary>
        internal static void Step(Coroutine co)
        {
            co.waitFor = null;
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    co.done = true;
                    Report(e);
                    return;
                }
                if (co.done)
                {
                    return;
                }
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count == 0)
                    {
                        co.done = true;
                    }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction))
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.waitFor = y;
                co.stepFrame = frame;
                if (y is WaitForSeconds w)
                {
                    co.waitUntilTime = time + w.seconds;
                }
                return;
            }
        }

        internal static void FinishDestroy()
        {
            List<Object> list = pendingDestroy.ToList();
            pendingDestroy.Clear();
            foreach (Object o in list)
            {
                DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (!o)
            {
                return;
            }
            // A Transform passed here destroys its whole GameObject; Unity refuses to destroy a
            // Transform component and logs an error instead.
            if (o is Transform t)
            {
                o = t.gameObject;
            }
            if (o is GameObject go)
            {
                List<GameObject> tree = new List<GameObject>();
                AddTree(go.transform, tree);
                if (go.transform.parent != null)
                {
                    go.transform.parent.children.Remove(go.transform);
                    go.transform.parentTransform = null;
                }
                // Destroyed behaviours only get flagged here and receive no OnDestroy call,
                // whereas Unity calls OnDestroy on behaviours that had been active.
                foreach (GameObject g in tree)
                {
                    g.destroyed = true;
                    foreach (Component c in g.components)
                    {
                        c.destroyed = true;
                    }
                }
                foreach (Coroutine co in coroutines)
                {
                    if (co.owner.destroyed)
                    {
                        co.done = true;
                    }
                }
                objects.RemoveAll(x => x.destroyed);
            }
            else if (o is Component c)
            {
                c.destroyed = true;
                c.gameObject.components.Remove(c);
                if (c is MonoBehaviour b)
                {
                    StopCoroutines(b);
                }
            }
            else
            {
                o.destroyed = true;
            }
        }
    }

    /// <summary>
    /// Object.Instantiate: copies a hierarchy and its components, then points every reference into the copied
    /// tree (also inside lists, arrays and nested serializable classes) at the copy.
    /// </summary>
    internal static class Instantiation
    {
        internal static Object Copy(Object original, Transform parent, bool worldPositionStays)
        {
            if (!(original is GameObject) && !(original is Component))
            {
                Object plain = original.ShallowCopy();
                plain.name = original.name + "(Clone)";
                return plain;
            }
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceComparer.Instance);
            GameObject copy = CopyTree(source, map);
            copy.name = source.name + "(Clone)";
            foreach (Object o in map.Values.ToList())
            {
                if (o is Component c && !(c is Transform))
                {
                    Repoint(c, c.GetType(), map, 0);
                }
            }
            Transform ct = copy.transform;
            if (parent != null)
            {
                Vector3 localPos = ct.localPosition;
                Vector3 localScale = ct.localScale;
                ct.parentTransform = parent;
                parent.children.Add(ct);
                if (!worldPositionStays)
                {
                    ct.localPosition = localPos;
                    ct.localScale = localScale;
                }
                else
                {
                    // The placement here uses position and scale only and ignores the parent's
                    // rotation, which Unity's world-space Instantiate takes into account.
                    ct.localPosition = Vector3.Unscale(source.transform.position - parent.position, parent.lossyScale);
                    ct.localScale = Vector3.Unscale(source.transform.lossyScale, parent.lossyScale);
                }
            }
            if (copy.activeInHierarchy)
            {
                Engine.Activated(copy);
            }
            return original is GameObject ? copy : map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject go = new GameObject(source.name, true);
            go.tag = source.tag;
            go.active = source.active;
            map[source] = go;
            RectTransform st = (RectTransform)source.transform;
            RectTransform t = (RectTransform)st.ShallowCopy();
            t.owner = go;
            t.parentTransform = null;
            t.children = new List<Transform>();
            go.SetTransform(t);
            map[st] = t;
            foreach (Component c in source.components)
            {
                if (c is Transform || c.destroyed)
                {
                    continue;
                }
                Component cc = (Component)c.ShallowCopy();
                cc.owner = go;
                if (cc is MonoBehaviour b)
                {
                    b.awoken = false;
                    b.started = false;
                }
                go.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in st.children)
            {
                if (child.destroyed)
                {
                    continue;
                }
                GameObject childCopy = CopyTree(child.gameObject, map);
                childCopy.transform.parentTransform = t;
                t.children.Add(childCopy.transform);
            }
            return go;
        }

        /// <summary>Repoints the fields of obj (declared from type up to the engine's own classes).</summary>
        private static void Repoint(object obj, Type type, Dictionary<Object, Object> map, int depth)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component)
                && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(obj);
                    object nv = Remap(v, map, depth);
                    if (!ReferenceEquals(v, nv))
                    {
                        f.SetValue(obj, nv);
                    }
                }
            }
        }

        private static object Remap(object v, Dictionary<Object, Object> map, int depth)
        {
            if (v == null || depth > 8)
            {
                return v;
            }
            if (v is Object uo)
            {
                Object mapped;
                return map.TryGetValue(uo, out mapped) ? mapped : v;
            }
            Type type = v.GetType();
            if (v is Array array)
            {
                Array na = (Array)array.Clone();
                for (int i = 0; i < na.Length; i++)
                {
                    na.SetValue(Remap(na.GetValue(i), map, depth + 1), i);
                }
                return na;
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList list = (IList)Activator.CreateInstance(type);
                foreach (object item in (IList)v)
                {
                    list.Add(Remap(item, map, depth + 1));
                }
                return list;
            }
            if (v is UnityEngine.Events.UnityEventBase ev)
            {
                return ev.CopyFor(o => Remap(o, map, depth + 1));
            }
            if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !(v is Delegate) && (type.Namespace == null || !type.Namespace.StartsWith("System")))
            {
                object copy = typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(v, null);
                Repoint(copy, type, map, depth + 1);
                return copy;
            }
            return v;
        }

        private sealed class ReferenceComparer : IEqualityComparer<Object>
        {
            internal static readonly ReferenceComparer Instance = new ReferenceComparer();

            public bool Equals(Object a, Object b)
            {
                return ReferenceEquals(a, b);
            }

            public int GetHashCode(Object o)
            {
                return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(o);
            }
        }
    }
}
