// Stand-in for the Unity engine (UnityEngine): the frame loop, messages, coroutines, Invoke, Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static partial class Time
    {
        internal static double timeD, realD, fixedD;
        public static float time { get { return (float)timeD; } }
        /// <summary>
        /// Set once a frame to FrameStep times timeScale, so it never changes with load, unlike
        /// Unity, where it follows the measured time of the last frame.
        /// </summary>
        public static float deltaTime { get; internal set; }
        /// <summary>
        /// Always the fixed FrameStep once a frame has run (0 before the first), unlike Unity,
        /// where it is the measured real duration of the last frame.
        /// </summary>
        public static float unscaledDeltaTime { get { return Time.frameCount > 0 ? Engine.FrameStep : 0f; } }
        /// <summary>
        /// Advances only by FrameStep at each Engine.Frame and stands still between frames, unlike
        /// Unity, where it follows the wall clock.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)realD; } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
    }

    public partial class YieldInstruction { }
    public partial class WaitForSeconds : YieldInstruction { internal float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public partial class WaitForEndOfFrame : YieldInstruction { }

    /// <summary>A running coroutine: a stack of enumerators (nested ones on top) and what it waits for.</summary>
    public partial class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string methodName;
        internal bool done;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object wait;
        int waitFrame, waitTick;
        double waitUntil;
        internal static List<Coroutine> all = new List<Coroutine>();

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (routine == null) return null;
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner, methodName = name };
            c.stack.Push(routine);
            all.Add(c);
            c.Step();
            return c;
        }
        internal static void Stop(Predicate<Coroutine> which) { foreach (Coroutine c in all.ToArray()) if (which(c)) { c.done = true; all.Remove(c); } }

        void Step()
        {
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Engine.Report(e); moved = false; stack.Clear(); }
                if (done) return;
                if (!moved)
                {
                    if (stack.Count > 0) stack.Pop();
                    if (stack.Count == 0) { done = true; all.Remove(this); }
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator nested) { stack.Push(nested); continue; }
                wait = y; waitFrame = Time.frameCount; waitTick = Engine.tick;
                if (y is WaitForSeconds w) waitUntil = Time.timeD + w.seconds;
                return;
            }
        }

        bool Ready(bool endOfFrame)
        {
            if (endOfFrame) return wait is WaitForEndOfFrame && waitTick < Engine.tick;
            if (wait is WaitForEndOfFrame || Time.frameCount <= waitFrame) return false;
            if (wait is WaitForSeconds) return Time.timeD + 1e-6 >= waitUntil;
            if (wait is Coroutine c) return c.done;
            if (wait is WWW www) return www.isDone;
            if (wait is AsyncOperation op) return op.isDone;
            return true;
        }

        internal static void Run(bool endOfFrame)
        {
            foreach (Coroutine c in all.ToArray())
            {
                if (c.done) continue;
                if (Object.IsNull(c.owner)) { c.done = true; all.Remove(c); continue; }
                if (c.Ready(endOfFrame)) c.Step();
            }
        }
    }

    /// <summary>The engine's part: the frame loop and the driver the host and the tests use.</summary>
    public static partial class Engine
    {
        /// <summary>Seconds one frame advances time by (fixed, so runs repeat).</summary>
        public static float FrameStep = 1f / 30f;
        public static bool InFrame { get; private set; }
        /// <summary>When set (the default), a frame first waits for the web requests in flight, so runs repeat frame for frame.</summary>
        public static bool WaitForWeb = true;

        internal static List<GameObject> all = new List<GameObject>();
        internal static List<Behaviour> behaviours = new List<Behaviour>();
        internal static List<(Object obj, double at)> destroyQueue = new List<(Object, double)>();
        internal static List<Invocation> invokes = new List<Invocation>();
        internal static int tick;
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        internal class Invocation { public MonoBehaviour owner; public string method; public double at; }

        /// <summary>Waits for the background work in flight (tasks the game starts, e.g. skeleton parsing) as a device's frame time would, so runs repeat.</summary>
        static void SettleWork()
        {
            System.Threading.SpinWait.SpinUntil(() => PoolBusy() <= outsideBusy && System.Threading.ThreadPool.PendingWorkItemCount == 0, 10000);
        }
        /// <summary>Pool threads busy outside the game (a test runner's own, counted at Reset): a frame does not wait for them.</summary>
        internal static int outsideBusy;
        internal static int PoolBusy()
        {
            System.Threading.ThreadPool.GetMaxThreads(out int max, out _);
            System.Threading.ThreadPool.GetAvailableThreads(out int free, out _);
            return max - free;
        }

        /// <summary>Runs one frame: time, input, FixedUpdate, Start, Update, Invoke, coroutines, LateUpdate, end-of-frame coroutines, destroys, scene loads.</summary>
        public static void Frame()
        {
            InFrame = true;
            try
            {
                Time.frameCount++;
                Time.deltaTime = FrameStep * Time.timeScale;
                Time.timeD += Time.deltaTime;
                Time.realD += FrameStep;
                if (WaitForWeb) { WWW.Settle(); SettleWork(); }
                Input.NextFrame();
                tick++;
                while (Time.fixedDeltaTime > 0 && Time.fixedD + Time.fixedDeltaTime <= Time.timeD + 1e-6)
                {
                    Time.fixedD += Time.fixedDeltaTime;
                    Broadcast("FixedUpdate");
                }
                RunStarts();
                Broadcast("Update");
                RunInvokes();
                Coroutine.Run(false);
                Broadcast("LateUpdate");
                tick++;
                Coroutine.Run(true);
                foreach (var d in destroyQueue.ToArray())
                    if (d.at <= Time.timeD + 1e-6) { destroyQueue.Remove(d); if (!Object.IsNull(d.obj)) d.obj.DestroyNow(); }
                behaviours.RemoveAll(b => b.destroyed);
                if (pendingScene != null) LoadScene();
                if (QuitRequested && !quitSent) { quitSent = true; Broadcast("OnApplicationQuit", false); }
            }
            finally { InFrame = false; }
        }
        public static void Frames(int n) { for (int i = 0; i < n; i++) Frame(); }

        /// <summary>Sends OnApplicationPause(paused) to every live behaviour, as the engine does when the app goes to the background.</summary>
        public static void Pause(bool paused) { Broadcast("OnApplicationPause", false, paused); }
        static bool quitSent;
        /// <summary>Set by Application.Quit: the host stops when it sees it (OnApplicationQuit is sent at the end of that frame).</summary>
        public static bool QuitRequested;

        static void Broadcast(string message, bool startedOnly = true, object arg = null)
        {
            foreach (Behaviour b in behaviours.ToArray())
                if (b.live && (b.started || !startedOnly) && !b.destroyed) Call(b, message, arg, arg != null);
        }

        static void RunStarts()
        {
            for (int round = 0; round < 100; round++)
            {
                Behaviour[] due = behaviours.Where(b => b.live && b.startQueued && !b.started && !b.destroyed).ToArray();
                if (due.Length == 0) return;
                foreach (Behaviour b in due)
                {
                    if (!b.live || b.started) continue;
                    b.started = true;
                    if (CallReturn(b, "Start", null, false, out _) is IEnumerator e && b is MonoBehaviour mb) mb.StartCoroutine(e);
                }
            }
        }

        static void RunInvokes()
        {
            foreach (Invocation i in invokes.ToArray())
            {
                if (Object.IsNull(i.owner)) { invokes.Remove(i); continue; }
                if (i.at > Time.timeD + 1e-6 || !invokes.Contains(i)) continue;
                invokes.Remove(i);
                if (!Call(i.owner, i.method, null, false)) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
            }
        }

        /// <summary>Awake/OnEnable/OnDisable as the component's enabled state and its object's activity now ask.</summary>
        internal static void Refresh(Behaviour b)
        {
            if (b.go == null || b.destroyed) return;
            bool goActive = b.go.inScene && b.go.activeInHierarchy;
            if (goActive && !b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake", null, false);
                if (b.destroyed) return;
                goActive = b.go.activeInHierarchy;
            }
            bool want = goActive && b.enabledFlag;
            if (want && !b.live)
            {
                b.live = true;
                b.startQueued = true;
                Call(b, "OnEnable", null, false);
            }
            else if (!want && b.live)
            {
                b.live = false;
                Call(b, "OnDisable", null, false);
                if (!goActive && b is MonoBehaviour mb) mb.StopAllCoroutines();
            }
        }
        internal static void RefreshTree(GameObject go)
        {
            foreach (GameObject g in go.Tree(true).ToArray())
                foreach (Component c in g.components.ToArray()) if (c is Behaviour b) Refresh(b);
        }
        internal static void Added(Component c)
        {
            if (c is Behaviour b) { behaviours.Add(b); Refresh(b); }
        }
        internal static void Removing(Component c)
        {
            if (c is Behaviour b)
            {
                if (b.live) { b.live = false; Call(b, "OnDisable", null, false); }
                if (b.awoken) Call(b, "OnDestroy", null, false);
                if (b is MonoBehaviour mb) { mb.StopAllCoroutines(); mb.CancelInvoke(); }
            }
        }

        /// <summary>Calls a method by name on any access level (as the engine sends messages); false when there is none.</summary>
        internal static bool Call(object target, string name, object arg, bool hasArg)
        {
            CallReturn(target, name, arg, hasArg, out bool found);
            return found;
        }
        internal static object CallReturn(object target, string name, object arg, bool hasArg, out bool found)
        {
            MethodInfo m = Method(target.GetType(), name, hasArg ? 1 : 0) ?? (hasArg ? Method(target.GetType(), name, 0) : null);
            found = m != null;
            if (m == null) return null;
            try { return m.Invoke(target, m.GetParameters().Length == 1 ? new[] { arg } : null); }
            catch (TargetInvocationException e) { Report(e.InnerException); }
            catch (ArgumentException e) { Report(e); }
            return null;
        }
        static MethodInfo Method(Type type, string name, int args)
        {
            if (methods.TryGetValue((type, name, args), out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args && !x.IsGenericMethodDefinition);
            return methods[(type, name, args)] = m;
        }
        /// <summary>An exception the game threw from a message, coroutine or invoke: logged, as the engine does.</summary>
        internal static void Report(Exception e)
        {
            Debug.LogException(e);
        }

        internal static bool EndsWithPath(GameObject g, string[] parts, bool rooted)
        {
            Transform t = g.transform;
            for (int i = parts.Length - 1; i >= 0; i--, t = t.parentT)
                if (t == null || t.go.name != parts[i]) return false;
            return !rooted || t == null;
        }
    }
}
