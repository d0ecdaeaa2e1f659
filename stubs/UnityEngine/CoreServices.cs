// Stand-in for the Unity engine (UnityEngine): Application, PlayerPrefs, Debug, Screen, SystemInfo, Input, AsyncOperation, SceneManagement.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13 }
    public enum NetworkReachability { NotReachable = 0, ReachableViaCarrierDataNetwork = 1, ReachableViaLocalAreaNetwork = 2 }
    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }
    public enum LogType { Error = 0, Assert = 1, Warning = 2, Log = 3, Exception = 4 }
    public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }

    public static partial class Application
    {
        static string root, data;
        /// <summary>The folder holding src/: GAME_ROOT, else the first folder up from the working folder or the program's folder that has src/Resources.</summary>
        public static string gameRoot
        {
            get
            {
                if (root != null) return root;
                root = Environment.GetEnvironmentVariable("GAME_ROOT");
                foreach (string start in new[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
                    for (var d = new DirectoryInfo(start); root == null && d != null; d = d.Parent)
                        if (Directory.Exists(Path.Combine(d.FullName, "src", "Resources"))) root = d.FullName;
                return root = Path.GetFullPath(root ?? Directory.GetCurrentDirectory());
            }
        }
        public static string persistentDataPath
        {
            get
            {
                if (data != null) return data;
                data = Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_DATA") ?? "data").TrimEnd('/', '\\');
                Directory.CreateDirectory(data);
                return data;
            }
        }
        public static string dataPath { get { return Path.Combine(gameRoot, "src"); } }
        public static string streamingAssetsPath { get { return Path.Combine(gameRoot, "src", "StreamingAssets"); } }
        public static string absoluteURL { get { return ""; } }
        /// <summary>
        /// Always reports Android, whereas Unity reports the platform actually running.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        /// <summary>Reachable, or NotReachable under the setting GAME_OFFLINE=1.</summary>
        public static NetworkReachability internetReachability { get; set; } = Reachability();
        static NetworkReachability Reachability()
        {
            return Environment.GetEnvironmentVariable("GAME_OFFLINE") == "1" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
        }
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.BelowNormal;
        public static string loadedLevelName { get; internal set; } = "";
        /// <summary>The last URL the game asked to open (nothing is opened).</summary>
        public static string lastOpenedURL;

        /// <summary>
        /// Only records and logs the URL, whereas Unity opens it in the system browser or handler.
        /// </summary>
        public static void OpenURL(string url) { lastOpenedURL = url; Debug.Log("Application.OpenURL: " + url); }
        /// <summary>
        /// Only sets a flag on Engine, whereas Unity closes the running player.
        /// </summary>
        public static void Quit() { Engine.QuitRequested = true; }
        public static void LoadLevel(string name) { Engine.RequestScene(name); }
        internal static void Clear()
        {
            root = data = null; lastOpenedURL = null; loadedLevelName = "";
            internetReachability = Reachability();
        }
    }

    public partial class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
    }

    /// <summary>Key/value settings kept in GAME_DATA/PlayerPrefs.json (written on every change).</summary>
    public static partial class PlayerPrefs
    {
        class Store { public Dictionary<string, int> ints = new Dictionary<string, int>(); public Dictionary<string, string> strings = new Dictionary<string, string>(); }
        static Store store;
        static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }
        static Store S
        {
            get
            {
                if (store == null) store = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Store>(File.ReadAllText(FilePath)) ?? new Store() : new Store();
                return store;
            }
        }
        internal static void Clear() { store = null; }
        static void Save() { File.WriteAllText(FilePath, JsonConvert.SerializeObject(S, Formatting.Indented)); }
        static void Set<T>(Dictionary<string, T> d, string key, T value)
        {
            S.ints.Remove(key); S.strings.Remove(key);
            d[key] = value;
            Save();
        }
        public static void SetInt(string key, int value) { Set(S.ints, key, value); }
        public static void SetString(string key, string value) { Set(S.strings, key, value); }
        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { return S.ints.TryGetValue(key, out int v) ? v : defaultValue; }
        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return S.strings.TryGetValue(key, out string v) ? v : defaultValue; }
        public static bool HasKey(string key) { return S.ints.ContainsKey(key) || S.strings.ContainsKey(key); }
    }

    /// <summary>Log to the console: Log to standard output, warnings and errors to standard error.</summary>
    public static partial class Debug
    {
        /// <summary>A development build (the game's own Debug drops Log otherwise): the GAME_DEBUG setting, "1" for on.</summary>
        public static bool isDebugBuild { get; set; } = Environment.GetEnvironmentVariable("GAME_DEBUG") == "1";
        public static void Log(object message) { Console.Out.WriteLine(message); }
        public static void Log(object message, Object context) { Log(message); }
        public static void LogWarning(object message) { Console.Error.WriteLine("Warning: " + message); }
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Console.Error.WriteLine("Error: " + message); }
        public static void LogError(object message, Object context) { LogError(message); }
        public static void LogException(Exception exception) { Console.Error.WriteLine("Exception: " + exception); }
    }

    public static partial class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }

    public static partial class Screen
    {
        /// <summary>
        /// Screen size is fixed at 1280 by 720, whereas Unity reports the real display or window
        /// size.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
        public static bool fullScreen { get; set; } = true;
    }

    public static partial class SystemInfo
    {
        /// <summary>
        /// Every SystemInfo value here is fixed, whereas Unity reads them from the device.
        /// </summary>
        public static int systemMemorySize { get { return 2048; } }
        public static int graphicsMemorySize { get { return 512; } }
        public static int maxTextureSize { get { return 4096; } }
        public static int graphicsShaderLevel { get { return 30; } }
        public static DeviceType deviceType { get { return DeviceType.Handheld; } }
    }

    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
    public enum KeyCode
    {
        None = 0, Escape = 27, Space = 32,
        A = 97, S = 115
    }

    public partial struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public TouchPhase phase { get; set; }
    }

    /// <summary>Pointer and keys as the Engine driver queues them (Engine.Tap/Drag/PressKey): one queued step a frame.</summary>
    public static partial class Input
    {
        static readonly Queue<(TouchPhase phase, Vector2 pos)> pointer = new Queue<(TouchPhase, Vector2)>();
        static readonly Queue<KeyCode> keys = new Queue<KeyCode>();
        static Touch[] current = new Touch[0];
        static Vector2 lastPos;
        static KeyCode down = KeyCode.None, up = KeyCode.None;

        internal static void Queue(TouchPhase phase, Vector2 pos) { pointer.Enqueue((phase, pos)); }
        internal static void QueueKey(KeyCode k) { keys.Enqueue(k); }
        internal static void Clear() { pointer.Clear(); keys.Clear(); current = new Touch[0]; down = up = KeyCode.None; lastPos = Vector2.zero; }
        internal static void NextFrame()
        {
            up = down; down = KeyCode.None;
            if (up == KeyCode.None && keys.Count > 0) down = keys.Dequeue();
            current = new Touch[0];
            if (pointer.Count == 0) return;
            var (phase, pos) = pointer.Dequeue();
            current = new[] { new Touch { fingerId = 0, position = pos, deltaPosition = phase == TouchPhase.Began ? Vector2.zero : pos - lastPos, deltaTime = Time.deltaTime, phase = phase } };
            lastPos = pos;
        }

        public static Touch[] touches { get { return (Touch[])current.Clone(); } }
        public static int touchCount { get { return current.Length; } }
        public static Touch GetTouch(int index) { return current[index]; }
        public static Vector3 mousePosition { get { return new Vector3(lastPos.x, lastPos.y, 0); } }
        /// <summary>
        /// Only button 0 and the first queued touch are seen, so any other mouse button always
        /// reads false, unlike Unity.
        /// </summary>
        static bool Phase(int button, Func<TouchPhase, bool> test) { return button == 0 && current.Length > 0 && test(current[0].phase); }
        public static bool GetMouseButtonDown(int button) { return Phase(button, p => p == TouchPhase.Began); }
        public static bool GetMouseButtonUp(int button) { return Phase(button, p => p == TouchPhase.Ended || p == TouchPhase.Canceled); }
        public static bool GetMouseButton(int button) { return Phase(button, p => p == TouchPhase.Began || p == TouchPhase.Moved || p == TouchPhase.Stationary); }
        /// <summary>
        /// A queued key reads as held for exactly the one frame it was dequeued, and GetKeyUp is
        /// true the frame after, unlike a real key that stays held while pressed.
        /// </summary>
        public static bool GetKey(KeyCode key) { return down == key; }
        public static bool GetKeyUp(KeyCode key) { return up == key; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static partial class SceneManager
    {
        public static void LoadScene(string sceneName) { Application.LoadLevel(sceneName); }
    }
}
