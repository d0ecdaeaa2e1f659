/*
 * Shows a friend PvP challenge screen for the opponent held in the session: their name, four stat
 * bonuses and an animated avatar. Init binds the widgets and disables the map menu's PvP and Mail
 * buttons, and Destroy turns them back on. The avatar loads only after the opening tween ends,
 * then slides into view, and tapping it plays a hit animation. Battle either hands the parent a
 * friend-PvP battle or, with no lives left, opens the energy frame. Close and Shop both clear the
 * panel-open flag, and Close also drops the session opponent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FramePVP : TweenUIFrame
{
	protected UIManager ui;
	protected DataManager db;
	protected Session session;
	
	protected DBEntities.PlayerData pData;	
	protected DBEntities.PlayerData pOpp;	

	protected UIPanel panel;
	MapLocation location;
    protected Button btnClose;
	
	protected Button btnBattle;
	
	protected Button btnGoPlayerWrapper;
	protected Button buttonShop;
	
	protected Text lblPVPName;

	protected Text lblMagic;
	protected Text lblPet;
	protected Text lblPotion;
	protected Text lblStats;
	protected Text lblWeapon;

	private GameObject goPlayerWrapper;
    private Player npc;
	
	Button btnPVP;
	Button btnMail;
	
	GameObject uiRoot;
	
	
	public FramePVP ()
	{
		ui = UIManager.GetInstance();
		db = DataManager.GetInstance();
		session = Session.GetInstance();
		
		pData = db.PlayerData;
		// The opponent is read once here, so session.pvpOpp must be set before this frame is
		// constructed; later changes to the session do not reach pOpp.
		pOpp = session.pvpOpp;

    }
	
	public override void Init(string name, ICommandHandler parent, GameObject wrapper)
	{
		base.Init(name, parent, wrapper);
		
		uiRoot=GameObject.Find("UIRoot");
		btnPVP=uiRoot.transform.Find("PanelMapMenu/ButtonPVP").GetComponent<Button>();
		btnMail=uiRoot.transform.Find("PanelMapMenu/ButtonMail").GetComponent<Button>();
		// Only the PvP button is tested. Both buttons stay disabled while this frame is open, and
		// Destroy re-enables them.
		if(btnPVP!=null)
		{
			btnPVP.GetComponent<Button>().interactable=false;
			btnMail.GetComponent<Button>().interactable=false;	
		}
		
		panel = wrapper.GetComponent<UIPanel>();
		
        // A missing child or missing opponent data throws into the catch below, which logs a
        // warning and leaves every later assignment and listener in this block undone.
        try
		{
            lblPVPName = this.wrapper.transform.Find("Center/Quest/LabelNPCName").GetComponent<Text>();
            btnClose = this.wrapper.transform.Find("Top/ButtonClose").GetComponent<Button>();
            btnBattle = this.wrapper.transform.Find("Center/Quest/ButtonBattle").GetComponent<Button>();
            buttonShop = this.wrapper.transform.Find("Center/Quest/ButtonShop").GetComponent<Button>();
				
			goPlayerWrapper = wrapper.transform.Find("Center/Quest/NPC").gameObject;
			// Parks the avatar holder off to the left while the frame tweens in;
			// OnPlayerLoadComplete later moves it back into view.
			goPlayerWrapper.transform.localPosition = new Vector3(-1300f, -1032f, 0f);

			lblMagic = wrapper.transform.Find("Center/Quest/Stats/LabelMagic").GetComponent<Text>();
			lblPet = wrapper.transform.Find("Center/Quest/Stats/LabelPet").GetComponent<Text>();
			lblPotion = wrapper.transform.Find("Center/Quest/Stats/LabelPotion").GetComponent<Text>();
			lblWeapon = wrapper.transform.Find("Center/Quest/Stats/LabelWeapon").GetComponent<Text>();
				
			UIEventListener.Get(goPlayerWrapper).onClick += onPlayerClick;

            btnBattle.onClick.AddListener(() => { onBattleClick(btnBattle.gameObject); });
            buttonShop.onClick.AddListener(() => { onShopClick(buttonShop.gameObject); });
            btnClose.onClick.AddListener(() => { onCloseClick(btnClose.gameObject); });
				
            goPlayerWrapper.SetActive(false);
            lblPVPName.text = pOpp.FBData.FBName;
            lblMagic.text = "+" + pOpp.StatMagic;
            lblPet.text = "+" + pOpp.StatPet;
            lblPotion.text = "+" + pOpp.StatPotion;
            lblWeapon.text = "+" + pOpp.StatWeapon;
		}
		catch(Exception e)
			{
			Debug.LogWarning("FramePVP Init Failed to complete, Error:" + e.ToString());
			}
    }
	

 	public void onShopClick(GameObject go)
	{
    	close();
		Main.isPanelPVPOpened=false;
		ui.LoadShop(1);
	}

    /// <summary>
    /// Builds a Player from the opponent data and starts its avatar load. The avatar is parented
    /// under the holder on the CustomUI layer, and OnPlayerLoadComplete places it once loading is
    /// done.
    /// </summary>
    void LoadNPC() {
        npc = new Player(pOpp);
        npc.LoadAvatar();
        CustomizableAvatar npcAvatar = npc.myAvatar;
        npcAvatar.transform.SetParent(goPlayerWrapper.transform);
        npcAvatar.gameObject.layer = LayerMask.NameToLayer("CustomUI");
        npcAvatar.OnLoadComplete += OnPlayerLoadComplete;
    }

    void OnPlayerLoadComplete(Avatar avt) {
        // always show npc
        goPlayerWrapper.SetActive(true);

        avt.transform.localPosition = new Vector3(-30f, 0f, 0.05f);
        avt.transform.localScale = new Vector3(3f, 3f, 3f);
        // An opponent with a weapon (Weapon above 0) loops node-default2 and one without loops
        // node-default1, the same idles onPlayerClick returns to after a hit.
        if (pOpp.Weapon > 0)
            avt.skeleton.state.SetAnimation("node-default2", true);
        else
            avt.skeleton.state.SetAnimation("node-default1", true);
        // 3000 is Unity's transparent render queue. It is set on the shared material, so every
        // renderer using that material is affected.
        avt.skeleton.GetComponent<Renderer>().sharedMaterial.renderQueue = 3000;

        // walk to position
        goPlayerWrapper.transform.localPosition = new Vector3(-920f, -1032f, 0f);
        // The holder starts at x -920 and tweens to x -460 over 0.05 seconds.
        TweenPosition.Begin(goPlayerWrapper, 0.05f, new Vector3(-460, -1032f, 0f));
    }

	protected override void OnTweenComplete ()
	{
		base.OnTweenComplete ();
		// The npc null check means the avatar is loaded only once, even if the tween completes
		// again.
		if (session.pvpOpp != null && npc == null)
        {
            LoadNPC();
		}
	}
	
	private void onCloseClick(GameObject go)
	{
		// Resets the session to NPC battles and drops the opponent, then notifies the parent with
		// MapClickClose and tweens the frame out.
		Main.isPanelPVPOpened=false;
		session.BattleType=BattleType.NPC;
		session.pvpOpp=null;
		parent.Handle(new Command(Commands.MapClickClose, this));
		TweenToClose();
	}

    private void onPlayerClick(GameObject go) {
        DBEntities.EntityData eData = npc.getEntityData();
        Avatar mavt = npc.myAvatar;

        List<string> hitAnims = new List<string>() { "hit-01", "hit-02", "hit-03" };
        string anim;
        // Skeleton types 1 and 10 pick any of the three hit animations (integer Random.Range
        // excludes its upper bound, so 0 to 2) and then loop the weapon-based idle. Other types
        // pick only hit-01 or hit-02 and then loop idle-01.
        if (eData.SkeletonTypeID == 1 || eData.SkeletonTypeID == 10)
        {
            anim = hitAnims[UnityEngine.Random.Range(0, 3)];
            mavt.skeleton.state.SetAnimation(anim, false);
            if (eData.Weapon > 0)
                mavt.skeleton.state.AddAnimation("node-default2", true);
            else
                mavt.skeleton.state.AddAnimation("node-default1", true);
        }
        else
        {
            anim = hitAnims[UnityEngine.Random.Range(0, 2)];
            mavt.skeleton.state.SetAnimation(anim, false);
            mavt.skeleton.state.AddAnimation("idle-01", true);
        }
    }

	private void onBattleClick(GameObject go)
	{
		// The battle gives no gold or XP, has four zero resists and NPC index -1, and takes the
		// opponent's level as its required level.
		Battle battle = new Battle();
		session.BattleType=BattleType.FRIENDPVP;
		battle.overrideRewardGold = 0;
		battle.overrideRewardXP = 0;
		battle.resists = new float[4] {0, 0, 0, 0};
		battle.NPCIndex = -1;
		battle.requiredLevel = session.pvpOpp.Level;

		// With lives left, the battle is stored in the session and the parent is told to proceed.
		// With none, the frame resets to NPC battles, closes and opens the energy frame.
		if(db.GetLives()>0)
		{
			session.currentBattle = battle;
            parent.Handle(new Command(Commands.MapClickThrough, this));
		}
		else
		{
			Main.isPanelPVPOpened=false;
			session.BattleType=BattleType.NPC;
			close();
			ui.LoadFrameEnergy();
		}
	}
	
	
	public override void Destroy()
	{
        // Testing myAvatar as a condition uses Unity's object check, so an avatar that is already
        // destroyed is skipped.
        if (npc != null && npc.myAvatar)
        {
            npc.myAvatar.OnLoadComplete -= OnPlayerLoadComplete;
            npc.myAvatar.Destroy();
        }
        UIEventListener.Get(goPlayerWrapper).onClick -= onPlayerClick;
        UIEventListener.Get(buttonShop.gameObject).onClick -= onShopClick;

        btnBattle.onClick.AddListener(() => { onBattleClick(btnBattle.gameObject); });
        btnClose.onClick.AddListener(() => { onCloseClick(btnClose.gameObject); });

		base.Destroy(); 
		
		// Re-enables the map menu buttons that Init disabled.
		if(btnPVP!=null)
		{
			btnPVP.GetComponent<Button>().interactable=true;
			btnMail.GetComponent<Button>().interactable=true;
		}
		
	}
}
