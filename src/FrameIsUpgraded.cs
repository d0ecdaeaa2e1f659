/*
 * Shows the store panel for an upgraded player. Init hides the map banner and both gameplay menus,
 * instantiates the panel prefab under the given parent and wires the close, review and link
 * buttons. It then draws the link section and loads a re-dressed copy of the player avatar.
 * Closing re-shows the hidden menus and makes their buttons interactable again before tweening
 * out. Destroy detaches the avatar load callback before tearing everything down.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using DBEntities;


public class FrameIsUpgraded:TweenUIFrame,ICommandHandler,IUI
{
	GameObject go;
	GameObject AQW,AQWLinked;
	Button btnClose,btnReview, btnLink;
	Text lblNPC,lblLink;
	DataManager db;
	CustomizableAvatar myAvatar;
    GameObject gamePlayMenuButtons;
    GameObject gamePlayPVPButtons;
    GameObject uiRoot;
    GameObject scene;
    GameObject gameBanner;
    GameObject btnChar, btnEnergy, btnStore, btnOption, btnPVP;

    
	public override void Init (string name, ICommandHandler parent, GameObject parentGO)
	{
        
        uiRoot = GameObject.Find("UIRoot");
        scene = GameObject.Find("scene");
        // These three panels stay hidden until onCloseClick turns them back on, so every other way
        // of leaving the frame leaves them hidden.
        gameBanner = scene.transform.Find("PanelMapBanner").gameObject;
        gameBanner.SetActive(false);
        gamePlayMenuButtons = uiRoot.transform.Find("PanelGameMenu").gameObject;
        gamePlayMenuButtons.SetActive(false);
        gamePlayPVPButtons = uiRoot.transform.Find("PanelMapMenu").gameObject;
        gamePlayPVPButtons.SetActive(false);


	db = DataManager.GetInstance();
        // The prefab is scaled down and pushed to z -2, and its Canvas is bound to the main camera
        // at plane distance 1 so it renders in front of the scene.
        go = (GameObject)GameObject.Instantiate(Resources.Load("UI/UnityUIPrefabs/Store/PanelStoreIsUpgraded"));
		go.transform.SetParent(parentGO.transform);
		go.transform.localScale = new Vector3(0.004f,0.004f,-2);
		go.transform.localPosition = new Vector3(0,0,-2);
		go.name = "FrameIsUpgraded";
		go.GetComponent<Canvas>().worldCamera = Camera.main;
		go.GetComponent<Canvas>().planeDistance = 1;

		// Child lookups below use go directly, so they do not depend on what the base class does
		// with it.
		base.Init(name,parent,go);

		lblNPC = go.transform.Find("Anchor/NPC/LabelNPCName").GetComponent<Text>();
		lblNPC.gameObject.SetActive(false);
		btnClose = go.transform.Find("TopRight/btnClose").GetComponent<Button>();
		btnReview = go.transform.Find("Anchor/btnReview/ButtonContinue").GetComponent<Button>();
		btnLink = go.transform.Find("Anchor/AQW/btnLink").GetComponent<Button>();
		btnClose.onClick.AddListener(()=>{
			onCloseClick(btnClose.gameObject);
		});

		btnReview.onClick.AddListener(()=>{
			onReviewClick(btnReview.gameObject);
		});

		btnLink.onClick.AddListener(()=>{
			onLinkClick(btnLink.gameObject);
		});
	
		AQW = go.transform.Find("Anchor/AQW").gameObject;
		AQWLinked =  go.transform.Find("Anchor/AQWLinked").gameObject;
		lblLink = go.transform.Find("Anchor/AQWLinked/Label").GetComponent<Text>();
		// drawAQW needs AQW, AQWLinked and lblLink, so it must run after the three lookups above.
		drawAQW();

		LoadAvatar();
	}

    


	/// <summary>
	/// Picks one of three states. A stored AQWUsername shows the linked label with that name.
	/// Otherwise a FOUNDER purchase shows the link button, and anything else shows the linked label
	/// with a prompt to restore purchases.
	/// </summary>
	public void drawAQW()
	{
			if(db.getTempData("AQWUsername") != null)
		{
			AQWLinked.SetActive(true);
			AQW.SetActive(false);
			lblLink.text = "AQW Reward Linked to:"+System.Environment.NewLine+db.getTempData("AQWUsername");
		}
		else
		{
			Debug.Log("No link found for transctions.");
			if(DataManager.GetInstance().IsProductPurchased("FOUNDER"))
			{
				Debug.Log("FOUND FOUNDER UPGRADE... :");
				AQW.SetActive(true);
				AQWLinked.SetActive(false);
			}
			else
			{
				AQWLinked.SetActive(true);
				AQW.SetActive(false);
				Debug.Log("Should be here if you haven't synced yet.");
				lblLink.text="Restore Purchases from\nthe Options Menu to unlock this.";
			}
		}
	}


	protected void onLinkClick(GameObject go)
	{
		FrameAQW frame = UIManager.GetInstance().LoadFrameAQW();
		// Hooks drawAQW to the AQW frame's refresh callback, so this panel redraws once the link
		// is made.
		frame.refreshCallback += drawAQW;
	}

	protected override void OnTweenComplete ()
	{
		base.OnTweenComplete ();

	}
	/// <summary>
	/// Closes this frame and opens the purchase frame. The click flags are checked in order and the
	/// first one equal to 1 picks the log line. When none is set, it logs FOUNDER.
	/// </summary>
	protected void onReviewClick(GameObject go)
	{
		TweenToClose();
		FrameStorePurchased storePurchased = UIManager.GetInstance().LoadFramePurchase();

		if(Main.introPackageBtnClicked == 1){
			Debug.Log("introPackageBtnClicked");
		}
		else if(Main.twoXGoldBtnClicked == 1){
			Debug.Log("twoXGoldBtnClicked");
		} 
		else if(Main.skeletonKeyBtnClicked == 1){
			Debug.Log("skeletonKeyBtnClicked");
		}
		else if(Main.unlimitedEnergyBtnClicked == 1){
			Debug.Log("unlimitedEnergyBtnClicked");
		}
		else{
			Debug.Log("FOUNDER");
		}
	}
	/// <summary>
	/// Undoes the hiding done in Init, then re-enables the menu buttons before tweening out.
	/// </summary>
	protected void onCloseClick(GameObject go)
	{
        gamePlayMenuButtons.SetActive(true);
        gamePlayPVPButtons.SetActive(true);
        gameBanner.SetActive(true);

        EnableTouch();
        TweenToClose ();
	}

    /// <summary>
    /// Each button is found again by path on every call, so renaming any of these children breaks
    /// the lookup.
    /// </summary>
    void EnableTouch()
    {
        btnPVP = uiRoot.transform.Find("PanelMapMenu/ButtonPVP").gameObject;
        btnPVP.GetComponent<Button>().interactable = true;

        btnChar = uiRoot.transform.Find("PanelGameMenu/ButtonCharacter").gameObject;
        btnChar.GetComponent<Button>().interactable = true;
        
        btnEnergy = uiRoot.transform.Find("PanelGameMenu/ButtonEnergy").gameObject;
        btnEnergy.GetComponent<Button>().interactable = true;
        
        btnOption = uiRoot.transform.Find("PanelGameMenu/ButtonOption").gameObject;
        btnOption.GetComponent<Button>().interactable = true;
        
        btnStore = uiRoot.transform.Find("PanelGameMenu/ButtonShop").gameObject;
        btnStore.GetComponent<Button>().interactable = true;
       

    }

	protected void LoadAvatar()
	{
		// Works on a Clone of the player data, then sets hair to 0 and each equipment slot to a
		// fixed ID before the Entity is built.
		EntityData data = ((EntityData)db.PlayerData).Clone();
		data.Hair = 0;
		data.Armor = 318;
		data.Helm = 319;
		data.Weapon = 320;
		data.Back = 321;

		Entity entity = new Entity(data);
		entity.LoadAvatar();
		myAvatar = entity.myAvatar;
		// The CustomUI layer and the NPC anchor parent place the avatar inside this panel instead
		// of the game scene.
		myAvatar.gameObject.layer = LayerMask.NameToLayer("CustomUI");
		myAvatar.transform.SetParent(wrapper.transform.Find("Anchor/NPC"));
		myAvatar.transform.localScale = Vector3.one;
		myAvatar.transform.localPosition = Vector3.one;
		// Positioning waits for OnLoadComplete, because the avatar's renderer and skeleton are
		// used only there.
		myAvatar.OnLoadComplete += OnLoadComplete;
	
	}
	
	private void OnLoadComplete(Avatar avt)
	{
		//Quad
		GameObject quad = wrapper.transform.Find("Anchor/NPC/Quad").gameObject;
		quad.transform.localPosition = new Vector3(-550,-1250,1);
		//Player
		
			avt.GetComponent<Renderer>().sharedMaterial.renderQueue = 3000;
			avt.transform.localPosition = new Vector3(-470,-1045,0);
			avt.transform.localScale = new Vector3(3,3,3);
		avt.skeleton.state.SetAnimation("node-default2",true);
	}


	public override void Destroy ()
	{
		// Unsubscribes first, so the callback cannot run against an avatar that is being
		// destroyed.
		myAvatar.OnLoadComplete -= OnLoadComplete;
		myAvatar.Destroy();
		base.Destroy ();
	}
}
