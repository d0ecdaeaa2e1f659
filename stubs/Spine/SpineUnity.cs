// Stand-in for the Spine runtime's engine side (Spine.Unity's SkeletonRenderer; SkeletonAnimation,
// SkeletonDataAsset and AtlasAsset, which the game names without a namespace), written from the
// game's calls. The assets build the skeleton data from their files (blank placeholder data when
// a file is missing or blank); SkeletonAnimation advances its animation state every frame.
// Nothing is drawn.
using System.IO;
using Spine;
using UnityEngine;

public class AtlasAsset : ScriptableObject
{
    public TextAsset atlasFile;
    public Material material;

    class NoTextures : TextureLoader
    {
        public void Load(AtlasPage page, string path) { }
        public void Unload(object texture) { }
    }

    public Atlas GetAtlas()
    {
        return new Atlas(new StringReader(atlasFile != null ? atlasFile.text ?? "" : ""), "", new NoTextures());
    }
}

public class SkeletonDataAsset : ScriptableObject
{
    public AtlasAsset atlasAsset;
    public TextAsset skeletonJSON;
    /// <summary>Cross-fade table (from, to, seconds); nothing is blended here.</summary>
    public string[] fromAnimation = new string[0];
    public string[] toAnimation = new string[0];
    public float[] duration = new float[0];

    SkeletonData data;

    public SkeletonData GetSkeletonData()
    {
        if (data == null)
        {
            string text = skeletonJSON != null ? skeletonJSON.text ?? "" : "";
            Atlas atlas = atlasAsset != null ? atlasAsset.GetAtlas() : null;
            data = new SkeletonJson(atlas).ReadSkeletonData(new StringReader(text));
        }
        return data;
    }
}

namespace Spine.Unity
{
    /// <summary>Holds the skeleton made from its data asset (blank placeholder data without one).</summary>
    [RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
    public class SkeletonRenderer : MonoBehaviour
    {
        public SkeletonDataAsset skeletonDataAsset;
        protected Skeleton skeleton;

        protected void Awake()
        {
            if (skeleton == null) Initialize();
        }

        public virtual void Initialize()
        {
            SkeletonData data = skeletonDataAsset != null ? skeletonDataAsset.GetSkeletonData() : new SkeletonData();
            skeleton = new Skeleton(data);
            Renderer r = GetComponent<Renderer>();
            if (r != null && skeletonDataAsset != null && skeletonDataAsset.atlasAsset != null)
                r.sharedMaterial = skeletonDataAsset.atlasAsset.material;
        }

        public virtual void Clear()
        {
            skeleton = null;
        }
    }
}

/// <summary>A skeleton with an animation state that plays on game time.</summary>
public class SkeletonAnimation : Spine.Unity.SkeletonRenderer
{
    Spine.AnimationState mState;

    public Spine.AnimationState state
    {
        get
        {
            if (mState == null) Initialize();
            return mState;
        }
    }

    public override void Initialize()
    {
        base.Initialize();
        mState = new Spine.AnimationState(new AnimationStateData(skeleton.Data));
    }

    public override void Clear()
    {
        base.Clear();
        mState = null;
    }

    protected void Update()
    {
        if (mState == null) return;
        float delta = Time.deltaTime;
        mState.Update(delta);
        mState.Apply(skeleton);
        skeleton.Update(delta);
    }
}
