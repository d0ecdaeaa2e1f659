/*
 * Loads and caches game assets from Resources, downloaded asset bundles and remote images, all
 * through one shared singleton. The synchronous GetAsset lookups check the resource cache, then
 * loaded bundles, then Resources. On a miss they start a WWW download through WWWLoad, which files
 * each caller under that URL's listener list and returns null. Update must be called regularly: on
 * every second call it polls pending downloads, turns finished ones into AssetResponse objects,
 * and notifies the listeners with STATUS_LOADED, or with STATUS_NOT_FOUND on error.
 * ConstructorBlob fills the prefab, texture and material fields that other code reads.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.IO;

/// <summary>
/// Reached through GetInstance; the private constructor keeps other code from creating a second
/// instance with its own caches and pending downloads.
/// </summary>
public class Assets {

	public const string ASSET_DIR		= "/gamefiles/";
	/// <summary>
	/// These strings are the event names placed in EventGeneric for listeners; Update and WWWLoad
	/// send STATUS_LOADED and STATUS_NOT_FOUND.
	/// </summary>
	public const string STATUS_LOADED	= "status_loaded";
	public const string STATUS_LOADING	= "status_loading";
	public const string STATUS_UNLOADED	= "status_unloaded";
	public const string STATUS_NOT_FOUND = "status_not_found";

    /// <summary>
    /// Folder that contains the data folder, set by ConstructorBlob; it stays empty until that has
    /// run.
    /// </summary>
    public static string APPLICATION_PATH = string.Empty;

	/// <summary>
	/// Downloads in flight. Update polls and removes them, and WWWLoad starts no second download
	/// for a URL that is already in this list.
	/// </summary>
	private List<WWW> loads = new List<WWW>();
    private Dictionary<string, List<AssetRequest>> listeners = new Dictionary<string, List<AssetRequest>>();		// per bundle
	
	/// <summary>
	/// Bundles from finished downloads, keyed by the bundle name carried on the first request; both
	/// GetAsset overloads search these before Resources.
	/// </summary>
	private Dictionary<string, AssetBundle> loadedBundles = new Dictionary<string, AssetBundle>();
	/// <summary>
	/// Finished profile-picture responses keyed by URL; WWWLoad answers later requests for the same
	/// URL from here without downloading again.
	/// </summary>
	private Dictionary<string, AssetResponse> loadedFBPics = new Dictionary<string, AssetResponse>();

	private static Assets instance;

	// ---- commonly cached prefab's ----
	public GameObject gamePrefabSlime;
	public GameObject gamePrefabCage;
	public GameObject gamePrefabGem;

	public GameObject gamePrefabSelectionFX;
	public GameObject gamePrefabSelectionBeam;
	public GameObject gamePrefabGemParticlesClear;
	public GameObject gamePrefabGemParticlesBomb;
	public GameObject gamePrefabGemParticlesCrit;
	public GameObject gamePrefabAttackTrailRed;
	public GameObject gamePrefabEffectLabel;
	public GameObject gamePrefabMonsterLabel;
	public GameObject gamePrefabDamageLabel;
	public GameObject gamePrefabLava;
	public GameObject gamePrefabDamageChar;
	public GameObject gamePrefabBoardGrid;
	public GameObject gamePrefabResourceBar;

	// text material styles
	public Material m_Damage;
	public Material m_Critical;
	public Material m_Heal;
	public Material m_HoT;
	public Material m_DoT;



	// map, quest,
	public GameObject mapNodePrefab;
	public GameObject pathStepPrefab;

	// - these were left so for lite texture loading ---------------
	public Dictionary<GemTypes, GameObject> gemPrefabsReg = new Dictionary<GemTypes, GameObject>();
	public Dictionary<GemTypes, GameObject> gemPrefabsCrit = new Dictionary<GemTypes, GameObject>();
	/// <summary>
	/// Filled by ConstructorBlob. The selected-look map only has entries for Magic, Pet, Potion and
	/// Weapon, not for Stone, SolidStone or Critical.
	/// </summary>
	public Dictionary<GemTypes, Texture> gemTexRegLD = new Dictionary<GemTypes, Texture>();
	public Dictionary<GemTypes, Texture> gemTexRegSelLD = new Dictionary<GemTypes, Texture>();
	// - above were left so for lite texture loading ---------------

	private Dictionary<string, UnityEngine.Object> cachedResources = new Dictionary<string, UnityEngine.Object>();

	public GameObject compositorPrefab;
	public GameObject unitQuadPrefab;

    // Materials
    public Material materialSelectionHold;
    public Material materialSelectionCancel;
	public Material materialSelectionBeam;
	public Material materialDamageRed;
	
	public Material materialCompositorCamBlend;
	public Material materialCompositorCamBlit;
	public Material materialCompositorCamHSVOpaque;

	private Assets() { }

	/// <summary>
	/// Creates the instance on the first call and returns that same object on every later call.
	/// </summary>
	public static Assets GetInstance() {
		if (instance == null) {
			instance = new Assets();
		}
		return instance;
	}

	/// <summary>
	/// Runs synchronously. Each GetAsset call passes no callers, so every path must resolve from
	/// the cache, a loaded bundle or Resources. Otherwise GetAsset starts a download and returns
	/// null, and the following .tex2D or .go read throws NullReferenceException. A second call
	/// throws from the dictionary Add calls, because the gem keys already exist.
	/// </summary>
	public void ConstructorBlob() {

		Say.p("Assets.ConstructorBlob(), should only see this once", SayVerbosity.Debugging);
		Say.p("Application.dataPath    : '" + Application.dataPath + "'", SayVerbosity.Debugging);
        Say.p("Application.absoluteURL : '" + Application.absoluteURL + "'", SayVerbosity.Debugging);

		
			string baseUri = Application.dataPath;
			// acount for editor running in the player directly,  "c:XXXXXX"   to  "file://c:/XXXXXX"
			if (	(Application.dataPath.ToLower().IndexOf("c:") > -1) 
			     || (Application.dataPath.ToLower().IndexOf("d:") > -1) ) 
			{
                if (Application.dataPath.ToLower().IndexOf("file://") == -1) {
                    baseUri = ("file://" + Application.dataPath);
                }
			}
			// If the path holds no '/', LastIndexOf gives -1 and Substring throws
			// ArgumentOutOfRangeException.
			baseUri = baseUri.Substring(0, baseUri.LastIndexOf("/"));
            Say.p("baseUri / APPLICATION_PATH : '" + baseUri + "'", SayVerbosity.Debugging);
        APPLICATION_PATH = baseUri;

		// ---- Get all lowest res, prebuilt texures ----------------------------
		Texture2D lowres = GetAsset("SceneGame/Textures/gem_magic_64px", null).tex2D;	// can not have this outside
		
		gemTexRegLD.Add(GemTypes.Magic, lowres);

		Texture2D lowres_s = GetAsset("SceneGame/Textures/gem_magic_selected_64px", null).tex2D;
		
		gemTexRegSelLD.Add(GemTypes.Magic, lowres_s);
		
		gemTexRegLD.Add(GemTypes.Pet, GetAsset("SceneGame/Textures/gem_pet_64px", null).tex2D);
		gemTexRegSelLD.Add(GemTypes.Pet, GetAsset("SceneGame/Textures/gem_pet_selected_64px", null).tex2D);
		
		gemTexRegLD.Add(GemTypes.Potion, GetAsset("SceneGame/Textures/gem_potion_64px", null).tex2D);
		gemTexRegSelLD.Add(GemTypes.Potion, GetAsset("SceneGame/Textures/gem_potion_selected_64px", null).tex2D);
		
		gemTexRegLD.Add(GemTypes.Weapon, GetAsset("SceneGame/Textures/gem_weapon_64px", null).tex2D);
		gemTexRegSelLD.Add(GemTypes.Weapon, GetAsset("SceneGame/Textures/gem_weapon_selected_64px", null).tex2D);
		
		// ---- Stone Textures -------------------------------
		
		gemTexRegLD.Add(GemTypes.Stone, GetAsset("SceneGame/Textures/gem_stone_64", null).tex2D);
		gemTexRegLD.Add(GemTypes.SolidStone, GetAsset("SceneGame/Textures/gem_solidstone_atlas_64", null).tex2D);
		
		// ---- CritHit Atlas -------------------------------
		gemTexRegLD.Add(GemTypes.Critical, GetAsset("SceneGame/Textures/gem_critical_sheet_PSD", null).tex2D);
		

		// ----  Cached Resources ( performance hogs ) -------
		gamePrefabSlime = GetAsset("SceneGame/Prefabs/SlimeAnim", null).go;
		gamePrefabCage = GetAsset("SceneGame/Prefabs/Cage", null).go;
		gamePrefabGem = GetAsset("SceneGame/Prefabs/GemBlank", null).go;

		gamePrefabSelectionFX = GetAsset("SceneGame/Prefabs/SelectionFX", null).go;
		gamePrefabSelectionBeam = GetAsset("SceneGame/Prefabs/SelectionBeam", null).go;
		gamePrefabGemParticlesClear = GetAsset("SceneGame/Prefabs/GemParticlesClear", null).go;
		gamePrefabGemParticlesBomb = GetAsset("SceneGame/Prefabs/GemParticlesBomb", null).go;
		gamePrefabGemParticlesCrit = GetAsset ( "SceneGame/Prefabs/SpellFX/Effects/CritSplosion", null ).go;
		gamePrefabAttackTrailRed = GetAsset ( "SceneGame/Prefabs/SpellFX/Effects/AttackTrail-Red", null ).go;
		gamePrefabEffectLabel = GetAsset("SceneGame/Prefabs/EffectLabel", null).go;
		gamePrefabMonsterLabel = GetAsset("SceneGame/Prefabs/MonsterLabel", null).go;
		gamePrefabDamageLabel = GetAsset("SceneGame/Prefabs/DamageLabel", null).go;
		gamePrefabLava = GetAsset("SceneGame/Prefabs/LavaGO", null).go;
		gamePrefabDamageChar = GetAsset("SceneGame/Prefabs/damageChar", null).go;
		gamePrefabBoardGrid = GetAsset("SceneGame/Prefabs/GameBoardGrid", null).go;
		gamePrefabResourceBar = GetAsset("SceneGame/Prefabs/ResourceBarGO", null).go;

		// A missing path gives null, and casting null leaves the field null. An asset of another
		// type at that path makes the cast throw InvalidCastException.
		m_Damage	= (Material) Resources.Load("SceneGame/Materials/Text/m_Damage_Orange");
		m_Critical	= (Material) Resources.Load("SceneGame/Materials/Text/m_Damage_Orange");
		m_Heal		= (Material) Resources.Load("SceneGame/Materials/Text/m_Damage_Green");
		m_HoT		= (Material) Resources.Load("SceneGame/Materials/Text/m_Damage_Green");
		m_DoT		= (Material) Resources.Load("SceneGame/Materials/Text/m_Damage_Red");
		

		mapNodePrefab = (GameObject) Resources.Load("SceneMap/Prefabs/nodeUnlocked");

	    compositorPrefab = (GameObject) Resources.Load("Global/Prefabs/OrthoCompositor");
	    unitQuadPrefab = (GameObject) Resources.Load("Global/Prefabs/UnitQuad");

        // General material(s) loading
        materialSelectionHold = (Material)Resources.Load("SceneGame/Materials/Cells/m_SelectionFX");
        materialSelectionCancel = (Material)Resources.Load("SceneGame/Materials/Cells/m_SelectionFXOutro");
		materialSelectionBeam = (Material)Resources.Load("SceneGame/Materials/Cells/m_SelectionBeam");
		materialDamageRed = (Material)Resources.Load("SceneGame/Materials/Text/m_Damage_Red");
		
		materialCompositorCamBlend	= (Material) Resources.Load("Global/Materials/m_OCBlend");
		materialCompositorCamBlit	= (Material) Resources.Load("Global/Materials/m_OCBlit");
		materialCompositorCamHSVOpaque	= (Material) Resources.Load("Global/Materials/m_OCHSVOpaque");

	}

    /// <summary>
    /// With frameInterval 2 and curFrame starting at 0, the first call raises curFrame to 1 and
    /// returns early. The second call reaches 2, resets it and does the work, so polling happens on
    /// calls 2, 4, 6 and so on.
    /// </summary>
    private int frameInterval = 2;
    private int curFrame = 0;

	public void Update() {

        curFrame++;
        if (curFrame < frameInterval) { return; }
        curFrame = 0;
		// receive callbacks for loads here
		// check if UnityEngine.WWW is complete
		// if done load package or asset
		// callback, and remove construction
        if (loads.Count > 0)
        {
            // Finished loads are collected here and removed after the loop, while failed loads are
            // removed at once. Both are possible because the loop walks a ToArray copy rather than
            // loads itself.
            List<WWW> removal = new List<WWW>();

            foreach (WWW load in loads.ToArray())
            {
                // A failed load is dropped after its listeners are told STATUS_NOT_FOUND, and its
                // listener entry is removed from the dictionary.
                if ( load.error != null)
                {
                    Say.p("Load Failed" + load.error + "\n" + load.url + "\n", SayVerbosity.Debugging);
                    if (listeners.ContainsKey(load.url))
                    {
                        List<AssetRequest> failed = listeners[load.url];
                        listeners.Remove(load.url);
                        foreach (AssetRequest a in failed)
                        {
                            a.caller.Notify(new EventGeneric(STATUS_NOT_FOUND, (AssetResponse)null));
                        }
                    }
                    load.Dispose();

                    if (loads.Contains(load))
                    {
                        loads.Remove(load);
                    }

                    continue;
                }

                // A finished load with no listener entry is logged but never added to removal, so
                // it stays in loads and is logged again on each poll. A later WWWLoad for the same
                // URL then finds it already loading, adds listeners, and the next poll delivers to
                // them.
                if (load.isDone)
                {
                    List<AssetRequest> list = new List<AssetRequest>();

					if (listeners.ContainsKey(load.url))
					{
						list = listeners[load.url];
						listeners.Remove(load.url);
					
						removal.Add(load);

					} else {
						Debug.Log("Assets.Update() - Key Not Found: " + load.url);

						continue;
					}
                    // Only the first request decides the branch. If it carries a bundleName, the
                    // whole download is treated as a bundle for every request; otherwise it is
                    // read as a texture.
                    if (list != null && list.Count > 0)
                    {
                        // sanity check, won't allow multiple assets per request, only if bundleName is set
                        if (list[0].bundleName != null)
                        {
                            if (load.assetBundle != null)
                            {
                                AssetBundle bundle = load.assetBundle;

                                // Stored under the first request's bundle name, so a later
                                // GetAsset(assetName, bundleName, ...) call finds it in
                                // loadedBundles and answers synchronously.
                                loadedBundles.Add(list[0].bundleName, bundle);

                                foreach (AssetRequest a in list)
                                {
                                    AssetResponse response = null;

                                    // A named asset is loaded from the bundle. If that asset is
                                    // not a GameObject, TextAsset or Texture2D, the listener still
                                    // gets STATUS_LOADED with a null response. A request with no
                                    // assetName receives the whole bundle.
                                    if (a.assetName != null)
                                    {
                                        object o = load.assetBundle.LoadAsset(a.assetName);
                                        if (o is GameObject)
                                        {
                                            response = new AssetResponse((GameObject)o, a.assetName, a.bundleName);
                                        }
                                        else if (o is TextAsset)
                                        {
                                            response = new AssetResponse((TextAsset)o, a.assetName, a.bundleName);
                                        }
                                        else if (o is Texture2D)
                                        {
                                            response = new AssetResponse((Texture2D)o, a.assetName, a.bundleName);
                                        }
                                    }
                                    else
                                    {
                                        response = new AssetResponse(load.assetBundle, a.bundleName);
                                    }

                                    EventGeneric eve = new EventGeneric(STATUS_LOADED, response);
                                    a.caller.Notify(eve);
                                }
                            }
                        }
                        else
                        {
							// Non-bundle downloads are read as textures, and one response object
							// is shared by every listener on the URL.
							Texture2D tex2D =  load.texture;
                            if ( tex2D != null )
							{
								// no list needed at this time
								AssetResponse response = new AssetResponse(tex2D, list[0].assetName);

								// Kept so that later WWWLoad calls for this picture are answered
								// at once.
								if ((load.url.Contains("https://graph.facebook.com/")) && !loadedFBPics.ContainsKey(load.url))
								{
									// logged texture from remote origin
									loadedFBPics.Add(load.url, response);
								}

								foreach (AssetRequest a in list)
								{
									EventGeneric eve = new EventGeneric(STATUS_LOADED, response);
									a.caller.Notify(eve);
								}
							}
							break;
                        }
                    }
                }
            }
            
			// attempted to remove less, but still resulted in invalidOpperasion exceptions
            if (removal.Count > 0)
            {
                foreach (WWW rm in removal)
                {
                    loads.Remove(rm);
                }
            }
        }
	}

    /// <summary>
    /// Removes every pending request from this caller across all URLs, walking each list backwards
    /// so RemoveAt does not skip the next entry. The downloads keep running. A list left empty
    /// stays in listeners, and when its download finishes Update drops it and notifies no one.
    /// </summary>
    public void RemoveCallbacks(INotify caller)
    {
        foreach (List<AssetRequest> list in listeners.Values)
        { 
            for (int i = list.Count - 1; i>=0; i--)
            {
                if (caller == list[i].caller)
                {
                    list.RemoveAt(i);
                }
            }
        }
    }

	/// <summary>
	/// bundleName must be non-null, since Dictionary.ContainsKey throws on a null key. With the
	/// bundle already loaded, the asset is returned at once, or the name-only overload is tried if
	/// the bundle lacks it. Otherwise bundleName is used as the download URL and null is returned.
	/// Example: GetAsset("Hero", url, [ui]) downloads url, and ui later gets STATUS_LOADED with the
	/// Hero asset.
	/// </summary>
	public AssetResponse GetAsset(string assetName, string bundleName, List<INotify> callers)
	{
		if (loadedBundles.ContainsKey(bundleName))
		{
			AssetBundle bundle = loadedBundles[bundleName];

			if (bundle.Contains(assetName))
			{
				return produceOutput(bundle.LoadAsset(assetName), assetName, bundleName);
			}
			else
			{
				return GetAsset(assetName, callers);
			}
		}
		else
		{
            WWWLoad(assetName, bundleName, callers);
            // Sets bundleName on every request for this URL, including earlier ones, so Update
            // treats the whole download as a bundle.
            if (listeners.ContainsKey(bundleName))
            {
                foreach (AssetRequest r in listeners[bundleName])
                {
                    r.bundleName = bundleName;
                }
            }
		}

		return null;
	}

	/// <summary>
	/// A null callers list becomes an empty one, so a full miss still starts the download and
	/// creates a listener entry, but nobody is notified.
	/// </summary>
	public AssetResponse GetAsset(string assetName, List<INotify> callers)
	{
        if (callers == null)
        {
            callers = new List<INotify>();
        }

        if (cachedResources == null)
        {
            cachedResources = new Dictionary<string, UnityEngine.Object>();
        }

		if (cachedResources.ContainsKey(assetName))
		{
			return produceOutput(cachedResources[assetName], assetName);
		}
		foreach (KeyValuePair<string, AssetBundle> kvp in loadedBundles)
		{
			if (kvp.Value.Contains(assetName))
			{
				return produceOutput(kvp.Value.LoadAsset(assetName), assetName);
			}
		}

        UnityEngine.Object o = null;
        // The extension is stripped only for Resources; the cache and bundles are searched with
        // the name as given. Example: "Sprites/icon.png" is loaded as "Sprites/icon".
        if ((o = Resources.Load(RemoveExtention(assetName))) != null)
        {
			AssetResponse output = produceOutput(o, assetName);
            return output;
        }

        // On a full miss, the asset name itself is used as the download URL.
        WWWLoad(assetName, assetName, callers);

        return null;
	}

	/// <summary>
	/// Checks cachedResources and then Resources, using the exact name with no extension stripped.
	/// Unlike GetAsset, it returns the raw object, never starts a download, and gives null when
	/// neither source has the name.
	/// </summary>
	public UnityEngine.Object GetResource(string assetName)
	{
		if (cachedResources.ContainsKey(assetName) && cachedResources[assetName] != null)
		{
			return cachedResources[assetName];
		}

		UnityEngine.Object o = null;
		if ((o = Resources.Load(assetName)) != null)
		{
			return o;
		}

		return null;
	}

    /// <summary>
    /// Always asynchronous: builds a file URL under persistentDataPath's StreamingAssets folder and
    /// returns null. Requests carry no bundleName, so Update delivers the download as a texture.
    /// </summary>
    public AssetResponse GetStreamingAsset(string assetName, List<INotify> callers)
    {
		string path = string.Empty;
		
        path = "file:///" + Application.persistentDataPath + Path.DirectorySeparatorChar + "StreamingAssets" + Path.DirectorySeparatorChar + assetName;
		
		WWWLoad(assetName, path, callers);

        return null;
    }

	/// <summary>
	/// Fetches the square Facebook profile picture for the id. The URL serves as both the download
	/// key and the loadedFBPics key, so a repeat request is answered at once from WWWLoad.
	/// </summary>
	public void GetFBPic(long FBID, INotify caller)
	{
		string url = "https://graph.facebook.com/" + FBID + "/picture?type=square";
		WWWLoad(url, url, new List<INotify>() { caller });
	}

	public void GetFBPic(string FBID, INotify caller)
	{
		string url = "https://graph.facebook.com/" + FBID + "/picture?type=square";
		WWWLoad(url, url, new List<INotify>() { caller });
	}

	/// <summary>
	/// Checks the types in the order GameObject, TextAsset, Texture2D. Any other type, such as a
	/// Material or AudioClip, returns null, which GetAsset callers cannot tell apart from a started
	/// download.
	/// </summary>
	private AssetResponse produceOutput(object o, string assetName, string bundleName = null)
	{
		AssetResponse output = null;
		if (o is GameObject) {
			output = new AssetResponse((GameObject) o, assetName, bundleName);
		}else if (o is TextAsset) {
			output = new AssetResponse((TextAsset) o, assetName, bundleName);
		}else if (o is Texture2D) {
			output = new AssetResponse((Texture2D) o, assetName, bundleName);
		}
		return output;
	}

	/// <summary>
	/// Starts at most one WWW per URL and appends one AssetRequest per caller to that URL's
	/// listener list. Example: two calls for the same URL, with callers A and B, share one
	/// download, and Update notifies both.
	/// </summary>
	private void WWWLoad(string assetName, string fullName, List<INotify> callers = null)
	{

		// A URL found here is answered at once with the stored response and makes no download or
		// listener entry. callers must be non-null on this path because it is enumerated.
		if (loadedFBPics.ContainsKey(fullName))
		{
			foreach(INotify n in callers)
			{
				n.Notify(new EventGeneric(Assets.STATUS_LOADED, loadedFBPics[fullName]));
			}
			return;
		}

		bool alreadyLoading = false;
		
		foreach (WWW load in loads)
		{
			if (load.url == fullName)
			{
				alreadyLoading = true;
				break;
			}
		}
		
		if (!alreadyLoading)
		{
			WWW load = new WWW(fullName);
			loads.Add(load);
		}

		if (callers != null)
		{
			List<AssetRequest> listenerList = new List<AssetRequest>();
			foreach (INotify n in callers)
			{
				listenerList.Add(new AssetRequest(assetName, fullName, n));	// assetName, url, callback
			}
			
			// is not null?, avoid crash
			
			if (!listeners.ContainsKey(fullName))
			{
				listeners.Add(fullName, new List<AssetRequest>());
			}
			
			listeners[fullName].AddRange(listenerList);
		}
	}

	// -------------
	
    public static string RemoveExtention(string filename)
    {
        // Cuts from the last '.' to the end; with no dot the name is returned unchanged. Example:
        // "a/b.c/d" has its last dot in a folder name and becomes "a/b".
        int couldBeDot = filename.LastIndexOf(".");
        if (couldBeDot >= 0)
        {
            filename = filename.Substring(0, couldBeDot);
        }

        return filename;
	}
}
/// <summary>
/// One caller waiting on one download. Update reads caller, assetName and bundleName, and a
/// non-null bundleName on the first request for a URL selects the bundle path.
/// </summary>
public class AssetRequest
{	
	public INotify caller;
	public string bundleName;
	public string assetName;
	public string url;
	
	public AssetRequest(INotify caller, string assetName, string bundleName = null)
	{
		this.caller = caller;
		this.assetName = assetName;
		this.bundleName = bundleName;
	}
	/// <summary>
	/// Used by WWWLoad. It leaves bundleName null until GetAsset's bundle overload fills it in.
	/// </summary>
	public AssetRequest(string assetName, string url, INotify caller)
	{
		this.caller = caller;
		this.assetName = assetName;
		this.url = url;
	}
}

/// <summary>
/// Result given to listeners and to synchronous callers. Each constructor fills one of go,
/// textAsset, tex2D or bundle.
/// </summary>
public class AssetResponse
{
	public GameObject go;
	public Texture2D tex2D;
	public TextAsset textAsset;
	public UnityEngine.Object rawObject;

	public AssetBundle bundle;
	
	public string assetName;	// dosen't support multiple levels per scene!
    public string bundleName;

	// ---- stats ----
	public static int maxTex = SystemInfo.maxTextureSize; 
	public static int gram = SystemInfo.graphicsMemorySize;
	public static int ram = SystemInfo.systemMemorySize;

    public AssetResponse(GameObject go, string assetName, string bundleName = null)
	{
		this.rawObject = go;
		this.go = go;
        this.assetName = assetName;
        this.bundleName = bundleName;
	}

    public AssetResponse(Texture2D tex2D, string assetName, string bundleName = null)
	{
		this.rawObject = null;
		this.tex2D = tex2D;
		this.assetName = assetName;
		this.bundleName = null;
	}

	public AssetResponse(TextAsset textAsset, string assetName, string bundleName = null)
	{
		this.rawObject = textAsset;
		this.textAsset = textAsset;
        this.assetName = assetName;
        this.bundleName = bundleName;
	}

    /// <summary>
    /// Whole-bundle response; assetName stays null.
    /// </summary>
    public AssetResponse(AssetBundle bundle, string bundleName)
    {
        this.bundle = bundle;
        this.bundleName = bundleName;
    }
}
