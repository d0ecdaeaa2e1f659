// Stand-in for the Unity engine (UnityEngine): the driver the host and tests use (scenes, find, click, tap, dump, reset) and Instantiate's copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static partial class Engine
    {
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static string pendingScene;

        /// <summary>Gives the root objects of a scene: Application.LoadLevel(name) calls build after clearing the old scene.</summary>
        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        internal static void RequestScene(string name)
        {
            pendingScene = name;
            if (!InFrame) LoadScene();
        }
        static void LoadScene()
        {
            string name = pendingScene;
            pendingScene = null;
            if (!scenes.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been registered (Engine.RegisterScene).");
                return;
            }
            foreach (GameObject g in all.Where(g => g.transform.parentT == null && !g.keep).ToArray()) g.DestroyNow();
            destroyQueue.RemoveAll(d => Object.IsNull(d.obj));
            Application.loadedLevelName = name;
            build();
        }

        /// <summary>Clears every object, scene, queue, the clock and the engine's saved state, so another game can start in this process.</summary>
        public static void Reset()
        {
            foreach (GameObject g in all.ToArray()) { g.destroyed = true; foreach (Component c in g.components) c.destroyed = true; }
            all.Clear(); behaviours.Clear(); destroyQueue.Clear(); invokes.Clear(); Coroutine.all.Clear();
            scenes.Clear(); pendingScene = null; quitSent = QuitRequested = false;
            Time.timeD = Time.realD = Time.fixedD = 0; Time.frameCount = 0; Time.deltaTime = 0; Time.timeScale = 1f; Time.fixedDeltaTime = 0.02f;
            tick = 0; outsideBusy = PoolBusy();
            Input.Clear();
            Application.Clear();
            PlayerPrefs.Clear();
            Resources.Clear();
        }

        /// <summary>The active object at a hierarchy path ("UIRoot/Center/ButtonPlay"), or null.</summary>
        public static GameObject Find(string path)
        {
            string[] parts = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            return all.FirstOrDefault(g => !g.destroyed && g.activeInHierarchy && EndsWithPath(g, parts, true));
        }

        /// <summary>What a pointer click on the object does: IPointerClickHandler.OnPointerClick on its components, then SendMessage("OnClick"); nothing where its colliders are all disabled.</summary>
        public static void Click(GameObject go)
        {
            if (!go.activeInHierarchy) { Debug.LogWarning("Engine.Click: " + go.name + " is not active"); return; }
            Collider[] colliders = go.components.OfType<Collider>().ToArray();
            if (colliders.Length > 0 && !colliders.Any(c => c.enabled)) { Debug.LogWarning("Engine.Click: " + go.name + "'s collider is disabled"); return; }
            var data = new PointerEventData(EventSystem.current) { pointerPress = go };
            foreach (Component c in go.components.ToArray())
                if (c is IPointerClickHandler h && !c.destroyed)
                {
                    try { h.OnPointerClick(data); } catch (Exception e) { Report(e); }
                }
            go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
        }
        /// <summary>Clicks the active object at a path; false when there is none.</summary>
        public static bool Click(string path)
        {
            GameObject go = Find(path);
            if (go != null) Click(go);
            return go != null;
        }

        /// <summary>Pointer (mouse button 0 and touch 0) down at a screen position (origin bottom left) in the next frame, up in the one after.</summary>
        public static void Tap(float x, float y) { Drag(x, y, x, y, 0); }
        /// <summary>Pointer down at (x1,y1), moved over the given number of frames to (x2,y2), then up.</summary>
        public static void Drag(float x1, float y1, float x2, float y2, int steps) { Drag(steps, new Vector2(x1, y1), new Vector2(x2, y2)); }
        /// <summary>Pointer down at the first point, moved through the others (the given number of frames a segment), then up at the last.</summary>
        public static void Drag(int steps, params Vector2[] points)
        {
            Input.Queue(TouchPhase.Began, points[0]);
            for (int p = 1; p < points.Length; p++)
                for (int i = 1; i <= steps; i++) Input.Queue(TouchPhase.Moved, Vector2.Lerp(points[p - 1], points[p], (float)i / steps));
            Input.Queue(TouchPhase.Ended, points[points.Length - 1]);
        }
        /// <summary>Holds a key down for the next frame (GetKeyDown/GetKey), released in the one after (GetKeyUp).</summary>
        public static void PressKey(KeyCode key) { Input.QueueKey(key); }

        /// <summary>The active hierarchy as text: one object a line, indented, with any component's string "text".</summary>
        public static string Dump()
        {
            var sb = new StringBuilder();
            foreach (GameObject g in all.Where(g => g.transform.parentT == null && g.activeInHierarchy && !g.destroyed).ToArray()) Dump(g, 0, sb);
            return sb.ToString();
        }
        static void Dump(GameObject g, int depth, StringBuilder sb)
        {
            sb.Append(' ', depth * 2).Append(g.name);
            foreach (Component c in g.components)
            {
                PropertyInfo p = c.GetType().GetProperty("text", BindingFlags.Public | BindingFlags.Instance);
                if (p != null && p.PropertyType == typeof(string) && p.GetIndexParameters().Length == 0)
                {
                    string s = null;
                    try { s = (string)p.GetValue(c); } catch { }
                    if (s != null) sb.Append(" \"").Append(s.Replace("\n", "\\n")).Append('"');
                }
            }
            sb.Append('\n');
            foreach (Transform t in g.transform.children) if (t.go.activeSelf) Dump(t.go, depth + 1, sb);
        }
    }

    /// <summary>Instantiate: a deep copy of a hierarchy, its components' serialized fields copied and references inside it remapped.</summary>
    static class Cloner
    {
        internal static Object Clone(Object original)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject src = original as GameObject ?? (original as Component)?.gameObject;
            if (src == null) return original.CloneShallow();
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = Make(src, null, map);
            copy.name = src.name + "(Clone)";
            foreach (var kv in map.ToArray())
                if (kv.Key is Component c) CopyFields(c, (Component)kv.Value, map);
            foreach (var kv in map.ToArray())
                if (kv.Value is Behaviour b) { Engine.behaviours.Add(b); }
            Engine.RefreshTree(copy);
            return (Object)map[original];
        }

        static GameObject Make(GameObject src, Transform parent, Dictionary<object, object> map)
        {
            var g = new GameObject(src.name, true) { activeFlag = src.activeFlag, layer = src.layer, tag = src.tag, isPlaceholder = src.isPlaceholder, placeholderDepth = src.placeholderDepth };
            map[src] = g;
            Transform st = src.transform, t = g.transform;
            if (st.GetType() != typeof(Transform)) t = g.AddComponent(st.GetType()) as Transform;
            map[st] = t;
            t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
            if (parent != null) { t.parentT = parent; parent.children.Add(t); }
            foreach (Component c in src.components)
            {
                if (c is Transform || c.destroyed) continue;
                var n = (Component)Engine.New(c.GetType());
                n.go = g;
                if (c is Behaviour b) ((Behaviour)n).enabledFlag = b.enabledFlag;
                g.components.Add(n);
                map[c] = n;
            }
            foreach (Transform ch in st.children.ToArray()) if (!ch.destroyed) Make(ch.go, t, map);
            return g;
        }

        static readonly Type[] engineBases = { typeof(Transform), typeof(MonoBehaviour), typeof(Behaviour), typeof(Component), typeof(Object) };

        // Game scripts: public and [SerializeField] fields, as the engine serializes them; engine and package stand-ins: all their fields.
        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            for (Type t = from.GetType(); t != null && !engineBases.Contains(t); t = t.BaseType)
            {
                bool all = t.Assembly != typeof(Object).Assembly ? t.Assembly.GetName().Name != "Game" : true;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    if (!all && !f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    f.SetValue(to, Copy(f.GetValue(from), map, 0));
                }
            }
        }

        static object Copy(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null || v is string || v.GetType().IsValueType || v is Delegate) return v;
            if (v is Object o) return map.TryGetValue(o, out object m) ? m : o;
            if (depth > 8) return v;
            if (v is Array a)
            {
                var n = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(Copy(a.GetValue(i), map, depth + 1), i);
                return n;
            }
            Type t = v.GetType();
            if (v is IList l && t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var n = (IList)Activator.CreateInstance(t);
                foreach (object x in l) n.Add(Copy(x, map, depth + 1));
                return n;
            }
            if (t.IsSerializable && t.GetConstructor(Type.EmptyTypes) != null && !(v is IEnumerable))
            {
                object n = Activator.CreateInstance(t);
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public))
                    if (!f.IsInitOnly) f.SetValue(n, Copy(f.GetValue(v), map, depth + 1));
                return n;
            }
            return v;
        }
    }
}
