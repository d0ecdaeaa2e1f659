// Stand-in for the Unity engine (UnityEngine): Resources (files under GAME_ROOT/src/Resources as TextAssets, or as the fields of the ScriptableObject named like the file; blank placeholders for the rest).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static partial class Resources
    {
        static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
        /// <summary>How many blank sprites LoadAll gives for a sheet the repo doesn't hold.</summary>
        public static int PlaceholderSheetSize = 256;
        const int MaxPlaceholderDepth = 3;

        internal static void Clear() { cache.Clear(); }
        static string Folder { get { return Path.Combine(Application.gameRoot, "src", "Resources"); } }

        static string FindFile(string path)
        {
            string full = Path.Combine(Folder, path);
            if (File.Exists(full)) return full;
            string dir = Path.GetDirectoryName(full);
            if (!Directory.Exists(dir)) return null;
            return Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta")).OrderBy(f => f, StringComparer.Ordinal)
                .FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(full));
        }

        // What an untyped Load of something the repo doesn't hold stands for, by the folder it sits in.
        static Type Guess(string path)
        {
            string[] parts = path.Split('/');
            string leaf = parts.Last();
            Type so = Engine.TypeNamed(leaf, typeof(ScriptableObject));
            if (so != null) return so;
            if (parts.Contains("Audio")) return typeof(AudioClip);
            if (parts.Contains("Materials")) return typeof(Material);
            if (parts.Contains("Shaders")) return typeof(Shader);
            if (parts.Contains("Textures")) return typeof(Texture2D);
            if (parts.Contains("Skeleton") || parts.Contains("Templates") || Path.HasExtension(leaf)) return typeof(TextAsset);
            return typeof(GameObject);
        }

        public static Object Load(string path) { return Load(path, typeof(Object)); }
        public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
        /// <summary>
        /// When no file matches, a blank placeholder of the asked or guessed type is returned and
        /// cached, whereas Unity's Resources.Load gives null.
        /// </summary>
        public static Object Load(string path, Type systemTypeInstance)
        {
            string file = FindFile(path);
            Type type = systemTypeInstance;
            if (type == typeof(Object)) type = file != null ? Engine.TypeNamed(Path.GetFileName(path), typeof(ScriptableObject)) ?? typeof(TextAsset) : Guess(path);
            if (cache.TryGetValue((path, type), out Object o) && !Object.IsNull(o)) return o;
            string leaf = Path.GetFileNameWithoutExtension(path);
            if (file != null && type == typeof(TextAsset)) o = new TextAsset(File.ReadAllBytes(file)) { name = leaf };
            else if (file != null && typeof(ScriptableObject).IsAssignableFrom(type))
            {
                o = ScriptableObject.CreateInstance(type);
                Newtonsoft.Json.JsonConvert.PopulateObject(File.ReadAllText(file), o);
                o.name = leaf;
            }
            else o = Placeholder(type, leaf);
            return cache[(path, type)] = o;
        }
        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(Folder, path);
            if (Directory.Exists(dir))
                return Directory.GetFiles(dir).Where(f => !f.EndsWith(".meta")).OrderBy(f => f, StringComparer.Ordinal)
                    .Select(f => Load(Path.GetRelativePath(Folder, f).Replace('\\', '/'), typeof(T)) as T).Where(x => x != null).ToArray();
            // With no folder at that path this gives PlaceholderSheetSize blank sprites for
            // Sprite, or a one-element array holding Load's result otherwise, whereas Unity gives
            // an empty array.
            string leaf = Path.GetFileName(path);
            T one = Load<T>(path);
            return typeof(T) == typeof(Sprite)
                ? Enumerable.Range(0, PlaceholderSheetSize).Select(i => (T)Placeholder(typeof(T), leaf + "_" + i)).ToArray()
                : new[] { one };
        }
        /// <summary>
        /// Nothing is unloaded; the operation is returned already done at progress 1, whereas Unity
        /// frees unused assets asynchronously.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true, progress = 1f }; }

        /// <summary>A blank asset of the asked type (a placeholder GameObject for GameObject).</summary>
        internal static Object Placeholder(Type type, string name)
        {
            Object o;
            if (type == typeof(GameObject) || type == typeof(Object)) return PlaceholderObject(name, false, 0);
            if (typeof(Component).IsAssignableFrom(type)) return PlaceholderObject(name, false, 0).Lookup(type, true);
            if (typeof(ScriptableObject).IsAssignableFrom(type)) o = ScriptableObject.CreateInstance(type);
            else o = (Object)Engine.New(type);
            o.name = name;
            return o;
        }
        internal static GameObject PlaceholderObject(string name, bool inScene, int depth)
        {
            return new GameObject(name, inScene) { isPlaceholder = true, placeholderDepth = depth };
        }

        /// <summary>A component added to a placeholder: its public GameObject/Component fields still null get blank placeholder children (what the prefab would have wired); null arrays and lists become empty.</summary>
        internal static void FillPlaceholder(Component c, int depth)
        {
            for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    Type ft = f.FieldType;
                    if (f.IsInitOnly || f.GetValue(c) != null) continue;
                    if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
                    else if ((ft == typeof(GameObject) || typeof(Component).IsAssignableFrom(ft)) && depth < MaxPlaceholderDepth)
                    {
                        GameObject child = PlaceholderObject(f.Name, c.go.inScene, depth + 1);
                        child.transform.SetParent(c.transform, false);
                        f.SetValue(c, ft == typeof(GameObject) ? child : (object)child.Lookup(ft, true));
                    }
                }
        }
    }

    public static partial class Engine
    {
        static readonly Dictionary<(string, Type), Type> named = new Dictionary<(string, Type), Type>();
        /// <summary>A loaded type of that name (or full name) deriving from the given base, or null.</summary>
        internal static Type TypeNamed(string name, Type baseType)
        {
            if (named.TryGetValue((name, baseType), out Type found)) return found;
            found = AppDomain.CurrentDomain.GetAssemblies().SelectMany(a => { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(x => x != null).ToArray(); } })
                .FirstOrDefault(t => (t.Name == name || t.FullName == name) && baseType.IsAssignableFrom(t));
            return named[(name, baseType)] = found;
        }
        internal static object New(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }
    }
}
