/*
 * Displays one shop item as a card with a 3D item preview and a cost or ownership label, and
 * raises Clicked once the preview is ready. Init asks Assets for the item's texture with this card
 * as listener; the texture comes either at once in the response or later through Notify, and both
 * paths end in setTexture. setTexture first calls Refresh to fill the labels from PlayerData, then
 * builds the preview, hides the spinner and sets the flag that OnClick checks. OnDestroy
 * unregisters the card from Assets.
 */
using System;
using System.Collections.Generic;
using DBEntities;
using UnityEngine;
using UnityEngine.UI;

// UIItem: Our item in the myHeroes/Character screen, with a button
// which will indicate the currently equipped state of in item
public class UIItem : MonoBehaviour, INotify
{
	public ShopItem ShopItem;
	
	public event Action<UIItem> Clicked;
	
	public GameObject Cost;
	public Image Background;

	public Image SpriteStatus;
	public Image SpriteStar;
	public Image SpriteCoin;
	public Image SpriteLock;
	public Text LabelCost;
	public Text LabelPower;

	public static Color Green = new Color(96/255f, 167/255f, 77/255f);
	public static Color Red = new Color(255/255f, 158/255f, 158/255f);
	public static Color Yellow = new Color(255/255f, 198/255f, 117/255f);

