// Stand-in for the Unity engine (UnityEngine): objects, game objects, components, behaviours.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum HideFlags { None = 0, DontSave = 52 }
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    [AttributeUsage(AttributeTargets.Field)] public sealed partial class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed partial class RequireComponent : Attribute
    {
        public Type[] types;
        public RequireComponent(Type t) { types = new[] { t }; }
        public RequireComponent(Type t, Type t2) { types = new[] { t, t2 }; }
    }

    public partial class Object
    {
        static int lastId;
        readonly int id = System.Threading.Interlocked.Increment(ref lastId);
        internal bool destroyed;
        string objName = "";
        public virtual string name { get { return objName; } set { objName = value; } }
        public HideFlags hideFlags { get; set; }
        public override int GetHashCode() { return id; }
        public override bool Equals(object o) { return ReferenceEquals(this, o); }
        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        internal static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
        public static bool operator ==(Object a, Object b) { bool an = IsNull(a), bn = IsNull(b); return an || bn ? an && bn : ReferenceEquals(a, b); }
        public static bool operator !=(Object a, Object b) { return !(a == b); }
        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { if (!IsNull(obj)) Engine.destroyQueue.Add((obj, Time.timeD + t)); }
        internal virtual void DestroyNow() { destroyed = true; }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // Marks the root of the object's hierarchy to be kept even when a child is passed,
            // whereas Unity's DontDestroyOnLoad acts only on root GameObjects and warns for any
            // other.
            if (!IsNull(go)) go.transform.root.gameObject.keep = true;
        }

        public static Object Instantiate(Object original) { return Cloner.Clone(original); }
        public static T Instantiate<T>(T original) where T : Object { return (T)Cloner.Clone(original); }
        internal Object CloneShallow() { var o = (Object)MemberwiseClone(); o.destroyed = false; o.name = name + "(Clone)"; return o; }

        public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
        public static Object[] FindObjectsOfType(Type type)
        {
            return Engine.all.Where(g => !g.destroyed && g.activeInHierarchy)
                .SelectMany<GameObject, Object>(g => type.IsInstanceOfType(g) ? new Object[] { g } : g.components.Where(type.IsInstanceOfType))
                .ToArray();
        }
    }

    public partial class GameObject : Object
    {
        /// <summary>A blank placeholder for something the repo doesn't hold (missing art or prefab content).</summary>
        public bool isPlaceholder;
        internal int placeholderDepth;
        internal bool inScene, keep, activeFlag = true;
        internal readonly List<Component> components = new List<Component>();
        Transform tr;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, true) { }
        internal GameObject(string name, bool scene)
        {
            this.name = name;
            tr = new Transform { go = this };
            components.Add(tr);
            inScene = scene;
            if (scene) Engine.all.Add(this);
        }

        public Transform transform { get { return tr; } }
        public GameObject gameObject { get { return this; } }
        public bool activeSelf { get { return activeFlag; } }
        public bool activeInHierarchy { get { return activeFlag && (tr.parentT == null || tr.parentT.go.activeInHierarchy); } }
        public bool active { get { return activeInHierarchy; } set { SetActive(value); } }
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";

        public void SetActive(bool value)
        {
            if (activeFlag == value) return;
            bool before = activeInHierarchy;
            activeFlag = value;
            if (before != activeInHierarchy) Engine.RefreshTree(this);
        }
        public void SetActiveRecursively(bool state)
        {
            foreach (Transform t in GetComponentsInChildren<Transform>(true)) t.go.SetActive(state);
        }

        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type type)
        {
            if (typeof(Transform).IsAssignableFrom(type))
            {
                if (!type.IsInstanceOfType(tr)) tr = tr.Upgrade((Transform)Engine.New(type));
                return tr;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type t in rc.types) if (t != null && Lookup(t, false) == null) AddComponent(t);
            var c = (Component)Engine.New(type);
            c.go = this;
            components.Add(c);
            if (isPlaceholder) Resources.FillPlaceholder(c, placeholderDepth);
            Engine.Added(c);
            return c;
        }

        internal Component Lookup(Type type, bool add)
        {
            foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
            // On a placeholder object a missing concrete component is added and returned, whereas
            // Unity's GetComponent gives null when none is attached.
            if (add && isPlaceholder && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract) return AddComponent(type);
            return null;
        }
        public T GetComponent<T>() { return (T)(object)Lookup(typeof(T), true); }
        public Component GetComponent(Type type) { return Lookup(type, true); }
        public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

        internal IEnumerable<GameObject> Tree(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            yield return this;
            foreach (Transform t in tr.children.ToArray())
                foreach (GameObject g in t.go.Tree(includeInactive)) yield return g;
        }
        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (GameObject g in Tree(includeInactive)) { Component c = g.Lookup(typeof(T), false); if (c != null) return (T)(object)c; }
            // When nothing in the tree matches, a placeholder adds the component to itself and
            // returns it, whereas Unity gives null.
            return (T)(object)(isPlaceholder ? Lookup(typeof(T), true) : null);
        }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return Tree(includeInactive).SelectMany(g => g.components.OfType<T>()).ToArray(); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            bool got = false;
            if (activeInHierarchy)
                foreach (Component c in components.ToArray()) got |= Engine.Call(c, methodName, value, true);
            if (!got && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
        {
            bool got = false;
            foreach (GameObject g in Tree(false).ToArray())
                foreach (Component c in g.components.ToArray()) got |= Engine.Call(c, methodName, parameter, true);
            if (!got && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
        }

        /// <summary>An active object by name, or by path when the name holds '/' ("/Root/Child" from a root).</summary>
        public static GameObject Find(string name)
        {
            if (name == null) return null;
            if (!name.Contains("/")) return Engine.all.FirstOrDefault(g => !g.destroyed && g.name == name && g.activeInHierarchy);
            bool rooted = name.StartsWith("/");
            string[] parts = name.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            GameObject found = Engine.all.FirstOrDefault(g => !g.destroyed && g.activeInHierarchy && Engine.EndsWithPath(g, parts, rooted));
            // A placeholder below the first part of the path (a loaded prefab, not a root that frames are added to) answers
            // the rest as its transform.Find does: the prefab held those children.
            for (int i = parts.Length - 1; found == null && i > 1; i--)
            {
                GameObject head = Engine.all.FirstOrDefault(g => !g.destroyed && g.activeInHierarchy && g.isPlaceholder && Engine.EndsWithPath(g, parts.Take(i).ToArray(), rooted));
                // A path under an active placeholder resolves through that placeholder's
                // transform.Find, whereas Unity's GameObject.Find gives null when no active object
                // matches the whole path.
                if (head != null) return head.transform.Find(string.Join("/", parts.Skip(i))).gameObject;
            }
            return found;
        }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            if (tr.parentT != null) tr.parentT.children.Remove(tr);
            tr.parentT = null;
            Kill();
        }
        void Kill()
        {
            foreach (Transform t in tr.children.ToArray()) t.go.Kill();
            foreach (Component c in components.ToArray()) if (!(c is Transform)) c.DestroyNow();
            tr.destroyed = true;
            destroyed = true;
            Engine.all.Remove(this);
        }
    }

    public partial class Component : Object
    {
        internal GameObject go;
        public GameObject gameObject { get { return go; } }
        public Transform transform { get { return go?.transform; } }
        public override string name { get { return go != null ? go.name : base.name; } set { if (go != null) go.name = value; else base.name = value; } }
        public string tag { get { return go.tag; } set { go.tag = value; } }
        public T GetComponent<T>() { return go.GetComponent<T>(); }
        public Component GetComponent(Type type) { return go.GetComponent(type); }
        public T[] GetComponents<T>() { return go.GetComponents<T>(); }
        public T GetComponentInChildren<T>() { return go.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return go.GetComponentInChildren<T>(includeInactive); }
        public T[] GetComponentsInChildren<T>() { return go.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return go.GetComponentsInChildren<T>(includeInactive); }
        public void BroadcastMessage(string methodName, SendMessageOptions options) { go.BroadcastMessage(methodName, null, options); }
        public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { go.BroadcastMessage(methodName, parameter, options); }

        internal override void DestroyNow()
        {
            if (destroyed) return;
            // Destroying a Transform destroys its whole GameObject here, whereas Unity refuses,
            // logging an error that the GameObject itself must be destroyed.
            if (this is Transform) { go.DestroyNow(); return; }
            Engine.Removing(this);
            destroyed = true;
            go.components.Remove(this);
        }
    }

    public partial class Behaviour : Component
    {
        internal bool enabledFlag = true, awoken, live, startQueued, started;
        public bool enabled
        {
            get { return enabledFlag; }
            set { if (enabledFlag == value) return; enabledFlag = value; Engine.Refresh(this); }
        }
        public bool isActiveAndEnabled { get { return live; } }
    }

    public partial class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine) { return Coroutine.Start(this, routine, null); }
        public Coroutine StartCoroutine(string methodName)
        {
            object r = Engine.CallReturn(this, methodName, null, false, out bool found);
            if (!found) Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
            return r is IEnumerator e ? Coroutine.Start(this, e, methodName) : null;
        }
        public void StopCoroutine(string methodName) { Coroutine.Stop(c => c.owner == this && c.methodName == methodName); }
        internal void StopAllCoroutines() { Coroutine.Stop(c => c.owner == this); }

        public void Invoke(string methodName, float time) { Engine.invokes.Add(new Engine.Invocation { owner = this, method = methodName, at = Time.timeD + time }); }
        internal void CancelInvoke() { Engine.invokes.RemoveAll(i => i.owner == (object)this); }
        public static void print(object message) { Debug.Log(message); }
    }

    public partial class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject { return (T)CreateInstance(typeof(T)); }
        public static ScriptableObject CreateInstance(Type type)
        {
            var o = (ScriptableObject)Engine.New(type);
            Engine.Call(o, "Awake", null, false);
            Engine.Call(o, "OnEnable", null, false);
            return o;
        }
    }
}
