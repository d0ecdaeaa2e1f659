/*
 * Store frame for the founder package with a limited-time intro offer. Init builds the panel,
 * turns the game menus back on, and hides the buy button when a matching package is already
 * bought. It reads the offer start time from PlayerPrefs to decide whether the 48-hour intro
 * window is still open; that choice sets the product id and which cost label each price goes to.
 * Update counts down every frame and hides the offer when time runs out. A preview avatar is built
 * from a copy of the player data with fixed equipment.
 */
using UnityEngine;
using UnityEngine.UI;
using SydeTia;
using DBEntities;
using System;

public class FrameStoreFounder : FrameStore 
{
	private FramePacakgesUpgradesMB mbref;

	private Text lblIntroCost;
	private Text lblGoldBoostCost;
	private Text lblSkeletonKeyCost;
	private Text lblEnergyCost;

	private bool isFounder;
	private bool isIntro;
	private bool isDS;
	private bool isGB;


	public Button btnAQWLink;

	private Button btnOption;
	private static string OwnedText = "Owned";

    CustomizableAvatar myAvatar;

    GameObject buttonIntroPackage;
    GameObject panelIntroPackage;
    GameObject panelOffers;
    private GameObject uiRoot;
    private GameObject gamePlayMenuButtons;
    private GameObject gamePlayPVPButtons;

    private Text textIntroPackageTime;
	private DataManager db;
	/// <summary>
	/// 48 hours in seconds: 48 × 3600 = 172800.
	/// </summary>
	private double TOTAL_INTROPACKAGE_TIME = 48 * 60 * 60;
	private string purchaseInfo = string.Empty;
	System.TimeSpan remainingTimeSpan;
	/// <summary>
	/// When the intro offer ends; Update compares it with the current time.
	/// </summary>
	System.DateTime introTime;
	bool introPackageUpgraded = false;
	private bool inIntroPeriod = true;

    private Button btnUnlimitedEnergy;
    private Button btnGoldBoost;
    private Button btnSkeletonKey;
    private Button btnIntroPackage;
    private GameObject introPackagePanel;

    private GameObject go;



	public FrameStoreFounder() { }
	public override void Init(string name, ICommandHandler parent, GameObject wrapper)
	{
		db = DataManager.GetInstance();
		

		productIdentifier = "DRAGONSLAYERPACKAGE";

		go = (GameObject) GameObject.Instantiate( Resources.Load("UI/UnityUIPrefabs/Store/PanelStoreClean" ));
		go.name							= "PanelShopUpgradePackages";
		// The canvas renders through the main camera.
		go.GetComponent<Canvas>().worldCamera = Camera.main;
		go.transform.SetParent(		wrapper.transform);
		go.transform.localPosition		= new Vector3(0, 0, -2);
		go.transform.localScale			= Vector3.one;

		mbref = go.GetComponent<FramePacakgesUpgradesMB> ();

        uiRoot = GameObject.Find("UIRoot");

        gamePlayMenuButtons = uiRoot.transform.Find("PanelGameMenu").gameObject;

        gamePlayMenuButtons.SetActive(true);

        if (!Main.isGameBoardEnabled)
        {
            gamePlayPVPButtons = uiRoot.transform.Find("PanelMapMenu").gameObject;
            gamePlayPVPButtons.SetActive(true);
        }

        textIntroPackageTime = mbref.introPackageTime;
		string tempTime = PlayerPrefs.GetString ("IsTimeStarted1_2_1");
		DateTime introStartTime = DateTime.MinValue;

		// When the stored value is missing or cannot be parsed, a fixed start date is used
		// instead.
		if (!(DateTime.TryParse (tempTime, out introStartTime)))
		{
			//The constant is the last time I updated/added that feature 
			introStartTime = new DateTime (2015, 5, 23);
		}  
		TimeSpan diffTime = DateTime.Now - introStartTime;
		double durationInHours = diffTime.TotalHours;

		// Owned packages show the owned marker in place of the buy button. inIntroPeriod is set
		// again by the window check below, so in the end it depends only on the elapsed time.
		if (db.IsProductPurchased ("DRAGONSLAYERPACKAGE") || db.IsProductPurchased ("INTRODRAGONSLAYERPACKAGE"))
		{ inIntroPeriod = false;
			DisableIntroPackage ();
			isIntro = true;
			mbref.AlreadyOwned.gameObject.SetActive (true);
			mbref.buyButton.gameObject.SetActive (false);
		}
		if (db.IsProductPurchased ("FOUNDER"))
		{
			inIntroPeriod = false;
			DisableIntroPackage ();
			isIntro = true;

			mbref.buyButton.gameObject.SetActive (false);
			mbref.AlreadyOwned.gameObject.SetActive (true);
		}

		//this is when the actual intro package start showing 
		if (durationInHours < TOTAL_INTROPACKAGE_TIME / 3600) {
			inIntroPeriod = true;

			TimeSpan remainingTime = diffTime;
			double remainingSeconds = TOTAL_INTROPACKAGE_TIME - remainingTime.TotalSeconds;
			introTime = DateTime.Now.AddSeconds (remainingSeconds);
		} else {
			inIntroPeriod = false;

			DisableIntroPackage();
		}

		btnClose = mbref.CloseButton;
		btnClose.onClick.AddListener( () => { onCloseClick( btnClose.gameObject); } );

		// The id chosen here is what the base onBuyClick buys for the button named ButtonBuy.
		if (inIntroPeriod) {
			productIdentifier = "com.brabedor.aqbattlegems.introdragonslayer";
		} else {
			productIdentifier = "com.brabedor.aqbattlegems.dragonslayer";
		}
		mbref.buyButton.onClick.AddListener( () => { onBuyClick( mbref.buyButton.gameObject); } );
		mbref.Link.onClick.AddListener( () => {this.onAQWLinkClick();});


		btnOption = mbref.Restore;
		btnOption.onClick.AddListener( () => { onOptionClick( btnOption.gameObject); } );

		// Prices are filled after inIntroPeriod is settled, because ShowProduct uses it to choose
		// a label.
		base.Init(name, parent, go);

		foreach( IProduct product in IAPStore.Products )
			ShowProduct( product.GetProductID(), product.GetTitle(), product.GetDescription(), product.GetPrice() );

		LoadAvatar();
	}

