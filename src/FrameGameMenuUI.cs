/*
 * Builds the game menu bar, which is marked as not closable. The constructor subscribes to player
 * data and gold updates, hides the sync panel, and instantiates the PanelGameMenu prefab under the
 * scene UI root. Init wires the character, shop, energy and option buttons and caches the labels.
 * Update refreshes the life count and regen timer and closes the options popup when a release
 * lands outside it. The window-opening handlers do nothing while a modal or the same window is
 * showing; otherwise they clear windows and load the target through UIManager.
 */
using System;
using Facebook.Unity;
using UnityEngine;
using DBEntities;
using UnityEngine.UI;

public class FrameGameMenuUI : UIFrame, ICommandHandler, IUI {
	private FrameGameMenuPopup frameGameMenuPopup;
	private UIPanel panel;
	private Button btnCharacter, btnShop, btnOption, btnLives;
	private Text lblLifeCount, lblLifeRegen;
	private GameObject goLifeRegen;
	private Text lblLevel, lblGold;
	private UIManager ui;
	private DataManager db;
	private PlayerData pData;
	private GameObject gameboard;
	private GameObject panelSync;
	public FrameGameMenuUI () {
		ui = UIManager.GetInstance();
		db = DataManager.GetInstance();
		db.PlayerDataUpdated += PlayerDataUpdated;
		db.PlayerGoldUpdated += PlayerDataUpdated;
		pData = db.PlayerData;
		
		isClosable = false;
		InstantiatePrefab();
	}
	
	public void InstantiatePrefab()
	{
		panelSync = GameObject.Find("UIRoot/PanelSync");
		panelSync.SetActive(false);
		wrapper = (GameObject)MonoBehaviour.Instantiate(Resources.Load("UI/UnityUIPrefabs/PanelGameMenu"));
		wrapper.name = "PanelGameMenu";

		wrapper.GetComponent<Canvas>().worldCamera = Camera.main;

		wrapper.transform.SetParent(ui.CurrentScene.uiRoot.transform);
		wrapper.transform.localPosition = new Vector3(0,0,-1);
		// The prefab is placed at local z -1 and scaled to 0.004 on x and y, with -1 on z.
		wrapper.transform.localScale = new Vector3(0.004f,0.004f,-1);

		gameboard = GameObject.Find("scene/Gameboard_wrapper");
		if(gameboard != null){
		
			if(gameboard.activeInHierarchy.Equals(true)){
			
				// While the gameboard is active, its canvas (order 1) draws above this menu (order
				// 0).
				wrapper.GetComponent<Canvas>().sortingOrder = 0;
			
				gameboard.GetComponent<Canvas>().sortingOrder = 1; 
			}
	}
	}
	
	override public void Init(string name, ICommandHandler parent, GameObject wrapper) {
        
		base.Init(name, parent, this.wrapper);

		panel = this.wrapper.GetComponent<UIPanel>();

		btnCharacter = this.wrapper.transform.Find("ButtonCharacter").GetComponent<Button>();
		btnCharacter.onClick.AddListener(
			delegate() {
				onCharacterClick(btnCharacter.gameObject);
			}
		);

		btnShop = this.wrapper.transform.Find("ButtonShop").GetComponent<Button>();
		btnShop.onClick.AddListener(
			delegate() {
				onShopClick(btnShop.gameObject);
			}
		);

		btnLives = this.wrapper.transform.Find("ButtonEnergy").GetComponent<Button>();
		btnLives.onClick.AddListener(
			delegate() {
				onLifeClick(btnLives.gameObject);
			}
		);
		
		lblLifeCount = this.wrapper.transform.Find("ButtonEnergy/Count/Label").GetComponent<Text>();
		goLifeRegen = this.wrapper.transform.Find("ButtonEnergy/Regen").gameObject;
		lblLifeRegen = this.wrapper.transform.Find("ButtonEnergy/Regen/Label").GetComponent<Text>();
		
		btnOption = this.wrapper.transform.Find("ButtonOption").GetComponent<Button>();
		btnOption.onClick.AddListener(
			delegate() {
				onOptionClick(btnOption.gameObject);
			}
		);
		
		lblLevel = this.wrapper.transform.Find("CharInfo/LabelLevel").GetComponent<Text>();
		lblGold = this.wrapper.transform.Find("CharInfo/LabelGold").GetComponent<Text>();

		AudioMan.GetInstance().addTrack(new AudioTrack("menu", (AudioClip)Resources.Load("Global/Audio/Clips/menu-slideup"), TrackType.SFX, 0.1f));
		// Update fills the life labels, then ResetGoldXP fills level and gold.
		Update();
		ResetGoldXP();
	}
	
