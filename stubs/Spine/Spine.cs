// Stand-in for the Spine runtime (namespace Spine), written from the game's calls. The skeleton
// art is missing, so this keeps only what the game's logic reads: animation names and durations,
// bones, and an animation state that plays, queues and completes animations as time goes on.
// A skeleton made from a missing or blank file is a blank placeholder: it answers any animation
// the game names (lasting BlankDuration seconds) and any bone (at the origin). A real skeleton
// JSON file gives its bones and its animations with their durations. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;

namespace Spine
{
    public class Animation
    {
        public string Name { get; private set; }
        public float Duration { get; set; }

        public Animation(string name, float duration) { Name = name; Duration = duration; }

        /// <summary>Poses the skeleton at this time; no timelines are kept, so the pose stays as it is.</summary>
        public void Apply(Skeleton skeleton, float time, bool loop) { }
    }

    internal class BoneData
    {
        public string name;
        public float x, y, rotation;
    }

    public class SkeletonData
    {
        public const float BlankDuration = 1f;

        internal bool blank = true;
        internal readonly List<BoneData> bones = new List<BoneData>();
        internal readonly List<Animation> animations = new List<Animation>();

        public Animation FindAnimation(string animationName)
        {
            lock (animations)
            {
                foreach (Animation a in animations)
                    if (a.Name == animationName) return a;
                if (!blank || string.IsNullOrEmpty(animationName)) return null;
                Animation made = new Animation(animationName, BlankDuration);
                animations.Add(made);
                return made;
            }
        }

        internal BoneData FindBone(string boneName)
        {
            lock (bones)
            {
                foreach (BoneData b in bones)
                    if (b.name == boneName) return b;
                if (!blank || boneName == null) return null;
                BoneData made = new BoneData { name = boneName };
                bones.Add(made);
                return made;
            }
        }
    }

    public class Bone
    {
        internal readonly BoneData data;
        public float X { get; set; }
        public float Y { get; set; }
        public float Rotation { get; set; }

        internal Bone(BoneData data) { this.data = data; SetToSetupPose(); }

        internal void SetToSetupPose() { X = data.x; Y = data.y; Rotation = data.rotation; }
    }

    public abstract class Attachment
    {
        public string Name { get; protected set; }
    }

    public class RegionAttachment : Attachment
    {
        /// <summary>Corner offsets from the bone (x, y pairs) and texture coordinates.</summary>
        public float[] Offset = new float[8];
        public float[] UVs = new float[8];

        public RegionAttachment(string name) { Name = name; }

        public void ComputeVertices(Bone bone, float[] vertices)
        {
            for (int i = 0; i < 8; i += 2)
            {
                vertices[i] = bone.X + Offset[i];
                vertices[i + 1] = bone.Y + Offset[i + 1];
            }
        }
    }

    public class Slot
    {
        public Bone Bone { get; private set; }
        public Attachment Attachment { get; set; }
        public float R = 1, G = 1, B = 1, A = 1;

        public Slot(Bone bone) { Bone = bone; }
    }

    public class Skeleton
    {
        readonly List<Bone> bones = new List<Bone>();

        public SkeletonData Data { get; private set; }
        /// <summary>No slots are read from the files, so there is nothing to draw.</summary>
        public List<Slot> DrawOrder { get; private set; }
        public float R = 1, G = 1, B = 1, A = 1;
        public float Time { get; set; }

        public Skeleton(SkeletonData data)
        {
            Data = data;
            DrawOrder = new List<Slot>();
            lock (data.bones)
                foreach (BoneData b in data.bones) bones.Add(new Bone(b));
        }

        public Bone FindBone(string boneName)
        {
            foreach (Bone b in bones)
                if (b.data.name == boneName) return b;
            BoneData data = Data.FindBone(boneName);
            if (data == null) return null;
            Bone made = new Bone(data);
            bones.Add(made);
            return made;
        }

        public void SetSkin(string skinName) { }

        public void SetSlotsToSetupPose()
        {
            foreach (Slot s in DrawOrder) { s.R = s.G = s.B = s.A = 1; }
        }

        public void Update(float delta) { Time += delta; }

        /// <summary>World transforms only feed the drawing, which is not done here.</summary>
        public void UpdateWorldTransform() { }
    }

    public class AnimationStateData
    {
        public SkeletonData SkeletonData { get; private set; }

        public AnimationStateData(SkeletonData skeletonData) { SkeletonData = skeletonData; }
    }

