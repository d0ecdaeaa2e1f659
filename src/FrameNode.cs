/*
 * Base window for node screens: the constructor pulls the manager singletons and the player data,
 * and Init finds the zone and NPC labels, the NPC wrapper and the close button, then subscribes to
 * the menu pop-up event. A subclass sets npcData and calls LoadNPC, which builds the NPC avatar
 * under the wrapper. The wrapper stays hidden until the avatar's load-complete callback places,
 * scales and animates it, then slides the wrapper into view. Clicking the wrapper plays a random
 * hit, and Destroy unhooks the load and pop-up handlers before the base teardown.
 */
using System.Collections.Generic;
using Spine;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

public abstract class FrameNode : UIFrame
{
	protected UIManager ui;
	protected DataManager db;
	protected DBEntities.PlayerData pData;
	protected Session session;
	protected UIPanel panel;

	protected Button btnClose;

	protected Text lblZone;

	protected Text lblNPCName;

	private GameObject goNPCWrapper;

	private NPC npc;

	protected DBEntities.NPCData npcData;
	
	public FrameNode()
	{
		UIFrameType = Type.WINDOW;
		ui = UIManager.GetInstance();
		db = DataManager.GetInstance();
		session = Session.GetInstance();
		pData = db.PlayerData;
	}

    public override void Init(string name, ICommandHandler parent, GameObject wrapper)
	{
		base.Init(name, parent, wrapper);

		lblZone = wrapper.transform.Find("Top/LabelZone").GetComponent<Text>();

		lblNPCName = wrapper.transform.Find("Center/Quest/NPC/LabelNPCName").GetComponent<Text>();

        goNPCWrapper = wrapper.transform.Find("Center/Quest/NPC").gameObject;
        // Parks the NPC wrapper at a start point; OnNPCLoadComplete later resets it to (-720,
        // -1032) and tweens it to (-550, -900).
        goNPCWrapper.transform.localPosition = new Vector3(-1300, -1032, 0);
        UIEventListener.Get(goNPCWrapper).onClick += onNpcClick;
		// Hidden until OnNPCLoadComplete shows it, which keeps onNpcClick from running before an
		// NPC has been loaded.
		goNPCWrapper.SetActive(false);

        btnClose = wrapper.transform.Find("Top/ButtonClose").GetComponent<Button>();
		btnClose.onClick.AddListener(() => { this.onCloseClick(btnClose.gameObject); });
		
		// Any menu pop-up closes this frame through MenuPopUp; Destroy removes this subscription.
		UIManager.GetInstance().onMenuPopUp += MenuPopUp;
		
	}

	/// <summary>
	/// Expects the subclass to set npcData first. The NPC is loaded once per frame, so later calls
	/// do nothing, even if npcData has changed since.
	/// </summary>
	protected void LoadNPC()
	{
		//if npc is loaded, return
		if ( npc != null )
		{
			return;
		}
		
		npc = new NPC ( npcData );
		npc.LoadAvatar();

		var avt = npc.myAvatar;
		avt.transform.SetParent ( this.goNPCWrapper.transform );
		// Only the avatar's root object moves to the CustomUI layer; setting a layer does not
		// change its children.
		avt.gameObject.layer = LayerMask.NameToLayer("CustomUI");

		// Subscribed after LoadAvatar returns. Placement, scale and the idle animation happen only
		// when the avatar raises this event.
		avt.OnLoadComplete += this.OnNPCLoadComplete;
	}

