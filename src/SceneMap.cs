/*
 * Runs the world map scene. The constructor subscribes to player data, friends, Facebook request
 * and purchase events. Init registers UI command handlers, builds the map frame and chooses what
 * to show on arrival, and Update drives the map each frame and polls Facebook requests. Map
 * commands open a node's popup, switch scenes, or refresh the map with a reason. Destroy undoes
 * every subscription and registration before tearing down the map, so a scene's handlers stop only
 * when it is destroyed.
 */
using System;
using UnityEngine;
using DBEntities;
using System.Linq;
using SydeTia;
using System.Security.Cryptography;

public class SceneMap : Scene, ICommandHandler
{
    private Camera mainCamera;
    private FrameGameMenuUI gamemenu; // collection of fringe ui elements
    private FrameMap map;
    private GameObject mapGO;
    private Session session;
    private DataManager dataManager;
    private PlayerData me;
    private FBManager fb;
    private bool isReady;
    private AudioMan audioman;
    private string resourceDir = "SceneMap/";
    /// <summary>
    /// Static, so the last Facebook request time persists across map scene instances.
    /// </summary>
    private static float tsFacebookRequestPull;

    // No need for com handlers


    public SceneMap()
    {
        dataManager = DataManager.GetInstance();
        dataManager.PlayerDataUpdated += PlayerDataUpdated;
        dataManager.FriendsDataLoaded += OnFriendsLoaded;
        me = dataManager.PlayerData; // setup
        session = Session.GetInstance();
        fb = FBManager.GetInstance();
        fb.RequestsUpdated += OnAppUsersLoaded;
		
        IAPStore.OnPurchaseSuccess += ProductPurchased;
        audioman = AudioMan.GetInstance();
		
    }

    public override void Init(ISceneManager sceneManager, GameObject sceneGO)
    {
		base.Init(sceneManager, sceneGO);
		
        gamemenu = ui.LoadFrameGameMenu(); // ui manager's singleton
        ui.LoadFrameMapMenu();
        DebugTimers.registerEvent("SceneMap", "SceneMap.cs:Line 69 Build Game Menu");
        // Register for UI events
        ui.RegisterHandler(this, Commands.LoadShop);
        ui.RegisterHandler(this, Commands.LoadInventory);
        ui.RegisterHandler(this, Commands.LoadCustomize);
        ui.RegisterHandler(this, Commands.LoadStore);
        ui.RegisterHandler(this, Commands.LoadMailbox);
        ui.RegisterHandler(this, Commands.LoadEnergy);
        ui.RegisterHandler(this, Commands.LoadTalentSelection);

        // Orthographic size 4 sets the map zoom; the camera is enabled first if it was off.
        mainCamera = Main.MainCamera; // a wrapper for camera
        if (!mainCamera.enabled)
        {
            mainCamera.enabled = true;
        }
        mainCamera.orthographicSize = 4f; // adjust zoom distance for camera

        // build must run before Update, since Update drives the map only once build has set
        // isReady.
        build();
        Update();

        if (Facebook.Unity.FB.IsLoggedIn)
        {
            // Stamping the time here starts the five-minute polling window from this pull.
            tsFacebookRequestPull = Time.realtimeSinceStartup;
            fb.getRequests();
        }
		
		// if we are returning from shopping
		if ( session.ShopID != -999 )
		{
			// load selected shop back up, needs params
			ui.LoadShop(session.ShopID);
		}
		else if (session.BattleType == BattleType.WORLDPVP)
        {
            // A world PvP return opens the leaderboard only when no shop id is pending, since the
            // shop check comes first.
            ui.LoadFrameLeaderboard();
        }
		else if ( session.currentMapLocation != null && session.currentMapLocation.quest != null)
		{
			// Returning from a quest opens its reward frame when it is complete but not turned in,
			// and its quest frame otherwise.
			Quest quest = session.currentMapLocation.quest;
			if ( quest.IsComplete() && !quest.IsTurnedIn())
			{
				ui.LoadFrameReward();
			}
			else
			{
				ui.LoadFrameQuest(session.currentMapLocation);
			}
		}
		else if (!session.KeyValue.ContainsKey("FirstMapGameTip") && !GameData.Quests[2].IsComplete())
		{
			// The flag lives in session.KeyValue, so the tip shows once while that entry remains,
			// and only while quest 2 in GameData is incomplete.
			session.KeyValue["FirstMapGameTip"] = "true";
			// Its the first time we play
			Helper.ShowText("Game Tip", "Welcome to the world map. Continue your adventure by pressing red buttons on the path!");
		}
		
        // reset cached sessions data because we come back here
        session.Reset();
		
		#region AUDIO {MUSIC} TRACK BEING ADDED AUTOMATICALLY WITH PERSISTENCE
		// Adds the map music track and starts it; OnBack and MapClickThrough stop it by the same
		// name.
		audioman.addTrack(new AudioTrack("map-music",(AudioClip)Resources.Load("Global/Audio/Clips/bgems-create"),TrackType.MUSIC,0.8f));
		audioman.CurrentMusic = "map-music";
		audioman.play("map-music", 0.01f);
		#endregion // AUDIO TRACK BEING ADDED AUTOMATICALLY
		
		DebugTimers.registerEvent("SceneMap","SceneMap.cs:Line 119 - Init() End");
    }

