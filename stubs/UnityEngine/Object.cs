// Stand-in for UnityEngine's object model: Object (with Unity's "fake null"), GameObject, Component,
// Behaviour, MonoBehaviour, Transform, RectTransform and ScriptableObject. Lifecycle messages are
// delivered by Engine (Engine.cs), the stand-in for the Unity player.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        static int _nextId;
        internal readonly int id = ++_nextId;
        internal bool destroyed;
        string _name = "";

        public virtual string name { get { return _name; } set { _name = value; } }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static implicit operator bool(Object o) { return !IsNull(o); }
        public static bool operator ==(Object a, Object b)
        {
            return IsNull(a) || IsNull(b) ? IsNull(a) && IsNull(b) : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public override bool Equals(object o) { return o is Object u ? this == u : o == null && IsNull(this); }
        public override int GetHashCode() { return id; }
        /// <summary>
        /// Gives the name alone, whereas Unity's ToString adds the type name in parentheses.
        /// </summary>
        public override string ToString() { return name; }

        internal Object Copy()
        {
            var copy = (Object)MemberwiseClone();
            copy.destroyed = false;
            return copy;
        }

        public static void Destroy(Object obj) { if (obj) Engine.pendingDestroy.Add(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? ((Component)target).gameObject;
            // Any object's root is marked to be kept. Unity only warns and keeps nothing when the
            // object is not a root.
            go.transform.root.gameObject.keep = true;
        }

        public static T Instantiate<T>(T original) where T : Object { return Instantiate(original, null); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            // Only GameObjects can be cloned: passing a component throws InvalidCastException.
            // Unity clones the component's GameObject and returns the matching component.
            return (T)(Object)Engine.Clone((GameObject)(Object)original, parent);
        }
        public static Object Instantiate(Object original) { return Engine.Clone((GameObject)original, null); }

        public static T FindObjectOfType<T>() where T : Object { return FindObjectsOfType<T>().FirstOrDefault(); }
        /// <summary>
        /// Both finders search only components on live objects, so asking for GameObject finds
        /// nothing, whereas Unity returns active GameObjects.
        /// </summary>
        public static Object FindObjectOfType(Type type) { return Engine.LiveComponents().FirstOrDefault(type.IsInstanceOfType); }
        public static T[] FindObjectsOfType<T>() where T : Object { return Engine.LiveComponents().OfType<T>().ToArray(); }
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// An unknown class name throws InvalidOperationException from FindType, whereas Unity logs
        /// a warning and returns null.
        /// </summary>
        public static ScriptableObject CreateInstance(string className) { return CreateInstance(Engine.FindType(className)); }
        public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type); }
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool active = true, isPrefab, keep;
        public string tag = "Untagged";
        public int layer;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name)
        {
            this.name = name;
            transform = new Transform { gameObject = this };
            components.Add(transform);
            Engine.objects.Add(this);
        }

        public Transform transform { get; internal set; }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return active; } }
        public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
        internal bool inScene { get { return !destroyed && !transform.root.gameObject.isPrefab; } }

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = Engine.IsLive(this);
            active = value;
            if (!was && Engine.IsLive(this)) Engine.Activate(this);
            else if (was && !Engine.IsLive(this)) Engine.Deactivate(this);
        }

        public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }
        public Component GetComponent(Type type) { return components.FirstOrDefault(type.IsInstanceOfType); }
        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            return transform.Hierarchy(includeInactive).SelectMany(t => t.gameObject.components).OfType<T>().ToArray();
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(r.type) == null) AddComponent(r.type);
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            if (c is RectTransform rt) { rt.Take(transform); transform = rt; components[0] = rt; return rt; }
            components.Add(c);
            if (Engine.IsLive(this)) Engine.Wake(c);
            return c;
        }

        public void SendMessage(string methodName) { Engine.SendMessage(this, methodName, null, false); }
        public void SendMessage(string methodName, object value) { Engine.SendMessage(this, methodName, value, true); }

        /// <summary>
        /// Matches on the exact name only, whereas Unity's Find also accepts a slash-separated
        /// path.
        /// </summary>
        public static GameObject Find(string name) { return Engine.Live().FirstOrDefault(g => g.name == name); }
        /// <summary>
        /// A tag that no object carries gives null, whereas Unity throws for a tag that is not
        /// defined in its tag list.
        /// </summary>
        public static GameObject FindWithTag(string tag) { return Engine.Live().FirstOrDefault(g => g.tag == tag); }
    }

    public class Component : Object
    {
        internal bool awoken;
        public GameObject gameObject { get; internal set; }
        public Transform transform { get { return gameObject.transform; } }
        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
        public string tag { get { return gameObject.tag; } set { gameObject.tag = value; } }

        public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) { return gameObject.GetComponentsInChildren<T>(includeInactive); }
        public void SendMessage(string methodName, object value) { gameObject.SendMessage(methodName, value); }

        /// <summary>Called on a copy made by Instantiate, for state that must not be shared.</summary>
        internal virtual void Cloned() { }
    }

    public class Behaviour : Component
    {
        bool _enabled = true;
        internal bool enabledSent, started;

        public bool enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled == value) return;
                _enabled = value;
                if (!awoken || !Engine.IsLive(gameObject)) return;
                if (value) Engine.Wake(this); else Engine.Disable(this);
            }
        }
        public bool isActiveAndEnabled { get { return _enabled && gameObject.activeInHierarchy; } }
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
        public void StopCoroutine(IEnumerator routine) { Engine.StopCoroutines(c => c.routine == routine); }
        public void StopAllCoroutines() { Engine.StopCoroutines(c => c.owner == this); }
        public void Invoke(string methodName, float time) { Engine.invokes.Add(new Engine.Invocation(this, methodName, time)); }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type type;
        public RequireComponent(Type type) { this.type = type; }
    }

    public class Transform : Component, IEnumerable
    {
        Transform _parent;
        internal List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 eulerAngles { get; set; }
        public Quaternion localRotation { get { return Quaternion.Euler(eulerAngles); } set { eulerAngles = value.eulerAngles; } }
        /// <summary>
        /// World rotation here is just the local Euler angles, ignoring every parent's rotation,
        /// unlike Unity.
        /// </summary>
        public Quaternion rotation { get { return localRotation; } set { localRotation = value; } }

        public Vector3 lossyScale { get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); } }
        public Vector3 position
        {
            // Rotation is never applied: world position uses only the parent's position and scale,
            // whereas Unity also rotates by the parent.
            get { return _parent == null ? localPosition : _parent.position + Vector3.Scale(_parent.lossyScale, localPosition); }
            set
            {
                if (_parent == null) { localPosition = value; return; }
                Vector3 d = value - _parent.position, s = _parent.lossyScale;
                localPosition = new Vector3(s.x == 0 ? 0 : d.x / s.x, s.y == 0 ? 0 : d.y / s.y, s.z == 0 ? 0 : d.z / s.z);
            }
        }

        public Transform parent { get { return _parent; } set { SetParent(value); } }
        public Transform root { get { return _parent == null ? this : _parent.root; } }
        public int childCount { get { return children.Count; } }
        public Transform GetChild(int index) { return children[index]; }
        public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            Vector3 world = position;
            bool was = Engine.IsLive(gameObject);
            Attach(newParent);
            if (worldPositionStays) position = world;
            if (!was && Engine.IsLive(gameObject)) Engine.Activate(gameObject);
            else if (was && !Engine.IsLive(gameObject)) Engine.Deactivate(gameObject);
        }

        internal void Attach(Transform newParent)
        {
            if (_parent != null) _parent.children.Remove(this);
            _parent = newParent;
            if (newParent != null) newParent.children.Add(this);
        }

        internal IEnumerable<Transform> Hierarchy(bool includeInactive)
        {
            if (!includeInactive && !gameObject.activeInHierarchy) yield break;
            yield return this;
            foreach (var child in children.ToList())
                foreach (var t in child.Hierarchy(includeInactive)) yield return t;
        }

        internal Transform CloneFor(GameObject go)
        {
            var t = (Transform)Copy();
            t.gameObject = go;
            t._parent = null;
            t.children = new List<Transform>();
            return t;
        }

        internal void Take(Transform old)
        {
            localPosition = old.localPosition; localScale = old.localScale; eulerAngles = old.eulerAngles;
            Attach(old._parent);
            old.Attach(null);
            children = old.children;
            foreach (var c in children) c._parent = this;
        }
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// Equals localPosition, ignoring anchors and pivot, which Unity's anchoredPosition takes
        /// into account.
        /// </summary>
        public Vector2 anchoredPosition { get { return localPosition; } set { localPosition = new Vector3(value.x, value.y, localPosition.z); } }
    }
}
