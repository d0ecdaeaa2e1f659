/*
 * Abstract base for store frames that connects buttons to in-app purchases. Init subscribes four
 * handlers to the static IAPStore events, and Destroy removes the same four. A buy click shows a
 * busy message, turns the game menus back on, sets the static Main purchase flags and asks
 * IAPStore for a product chosen by the button's name. A successful purchase or validation closes
 * this frame and opens the purchased frame for that product. Subclasses supply ShowProduct and
 * connect their own buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using SydeTia;

public abstract class FrameStore : TweenUIFrame 
{
	protected Button							btnClose;
	protected Button							btnBuy;
	protected Text								lblCost;
	protected string							productIdentifier;
	
    /// <summary>
    /// Looked up again under UIRoot on every buy click.
    /// </summary>
    private GameObject gamePlayMenuButtons;
    private GameObject gamePlayPVPButtons;
    private GameObject uiRoot;

    internal string productIdent;

	public abstract void ShowProduct( string productIdentifier, string title, string description, string cost );
	
	protected FrameStore() { }
	public override void Init(string name, ICommandHandler parent, GameObject wrapper)
	{
        Helper.Close();
		
		base.Init(name, parent, wrapper);
        // These are static events, so a frame that is never destroyed keeps getting callbacks;
        // Destroy must run to unsubscribe.
        IAPStore.OnPurchaseSuccess += PurchaseCompleted;
        IAPStore.OnValidateSuccess += Validated;
        IAPStore.OnPurchaseCancelled += PurchaseCancelled;
        IAPStore.OnPurchaseFailed += PurchaseFailed;
    }

    /// <summary>
    /// Gets a product id, so the product is looked up directly; otherwise it follows the same path
    /// as PurchaseCompleted.
    /// </summary>
    void Validated(string obj)
    {
        Helper.Close();
        close();
        SydeTia.IProduct product = IAPStore.GetProduct(obj);
        FrameStorePurchased frame = UIManager.GetInstance().LoadFramePurchase();

        if (frame != null)
            frame.SetProduct(product);
    }

    /// <summary>
    /// Closes the overlay and this frame, then passes the bought product to the purchased frame. If
    /// LoadFramePurchase returns null, the product is not shown.
    /// </summary>
    protected virtual void PurchaseCompleted(ITransaction purchase)
    {
        Helper.Close();

        close();
        IProduct product = IAPStore.GetProduct(purchase.GetProductID());
        FrameStorePurchased frame = UIManager.GetInstance().LoadFramePurchase();

        if (frame != null)
            frame.SetProduct(product);

    }

    /// <summary>
    /// Shows the message without calling Helper.Close first, unlike the failure handler.
    /// </summary>
    protected virtual void PurchaseCancelled(string error)
    {
        Helper.ShowText("Transaction was cancelled.");
    }

    protected virtual void PurchaseFailed(string error)
    {
        Helper.Close();
        Helper.ShowText("Transaction could not be completed. \nERROR: " + error);
        Debug.Log("Helper text showing from FrameStore");
    }

    protected virtual void onBuyClick(GameObject go)
    {
        uiRoot = GameObject.Find("UIRoot");
        Helper.ShowBusy("Connecting to store...");

        gamePlayMenuButtons = uiRoot.transform.Find("PanelGameMenu").gameObject;

        gamePlayMenuButtons.SetActive(true);

        // The map menu is turned on only when the game board is not enabled.
        if (!Main.isGameBoardEnabled)
        { 
            gamePlayPVPButtons = uiRoot.transform.Find("PanelMapMenu").gameObject;
            gamePlayPVPButtons.SetActive(true);
        }        

		if( go.name == "ButtonBuyUnlimtedEnergy" ) 
		{
			// In each branch only one of the four clicked flags is 1. The intro package reuses
			// stateOfPurchase 2 and tells itself apart from the gold boost by setting
			// stateOfIntroPackagePurchase to 1.
			Main.introPackageBtnClicked = 0;
			Main.twoXGoldBtnClicked = 0;
			Main.skeletonKeyBtnClicked = 0;
			Main.unlimitedEnergyBtnClicked = 1;
			Main.stateOfPurchase = 1;
			IAPStore.PurchaseProduct("com.brabedor.aqbattlegems.unlimitedenergy");
				
		} else if ( go.name == "ButtonBuyGoldBoost" ) 
		{
			Main.introPackageBtnClicked = 0;
			Main.twoXGoldBtnClicked = 1;
			Main.skeletonKeyBtnClicked = 0;
			Main.unlimitedEnergyBtnClicked = 0;
			Main.stateOfPurchase = 2;
			Main.stateOfIntroPackagePurchase = 0;
				IAPStore.PurchaseProduct("com.brabedor.aqbattlegems.goldboost");
				
		} else if ( go.name == "ButtonBuySkeletonKey" ) 
		{
			Main.introPackageBtnClicked = 0;
			Main.twoXGoldBtnClicked = 0;
			Main.skeletonKeyBtnClicked = 1;
			Main.unlimitedEnergyBtnClicked = 0;
			Main.stateOfPurchase = 3;
			Main.stateOfIntroPackagePurchase = 0;
					IAPStore.PurchaseProduct("com.brabedor.aqbattlegems.skeletonkey");
				
		} else if ( go.name == "ButtonBuyIntroPackage" )
		{
			Main.introPackageBtnClicked = 1;
			Main.twoXGoldBtnClicked = 0;
			Main.skeletonKeyBtnClicked = 0;
			Main.unlimitedEnergyBtnClicked = 0;
			Main.stateOfPurchase = 2;
			Main.stateOfIntroPackagePurchase = 1;

					IAPStore.PurchaseProduct( "com.brabedor.aqbattlegems.goldboostskeletonkey" );
		} else if( go.name == "ButtonBuy" ) 
		{
				IAPStore.PurchaseProduct( productIdentifier );
			
		}
	}

	protected void onCloseClick( GameObject go )
	{
		close();
	}

	public override void Destroy ()
	{
		IAPStore.OnPurchaseSuccess -= PurchaseCompleted;
		IAPStore.OnValidateSuccess -= Validated;
		IAPStore.OnPurchaseCancelled -= PurchaseCancelled;
		IAPStore.OnPurchaseFailed -= PurchaseFailed;
		base.Destroy ();
    }
}
