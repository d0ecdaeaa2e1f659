/*
 * Shows the PvP leaderboard with World and Friends tabs, along with the player's current PvP title
 * and trophy progress toward the next one. The constructor subscribes to the data manager's
 * leaderboard and fight events. Init hides the scene object, binds the widgets, disables Battle
 * and World and requests the leaderboard. OnLeaderboardLoaded splits the ranks into world and
 * friend lists and fills the grid, and switching tabs rebuilds it. Battle asks for a match, and
 * when the fight arrives the session gets a world-PvP battle. Close restores the scene object, and
 * Destroy unhooks the events.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

public class FramePVPLeaderboard : UIFrame
{

public enum LeaderboardMode
	{
	Global,
	Friends
	}
	
	UIPanel panel;
	UIPanel panelClip;
UnityEngine.UI.VerticalLayoutGroup grid;
    Button btnClose;
    Button btnBattle;
	Button btnShop;
	Button btnTitle;
    Button btnGlobal;
    Button btnFriends;
	
	Text lblSelectionCount;
	Text lblRank;
	Text lblTrophies;
	Text lblLastUpdate;
	protected UnityEngine.UI.Slider sliderMastery;
	
	private UnityEngine.Object itemPrefab;
	
	private LeaderboardMode mMode;

	DataManager db;

	private List<LeaderboardRank> FriendRanks;
	
	private List<LeaderboardRank> GlobalRanks;
	
	/// <summary>
	/// Returns the list for the current tab; it is null until OnLeaderboardLoaded has run.
	/// </summary>
	private List<LeaderboardRank> Ranks
		{
		get
		{
			if (Mode == LeaderboardMode.Global)
				return GlobalRanks;
				return FriendRanks;
		}
	}
	
    private static Color ColorWhite = new UnityEngine.Color(1f, 1f, 1f, 1f);
    private static Color ColorActiveBG = new UnityEngine.Color(1f, 0.88235295f, 0.7490196f);
    private static Color ColorInactiveText = new UnityEngine.Color(0.1882353f, 0.1254902f, 0.050980393f);
    private static Color ColorInactiveBG = new UnityEngine.Color(0.6039216f, 0.4862745f, 0.36078432f);
	private static Color ColorGray = new UnityEngine.Color(0.5f, 0.5f, 0.5f, 1f);
	
	private Camera uiCamera;
	private Camera clipCamera;
	
	int trophies;

    private float curFullWidth;
    private float curFullHeight;
	
	private bool gridAlign;
	
	/// <summary>
	/// Height of one row, measured from the first row created and then reused. Zero means it has
	/// not been measured yet.
	/// </summary>
	private float itemHeight;
	private UnityEngine.UI.ScrollRect panelScrollRect;

    GameObject sceneGO;

	public FramePVPLeaderboard ()
	{
		UIFrameType = UIFrame.Type.WINDOW;

		db = DataManager.GetInstance();
		// Handlers are attached at construction rather than in Init, and Destroy removes both.
		db.LeaderboardLoaded += OnLeaderboardLoaded;
        db.PVPFightLoaded += OnPVPFightLoaded;
	}
	
	public override void Init(string name, ICommandHandler parent, GameObject wrapper)
	{ 
        sceneGO = GameObject.Find("scene");
        // The scene object stays hidden while the leaderboard is open; Close and onBattleClick
        // turn it back on.
        sceneGO.SetActive(false);

		trophies = db.PlayerData.Trophies;
		
		base.Init(name, parent, wrapper);
		
		itemPrefab = (UnityEngine.Object)Resources.Load("UI/UnityUIPrefabs/PVP/ItemLeaderboard");
		
		panel = wrapper.GetComponent<UIPanel>();
		panelClip = this.wrapper.transform.Find("PanelClip").GetComponent<UIPanel>();
		panelScrollRect = this.wrapper.transform.Find("PanelClip/PanelClipContents").GetComponent<UnityEngine.UI.ScrollRect>();
		grid = this.wrapper.transform.Find("PanelClip/PanelClipContents/Grid").GetComponent<UnityEngine.UI.VerticalLayoutGroup>();

        btnClose = this.wrapper.transform.Find("Top/ButtonClose").GetComponent<Button>();
        btnClose.onClick.AddListener(() => { onCloseClick(btnClose.gameObject); });

		btnBattle = this.wrapper.transform.Find("Bottom/ButtonBattle").GetComponent<Button>();
        btnBattle.onClick.AddListener(() => { onBattleClick(btnBattle.gameObject); });

		btnShop = this.wrapper.transform.Find("Bottom/ButtonShop").GetComponent<Button>();
        btnShop.onClick.AddListener(() => { onShopClick(btnShop.gameObject); });

		btnTitle = this.wrapper.transform.Find("Bottom/ButtonTitles").GetComponent<Button>();
        btnTitle.onClick.AddListener(() => { onTitleClick(btnTitle.gameObject); });

		btnGlobal = this.wrapper.transform.Find("Top/ButtonWorld").GetComponent<Button>();
        btnGlobal.onClick.AddListener(() => { onWorldClick(btnGlobal.gameObject); });

		btnFriends = this.wrapper.transform.Find("Top/ButtonFriends").GetComponent<Button>();
        btnFriends.onClick.AddListener(() => { onFriendsClick(btnFriends.gameObject); });

		lblLastUpdate = this.wrapper.transform.Find("Top/Title/LabelLastUpdate").GetComponent<Text>();
		lblRank = this.wrapper.transform.Find("Bottom/Bar/LabelRank").GetComponent<Text>();
        PVPRank currRank = PVPRanks.currentRank(trophies);
        PVPRank nextRank = PVPRanks.nextRank(trophies);
        lblRank.text = "PvP Title - " + currRank.label;
		
		uiCamera = UICamera.currentCamera;
        curFullWidth = 1536f;
        // 0.75 × 2048 is 1536, so this is 1536 scaled by the screen's height-to-width ratio. On a
        // 1920x1080 screen it gives 864.
        curFullHeight = (float)(0.75f * Screen.height / Screen.width * 2048);

        float margin = curFullHeight - 974f;
		
		sliderMastery = this.wrapper.transform.Find("Bottom/Bar/Slider").GetComponent<UnityEngine.UI.Slider>();
			Text lblXPPercent = this.wrapper.transform.Find("Bottom/Bar/LabelXP").GetComponent<Text>();
        // Progress is measured inside the current title's band. For example, with current 100,
        // next 250 and 160 trophies: need 150, left 90, have 60, so the slider shows 0.4 and the
        // label "60 / 150".
        int needTrophies = nextRank.trophies - currRank.trophies;
        int leftTrophies = nextRank.trophies - trophies;
        int haveTrophies = needTrophies - leftTrophies;
			sliderMastery.value = (float)haveTrophies / needTrophies;
			lblXPPercent.text = haveTrophies + " / " + needTrophies;
		
		// mMode starts at its default, Global, so the World tab is drawn as active.
		UpdateTabs();
		
		ClearGrid();
		// Battle and World stay disabled until OnLeaderboardLoaded enables them.
		btnBattle.interactable = false;
		btnGlobal.interactable = false;
		
		db.LoadLeaderboard();
	}
	
	public override void Update()
	{
		base.Update();
	}
	
	public override void Refresh()
	{
		base.Refresh();
	}
	
	private void ClearGrid()
	{
	// Each grid child is expected to carry an ItemLeaderboard, whose own Destroy removes the row.
	foreach (Transform t in grid.transform)
		{
		ItemLeaderboard item = t.GetComponent<ItemLeaderboard>();
		item.Destroy();
		}
	}
	
	private void UpdateGrid()
	{
	ClearGrid();
	
	List<LeaderboardRank> ranks = Ranks;
	
	if (ranks != null && ranks.Count > 0)
		{
		for (int i = 0; i < ranks.Count; i++)
			{
			DBEntities.FBUser friend = null;
				
			// In Friends mode, a rank gets a row only if its FBID matches one of the player's
			// Facebook friends. Global mode shows every rank.
			if (Mode == LeaderboardMode.Friends)
					friend = db.PlayerData.GetFBFriend(ranks[i].FBID);
				
			if (Mode == LeaderboardMode.Global || friend != null)
				{
					GameObject go = (GameObject)GameObject.Instantiate(itemPrefab);
					go.name = "UserRank" + i;
					go.transform.SetParent(grid.transform);
					go.transform.localPosition = Vector3.zero;
					go.transform.localScale = Vector3.one;
					
					if (itemHeight == 0)
						itemHeight = NGUIMath.CalculateRelativeWidgetBounds(go.transform).size.y;
					
					ItemLeaderboard item = go.GetComponent<ItemLeaderboard>();
					item.rank = ranks[i];
					item.fbUser = friend;
					item.Init();
					
					// Each row opens the insult popup for its rank when clicked.
					UIEventListener.Get(go).onClick += onInsultClick;
				}
			}
		
		}
	
	gridAlign = true;
	
	}
	
	
	private void OnLeaderboardLoaded(DBResponseLoadLeaderboard response)
		{
		// On failure the leaderboard closes itself and shows the server message.
		if (!response.Status)
			{
			Close();
			Helper.ShowText("Error", response.Message);
			return;
			}
		
		// World entries are sorted by PVPRank; friend entries keep the order the response gave.
		GlobalRanks = response.Ranks.Where(r => r.World == true).OrderBy(o => o.PVPRank).ToList();
    	FriendRanks = response.Ranks.Where(r => r.World == false).ToList();
		
		LeaderboardRank rank = GlobalRanks.Where(r => r.FBID == db.user.strFBID).SingleOrDefault();
		
		UpdateGrid();
		
		// TimePull is subtracted in seconds from the current local time; for example, 3600 shows a
		// time one hour earlier.
		lblLastUpdate.text = "Leaderboard Last Updated: " + (GameTime.CurrentTime.ToLocalTime().Subtract(TimeSpan.FromSeconds(response.TimePull)).ToString("M/d/yyyy  h:mm tt"));
		
		btnBattle.interactable = true;
		btnGlobal.interactable = true;
		}
		
	private LeaderboardMode Mode
		{
		get
			{
			return mMode;
			}
		set
			{
			// Tabs and grid are rebuilt only on a real change, so clicking the active tab does
			// nothing.
			if (mMode != value)
				{
				mMode = value;
				UpdateTabs();
				UpdateGrid();
				}
			}

		}
	
	void UpdateTabs()
		{
		if (mMode == LeaderboardMode.Global)
			{
		        btnGlobal.GetComponent<Image>().color = ColorActiveBG;
		        btnGlobal.transform.Find("Label").GetComponent<Text>().color = ColorWhite;
				
		        btnFriends.GetComponent<Image>().color = ColorInactiveBG;
		        btnFriends.transform.Find("Label").GetComponent<Text>().color = ColorInactiveText;
		        btnFriends.transform.Find("Sprite-fb").GetComponent<Image>().color = ColorGray;
			}
		else
			{
		        btnGlobal.GetComponent<Image>().color = ColorInactiveBG;
		        btnGlobal.transform.Find("Label").GetComponent<Text>().color = ColorInactiveText;
				
		        btnFriends.GetComponent<Image>().color = ColorActiveBG;
		        btnFriends.transform.Find("Label").GetComponent<Text>().color = ColorWhite;
		        btnFriends.transform.Find("Sprite-fb").GetComponent<Image>().color = ColorWhite;
			}
		}
		
    private void onWorldClick(GameObject go)
		{
		Mode = LeaderboardMode.Global;
		// A normalized position of 1 scrolls the list back to the top.
		panelScrollRect.verticalNormalizedPosition=1;
		}
    
	private void onFriendsClick(GameObject go)
		{
		Mode = LeaderboardMode.Friends;
		panelScrollRect.verticalNormalizedPosition=1;
		}
    
	private void onCloseClick(GameObject go)
		{
		Close();
		}
    
	private void onShopClick(GameObject go)
		{
		Close();
		UIManager.GetInstance().LoadShop(-3);
		}
    
	private void onTitleClick(GameObject go)
		{
		UIManager.GetInstance().LoadFramePVPRanks();
		}
    
    
    /// <summary>
    /// Restores the hidden scene object before the frame is destroyed.
    /// </summary>
    public void Close()
		{
        sceneGO.SetActive(true);
		Destroy();
		}
	
public override void Destroy()
    {
        ClearGrid();

        db.LeaderboardLoaded -= OnLeaderboardLoaded;
        db.PVPFightLoaded -= OnPVPFightLoaded;

        base.Destroy();
    }
    
	private void onBattleClick(GameObject go)
	{
        sceneGO.SetActive(true);
		// The scene object is restored first either way. With lives left, a match is requested and
		// a busy message is shown until OnPVPFightLoaded handles the reply.
		if(db.GetLives()>0)
		{
			db.LoadPVPFight();
			Helper.ShowBusy("Finding a PvP match...");
		}
		else
		{
			Close();
    		UIManager.GetInstance().LoadFrameEnergy();
		}
	}
	
	
	
	/// <summary>
	/// Opens the insult popup with the row's profile texture, then fills it with that row's rank.
	/// </summary>
	private void onInsultClick(GameObject go)
	{
		ItemLeaderboard item = go.GetComponent<ItemLeaderboard>();

		if (item != null)
		{
			Debug.Log("ITEM CLICKED = " + item.rank.Name1);
			FramePVPInsult panelInsult = UIManager.GetInstance().LoadFramePVPInsult(item.getFBTex());
			panelInsult.setRank(item.rank);
		}
	}

    public RenderTexture CaptureScreen()
    {
        // scale is 1536 divided by the screen width, so dividing by it again gives a texture the
        // size of the screen. On 1920x1080, scale is 0.8, giving 1920 by 864/0.8 = 1080.
        float scale = curFullWidth / Screen.width;
        RenderTexture rt = new RenderTexture((int)(curFullWidth / scale), (int)(curFullHeight / scale), 16);
        Debug.Log("RT res:" + rt.width + "x" + rt.height);
        Main.MainCamera.targetTexture = rt;
        Main.MainCamera.Render();
        Main.MainCamera.targetTexture = null;

        clipCamera.targetTexture = rt;
        clipCamera.Render();
        clipCamera.targetTexture = null;

        return rt;
    }

    void OnPVPFightLoaded(DBResponsePVPLoadFight response)
    {
        // On failure only the message is shown, and the session is left unchanged.
        if (!response.Status)
        {
            Helper.ShowText(response.Message);
            return;
        }
        Helper.Close();

        Session session = Session.GetInstance();
        session.pvpOpp = response.Opponent;
        // Marks the battle as world PvP against the matched opponent, with no map location.
        session.BattleType = BattleType.WORLDPVP;
        session.currentMapLocation = null;

        Battle battle = new Battle();
        battle.overrideRewardGold = 0;
        battle.overrideRewardXP = 0;
        battle.resists = new float[4] { 0, 0, 0, 0 };
        battle.NPCIndex = -1;
        battle.requiredLevel = response.Opponent.Level;
        session.currentBattle = battle;
        // The parent is told to proceed only while lives remain; otherwise the battle is stored in
        // the session and nothing more happens.
        if (db.GetLives() > 0) {
            parent.Handle(new Command(Commands.MapClickThrough, this));
        }
    }

    private void CenterGridOnPlayer(List<LeaderboardRank> ranks, float itemsize)
		{
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(panelClip.transform.Find("Grid"));
		
		int playerIndex = getCurrentPlayerIndex(ranks);
		
		float gridHeight = panelClip.clipRange.w;
		
		float clipHeight = ranks.Count * itemsize - gridHeight;

		// Puts the player's row in the middle of the visible area, kept between -16 and the
		// overflow height. With 20 rows of 100 and a clip of 500, the overflow is 1500; index 10
		// gives 1000 - 250 + 50 = 800, and index 0 gives -200, clamped to -16.
		float scrollValue = (playerIndex * itemsize) - (gridHeight * 0.5f) + (itemsize * 0.5f);
		scrollValue = Mathf.Clamp(scrollValue, -16, clipHeight);

        panelClip.GetComponent<UIDraggablePanel>().MoveRelative(new Vector3(0, scrollValue, 0));
		gridAlign = false;
		}

    /// <summary>
    /// Returns 0 when the player is not in the list, so centering falls back to the first row.
    /// </summary>
    private int getCurrentPlayerIndex(List<LeaderboardRank> ranks)
		{
		for (int i = 0; i < ranks.Count; i++)
			{
			if (ranks[i].FBID == db.user.strFBID)
				{
				return i;
				}
			}
		
		return 0;
		}
}
