// Stand-in for the Unity player: the host loop that drives frames (Step), delivers lifecycle and
// physics/mouse messages, runs coroutines and Invokes, instantiates prefabs, destroys objects and
// loads scenes. A host (a test or the example) builds scenes, sets input and calls Step.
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
        internal static readonly List<Object> pendingDestroy = new List<Object>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();
        static HashSet<(Collider2D, Collider2D)> _touching = new HashSet<(Collider2D, Collider2D)>();
        static Collider2D _hover;
        static bool _loading;
        internal static double time;
        internal static float deltaTime, unscaledDeltaTime, timeScale = 1f;
        internal static int frame;
        internal static string pendingScene;
        internal static SceneManagement.Scene activeScene;

        /// <summary>Scene names in build order, so that LoadScene(int) and buildIndex work.</summary>
        public static readonly List<string> Scenes = new List<string>();

        /// <summary>Destroys everything and zeroes time, input, PlayerPrefs and AC's state.</summary>
        public static void Reset(string sceneName = "")
        {
            foreach (var go in objects.ToList()) if (go.transform.parent == null) DestroyNow(go);
            objects.Clear(); pendingDestroy.Clear(); coroutines.Clear(); invokes.Clear(); _touching.Clear();
            Scenes.Clear();
            _hover = null; _loading = false; pendingScene = null;
            time = 0; deltaTime = unscaledDeltaTime = 0; timeScale = 1f; frame = 0;
            activeScene = new SceneManagement.Scene(sceneName);
            SceneManagement.SceneManager.Clear();
            Input.Clear(); Input.mouse = Vector3.zero;
            Cursor.visible = true; Screen.width = 800; Screen.height = 600;
            PlayerPrefs.DeleteAll(); Resources.cache.Clear(); Random.InitState(0);
            AC.KickStarter.Reset();
        }

        /// <summary>Builds a scene as Unity loads one: every object exists before any Awake runs.</summary>
        public static void Load(Action build)
        {
            _loading = true;
            try { build(); } finally { _loading = false; }
            foreach (var go in objects.ToList()) if (go.transform.parent == null && IsLive(go)) Activate(go);
        }

        /// <summary>A GameObject kept out of the scene, for inspector fields that take prefabs.</summary>
        public static GameObject Prefab(string name) { return new GameObject(name) { isPrefab = true }; }

        /// <summary>Input for the next frame: mouse position in pixels, and a left click.</summary>
        public static void Mouse(float x, float y, bool press = false) { Input.mouse = new Vector3(x, y, 0); Input.down |= press; }
        public static void Scroll(float delta) { Input.scroll = delta; }

        public static void Step(float dt)
        {
            frame++;
            unscaledDeltaTime = dt; deltaTime = dt * timeScale;
            time += deltaTime;
            if (pendingScene != null) LoadSceneNow();
            foreach (var b in LiveBehaviours())
                if (!b.started && IsLive(b.gameObject) && b.enabled) { b.started = true; Send(b, "Start"); }
            foreach (var b in LiveBehaviours()) if (b.started && b.enabled && IsLive(b.gameObject)) Send(b, "Update");
            foreach (var c in coroutines.ToList()) if (!c.done && c.frame < frame && time + 1e-6 >= c.resumeAt) Advance(c);
            coroutines.RemoveAll(c => c.done);
            foreach (var i in invokes.ToList())
                if (i.frame < frame && time + 1e-6 >= i.due) { invokes.Remove(i); if (i.owner) Call(i.owner, i.method, null, false); }
            // Trigger messages are sent here, after Update, coroutines and Invokes, whereas Unity
            // sends them during its physics step before Update.
            Triggers();
            MouseMessages();
            foreach (var b in LiveBehaviours()) if (b.started && b.enabled && IsLive(b.gameObject)) Send(b, "LateUpdate");
            while (pendingDestroy.Count > 0) { var o = pendingDestroy[0]; pendingDestroy.RemoveAt(0); DestroyNow(o); }
            AC.KickStarter.EndFrame();
            Input.Clear();
        }

        internal static bool IsLive(GameObject go) { return !_loading && go.inScene && go.activeInHierarchy; }
        internal static IEnumerable<GameObject> Live() { return objects.Where(g => g.inScene && g.activeInHierarchy); }
        internal static IEnumerable<Component> LiveComponents() { return Live().SelectMany(g => g.components); }
        static List<Behaviour> LiveBehaviours() { return LiveComponents().OfType<Behaviour>().Where(b => b.awoken).ToList(); }

        internal static Type FindType(string name)
        {
            return AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(name)).First(t => t != null);
        }

        // ----- lifecycle -----
        internal static void Wake(Component c)
        {
            if (!c.awoken) { c.awoken = true; Send(c, "Awake"); }
            if (c is Behaviour b && b.enabled && !b.enabledSent && !b.destroyed && IsLive(b.gameObject))
            {
                b.enabledSent = true;
                Send(b, "OnEnable");
            }
        }

        internal static void Disable(Behaviour b)
        {
            if (!b.enabledSent) return;
            b.enabledSent = false;
            Send(b, "OnDisable");
        }

        internal static void Activate(GameObject go)
        {
            if (!go.activeSelf || go.destroyed) return;
            foreach (var c in go.components.ToList()) if (!c.destroyed) Wake(c);
            foreach (var t in go.transform.children.ToList()) Activate(t.gameObject);
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (var c in go.components.ToList())
            {
                if (c is Behaviour b) Disable(b);
                StopCoroutines(co => co.owner == c);
            }
            foreach (var t in go.transform.children.ToList()) if (t.gameObject.activeSelf) Deactivate(t.gameObject);
        }

        static void DestroyNow(Object o)
        {
            if (o.destroyed) return;
            if (o is GameObject go)
            {
                foreach (var t in go.transform.children.ToList()) DestroyNow(t.gameObject);
                foreach (var c in go.components.ToList()) Kill(c);
                go.destroyed = true;
                go.transform.Attach(null);
                objects.Remove(go);
            }
            else if (o is Component c) { Kill(c); c.gameObject.components.Remove(c); }
            else o.destroyed = true;
        }

        static void Kill(Component c)
        {
            if (c is Behaviour b) Disable(b);
            if (c.awoken) Send(c, "OnDestroy");
            c.destroyed = true;
            StopCoroutines(co => co.owner == c);
            invokes.RemoveAll(i => i.owner == c);
        }

        // ----- messages -----
        static MethodInfo Method(Type type, string name)
        {
            if (_methods.TryGetValue((type, name), out var m)) return m;
            for (var t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            return _methods[(type, name)] = m;
        }

        internal static bool Call(object target, string name, object arg, bool hasArg)
        {
            var m = Method(target.GetType(), name);
            if (m == null) return false;
            var ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { hasArg ? arg : ps[0].HasDefaultValue ? ps[0].DefaultValue : null };
            try { m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            return true;
        }

        static void Send(Component c, string name) { Call(c, name, null, false); }

        internal static void SendMessage(GameObject go, string name, object arg, bool hasArg)
        {
            if (!go.activeInHierarchy) return;
            bool received = false;
            foreach (var c in go.components.ToList()) if (!c.destroyed) received |= Call(c, name, arg, hasArg);
            if (!received) Debug.LogError("SendMessage " + name + " has no receiver on " + go.name);
        }

        // ----- coroutines and invokes -----
        internal sealed class Invocation
        {
            public readonly MonoBehaviour owner;
            public readonly string method;
            public readonly double due;
            public readonly int frame = Engine.frame;
            public Invocation(MonoBehaviour owner, string method, float delay) { this.owner = owner; this.method = method; due = time + delay; }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because " + owner.name + " is inactive");
                return null;
            }
            var c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            c.frame = frame;
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); more = false; }
            if (!more) { c.done = true; return; }
            c.resumeAt = c.routine.Current is WaitForSeconds w ? time + w.seconds : time;
        }

        /// <summary>
        /// Only WaitForSeconds delays a coroutine in this stub: any other yielded value, such as a
        /// nested Coroutine, WaitForEndOfFrame or WaitUntil, resumes it on the next frame. Unity
        /// waits for each of those.
        /// </summary>
        internal static void StopCoroutines(Predicate<Coroutine> match)
        {
            foreach (var c in coroutines) if (match(c)) c.done = true;
        }

        // ----- instantiation -----
        internal static GameObject Clone(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            var made = new List<Component>();
            var root = CopyTree(original, null, map, made);
            foreach (var c in made)
            {
                for (var t = c.GetType(); t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        f.SetValue(c, Remap(f.GetValue(c), map));
                c.Cloned();
            }
            root.name = original.name + "(Clone)";
            if (parent != null) root.transform.Attach(parent);
            root.isPrefab = false;
            if (IsLive(root)) Activate(root);
            return root;
        }

        static GameObject CopyTree(GameObject src, Transform parent, Dictionary<Object, Object> map, List<Component> made)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer, active = src.active, isPrefab = parent == null };
            map[src] = go;
            foreach (var c in src.components)
            {
                if (c is Transform t)
                {
                    var copied = t.CloneFor(go);
                    go.components[0] = copied;
                    go.transform = copied;
                    copied.Attach(parent);
                    map[c] = go.transform;
                    continue;
                }
                var copy = (Component)c.Copy();
                copy.gameObject = go;
                copy.awoken = false;
                if (copy is Behaviour b) b.enabledSent = b.started = false;
                go.components.Add(copy);
                map[c] = copy;
                made.Add(copy);
            }
            foreach (var child in src.transform.children) CopyTree(child.gameObject, go.transform, map, made);
            return go;
        }

        static object Remap(object value, Dictionary<Object, Object> map)
        {
            if (value is Object o) return map.TryGetValue(o, out var n) ? n : o;
            if (value is Array a)
            {
                var copy = (Array)a.Clone();
                for (int i = 0; i < copy.Length; i++) copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (var item in list) copy.Add(Remap(item, map));
                return copy;
            }
            return value;
        }

        // ----- scenes -----
        static void LoadSceneNow()
        {
            string name = pendingScene;
            pendingScene = null;
            foreach (var go in objects.ToList())
                if (go.transform.parent == null && !go.keep && go.inScene) DestroyNow(go);
            activeScene = new SceneManagement.Scene(name);
            SceneManagement.SceneManager.RaiseLoaded(activeScene);
        }

        // ----- physics messages -----
        static List<Collider2D> Colliders2D()
        {
            return LiveComponents().OfType<Collider2D>().Where(c => c.enabled).ToList();
        }

        internal static Collider2D ColliderAt(Vector2 point)
        {
            return Colliders2D().FirstOrDefault(c => c.gameObject.layer != 2 && c.Contains(point));
        }

        static void Triggers()
        {
            var cols = Colliders2D();
            var now = new HashSet<(Collider2D, Collider2D)>();
            for (int i = 0; i < cols.Count; i++)
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Collider2D a = cols[i], b = cols[j];
                    // Pairs are tested only by axis-aligned bounds, and neither a Rigidbody2D nor
                    // the layer collision matrix is consulted. Unity tests the real shapes and
                    // needs a Rigidbody2D on one collider of the pair.
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && Bounds.Overlap2D(a.bounds, b.bounds))
                        now.Add(a.id < b.id ? (a, b) : (b, a));
                }
            foreach (var p in now.Where(p => !_touching.Contains(p)).ToList()) Pair(p, "OnTriggerEnter2D");
            foreach (var p in _touching.Where(p => !now.Contains(p)).ToList()) Pair(p, "OnTriggerExit2D");
            _touching = now;
        }

        static void Pair((Collider2D a, Collider2D b) p, string message)
        {
            if (p.a && p.a.gameObject.activeInHierarchy) SendTo(p.a.gameObject, message, p.b);
            if (p.b && p.b.gameObject.activeInHierarchy) SendTo(p.b.gameObject, message, p.a);
        }

        static void SendTo(GameObject go, string message, object arg)
        {
            foreach (var c in go.components.ToList()) if (!c.destroyed) Call(c, message, arg, arg != null);
        }

        static void MouseMessages()
        {
            var cam = Camera.main;
            if (cam == null) return;
            var hit = ColliderAt(cam.ScreenToWorldPoint(Input.mousePosition));
            if (hit != _hover)
            {
                if (_hover) SendTo(_hover.gameObject, "OnMouseExit", null);
                if (hit) SendTo(hit.gameObject, "OnMouseEnter", null);
                _hover = hit;
            }
            // Only OnMouseEnter, OnMouseExit and OnMouseDown are sent. Unity also sends
            // OnMouseOver on each hovered frame, plus OnMouseDrag, OnMouseUp and
            // OnMouseUpAsButton.
            if (Input.GetMouseButtonDown(0) && hit) SendTo(hit.gameObject, "OnMouseDown", null);
        }
    }
}