    private void build()
    {
        // surrounding wrapper

        mapGO = new GameObject("Map_wrapper");
        mapGO.transform.parent = sceneGO.transform;
        // Layer 5 is Unity's built-in UI layer.
        mapGO.layer = 5; // working layer
        GameObject bg = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/UnityUIPrefabs/GamePlayBG"));
        bg.transform.parent = sceneGO.transform;

        DebugTimers.registerEvent("SceneMap", "SceneMap.cs:Line 142 - Build() Pre-FrameMap Constructor");
        // The map frame is created after the background, and isReady is set only after its Init
        // returns.
        map = new FrameMap ();    //填充内含物
        DebugTimers.registerEvent("SceneMap", "SceneMap.cs:Line 142 - Build() Pre-map.init");
        map.Init("Map", this, mapGO); 
        DebugTimers.registerEvent("SceneMap", "SceneMap.cs:Line 156 - Build() Post-mapbuild");
		
        isReady = true;
    }

    public override void Handle(Command c)
    {
        switch (c.type)
        {
            case Commands.MapClick:
                // Clicks that land on UI are ignored, so panels over the map don't trigger node
                // popups.
                if (ui.OnUI())
                    return;

                showNodePopup();

                break;
            case Commands.MapClickCutscene:
                sceneManager.Load(SceneTypes.CutScene);
                break;
            case Commands.MapClickThrough:
                audioman.stop("map-music");
                sceneManager.Load(SceneTypes.Game);
                break;
            case Commands.ShopItemBuy:
                // refresh the map
                map.Refresh(MapRefreshType.Reward);
                break;
            case Commands.RefreshMap:
                // refresh the map
                map.Refresh(MapRefreshType.Default);
                break;
            default:
                base.Handle(c);
                break;
        }
		
    }

	// Once we confirm 
    public void showNodePopup()
    {
        // With no selected location, the click opens the PvP panel unless it is already open.
        if (session.currentMapLocation == null)
        {
            if (!Main.isPanelPVPOpened) 
			{
				ui.LoadFramePVP(); //dialog
			}

            return;
        }
		
		MapLocation loc = session.currentMapLocation;
		
		// A cutscene marked LAUNCH_ONCE plays before the quest popup when the node is unlocked and
		// its quest not turned in, and returns to the map afterwards.
		if(loc.quest != null && loc.quest.cutscenes != null && loc.GetStatus() > 0 && loc.quest!= null &&!loc.quest.IsTurnedIn()  )
		{
			CutScene playSeen = loc.quest.cutscenes.Where(p => p.playState == (int)CutScenePlayState.LAUNCH_ONCE).FirstOrDefault();
			if(playSeen != null)
			{
				session.CutScene = playSeen;
				session.CutSceneReturnState = SceneTypes.Map;
				sceneManager.Load(SceneTypes.CutScene);
				return;	
			}
		}
		
		// Shops are opened by story id, not by location id.
		if(loc.info.type == MapInfoType.Shop)
		{
			ui.LoadShop(loc.story.ID);
			return;
		}
		
		ui.LoadFrameQuest(loc);
	}

