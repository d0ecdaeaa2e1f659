/*
 * Shows a Spine-animated character whose texture arrives through streamed assets. Init must create
 * the two materials first. Load then passes asset names to LoadAssets, and Build runs once all of
 * them are present, either at once from the cache or through Notify and onAssetLoadComplete. Build
 * puts the texture into the materials, and SetSkeleton then creates the SpineAvatar, possibly
 * after waiting for the skeleton data to load. LoadComplete finishes the sequence and raises
 * OnLoadComplete. Update keeps the skeleton falling back to an idle loop, and Destroy releases the
 * assets and subscriptions.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using Spine;

public class Avatar : MonoBehaviour, INotify
{
	[HideInInspector]
	public delegate void onEvent(Avatar avt);

	[HideInInspector]
	public event onEvent OnLoadComplete;

	protected string fileAtlasTexture;
	protected Texture atlasTexture;
	public SpineAvatar skeleton;
	public Entity entity;
	public bool isPet;
	public int SkeletonTypeID;

	protected Material materialFore;
	protected Material materialBack;

	public Vector3 facing = Vector3.left;

	protected float time;
	/// <summary>
	/// Set once by Destroy, so that repeated teardown calls and late asset notifications are
	/// ignored.
	/// </summary>
	private bool isDestroyed = false;
	public bool IsLoaded;

	/// <summary>
	/// Names the current load needs; areAssetsLoaded compares them against loadedAssets to decide
	/// when Build can run.
	/// </summary>
	private List<string> requestedAssets = new List<string>();
	/// <summary>
	/// Assets received so far, keyed by name; entries persist across loads until LoadComplete
	/// prunes them.
	/// </summary>
	private Dictionary<string, UnityEngine.Object> loadedAssets = new Dictionary<string, UnityEngine.Object>();

	public Avatar()
	{
		time = UnityEngine.Time.realtimeSinceStartup;
		// Subscribed at construction and removed again in Destroy.
		UIManager.toggleAvatar += uiToggle;
	}

	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
		if (entity != null && !entity.Dead() && skeleton != null && skeleton.state != null)
		{
			// Reads as: there is no animation, or a finished animation whose name contains neither
			// idle nor victory. Idle and victory clips are left running.
			if (skeleton.state.Animation == null ||
			skeleton.state.Animation.Name.ToLower().IndexOf("idle") == -1 &&
			skeleton.state.Animation.Name.ToLower().IndexOf("victory") == -1 &&
			skeleton.state.IsComplete())
			{
				skeleton.timeScale = 1f;
				EntityAnimation thisAnim = EntityAnimations.Get("All Idle 1");
				// Stunned entities keep their current animation instead of returning to idle.
				if (!entity.HasStatus(Statuses.Stunned)) {
					skeleton.state.SetAnimation(thisAnim.label, true);
				}
			}
		}

		if (entity == null && skeleton != null && skeleton.state != null)
		{
			if (skeleton.state.Animation == null ||
			skeleton.state.Animation.Name.ToLower().IndexOf("idle") == -1 &&
			skeleton.state.Animation.Name.ToLower().IndexOf("victory") == -1 &&
			skeleton.state.IsComplete())
			{
				skeleton.timeScale = 1f;
				EntityAnimation thisAnim = EntityAnimations.Get("All Idle 1");
				skeleton.state.SetAnimation(thisAnim.label, true);
			}
		}

		// Dead entities have their time scale forced back to 1.
		if (entity != null && entity.Dead() && skeleton != null && skeleton.timeScale != 1.0)
		{
			skeleton.timeScale = 1f;
		}


	}

	protected virtual void OnDestroy()
	{
		Destroy();
	}

	public virtual void Destroy()
	{
		// The guard makes teardown run once, whether it comes from OnDestroy or from an explicit
		// call.
		if (!isDestroyed)
		{
			isDestroyed = true;
			UIManager.toggleAvatar -= uiToggle;
			foreach (KeyValuePair<string, UnityEngine.Object> asset in loadedAssets)
			{
				UnityEngine.Object.Destroy(asset.Value);
			}
			requestedAssets.Clear();
			UnityEngine.Object.Destroy(atlasTexture);
			// Drops any pending skeleton-data subscription, so the callback cannot fire on a
			// destroyed avatar.
			SkeletonTypes.Get(SkeletonTypeID).Loaded -= OnSkeletonDataLoaded;
			Assets.GetInstance().RemoveCallbacks(this);
			Resources.UnloadUnusedAssets();
		}
	}

	public bool IsLoading
	{
		get
		{
			return isLoading;
		}
	}

	// toggle off avatar when opening UI
	private void uiToggle(bool b)
	{
		gameObject.SetActive(b);
	}

	public void Notify(EventGeneric e)
	{
		if (isDestroyed) return;

		switch (e.type)
		{
			// Only asset-loaded events are handled; the body carries the asset name and its
			// texture.
			case "status_loaded":
				AssetResponse assetresponse = (AssetResponse)e.body;
				onAssetLoadComplete(assetresponse.assetName, assetresponse.tex2D);
				break;
		}
	}

	/// <summary>
	/// Must run before a load reaches Build, because SetAtlasTexture writes into these materials.
	/// Pets use the same shader for both materials.
	/// </summary>
	public void Init()
	{
		if (isPet)
		{
			materialBack = new Material(Resources.Load("Global/Shaders/SkeletonPet") as Shader);
			materialFore = new Material(Resources.Load("Global/Shaders/SkeletonPet") as Shader);
		}
		else
		{
			materialBack = new Material(Resources.Load("Global/Shaders/SkeletonBack") as Shader);
			materialFore = new Material(Resources.Load("Global/Shaders/SkeletonFore") as Shader);
		}
	}

	protected bool isLoading = false;
	public void Load(string fileAtlasTexture, int SkeletonTypeID)
	{
		// A second Load while one is pending is ignored; isLoading is cleared in LoadComplete.
		if (isLoading) return;

		isLoading = true;
		IsLoaded = false;
		Debug.Log("Avatar.Load(" + fileAtlasTexture + ", " + SkeletonTypeID + ")");
		this.fileAtlasTexture = fileAtlasTexture;
		this.SkeletonTypeID = SkeletonTypeID;
		Debug.Log("fileAtlasTexture " + fileAtlasTexture);

		LoadAssets(new List<string> { fileAtlasTexture });
	}

	protected void LoadAssets(List<string> assets)
	{
		Debug.Log("LoadAssets Method Called");
		// Null or empty names are skipped, so they never block areAssetsLoaded.
		requestedAssets.Clear();
		for (int i = 0; i < assets.Count; i++)
		{
			string asset = assets[i];
			if (!string.IsNullOrEmpty(asset))
			{
				if (Main.halfRes)
				{
					assets[i] = "Small" + asset;
				}
				requestedAssets.Add(asset);
			}
		}

		// Names already loaded are not requested again. For the rest, this avatar registers as a
		// listener, and a non-null response means the asset was cached, so it is stored at once.
		for (int i = requestedAssets.Count - 1; i >= 0; i--)
		{
			string assetname = requestedAssets[i];
			if (loadedAssets.ContainsKey(assetname)) continue;

			// get and watch streamed assets
			AssetResponse assetresponse = Assets.GetInstance().GetStreamingAsset(
				assetname,
				new List<INotify> { this }
			);

			// if response is cached, load it immediately
			if (assetresponse != null)
			{
				loadedAssets[assetname] = assetresponse.rawObject;
			}
		}

		// If every asset came from the cache, Build runs now; otherwise the onAssetLoadComplete
		// call for the last asset triggers it.
		if (areAssetsLoaded()) Build();
	}

	protected UnityEngine.Object GetAsset(string filename)
	{
		return loadedAssets[filename];
	}

	void onAssetLoadComplete(string file, UnityEngine.Object asset)
	{
		// A null asset is still recorded, so a failed load counts as arrived and Build still runs.
		if (asset == null) Debug.Log("onAssetLoadComplete Failed: " + file);
		loadedAssets[file] = asset;
		if (areAssetsLoaded()) Build();
	}

	protected virtual void LoadComplete()
	{
		IsLoaded = true;
		// remove assets that werent requested (used by customizabeavatar)
		List<string> assetsLoadedNotRequested = loadedAssets.Keys.Except(requestedAssets).ToList();
		foreach (string asset in assetsLoadedNotRequested)
		{
			loadedAssets.Remove(asset);
		}
		// Cleared before the event is raised, so handlers can start a new Load.
		isLoading = false;
		Resources.UnloadUnusedAssets();
		if (OnLoadComplete != null) OnLoadComplete(this);


	}

	private bool areAssetsLoaded()
	{
		foreach (string file in requestedAssets)
		{
			if (!loadedAssets.ContainsKey(file)) return false;
		}
		return true;
	}

	protected void SetAtlasTexture(Texture atlasTexture)
	{
		materialBack.mainTexture = atlasTexture;
		materialFore.mainTexture = atlasTexture;
	}

	virtual protected void Build()
	{
		atlasTexture = GetAsset(fileAtlasTexture) as Texture2D;	



		Debug.Log("Texture Built: " + (Time.realtimeSinceStartup - time) * 1000);
		//render avatar
		SetAtlasTexture(atlasTexture);
		SetSkeleton();
	}

	protected void SetSkeleton()
	{
		// On a reload the skeleton already exists and the new texture is already in the materials,
		// so the load can finish at once.
		if (skeleton != null)
		{
			LoadComplete();
			return;
		}

		bool canBlink = true;
		if (entity != null) canBlink = (entity.type == EntityType.NPC);

		SkeletonType type = SkeletonTypes.Get(SkeletonTypeID);
		SkeletonData skeletonData = type.GetSkeletonData();
		// The skeleton data is not cached yet, so this waits for the type's Loaded event and then
		// calls InitSkeleton.
		if (skeletonData == null)
		{
			type.Loaded += OnSkeletonDataLoaded;
			type.Load();
		}
		else
		{
			InitSkeleton();
		}
	}

	void OnSkeletonDataLoaded(SkeletonType skeletontype)
	{
		Debug.Log("OnSkeletonDataLoaded");
		// Unsubscribes first, so a later Loaded event on the same type cannot add a second
		// SpineAvatar.
		skeletontype.Loaded -= OnSkeletonDataLoaded;
		InitSkeleton();
	}

	private void InitSkeleton()
	{
		SkeletonType type = SkeletonTypes.Get(SkeletonTypeID);
		SkeletonData skeletonData = type.GetSkeletonData();

		skeleton = gameObject.AddComponent<SpineAvatar>();
		// NPCs use the fore material; all others, including avatars with no entity, the back material.
		skeleton.Init(skeletonData, entity != null && entity.type == EntityType.NPC ? materialFore : materialBack);
		PlayIdle();

		LoadComplete();
	}

	public void PlayAnimToStop(string anim, bool loop = false)
	{
		if (skeleton.state.Data.SkeletonData.FindAnimation(anim)!=null)
		{
			Debug.Log("Animation found");
			skeleton.state.SetAnimation(anim, loop);

		}
	}

	public void PlayAnimExpected(string anim, bool loop=false)
	{
		if (skeleton.state.Data.SkeletonData.FindAnimation(anim)!=null)
		{
			Debug.Log("Animation found");
			skeleton.state.SetAnimation(anim, loop);

			// Looping clips play on indefinitely; only one-shot clips get idle queued after them.
			if (!loop)   

			{

				PlayIdle();
			}

 
		}
	}

	public void PlayAnim(string anim, bool loop = false)
	{
		if (skeleton.state.Data.SkeletonData.FindAnimation(anim) != null)
		{
			Debug.Log("Animation found");
			skeleton.state.SetAnimation(anim, loop);
			// Idle is queued behind the clip, so the avatar returns to idle when the clip ends.
			PlayIdle();
		}
	}

	public void AddAnim(string anim, bool loop = false)
	{
		if (skeleton.state.Data.SkeletonData.FindAnimation(anim) != null)
		{
			// Queues the clip behind the current one instead of replacing it, then queues idle
			// behind that.
			skeleton.state.AddAnimation(anim, loop);
			PlayIdle();
		}
	}

	public void PlayIdle()
	{
		// Skeletons without an idle-01 clip keep their queue unchanged.
		if (skeleton.state.Data.SkeletonData.FindAnimation("idle-01") != null)
		{
			skeleton.state.AddAnimation("idle-01", true);
		}
	}

	public EntityAnimation PlayAnimation(EntityAnimation anim)
	{
		Spine.Animation aAni = skeleton.state.Data.SkeletonData.FindAnimation(anim.label);
		if (aAni != null)
		{
			skeleton.state.SetAnimation(anim.label, anim.looping);
			// A zero duration is filled in from the Spine clip, and the same object is returned.
			// For example, a 1.2 s clip passed in with duration 0 comes back with 1.2.
			if (anim.duration == 0) anim.duration = aAni.Duration;
		}
		return anim;
	}

	public Bone GetBone(string label, string anim = "", int frame = 0)
	{
		if (anim != string.Empty)
		{
			Spine.Animation ani = skeleton.skeleton.Data.FindAnimation(anim);
			// Seconds per frame: frame 30 poses the skeleton at 0.99 s into the clip before the
			// bone is read.
			float fps = 0.033f;
			ani.Apply(skeleton.skeleton, fps * frame, false);
			skeleton.skeleton.UpdateWorldTransform();
			return skeleton.skeleton.FindBone(label);
		}
		return skeleton.skeleton.FindBone(label);
	}

	public void SwitchToFore()
	{
		skeleton.GetComponent<Renderer>().sharedMaterial = materialFore;
	}

	public void SwitchToBack()
	{
		skeleton.GetComponent<Renderer>().sharedMaterial = materialBack;
	}

	public Spine.Animation FindAnimation(string label)
	{
		// Null until InitSkeleton has run.
		if (skeleton != null)
		{
			return skeleton.state.Data.SkeletonData.FindAnimation(label);
		}
		return null;
	}
}
