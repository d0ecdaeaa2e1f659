/*
 * Builds and drives the scrollable world map. Init turns on the main camera, indexes stories by ID
 * and works out the player's current map position from turned-in required quests. Build then
 * instantiates the map prefab, derives the scale and scroll limits from the screen aspect, and
 * creates per-story wrappers, location objects, the hero marker and friend pictures. MapMover
 * handles panning and MapEventQueue runs scripted events; Update lets the queue act first and
 * moves the map only when no event is running. Mover movement calls back into
 * Refresh(PositioningRefresh), which picks the story nearest the view centre, shows it and its
 * neighbours, and updates the banner.
 */
using DBEntities;
using Spine;
using Spine.Unity;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FrameMap : Frame {
	/// <summary>
	/// Cap on friend pictures. It is checked only before each location, and a location adds up to
	/// three, so the count can end up to two above it.
	/// </summary>
	private const int MAX_PICS = 20;

	/// <summary>
	/// Static, so it is shared by every instance; Build overwrites it with the small or full prefab
	/// path depending on Main.halfRes.
	/// </summary>
	private static string MAP_PATH = "SceneMap/Prefabs/Map";

	private DataManager dataManager;
	private Session session;
	private PlayerData player;

	private MapMover mover;
	private MapEventQueue queue;

	public  GameObject map;
	private GameObject scene;
	private GameObject banner;
	private Text lblBanner;

	/// <summary>
	/// Friend pictures. They are loaded one after another through the LoadComplete chain in
	/// OnProfilePicLoaded.
	/// </summary>
	private List<ProfilePic> profilepics = new List<ProfilePic>();

	private UIPanel panel;

	private Camera mainCamera;

	private MapData data;

	/// <summary>
	/// Set at the end of Build. Update, locationClick and Refresh do nothing until it is true.
	/// </summary>
	private bool isReady;

	private float scaler;

	/// <summary>
	/// Story whose vertical centre is nearest the view centre. It decides which story wrappers are
	/// active and what the banner shows.
	/// </summary>
	private Story lookingAt;
	private List<Story> stories;
	/// <summary>
	/// Only the first story met for each ID is kept, so a duplicate ID never makes Add throw.
	/// </summary>
	private Dictionary<int, Story> storyMap;
	
	private Story currentStory;
	private MapLocation currentLocation;
	private MapInfo currentInfo;
	/// <summary>
	/// Lets BuildHero refocus the map only when the current position actually changes, so a plain
	/// refresh does not snap the view back.
	/// </summary>
	private MapInfo lastCurrentInfo;

	private GameObject heroProfile;

	private List<MapLocation> locations;
	/// <summary>
	/// Holds Boss locations as well as Quest locations, keyed by location ID.
	/// </summary>
	private Dictionary<int, MapLocation> quests;
	private Dictionary<int, MapLocation> shops;

	public string heroFacebook;

	/// <summary>
	/// Mover and queue are created here but wired up only in Init, once a wrapper and a panel
	/// exist.
	/// </summary>
	public FrameMap() {
		dataManager = DataManager.GetInstance();
		session = Session.GetInstance();
		player = dataManager.PlayerData;

		mover = new MapMover();
		queue = new MapEventQueue();
	}

	public override void Init(string name, ICommandHandler parent, GameObject wrapper) {

		// Vanish result screen
		if (!Main.MainCamera.enabled) {
			Main.MainCamera.enabled = true;
		}
		
        // Sets the background shown around the map; Destroy resets it to black.
        Main.MainCamera.backgroundColor = new Color32(203, 183, 135, 255);

		this.name = name;
		this.wrapper = wrapper;

		mainCamera = Main.MainCamera;

		// name and wrapper are assigned before this call, and mover.init below reads map.wrapper,
		// so wrapper has to be in place first.
		base.Init(name, parent, wrapper);

		scene = GameObject.Find("scene");
		panel = scene.GetComponent<UIPanel>();

		mover.init(this, panel);
		queue.Init(mover);
		
		stories = GameData.GetAllStories();
		storyMap = new Dictionary<int, Story>();
		foreach (var story in stories) {
			if (!storyMap.ContainsKey(story.ID)) {
				storyMap.Add(story.ID, story);
			}
		}

		// Must run before Build. BuildStories matches locations against currentInfo, and BuildHero
		// positions the hero from it.
		getCurrentStory();

		Build();
	}

	private void Build() {
		locations = new List<MapLocation>();
		quests = new Dictionary<int, MapLocation>();
		shops = new Dictionary<int, MapLocation>();
		
		DebugTimers.registerEvent("SceneMap", "FrameMap.cs - trace2 - pre-mapbuild");
		if (Main.halfRes) {
			MAP_PATH = "SceneMap/Prefabs/SmallMap";
		} else {
			MAP_PATH = "SceneMap/Prefabs/Map";
		}

		// The prefab must carry a MapData component; the check below throws otherwise.
		map = UnityEngine.Object.Instantiate( sm.GetAsset(MAP_PATH, null).go );
		DebugTimers.registerEvent("SceneMap", "FrameMap.cs - trace3 - positioningStart");
		map.transform.SetParent(wrapperTransform);
		map.transform.localPosition = new Vector3(0f, 0f, 1f);

		data = map.GetComponent<MapData>();

		if (data == null) {
			throw new Exception("Missing MapData - Map Prefab wrong.");
		}

		float mapWidth = data.maxWidth;
		float zoomWidth = data.zoomWidth;
		float mapHeight = data.maxY;
		float aspect = (float)Screen.width / Screen.height;

		Vector3 startZoom = wrapperTransform.localScale;

		Say.p("Aspect Ratio:" + aspect, SayVerbosity.Debugging);

		// Example: on a 16:9 screen the aspect is 1.778, so cameraWidth is 14.22 (the width of a
		// view 8 units tall). With zoomWidth 10, scaler is 1.422, which makes 10 map units fill
		// the screen width.
		float cameraWidth = 8f * aspect;
		mover.scaler = cameraWidth / zoomWidth;

		// With mapWidth 30 and scaler 1.422, the scaled map is 42.67 wide. minDragX becomes
		// -(42.67 - 7.11) = -35.56 and maxDragX becomes -7.11, which keeps the screen inside the
		// map horizontally.
		mover.minDragX = -1 * (((mapWidth) * mover.scaler) - (cameraWidth / 2));
		mover.maxDragX = -1 * ((cameraWidth / 2));

		startZoom = startZoom * mover.scaler;
		mover.startZoom = startZoom;

		float startX = -1 * (((mapWidth) * mover.scaler) / 2);
		mover.offset = startX;

		// With mapHeight 20, minDragY is -(28.44 - 4) = -24.44. MapMover also caps the upper end
		// at a fixed -3.6.
		mover.minDragY = (-1) * ((mapHeight * mover.scaler) - 4f);
		wrapperTransform.localScale = startZoom;

		setupBanner();

		DebugTimers.registerEvent("SceneMap", "FrameMap.cs - trace4 - setupstories");
		BuildStories();

		DebugTimers.registerEvent("SceneMap", "FrameMap.cs - trace5 - setupprofiles");
		BuildHero();
		BuildProfiles();

		isReady = true;
		
		DebugTimers.registerEvent("SceneMap", "FrameMap.cs - trace6 - buildstart");

		DebugTimers.registerEvent("SceneMap", "FrameMap.cs - trace7 - lookingat");
		Vector3 target = wrapperTransform.InverseTransformPoint( new Vector3(0,0,0));

		// Shows the story being looked at and its immediate neighbours. For ID 5, the strict
		// bounds 3 < ID < 7 activate stories 4, 5 and 6.
		if (lookingAt == null) lookingAt = currentStory;
		foreach (var s in stories) {
			if (s.wrapper != null && s.ID > lookingAt.ID - 2 && s.ID < lookingAt.ID + 2) {
				s.wrapper.SetActive(true);
			}
		}
		DebugTimers.registerEvent("SceneMap", "FrameMap.cs - trace8 - preupdate");
		
		// One mover pass applies the drag clamps to the position set by focusInfo.
		Update();
	}

	private void setupBanner() {
		banner = UnityEngine.Object.Instantiate((GameObject)Resources.Load("UI/UnityUIPrefabs/PanelMapBanner"));
		banner.layer = LayerMask.NameToLayer("CustomUI");
        banner.name = "PanelMapBanner";
		banner.GetComponent<Canvas>().worldCamera = Main.MainCamera;
		banner.transform.SetParent(wrapperTransform.parent);
		banner.transform.localPosition = new Vector3(0f, 0f, 0f);
		// Shrinks the canvas to world scale under the wrapper's parent, so the banner does not pan
		// with the map.
		banner.transform.localScale = new Vector3(0.004f, 0.004f, -1f);
		lblBanner = banner.transform.Find("Label").GetComponent<Text>();
	}

	public void setBannerLabel(string str) {
		if (lblBanner != null) {
			lblBanner.text = str;
		}
	}

	private void BuildProfiles() {
		foreach (var pic in profilepics) {
            pic.LoadComplete -= OnProfilePicLoaded;
			pic.Destroy();
		}
		profilepics.Clear();

		var iPic = 0;
		for (var i = 0; i < locations.Count && iPic < MAX_PICS; i++) {
			var loc = locations[i];

			// Pictures are added only at required quest nodes. loc.quest is read here, so such
			// locations must carry a quest.
			if (loc.info != null && loc.info.type == MapInfoType.Quest && loc.quest.isRequired) {
				var friends = new List<FBUser>();
				// Friends whose NodeID is this location. The player's own Facebook entry is left
				// out when FBData is known.
				friends =  player.FBFriends.Where(p => p.NodeID == loc.ID && 
					(player.FBData == null || p.strFBID != player.FBData.strFBID))
					.ToList();

				// At most three pictures per location. iPic counts a friend even when
				// GetPlayerData returns null and no picture is created.
				for (var j = 0; j < friends.Count && j < 3; j++) {
					iPic++;
					PlayerData friend = dataManager.GetPlayerData(friends[j].UserID);
					if (friend != null) {
						var profile = UnityEngine.Object.Instantiate(sm.GetAsset("SceneMap/Prefabs/profileFriend", null).go);

						var picture = profile.GetComponent<ProfilePic>();
						picture.facebookID = friends[j].strFBID;
                        picture.LoadComplete += OnProfilePicLoaded;
						profilepics.Add(picture);

						var click = profile.GetComponent<FriendClick>();
						click.playerData = friend;
						click.playerData.FBData = friends[j];

						profile.transform.SetParent(wrapperTransform);
						// Pictures line up 0.1 apart starting 0.18 left of the node. For x = 2
						// they sit at 1.82, 1.92 and 2.02; z 0.101 places them in front of the
						// map.
						profile.transform.localPosition = new Vector3((loc.info.x - 0.18f) + (0.1f * j), (loc.info.y), 0.101f);
					}
				}
			}
		}

        // Starts the load chain by hand. Each finished load fires LoadComplete, which comes back
        // here to start the next one.
        OnProfilePicLoaded();
	}

    /// <summary>
    /// Starts loading only the first picture that is not loaded yet, so the pictures load one at a
    /// time.
    /// </summary>
    private void OnProfilePicLoaded() {
        foreach (var pic in profilepics) {
            if (!pic.IsLoaded) {
				pic.Load();
				break;
			}
		}
    }

	/// <summary>
	/// The hero object is created once and reused. Later calls only move it and reload its picture.
	/// </summary>
	public void BuildHero() {
		if (heroProfile == null) {
			heroProfile = UnityEngine.Object.Instantiate(sm.GetAsset("SceneMap/Prefabs/profile", null).go);
			heroProfile.transform.SetParent(wrapperTransform);
		}

		if (currentLocation != null) {
			// Shrinks the previously highlighted location before the new one is chosen and grown.
			currentLocation.grow(false);
		}
		
		if (currentInfo != null) {
			currentLocation = locations.Where(p => p.info == currentInfo).FirstOrDefault();
	
			// Refocuses the camera and banner only when the current position has changed since the
			// last build.
			if (currentInfo != lastCurrentInfo) {
				lastCurrentInfo = currentInfo;
				focusInfo();
				
				setBannerLabel(currentStory.Name);
			}

			currentLocation.grow(true);
			// Places the hero 0.185 to the right of the current node and at z 0.5.
			heroProfile.transform.localPosition = new Vector3(currentInfo.x + 0.185f, currentInfo.y, 0.5f);
		}

		// The hero picture is loaded only when both the Facebook profile and the player's FBData
		// are present.
		if (FBManager.me != null && player.FBData != null && FBManager.me.picture != null) {
			heroFacebook = FBManager.me.picture.data.url;
			var picture = heroProfile.GetComponent<ProfilePic>();
			picture.facebookID = FBManager.me.id;
			picture.Load();
		}
	}

	/// <summary>
	/// With no argument, focusInfo prefers the location stored in the session, for example one that
	/// was just clicked, over the computed current location. Either way it also sets lookingAt.
	/// </summary>
	private void focusInfo(MapInfo location = null) {
		if (location == null) {
			if (session.currentMapLocation != null) {
				location = session.currentMapLocation.info;
				lookingAt = session.currentMapLocation.story;
			} else {
				location = currentLocation.info;
				lookingAt = currentLocation.story;
			}
		}

		mover.setAt(location.x, location.y); 
	}

	/// <summary>
	/// Creates a hidden UIPanel wrapper per story, registers its locations and records its vertical
	/// centre. The loop stops at the first null or negative-ID story, so later stories are
	/// skipped; stories without positions are passed over and get no wrapper.
	/// </summary>
	public void BuildStories(Story story = null) {
		for (int c = 0; c < stories.Count; c++) {
			story = stories[c];

			if (story == null) break;
			if (story.ID  < 0) break;
			if (story.positions == null) continue;
			if (story.positions.Count() <= 0) continue;

			DebugTimers.registerEvent("SceneMap", "Build Stories-" + story.ID + " - buildstart");

			// Tracks the lowest and highest y of the story's positions, which are used to compute
			// centery.
			var miny = float.MaxValue; 
			var maxy = float.MinValue;
			
			var wrapper = new GameObject(story.ID + "Story");
			var wrapperTransform = wrapper.transform;
			wrapperTransform.parent = this.wrapperTransform;
			wrapperTransform.localScale = Vector3.one;
			wrapperTransform.localPosition = Vector3.zero;

			var panel = wrapper.AddComponent<UIPanel>();

			// Starts hidden. Build and Refresh(PositioningRefresh) activate only the stories near
			// the one being looked at.
			wrapper.SetActive(false);
			// Unity's built-in UI layer.
			wrapper.layer = 5;
			// for each location in the story
			for (var i = 0; i < story.positions.Count(); i++) {
				var info = story.positions[i];
				var location  = new MapLocation(story.positions[i], story);

				location.parentRef = wrapperTransform;

				// Reference comparison: currentInfo comes from this story's positions list, so the
				// matching MapLocation becomes currentLocation.
				if (location.info == currentInfo) {
					currentLocation = location;
				}

				location.Init();
				
				var miny2 = info.y;

				miny = Mathf.Min(miny, miny2);
				maxy = Mathf.Max(maxy, miny2);

				// Clicks are routed to locationClick, which ignores them until isReady is set.
				location.Clicked += locationClick;

				locations.Add(location);
				
				// A duplicate location ID makes Dictionary.Add throw. The empty catch swallows it,
				// so the first location registered under that ID is kept, and the location stays
				// in the locations list either way.
				try {
					switch (location.info.type) {
					case MapInfoType.Quest:
						quests.Add(location.ID, location);
						break;
					case MapInfoType.Boss:
						quests.Add(location.ID, location);
						break;
					case MapInfoType.Shop:
						shops.Add(location.ID, location);
						break;
					}
				}
				catch (Exception) {
					
				}
			}
			
			// Example: positions with y from 2 to 10 give centery 6. Refresh(PositioningRefresh)
			// compares this value with the view centre.
			story.centery = (maxy + miny) / 2;
			story.wrapper = wrapper;
			story.panel = panel;
		}
	}

	/// <summary>
	/// Called for input over UI. It advances the mover only while a drag or coast is already in
	/// progress.
	/// </summary>
	public void UIUpdate() {
		if (!mover.onUI) {
			mover.onUI = true;
		}
		if (mover.clicking || mover.coasting) {
			mover.Update();
		}
	}

	public void Update() {
		if (!isReady) return;

		queue.Update();
		// While a scripted event is running, the user cannot pan. The mover is moved only by the
		// event's tween.
		if (queue.isActing) {
			return;
		}

		if (mover.onUI) {
			mover.onUI = false;
		}

		mover.Update();
	}

	/// <summary>
	/// battle selects MapClickThrough instead of MapClick. In both cases the clicked location is
	/// first stored in the session.
	/// </summary>
	private void locationClick(MapLocation location, bool battle = false) {
		if (!isReady) return;
		session.SetCurrentMapLocation(location);

		if (!battle) { 
			parent.Handle(new Command(Commands.MapClick, this)); 
		} else {
			// The stored battle is cleared and fetched again after the new location is set, before
			// the parent handles the click-through.
			session.currentBattle = null;
			session.getCurrentBattle();
			parent.Handle(new Command(Commands.MapClickThrough, this)); 
		}
	}

	public void Refresh(MapRefreshType type = MapRefreshType.Default) {
		// Does nothing before Init has set a wrapper or before Build has finished.
		if (this.wrapper == null) return;

		if (isReady) {
			switch (type) {
			case MapRefreshType.Facebook_Friends:
				BuildProfiles();
				break;
			case MapRefreshType.Reward:
				// Every registered shop ID is refreshed.
				foreach (var i in shops.Keys) {
					if (shops.ContainsKey(i))
						shops[i].Refresh();
					else {
						Debug.Log("Shop " + i + " not found");
					}
				}
				break;
			case MapRefreshType.PositioningRefresh:
				//	Find my position					
				Vector3 target = wrapperTransform.InverseTransformPoint( new Vector3(0, 0, 0));

				if (lookingAt != null) {
					
					// Example: looking at story 5, IDs 3 to 6 are tested. A story becomes the
					// candidate when its centre is closer to the view centre than story 5's.
					var curDist = Mathf.Abs(lookingAt.centery - target.y);
					Story candidate = lookingAt;
					for (var i = lookingAt.ID - 2; i < lookingAt.ID + 2; i++) {
						if (storyMap.ContainsKey(i)) {
							var s = storyMap[i];
							var d = Mathf.Abs(s.centery - target.y);
							if (d < curDist) {
								candidate = s;
							}
						}
					}

					if (candidate != lookingAt) {
						lookingAt = candidate;
					}

					foreach (var s in stories) {
						if (s.panel != null) {
							// Only stories with a panel (those built with positions) are toggled.
							// The candidate and the IDs one either side stay active, and the rest
							// are hidden.
							if (Mathf.Abs(s.ID - candidate.ID) < 2) {
								s.wrapper.SetActive(true);
							} else {
								s.wrapper.SetActive(false);
							}
						}
					}

					setBannerLabel(candidate.Name);

				}

				break;
			// Recomputes the current position, refreshes every location, then rebuilds the hero
			// and the friend pictures.
			case MapRefreshType.Facebook:
			default:
				getCurrentStory();

				foreach (var l in locations) {
					l.Refresh();
				}

				BuildHero();
				BuildProfiles();

				break;
			}
		}
	}

	/// <summary>
	/// Unsubscribes before destroying each picture, so a late LoadComplete cannot restart the chain
	/// on destroyed pictures.
	/// </summary>
	public override void Destroy() {
		if (heroProfile != null) {
			heroProfile.GetComponent<ProfilePic>().Destroy();
		}

		foreach (var pic in profilepics) {
            pic.LoadComplete -= OnProfilePicLoaded;
			pic.Destroy();
		}

		profilepics.Clear();

		mainCamera.backgroundColor = Color.black;
	}

	/// <summary>
	/// Finds where the hero stands: the quest position after the highest turned-in required quest
	/// of the session's story. If there is none, it falls back to the boss position or the first
	/// position.
	/// </summary>
	public void getCurrentStory() {

		currentStory = session.getCurrentStory();

		// Required quests are ordered by ID, so array order follows quest progression.
		var orderedQuests = currentStory.quests.Where(p => (p.isRequired == true)).OrderBy(p => p.ID);

		//need to find next location
		var requiredQuests = orderedQuests.ToArray();

		currentInfo = null;

		
		//find the highest requirement turned in
		int curQuest = requiredQuests.Length - 1;

		// Walks down from the last quest. Example with 4 required quests where only index 1 is
		// turned in: indexes 3 and 2 fail, the loop stops at 1, and the quest at index 2 becomes
		// current. If none is turned in, the loop ends at -1 and index 0 is used.
		while (curQuest >= 0) {
			Quest q = requiredQuests[curQuest];
			if (q.IsTurnedIn()) {
				break;
			} else {
				curQuest--;
			}
		}

		// When the last required quest is turned in there is no next quest, and currentInfo stays
		// null for the fallback below.
		if (curQuest < requiredQuests.Length - 1) {
			currentInfo = currentStory.positions.Where(p => (p.type == MapInfoType.Quest &&
					p.id == requiredQuests[curQuest+1].ID)).FirstOrDefault();
		}


		//couldn't find, set at first spot
		if (currentInfo == null) {
			// Prefers the story's Boss position; when the story has no boss, the first position is
			// used.
			if (currentStory.boss != null) {
				currentInfo = currentStory.positions.Where(p => (p.type == MapInfoType.Boss)).FirstOrDefault();
			} else {
				currentInfo = currentStory.positions[0];
			}
		}
	}
}
