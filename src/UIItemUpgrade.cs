/*
 * Shows one in-app purchase product with a buy button, and replaces the button with a check mark
 * once the product is owned. Init reads the purchase state from DataManager and subscribes to
 * IAPStore purchase successes; a success with a matching product ID marks it purchased, and
 * OnDestroy unsubscribes.
 */
using System;
using SydeTia;
using UnityEngine;

public class UIItemUpgrade : MonoBehaviour
{
	public UISprite SpriteIcon;
	public UISprite SpriteCheck;
	public UILabel LabelTitle;
	public UILabel LabelDesc;
	public UILabel LabelCost;
	public UIButton ButtonBuy;
	public DataManager db;
	public IProduct Product;
	
	public event Action<UIItemUpgrade> Clicked;
	
	private bool isPurchased = false;
	private bool initialized = false;

	void OnDestroy() {
		// Only cards that subscribed in Init unsubscribe, so the static event stops calling this
		// card once it is destroyed.
		if (initialized)
		{
			IAPStore.OnPurchaseSuccess -= PurchaseCompleted;
		}
	}
	
	public void Init()
	{
		db = DataManager.GetInstance();

        transform.localPosition = Vector3.zero; transform.localScale = Vector3.one;
		
		LabelTitle.text = Product.GetTitle();
		LabelDesc.text = Product.GetDescription();
		
		UIEventListener.Get(ButtonBuy.gameObject).onClick += onBuyClick;
	
		IsPurchased = db.IsProductPurchased(Product.GetProductID());
		
		IAPStore.OnPurchaseSuccess += PurchaseCompleted;
		initialized = true;
	}
	
	bool IsPurchased
	{
		get { return isPurchased; }
		set {
			isPurchased = value;
			if(isPurchased) {
				SpriteCheck.gameObject.SetActive(true);
				ButtonBuy.gameObject.SetActive(false);
			}else{
				SpriteCheck.gameObject.SetActive(false);
				ButtonBuy.gameObject.SetActive(true);
			}
		}
	}
	
	private void onBuyClick(GameObject go) {
		OnClicked();
	}
	
	protected void OnClicked()
	{
		Action<UIItemUpgrade> handler = Clicked;
		if (handler != null) {
			handler(this);
		}
	}

	/// <summary>
	/// Receives every successful purchase; transactions for other product IDs are ignored.
	/// </summary>
	private void PurchaseCompleted(ITransaction transaction) {
		if (transaction.GetProductID() == Product.GetProductID())
		{
			IsPurchased = true;
		}
	}
}