	private void OnNPCLoadComplete ( Avatar avt )
	{
		this.goNPCWrapper.SetActive(true);

	    // Types 1 and 10 share one placement and pick their looping idle by weapon. Every other
	    // listed type gets a fixed offset and scale, while type 3 and unknown types keep the
	    // avatar's transform as loaded.
	    switch (npcData.SkeletonTypeID)
	    {
	        case 1:
	        case 10:
				avt.transform.localPosition = new Vector3 ( -30 , 0 , 0.05f );
				avt.transform.localScale = new Vector3( 3, 3, 3 );
				if(npcData.Weapon > 0)
				{
					avt.skeleton.state.SetAnimation("node-default2", true);
				}
				else
				{
					avt.skeleton.state.SetAnimation("node-default1", true);
				}
				break;
	        case 2:
	            avt.transform.localPosition = new Vector3(-331, 83, 0.05f);
				avt.transform.localScale = new Vector3(1.75f, 1.75f, 1.75f);
	            break;
	        case 3:
				break;
	        case 4:
				avt.transform.localPosition = new Vector3 ( -165 , 195 , 0.05f );
				avt.transform.localScale = new Vector3( 2.0f, 2.0f, 2.0f );
				break;
	        case 5:
				avt.transform.localPosition = new Vector3 ( -123 , 0 , 0.05f );
				avt.transform.localScale = new Vector3( 2.0f, 2.0f, 2.0f );
				break;
	        case 6:
				avt.transform.localPosition = new Vector3 ( -342 , 0 , 0.05f );
				avt.transform.localScale = new Vector3( 1.5f, 1.5f, 1.5f );
				break;
	        case 7:
				avt.transform.localPosition = new Vector3 ( -177 , 75 , 0.05f );
				avt.transform.localScale = new Vector3( 1.5f, 1.5f, 1.5f );
				break;
	        case 8:
				avt.transform.localPosition = new Vector3 ( -288 , 140 , 0.05f );
				avt.transform.localScale = new Vector3( 1.5f, 1.5f, 1.5f );
				break;
	        case 9:
				avt.transform.localPosition = new Vector3 ( -441 , 21 , 0.05f );
				avt.transform.localScale = new Vector3( 2.0f, 2.0f, 2.0f );
				break;
	        default:
				break;
	    }
		
		// Changes the shared material, so every renderer using that material moves to queue 3000
		// (the start of Unity's transparent range), not only this avatar.
		avt.skeleton.GetComponent<Renderer>().sharedMaterial.renderQueue = 3000;
		
        // Resets the wrapper to its start point on every load, then tweens it over 0.05 seconds to
        // its resting spot.
        this.goNPCWrapper.transform.localPosition = new Vector3(-720, -1032, 0);
        TweenPosition.Begin(this.goNPCWrapper, 0.05f, new Vector3(-550, -900, 0));
	}
	
	public void MenuPopUp ()
	{
		onCloseClick ( null );
	}

	public void onCloseClick ( GameObject go )
	{
		close ();
	}

	/// <summary>
	/// Plays one hit once, then queues a looping idle. Types 1 and 10 draw from all three hits
	/// because the integer Random.Range(0, 3) yields 0 to 2, and they return to their weapon-based
	/// idle. Other types draw only hit-01 or hit-02 from Random.Range(0, 2) and return to idle-01.
	/// </summary>
	private void onNpcClick(GameObject go)
    {
        var data = npc.getEntityData();
        var avatar = npc.myAvatar;

        var hits = new List<string> { "hit-01", "hit-02", "hit-03" };
        string hit;
        if (data.SkeletonTypeID == 1 || data.SkeletonTypeID == 10)
        {
            hit = hits[Random.Range(0, 3)];
            avatar.skeleton.state.SetAnimation(hit, false);
            if (data.Weapon > 0)
            {
                avatar.skeleton.state.AddAnimation("node-default2", true);
            }
            else
            {
                avatar.skeleton.state.AddAnimation("node-default1", true);
            }
        }
        else
        {
            hit = hits[Random.Range(0, 2)];
            avatar.skeleton.state.SetAnimation(hit, false);
            avatar.skeleton.state.AddAnimation("idle-01", true);
        }
    }

	/// <summary>
	/// Both the close button and MenuPopUp end here, so either one clears the global PVP-panel
	/// flag.
	/// </summary>
	public void close ()
	{
		Destroy ();
		Main.isPanelPVPOpened = false;
	}

	/// <summary>
	/// Empty hook that subclasses override to redraw their content.
	/// </summary>
	public virtual void refresh ()
	{

	}

	public override void Destroy()
	{
		// No avatar exists if LoadNPC never ran; the Unity object check also skips an avatar that
		// has already been destroyed.
		if ( npc != null && npc.myAvatar )
		{
			npc.myAvatar.OnLoadComplete -= OnNPCLoadComplete;
			npc.myAvatar.Destroy ();
		}
		
		
		UIManager.GetInstance().onMenuPopUp -= MenuPopUp;
		base.Destroy();
	}
}
