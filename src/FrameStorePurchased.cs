/*
 * Shows a confirmation popup after a store purchase. Init hides the map banner, caches the popup's
 * labels, continue button and speech bubble, and registers a victory sound. SetProduct then loads
 * an NPC avatar and fills in the text based on the product's ID. SetProduct must be called after
 * Init, because SetState writes to the labels Init found. Clicking continue calls close, which
 * shows the banner again, clears UIManager's reference to this frame and runs Destroy; Destroy
 * detaches and destroys the avatar and resets the static isActiveState flag.
 */
using UnityEngine;
using System;
using System.Collections;
using UnityEngine.UI;
using Hashtable = System.Collections.Hashtable;
using DBEntities;
public class FrameStorePurchased : UIFrame, INotify  {
	private SydeTia.IProduct product;
	private int state;
	private Text lblDesc;
	private Text lblNPC;
	private Text lblContinue;
	private Button btnContinue;
	private Button btnEnergyRefill;
	private Button btnGoldBoost;
	private Button btnSkeletonKey;
	private GameObject bubble;
	private GameObject go;
	/// <summary>
	/// Static, so one value is shared by every instance. SetProduct sets it to true and Destroy
	/// sets it to false, so other code can tell whether a purchase popup is open.
	/// </summary>
	public static bool isActiveState = false;
	private DataManager db;
	private Assets assets;
	private AudioMan audioman;
	private CustomizableAvatar myAvatar;
	private GameObject gamePlayMenuButtons;
	private GameObject gamePlayPVPButtons;
	private GameObject uiRoot;
	private bool isGameMenuBtnEnabled;
	private GameObject gameBanner;
	private GameObject scene;
	private GameObject checkGameMenuStatus;
	private GameObject btnChar;
	private GameObject btnEnergy;
	private GameObject btnStore;
	private GameObject btnOption;
	private GameObject btnPVP;


	//Flags for state of purchases
	public bool isIntroPackagePurchased;
	public bool isSkeletonKeyPurchased;
	public bool isUnlimitedEnergyPurchased;
	public bool isShowAllPurchased;
	public bool isTwoXGoldPurchased;
	public int stateOfCaseOne;
	public int stateOfCaseTwo;
	public int stateOfCaseThree;

	public int introPackagePurchaseSuccess;
	public int twoXGoldPurchaseSuccess;
	public int skeletonKeyPurchaseSuccess;
	public int unlimitedEnergyPurchaseSuccess;

	/// <summary>
	/// SetState sets this to 1 for bundle-type products (founder, gold boost, skeleton key,
	/// unlimited energy, dragonslayer); nothing in this class sets it back to 0.
	/// </summary>
	public int showAllPurchasedPackages = 0;
	public int showAllPurchasedPackagesEnd = 0;
	/// <summary>
	/// SetState sets this to 1 only for the energy refill product.
	/// </summary>
	public int energyRefillPurchased;

