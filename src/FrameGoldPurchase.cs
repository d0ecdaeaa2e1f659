/*
 * A modal store screen for buying three gold packages and a permanent gold boost. Init loads the
 * PanelGold prefab, caches its buttons and labels, shows placeholder prices and gold amounts
 * scaled to the player's level, and routes every buy button to onBuyClick. The store later calls
 * ShowProduct with its own price strings, which replace the matching labels. onBuyClick works out
 * which package was pressed, stops on owned items or no connection, and passes a store identifier
 * to SydeTia.IAPStore. The result arrives through PurchaseCompleted, PurchaseCancelled or
 * PurchaseFailed, and a completed purchase refreshes the owned state and gold shown here and in
 * the game menu.
 */
using UnityEngine;
using UnityEngine.UI;
using DBEntities;
using System; 

public class FrameGoldPurchase:FrameStore
{
	/// <summary>
	/// btnBuy starts as btnBuy1 and is reassigned by GetButton on each buy click.
	/// </summary>
	private Button btnClose, btnBuy, btnBuy1, btnBuy2, btnBuy3, btnOption, btnBuyBoost;

	private Text lblGoldCost1, lblGoldCost2, lblGoldCost3, lblOwned, lblCurrentGold, lblPrice1, lblPrice2, lblPrice3, lblBoostCost;
	private GameObject packageBlocker;
    private UIManager ui;
    private DataManager db;
    GameObject uiRoot, panelGameMenu, panelMapMenu, scene;

    public FrameGoldPurchase()
	{

        UIFrameType = UIFrame.Type.MODAL;
        ui = UIManager.GetInstance();
        db = DataManager.GetInstance();
	}

	public override void Init (string name, ICommandHandler parent, GameObject wrapper)
	{
		// The prefab instance, not the wrapper passed in, goes to base.Init, so this.wrapper
		// refers to PanelGold from here on and the passed wrapper only becomes its parent.
		GameObject w = (GameObject)GameObject.Instantiate(Resources.Load("UI/UnityUIPrefabs/PanelGold"));
		
		base.Init (name, parent, w);
		w.name = "PanelGold";
		w.transform.SetParent(wrapper.transform);
		w.transform.localPosition = new Vector3(0, 0, -5);
		w.transform.localScale = new Vector3(0.004f,0.004f, -1);
        uiRoot = GameObject.Find("UIRoot");
        panelGameMenu = uiRoot.transform.Find("PanelGameMenu").gameObject;
        // panelMapMenu is only looked up when the game board is off, and every later use checks
        // the same flag, so it stays null otherwise.
        if (!Main.isGameBoardEnabled)
        {
            panelMapMenu = uiRoot.transform.Find("PanelMapMenu").gameObject;
        }

        btnClose = this.wrapper.transform.Find("Top/ButtonClose").GetComponent<Button>();
		btnClose.onClick.AddListener(()=>{this.onCloseClick(btnClose.gameObject); });
		btnBuy1 = this.wrapper.transform.Find("Anchor/Panel/Package1/ButtonBuy").GetComponent<Button>();
		btnBuy2 = this.wrapper.transform.Find("Anchor/Panel/Package2/ButtonBuy").GetComponent<Button>();
        btnBuy3 = this.wrapper.transform.Find("Anchor/Panel/Package3/ButtonBuy").GetComponent<Button>();
        btnBuyBoost = this.wrapper.transform.Find("Anchor/Panel/PackageBoost/ButtonBuy").GetComponent<Button>();
        btnOption = this.wrapper.transform.Find("Anchor/ButtonOption").GetComponent<Button>();
		btnOption.onClick.AddListener(()=>{this.onOptionClick(btnOption.gameObject); });

		btnBuy = btnBuy1;

		lblGoldCost1 = this.wrapper.transform.Find("Anchor/Panel/Package1/LabelGold").GetComponent<Text>();
		lblGoldCost2 = this.wrapper.transform.Find("Anchor/Panel/Package2/LabelGold").GetComponent<Text>();
        lblCurrentGold = this.wrapper.transform.Find ("Anchor/Panel/LabelCurrentGold").GetComponent<Text> ();

        lblOwned = this.wrapper.transform.Find("Anchor/Panel/Package3/ButtonBuy/Label").GetComponent<Text>();

        lblPrice1 = this.wrapper.transform.Find ("Anchor/Panel/Package1/ButtonBuy/Label").GetComponent<Text> ();
        lblPrice2 = this.wrapper.transform.Find ("Anchor/Panel/Package2/ButtonBuy/Label").GetComponent<Text> ();
        lblPrice3 = this.wrapper.transform.Find ("Anchor/Panel/Package3/ButtonBuy/Label").GetComponent<Text> ();
        lblBoostCost = this.wrapper.transform.Find("Anchor/Panel/PackageBoost/ButtonBuy/Label").GetComponent<Text>();

        // Placeholder prices stay until ShowProduct supplies the store's cost strings.
        lblPrice1.text = "$.99";
        lblPrice2.text = "$4.99";
        lblPrice3.text = "$24.99";
        lblBoostCost.text = "$4.99";

        // An owned boost is shown as OWNED before the store replies, and ShowProduct repeats the
        // check so a store price never replaces that label.
        if (db.IsProductPurchased("GOLDBOOST"))
		{
            btnBuyBoost.enabled = false;

            lblBoostCost.text = "OWNED";
        }

		// The blocker must be found before SetUpgraded runs, because SetUpgraded toggles it.
		packageBlocker = this.wrapper.transform.Find ("Anchor/Panel/Package3/Blocker").gameObject;

		SetUpgraded ();

		// The scaled amount is doubled with a floor of 10000; if GetScaledGoldAmount returns 3000
		// the label reads 10,000, and if it returns 8000 it reads 16,000. N0 adds thousands
		// separators and no decimals.
		int baseAmout = (int)GameData.GetScaledGoldAmount (db.PlayerData.Level, 1000) * 2;
		int goldAmount = baseAmout > 10000 ? baseAmout: 10000;
		lblGoldCost1.text = "" + goldAmount.ToString("N0");

		// The second package uses fifteen times the scaled amount with a floor of 75000; a scaled
		// 8000 shows 120,000.
		baseAmout = (int)GameData.GetScaledGoldAmount (db.PlayerData.Level, 1000) * 15;
		goldAmount = baseAmout > 75000 ? baseAmout: 75000;
		lblGoldCost2.text = "" + goldAmount.ToString("N0");

        // All four buttons share onBuyClick, which tells them apart by the name of the button's
        // parent package object.
        btnBuy1.onClick.AddListener(()=>{this.onBuyClick(btnBuy1.gameObject); });
		btnBuy2.onClick.AddListener(()=>{this.onBuyClick(btnBuy2.gameObject); });
		btnBuy3.onClick.AddListener(()=>{this.onBuyClick(btnBuy3.gameObject); });
        btnBuyBoost.onClick.AddListener(()=>{this.onBuyClick(btnBuyBoost.gameObject); });
	}