    /// <summary>
    /// One track: the current animation and its time, and a queue of animations that follow.
    /// A queued animation starts when the current one reaches its end (looping or not).
    /// </summary>
    public class AnimationState
    {
        struct Entry { public Animation animation; public bool loop; }

        readonly List<Entry> queue = new List<Entry>();

        public AnimationStateData Data { get; private set; }
        public Animation Animation { get; private set; }
        public bool Loop { get; set; }
        public float Time { get; set; }

        public AnimationState(AnimationStateData data) { Data = data; }

        Animation Find(string animationName)
        {
            Animation a = Data.SkeletonData.FindAnimation(animationName);
            if (a == null) throw new ArgumentException("Animation not found: " + animationName);
            return a;
        }

        public void SetAnimation(string animationName, bool loop) { SetAnimation(Find(animationName), loop); }

        public void SetAnimation(Animation animation, bool loop)
        {
            queue.Clear();
            Start(animation, loop);
        }

        public void AddAnimation(string animationName, bool loop) { AddAnimation(Find(animationName), loop); }

        public void AddAnimation(Animation animation, bool loop)
        {
            if (Animation == null) Start(animation, loop);
            else queue.Add(new Entry { animation = animation, loop = loop });
        }

        public void ClearAnimation()
        {
            queue.Clear();
            Animation = null;
            Time = 0;
        }

        /// <summary>True when nothing plays or the current animation has played to its end at least once.</summary>
        public bool IsComplete() { return Animation == null || Time >= Animation.Duration; }

        public void Update(float delta)
        {
            if (Animation == null) return;
            Time += delta;
            while (queue.Count > 0 && Time >= Animation.Duration)
            {
                float over = Time - Animation.Duration;
                Entry next = queue[0];
                queue.RemoveAt(0);
                Start(next.animation, next.loop);
                Time = over;
            }
        }

        public void Apply(Skeleton skeleton)
        {
            if (Animation != null) Animation.Apply(skeleton, Time, Loop);
        }

        void Start(Animation animation, bool loop)
        {
            Animation = animation;
            Loop = loop;
            Time = 0;
        }
    }

    public class AtlasPage
    {
        public string name;
        public int width, height;
    }

    public interface TextureLoader
    {
        void Load(AtlasPage page, string path);
        void Unload(object texture);
    }

    /// <summary>Reads the pages of an atlas file (a page starts at the first line after a blank line) and hands each to the loader.</summary>
    public class Atlas
    {
        readonly List<AtlasPage> pages = new List<AtlasPage>();

        public Atlas(TextReader reader, string imagesDir, TextureLoader textureLoader)
        {
            AtlasPage page = null;
            bool newPage = true;
            for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
            {
                string trimmed = line.Trim();
                if (trimmed.Length == 0) { newPage = true; continue; }
                if (newPage)
                {
                    newPage = false;
                    page = new AtlasPage { name = trimmed };
                    pages.Add(page);
                    textureLoader.Load(page, Path.Combine(imagesDir, trimmed));
                }
            }
        }
    }

    /// <summary>Reads a skeleton JSON file: its bones and its animations with their durations (the last key time).</summary>
    public class SkeletonJson
    {
        public SkeletonJson(Atlas atlas) { }

        public SkeletonData ReadSkeletonData(TextReader reader)
        {
            SkeletonData data = new SkeletonData();
            JObject root;
            try { root = JObject.Parse(reader.ReadToEnd()); }
            catch (Newtonsoft.Json.JsonException) { return data; }

            data.blank = false;
            if (root["bones"] is JArray bones)
                foreach (JToken b in bones)
                    data.bones.Add(new BoneData
                    {
                        name = (string)b["name"],
                        x = (float?)b["x"] ?? 0f,
                        y = (float?)b["y"] ?? 0f,
                        rotation = (float?)b["rotation"] ?? 0f,
                    });
            if (root["animations"] is JObject animations)
                foreach (JProperty a in animations.Properties())
                    data.animations.Add(new Animation(a.Name, LastTime(a.Value)));
            return data;
        }

        static float LastTime(JToken token)
        {
            float max = 0f;
            if (!(token is JContainer c)) return max;
            foreach (JToken t in c.Descendants())
                if (t is JProperty p && p.Name == "time" && (p.Value.Type == JTokenType.Float || p.Value.Type == JTokenType.Integer))
                    max = Math.Max(max, (float)p.Value);
            return max;
        }
    }
}