	/// <summary>
	/// Singletons are cached here because Init's sound registration, LoadAvatar and Destroy all use
	/// them.
	/// </summary>
	public FrameStorePurchased () {
		db = DataManager.GetInstance ();
		assets = Assets.GetInstance ();
		audioman = AudioMan.GetInstance ();
	}
	public override void Init (string name, ICommandHandler parent, GameObject wrapper) {
		Debug.Log(name+"_"+wrapper.name);
		base.Init(name, parent, wrapper);

		//BANNER TO BE DISABLED
		scene = GameObject.Find ("scene");
		if (scene != null) {
			gameBanner = scene.transform.Find ("PanelMapBanner").gameObject;
			if (gameBanner != null) {
				gameBanner.SetActive (false);
			}
		}

		uiRoot = GameObject.Find("UIRoot");
		// This is used only in EnableTouch, as a check that the map menu exists before looking up
		// the individual menu buttons.
		checkGameMenuStatus = GameObject.Find ("UIRoot/PanelMapMenu");
		if (uiRoot != null) {
			gamePlayMenuButtons = uiRoot.transform.Find ("PanelGameMenu").gameObject;

			// The map menu panel is cached only when the game board is off, because EnableTouch
			// only reactivates it in that case.
			if (Main.isGameBoardEnabled == false) {
				gamePlayPVPButtons = uiRoot.transform.Find ("PanelMapMenu").gameObject;
			}
		}

		// Each child is found once to test that it exists and again to fetch it; a child that is
		// missing leaves its field null.
		Transform testTransform = wrapper.transform.Find ("Anchor/NPC/LabelNPCName");
		if (testTransform != null) {
			lblNPC = wrapper.transform.Find("Anchor/NPC/LabelNPCName").GetComponent<Text>();
			lblNPC.gameObject.SetActive (false);

		}

		testTransform = null;
		testTransform = wrapper.transform.Find ("Anchor/Quest/Bubble/LabelDesc");
		if (testTransform != null) {
			lblDesc = wrapper.transform.Find("Anchor/Quest/Bubble/LabelDesc").GetComponent<Text>();

		}

		testTransform = null;
		testTransform = wrapper.transform.Find ("Anchor/Quest/ButtonContinue");
		Debug.Log ("buttonContinue Found?" + testTransform.ToString ());
		if (testTransform != null) 
		{
			Debug.Log("Continue Found.");
			btnContinue = wrapper.transform.Find("Anchor/Quest/ButtonContinue").GetComponent<Button>();
			Debug.Log("ButtonContinue" + btnContinue.ToString());
			if (btnContinue != null) {
				// Clicks are routed through UIEventListener to onContinueClick.
				UIEventListener.Get(btnContinue.gameObject).onClick += onContinueClick;
			}
			lblContinue = wrapper.transform.Find("Anchor/Quest/ButtonContinue/Label").GetComponent<Text>();
		}	
		
		testTransform = null;
		testTransform = wrapper.transform.Find ("Anchor/Quest/Bubble");
		if (testTransform != null) {
			bubble = wrapper.transform.Find("Anchor/Quest/Bubble").gameObject;
		}

		// Registers the clip under the name that SetState stops and replays, so it must run before
		// SetProduct.
		audioman.addTrack(new AudioTrack("stinger-victory", Resources.Load("Global/Audio/Clips/stinger-victory") as AudioClip, TrackType.SFX, 1f));
	}


	/// <summary>
	/// The product is stored before LoadAvatar and SetState, because SetState reads its ID.
	/// </summary>
	public void SetProduct(SydeTia.IProduct product) {
		Debug.Log (product.GetTitle ());
		isActiveState = true;
		this.product = product;
		LoadAvatar();
		SetState();
	}



	/// <summary>
	/// The popup closes first. EnableTouch then runs only if it has not already run for this
	/// instance, since it sets isGameMenuBtnEnabled to true.
	/// </summary>
	private void onContinueClick(GameObject go)
	{
		Debug.Log ("Continue Clicked.");
		close ();
		if (isGameMenuBtnEnabled == false) {
			EnableTouch ();
		}
	}
	
