/*
 * Runs the full-screen shop inventory. Init instantiates the PanelShopInv prefab, hides the game
 * menu, map buttons and scene, wires the buttons, and sizes a clipping camera for the scrolling
 * item grid. SetShop loads one story's shop rewards as ShopItems, orders them as
 * owned-and-equipped, owned, plain, then quest-linked, and passes them through SetItems to
 * UpdateGrid, which rebuilds one UIItem per entry. The slot buttons narrow filtered_items while
 * items keeps the full list, and Next and Previous call SetShop with a neighbouring story ID.
 * Closing by button or by device back restores the hidden game objects before the frame is
 * destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using DBEntities;
using System.Linq;

public class FrameShopUI : FullScreenUIFrame 
{
	private UnityEngine.Object itemPrefab;
	
	private UIPanel panel;
	private UIPanel panelClip;
	private GridLayoutGroup grid;
	
	private Button btnClose;
	private Button btnGold;
	private Button btnAll;
	private Button btnArmor;
	private Button btnBack;
	private Button btnHelm;
	private Button btnPet;
	private Button btnWeapon;
		
	private Text lblNoItems;
	
	/// <summary>
	/// Full list for the current shop. filtered_items is either this same list object or a slot
	/// subset of it.
	/// </summary>
	private List<ShopItem> items;
	
	protected List<ShopItem> filtered_items;
	
	protected UIItem selectedItem;
	
	private float curFullWidth;
	private float curFullHeight;
	
	private float clipHeight;
	
	private float clipTop;
	private float clipBot;
	
	private Camera uiCamera;
	private Camera clipCamera;
	
	protected Text lblTitle;
	private Button btnMoreShops;
	private Button btnNext;
	private Button btnPrevious;

	private Image sprGold;
	private Text lblGold;
	private Text lblItems;
	
	private string goldCoinLength;

	private static Color defaultColor = new Color(1f,1f,1f,1f);
	private static Color disabledColor = new Color(.5f,.5f,.5f,1f);
	
	protected DataManager db;
	private PlayerData pData;
	
	private Story story;	
	
	private GameObject gamePlayMenuButtons;
	private GameObject gamePlayPVPButtons;

	private GameObject goldCoinImage;
	
	private GameObject uiRoot;
	
	private float time;
	
	/// <summary>
	/// The UIItem components now in the grid, kept so Refresh can update each one without searching
	/// the hierarchy.
	/// </summary>
	private List<UIItem> uiitems = new List<UIItem>();
	
	public FrameShopUI () 
	{
		UIFrameType = UIFrame.Type.WINDOW;
		
		// Fetched at construction, before Init, and reused by SetShop and UpdateItemCount.
		db = DataManager.GetInstance();
		pData = db.PlayerData;
	}
	
	public override void Init (string name, ICommandHandler parent, GameObject wrapper) 
	{
		Debug.Log ("FrameShopUI Opened");
		
		GameObject fiGameObject = (GameObject)GameObject.Instantiate(Resources.Load("UI/UnityUIPrefabs/PanelShopInv"));

		base.Init (name, parent, fiGameObject);	
		
		Canvas canvas = fiGameObject.GetComponent<Canvas>();
		canvas.worldCamera = Camera.main;
		
		fiGameObject.name = "PanelShop";
		fiGameObject.transform.SetParent(wrapper.transform);
		fiGameObject.transform.localPosition = new Vector3(0f, 0f, -5f);
		fiGameObject.transform.localScale = new Vector3(0.004f, 0.004f, -1f);

		uiRoot = GameObject.Find("UIRoot");
		
		gamePlayMenuButtons = uiRoot.transform.Find("PanelGameMenu").gameObject;
		gamePlayMenuButtons.SetActive(false);
			
		// The map menu is found and hidden only when the game board is off. closeToGame uses the
		// same test because the field stays unset otherwise.
		if(!Main.isGameBoardEnabled) {
			gamePlayPVPButtons = uiRoot.transform.Find("PanelMapMenu").gameObject;
			gamePlayPVPButtons.SetActive(false);
		}
		
		Main.sceneGO.SetActive(false);
		
		time = Time.realtimeSinceStartup;
		
		grid = fiGameObject.transform.Find("PanelClip/PanelClipContents/Grid").GetComponent<GridLayoutGroup>();
		
		itemPrefab = Resources.Load("UI/UnityUIPrefabs/UIItem");
		
		btnClose = this.wrapper.transform.Find("Top/ButtonClose").GetComponent<Button>();
		btnClose.onClick.AddListener(() => onCloseClick(btnClose.gameObject));
		
		btnGold = this.wrapper.transform.Find("Top/Title/ButtonGold").GetComponent<Button>();
		btnGold.onClick.AddListener(() => OnGetGoldClick(btnGold.gameObject));
		
		btnAll = this.wrapper.transform.Find("Top/SortMenu/ButtonAll").GetComponent<Button>();
		btnAll.onClick.AddListener(() => OnAllSortClick(btnAll.gameObject));
		
		btnArmor = this.wrapper.transform.Find("Top/SortMenu/ButtonArmor").GetComponent<Button>();
		btnArmor.onClick.AddListener(() => OnArmorSortClick(btnArmor.gameObject));
		
		btnBack = this.wrapper.transform.Find("Top/SortMenu/ButtonBack").GetComponent<Button>();
		btnBack.onClick.AddListener(() => OnBackSortClick(btnBack.gameObject));
		
		btnHelm = this.wrapper.transform.Find("Top/SortMenu/ButtonHelm").GetComponent<Button>();
		btnHelm.onClick.AddListener(() => OnHelmSortClick(btnHelm.gameObject));
		
		btnPet = this.wrapper.transform.Find("Top/SortMenu/ButtonPet").GetComponent<Button>();
		btnPet.onClick.AddListener(() => OnPetSortClick(btnPet.gameObject));
		
		btnWeapon = this.wrapper.transform.Find("Top/SortMenu/ButtonWeapon").GetComponent<Button>();
		btnWeapon.onClick.AddListener(() => OnWeaponSortClick(btnWeapon.gameObject));
		
		lblNoItems = this.wrapper.transform.Find("Top/LabelNoItems").GetComponent<Text>();
		
		lblTitle = this.wrapper.transform.Find("Top/Title/LabelTitle").GetComponent<Text>();
		
		btnMoreShops = this.wrapper.transform.Find("Bottom/ButtonMoreShops").GetComponent<Button>();
		btnMoreShops.onClick.AddListener(() => onMoreShopsClick(btnMoreShops.gameObject));
		
		btnNext = this.wrapper.transform.Find("Bottom/ButtonNext").GetComponent<Button>();
		btnNext.onClick.AddListener(() => onNextClick(btnNext.gameObject));
		
		btnPrevious = this.wrapper.transform.Find("Bottom/ButtonPrev").GetComponent<Button>();
		btnPrevious.onClick.AddListener(() => onPreviousClick(btnPrevious.gameObject));

		lblItems = this.wrapper.transform.Find("Bottom/LabelShop").GetComponent<Text>();
		
		lblGold = this.wrapper.transform.Find("Top/Title/Gold/LabelGold").GetComponent<Text>();
		sprGold = this.wrapper.transform.Find("Top/Title/Gold/SpriteGold").GetComponent<Image>();
		goldCoinImage = this.wrapper.transform.Find("Top/Title/Gold").gameObject;
		
		Debug.Log ("NGUI items initialized: "+((Time.realtimeSinceStartup-time)*1000f));
		
		curFullWidth = 1536f;
		// Screen height in a 2048-wide reference space, scaled by 0.75 to match curFullWidth =
		// 0.75 × 2048. The 0.75 double keeps the division in floating point. On a 2048×1536 screen
		// this gives 1152.
		curFullHeight = (float)(0.75*Screen.height / Screen.width * 2048.0);
		
		float offset = curFullHeight/2f;
		// 821 units are held outside the clip area, 600 above and 221 below, so the 1152 example
		// leaves clipHeight = 331.
		clipHeight = curFullHeight - 821;
		
		clipTop = (offset-600)/offset;
		clipBot = (offset-600-clipHeight)/offset;
		
		clipCamera = this.wrapper.transform.Find("ClipCamera").GetComponent<Camera>();
		// The viewport starts 221/curFullHeight from the bottom, since curFullHeight − clipHeight
		// − 600 is always 221. It is clipHeight/curFullHeight tall; for 1152 that is about 0.19
		// and 0.29.
		clipCamera.rect = new Rect(0f,(curFullHeight-clipHeight-600)/curFullHeight,1f,clipHeight/curFullHeight);
		
		// Shrinking the orthographic size by the viewport's height fraction keeps world units per
		// pixel as they were at full-screen size, so the grid is not stretched.
		clipCamera.orthographicSize *= clipCamera.rect.height;
		clipCamera.transform.localPosition = new Vector3(0f, -190f, 0f);
		
		uiCamera = Camera.main;
		
		isClosable = true;
		
		UpdateGold();
	}
	
	private void UpdateGold()
	{
		goldCoinLength = db.PlayerData.Gold.ToString();
		AdjustGoldCoinPosition (goldCoinLength.Length);
		lblGold.text = db.PlayerData.Gold.ToString();
	}
	
	/// <summary>
	/// Uses the same digit-count table as the shop picker, but at y = 75. For example, 12345 gold
	/// has five digits and puts the group at x = 5; nine or more digits stay at -55.
	/// </summary>
	private void AdjustGoldCoinPosition(int value)
	{
		switch (value) 
		{
		case 1:
			goldCoinImage.transform.localPosition = new Vector3(45f, 75f, 0f);
			break;
		case 2:
			goldCoinImage.transform.localPosition = new Vector3(35f, 75f, 0f);
			break;
		case 3:
			goldCoinImage.transform.localPosition = new Vector3(25f, 75f, 0f);
			break;
		case 4:
			goldCoinImage.transform.localPosition = new Vector3(15f, 75f, 0f);
			break;
		case 5:
			goldCoinImage.transform.localPosition = new Vector3(5f, 75f, 0f);
			break;
		case 6:
			goldCoinImage.transform.localPosition = new Vector3(-10f, 75f, 0f);
			break;
		case 7:
			goldCoinImage.transform.localPosition = new Vector3(-25f, 75f, 0f);
			break;
		case 8:
			goldCoinImage.transform.localPosition = new Vector3(-40f, 75f, 0f);
			break;
		case 9:
			goldCoinImage.transform.localPosition = new Vector3(-55f, 75f, 0f);
			break;
		default:
			goldCoinImage.transform.localPosition = new Vector3(-55f, 75f, 0f);
			break;
		}
	}
	
	/// <summary>
	/// items and filtered_items become the same list object, so the grid starts unfiltered.
	/// </summary>
	public void SetItems(List<ShopItem> items)
	{		
		this.items = items;
		this.filtered_items = items;
		UpdateGrid ();
	}
	
	private void ClearGrid()
	{
		uiitems.Clear ();
		
		// Hidden first because Destroy only takes effect at the end of the frame.
		foreach (Transform child in grid.transform) {
			child.gameObject.SetActive(false);
			UnityEngine.Object.Destroy(child.gameObject);
		}
	}
	
	private void UpdateGrid()
	{
		ClearGrid ();
		
		// The empty label shows only when the current list has nothing, including a slot filter
		// that matches no items.
		lblNoItems.gameObject.SetActive(filtered_items.Count == 0);
		
		for (int j = 0; j < filtered_items.Count; j++) {
			ShopItem item = filtered_items[j];
			GameObject goItem = (GameObject)GameObject.Instantiate(itemPrefab);
			goItem.name = "Item_"+j;
			// Parented without resetting world position, so local position and scale are forced
			// back to zero and one right after.
			goItem.transform.SetParent(grid.transform);
			goItem.transform.localPosition = Vector3.zero;
			goItem.transform.localScale = Vector3.one;
			
			// Item backgrounds go on layer 8, unlike the layer 9 used for shop rows.
			goItem.transform.Find("Background").gameObject.layer = 8;
			
			UIItem e = goItem.GetComponent<UIItem>();
			e.ShopItem = item;
			e.Clicked += OnItemClick;
			e.Init ();
			
			uiitems.Add(e);
		}
	}
	
	private void OnItemClick(UIItem uiItem)
	{
		selectedItem = uiItem;
		ShowPreview();
	}
	
	private void SetFilter(EquipSlots es)
	{
		// Builds a fresh list, so filtering never changes items. Entries keep their SetShop order.
		filtered_items = new List<ShopItem>();
		
		foreach (ShopItem i in items) {
			if(i.Item.Slot == es)
			{
				filtered_items.Add (i);
			}
		}
		
		UpdateGrid ();
	}
	
	private void OnGetGoldClick(GameObject go)
	{	
		AudioMan.GetInstance().play ("btn-click");
		UIManager.GetInstance().Recevier(new CommandLoadStore(this, "GOLD"));
	}
	
	private void OnAllSortClick(GameObject go)
	{
		// Points back at the full list rather than copying it.
		filtered_items = items;	
		AudioMan.GetInstance().play ("btn-click");
		UpdateGrid ();
	}
	
	private void OnArmorSortClick(GameObject go)
	{
		AudioMan.GetInstance().play ("btn-click");
		SetFilter (EquipSlots.ARMOR);
	}
	
	private void OnHelmSortClick(GameObject go)
	{
		AudioMan.GetInstance().play ("btn-click");
		SetFilter (EquipSlots.HELM);
	}
	
	private void OnBackSortClick(GameObject go)
	{
		AudioMan.GetInstance().play ("btn-click");
		SetFilter (EquipSlots.BACK);
	}
	
	private void OnWeaponSortClick(GameObject go)
	{
		AudioMan.GetInstance().play ("btn-click");
		SetFilter (EquipSlots.WEAPON);
	}
	
	private void OnPetSortClick(GameObject go)
	{
		AudioMan.GetInstance().play ("btn-click");
		SetFilter (EquipSlots.PET);
	}
	
	private void onCloseClick(GameObject go) 
	{
		AudioMan.GetInstance().play ("btn-click");
		closeToGame();
	}
	
	protected override void DeviceBack ()
	{
		// Ignored unless this frame is the current window and is closable.
		if(UIManager.GetInstance().CurrentWindow == this && isClosable) {
			closeToGame();
		}
	}
	
	/// <summary>
	/// Shows the game menu, the map buttons (when off the board) and the scene again, then closes.
	/// </summary>
	private void closeToGame()
	{
		gamePlayMenuButtons.SetActive(true);
		
		if(!Main.isGameBoardEnabled) 
		{
			gamePlayPVPButtons.SetActive(true);
		}
		
		Main.sceneGO.SetActive(true);
		
		close ();
	}
	
	/// <summary>
	/// Unloads unused assets before the frame is destroyed.
	/// </summary>
	public void close()
	{
		Resources.UnloadUnusedAssets();
		Destroy ();
	}
	
	/// <summary>
	/// Redraws each grid item, the gold label and the owned count. It relies on SetShop having
	/// already set story and items.
	/// </summary>
	public override void Refresh()
	{
		foreach (UIItem i in uiitems) {
			i.Refresh();
		}
		
		UpdateGold ();
		UpdateItemCount();
	}
	
	private void UpdateItemCount()
	{
		int icount = 0;
		
		// Counts across the whole shop list, not the filtered one, so the total matches SetShop's
		// label.
		foreach (ShopItem i in items) {
			if(pData.HasItem (i.Item))
			{
				icount++;
			}
		}
		
		lblItems.text = story.Name + " Items\n"+icount+"/"+items.Count;
	}
	
	public RenderTexture CaptureScreen ()
	{
		// resolutionFactor maps the 1536-wide reference back to real pixels, so the texture comes
		// out at screen size. On 2048×1536, a factor of 0.75 gives 2048 by 1152/0.75 = 1536.
		float resolutionFactor = curFullWidth / (float)Screen.width;
		RenderTexture tmp = new RenderTexture ((int)(curFullWidth / resolutionFactor), (int)(curFullHeight / resolutionFactor), 24);
		
		Main.MainCamera.targetTexture = tmp;
		Main.MainCamera.Render();
		Main.MainCamera.targetTexture = null;
		
		// The clip camera renders second into the same texture, drawing the grid over its viewport
		// band of the main camera's image.
		clipCamera.targetTexture = tmp;
		clipCamera.Render();
		clipCamera.targetTexture = null;
		
		// The texture goes to the caller and is not released here.
		return tmp;
	}
	
	private void onMoreShopsClick(GameObject go)	
	{
		AudioMan.GetInstance().play ("btn-click");
		close();
        // The frame is destroyed before the parent handles the command.
        parent.Handle(new Command(Commands.LoadShopSelection, this));
	}
	
	private void onPreviousClick(GameObject go)
	{
		AudioMan.GetInstance().play ("btn-click");
		
		int id = story.ID - 1;
		
		// Story IDs skip 0: from ID 1 the previous shop is -1, and from -1 the next one is 1.
		if(id == 0)
			id--;
		
		SetShop(id);
	}
	
	private void onNextClick(GameObject go)
	{
		AudioMan.GetInstance().play("btn-click");
		
		int id = story.ID + 1;
		
		if(id == 0)
			id++;
		
		SetShop(id);
	}
	
	protected void ShowPreview()
	{
		RenderTexture tmp = CaptureScreen ();
		
		// IndexOf finds the clicked entry by reference, as ShopItem does not override Equals,
		// giving its position within the current filter.
		UIManager.GetInstance().ShowShopPreview(filtered_items, filtered_items.IndexOf(selectedItem.ShopItem), tmp);
	}
	
	public void SetShop(int StoryID)
	{	
		Resources.UnloadUnusedAssets();
		
		float time = Time.realtimeSinceStartup;
		
		story = GameData.GetStory(StoryID);
		
		// ToDictionary throws if the story returns two items with the same ID.
		Dictionary<int, DBEntities.Item> equipmentDict = db.GetStoryItems(StoryID).ToDictionary(x => x.ID, x => x);
		
		int icount = 0;
		
		SortedList<string,ShopItem> sortedItems = new SortedList<string, ShopItem>();
		
		for (int i=0; i<story.shopItems.Count; i++) 
		{
			RewardItem reward = story.shopItems[i];
			
			// Rewards with no positive item ID, or whose item is missing from the story list, are
			// left out of the shop.
			if(reward.itemID > 0 && equipmentDict.ContainsKey(reward.itemID))
			{
				int cost = reward.costGold;

				ShopItem shopItem = new ShopItem(equipmentDict[reward.itemID], cost, reward.statReward, reward.requiredUpgrade, reward.requiredRank);
				
				if(reward.QuestID > 0) {
					// Quests is indexed directly, so a QuestID it does not hold throws.
					shopItem.Quest = GameData.Quests[reward.QuestID];
				}
				
				// The key's leading digit groups the entries: 0 owned and equipped, 1 owned, 2 not
				// owned, 3 not owned and tied to a quest. The four-digit index keeps reward order
				// within a group, so reward 7, owned but not equipped, becomes 1Item_0007.
				string name;
				
				if(pData.HasItem(shopItem.Item)) {
					
					icount++;
					
					if(pData.IsItemEquipped(shopItem.Item)) {
						name = "0Item_"+i.ToString("0000");
					} else {
						name = "1Item_"+i.ToString("0000");
					}
				} else if(shopItem.Quest == null) {
					
					name = "2Item_"+i.ToString("0000");
					
				} else {
					name = "3Item_"+i.ToString("0000");
				}
				
				sortedItems.Add(name, shopItem);
			}
		}
		
		lblTitle.text = story.Name;
		// Shows owned over listed, so 3 owned of 12 listed gives the story name, " Items", a line
		// break and 3/12.
		lblItems.text = story.Name + " Items\n"+icount+"/"+sortedItems.Count;
		
		Debug.Log ("Set Shop: "+((Time.realtimeSinceStartup-time)*1000f));
		
		// Previous stops at story -4, and Next stops at the session's current story.
		btnPrevious.enabled = story.ID > -4;
		btnNext.enabled = story.ID < Session.GetInstance().currentStory.ID;

		// enabled only carries the computed flag. The button is re-enabled, then shown as
		// non-interactable with its BoxCollider turned off.
		if(!btnPrevious.enabled) {
			btnPrevious.enabled = true;
			btnPrevious.interactable = false;
			btnPrevious.transform.GetComponent<BoxCollider>().enabled = false;
		} else {
			btnPrevious.interactable = true;
			btnPrevious.transform.GetComponent<BoxCollider>().enabled = true;
		}
		
		if(!btnNext.enabled) {
			btnNext.enabled = true;
			btnNext.interactable = false;
			btnNext.transform.GetComponent<BoxCollider>().enabled = false;
		} else {
			btnNext.interactable = true;
			btnNext.transform.GetComponent<BoxCollider>().enabled = true;
		}
		
		// SetItems rebuilds the grid from the sorted values, which resets any slot filter.
		SetItems(sortedItems.Values.ToList());
	}
}
