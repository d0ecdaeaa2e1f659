/*
 * Shows a locked quest node and how many of its three keys the player holds. Init disables the
 * map's PVP button, binds labels and buttons and attaches a lockoutCountdown component.
 * SetLockedNodeDetails then counts keys from purchases or the stored NodeTicket, lights the key
 * images, and either shows the completed state or starts the countdown with cb. Key requests to
 * friends go through Facebook, falling back to login, and a static login listener resends the
 * request once login completes.
 */
using UnityEngine;
using UnityEngine.UI;
using DBEntities;
using Facebook.Unity;

public class FrameLockedQuest : FrameNode
{
    //local UX

    private Text LabelTitle;
    private Text LabelLockout;
    private Text LabelKeys;
    private Button btnComplete;
    private Button btnReset;
    private Button buttonShop;
    private Button buttonFriends;
    private Button buttonFounder;
    private Button buttonOption;

    private GameObject goQuestCompletionSparkle;
    private GameObject goNPCWrapper;
    private GameObject questGO;

    private MapLocation location;
	private Quest quest;
	private NodeTicket tickets;
    private FBManager fbmanager;

    private lockoutCountdown lcd;

    private Button btnPVP;


    /// <summary>
    /// The handler is added to a static event, so this frame stays subscribed until Destroy removes
    /// it.
    /// </summary>
    public FrameLockedQuest()
	{
        //init fb-manager
        fbmanager = FBManager.GetInstance();

        //add login listener
        FBManager.FBLoginCompleted += OnLoginComplete;

	}

	public override void Init(string name, ICommandHandler parent, GameObject wrapper)
	{

        // Looked up by its global path and disabled before base.Init; Destroy re-enables it after
        // base.Destroy, so PVP stays unavailable while this frame is open.
        btnPVP = UnityEngine.GameObject.Find("UIRoot/PanelMapMenu/ButtonPVP").GetComponent<UnityEngine.UI.Button>();
        btnPVP.interactable = false;

        base.Init (name, parent, wrapper);

        LabelTitle = this.wrapper.transform.Find("Center/Quest/LabelTitle").GetComponent<Text>();
        LabelLockout = this.wrapper.transform.Find("Center/Quest/LabelLockout").GetComponent<Text>();
        LabelKeys = this.wrapper.transform.Find("Center/Quest/LabelKeysText").GetComponent<Text>();

        goQuestCompletionSparkle = this.wrapper.transform.Find("Center/Quest/CompleteSparkle").gameObject;
        goQuestCompletionSparkle.SetActive(false);

        questGO = this.wrapper.transform.Find("Center/Quest").gameObject;

        buttonOption = this.wrapper.transform.Find("Center/Quest/ButtonOption").GetComponent<Button>();
        buttonShop = this.wrapper.transform.Find("Center/Quest/ButtonShop").GetComponent<Button>();
        buttonShop.onClick.AddListener (() => onShopClick (buttonShop.gameObject));
        buttonOption.onClick.AddListener(() => onOptionClick(buttonOption.gameObject));

        buttonFriends = this.wrapper.transform.Find("Center/Quest/ButtonFriends").GetComponent<Button>();
        buttonFriends.onClick.AddListener (() => onFriendClick (buttonFriends.gameObject));

        buttonFounder = this.wrapper.transform.Find("Center/Quest/ButtonFounder").GetComponent<Button>();
        buttonFounder.onClick.AddListener (() => onFounderClick (buttonFounder.gameObject));

        // The countdown component and the labels are created here, so SetLockedNodeDetails must
        // only run after Init.
        this.lcd = this.wrapper.gameObject.AddComponent<lockoutCountdown>();

        btnComplete = this.wrapper.transform.Find("Center/Quest/ButtonComplete").GetComponent<Button>();
        btnReset = this.wrapper.transform.Find("Center/Quest/ButtonReset").GetComponent<Button>();

        // Complete and reset buttons are wired only in debug mode; otherwise they are hidden and
        // their handlers cannot be reached from the UI.
        if (Main.DEBUG_MODE)
        {
            btnComplete.onClick.AddListener(() => OnCompleteClick(btnComplete.gameObject));

            btnReset.onClick.AddListener(() => onResetClick(btnReset.gameObject));
        }
        else
        {
            btnComplete.gameObject.SetActive(false);
            btnReset.gameObject.SetActive(false);
        }
	}

    public override void Destroy()
    {
        buttonShop.onClick.AddListener(() => onShopClick(buttonShop.gameObject));
        buttonOption.onClick.AddListener(() => onOptionClick(buttonOption.gameObject));
        buttonFriends.onClick.AddListener(() => onFriendClick(buttonFriends.gameObject));
        buttonFounder.onClick.AddListener(() => onFounderClick(buttonFounder.gameObject));

        //remove login listener
        FBManager.FBLoginCompleted -= OnLoginComplete;

        base.Destroy();

        btnPVP.interactable = true;
    }

    void onFounderClick(GameObject go)
    {
        ui.ClearWindows();
        ui.Recevier(new CommandLoadStore(this, "DRAGONSLAYERPACKAGE"));
    }

    public void onShopClick(GameObject go)
    {
         // The store key is "STORY" plus the story ID padded to two digits, e.g. story 3 gives
         // "STORY03", the same key SetLockedNodeDetails checks; the frame then closes itself.
         ui.Recevier(new CommandLoadStore(this, "STORY" + location.story.ID.ToString("00")));
         onCloseClick(wrapper);
    }

