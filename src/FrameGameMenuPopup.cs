/*
 * Shows the options popup in the game menu, which slides up and down. The constructor subscribes
 * to Facebook request updates and builds the prefab under the current scene's UI root. Init binds
 * the buttons, reflects the saved sound, music and quality settings, and prepares a disabled
 * position tween. IsPopupOptionActive holds the shared state: changing it plays the slide in or
 * out. Every navigation handler except the sound, music and quality toggles sets it to false
 * before opening another window. Destroy removes the event subscription.
 */
using System;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.UI;

public class FrameGameMenuPopup : UIFrame {
	private const int minWidth = 768;
	private const int maxWidth = 1536;
	private UIPanel panel;
	private Button btnMail, btnSound, btnMusic, btnQuality, btnPvp, btnMoreGames, btnBack, btnUpgrade,btnClosePopUp,btnGold;
	private Image sprMusicCancel, sprSoundCancel, sprQuality;
	private Vector3 tweenFrom, tweenTo;
	private UIManager ui;
	private DataManager db;
	private FBManager fb;
	private GameObject mailcount;
	private Text lblMailCount;
	private Text labelQuality;
	private bool isPopupOptionActive;
	private TweenPosition optionTween;
     private bool setText = false;
    private GameObject gameboard;
	private GameObject gameMenu;
	public FrameGameMenuPopup() {
		ui = UIManager.GetInstance();
		db = DataManager.GetInstance();
		fb = FBManager.GetInstance();
		fb.RequestsUpdated += OnMailUpdated;
		InstantiatePrefab();
	}
    public void InstantiatePrefab()
	{
		// Both branches set the same endpoints (x 575, y from -3000 up to -950), so screen width
		// changes only the log message.
		if(Screen.width == maxWidth || Screen.width == minWidth) {
			tweenFrom = new Vector3(575, -3000, 0);
			tweenTo = new Vector3(575, -950, 0);
			Debug.Log("iPad Resolution");       
		} else {
			tweenFrom = new Vector3(575, -3000, 0);
			tweenTo = new Vector3(575, -950, 0);
			Debug.Log("iPhone Resolution"); 
		}
        wrapper = (GameObject)MonoBehaviour.Instantiate(Resources.Load("UI/UnityUIPrefabs/PanelGameMenuPopup"));
        wrapper.name = "PanelGameMenuPopup";
        wrapper.GetComponent<Canvas>().worldCamera = Camera.main;
        wrapper.transform.SetParent(ui.CurrentScene.uiRoot.transform);
		
		gameboard = GameObject.Find("scene/Gameboard_wrapper");
		gameMenu= GameObject.Find("UIRoot/PanelGameMenu");
		// When the gameboard is active, the popup canvas gets order 1 and the game menu order 2,
		// so the menu bar draws above the popup.
		if(gameboard!=null){
			
			if(gameboard.activeInHierarchy.Equals(true)){
				
				wrapper.GetComponent<Canvas>().sortingOrder = 1;
				
				gameMenu.GetComponent<Canvas>().sortingOrder = 2;
			}
		}
    }
	override public void Init(string name, ICommandHandler parent, GameObject wrapper) {
		
		
		 // The prefab instantiated in the constructor is passed on, not the wrapper argument.
		 base.Init(name, parent, this.wrapper);
		// This asks for the user's requests; when they arrive, RequestsUpdated triggers
		// OnMailUpdated.
		fb.getRequests();
		btnMail = this.wrapper.transform.Find("OptionPopup/ButtonMail").GetComponent<Button>();
		btnMail.onClick.AddListener(() => { onMailClick(btnMail.gameObject); });
		btnSound = this.wrapper.transform.Find("OptionPopup/ButtonSound").GetComponent<Button>();
		btnMusic = this.wrapper.transform.Find("OptionPopup/ButtonMusic").GetComponent<Button>();
		btnQuality = this.wrapper.transform.Find("OptionPopup/ButtonQuality").GetComponent<Button>();
		btnPvp =  this.wrapper.transform.Find("OptionPopup/ButtonPvp").GetComponent<Button>();
		btnMoreGames =  this.wrapper.transform.Find("OptionPopup/ButtonMoreGames").GetComponent<Button>();
		sprSoundCancel = this.wrapper.transform.Find("OptionPopup/ButtonSound/SpriteCancel").GetComponent<Image>();
		sprMusicCancel = this.wrapper.transform.Find("OptionPopup/ButtonMusic/SpriteCancel").GetComponent<Image>();
		labelQuality = this.wrapper.transform.Find("OptionPopup/ButtonQuality/LabelQuality").GetComponent<Text>();
		btnBack = this.wrapper.transform.Find("OptionPopup/ButtonBack").GetComponent<Button>();
		btnUpgrade = this.wrapper.transform.Find("OptionPopup/ButtonUpgrade").GetComponent<Button>();
		btnGold = this.wrapper.transform.Find("OptionPopup/ButtonBuyGold").GetComponent<Button>();
        
		// Each cancel sprite is shown when its setting is off.
		sprSoundCancel.gameObject.SetActive(!db.Sound);
		sprMusicCancel.gameObject.SetActive(!db.Music);
		setQualityText();
		btnBack.onClick.AddListener(() => { onBackClick(btnBack.gameObject); });
		btnSound.onClick.AddListener(() => { onSoundClick(btnSound.gameObject); });
		btnPvp.onClick.AddListener(()=>{onPvpClick();});
		btnMoreGames.onClick.AddListener(()=>{onMoreGamesClick();});
		btnMusic.onClick.AddListener(() => { onMusicClick(btnMusic.gameObject); });
		btnQuality.onClick.AddListener(() => { onQualityClick(btnQuality.gameObject); });
		btnUpgrade.onClick.AddListener(() => { onUpgradeClick(btnUpgrade.gameObject); });
		btnGold.onClick.AddListener(() => { onGoldClick(btnGold.gameObject); });
		
		optionTween = this.wrapper.transform.Find("OptionPopup").GetComponent<TweenPosition>();
		optionTween.duration = 0.5f;
		// The tween stays disabled until TweenOption plays it.
		optionTween.enabled = false;
		AudioMan.GetInstance().addTrack(new AudioTrack("menu", (AudioClip)Resources.Load("Global/Audio/Clips/menu-slideup"), TrackType.SFX, 0.1f));
		Update();
	}
	