	private static Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);
	
	private Assets assets;
	private PlayerData playerData;
	protected GameObject panelShopContentsObj;
	public FrameShopUI objRef;

	/// <summary>
	/// Set only at the end of setTexture; until then OnClick drops clicks, so a card whose texture
	/// never arrives never raises Clicked.
	/// </summary>
	private bool isItemLoaded = false;
	
	void OnDestroy()
	{
		// assets is assigned only in Init, so a card that was never initialised skips
		// unregistering; unregistering keeps Assets from notifying a destroyed card.
		if (assets != null)
		{
			assets.RemoveCallbacks(this);
		}
	}
	
	public void Init() {
		assets = Assets.GetInstance();
		playerData = DataManager.GetInstance().PlayerData;

		LabelPower.gameObject.SetActive(false);
		Cost.SetActive(false);
		
		// Listing this card as listener lets Assets call Notify when loading finishes; a non-null
		// response that already holds a texture is applied immediately.
		AssetResponse response = assets.GetStreamingAsset(AssetPath.GetItemTexture(ShopItem.Item, "M"), new List<INotify>() { this });
		if(response != null && response.tex2D != null)
			setTexture(response.tex2D);
	}
	
	public void Refresh() {
		NGUITools.SetActive(SpriteStatus.gameObject, playerData.HasItem(ShopItem.Item));
		

		// Power is the sum of the five stat fields, so hp 10, magic 5 and the rest 0 shows "+ 15
		// POWER"; items without Stats keep the label hidden from Init.
		if(ShopItem.Stats != null) {
			LabelPower.text = "+ " + (ShopItem.Stats.hp + ShopItem.Stats.magic + ShopItem.Stats.pet + ShopItem.Stats.potion + ShopItem.Stats.weapon) + " POWER";
			LabelPower.gameObject.SetActive(true);
		}
		
		if(playerData.IsItemEquipped(ShopItem.Item)) {
			SpriteStar.gameObject.SetActive(true);
		}

		if(playerData.HasItem(ShopItem.Item)) {
			Cost.SetActive(true);
			Background.color = UIItem.Green;

			SpriteStatus.GetComponent<Image>().sprite = Resources.Load<Sprite>("UnityUIImages/BG Green Check");
			SpriteCoin.GetComponent<Image>().sprite = Resources.Load<Sprite>("UnityUIImages/BG Green Check");
			if(playerData.IsItemEquipped(ShopItem.Item)) {
				LabelCost.color = new Color(58/255f,178/255f,0);
				LabelCost.text = "Equipped";
			} else {
				LabelCost.color = new Color(58/255f,178/255f,0);
				LabelCost.text = "Owned";
			}
			
		} else {
			Cost.SetActive(true);
			// An unowned item takes the first lock that applies, in this order: PvP rank, quest,
			// the two upgrade requirements, then price. The rank lock needs a positive
			// requiredRank above the id of the rank for the player's trophies, e.g. requiredRank 3
			// against rank id 2.
			if (ShopItem.requiredRank > 0 && PVPRanks.currentRank(playerData.Trophies).id < ShopItem.requiredRank)
			{
				SpriteCoin.GetComponent<Image>().sprite =
					Resources.Load<Sprite>("UnityUIImages/lock_64x64");
				LabelCost.text = "PvP Item";
			}
			else if (ShopItem.Quest != null)
			{
				SpriteCoin.GetComponent<Image>().sprite = Resources.Load<Sprite>("UnityUIImages/lock_64x64");
				LabelCost.text = "Quest Item";
			} else if(ShopItem.requiredUpgrade == 1 && !playerData.HasUpgrade(1)) {
				SpriteCoin.GetComponent<Image>().sprite = Resources.Load<Sprite>("UnityUIImages/lock_64x64");
				LabelCost.text = "Founder Item";
			} else if(ShopItem.requiredUpgrade == 2 && !playerData.HasUpgrade(21) && !playerData.HasUpgrade(1)) {
				SpriteCoin.GetComponent<Image>().sprite = Resources.Load<Sprite>("UnityUIImages/lock_64x64");
				LabelCost.text = "DragonSlayer Item";
			} else {
				// With no lock the price is shown, in red when Gold is below Cost; at Cost 500,
				// 499 gold turns it red while exactly 500 counts as affordable.
				bool hasCost = playerData.Gold >= ShopItem.Cost;
				
				if(hasCost) {
					LabelCost.text = ShopItem.Cost.ToString();
				} else {
					LabelCost.color = new Color(253 / 255f, 2 / 255f, 2 / 255f);
					LabelCost.text = ShopItem.Cost.ToString();
				}
			}
		}

		LabelCost.transform.localScale = new Vector3(1f,1f, (1f));
		SpriteStatus.gameObject.SetActive(false);
		SpriteStar.gameObject.SetActive(false);
	}
	
	private void setTexture(Texture2D tex) {
			
		Refresh();
		GameObject itemObj;
		// Each slot picks a prefab and placement: Armor and Pet have their own prefabs scaled near
		// 1 to 2, while Hat, Talisman and every other slot share one prefab scaled in the
		// hundreds. Each preview is named ItemDisplay, parented to this card and moved to the
		// CustomUI layer.
		switch(ShopItem.Item.Slot) {
			case EquipSlots.Armor :
				itemObj = (GameObject)Instantiate(assets.GetResource("UI/Prefabs/ItemDisplay-Armor"));
				itemObj.name = "ItemDisplay";
				itemObj.transform.SetParent(transform);
				itemObj.transform.localPosition = new Vector3(0f, -80f, -150f);
				itemObj.transform.localScale = new Vector3(1.2f, 1.2f, 1f);
				itemObj.gameObject.layer = LayerMask.NameToLayer("CustomUI");
				break;
			case EquipSlots.Pet :
				itemObj = (GameObject)Instantiate(assets.GetResource("UI/Prefabs/ItemDisplay-Pet"));
				itemObj.name = "ItemDisplay";
				itemObj.transform.SetParent(transform);
				itemObj.transform.localPosition = new Vector3(0f, -100f, -150f);
				itemObj.transform.localScale = new Vector3(2f, 2f, 1f);
				itemObj.gameObject.layer = LayerMask.NameToLayer("CustomUI");
				break;
			case EquipSlots.Hat :
				itemObj = (GameObject)Instantiate(assets.GetResource("UI/Prefabs/ItemDisplay"));
				itemObj.name = "ItemDisplay";
				itemObj.transform.SetParent(transform);
				itemObj.transform.localPosition = new Vector3(-115f, -130f, -150f);
				itemObj.transform.localScale = new Vector3(197f, 365f, 0f);
				itemObj.gameObject.layer = LayerMask.NameToLayer("CustomUI");
				break;
			case EquipSlots.Talisman :
				itemObj = (GameObject)Instantiate(assets.GetResource("UI/Prefabs/ItemDisplay"));
				itemObj.name = "ItemDisplay";
				itemObj.transform.SetParent(transform);
				itemObj.transform.localPosition = new Vector3(-200f, -100f, -150f);
				itemObj.transform.localScale = new Vector3(329f, 329f, 0f);
				itemObj.gameObject.layer = LayerMask.NameToLayer("CustomUI");
				break;
			default :
				itemObj = (GameObject)Instantiate(assets.GetResource("UI/Prefabs/ItemDisplay"));
				itemObj.name = "ItemDisplay";
				itemObj.transform.SetParent(transform);
				itemObj.transform.localPosition = new Vector3(-175f, -100f, -150f);
				itemObj.transform.localScale = new Vector3(296f, 296f, 0f);
				itemObj.gameObject.layer = LayerMask.NameToLayer("CustomUI");
				break;
		}

		// The material asset is instantiated so that setting mainTexture changes only this card's
		// copy, not every preview sharing the asset.
		Material m = (Material)Instantiate(assets.GetResource("UI/Materials/Item"));
		itemObj.GetComponent<MeshRenderer>().material = m;
		m.mainTexture = tex;

		transform.Find("Spinner").gameObject.SetActive(false);
		isItemLoaded = true;
	}
	
	public void OnClick() {
		if(isItemLoaded){
					OnClicked();
				}
	}
	
	/// <summary>
	/// Only "status_loaded" is handled; its body is cast to AssetResponse and the texture goes to
	/// setTexture, while other event types are ignored.
	/// </summary>
	public void Notify(EventGeneric e) {
		switch(e.type) {
			case "status_loaded" :
				AssetResponse ar = (AssetResponse)e.body;
				setTexture(ar.tex2D);
				break;
		}
	}

	protected void OnClicked()
	{
		Action<UIItem> handler = Clicked;
		if (handler != null) {
			handler(this);
		}
	}
}