    void onFriendClick(GameObject go)
	{
        if (FB.IsLoggedIn)
        {
            fbmanager.SendTicketRequest(quest.ID);  
        }
        else
        {
            // When not logged in, the ticket request is sent later by OnLoginComplete once the
            // login event fires and reports a logged-in user.
            fbmanager.CallFBLogin();
        }
	}

    public void onOptionClick(GameObject go)
    {
        ui.LoadFrameOptionRestore();
    }

    protected void OnLoginComplete()
    {
        if (FB.IsLoggedIn)
        {
            fbmanager.SendTicketRequest(quest.ID);
        }
    }

	/// <summary>
	/// Fills in the node display for a map location; cb and dbCallback re-enter it with the stored
	/// location to redraw.
	/// </summary>
	public void SetLockedNodeDetails(MapLocation location)
	{
        lblZone.text = location.story.Name;

        this.location = location;
		this.quest = location.quest;                            //quest

		//count ticket keys

		int ticketCount = 0;
					
		// Owning the story pack or any of the four listed packages counts as holding all three
		// keys and skips the ticket record and countdown.
		if( db.IsProductPurchased("STORY" + this.quest.storyID.ToString("00")) || db.IsProductPurchased("SKELETONKEY") || db.IsProductPurchased("GOLDBOOSTSKELETONKEY") || db.IsProductPurchased("FOUNDER") || db.IsProductPurchased("DRAGONSLAYERPACKAGE") )
		{
			ticketCount = 3;
		}
		else
		{
			tickets = db.GetNodeTicket(this.quest.ID);                      //personal tickets
			
			// A first visit creates and saves a fresh ticket record stamped with the current time,
			// leaving the count at zero.
			if(tickets == null)
            {
				tickets = new NodeTicket();
				tickets.NodeID = this.quest.ID;
				tickets.lastBattleCompleted = GameTime.CurrentTime;
				db.SaveNodeTicket(tickets);
			}
			else
			{
				// Keys are summed from three sources: stored tickets, timer tickets at the current
				// time with 8f as given, and string tickets; e.g. 1 + 1 + 0 gives 2, which is
				// under 3, so the countdown starts.
				ticketCount += tickets.Tickets.Count;
                ticketCount += tickets.GetTimerTicketCount(GameTime.CurrentTime, 8f);
                ticketCount += tickets.strTickets.Count;
			}
			
            if(ticketCount < 3)
            {
                // The countdown gets the lockout label, cb and the ticket record; cb re-runs this
                // method for the stored location.
                this.lcd.init(this.LabelLockout, cb, tickets);
            }
		}

		this.npcData = db.GetNPCData(this.quest.StartNPCID);
		if(this.npcData != null){
            lblNPCName.text = this.npcData.name;

            LoadNPC();
		}

        //add tickets to UI
        if (ticketCount > 0)
        {
            // Key images are lit in order and capped at three, so a count of 5 still lights only
            // Key0 to Key2.
            for (int i = 0; i < ticketCount && i < 3; i++)
            {
                Image img = this.questGO.transform.Find("Key" + i).GetComponent<Image>();
                img.color = Color.white;
            }
        }

        //complete quest
        if (ticketCount >= 3)
        {
            // At three or more keys the friend and shop buttons are turned off through both their
            // BoxCollider and their interactable flag.
            LabelTitle.text = "You have all 3 Keys!";
            LabelKeys.text = "Continue your adventure!";
            LabelLockout.text = "Complete!";

            buttonFriends.transform.GetComponent<BoxCollider>().enabled = false;
            buttonShop.transform.GetComponent<BoxCollider>().enabled = false;

            buttonFriends.interactable = false;
            buttonShop.interactable = false;
        }

        // The founder offer is hidden for the four key packages, but a purchased story pack alone
        // leaves it visible.
        if (db.IsProductPurchased("SKELETONKEY") || db.IsProductPurchased("GOLDBOOSTSKELETONKEY") || db.IsProductPurchased("FOUNDER") || db.IsProductPurchased("DRAGONSLAYERPACKAGE"))
        {
            buttonFounder.gameObject.SetActive(false);
        }

        //refresh the location when its status has changed
        int newStatus = location.GetStatus ();
		// Only a changed status acts: status 2 refreshes this location alone, and 3 or higher asks
		// the parent for a full map refresh.
		if (location.status != newStatus) {
			if(newStatus == 2)
			{
				location.Refresh ();
			}else if(newStatus >= 3){        //new state is completed, do a full map refresh
				parent.Handle(new Command(Commands.RefreshMap, this));
			}
		}
	}

	public void cb(){
		if (location != null) {	
			SetLockedNodeDetails(location);
		}
	}

	public void onResetClick(GameObject go)
	{
        tickets.battleCount = 0;
		tickets.Tickets.Clear();
        tickets.lastBattleCompleted = GameTime.CurrentTime;
        db.SaveNodeTicket(tickets);
	}

	void OnCompleteClick(GameObject go){
		// Debug complete adds three tickets, enough by themselves for the three-key threshold; the
		// save callback redraws this frame while the parent refreshes the map.
		tickets.Tickets.Add (1);
		tickets.Tickets.Add (1);
		tickets.Tickets.Add (1);
        db.SaveNodeTicket(tickets, new DBRequestCallback(dbCallback));
        parent.Handle(new Command(Commands.RefreshMap, this));
	}

    public void dbCallback(DBResponse response)
    {
        if (location != null)
        {
            SetLockedNodeDetails(location);
        }
    }


}