	private void onPvpClick() {
		UIManager.GetInstance().CloseOptionPopUp();
		IsPopupOptionActive = false;
		UIManager.GetInstance().ShowLeaderboard();
	}
	
	private void onMoreGamesClick() {
		Application.OpenURL("https://moregames.example/developer");
	}
	
	private void setQualityText()
	{
		labelQuality.text = Main.halfRes ? "Low":"High";
	}
	
	/// <summary>
	/// The handler only logs each pending request.
	/// </summary>
	private void OnMailUpdated(object sender, EXTEventArgs e){
		foreach(FBAPIRequest request in fb.UserRequests) {
			Debug.Log(request.ToString());
		}
	}
	private void onBackClick(GameObject go) {
		Main.isGameBoardEnabled = false;
		// The game board flag is cleared before the parent handles SceneBack.
		parent.Handle(new Command(Commands.SceneBack, this));
	}
	private void onSoundClick(GameObject go) {
		// Each toggle flips the stored setting, updates its cancel sprite, and enables or disables
		// every SFX track to match.
		UIManager.GetInstance().OpenOptionPopUp();
		db.Sound = !db.Sound;
		sprSoundCancel.gameObject.SetActive(!db.Sound);
		
		if(db.Sound) {
			AudioMan.GetInstance().EnableType(TrackType.SFX);
		} else {

			AudioMan.GetInstance().DisableType(TrackType.SFX);
		}
	}
	
	private void onMusicClick(GameObject go) {
		UIManager.GetInstance().OpenOptionPopUp();
		db.Music = !db.Music;
		sprMusicCancel.gameObject.SetActive(!db.Music);

		if(db.Music) {
			AudioMan.GetInstance().EnableType(TrackType.MUSIC);
		} else {
			AudioMan.GetInstance().DisableType(TrackType.MUSIC);
		}
	}

