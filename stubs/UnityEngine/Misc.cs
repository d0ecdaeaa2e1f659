// Stand-in for the Unity engine (UnityEngine): script attributes, animation (Animation, Animator, AnimationCurve), physics raycasts against box colliders, immediate-mode GUI, Handheld movies.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public partial class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Class)] public sealed partial class ExecuteInEditMode : Attribute { }
    [AttributeUsage(AttributeTargets.Class)] public sealed partial class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } }

    public partial struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0; }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    public partial class AnimationCurve
    {
        public Keyframe[] keys;
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; Array.Sort(this.keys, (a, b) => a.time.CompareTo(b.time)); }
        // Cubic Hermite between the keys around t, held flat outside the first and last keys.
        public float Evaluate(float t)
        {
            if (keys.Length == 0) return 0;
            if (t <= keys[0].time) return keys[0].value;
            for (int i = 1; i < keys.Length; i++)
            {
                Keyframe a = keys[i - 1], b = keys[i];
                if (t > b.time) continue;
                float dt = b.time - a.time;
                if (dt <= 0) return b.value;
                float s = (t - a.time) / dt, s2 = s * s, s3 = s2 * s;
                return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * dt * a.outTangent + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * dt * b.inTangent;
            }
            return keys[keys.Length - 1].value;
        }
    }

    public partial class AnimationState
    {
        public string name;
        public float speed = 1f;
        public float length;
    }

    // Clips are not played: the component keeps which of its states is playing; a clip of zero length ends as it starts.
    // On a placeholder object it holds one blank clip of zero length (what the prefab's clips would be).
    public partial class Animation : Behaviour, IEnumerable
    {
        List<AnimationState> states;
        List<AnimationState> States => states ??= gameObject != null && gameObject.isPlaceholder
            ? new List<AnimationState> { new AnimationState { name = gameObject.name } } : new List<AnimationState>();
        string playing;
        public AnimationState this[string name] => States.Find(s => s.name == name);
        public bool IsPlaying(string name) => playing != null && playing == name && this[name].length > 0;
        public bool Play(string name) { if (this[name] == null) return false; playing = name; return true; }
        public IEnumerator GetEnumerator() => States.GetEnumerator();
    }

    // State machines are not run: the animator keeps the triggers set on it.
    public partial class Animator : Behaviour
    {
        readonly HashSet<string> triggers = new HashSet<string>();
        public void SetTrigger(string name) => triggers.Add(name);
    }

    public partial struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 GetPoint(float distance) => origin + direction * distance;
    }

    public partial struct RaycastHit
    {
        public Vector3 point;
        public float distance;
        public Collider collider;
        public Transform transform => collider?.transform;
    }

    public partial class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);
    }

    public partial class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        // World box: centre and size through the object's position and scale (rotation is not applied).
        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale, c = Vector3.Scale(center, s), z = Vector3.Scale(size, s);
                return new Bounds(transform.position + c, new Vector3(Math.Abs(z.x), Math.Abs(z.y), Math.Abs(z.z)));
            }
        }
    }

    public static partial class Physics
    {
        // The nearest enabled box collider on an active object that the ray enters.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity)
        {
            hitInfo = default;
            float best = maxDistance;
            foreach (var c in Object.FindObjectsOfType<Collider>())
            {
                if (!c.enabled || !c.gameObject.activeInHierarchy) continue;
                Bounds b = c.bounds;
                float tmin = 0, tmax = float.PositiveInfinity;
                bool miss = false;
                for (int i = 0; i < 3 && !miss; i++)
                {
                    float o = ray.origin[i], d = ray.direction[i], lo = b.min[i], hi = b.max[i];
                    if (Math.Abs(d) < 1e-8f) { miss = o < lo || o > hi; continue; }
                    float t1 = (lo - o) / d, t2 = (hi - o) / d;
                    tmin = Math.Max(tmin, Math.Min(t1, t2)); tmax = Math.Min(tmax, Math.Max(t1, t2));
                    miss = tmin > tmax;
                }
                if (miss || tmin > best) continue;
                best = tmin;
                hitInfo = new RaycastHit { point = ray.GetPoint(tmin), distance = tmin, collider = c };
            }
            return hitInfo.collider != null;
        }
    }

    // Immediate-mode GUI is not drawn, so its buttons are never pressed.
    public static partial class GUI
    {
        public static bool Button(Rect position, string text) => false;
    }

    public enum FullScreenMovieControlMode { Full = 0, Minimal = 1, CancelOnInput = 2, Hidden = 3 }
    public enum FullScreenMovieScalingMode { None = 0, AspectFit = 1, AspectFill = 2, Fill = 3 }

    public static partial class Handheld
    {
        // Movies are not played: the call returns at once.
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode) => true;
    }
}
