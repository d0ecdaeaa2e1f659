/*
 * Shows a shop item previewed on the player: it builds a player avatar and a pet avatar from a
 * cloned copy of the player data with the selected item equipped, then shows the item's name,
 * stats, cost or unlock requirement and a buy or equip button. Next and previous step through
 * items with wrap-around, and each step reloads the avatar and the item labels. Init reads the
 * selected item, so items must be non-empty and selected a valid index before it runs. Buying and
 * equipping go through DataManager, and their callbacks refresh the labels and the gold count.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using DBEntities;

public sealed class FramePreviewUI : TweenUIFrame
{
	private Button btnClose;
	private Button btnAction;
	private Button btnBuyGold;
	private Button btnBuyGold1;
	private Button btnBuyGold2;
	private Button btnBuyGold3;
	private Button btnNext;
	private Button btnPrev;

	private Text lblAction;
	private Text lblName;
	private Text lblCost;
	private Text lblQuest;
	private Text lblGold;
	private Text lblStatus;
	private Text lblWeaponStat;
	private Text lblMagicStat;
	private Text lblPetStat;
	private Text lblPotionStat;
	private Text lblHPStat;

	private Image sprCostCoin;
	private Image sprIconType;
	private Image sprGold;

	private string goldCoinLength;
	private GameObject goldCoinImage;
	private GameObject goCost;

	/// <summary>
	/// Set from outside before Init; every item-dependent method reads items[selected] through
	/// shopItem.
	/// </summary>
	public List<ShopItem> items;
	public int selected;
	/// <summary>
	/// Scale of the background quad; the width is fixed and the height follows the screen aspect
	/// ratio.
	/// </summary>
	private float curFullWidth;
	private float curFullHeight;

	private PlayerData pData;
	/// <summary>
	/// Throwaway copy of the player data with the previewed item equipped; the real data stays in
	/// pData.
	/// </summary>
	private EntityData data;
	private CustomizableAvatar avt;
	private Avatar petAvatar;
	public RenderTexture bgRT;

	private DataManager db;

	public override void Init(string name, ICommandHandler parent, GameObject wrapper)
	{
		var prefab = (GameObject)GameObject.Instantiate(Resources.Load("UI/UnityUIPrefabs/PanelPreview"));
		prefab.GetComponent<Canvas>().worldCamera = Camera.main;
		prefab.name = "PanelPreview";
		prefab.transform.SetParent(wrapper.transform);
		prefab.transform.localPosition = new Vector3(0f, 0f, -2.0f);
		prefab.transform.localScale = new Vector3(0.004f, 0.004f, -1f);

		base.Init(name, parent, prefab);

		//load in data first before setting up *for avatar loading*
		db = DataManager.GetInstance();

		curFullWidth = 1536f;
		// For a 1920x1080 screen this is 0.75 * 1080 / 1920 * 2048 = 864.
		curFullHeight = (float)(0.75*Screen.height/Screen.width*2048.0);

		btnClose = this.wrapper.transform.Find("Anchor/ButtonClose").GetComponent<Button>();
		btnClose.onClick.AddListener(() => {onCloseClick(btnClose.gameObject);} );

		lblAction = this.wrapper.transform.Find("Anchor/ButtonAction/Label").GetComponent<Text>();
		lblName = this.wrapper.transform.Find("Anchor/LabelName").GetComponent<Text>();
		goCost = this.wrapper.transform.Find("Anchor/Cost").gameObject;
		lblCost = this.wrapper.transform.Find("Anchor/Cost/LabelCost").GetComponent<Text>();
		sprCostCoin = this.wrapper.transform.Find("Anchor/Cost/SpriteCoin").GetComponent<Image>();
		lblQuest = this.wrapper.transform.Find("Anchor/LabelQuest").GetComponent<Text>();
		lblStatus = this.wrapper.transform.Find("Anchor/LabelStatus").GetComponent<Text>();
		btnAction = this.wrapper.transform.Find("Anchor/ButtonAction").GetComponent<Button>();
		btnAction.onClick.AddListener(() => {onActionClick(btnAction.gameObject);} );
		btnNext = this.wrapper.transform.Find("Anchor/ButtonNext").GetComponent<Button>();
		btnNext.onClick.AddListener(() => {onNextClick(btnNext.gameObject);} );
		btnPrev = this.wrapper.transform.Find("Anchor/ButtonPrev").GetComponent<Button>();
		btnPrev.onClick.AddListener(() => {onPrevClick(btnPrev.gameObject);} );

		//Show Gold
		goldCoinImage = this.wrapper.transform.Find("Anchor/AddGold/Gold").gameObject;
		lblGold = this.wrapper.transform.Find("Anchor/AddGold/Gold/LabelGold").GetComponent<Text>();
		sprGold = this.wrapper.transform.Find("Anchor/AddGold/Gold/SpriteGold").GetComponent<Image>();
		btnBuyGold = this.wrapper.transform.Find("Anchor/AddGold/ButtonGold").GetComponent<Button>();
		btnBuyGold.onClick.AddListener(()=>{OnGetGoldClick(btnBuyGold.gameObject);} );

		//stats
		lblWeaponStat = this.wrapper.transform.Find("Anchor/Stats/Stat1/Label").GetComponent<Text>();
		lblMagicStat = this.wrapper.transform.Find("Anchor/Stats/Stat2/Label").GetComponent<Text>();
		lblPetStat = this.wrapper.transform.Find("Anchor/Stats/Stat3/Label").GetComponent<Text>();
		lblPotionStat = this.wrapper.transform.Find("Anchor/Stats/Stat4/Label").GetComponent<Text>();
		lblHPStat = this.wrapper.transform.Find("Anchor/Stats/Stat5/Label").GetComponent<Text>();

		sprIconType = this.wrapper.transform.Find("Anchor/Sprite (Icon)").GetComponent<Image>();
		

		// Holds the live player data, so stats, ownership and gold checks reflect the player and
		// not the preview copy.
		pData = db.PlayerData;

		//setup avatar to preview
		data = db.PlayerData.Clone();
		Entity entity = new Entity(data);

		var avatarObj = new GameObject("Avatar");
		avt = avatarObj.AddComponent<CustomizableAvatar>();
		// Both avatars share this one entity built on the cloned data.
		avt.entity = entity;
		avt.SkeletonTypeID = data.SkeletonTypeID;
		avt.Init();
		avt.transform.SetParent(this.wrapper.transform);
		avt.gameObject.layer = 8;

		avt.transform.localPosition = new Vector3(0, -93f, -1f);
		avt.transform.localScale = new Vector3(1.75f, 1.75f,1f);
		// Both load handlers point to OnAvatarLoad, which removes itself after the first call.
		avt.OnLoadComplete += OnAvatarLoad;

		var petObj = new GameObject("PetAvatar");
		petAvatar = petObj.AddComponent<Avatar>();
		petAvatar.entity = entity;
		petAvatar.SkeletonTypeID = 3;
		petAvatar.isPet = true;
		petAvatar.Init();
		petAvatar.transform.SetParent(this.wrapper.transform);
		petAvatar.gameObject.layer = 8;
		petAvatar.transform.localPosition = new Vector3(-325f, -175f, -2f);
		petAvatar.transform.localScale = new Vector3(2.5f, 2.5f, 1f);
		petAvatar.OnLoadComplete += OnAvatarLoad;

		var quad = this.wrapper.transform.Find("QuadBG").gameObject;
		quad.transform.localPosition = new Vector3(0f, 0f, 1f);
		quad.transform.rotation = Quaternion.Euler(0, 0, 0);
		quad.transform.localScale = new Vector3 (curFullWidth, curFullHeight, 1f);
		// This writes the render texture into a shared material, so every renderer using that
		// material shows it too.
		quad.GetComponent<Renderer>().sharedMaterial.mainTexture = bgRT;

		// These need the labels and avatars found above, so they must come after them.
		refreshAvatar();
		UpdateItemInfo();
		UpdateGold();
		
		isClosable = true;

		AudioMan audio = AudioMan.GetInstance();
		// Registers the "equip" clip that OnDBEquipComplete plays later.
		audio.addTrack(new AudioTrack("equip", (AudioClip)Resources.Load("Global/Audio/Clips/equip"), TrackType.SFX, 0.8f));
	}

	ShopItem shopItem{
		get{
			return items[selected];
		}
	}

	private void onNextClick(GameObject go){
		// With 5 items, index 4 wraps to (4 + 1) % 5 = 0.
		selected = (selected + 1) % items.Count;
		refreshAvatar();
		UpdateItemInfo();
		Resources.UnloadUnusedAssets();
	}

	private void onPrevClick(GameObject go){
		// Adding items.Count keeps the value non-negative: from 0 with 5 items, (0 - 1 + 5) % 5 =
		// 4.
		selected = (selected - 1 + items.Count) % items.Count;
		refreshAvatar();
		UpdateItemInfo();
		Resources.UnloadUnusedAssets();
	}

	private void refreshAvatar(){

		// Clones again on every refresh so the preview starts from the player's current gear and
		// not from the last previewed item.
		data = db.PlayerData.Clone();
		data.EquipItem(shopItem.Item);
		
		avt.Load(data);//Show Avatar

		// The pet check uses the equipped copy, so previewing a pet item makes the pet avatar
		// appear.
		if(data.Pet > 0){
			petAvatar.gameObject.SetActive(true);
			Item pet = db.GetItem(data.Pet);
			petAvatar.Load(AssetPath.GetItemTexture(pet, data.Gender), 3);
		}else{
			petAvatar.gameObject.SetActive(false);
		}
	}


	private void UpdateItemInfo(){
		//Reset Status
		lblStatus.text = string.Empty;
		//set item name
		lblName.text = shopItem.Item.Name;

		sprIconType.GetComponent<Image>().sprite = Resources.Load<Sprite> ("UnityUIImages/Icon-" + shopItem.Item.Slot.ToString());

		//stats info
		lblWeaponStat.text = pData.StatWeapon.ToString();
		lblMagicStat.text = pData.StatMagic.ToString();
		lblPetStat.text = pData.StatPet.ToString();
		lblPotionStat.text = pData.StatPotion.ToString();
		lblHPStat.text = pData.StatHP.ToString();


		//item value info
		if(pData.HasItem(shopItem.Item)){

			if(pData.IsItemEquipped(shopItem.Item)){
				sprCostCoin.GetComponent<Image>().sprite =Resources.Load<Sprite> ("UnityUIImages/BG Green Check");
				lblCost.color = new Color32(58,178,0,255);
				lblCost.text = "Equipped";
			}else{
				lblCost.color = new Color32(58,178,0,255);
				lblCost.text = "Owned";
			}
			
		}else{
			//stat show
			if(shopItem.Stats != null){
				if(shopItem.Stats.weapon > 0) lblWeaponStat.text += " <color=#00ff00ff>+" + shopItem.Stats.weapon + "</color>";
				if(shopItem.Stats.magic > 0) lblMagicStat.text += " <color=#00ff00ff>+" + shopItem.Stats.magic + "</color>";
				if(shopItem.Stats.pet > 0) lblPetStat.text += " <color=#00ff00ff>+" + shopItem.Stats.pet + "</color>";
				if(shopItem.Stats.potion > 0) lblPotionStat.text += " <color=#00ff00ff>+" + shopItem.Stats.potion + "</color>";
				if(shopItem.Stats.hp > 0) lblHPStat.text += " <color=#00ff00ff>+" + shopItem.Stats.hp + "</color>";
			}

			sprCostCoin.GetComponent<Image>().sprite =Resources.Load<Sprite> ("UnityUIImages/GoldCoin");
			if(pData.Gold >= shopItem.Cost){
				lblCost.color = Color.white;
				lblCost.text = shopItem.Cost.ToString();
			}else{
				//not enough gold
				lblCost.color = Color.red;
				lblCost.text = shopItem.Cost.ToString();
			}
		}

		// The quest label replaces the cost when an unowned item comes from a quest, or when the
		// player's PvP rank id is below the required rank.
		if ((!pData.HasItem(shopItem.Item) && shopItem.Quest != null) || (shopItem.requiredRank > 0 && PVPRanks.currentRank(pData.Trophies).id < shopItem.requiredRank)) {
			lblQuest.gameObject.SetActive (true);
			goCost.SetActive (false);
			if(shopItem.requiredRank > 0 && PVPRanks.currentRank(pData.Trophies).id < shopItem.requiredRank){
				lblQuest.text = "<color=#FF0000FF>Requires PvP Title "+PVPRanks.GetRankByID(shopItem.requiredRank).label+"</color>";
			}
		} else {
			lblQuest.gameObject.SetActive (false);
			goCost.SetActive (true);
		}

		// These upgrade checks run after the block above, so they can change its label and its
		// visibility choice.
		if(shopItem.requiredUpgrade == 1 && !pData.HasUpgrade(1)) {
			lblQuest.text = "<color=#FF0000>Requires Founder Package</color>";
		}else if(shopItem.requiredUpgrade == 1) {
			lblQuest.gameObject.SetActive(false);
			goCost.SetActive(true);
		}

		// Tier 2 items accept either upgrade 21 or upgrade 1.
		if(shopItem.requiredUpgrade == 2 && !pData.HasUpgrade(21) && !pData.HasUpgrade(1)) {
			lblQuest.text = "<color=#FF0000>Requires Ultimate DragonSlayer</color>";
			goCost.SetActive (false);
		} else if (shopItem.requiredUpgrade == 2) {
			lblQuest.gameObject.SetActive(false);
			goCost.SetActive(true);
		}

		// Runs last, so for quest items this text replaces any requirement text set above.
		if(shopItem.Quest != null){
			lblQuest.text = "<color=#B8B8B8FF>Rewarded from\n</color><color=#FF0000FF>Quest #"+shopItem.Quest.ID+" - "+shopItem.Quest.name+"</color>";
		}

		// An owned item offers EQUIP unless it is already equipped. An unowned item offers BUY
		// only when it has no quest and the player meets its upgrade tier; any other tier hides
		// the button.
		bool showAction = true; 
		if(pData.HasItem(shopItem.Item)){
			lblAction.text = "EQUIP";
			if(pData.IsItemEquipped(shopItem.Item)){
				showAction = false; //already equipped, no action
			}
		}else{
			lblAction.text = "BUY";
			if(shopItem.requiredUpgrade == 0){
				showAction = shopItem.Quest == null;
			}else if(shopItem.requiredUpgrade == 1){
				showAction = shopItem.Quest == null && pData.HasUpgrade(1);
			}else if(shopItem.requiredUpgrade == 2){
				showAction = shopItem.Quest == null && (pData.HasUpgrade(1) || pData.HasUpgrade(21));
			}else{
				showAction = false;
			}
		}
		btnAction.gameObject.SetActive(showAction);
	}


	private void UpdateGold()
	{
		// The digit count decides where the coin icon goes, so 12345 gold has 5 digits and puts it
		// at x = -10.
		goldCoinLength = db.PlayerData.Gold.ToString();
		AdjustGoldCoinPosition(goldCoinLength.Length);

		lblGold.text = db.PlayerData.Gold.ToString();
	}

	private void AdjustGoldCoinPosition(int value){

			// Longer amounts move the coin further left; 9 digits and more all use -65.
			switch (value) {
			case 1:
				goldCoinImage.transform.localPosition = new Vector3(35f, 0, 0);
				break;
			case 2:
				goldCoinImage.transform.localPosition = new Vector3(25f, 0, 0);
				break;
			case 3:
				goldCoinImage.transform.localPosition = new Vector3(15f, 0, 0);
				break;
			case 4:
				goldCoinImage.transform.localPosition = new Vector3(5f, 0, 0);
				break;
			case 5:
				goldCoinImage.transform.localPosition = new Vector3(-10f, 0, 0);
				break;
			case 6:
				goldCoinImage.transform.localPosition = new Vector3 (-25f, 0, 0);
				break;
			case 7:
				goldCoinImage.transform.localPosition = new Vector3 (-40f, 0, 0);
				break;
			case 8:
				goldCoinImage.transform.localPosition = new Vector3 (-55f, 0, 0);
				break;
			case 9:
				goldCoinImage.transform.localPosition = new Vector3 (-65f, 0, 0);
				break;
			default :
				goldCoinImage.transform.localPosition = new Vector3(-65f, 0, 0);
				break;
			}
		}

	private void OnAvatarLoad(Avatar avt){
		// Unsubscribing makes this run once per avatar, even though refreshAvatar calls Load
		// again.
		avt.OnLoadComplete -= OnAvatarLoad;
		// 3000 is Unity's Transparent queue; the change is made on the shared material.
		avt.GetComponent<Renderer>().sharedMaterial.renderQueue = 3000; 
	}

	private void onActionClick(GameObject go){
		// Order matters: owned items go straight to equip, then gold is checked, then the PvP
		// rank; the buy request is sent only after all three pass.
		if(db.PlayerData.HasItem(shopItem.Item)) {
			db.EquipItem(shopItem.Item, new DBRequestCallback(OnDBEquipComplete));
		}else if(db.PlayerData.Gold < shopItem.Cost) {
			UIManager.GetInstance().Notify("Not Enough Gold!");
			// Opens the gold store after the warning.
			OnGetGoldClick(go);
		} else if(shopItem.requiredRank > 0 && PVPRanks.currentRank(pData.Trophies).id < shopItem.requiredRank){
			UIManager.GetInstance().Notify("Win More PVP Battles to Unlock this Item!");
		} else {
			// Disabled so the buy request cannot be sent again until OnDBBuyComplete turns it back
			// on.
			btnAction.interactable = false;
			db.BuyItem(shopItem, new	DBRequestCallback(OnDBBuyComplete));
		}
	}

	private void OnDBEquipComplete(DBResponse response){
		lblStatus.text = "Item Equipped Successfully!";
		// Refreshed so the cost shows "Equipped" and the action button hides.
		UpdateItemInfo();
		AudioMan.GetInstance().play("equip");
	}

	private void OnDBBuyComplete(DBResponse response){
		btnAction.interactable = true;
		// The labels and the gold count are redrawn after the purchase; then the current scene
		// gets a ShopItemBuy command and the purchase frame opens for the same item.
		UpdateItemInfo();
		UpdateGold();

		UIManager.GetInstance().CurrentScene.Handle(new Command(Commands.ShopItemBuy, this));
		UIManager.GetInstance().LoadFrameItemPurchase(shopItem);
	}

	protected override void DeviceBack () {
		// The back button only closes the panel while it is the window on top.
		if(UIManager.GetInstance().CurrentWindow == this){
			onCloseClick(btnClose.gameObject);
		}
	}

	private void onCloseClick(GameObject go){
		// Both avatars are destroyed before closing.
		if(avt != null)
			avt.Destroy();
		if(petAvatar != null)
			petAvatar.Destroy();
		close();
	}

	private void OnGetGoldClick(GameObject go){
		AudioMan.GetInstance().play("btn-click");
		// Asks the UI manager to load the store on its "GOLD" section, with this frame as the
		// source.
		UIManager.GetInstance().Recevier(new CommandLoadStore(this, "GOLD"));
	}

}
