// Stand-in for the Unity engine (UnityEngine): cameras (an orthographic screen/world mapping), renderers, mesh filters, text meshes, particle systems, layers. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    // Every camera maps screen and world orthographically: the view is 2*orthographicSize high, centred on the camera.
    public partial class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;
        const float nearClipPlane = 0.3f;
        public float depth { get; set; }
        public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0);
        public RenderTexture targetTexture { get; set; }

        // The enabled cameras on active objects, by depth.
        static Camera[] allCameras => FindObjectsOfType<Camera>().Where(c => c.enabled && c.gameObject.activeInHierarchy).OrderBy(c => c.depth).ToArray();
        // The first enabled camera tagged "MainCamera" (or named "Main Camera").
        public static Camera main => allCameras.FirstOrDefault(c => c.gameObject.tag == "MainCamera" || c.gameObject.name == "Main Camera");

        Rect pixelRect
        {
            get
            {
                float sw = targetTexture != null ? targetTexture.width : Screen.width, sh = targetTexture != null ? targetTexture.height : Screen.height;
                return new Rect(rect.x * sw, rect.y * sh, rect.width * sw, rect.height * sh);
            }
        }
        float aspect { get { var p = pixelRect; return p.height > 0 ? p.width / p.height : 1f; } }

        // Nothing is drawn: rendering into a target texture clears it to the background colour.
        public void Render() { targetTexture?.Clear(backgroundColor); }

        Vector3 ViewportToWorldPoint(Vector3 v)
        {
            var local = new Vector3((v.x * 2 - 1) * orthographicSize * aspect, (v.y * 2 - 1) * orthographicSize, v.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3(l.x / (orthographicSize * aspect) / 2 + 0.5f, l.y / orthographicSize / 2 + 0.5f, l.z);
        }
        Vector3 ScreenToViewportPoint(Vector3 s) { var p = pixelRect; return new Vector3((s.x - p.x) / p.width, (s.y - p.y) / p.height, s.z); }
        Vector3 ViewportToScreenPoint(Vector3 v) { var p = pixelRect; return new Vector3(p.x + v.x * p.width, p.y + v.y * p.height, v.z); }
        public Vector3 ScreenToWorldPoint(Vector3 s) => ViewportToWorldPoint(ScreenToViewportPoint(s));
        public Vector3 WorldToScreenPoint(Vector3 p) => ViewportToScreenPoint(WorldToViewportPoint(p));
        public Ray ScreenPointToRay(Vector3 s) => new Ray(ScreenToWorldPoint(new Vector3(s.x, s.y, nearClipPlane)), transform.rotation * Vector3.forward);
    }

    public partial class Renderer : Component
    {
        Material shared;
        [NonSerialized] Material instance;
        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        // A renderer on a placeholder object has a blank material, as the prefab's would.
        public Material sharedMaterial
        {
            get { if (shared == null && gameObject != null && gameObject.isPlaceholder) shared = new Material(); return shared; }
            set { shared = value; instance = null; }
        }
        // The renderer's own copy of its shared material, made on first ask.
        public Material material
        {
            get
            {
                if (instance == null)
                {
                    var s = sharedMaterial;
                    instance = s == null ? null : new Material(s) { name = s.name + " (Instance)" };
                    shared = instance;
                }
                return instance;
            }
            set { shared = value; instance = value; }
        }
        // World bounds of the mesh (MeshFilter), else an empty box at the object's position.
        public Bounds bounds
        {
            get
            {
                var mesh = GetComponent<MeshFilter>()?.sharedMesh;
                var verts = mesh?.vertices;
                if (verts == null || verts.Length == 0) return new Bounds(transform.position, Vector3.zero);
                var b = new Bounds(transform.TransformPoint(verts[0]), Vector3.zero);
                foreach (var v in verts) b.Encapsulate(transform.TransformPoint(v));
                return b;
            }
        }
    }

    public partial class MeshRenderer : Renderer { }

    public partial class MeshFilter : Component
    {
        Mesh shared;
        [NonSerialized] bool instanced;
        // A mesh filter on a placeholder object holds the engine's unit quad, as the prefab's would.
        public Mesh sharedMesh
        {
            get { if (shared == null && gameObject != null && gameObject.isPlaceholder) shared = Mesh.Quad(); return shared; }
            set { shared = value; instanced = false; }
        }
        // The filter's own copy of its shared mesh, made on first ask.
        public Mesh mesh
        {
            get
            {
                if (!instanced && sharedMesh != null) { shared = sharedMesh.Copy(); instanced = true; }
                return shared;
            }
            set { shared = value; instanced = true; }
        }
    }

    public partial class Mesh
    {
        internal Mesh Copy() => new Mesh { name = name, vertices = vertices, normals = normals, colors = colors, uv = uv, triangles = triangles };
        // The engine's built-in unit quad: 1x1, centred, facing -z.
        internal static Mesh Quad() => new Mesh
        {
            name = "Quad",
            vertices = new[] { new Vector3(-0.5f, -0.5f, 0), new Vector3(0.5f, 0.5f, 0), new Vector3(0.5f, -0.5f, 0), new Vector3(-0.5f, 0.5f, 0) },
            uv = new[] { new Vector2(0, 0), new Vector2(1, 1), new Vector2(1, 0), new Vector2(0, 1) },
            triangles = new[] { 0, 1, 2, 1, 0, 3 },
        };
    }

    public partial class TextMesh : Component
    {
        public string text { get; set; } = "";
    }

    // Particles are not simulated: the system keeps its play state.
    public partial class ParticleSystem : Component
    {
        bool playing = true;
        public bool isPlaying => playing;
        public bool isStopped => !playing;
        public float emissionRate { get; set; } = 10f;
        public bool enableEmission { get; set; } = true;
        public void Play() => playing = true;
        public void Stop() => playing = false;
    }

    public partial struct LayerMask
    {
        static readonly List<string> names = new List<string> { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "" };
        // The engine's built-in layers keep their numbers; each other layer name gets the next free number on first ask.
        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            int i = names.IndexOf(layerName);
            if (i >= 0) return i;
            if (names.Count >= 32) return -1;
            names.Add(layerName);
            return names.Count - 1;
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1 }
}