    /// <summary>
    /// Each package matches either its short id or its long store id; the boost matches only its
    /// short id, and any other id is ignored. The third package calls SetUpgraded after setting the
    /// price, so an owned upgrade turns the label back to OWNED.
    /// </summary>
    public override void ShowProduct(string productIdentifier, string title, string description, string cost)
	{
		            
		Debug.Log("SHOW PRODUCT: " + title);
		Debug.Log("SHOW PRODUCT cost: " + cost);

		switch (productIdentifier) 
		{
		    case "GOLDBOOST":
				if (db.IsProductPurchased("GOLDBOOST"))
				{
					btnBuyBoost.enabled = false;
				    btnBuyBoost.GetComponentInChildren<Text>().text = "OWNED";
				}
				else
				{
					lblBoostCost.text = cost;
				}

				break;
            case "GOLDBAG":
            case "com.brabedor.aqbattlegems.goldbag":
				lblPrice1.text = cost;
				break;
            case "GOLDCHEST":
            case "com.brabedor.aqbattlegems.goldchest":
				lblPrice2.text = cost;
				break;
		    case "DRAGONSHORDE":
            case "com.brabedor.aqbattlegems.dragonshorde":
    			lblPrice3.text = cost;
				SetUpgraded();
				break;
		}
	}

	/// <summary>
	/// The clicked button's parent name picks the long store id; Package1 or any unmatched name
	/// falls through to the first package's id.
	/// </summary>
	private string getProductClicked(GameObject go)
	{
        string product = "com.brabedor.aqbattlegems.goldbag";

		switch (go.transform.parent.name)
		{
			case "Package2":
	            product = "com.brabedor.aqbattlegems.goldchest";
				break;
			case "Package3":
	            product = "com.brabedor.aqbattlegems.dragonshorde";
				break;
			case "PackageBoost":
	            product = "com.brabedor.aqbattlegems.goldboost";
				break;
		}
		
		return product;
	}

	/// <summary>
	/// Unless the frame was opened from the game menu popup, the game menu, the map menu, the scene
	/// object and its PanelMapBanner child are hidden before the frame is destroyed. onBuyClick
	/// shows them again.
	/// </summary>
	private void onCloseClick(GameObject go)
	{
        if (!Main.isFromGamemenuPopUp)
        {
            panelGameMenu.SetActive(false);
            if (!Main.isGameBoardEnabled)
            {
                panelMapMenu.SetActive(false);
            }
            Main.sceneGO.SetActive(false);

            Main.sceneGOBanner = Main.sceneGO.transform.Find("PanelMapBanner").gameObject;
            Main.sceneGOBanner.SetActive(false);
        }
		Destroy ();
	}

