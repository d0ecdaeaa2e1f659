/*
 * Builds the shop-picker window. Init instantiates the PanelShopSelection prefab under the wrapper
 * and caches its controls. It then maps each shop story ID to the items that the story's rewards
 * name, and draws the list and the gold amount. UpdateGrid adds one UIShop row per shop story,
 * gives each row its item list from shopitems, and marks the row whose ID matches the session's
 * last shop. Picking a selected row or pressing close both close this frame and ask the parent to
 * load a shop: the picked one, or the last one opened.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using DBEntities;
public class FrameShopSelection : TweenUIFrame {
	
	private UIPanel panelClip;
	private VerticalLayoutGroup grid;
	private Button btnClose;
	private Image sprGold;
	private Text lblGold;
	private PlayerData pData;
	
	private UnityEngine.Object itemPrefab;
	protected UIShop selectedShop;
	
	private string goldCoinLength;
	private GameObject goldCoinImage;
	
	private Camera uiCamera;
	private Camera clipCamera;
	
	private DataManager db;
	private List<Shop> shops;
	private List<DBEntities.Item> items;
	
	/// <summary>
	/// Keyed by shop story ID. It is filled once in Init and read by UpdateGrid, so every story
	/// that UpdateGrid lists needs an entry here.
	/// </summary>
	private Dictionary<int, List<DBEntities.Item>> shopitems = new Dictionary<int, List<DBEntities.Item>>();
	
	public FrameShopSelection () {
	}
	
	public override void Init (string name, ICommandHandler parent, GameObject wrapper) {
		
		GameObject fsGameObject = (GameObject)GameObject.Instantiate(Resources.Load("UI/UnityUIPrefabs/PanelShopSelection"));
		fsGameObject.name = "PanelShopSelection";
		fsGameObject.transform.SetParent(wrapper.transform);
		fsGameObject.transform.localPosition = new Vector3(0f,0f,-2f);;
		fsGameObject.transform.localScale = new Vector3(1f,1f,1f);
		
		db = DataManager.GetInstance();
		shops = db.GetAllShops();
		items = db.GetAllItems();
		
		base.Init (name, parent, fsGameObject);

		itemPrefab = Resources.Load("UI/UnityUIPrefabs/UIShop");
		
		grid = this.wrapper.transform.Find("PanelClip/PanelClipContents/Grid").GetComponent<VerticalLayoutGroup>();
		
		btnClose = this.wrapper.transform.Find("Top/ButtonClose").GetComponent<Button>();
		
		btnClose.onClick.AddListener(() => onCloseClick(btnClose.gameObject)); 
		
		goldCoinImage = this.wrapper.transform.Find("Top/Title/Gold").gameObject;
		lblGold = this.wrapper.transform.Find("Top/Title/Gold/LabelGold").GetComponent<Text>();
		sprGold = this.wrapper.transform.Find("Top/Title/Gold/SpriteGold").GetComponent<Image>();
		
		// Indexes every item by ID so rewards resolve without a scan. A later item with the same
		// ID overwrites the earlier one.
		var eqs = new Dictionary<int, DBEntities.Item>();
		
		foreach(DBEntities.Item item in items) {
			eqs[item.ID] = item;
		}
		
		var sh = GameData.GetAllShopStories();
		foreach(Story shop in sh) {
			shopitems[shop.ID] = new List<DBEntities.Item>();
			
			// A shop with no reward list still gets an empty entry, so UpdateGrid's lookup finds
			// it.
			if(shop.shopItems == null) 
				continue;
			
			foreach(RewardItem i in shop.shopItems) {
				// Rewards with an itemID of 0 or below are skipped. A positive ID that is missing
				// from the item table throws KeyNotFoundException.
				if(i.itemID > 0) {
					shopitems[shop.ID].Add(eqs[i.itemID]);
				}
			}
		}
		
		
		UpdateGrid ();
		UpdateGold ();
	}

	private void UpdateGold()
	{
		goldCoinLength = db.PlayerData.Gold.ToString();
		AdjustGoldCoinPosition (goldCoinLength.Length);
		lblGold.text = db.PlayerData.Gold.ToString();
	}
	
	/// <summary>
	/// Moves the gold group left as the amount gains digits: 10 units per digit up to five digits,
	/// then 15. For 1250 gold the string has length 4, giving x = 15. Lengths of nine or more, and
	/// any other length, fall to -55.
	/// </summary>
	private void AdjustGoldCoinPosition(int value)
	{
		switch (value) 
		{
		case 1:
			goldCoinImage.transform.localPosition = new Vector3(45f, 50f, 0f);
			break;
		case 2:
			goldCoinImage.transform.localPosition = new Vector3(35f, 50f, 0f);
			break;
		case 3:
			goldCoinImage.transform.localPosition = new Vector3(25f, 50f, 0f);
			break;
		case 4:
			goldCoinImage.transform.localPosition = new Vector3(15f, 50f, 0f);
			break;
		case 5:
			goldCoinImage.transform.localPosition = new Vector3(5f, 50f, 0f);
			break;
		case 6:
			goldCoinImage.transform.localPosition = new Vector3(-10f, 50f, 0f);
			break;
		case 7:
			goldCoinImage.transform.localPosition = new Vector3(-25f, 50f, 0f);
			break;
		case 8:
			goldCoinImage.transform.localPosition = new Vector3(-40f, 50f, 0f);
			break;
		case 9:
			goldCoinImage.transform.localPosition = new Vector3(-55f, 50f, 0f);
			break;
		default:
			goldCoinImage.transform.localPosition = new Vector3(-55f, 50f, 0f);
			break;
		}
	}
	
	private void ClearGrid()
	{
		// Children are hidden before Destroy because Unity destroys objects only at the end of the
		// frame. Without this the old rows would still show until then.
		foreach (Transform child in grid.transform) {
			child.gameObject.SetActive(false);
			UnityEngine.Object.Destroy(child.gameObject);
		}
	}
	
	private void UpdateGrid()
	{
		ClearGrid ();
		
		// Re-reads the shop stories instead of using the shops field. The shopitems lookup below
		// expects these same IDs.
		List<Story> shops = GameData.GetAllShopStories();
		
		foreach(Story item in shops) {
			GameObject goShop = (GameObject)GameObject.Instantiate(itemPrefab);
			goShop.name = "Shop";
			// Passing false keeps the prefab's local layout instead of preserving its world
			// position under the grid.
			goShop.transform.SetParent(grid.transform, false);
			
			// Only the row's Background child is moved to layer 9.
			goShop.transform.Find("Background").gameObject.layer = 9;
			
			UIShop s = goShop.GetComponent<UIShop>();
			s.Story = item;
			s.Items = shopitems[item.ID];
			s.Clicked += OnShopClicked;
			s.Init ();
			
			// Restores the highlight on the shop last opened in this session.
			if(Session.GetInstance().LastShopStoryID == item.ID) {
				s.Selected = true;
			}
		}
	}
	
	public void OnShopClicked(UIShop uiShop)
	{
		// Acts only when the row reports itself selected. The earlier selection is cleared so that
		// one row stays selected.
		if(uiShop.Selected) {
			if(selectedShop != null)
			{
				selectedShop.Selected = false;
			}
			
			selectedShop = uiShop;
			
			// The frame closes before the load command is sent to the parent.
			close();
			parent.Handle(new CommandLoadShop(this, selectedShop.Story.ID));
		}
		
	}
	
	private void onCloseClick(GameObject go)
	{
		close ();
		// Closing still sends a load command, which returns to the shop last opened in this
		// session.
		parent.Handle(new CommandLoadShop(this, Session.GetInstance().LastShopStoryID));
	} 
}