	public void ResetGoldXP() {
		// Example: level 7 and 250 gold show as "LEVEL 7" and "250".
		lblLevel.text = "LEVEL " + pData.Level;
		lblGold.text = pData.Gold + "";
	}
	
	public override void Update() {
		int lives = db.GetLives();
		int maxlives = db.GetMaxLives();
		lblLifeCount.text = lives.ToString();
		if(lives >= maxlives) {
			// The regen object is toggled only when its state must change. Below the maximum, 59
			// seconds shows as "00:59".
			if(goLifeRegen.activeSelf) NGUITools.SetActive(goLifeRegen, false);
		} else {
			if(!goLifeRegen.activeSelf) NGUITools.SetActive(goLifeRegen, true);
			int secs = db.GetNextRegenInSeconds();
			lblLifeRegen.text = String.Format("{0:00}:{1:00}", secs/60, secs % 60);
		}
		// A release over the option button is ignored so its own toggle is not undone. Otherwise
		// the position is divided by screen size: (384, 512) on a 768×1024 screen becomes (0.5,
		// 0.5). The popup then closes if that point is outside it, unless the inside-click flag
		// was set. The flag is cleared after every such release.
		if(frameGameMenuPopup != null && InputManager.Up()) {
			if(UICamera.lastHit.collider != null 
			   && UICamera.lastHit.collider.gameObject == btnOption.gameObject) {
				return;
			}
			Vector3 _pos = InputManager.Position();
			Vector3 _normalized = new Vector3();
			_normalized.x = _pos.x / Screen.width;
			_normalized.y = _pos.y / Screen.height; 
			if((!UIManager.GetInstance().isOptionsButtonInsideClick) && !frameGameMenuPopup.ContainsPoint(_normalized))
			{
				frameGameMenuPopup.IsPopupOptionActive = false;
			}
			UIManager.GetInstance().isOptionsButtonInsideClick = false;
		}	
	}
	
	private void onOptionClick(GameObject go) {
		AudioMan.GetInstance().play("menu", 0.0f);
		// The options popup opens only when no window is showing or the current one is not modal.
		// It is loaded once on first use and toggled on each later click.
		if(ui.CurrentWindow == null || ui.CurrentWindow.UIFrameType != UIFrame.Type.MODAL) {
				
				if(frameGameMenuPopup == null) {
					frameGameMenuPopup = ui.LoadFrameGameMenuPopup();
				}
				frameGameMenuPopup.ToggleActive();
				ui.MenuPopUp();
		}
	}

	private void onShopClick(GameObject go) {
		if(ui.CurrentWindow != null && (ui.CurrentWindow.UIFrameType == UIFrame.Type.MODAL || ui.CurrentWindow is FrameShopUI)){
			return;
		}
		
		ui.ClearWindows();
		// The shop opens on the story ID last stored in Session.
		ui.LoadShop(Session.GetInstance().LastShopStoryID);
		
	}
	
	private void onCharacterClick(GameObject go) {
		if(ui.CurrentWindow != null && (ui.CurrentWindow.UIFrameType == UIFrame.Type.MODAL || ui.CurrentWindow is FrameCharacter)){
			return;
		}
		
		ui.ClearWindows();
		ui.LoadFrameCharacter();
	}

	private void onLifeClick(GameObject go) {
		if(ui.CurrentWindow != null && (ui.CurrentWindow.UIFrameType == UIFrame.Type.MODAL || ui.CurrentWindow is FrameEnergy)){
			return;
		}
		
		ui.ClearWindows();
		ui.LoadFrameEnergy();
	}
	
	public void close() {
	}

	public void refresh() {
	}
	
	/// <summary>
	/// Player data and gold updates both refresh the level and gold labels.
	/// </summary>
	private void PlayerDataUpdated() {
		ResetGoldXP();
	}

	public override void Destroy() {
		db.PlayerDataUpdated -= PlayerDataUpdated;
		db.PlayerGoldUpdated -= PlayerDataUpdated;
		base.Destroy();
		MonoBehaviour.Destroy(gamePlayBG);
	}
	public void SetGoldDisplay(int gold){
		// This value stays only until the next ResetGoldXP rewrites it from pData.
		lblGold.text = gold.ToString();
	}
}