	/// <summary>
	/// Upgrade 16 shows the blocker and replaces the third price with OWNED. The gold line is
	/// refreshed each time, so 12345 gold reads "You Have 12,345 Gold."
	/// </summary>
	private void SetUpgraded()
	{
        Boolean isUpgraded = db.PlayerData.HasUpgrade(16);
        
		packageBlocker.SetActive(isUpgraded);

		if (isUpgraded)
		{
			lblPrice3.text = "OWNED";
		}

        lblCurrentGold.text = "You Have " + db.PlayerData.Gold.ToString("N0") + " Gold.";

    }

	/// <summary>
	/// Either id form maps to its button, and an unknown id gives btnBuy1.
	/// </summary>
	private Button GetButton(string product)
	{
		switch (product)
		{
            case "com.brabedor.aqbattlegems.goldboost":
	            case "GOLDBOOST": return btnBuyBoost;
			case "com.brabedor.aqbattlegems.goldbag":
	            case "GOLDBAG": return btnBuy1;
			case "com.brabedor.aqbattlegems.goldchest":
	            case "GOLDCHEST": return btnBuy2;
			case "com.brabedor.aqbattlegems.dragonshorde":
	            case "DRAGONSHORDE": return btnBuy3;
			default: return btnBuy1;
		}
	}

	/// <summary>
	/// Only long store ids are matched, so any other id gets the first package's message.
	/// </summary>
	private string GetMessage(string product)
	{
		switch (product)
		{
            case "com.brabedor.aqbattlegems.goldboost":
				return "Thank you! You will earn more gold every battle now!";
			case "com.brabedor.aqbattlegems.goldbag":
				return "Thank you!  A bag of gold has been added to your character!";
			case "com.brabedor.aqbattlegems.goldchest":
				return "Thank you!  A chest full of gold has been added to your character!";
			case "com.brabedor.aqbattlegems.dragonshorde":
				return "Thank you!  You are now wealthy beyond belief!";
			default:
				return "Thank you!  A bag of gold has been added to your character!";
		}
	}

	/// <summary>
	/// The menus and the scene are shown again before any check, so they stay visible even when an
	/// early return follows. The ownership checks run before the connection check, so the "already
	/// own" text appears even when offline.
	/// </summary>
	protected override void onBuyClick(GameObject go)
	{
       
		panelGameMenu.SetActive(true);
        if (!Main.isGameBoardEnabled)
        {
            panelMapMenu.SetActive(true);
        }
        Main.sceneGO.SetActive(true);
        Main.sceneGOBanner = Main.sceneGO.transform.Find("PanelMapBanner").gameObject;
        Main.sceneGOBanner.SetActive(true);

        string product = getProductClicked(go);
        Debug.Log("Clicked Product:-------> " + product);
         
        btnBuy = GetButton(product);

        // Ownership of the boost is checked with its short id, while the purchase is sent with its
        // long id.
        if(product == "com.brabedor.aqbattlegems.goldboost" && db.IsProductPurchased("GOLDBOOST"))
        {
            Helper.ShowText("You already own the gold boost!");
            return;
        }

        if(product == "com.brabedor.aqbattlegems.dragonshorde" && db.PlayerData.HasUpgrade(16))
        {
            Helper.ShowText("You already own the Dragon's Horde upgrade!");
            return;
        }

        if(!db.IsConnected())
        {
            Helper.ShowText("You are not connected to the internet");
            return;
        }

        Debug.Log("Purchasing Product: -------> " + product);

        Helper.ShowBusy("Connecting to store...");

        // The outcome arrives later through one of the three overrides below.
        SydeTia.IAPStore.PurchaseProduct(product);
    }

	/// <summary>
	/// The product id reported by the transaction chooses the thank-you text, and then both this
	/// frame and the game menu read the gold value again from db.PlayerData.
	/// </summary>
	protected override void PurchaseCompleted(SydeTia.ITransaction purchase)
	{
		Debug.Log ("PurchaseCompleted " + purchase.GetProductID ());

        Helper.ShowText(GetMessage(purchase.GetProductID()));

        SetUpgraded();

        ui.frameGameMenu.SetGoldDisplay (db.PlayerData.Gold);
	}

	/// <summary>
	/// The error text is ignored and a fixed message is shown.
	/// </summary>
	protected override void PurchaseCancelled(string error) 
	{
		Helper.ShowText ("Transaction was cancelled.");
	}

	protected override void PurchaseFailed(string error) 
	{
		Helper.ShowText ("Transaction could not be completed.");
    }


    protected void onOptionClick(GameObject go)
    {
        UIManager.GetInstance().LoadFrameOptionRestore();
    }
}
