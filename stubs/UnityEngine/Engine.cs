// Stand-in for the Unity engine's player loop, which cannot be had here. The host (or a test) drives
// it: registers scenes and prefabs, loads the first scene, runs frames and delivers input. Per
// frame: scene loads, Start, input messages, Update, coroutines, LateUpdate, pending Destroys.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Collider2D> colliders2D = new List<Collider2D>();
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly Dictionary<string, Object> prefabs = new Dictionary<string, Object>();
        internal static readonly Dictionary<int, string> layerNames = new Dictionary<int, string>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<(string name, AsyncOperation op)> pendingLoads = new List<(string, AsyncOperation)>();
        internal static bool building;
        static string buildingScene;
        internal static string activeScene;
        internal static int frameCount;
        internal static float levelLoadTime;

        internal static readonly HashSet<KeyCode> keysUp = new HashSet<KeyCode>();
        internal static readonly List<Touch> touches = new List<Touch>();
        internal static bool mouseHeld;
        static Vector2? pendingTap;
        static GameObject mouseUpTarget;

        /// <summary>Where the log goes (Debug, analytics, addresses); null silences it.</summary>
        public static Action<string> LogHandler = Console.WriteLine;
        /// <summary>Exceptions thrown by game code inside messages and coroutines, logged and kept.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        internal static void Log(string s) => LogHandler?.Invoke(s);

        // ---------------------------------------------------------------- setup
        /// <summary>The project's layer settings.</summary>
        public static void SetLayerName(int layer, string name) => layerNames[layer] = name;
        /// <summary>The build settings: the code that builds a scene, under its name.</summary>
        public static void RegisterScene(string name, Action build) => scenes[name] = build;
        /// <summary>Builds a prefab asset under a Resources path: never updated, found, tapped or hit.</summary>
        public static GameObject RegisterPrefab(string path, Func<GameObject> build)
        {
            bool was = building; building = true;
            int first = objects.Count;
            GameObject root;
            try { root = build(); } finally { building = was; }
            foreach (var g in objects.Skip(first).ToList()) { g.asset = true; objects.Remove(g); }
            prefabs[path] = root;
            return root;
        }
        /// <summary>Loads the first scene at once (Awakes, then OnApplicationPause(false)).</summary>
        public static void LoadScene(string name)
        {
            activeScene ??= name;
            Build(name);
        }
        /// <summary>Drops every object, prefab, scene, coroutine and input: a fresh engine.</summary>
        public static void Reset()
        {
            foreach (var g in objects.Concat(prefabs.Values.OfType<GameObject>()))
            {
                g.destroyed = true;
                foreach (var c in g.components) c.destroyed = true;
            }
            objects.Clear(); colliders2D.Clear(); pendingDestroy.Clear(); coroutines.Clear(); prefabs.Clear();
            scenes.Clear(); pendingLoads.Clear(); keysUp.Clear(); touches.Clear(); Errors.Clear();
            building = false; activeScene = null; frameCount = 0; Time.time = 0; levelLoadTime = 0;
            mouseHeld = false; pendingTap = null; mouseUpTarget = null;
        }

        // ---------------------------------------------------------------- input
        /// <summary>A tap at a world point: OnMouseDown in the next frame, OnMouseUp in the one after.</summary>
        public static void Tap(Vector2 worldPoint) => pendingTap = worldPoint;
        /// <summary>A key released: GetKeyUp is true during the next frame.</summary>
        public static void KeyUp(KeyCode key) => keysUp.Add(key);
        /// <summary>The touches held during the next frame.</summary>
        public static void SetTouches(params Touch[] t) { touches.Clear(); touches.AddRange(t); }
        /// <summary>The application goes to the background (true) and back (false).</summary>
        public static void Pause(bool paused)
        {
            foreach (var b in LiveBehaviours().ToList()) Send(b, "OnApplicationPause", paused);
        }
        /// <summary>Quitting writes the saved data.</summary>
        public static void Quit() => PlayerPrefs.Save();

        /// <summary>The object a tap at the point reaches: the nearest enabled collider under it.</summary>
        static GameObject HitTest(Vector2 p)
        {
            GameObject best = null; float bestZ = float.MaxValue;
            // No layer is checked, so objects on the Ignore Raycast layer still receive
            // OnMouseDown here. Unity does not send OnMouse messages to objects on that layer.
            foreach (var c in colliders2D)
                if (c.Live && c.Contains(p) && c.transform.position.z < bestZ) { best = c.gameObject; bestZ = c.transform.position.z; }
            foreach (var g in objects)
                foreach (var m in g.components.OfType<MeshCollider>())
                    if (m.Live && m.Contains(p, out _) && m.transform.position.z < bestZ) { best = g; bestZ = m.transform.position.z; }
            return best;
        }

        // ---------------------------------------------------------------- frames
        public static void Run(float seconds)
        {
            int n = Math.Max(1, (int)Math.Ceiling(seconds / Time.deltaTime - 1e-4));
            for (int i = 0; i < n; i++) Frame();
        }

        public static void Frame()
        {
            foreach (var (name, op) in pendingLoads.ToList()) { pendingLoads.Remove((name, op)); Build(name); op.isDone = true; }
            StartPhase();
            if (mouseUpTarget != null)
            {
                var target = mouseUpTarget; mouseUpTarget = null; mouseHeld = false;
                if (target && target.activeInHierarchy) SendAll(target, "OnMouseUp");
            }
            if (pendingTap is Vector2 tap)
            {
                pendingTap = null;
                var target = HitTest(tap);
                if (target != null) { mouseHeld = true; mouseUpTarget = target; SendAll(target, "OnMouseDown"); }
            }
            foreach (var b in LiveBehaviours().Where(b => b.started).ToList()) if (b.isActiveAndEnabled) Send(b, "Update");
            RunCoroutines();
            foreach (var b in LiveBehaviours().Where(b => b.started).ToList()) if (b.isActiveAndEnabled) Send(b, "LateUpdate");
            DestroyPending();
            keysUp.Clear(); touches.Clear();
            frameCount++;
            Time.time += Time.deltaTime;
        }

        static IEnumerable<MonoBehaviour> LiveBehaviours() =>
            objects.Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(b => !b.destroyed);

        static void StartPhase()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                var todo = LiveBehaviours().Where(b => b.awoken && !b.started && b.enabled).ToList();
                if (todo.Count == 0) return;
                foreach (var b in todo)
                    if (!b.started && b.isActiveAndEnabled && !b.IsDestroyed) { b.started = true; Send(b, "Start"); }
            }
        }

        // ---------------------------------------------------------------- messages
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();
        static MethodInfo Find(Type t, string name, int args)
        {
            if (methods.TryGetValue((t, name, args), out var m)) return m;
            for (Type k = t; k != null && k != typeof(MonoBehaviour) && m == null; k = k.BaseType)
                m = k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
            return methods[(t, name, args)] = m;
        }
        internal static void Send(MonoBehaviour b, string message, params object[] args)
        {
            var m = Find(b.GetType(), message, args.Length);
            if (m == null) return;
            try
            {
                var r = m.Invoke(b, args);
                if (r is IEnumerator e) StartCoroutine(b, e, null);
            }
            catch (TargetInvocationException ex) { Fail(ex.InnerException); }
        }
        static void SendAll(GameObject g, string message)
        {
            foreach (var b in g.components.OfType<MonoBehaviour>().ToList()) if (b.enabled && !b.IsDestroyed) Send(b, message);
        }
        internal static void Fail(Exception ex)
        {
            Errors.Add(ex);
            Log("Exception: " + ex);
        }

        internal static void Awaken(Component c)
        {
            // Only Awake is sent here. Unity sends OnEnable right after Awake to each behaviour
            // that is enabled.
            if (c is MonoBehaviour b && !b.awoken && !b.IsDestroyed && b.gameObject.activeInHierarchy) { b.awoken = true; Send(b, "Awake"); }
        }
        internal static void AwakenHierarchy(GameObject g)
        {
            if (g.destroyed || !g.activeInHierarchy) return;
            foreach (var c in g.components.ToList()) Awaken(c);
            foreach (var ch in g.transform.children.ToList()) AwakenHierarchy(ch.gameObject);
        }

        // ---------------------------------------------------------------- coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            var c = new Coroutine { owner = owner, methodName = name ?? routine.GetType().Name.Split('>')[0].TrimStart('<') };
            c.stack.Push(routine);
            Step(c);
            if (!c.done) coroutines.Add(c);
            return c;
        }
        static void Step(Coroutine c)
        {
            try
            {
                while (c.stack.Count > 0 && !c.done)
                {
                    var top = c.stack.Peek();
                    if (!top.MoveNext()) { c.stack.Pop(); continue; }
                    object y = top.Current;
                    if (y is IEnumerator nested) { c.stack.Push(nested); continue; }
                    c.waitingFor = y is WaitForSeconds w ? (object)(Time.time + w.seconds) : y;
                    c.resumeFrame = frameCount + 1;
                    return;
                }
            }
            catch (Exception ex) { Fail(ex); }
            c.done = true;
        }
        static void RunCoroutines()
        {
            foreach (var c in coroutines.ToList())
            {
                if (c.done || c.owner.IsDestroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
                if (frameCount < c.resumeFrame) continue;
                // Any yielded value other than these three kinds resumes in the next frame's
                // coroutine step, after Update. Unity does the same for null and plain values, but
                // it resumes WaitForEndOfFrame after rendering and WaitForFixedUpdate after a
                // physics step.
                switch (c.waitingFor)
                {
                    case float t when Time.time + 1e-4f < t: continue;
                    case Coroutine other when !other.done: continue;
                    case AsyncOperation op when !op.isDone: continue;
                }
                Step(c);
            }
            coroutines.RemoveAll(c => c.done);
        }
        internal static void StopCoroutinesIn(GameObject g)
        {
            foreach (var c in coroutines)
                if (c.owner.gameObject == (object)g || IsBelow(c.owner.transform, g.transform)) c.done = true;
        }
        static bool IsBelow(Transform t, Transform root)
        {
            for (var p = t; p is not null; p = p.parent) if (p == (object)root) return true;
            return false;
        }

        // ---------------------------------------------------------------- objects
        internal static void Register(GameObject g)
        {
            g.scene = building ? buildingScene ?? activeScene : activeScene;
            objects.Add(g);
        }

        static void DestroyPending()
        {
            var list = pendingDestroy.ToList();
            pendingDestroy.Clear();
            foreach (var o in list) if (!o.IsDestroyed) DestroyNow(o);
        }
        /// <summary>
        /// No OnDisable or OnDestroy message is sent to the behaviours destroyed here. Unity calls
        /// both on the behaviours it destroys.
        /// </summary>
        internal static void DestroyNow(Object o)
        {
            if (o is GameObject g)
            {
                foreach (var ch in g.transform.children.ToList()) DestroyNow(ch.gameObject);
                g.transform.SetParent(null, false);
                foreach (var c in g.components) { c.destroyed = true; if (c is Collider2D c2) colliders2D.Remove(c2); }
                g.destroyed = true;
                objects.Remove(g);
                StopCoroutinesIn(g);
            }
            else if (o is Component c)
            {
                c.destroyed = true;
                c.gameObject?.components.Remove(c);
                if (c is Collider2D c2) colliders2D.Remove(c2);
                foreach (var co in coroutines) if (co.owner == (object)c) co.done = true;
            }
            else o.destroyed = true;
        }

        // ---------------------------------------------------------------- scenes
        internal static AsyncOperation LoadAsync(string name)
        {
            var op = new AsyncOperation();
            pendingLoads.Add((name, op));
            return op;
        }
        static void Build(string name)
        {
            if (!scenes.TryGetValue(name, out var build)) throw new ArgumentException("Scene '" + name + "' is not in the build settings");
            int first = objects.Count;
            bool was = building; string wasScene = buildingScene;
            building = true; buildingScene = name;
            try { build(); } finally { building = was; buildingScene = wasScene; }
            var made = objects.Skip(first).Where(g => g.scene == name).ToList();
            foreach (var g in made) AwakenHierarchy(g);
            levelLoadTime = Time.time;
            foreach (var b in made.Where(g => !g.destroyed && g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList())
                Send(b, "OnApplicationPause", false);
        }
        internal static void Unload(string name)
        {
            foreach (var g in objects.Where(g => g.scene == name && g.transform.parent is null).ToList()) DestroyNow(g);
        }

        // ---------------------------------------------------------------- Instantiate
        internal static Object Clone(Object original, Vector3? position, Quaternion? rotation)
        {
            GameObject root = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(GameObject from, GameObject to)>();
            GameObject CopyTree(GameObject from, Transform parent)
            {
                var to = new GameObject(from == (object)root ? from.name + "(Clone)" : from.name, false);
                to.layer = from.layer; to.tag = from.tag;
                to.SetActiveQuietly(from.activeSelf);
                to.scene = activeScene;
                map[from] = to; map[from.transform] = to.transform;
                to.transform.localPosition = from.transform.localPosition;
                to.transform.localRotation = from.transform.localRotation;
                to.transform.localScale = from.transform.localScale;
                if (parent is not null) to.transform.SetParent(parent, false);
                objects.Add(to);
                pairs.Add((from, to));
                foreach (var c in from.components)
                {
                    if (c is Transform) continue;
                    var copy = IsEngineType(c.GetType()) ? c.ShallowCopy() : (Component)Activator.CreateInstance(c.GetType());
                    map[c] = copy;
                    to.Attach(copy);
                }
                foreach (var ch in from.transform.children.ToList()) CopyTree(ch.gameObject, to.transform);
                return to;
            }
            var clone = CopyTree(root, null);
            foreach (var (from, to) in pairs)
                for (int i = 0; i < from.components.Count; i++)
                {
                    var src = from.components[i];
                    if (src is Transform) continue;
                    CopyFields(src, (Component)map[src], map);
                }
            if (position is Vector3 p) { clone.transform.position = p; clone.transform.rotation = rotation ?? Quaternion.identity; }
            else { clone.transform.position = root.transform.position; clone.transform.rotation = root.transform.rotation; }
            if (!building) AwakenHierarchy(clone);
            return (Object)map[original];
        }
        static bool IsEngineType(Type t) => t.Assembly == typeof(Engine).Assembly;
        static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
        {
            bool engine = IsEngineType(src.GetType());
            for (Type t = src.GetType(); t != null && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.Name == "awoken" || f.Name == "started") continue;
                    // A public field marked NonSerialized passes this check and is copied to the
                    // clone. Unity's Instantiate does not copy it, so the field keeps whatever the
                    // new component's constructor gave it.
                    if (!engine && t != typeof(Behaviour) && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    if (!engine && !Serializable(f.FieldType)) continue;
                    f.SetValue(dst, Remap(f.GetValue(src), map));
                }
        }
        /// <summary>
        /// A custom struct marked Serializable fails every test here, so the clone keeps that
        /// struct's default value, while Unity copies such structs. Nested containers such as
        /// List&lt;List&lt;int&gt;&gt; or int[][] pass here and are copied, while Unity does not
        /// serialize them.
        /// </summary>
        static bool Serializable(Type t) =>
            t.IsPrimitive || t.IsEnum || t == typeof(string) || (t.IsValueType && IsEngineType(t)) || typeof(Object).IsAssignableFrom(t)
            || (t.IsArray && t.GetArrayRank() == 1 && Serializable(t.GetElementType()))
            || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) && Serializable(t.GetGenericArguments()[0]))
            || (t.IsClass && t.GetCustomAttribute<SerializableAttribute>() != null);
        static object Remap(object v, Dictionary<object, object> map)
        {
            if (v == null) return null;
            if (map.TryGetValue(v, out var m)) return m;
            if (v is Array a)
            {
                var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) copy.SetValue(Remap(a.GetValue(i), map), i);
                return copy;
            }
            if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                var copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (var e in list) copy.Add(Remap(e, map));
                return copy;
            }
            // An instance of a Serializable class falls through to this line, so the original and
            // the clone share one object. Unity's Instantiate gives the clone its own copy.
            return v;
        }
    }
}