    public override void Update()
    {
        base.Update();
        // Nothing runs before build sets isReady; after that the full map update runs while
        // ui.OnUI() is false, and only UIUpdate runs while it is true.
        if (this.isReady)
        {
            // MOVED FROM INSIDE FRAME MAP.UPDATE() TO PREVENT TRIGGERING FROM presentationMonitoringOnUpdate
            if (!ui.OnUI())
            {
                map.Update();
            }
            else
            {
                map.UIUpdate();
            }

            // Do Facebook request pull every 5 mins
            if(Time.realtimeSinceStartup > tsFacebookRequestPull + 300f)
            {
                // The timer is reset before the pull, so requests repeat every 300 seconds of real
                // time, whatever the frame rate or time scale.
                tsFacebookRequestPull = Time.realtimeSinceStartup;
                fb.getRequests();
            }
        }
    }

    private void OnAppUsersLoaded(object sender, EXTEventArgs e)
    {

        if (!e.Status)
        {
            Say.p("Bad facebook", SayVerbosity.Debugging);
        }
        else
        {
            // A successful request pull triggers a friends load, which ends in OnFriendsLoaded.
            dataManager.LoadFriendsCharacters();
        }
    }

	// this must be in the sceneMap DataManager needs to run
    private void OnFriendsLoaded(bool status)
    {
        Debug.Log("OnFriendsLoaded() status: " + status);
        if (status && dataManager.PlayerData.FBData != null)
        {
            if (dataManager.PlayerData.FBData.FBPic != null || dataManager.PlayerData.FBData.FBPic != string.Empty)
            {
                map.heroFacebook = dataManager.PlayerData.FBData.FBPic;
                map.BuildHero();
            }
            // Refreshes friends on the map whenever the load succeeds and the player has Facebook
            // data.
            map.Refresh(MapRefreshType.Facebook_Friends);
			
        }
    }

    /// <summary>
    /// 商品购买成功回调
    /// </summary>
    /// <param name="transaction">Transaction.</param>
    private void ProductPurchased(ITransaction transaction)
    {
        string productId = transaction.GetProductID();

        // Matches founder and dragonslayer in any case, but STORY only as an uppercase prefix; for
        // example STORY03 or Founder refresh the map, while story03 does not.
        if (productId.ToLower().IndexOf("founder") > -1
            || productId.ToLower().IndexOf("dragonslayer") > -1
            || productId.StartsWith("STORY", StringComparison.Ordinal))
        {
            // Refresh entire map
            map.Refresh(MapRefreshType.Default);
        }
    }

    private void PlayerDataUpdated()
    {
        // Any player data update refreshes the map with the QuestSave reason.
        map.Refresh(MapRefreshType.QuestSave);
    }

    public override void OnBack()
    {
        audioman.stop("map-music");
        sceneManager.Load(SceneTypes.Login);
    }

    public override void Destroy()
    {
        dataManager.PlayerDataUpdated -= PlayerDataUpdated;
        dataManager.FriendsDataLoaded -= OnFriendsLoaded;
        fb.RequestsUpdated -= OnAppUsersLoaded;
        IAPStore.OnPurchaseSuccess -= ProductPurchased;


        ui.DeRegisterHandler(this, Commands.LoadShop);
        ui.DeRegisterHandler(this, Commands.LoadInventory);
        ui.DeRegisterHandler(this, Commands.LoadCustomize);
        ui.DeRegisterHandler(this, Commands.LoadStore);
        ui.DeRegisterHandler(this, Commands.LoadMailbox);
        ui.DeRegisterHandler(this, Commands.LoadEnergy);
        ui.DeRegisterHandler(this, Commands.LoadTalentSelection);


        // Clean out map first
        map.Destroy();
        base.Destroy();
    }
}