	/// <summary>
	/// Reactivates the game menu panel, and also the map menu when the board is off, then makes the
	/// PVP, character, energy, option and shop buttons clickable again.
	/// </summary>
	private void EnableTouch() {
		isGameMenuBtnEnabled = true;
		gamePlayMenuButtons.SetActive (true);
		
		if (Main.isGameBoardEnabled == false) {
			gamePlayPVPButtons.SetActive (true);
		} 
		
		if (checkGameMenuStatus != null) {
			btnPVP = uiRoot.transform.Find ("PanelMapMenu/ButtonPVP").gameObject;
			btnPVP.GetComponent<Button>().interactable = true;
			btnChar = uiRoot.transform.Find ("PanelGameMenu/ButtonCharacter").gameObject;
			btnChar.GetComponent<Button>().interactable = true;
			btnEnergy = uiRoot.transform.Find ("PanelGameMenu/ButtonEnergy").gameObject;
			btnEnergy.GetComponent<Button>().interactable = true;
			btnOption = uiRoot.transform.Find ("PanelGameMenu/ButtonOption").gameObject;
			btnOption.GetComponent<Button>().interactable = true;
			btnStore = uiRoot.transform.Find ("PanelGameMenu/ButtonShop").gameObject;
			btnStore.GetComponent<Button>().interactable = true;
		}
	}
	/// <summary>
	/// Any prefab spawned by an earlier call is destroyed first, so repeated calls do not stack
	/// objects in the bubble. The state field is not assigned in this class, so it keeps its
	/// default of 0 and the case 0 branch runs.
	/// </summary>
	private void SetState() {
		string id = product.GetProductID();
		if (go != null) {
			GameObject.Destroy(go);
		}
		switch(state) {
		case 0:
			// A product matches either by its short code or by its full store ID. An ID that
			// matches no case leaves the labels as the prefab had them, but the sound still plays.
			switch(id) {
			case "ENERGYREFILL":
			case "com.brabedor.aqbattlegems.energyrefill":
				lblDesc.text = "You have refilled your Energy to THE MAX!\n\nBut… we felt you are special and deserve more. So we gave you 25 energy PAST the max.   Thank you for supporting the game. Battle on!";
				lblContinue.text = "BATTLE ON!";
				energyRefillPurchased = 1;
				// Only the energy refill also clears the other open windows through UIManager.
				UIManager.GetInstance().ClearWindows();
				break;
			case "DRAGONSHORDE":
			case "com.brabedor.aqbattlegems.dragonshorde":
				lblDesc.text = "Congratulations! You are now wealthy beyond belief!";
				lblContinue.text = "BATTLE ON!";
				break;
			case "FOUNDER":
			case "com.brabedor.aqbattlegems.founder":
				lblDesc.text = "You are now officially a Founder of Battle Gems!\n\nNow, Let's see what you got!";
				lblContinue.text = "Woohoo!";
				showAllPurchasedPackages = 1;
				// Bundle-type products reset Main.stateOfPurchase to 0.
				Main.stateOfPurchase = 0;
				break;
			case "GOLDBOOSTSKELETONKEY":
			case "com.brabedor.aqbattlegems.goldboostskeletonkey":
				lblDesc.text = "Thank you!  A bag of gold has been added to your account!";
				lblContinue.text = "BATTLE ON!";
				// This is the only case that spawns a prefab, parented under the bubble. It is the
				// object that Notify retextures and that the next SetState destroys.
				go = (GameObject)GameObject.Instantiate(Resources.Load("UI/UnityUIPrefabs/Store/Founder1"));
				go.transform.SetParent(bubble.transform);
				break;
			case "GOLDBOOST":
			case "com.brabedor.aqbattlegems.goldboost":
				lblDesc.text = "You have purchased GOLDBOOST!\n\nGet more gold every fight!";
				lblContinue.text = "Woohoo!";
				showAllPurchasedPackages = 1;
				Main.stateOfPurchase = 0;
				break;
			case "com.brabedor.aqbattlegems.skeletonkey":
			case "SKELETONKEY":
				lblDesc.text = "You are now officially a Founder of Battle Gems!\n\nNow, Let's see what you got!";
				lblContinue.text = "Woohoo!";
				showAllPurchasedPackages = 1;
				Main.stateOfPurchase = 0;
				break;
			case "UNLIMITEDENERGY":
			case "com.brabedor.aqbattlegems.unlimitedenergy":
				lblDesc.text = "You are now officially a Founder of Battle Gems!\n\nNow, Let's see what you got!";
				lblContinue.text = "Woohoo!";
				showAllPurchasedPackages = 1;
				Main.stateOfPurchase = 0;
				break;
			case "INTRODRAGONSLAYERPACKAGE":
			case "DRAGONSLAYERPACKAGE":
			case "com.brabedor.aqbattlegems.introdragonslayer":
			case "com.brabedor.aqbattlegems.dragonslayer":
				lblDesc.text = "Your account now has Ultimate Dragonslayer!";
				lblContinue.text = "Woohoo!";
				showAllPurchasedPackages = 1;
				Main.stateOfPurchase = 0;
				break;
			case "GOLDBAG":
			case "com.brabedor.aqbattlegems.goldbag":
				lblDesc.text = "Thank you!  A bag of gold has been added to your account!";
				lblContinue.text = "BATTLE ON!";
				break;
			case "GOLDCHEST":
			case "com.brabedor.aqbattlegems.goldchest":
				lblDesc.text = "Thank you!  A chest full of gold has been added to your account!";
				lblContinue.text = "BATTLE ON!";
				break;
			case "STORY03":
			case "com.brabedor.aqbattlegems.story03":
			case "STORY04":
			case "com.brabedor.aqbattlegems.story04":
			case "STORY05":
			case "com.brabedor.aqbattlegems.story05":
			case "STORY06":
			case "com.brabedor.aqbattlegems.story06":
			case "STORY07":
			case "com.brabedor.aqbattlegems.story07":
			case "STORY08":
			case "com.brabedor.aqbattlegems.story08":
			case "STORY09":
			case "com.brabedor.aqbattlegems.story09":
			case "STORY10":
			case "com.brabedor.aqbattlegems.story10":
			case "STORY11":
			case "com.brabedor.aqbattlegems.story11":
			case "STORY12":
			case "com.brabedor.aqbattlegems.story12":
			case "STORY13":
			case "com.brabedor.aqbattlegems.story13":
			case "STORY14":
			case "com.brabedor.aqbattlegems.story14":
			case "STORY15":
			case "com.brabedor.aqbattlegems.story15":
				lblDesc.text = "You have unlocked the next area!\n\nBONUS: We refilled your energy then added 25 EXTRA ENERGY!";
				lblContinue.text = "BATTLE ON!";
				break;
			}
		break;
		}
		// Stopping before playing makes the sound start over from the beginning if it is still
		// playing.
		audioman.stop("stinger-victory");
		audioman.play("stinger-victory");
	}
	/// <summary>
	/// Builds an Entity from the data of NPC 159, loads its avatar and places it under Anchor/NPC
	/// on the CustomUI layer, at unit scale and at the origin. Final placement waits for
	/// OnLoadComplete, and Destroy unsubscribes that handler.
	/// </summary>
	protected void LoadAvatar() {
		DBEntities.EntityData entityData = db.GetNPCData(159);
		Entity entity = new Entity(entityData);
		entity.LoadAvatar();
		myAvatar = entity.myAvatar;
		myAvatar.gameObject.layer = LayerMask.NameToLayer("CustomUI");
		myAvatar.transform.SetParent(wrapper.transform.Find("Anchor/NPC"));
		myAvatar.transform.localScale = Vector3.one;
		myAvatar.transform.localPosition = Vector3.zero;
		myAvatar.OnLoadComplete += OnLoadComplete;
	}
	/// <summary>
	/// The render queue is set on the shared material, so the change reaches every renderer using
	/// that material. Skeleton type 1 gets scale 3, an offset and the looping "node-default2"
	/// animation; type 7 gets scale 1.5 and a different offset; other types stay where LoadAvatar
	/// placed them.
	/// </summary>
	private void OnLoadComplete(Avatar avt) {

		avt.GetComponent<Renderer>().sharedMaterial.renderQueue = 3000;
		if(avt.SkeletonTypeID == 1) {
			avt.transform.localPosition = new Vector3(-470, -1045, 0);
			avt.transform.localScale = new Vector3(3, 3, 3);
			avt.skeleton.state.SetAnimation("node-default2", true);
		} else if(avt.SkeletonTypeID == 7) {
			avt.transform.localPosition = new Vector3(-640, -950, 0.05f);
			avt.transform.localScale = new Vector3(1.5f, 1.5f, 1.5f);
		}
	}
	/// <summary>
	/// Only "status_loaded" events are handled. The body is cast to AssetResponse and its texture
	/// is applied only when SetState has spawned a prefab.
	/// </summary>
	public void Notify(EventGeneric e) {
		switch(e.type) {
		case "status_loaded":
			AssetResponse response = (AssetResponse)e.body;
			if(go != null) {
				go.GetComponent<Renderer>().sharedMaterial.mainTexture = response.tex2D;
			}
			break;
		}
	}

	/// <summary>
	/// The UIManager reference is cleared before Destroy runs.
	/// </summary>
	public void close() {

		if (gameBanner != null) {
			gameBanner.SetActive(true);
		}

		UIManager.GetInstance().purchasedFrame = null;
		this.Destroy();

	}
	/// <summary>
	/// The load handler is removed before the avatar is destroyed, so a late load completion does
	/// not reach this frame. The Assets callbacks registered for this frame are removed as well.
	/// </summary>
	public override void Destroy() {
		if(myAvatar != null) {
			myAvatar.OnLoadComplete -= OnLoadComplete;
			myAvatar.Destroy();
		}
		isActiveState = false;
		assets.RemoveCallbacks(this);
		base.Destroy();
	}
}
