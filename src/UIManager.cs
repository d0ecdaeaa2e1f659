/*
 * Keeps a single UI manager that owns every open UI frame, sends UI commands to registered
 * handlers, and polls the back key each frame. Factory methods build a frame, usually from a
 * prefab parented under the current scene's UI root, call Init and then AddFrame. AddFrame records
 * the frame in the list of all frames and, for windows and modals, pushes it on a window stack
 * whose top is the only active window. When a frame raises Destroyed, or the scene is destroyed,
 * the frame leaves both lists and the window below it is reactivated. CurrentScene must be set
 * before any factory runs, since they all read its uiRoot.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIManager {

	/// <summary>
	/// Raised by Update on the first frame the Escape key is held. The constructor subscribes
	/// BackPressed, which latches isBackPressed so the event fires once per press.
	/// </summary>
	public event Action onBackPressed;
	/// <summary>
	/// Raised by MenuPopUp only when it has subscribers.
	/// </summary>
	public event Action onMenuPopUp;
	public GameObject uiRoot;
	/// <summary>
	/// Set through CurrentScene, which also subscribes to that scene's SceneDestroyed.
	/// OnSceneDestroyed clears it back to null.
	/// </summary>
	private Scene currentScene;
	/// <summary>
	/// Created lazily by Notify and reset to null by the frame's Destroyed handler, so the next
	/// Notify after a destroy builds a fresh one.
	/// </summary>
	private FrameNotify frameNotify;
	/// <summary>
	/// Holds the frame from LoadFrameGameMenu until that frame raises Destroyed.
	/// </summary>
	public FrameGameMenuUI frameGameMenu;

	private static UIManager instance;

	/// <summary>
	/// Maps each command type to the handlers registered for it. A handler registered twice for the
	/// same type is stored twice and is called twice.
	/// </summary>
	private Dictionary<Commands, List<ICommandHandler>> handlers = new Dictionary<Commands, List<ICommandHandler>>();
	/// <summary>
	/// Every frame added through AddFrame and not yet removed, windows and modals included, in the
	/// order they were added.
	/// </summary>
	private List<UIFrame> frames = new List<UIFrame>();
	/// <summary>
	/// The WINDOW and MODAL frames, all of them also in frames, with the newest last. The last
	/// entry is CurrentWindow. Each frame below it was deactivated when the next one was pushed.
	/// </summary>
	private List<UIFrame> windowStack = new List<UIFrame>();
	/// <summary>
	/// Latch that turns a held Escape key into a single onBackPressed call. It is cleared on the
	/// first Update where the key is not held.
	/// </summary>
	private bool isBackPressed;
	/// <summary>
	/// Only flips between true and false through OpenOptionPopUp and CloseOptionPopUp.
	/// </summary>
	public bool isOptionsButtonInsideClick;

	public FrameStorePurchased purchasedFrame;

	/// <summary>
	/// Static, so subscribers hear ToggleAvatar without holding the instance.
	/// </summary>
	public static event Action<bool> toggleAvatar;

	/// <summary>
	/// Not public, so GetInstance is the way to get the manager. It loads the UIRoot prefab from
	/// Resources and subscribes BackPressed. From construction on, onBackPressed therefore has this
	/// handler, and Update calls it without a null check.
	/// </summary>
	UIManager()
	{
		uiRoot = (GameObject) UnityEngine.Object.Instantiate(Resources.Load("UI/UnityUIPrefabs/UIRoot"));
		uiRoot.name = "UIRoot";
		onBackPressed += BackPressed;
	}

	/// <summary>
	/// Builds the manager on first call and returns the same instance afterwards. There is no
	/// locking, so this relies on being called from one thread.
	/// </summary>
	public static UIManager GetInstance()
	{
		if(instance == null)
		{
			 instance = new UIManager();
		}
		return instance;


	}

	// Update is called once per frame
	public virtual void Update () 
	{
		// Walks the frames from the end backwards. If a frame's Update leads to its own removal,
		// the lower indices still to visit are unaffected.
		for(int i=frames.Count-1 ;i>=0; i--)
		{


			// Hides the scene object while a shop window is on top. It is checked once per frame
			// in the loop, and a frame's Update can change CurrentWindow between passes.
			if(CurrentWindow is FrameShopUI && Main.sceneGO != null)
			{
				Main.sceneGO.SetActive(false);
			}
			frames[i].Update();
		}

		// GetKey is true on every frame the key is held. The isBackPressed latch limits this to
		// one call per press: for example, a key held for 10 frames gives one call, and releasing
		// it resets the latch.
		if(Input.GetKey(KeyCode.Escape))
		{
			if(isBackPressed == false)
			{
				Debug.Log("ANDROID BACK PRESSED");
				// This call reaches BackPressed, which sets the latch, together with any other
				// subscribers.
				onBackPressed();

			}
		}
		else
		{
			isBackPressed = false;
		}

		
	}

	public void BackPressed()
	{
		isBackPressed=true;
	}

	public void CloseOptionPopUp()
	{
		isOptionsButtonInsideClick = false;

	}

	public void OpenOptionPopUp()
	{
		Debug.Log("Open OptionPopUp");
		isOptionsButtonInsideClick = true;
	}

	public void MenuPopUp()
	{
		Debug.Log("UIManager: Menu popped up");
		if(onMenuPopUp != null)
			onMenuPopUp();



	}

	public Scene CurrentScene
	{
		get
		{
			return currentScene;
		}

		set
		{
			currentScene = value;
			// Subscribes to the new scene's destruction so its frames are torn down with it.
			// Setting null stores null and subscribes nothing.
			if(currentScene != null)
			{
				currentScene.SceneDestroyed += OnSceneDestroyed;
			}
		}
	}

	private void OnSceneDestroyed()
	{
		Say.p ("OnSceneDestroyed", SayVerbosity.Debugging);
        // Always takes index 0 because RemoveFrame drops that frame from the list, so the loop
        // ends once frames is empty. RemoveFrame runs before Destroy and detaches
        // OnFrameDestroyed, so no reactivation happens for windows torn down here.
        while (frames.Count > 0)
		{
			UIFrame f= frames[0];
			RemoveFrame(f);
			f.Destroy();
		}
		// Unsubscribes before clearing the field, because currentScene is still needed to reach
		// the event.
		currentScene.SceneDestroyed -= OnSceneDestroyed;
		currentScene = null;
	}



	/// <summary>
	/// Sends a command to every handler registered for its type. Command types with no registration
	/// are ignored.
	/// </summary>
	public void Recevier(Command command)
	{

		if(handlers.ContainsKey(command.type))
		{

			// Works on a copy, so a handler may register or deregister during Handle. Changing the
			// list while a foreach runs over it would throw.
			List<ICommandHandler> receivers = new List<ICommandHandler>(handlers[command.type]);
			foreach(ICommandHandler n in receivers)
			{
				n.Handle(command);
			}
		}
	}
	/// <summary>
	/// Creates the list for a command type on first registration. Duplicate registrations are not
	/// filtered.
	/// </summary>
	public void RegisterHandler(ICommandHandler handler, Commands uic)
	{

		if(!handlers.ContainsKey(uic))
		{
			handlers.Add(uic, new List<ICommandHandler>());
		}
		handlers[uic].Add(handler);

	}
	
	/// <summary>
	/// Removes one occurrence of the handler. An unknown type or handler does nothing.
	/// </summary>
	public void DeRegisterHandler(ICommandHandler handler, Commands uic)
	{
		if(handlers.ContainsKey(uic))
		{
			handlers[uic].Remove(handler);
		}

	}

	public static void Kill(UIFrame uiDead)
	{

		uiDead = null;

	}

	/// <summary>
	/// Tells whether a press or hold should count as landing on the UI. Any open window or modal
	/// counts as covering the whole screen. Otherwise the pointer is tested against each NGUIFrame.
	/// With no press or hold it is always false.
	/// </summary>
	public bool OnUI()
	{
		if(InputManager.DownHold())
		{
			if(IsUIFocused)
			{
				return true;
			}
			else
			{
				foreach(UIFrame uif in frames) {
					NGUIFrame nguif = uif as NGUIFrame;
					if(nguif!=null) {
						Vector3 rawpos = InputManager.Position();
						Vector3 frameCoord = new Vector3();
						// Turns the pointer position into fractions of the screen. For example,
						// (540, 960) on a 1080x1920 screen becomes (0.5, 0.5), which is the form
						// passed to ContainsPoint.
						frameCoord.x = rawpos.x / Screen.width;
						frameCoord.y = rawpos.y / Screen.height;
						if(nguif.ContainsPoint(frameCoord))
							return true;
					}
				}
			}
		}
		return false;
	}


	/// <summary>
	/// The top of the window stack, or null when no window or modal is open.
	/// </summary>
	public UIFrame CurrentWindow
	{
		get
		{
			if(windowStack.Count == 0)
			{
				return null;
			}
			return windowStack[windowStack.Count - 1];
		}
	}

	/// <summary>
	/// Returns the first frame in the order they were added whose name matches, or null. Names are
	/// not unique: LoadFrameMapMenu also uses "FrameGameMenuUI".
	/// </summary>
	public UIFrame getFrame(string name)
	{
		foreach(UIFrame uiframe in frames)
		{

			if(uiframe.name == name)
			{
				return uiframe;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Every factory ends here. Windows and modals go on the stack, and every frame is activated,
	/// hooked to OnFrameDestroyed and listed in frames.
	/// </summary>
	private void AddFrame(UIFrame f)
	{

		// handling the workings of a window
		if( f.UIFrameType == UIFrame.Type.WINDOW ||
		    f.UIFrameType == UIFrame.Type.MODAL)
		{
			// Runs before the push, so CurrentWindow still names the previous top. That previous
			// window is the one that gets deactivated, not the new one.
			if(CurrentWindow != null)
			{
				CurrentWindow.Deactivate();
			}
			windowStack.Add(f);
			
		}
		// the newest always gets added to the active frames.
		f.Activate();
		f.Destroyed += OnFrameDestroyed;
		frames.Add(f);
	}
	


	/// <summary>
	/// Always takes index 0, since RemoveFrame removes that entry each pass. Frames that are
	/// neither WINDOW nor MODAL stay open.
	/// </summary>
	public void ClearWindows()
	{
		while (windowStack.Count > 0)
		{
			UIFrame f= windowStack[0];
			RemoveFrame(f);
			f.Destroy();

		}
	}

	/// <summary>
	/// True whenever any window or modal is open. OnUI uses it to treat the whole screen as UI.
	/// </summary>
	public bool IsUIFocused 
	{

		get{

			return (windowStack.Count > 0);
		}
	}

	/// <summary>
	/// Detaches the Destroyed handler first, so a later destroy of this frame does not call back
	/// into the manager. Removing a frame that is not in a list does nothing there.
	/// </summary>
	private void RemoveFrame(UIFrame f)
	{
		f.Destroyed -= OnFrameDestroyed;
		frames.Remove(f);
		windowStack.Remove(f);
	}
	/// <summary>
	/// Handles a frame that destroys itself. After removal, if it was a window, the new top is
	/// reactivated. For example, with a stack of [A, B], destroying B leaves [A] and A.Activate()
	/// runs.
	/// </summary>
	private void OnFrameDestroyed(UIFrame f)
	{


		RemoveFrame(f);
		
		// if it was a window
		if( f.UIFrameType == UIFrame.Type.WINDOW ||
		    f.UIFrameType == UIFrame.Type.MODAL)
		{
			// then make sure to re-active the last window
			// if there's nothing else, this will do nothing due to null check
			if(CurrentWindow != null)
				CurrentWindow.Activate();
		}
	}
	
	/******** FRAME FACTORIES *********/
	
	public void LoadFrameCustomize()
	{

		// Frames built without a prefab, like this one, get the scene's uiRoot as their parent
		// object in Init.
		FrameCharEdit fcc = new FrameCharEdit();
		
		fcc.Init("FrameCustomize", CurrentScene, CurrentScene.uiRoot);
		AddFrame(fcc);


	}


	public void LoadFrameCreate()
	{

		FrameCharCreate  fcc = new FrameCharCreate();

		fcc.Init("FrameCharCreate", CurrentScene, CurrentScene.uiRoot);
		AddFrame(fcc);
	
	}



	public void LoadShop(int storyID)  
	{

		// Stored in the session before the frame is built, and the log line reads it back from
		// there.
		Session.GetInstance().LastShopStoryID = storyID;

		Debug.Log("LoadShop storyID " +storyID + "Session.GetInstance().LastShopStoryID " + Session.GetInstance().LastShopStoryID);
		Debug.Log ("FrameShopUI Calling");
		FrameShopUI fs = new FrameShopUI();
		
		fs.Init("FrameShopUI", CurrentScene, CurrentScene.uiRoot);
		fs.SetShop(storyID);
		AddFrame(fs);


	}

	public void ShowShopPreview(List<ShopItem> items, int selected, RenderTexture bgRT)
	{
		FramePreviewUI fsp = new FramePreviewUI();
		fsp.items = items;
		fsp.selected = selected;
		fsp.bgRT = bgRT;
		fsp.Init ("FrameShopPreviewUI", CurrentScene, CurrentScene.uiRoot);
		AddFrame(fsp);
	}

	public void LoadFrameItemPurchase(ShopItem item)
	{

		// Prefab-backed panels follow one pattern: instantiate from Resources, rename, parent
		// under the scene's uiRoot, set local position and scale, and, for Canvas panels, point
		// the canvas at Camera.main. The frame is then initialised with that object as its root.
		GameObject go = (GameObject) UnityEngine.Object.Instantiate(Resources.Load("UI/UnityUIPrefabs/PanelItemPurchase"));
		
		go.name = "PanelItemPurchase";		
		go.transform.SetParent(CurrentScene.uiRoot.transform);

		go.transform.localPosition = new Vector3(0f, 0f, -10f);
		go.transform.localScale = Vector3.one;
        go.GetComponent<Canvas>().worldCamera = Camera.main;

		FrameItemPurchase fc = new FrameItemPurchase();

		fc.Init("FrameItemPurchase", CurrentScene, go);
        fc.SetDetails(item);
		AddFrame(fc);


	}

	public void LoadMailbox()
	{
		GameObject go = (GameObject) UnityEngine.Object.Instantiate(Resources.Load("UI/UnityUIPrefabs/PanelMailbox"));
		
		go.name = "PanelMailbox";			
        go.GetComponent<Canvas>().worldCamera = Camera.main;
		go.transform.SetParent(CurrentScene.uiRoot.transform);
		go.transform.localPosition = new Vector3(0f, 0f, -1f);
		go.transform.localScale = new Vector3(0.004f, 0.004f, -1f);
		
		FrameMailbox fe = new FrameMailbox();
		
		fe.Init("FrameMailbox", CurrentScene, go);
		AddFrame(fe);
	}

	public void LoadFrameEnergy()
	{
		GameObject go = (GameObject) UnityEngine.Object.Instantiate(Resources.Load("UI/UnityUIPrefabs/PanelEnergy"));
		
		go.name = "PanelEnergy";		
		go.transform.SetParent(CurrentScene.uiRoot.transform);
		go.transform.localPosition = new Vector3(0f, 0f, -1f);
		go.transform.localScale = Vector3.one;
		
		FrameEnergy fe = new FrameEnergy();
		
		fe.Init("FrameEnergy", CurrentScene, go);
		AddFrame(fe);

	}

	public void LoadFrameShopSelection()
	{

		FrameShopSelection fc = new FrameShopSelection();
		
		fc.Init("FrameShopSelection", CurrentScene, CurrentScene.uiRoot);
		AddFrame(fc);
	}

	public void LoadFrameTalentSelection()
	{

		FrameTalentSelection ft = new FrameTalentSelection();
		
		ft.Init("FrameTalentSelection", CurrentScene, CurrentScene.uiRoot);
		AddFrame(ft);
	}

	public void LoadFrameSkillSelection()
	{
		
		FrameSkillSelection fs = new FrameSkillSelection();
		
		fs.Init("FrameSkillSelection", CurrentScene, CurrentScene.uiRoot);
		AddFrame(fs);
	}

	public void LoadFrameCharacter()
	{
		GameObject go = (GameObject) UnityEngine.Object.Instantiate(Resources.Load("UI/UnityUIPrefabs/PanelCharacter"));
		
		go.name = "PanelCharacter";		
		go.transform.SetParent(CurrentScene.uiRoot.transform);
		go.transform.localPosition = new Vector3(0f, 0f,-1f);
		go.transform.localScale = new Vector3(0.004f,0.004f, -1f);
        go.GetComponent<Canvas>().worldCamera = Camera.main;

		FrameCharacter fc = new FrameCharacter();
		
		fc.Init("FrameCharacter", CurrentScene, go);
		AddFrame(fc);
		
		// Opening the character panel also changes the UI camera's depth.
		Main.UICamera.depth = 2;
	}

	public FrameGameMenuUI LoadFrameGameMenu()
	{	
		FrameGameMenuUI fgm = new FrameGameMenuUI();
		fgm.Init("FrameGameMenuUI", CurrentScene, CurrentScene.uiRoot);
		// The reference is kept for outside use. The Destroyed delegate nulls it when the frame
		// goes away.
		frameGameMenu = fgm;
		frameGameMenu.Destroyed += delegate(UIFrame f) {frameGameMenu = null;};
		AddFrame(fgm);


		return fgm;

	}

	public FrameMapMenuUI LoadFrameMapMenu()
	{	
		FrameMapMenuUI fmm = new FrameMapMenuUI();
		// Initialised with the same name as the game menu frame, so getFrame cannot tell the two
		// apart.
		fmm.Init("FrameGameMenuUI", CurrentScene, CurrentScene.uiRoot);
		AddFrame(fmm);
		
		
		return fmm;
	}

	public void LoadFrameLives()
	{
		FrameLivesUI flui = new FrameLivesUI();
		flui.Init("FrameLivesUI", CurrentScene, CurrentScene.uiRoot);
	}

	public void LoadFrameOptions(bool disableBack = false)
	{
		FrameOptionMenu fom = new FrameOptionMenu();
		fom.Init("FrameOptionMenu", CurrentScene, CurrentScene.uiRoot);

        if (disableBack)
        {
            fom.DisableBack();
        }


		AddFrame(fom);
		


		
		
	}

	public void LoadFrameSync()
	{
		FrameSyncUI fso = new FrameSyncUI();
		fso.Init("FrameSyncUI", CurrentScene, CurrentScene.uiRoot);
		AddFrame(fso);
	}

	public void LoadFrameReward()
	{
		GameObject go = (GameObject) UnityEngine.Object.Instantiate(Resources.Load("UI/UnityUIPrefabs/PanelReward"));
        go.GetComponent<Canvas>().worldCamera = Camera.main;
		
		go.name = "PanelReward";	
		go.transform.SetParent(CurrentScene.uiRoot.transform);
		go.transform.localPosition = new Vector3(0f, 0f, 1f);	
		go.transform.localScale = new Vector3(0.004f,0.004f, -1f);
		
		FrameReward fr = new FrameReward();
		
		fr.Init("FrameReward", CurrentScene, go);
		AddFrame(fr);
		
	}

	public void LoadFramePVPRankUp()
	{


		GameObject go = (GameObject) UnityEngine.Object.Instantiate(Resources.Load("UI/UnityUIPrefabs/PVP/PanelPVPRankUp"));
		
		go.name = "PanelRankUp";	

		go.transform.SetParent(CurrentScene.uiRoot.transform);
		go.transform.localPosition = new Vector3(0f, 0f, 1f);	
		go.transform.localScale = new Vector3(0.004f,0.004f, -1f);
        go.GetComponent<Canvas>().worldCamera = Camera.main;

		FramePVPRankUp fv = new FramePVPRankUp();
		fv.Init("FramePVPRankUp", CurrentScene, go);
		AddFrame(fv);

	}


	public void LoadFrameUpgrade()
	{
		GameObject go = (GameObject) UnityEngine.Object.Instantiate(Resources.Load("UI/UnityUIPrefabs/PanelShopUpgradePackages"));
		
		go.name = "PanelUpgrade";		
		go.transform.SetParent(CurrentScene.uiRoot.transform);
		go.transform.localPosition = new Vector3(0f, 0f, 1f);
		go.transform.localScale = new Vector3(0.004f,0.004f, -1f);
		
		FrameUpgrade fu = new FrameUpgrade();

		fu.Init("FrameUpgrade", CurrentScene, go);
		AddFrame (fu);

	}

	public FrameAQW LoadFrameAQW()
	{
		FrameAQW aqw = new FrameAQW();		
		aqw.Init("PanelAQW", CurrentScene, currentScene.uiRoot);		
		AddFrame (aqw);

		return aqw;
	}

	public void LoadFrameOption()
	{
        FrameOption fo = new FrameOption();
        fo.Init("FrameOption", CurrentScene, CurrentScene.uiRoot);
        AddFrame(fo);

    }

    public void LoadFrameOptionRestore()
	{
		FrameOptionRestore fo = new FrameOptionRestore();
		fo.Init("FrameOptionRestore", CurrentScene, CurrentScene.uiRoot);
		AddFrame(fo);
	}

	public void LoadFrameFrameOptionFB()
	{
        FrameOptionFB fo = new FrameOptionFB();
        fo.Init("FrameOptionFB", CurrentScene, CurrentScene.uiRoot);
        AddFrame(fo);

    }

	public FrameGameMenuPopup LoadFrameGameMenuPopup()
	{

		FrameGameMenuPopup fbs = new FrameGameMenuPopup();
		
		// Passes a null root object to Init, unlike the other factories.
		fbs.Init("FrameGameMenuPopup", CurrentScene, null);
		AddFrame(fbs);

		return fbs;

	}



	public void LoadFramePVP()
	{
		GameObject go = (GameObject) UnityEngine.Object.Instantiate(Resources.Load("UI/UnityUIPrefabs/PVP/PanelPVP"));
		
		go.name = "PanelPVP";		
		go.transform.SetParent(CurrentScene.uiRoot.transform);
		go.transform.localPosition = new Vector3(0f, 0f, 1f);
		go.transform.localScale = new Vector3(1f,1f,1f);
        go.GetComponent<Canvas>().worldCamera = Camera.main;
		// Sets a global flag that the PvP panel is open. Nothing in this file sets it back.
		Main.isPanelPVPOpened = true;

		FramePVP fp = new FramePVP();
		fp.Init("PannelPVP", CurrentScene, go);
		AddFrame(fp);
		
	}

	public void LoadFrameBoss()
	{
		GameObject go = (GameObject) UnityEngine.Object.Instantiate(Resources.Load("UI/UnityUIPrefabs/PanelBoss"));
		
		go.name = "PanelBoss";		
		go.transform.SetParent(CurrentScene.uiRoot.transform);
		go.transform.localPosition = new Vector3(0f, 0f, 1f);
		go.transform.localScale = new Vector3(1f,1f,1f);
		
		FrameBoss fb = new FrameBoss();
		fb.Init("FrameBoss", CurrentScene, go);
		AddFrame(fb);
		
	}


	/// <summary>
	/// Clears the session's current battle before anything else, so the early return still leaves
	/// it cleared.
	/// </summary>
	public void LoadFrameQuest(MapLocation location)
	{
        Session sesh = Session.GetInstance();
        sesh.currentBattle = null;

        // The quest comes from the session's current map location, not from the location argument.
        // The argument is only handed to the frame's detail setter.
        Quest quest = sesh.currentMapLocation.quest;

        if (quest == null)
        {
            return;
        }

		GameObject go = null;


        // Locked nodes use the tickets prefab with a FrameLockedQuest. Both branches name the
        // object "PanelQuest" and the frame "FrameQuest".
        if (quest.lockedNode)
		{
			go = (GameObject) UnityEngine.Object.Instantiate(Resources.Load("UI/UnityUIPrefabs/PanelQuestTickets"));
            go.GetComponent<Canvas>().worldCamera = Camera.main;
			
			go.name = "PanelQuest";		
			go.transform.SetParent(CurrentScene.uiRoot.transform);
			go.transform.localPosition = new Vector3(0f, 0f, 1f);
			go.transform.localScale = new Vector3(0.004f,0.004f, -1f);
			
            FrameLockedQuest fq = new FrameLockedQuest();
			fq.Init("FrameQuest", currentScene, go);

            fq.SetLockedNodeDetails(location);
			AddFrame(fq);

		}
		else
		{
			go = (GameObject) UnityEngine.Object.Instantiate(Resources.Load("UI/UnityUIPrefabs/PanelQuest"));
            go.GetComponent<Canvas>().worldCamera = Camera.main;

			go.name = "PanelQuest";		
			go.transform.SetParent(CurrentScene.uiRoot.transform);
			go.transform.localPosition = new Vector3(0f, 0f, 1f);
			go.transform.localScale = new Vector3(0.004f,0.004f, -1f);
			
			FrameQuest fq = new FrameQuest();
			fq.Init("FrameQuest", CurrentScene, go);
			fq.SetQuestDetails(location);
			AddFrame(fq);
		}
		
		
	}

	public FrameLevelUp LoadFrameLevelUp()
	{
		GameObject go = (GameObject) UnityEngine.Object.Instantiate(Resources.Load("UI/UnityUIPrefabs/PanelLevelUp"));
		
		go.name = "PanelLevelUp";		
		go.transform.SetParent(CurrentScene.uiRoot.transform);
		go.transform.localPosition = new Vector3(0f, 0f, -2f);
		go.transform.localScale = Vector3.one;
		
		FrameLevelUp ftl = new FrameLevelUp();
		
		ftl.Init("FrameLevelUp", CurrentScene, go);
		AddFrame(ftl);
		return ftl;
	}

	public void LoadFrameDefeat(int gold)
	{
		GameObject go = (GameObject) UnityEngine.Object.Instantiate(Resources.Load("UI/UnityUIPrefabs/PanelDefeat"));
		
		go.name = "PanelDefeat";		
		go.transform.SetParent(CurrentScene.uiRoot.transform);
		go.transform.localPosition = new Vector3(0f, 0f, -1f);
		go.transform.localScale = Vector3.one;
		
		FrameDefeat fr = new FrameDefeat();
		
		fr.Init("FrameDefeat", CurrentScene, go);
        fr.SetBattleOutcome(gold);
		AddFrame(fr);


	}

	public void LoadFrameVictory(int gold)
	{
        Debug.Log("instantiating PanelQuestVictory");

        GameObject go = (GameObject) UnityEngine.Object.Instantiate(Resources.Load("UI/UnityUIPrefabs/PanelQuestVictory"));
        go.GetComponent<Canvas>().worldCamera = Camera.main;
		
		go.name = "PanelVictory";		
		go.transform.SetParent(CurrentScene.uiRoot.transform);
		go.transform.localPosition = new Vector3(0f, 0f, 0f);
		go.transform.localScale = Vector3.one;
		
		FrameVictory fr = new FrameVictory();

		fr.Init("FrameVictory", CurrentScene, go);
        fr.SetBattleOutcome(gold);
		AddFrame(fr);
	}



	public void LoadFramePVPVictory(int trophies)
	{
        Debug.Log("LoadFramePVPVictory executing, trophies" + trophies);

        GameObject go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/UnityUIPrefabs/PVP/PanelPVPVictory"));

        go.name = "PanelVictory";
        go.transform.SetParent(CurrentScene.uiRoot.transform);
        go.transform.localPosition = new Vector3(0f, 0f, -1f);
        go.transform.localScale = Vector3.one;
        go.GetComponent<Canvas>().worldCamera = Camera.main;

        FramePVPVictory fv = new FramePVPVictory();
        fv.Init("FrameVictory", CurrentScene, go);
        Debug.Log ("SetBattleOutcome calling trophies" + trophies);
        fv.SetBattleOutcome(trophies);
        AddFrame(fv);
    }

	public void LoadFramePVPDefeat()
	{
        GameObject go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/UnityUIPrefabs/PanelDefeat"));

        go.name = "PanelDefeat";
        go.transform.SetParent(CurrentScene.uiRoot.transform);
        go.transform.localPosition = new Vector3(0f, 0f, -1f);
        go.transform.localScale = Vector3.one;

        FrameDefeat fr = new FrameDefeat();

        fr.Init("FrameDefeat", CurrentScene, go);
        fr.SetPVPDefeat();
        AddFrame(fr);


    }

	public void LoadFramePhoto()
	{
		GameObject go = (GameObject) UnityEngine.Object.Instantiate(Resources.Load("UI/UnityUIPrefabs/PanelPhotoOp"));
		
		go.name = "PanelPhotoOp";		
		go.GetComponent<Canvas>().worldCamera = Camera.main;
		go.transform.SetParent(CurrentScene.uiRoot.transform);
		go.transform.localPosition = new Vector3(0f, 0f, -1f);
		go.transform.localScale = Vector3.one;
		
		FramePhotoOp fv = new FramePhotoOp();
		
		fv.Init("FramePhotoOp", CurrentScene, go);
		AddFrame(fv);
	}

	/// <summary>
	/// Reuses one notification frame and builds it on first use. Later calls only change the text
	/// shown.
	/// </summary>
	public void Notify(string text)
	{
		if(frameNotify == null)
		{
			LoadFrameNotify();
		}
		frameNotify.ShowText(text);
	}

	private void LoadFrameNotify()
	{
        Debug.Log("loading notification");

		GameObject go = (GameObject) UnityEngine.Object.Instantiate(Resources.Load("UI/UnityUIPrefabs/PanelNotification"));
		
		go.name = "PanelNotification";		
		go.transform.SetParent(CurrentScene.uiRoot.transform);
		go.transform.localPosition = new Vector3(0f, 0f, -2f);
		go.transform.localScale = Vector3.one;

		frameNotify = new FrameNotify();
		frameNotify.Init("FrameNotify", CurrentScene, go);
		// Clearing the field on destroy keeps Notify from using a destroyed frame.
		frameNotify.Destroyed += delegate(UIFrame f) {frameNotify = null;};
		AddFrame(frameNotify);
	}

	public FrameConfirmation LoadFrameConfirmation()
	{
		GameObject go = (GameObject) UnityEngine.Object.Instantiate(Resources.Load("UI/UnityUIPrefabs/PanelConfirmation"));
		
		go.name = "PanelConfirmation";		
		go.transform.SetParent(CurrentScene.uiRoot.transform);
		go.transform.localPosition = new Vector3(0f, 0f, -4f);
		go.transform.localScale = Vector3.one;
		
		FrameConfirmation fc = new FrameConfirmation();
		
		fc.Init("PanelConfirmation", CurrentScene, go);
		AddFrame(fc);

		return fc;
	}

	public FrameHelper LoadFrameHelper()
	{
		GameObject go = (GameObject) UnityEngine.Object.Instantiate(Resources.Load("UI/UnityUIPrefabs/PanelHelper"));
		
		go.name = "PanelHelper";		
		go.transform.SetParent(CurrentScene.uiRoot.transform);
		go.transform.localPosition = new Vector3(0f, 0f, -4f);
		go.transform.localScale = Vector3.one;
        go.GetComponent<Canvas>().worldCamera = Camera.main;
		
		FrameHelper fc = new FrameHelper();
		
		fc.Init("FrameHelper", CurrentScene, go);
		AddFrame(fc);

		return fc;
	}

	public FrameHelperBattle LoadFrameHelperBattle()
	{
		GameObject go = (GameObject) UnityEngine.Object.Instantiate(Resources.Load("UI/UnityUIPrefabs/PanelHelperBattle"));
		
		go.name = "PanelHelperBattle";		
		go.transform.SetParent(CurrentScene.uiRoot.transform);
		go.transform.localPosition = new Vector3(0f, 0f, -4f);
		go.transform.localScale = Vector3.one;
		
		FrameHelperBattle fc = new FrameHelperBattle();
		
		fc.Init("FrameHelperBattle", CurrentScene, go);
		AddFrame(fc);

		return fc;
	}

	/// <summary>
	/// Always builds a FrameGoldPurchase, whatever the identifier.
	/// </summary>
	public FrameStore LoadFrameGoldPurchase(string productIdentifier)
	{

		FrameStore fbs = new FrameGoldPurchase();
		
		fbs.Init("FrameStore", CurrentScene, CurrentScene.uiRoot);
		AddFrame(fbs);

		return fbs;

	}

	public FrameStore LoadFrameStore(string productIdentifier)
	{

		Debug.Log("LoadFrameStore productIdentifier " + productIdentifier); 
		FrameStore fbs;

        // Checked in order, and the first match wins. "GOLDBOOST" contains GOLD but matches here
        // first, so it gets FrameStoreFounder. "GOLD100" falls to the second branch.
        if(productIdentifier == "FOUNDER" ||
		   productIdentifier == "GOLDBOOST" || 
		   productIdentifier == "DRAGONSHOARD" || 
		   productIdentifier == "INTRODRAGONSLAYERPACKAGE" ||
		   productIdentifier == "DRAGONSLAYERPACKAGE" ||
		   productIdentifier == "FOUNDER"			)
		{
			fbs = new FrameStoreFounder();
		}
		else if(productIdentifier.IndexOf("GOLD") != -1 || productIdentifier == "DRAGONSHORDE")
		{
			fbs = new FrameGoldPurchase();
		}
		else if(productIdentifier == "ENERGYREFILL")
		{
			fbs = new FrameStoreGeneric();
		}
		else
		{
			fbs = new FrameStoreGeneric();
		}
		
		fbs.Init("FrameStore", CurrentScene, CurrentScene.uiRoot);
		AddFrame(fbs);
		return fbs;
	}

	public FrameStorePurchased LoadFramePurchase()
	{
		// While a purchased frame is held, no second one is created and callers get null. Nothing
		// in this file clears purchasedFrame.
		if(purchasedFrame!= null)
		{
			return null;
		}
		GameObject go = (GameObject) UnityEngine.Object.Instantiate(Resources.Load("UI/UnityUIPrefabs/PanelStorePurchased"));
		
		go.name = "PanelStorePurchased";		
		go.transform.SetParent(CurrentScene.uiRoot.transform);
		go.transform.localPosition = new Vector3(0f, 0f, -2f);	
		go.transform.localScale = new Vector3(0.004f,0.004f, -2f);
        go.GetComponent<Canvas>().worldCamera = Camera.main;

        FrameStorePurchased fsp = new FrameStorePurchased();
		// Stored before Init, so the guard above sees it from this point on.
		purchasedFrame = fsp;
		fsp.Init("FrameStorePurchased", CurrentScene, go);
		AddFrame(fsp);
		return fsp;
	}

	public void LoadFrameIsUpgraded()
	{

		FrameIsUpgraded fc = new FrameIsUpgraded();
		
		fc.Init("FrameIsUpgraded", CurrentScene, CurrentScene.uiRoot);
		AddFrame(fc);
	}

   
    /// <summary>
    /// Checks run in order, and the first failure decides the result. No connection shows a
    /// message. No Facebook login opens the prerequisite frame. No PvP server login shows an error.
    /// A missing PvP name opens the naming frame. Only when every check passes is the leaderboard
    /// opened.
    /// </summary>
    public void ShowLeaderboard()
	{
        DataManager dm = DataManager.GetInstance();
        if (!dm.IsConnected())
        {
            Debug.Log("NOT online");
            Helper.ShowText("No Internet!", "You need to be connected to the internet to use this feature.");
        }
		else if(!Facebook.Unity.FB.IsLoggedIn)
		{
			LoadFramePVPPreReq();
		}
		else if(!dm.IsLoggedIn())
		{
			Helper.ShowText("Error", "PvP server could not be reached at this time. Please try again later.");
		}	
		else if(!dm.HasPVPName())
		{	
			LoadFramePVPName();
		}
		else
		{
			LoadFrameLeaderboard();
		}
	}

	
	public void LoadFramePVPPreReq()
	{   
	    // The PvP frames below share this guard, so they do nothing while a modal is on top or the
	    // same frame type already is.
	    if (!IsFrameAllowed<FramePVPPreReq>())
	    {
	        return;
	    }
			
		GameObject go = (GameObject) UnityEngine.Object.Instantiate(Resources.Load("UI/UnityUIPrefabs/PVP/PanelPVPPreReq"));
		
		go.name = "PanelPVPPreReq";		
		go.transform.SetParent(CurrentScene.uiRoot.transform);
		go.transform.localPosition = new Vector3(0f, 0f, -2f);
		go.transform.localScale = Vector3.one;
		
		FramePVPPreReq fv = new FramePVPPreReq();
		fv.Init("FramePVPPreReq", CurrentScene, go);
		AddFrame(fv);

	}

	public void LoadFramePVPName()
	{   
	    if (!IsFrameAllowed<FramePVPName>())
	    {
	        return;
	    }
		
	    GameObject go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/UnityUIPrefabs/PVP/PanelPVPName"));

        go.name = "PanelPVPName";
        go.transform.SetParent(CurrentScene.uiRoot.transform);
        go.transform.localPosition = new Vector3(0f, 0f, 0f);
        go.transform.localScale = Vector3.one;
        go.GetComponent<Canvas>().worldCamera = Camera.main;

        FramePVPName fv = new FramePVPName();
        fv.Init("FramePVPName", CurrentScene, go);
        AddFrame(fv);

    }
	
	public void LoadFramePVPRanks()
	{
	    if (!IsFrameAllowed<FramePVPRanks>())
	    {
	        return;
	    }
		
		GameObject go = (GameObject) UnityEngine.Object.Instantiate(Resources.Load("UI/UnityUIPrefabs/PVP/PanelPVPRanks"));
		
		go.name = "PanelPVPRanks";		
		go.transform.SetParent(CurrentScene.uiRoot.transform);
		go.transform.localPosition = new Vector3(0f, 0f, -1f);
		go.transform.localScale = Vector3.one;
		
		FramePVPRanks fv = new FramePVPRanks();
		
		fv.Init("FramePVPRanks", CurrentScene, go);
		AddFrame(fv);
	}

	
	public void LoadFrameLeaderboard()
    {
        if (!IsFrameAllowed<FramePVPLeaderboard>())
        {
            return;
        }

        // Runs after the guard and before building, so the leaderboard becomes the only window on
        // the stack.
        ClearWindows();

        Debug.Log ("Instantiate PanelLeaderboard");

        GameObject go = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("UI/UnityUIPrefabs/PVP/PanelLeaderboard"));

        go.GetComponent<Canvas>().worldCamera = Camera.main;

        go.name = "PanelLeaderboard";
        go.transform.SetParent(CurrentScene.uiRoot.transform);
        go.transform.localPosition = new Vector3(0f, 0f, -1f);
        go.transform.localScale = Vector3.one;

        FramePVPLeaderboard fv = new FramePVPLeaderboard();
        fv.Init("FramePVPLeaderboard", CurrentScene, go);
        AddFrame(fv);

    }

	public FramePVPInsult LoadFramePVPInsult(Texture fbTex)
	{
		FramePVPInsult fpi = new FramePVPInsult();
		fpi.fbTex = fbTex;
		fpi.Init ("FrameInsult", CurrentScene, CurrentScene.uiRoot);
		AddFrame(fpi);
		return fpi;
	}

	/// <summary>
	/// Looks only at the top window. For example, with a stack of [FramePVPName, X] where X is not
	/// modal, another FramePVPName is still allowed. With no window open, it always allows.
	/// </summary>
	private bool IsFrameAllowed<TClass>()
    {
        //pvp frames are not allowed if the current window is modal or is already a TClass
        if (CurrentWindow != null)
        {
            if (CurrentWindow.UIFrameType == UIFrame.Type.MODAL || CurrentWindow is TClass)
            {
                return false;
            }   
        }

        return true;
    }

 	/// <summary>
 	/// Forwards the flag to subscribers of toggleAvatar. With none subscribed, nothing happens.
 	/// </summary>
 	public static void ToggleAvatar (bool b) {
        if (toggleAvatar != null)
        {
            toggleAvatar(b);
        }
	}

}