	private void onAQWLinkClick() {
		UIManager.GetInstance().LoadFrameAQW ();
	}

	/// <summary>
	/// Example: 1 day, 2 h, 3 min and 4 s left shows "Offer Expires in - 1Day,02:03:04". After
	/// expiry, DisableIntroPackage runs again on every call.
	/// </summary>
	public override void Update ()
	{
		
		remainingTimeSpan = introTime - System.DateTime.Now;
		if (remainingTimeSpan.TotalSeconds > 0) {
			textIntroPackageTime.text = "Offer Expires in - " + string.Format ("{0}Day,{1:00}:{2:00}:{3:00}",
				remainingTimeSpan.Days,
				remainingTimeSpan.Hours,
				remainingTimeSpan.Minutes,
				remainingTimeSpan.Seconds);
		} else {
			DisableIntroPackage ();
		}
	}

	private void EnableIntroPackage() 
	{
		
	}

    /// <summary>
    /// Hides the countdown and the intro price, and ends the intro period.
    /// </summary>
    private void DisableIntroPackage()
    {
		mbref.introPackageTime.gameObject.SetActive( false );
		inIntroPeriod = false;
		mbref.introCost.gameObject.SetActive( false );
    }

 
	
	/// <summary>
	/// Accepts both store ids and internal package ids. Where each cost is written depends on the
	/// id and on inIntroPeriod.
	/// </summary>
	public override void ShowProduct( string productIdentifier, string title, string description, string cost )
	{
		switch( productIdentifier )
		{
		case "com.brabedor.aqbattlegems.dragonslayer":
		case "DRAGONSLAYERPACKAGE":

			if( !inIntroPeriod) {
				mbref.dragonPacakgeCost.text = cost;
			}else
				mbref.introCost.text = cost;
			break;
		case "com.brabedor.aqbattlegems.introdragonslayer":
		case "INTRODRAGONSLAYERPACKAGE":	

			if( !inIntroPeriod) {
				mbref.introCost.text = cost; 
			}else
				mbref.dragonPacakgeCost.text = cost;
			break;
		}
	}

	protected void LoadAvatar() {

		Transform anchor = wrapper.transform.Find( "Anchor/TopBox/ProfileBox/Avatar" );
		// Overrides go on the Clone() result, not on PlayerData itself. -1 leaves out hair and
		// eyes.
		EntityData generic = DataManager.GetInstance().PlayerData.Clone();
		generic.Hair = -1;
		generic.Eyes = -1;
		generic.Armor = 359; //since the new Armor_Heavy_Front_5.png has lost his pant mask, 
		// we have to add mask sprite (no collider)
		generic.Helm = 354;
		generic.Weapon = 356;
		generic.Back = 358;
		Entity e = new Entity( generic );
		e.LoadAvatar();
		myAvatar = e.myAvatar;
		myAvatar.gameObject.layer = LayerMask.NameToLayer("CustomUI");
		myAvatar.transform.SetParent( anchor );
		// Shrinks the avatar to fit its profile box and moves it to a local depth of -19 under the
		// anchor.
		myAvatar.transform.localScale = new Vector3(0.15f, 0.15f, 1);
		myAvatar.transform.localPosition = new Vector3(0, 0 , -19);
		myAvatar.OnLoadComplete += OnLoadComplete;
			
	}
    /// <summary>
    /// Runs once the avatar has loaded. It raises the render queue to 3000 and the sorting order to
    /// 12, plays the founder animation, and scales the avatar to 2 over 0.1 s.
    /// </summary>
    private void OnLoadComplete( Avatar avt )
	{
		avt.GetComponent<Renderer>().sharedMaterial.renderQueue = 3000;

		avt.skeleton.state.SetAnimation( "founder", false );
		// we have to set manual the layer to hide the avatar.
		myAvatar.gameObject.layer = LayerMask.NameToLayer("CustomUI");
        avt.GetComponent<Renderer>().sortingOrder = 12;

		TweenScale.Begin( avt.gameObject, 0.1f, new Vector3(2f,2f,2f) );
	}

	/// <summary>
	/// Closes the store before opening the restore frame.
	/// </summary>
	protected void onOptionClick(GameObject go)
	{
        close();
        UIManager.GetInstance().LoadFrameOptionRestore();
	}

	public override void Destroy ()
	{
        base.Destroy ();
	}
}