	private void onQualityClick(GameObject go) {
		UIManager.GetInstance().OpenOptionPopUp();
		Main.halfRes = !Main.halfRes;
		labelQuality.text = Main.halfRes ? "Low":"High";
		
		// bool.ToString stores "True" or "False" under "halfRes".
		PlayerPrefs.SetString("halfRes", Main.halfRes.ToString());
	}

	private void onUpgradeClick(GameObject go) {
		UIManager.GetInstance().CloseOptionPopUp();
		IsPopupOptionActive = false;
        // If any of upgrades 17–20 is missing, the FOUNDER store opens. Right afterwards, the
        // state flag is set to 1 only if all four are owned by then. If all four were already
        // owned, the upgraded frame is shown instead.
        if (!db.PlayerData.HasUpgrade(17)
             || !db.PlayerData.HasUpgrade(18)
             || !db.PlayerData.HasUpgrade(19)
             || !db.PlayerData.HasUpgrade(20)) {
			ui.ClearWindows();
			ui.Recevier(new CommandLoadStore(this, "FOUNDER"));
			
			if (db.PlayerData.HasUpgrade(17)
				    && db.PlayerData.HasUpgrade(18)
				    && db.PlayerData.HasUpgrade(19)
				    && db.PlayerData.HasUpgrade(20)) {
				Main.stateOfAllThePackagePurchased = 1;
			}
		} else {
			ui.LoadFrameIsUpgraded();
		}
	}
	
	private void onGoldClick(GameObject go) {
		UIManager.GetInstance().CloseOptionPopUp();
		
		// The flag is set even when the early return below skips reloading the gold store.
		Main.isFromGamemenuPopUp = true;
		IsPopupOptionActive = false;
		if(ui.CurrentWindow is FrameGoldPurchase) {
			return;
		}
		ui.ClearWindows();
		ui.Recevier(new CommandLoadStore(this, "GOLD"));
	}
	
	private void onCustomizeClick(GameObject go) {
		IsPopupOptionActive = false;
		ui.ClearWindows();
		ui.LoadFrameCustomize();
	}
	
	private void onTalentsClick(GameObject go) {
		IsPopupOptionActive = false;
		ui.ClearWindows();
		ui.LoadFrameTalentSelection();
	}
	
	private void onMailClick(GameObject go) {
		IsPopupOptionActive = false;
		if(ui.CurrentWindow is FrameMailbox) {
			return;
		}
		ui.ClearWindows();
		ui.LoadMailbox();
	}
	
	private void CloseGameMenuPopUp(GameObject go)
	{
		IsPopupOptionActive = false;
		MonoBehaviour.Destroy(wrapper);
	}
	
	public void ToggleActive()
	{
		IsPopupOptionActive = !IsPopupOptionActive;
		
	}
	/// <summary>
	/// The setter acts only on a real change. Going from false to true plays tweenFrom to tweenTo,
	/// and the reverse plays it back. Repeating the current value does nothing, so the slide is not
	/// restarted.
	/// </summary>
	public bool IsPopupOptionActive{
		get{
			return isPopupOptionActive;
		}
		set{
			if(value){
				if(!isPopupOptionActive){
					isPopupOptionActive = true;
					TweenOption(tweenFrom,tweenTo);
				}
			}else{
				if(isPopupOptionActive){
					isPopupOptionActive = false;
					TweenOption(tweenTo,tweenFrom);
				}
			}
		}
	}
	
	
	/// <summary>
	/// The tween endpoints are set, the tween is played forward, and then it is reset.
	/// </summary>
	private void TweenOption(Vector3 from, Vector3 to){
		
		Debug.Log(from);
		optionTween.from = from;
		optionTween.to = to;
		optionTween.Play(true);
		optionTween.Reset();
	}
	public override void Destroy () {
		// Unsubscribing stops the FBManager instance from calling into this frame after it is
		// destroyed.
		fb.RequestsUpdated -= OnMailUpdated;
		base.Destroy ();
	}
}
