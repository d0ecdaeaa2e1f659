/*
 * Drives the character-creation screen. Init registers this object with UIManager for OnClick
 * commands, adds the sound tracks, stores the wrapper and hides the main scene. Show then
 * instantiates the panel prefabs under that wrapper and looks up every button and colour splotch.
 * Clicks arrive through Handle, which forwards them to executeCommand; that method maps the sender
 * to calls on sceneCommander, which holds the current selections and draws the avatar, and then
 * plays a click. Destroy reverses Init, and sceneCommander and myAvatar must be set from outside
 * before clicks are processed.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DBEntities;
using Facebook.Unity;

public class UICharCreate : UIFrame, ICommandHandler
{
	public Command command;
	private string labelText;
	public GameObject uiGo;
	public GameObject uiGo1;

	public GameObject wrapper,
						mainPanel,
						topPanel, 
						bottomPanel,
						uiButtons,
						ccButtons;

	public Image eyeSprite;
	public Image hairSprite;
	public Image skinSprite;
	
	public UIClickBehavior btnArmL;
	public UIClickBehavior btnArmR;

	public UIClickBehavior btnEyeL;
	public UIClickBehavior btnEyeR;

	public UIClickBehavior btnHairL;
	public UIClickBehavior btnHairR;

	public UIClickBehavior btnPetL;
	public UIClickBehavior btnPetR;

	public UIClickBehavior btnWpnL;
	public UIClickBehavior btnWpnR;

	public UIClickBehavior btnGndL;
	public UIClickBehavior btnGndR;

	public UIClickBehavior btnSkinL;
	public UIClickBehavior btnSkinR;
	
	public UIClickBehavior btnCapeL;
	public UIClickBehavior btnCapeR;
	
	public UIClickBehavior btnHelmL;
	public UIClickBehavior btnHelmR;
	
	public UIClickBehavior btnSkinColL;
	public UIClickBehavior btnSkinColR;	

	public UIClickBehavior btnHairColL;
	public UIClickBehavior btnHairColR;

	public UIClickBehavior btnEyeColL;
	public UIClickBehavior btnEyeColR;
	
	public UIClickBehavior btnClose;
	public UIClickBehavior btnRandom;
	public UIClickBehavior btnOkay;

	public UIToggleState toggleSkin;
	public UIToggleState toggleHair;
	public UIToggleState toggleGender;
	public UIToggleState toggleWeapon;
	public UIToggleState toggleEyes;
	public UIToggleState toggleArmor;

	protected List<ICommandHandler> eyecolors;
	protected List<ICommandHandler> skincolors;
	protected List<ICommandHandler> haircolors;

	public GameObject panel;
	
	public GameObject skinPalette;
	public GameObject hairPalette;
	public GameObject eyePalette;
	public GameObject effect; 

	public UILabel label;

	public FrameCharCreate sceneCommander;
	public LayoutCharCreateWeb layout;
	public AudioMan audio;
	public Avatar myAvatar;
	private GameObject uiRoot;
	private GameObject gamePlayMenuButtons, gamePlayPVPButtons;
	public GameObject background;

	public bool isFX = true;

	/// <summary>
	/// Ten eye colours, indexed by sceneCommander.currentEyeColor; setColor keeps that index within
	/// 0 to 9 through getCircularVal, which matches this list's length. The hair and skin lists
	/// below follow the same rule with their own indices.
	/// </summary>
	public List<Color> eyeColors = new List<Color>(new Color[] 
	{
		new Color32(26, 44, 116, 255),
		new Color32(60, 136, 131, 255),
		new Color32(14, 80, 16, 255),
		new Color32(98, 150, 25, 255),
		new Color32(200, 164, 0, 255),
		new Color32(184, 73, 0, 255),
		new Color32(186, 7, 0, 255),
		new Color32(211, 0, 183, 255),
		new Color32(102, 46, 180, 255),
		new Color32(183, 183, 183, 255)
	});

	public List<Color> hairColors = new List<Color>(new Color[] 
	{
		new Color32(148, 114, 36, 255),
		new Color32(105, 49, 20, 255),
        new Color32(126, 42, 0, 255),
		new Color32(22, 22, 22, 255),
		new Color32(194, 190, 181, 255),
		new Color32(126, 13, 9, 255),
		new Color32(179, 40, 85, 255),
		new Color32(105, 18, 94, 255),
		new Color32(52, 41, 183, 255),
		new Color32(18, 98, 14, 255)
	});

	public List<Color> skinColors = new List<Color>(new Color[] 
	{
		new Color32(234, 179, 146, 255),
		new Color32(180, 139, 88, 255),
        new Color32(218, 180, 132, 255),
		new Color32(160, 118, 67, 255),
		new Color32(109, 60, 29, 255),
		new Color32(198, 35, 22, 255),
		new Color32(17, 87, 155, 255),
		new Color32(13, 119, 25, 255),
		new Color32(107, 18, 137, 255),
		new Color32(226, 226, 226, 255)
	});

	/// <summary>
	/// The background layout switches only when Screen.width equals one of these two values
	/// exactly; any other width, such as 1080, takes the smaller layout in Show.
	/// </summary>
	private int minWidth = 768;
	private int maxWidth = 1536;
	
	/// <summary>
	/// Random.Range with int arguments excludes the upper bound, so num is 1, 2 or 3. For 1 and 2
	/// this returns pseudosonic, and for 3 it returns pseudosonic3.
	/// </summary>
	public string sonicSound()
	{
		int num = Random.Range(1, 4);
		string name = "pseudosonic";
		
		if (num > 2)
		{
			name += num;
		}
		return name;
	}
	
	/// <summary>
	/// Each clip from Resources is registered as an SFX track under the name later passed to
	/// audio.play. The main scene stays hidden until Destroy reactivates it.
	/// </summary>
	public void Init(GameObject w)
	{
		UIManager.GetInstance().RegisterHandler(this, Commands.OnClick);
		audio = AudioMan.GetInstance();
		audio.addTrack(new AudioTrack("pseudosonic",	(AudioClip)Resources.Load("Global/Audio/Clips/pseudosonic")	, TrackType.SFX, 0.5f));
		audio.addTrack(new AudioTrack("pseudosonic2",	(AudioClip)Resources.Load("Global/Audio/Clips/pseudosonic2"), TrackType.SFX, 0.5f));
		audio.addTrack(new AudioTrack("pseudosonic3", 	(AudioClip)Resources.Load("Global/Audio/Clips/pseudosonic3"), TrackType.SFX, 0.5f));
		audio.addTrack(new AudioTrack("pseudosonic4",	(AudioClip)Resources.Load("Global/Audio/Clips/pseudosonic4"), TrackType.SFX, 0.5f));
		audio.addTrack(new AudioTrack("click", 			(AudioClip)Resources.Load("Global/Audio/Clips/click"),        TrackType.SFX, 0.5f));
		
		wrapper = w;
		
		Main.sceneGO.SetActive(false); // disable scene on open
	}
	
	/// <summary>
	/// Must run after Init, since the prefabs are parented to the stored wrapper. It must also run
	/// before any click or ColorSplotches call, since it assigns the buttons and splotch images
	/// they use. Each named child must exist in the prefabs, because Find returns null and the
	/// chained .gameObject or GetComponent call then throws.
	/// </summary>
	public virtual void Show(bool CEShowButtons = false)
	{
		uiRoot = GameObject.Find("UIRoot");

		uiGo = (GameObject)GameObject.Instantiate(Resources.Load("UI/UnityUIPrefabs/CharCreatePanel"));
		uiGo.GetComponent<Canvas> ().worldCamera = Camera.main;
		Main.UICamera.depth = 2;

		uiGo1 = (GameObject)GameObject.Instantiate (Resources.Load ("UI/UnityUIPrefabs/CharCreateAvatarPanel"));
		uiGo1.transform.SetParent(wrapper.transform);
		uiGo.transform.SetParent(wrapper.transform);

		uiGo.transform.localScale = new Vector3(0.004f,0.004f,0.004f);
        uiGo.transform.localPosition = new Vector3(0, 0, -1);
		mainPanel = uiGo.transform.Find("MainPanel").gameObject;
		bottomPanel = uiGo.transform.Find("BottomPanel").gameObject;
		background = uiGo1.transform.Find ("CCBackDrop").gameObject;

		// Example: at a width of 768 or 1536 the backdrop sits at y 250 with scale 1800 by 2727;
		// at any other width it sits at y 75 with scale 1350 by 2050.
		if (Screen.width == maxWidth || Screen.width == minWidth) {
			background.transform.localPosition = new Vector3 (-15, 250, 3251);
			background.transform.localScale = new Vector3 (1800, 2727, 1);
		} else {
			background.transform.localPosition = new Vector3 (-15, 75, 3251);
			background.transform.localScale = new Vector3 (1350, 2050, 1);
		}

		btnArmR = mainPanel.transform.Find("btnArmR").GetComponent<UIClickBehavior>();
		btnEyeR = mainPanel.transform.Find("btnEyeR").GetComponent<UIClickBehavior>();
		btnWpnR = mainPanel.transform.Find("btnWpnR").GetComponent<UIClickBehavior>();
		btnHairR = mainPanel.transform.Find("btnHairR").GetComponent<UIClickBehavior>();
		btnPetR =  mainPanel.transform.Find("btnPetR").GetComponent<UIClickBehavior>();
		btnGndR =  mainPanel.transform.Find("btnGndR").GetComponent<UIClickBehavior>();
		btnCapeR = mainPanel.transform.Find("btnCapeR").GetComponent<UIClickBehavior>();
		btnHelmR = mainPanel.transform.Find("btnHelmR").GetComponent<UIClickBehavior>();

		btnArmL = mainPanel.transform.Find("btnArmL").GetComponent<UIClickBehavior>();
		btnEyeL = mainPanel.transform.Find("btnEyeL").GetComponent<UIClickBehavior>();
		btnWpnL = mainPanel.transform.Find("btnWpnL").GetComponent<UIClickBehavior>();
		btnHairL = mainPanel.transform.Find("btnHairL").GetComponent<UIClickBehavior>();
		btnPetL =  mainPanel.transform.Find("btnPetL").GetComponent<UIClickBehavior>();
		btnGndL =  mainPanel.transform.Find("btnGndL").GetComponent<UIClickBehavior>();
		btnCapeL = mainPanel.transform.Find("btnCapeL").GetComponent<UIClickBehavior>();
		btnHelmL = mainPanel.transform.Find("btnHelmL").GetComponent<UIClickBehavior>();

		btnSkinColL = mainPanel.transform.Find("btnSkinColL").GetComponent<UIClickBehavior>();
		btnSkinColR = mainPanel.transform.Find("btnSkinColR").GetComponent<UIClickBehavior>();

		btnHairColL = mainPanel.transform.Find("btnHairColL").GetComponent<UIClickBehavior>();
		btnHairColR = mainPanel.transform.Find("btnHairColR").GetComponent<UIClickBehavior>();

		btnEyeColL = mainPanel.transform.Find("btnEyeColL").GetComponent<UIClickBehavior>();
		btnEyeColR = mainPanel.transform.Find("btnEyeColR").GetComponent<UIClickBehavior>();

		GameObject eyeobj = mainPanel.transform.Find ("splotchEye").gameObject;
		GameObject hairobj = mainPanel.transform.Find ("splotchHair").gameObject;
		GameObject skinobj = mainPanel.transform.Find ("splotchSkin").gameObject;

		eyeSprite = eyeobj.GetComponent<Image>();
		hairSprite = hairobj.GetComponent<Image>();
		skinSprite = skinobj.GetComponent<Image>();

		btnClose = mainPanel.transform.Find("btnClose").GetComponent<UIClickBehavior>();

		btnOkay =  bottomPanel.transform.Find("btnOkay").GetComponent<UIClickBehavior>();
		btnRandom =bottomPanel.transform.Find("btnRandom").GetComponent<UIClickBehavior>();

		// ColorSplotches reads sceneCommander, so sceneCommander must already be set when Show
		// runs.
		ColorSplotches();

		// Cape and helm buttons are always looked up and assigned, but shown only when
		// CEShowButtons is true; hidden ones stay referenced in executeCommand.
		mainPanel.transform.Find("btnCapeL").gameObject.SetActive(CEShowButtons);
		mainPanel.transform.Find("btnCapeR").gameObject.SetActive(CEShowButtons);
		mainPanel.transform.Find("btnHelmL").gameObject.SetActive(CEShowButtons);
		mainPanel.transform.Find("btnHelmR").gameObject.SetActive(CEShowButtons);
	}

	/// <summary>
	/// Adds a fresh UIClickBehavior on every call, so calling it twice on one object leaves two
	/// components.
	/// </summary>
	protected UIClickBehavior activateClickBehavior(GameObject go)
	{
		return go.AddComponent<UIClickBehavior>();
	}
	
	/// <summary>
	/// Each Select(false) deactivates that toggle's target, if it has one; all six toggle fields
	/// must be non-null here.
	/// </summary>
	public virtual void clearSelections()
	{
		toggleSkin.Select(false);
		toggleHair.Select(false);
		toggleGender.Select(false);
		toggleWeapon.Select(false);
		toggleEyes.Select(false);
		toggleArmor.Select(false);
	}
	
	/// <summary>
	/// The mode is set before modifySelected so the step applies to category m. The R buttons pass
	/// isUp true and the L buttons pass false.
	/// </summary>
	public void modifySelection(FrameCharCreate.Mode m, bool isUp = true)
	{
		sceneCommander.setMode(m);
		sceneCommander.modifySelected(isUp);
	}
	
	public void ColorSplotches()
	{
		// Each index from sceneCommander selects one entry of the matching ten-colour list and
		// tints the splotch image with it.
		eyeSprite.color = eyeColors[sceneCommander.currentEyeColor];
		hairSprite.color = hairColors[sceneCommander.currentHairColor];
		skinSprite.color = skinColors[sceneCommander.currentSkin];
	}

	/// <summary>
	/// type 0 is skin, 1 is hair and 2 is eyes; any other type leaves the indices alone but still
	/// redraws. Callers pass the current index plus or minus one, so val can be -1 or 10 at the
	/// ends, and getCircularVal with bounds 0 and 9 produces the stored index. The avatar is
	/// redrawn before the splotches are recoloured.
	/// </summary>
	public void setColor(int type, int val)
	{
		switch(type){
		case 0: sceneCommander.currentSkin = sceneCommander.getCircularVal(val, 0, 9); break;
		case 1: sceneCommander.currentHairColor = sceneCommander.getCircularVal(val, 0, 9); break;
		case 2: sceneCommander.currentEyeColor = sceneCommander.getCircularVal(val, 0, 9); break;
		}
		sceneCommander.drawAvatar();
		
		ColorSplotches();
	}

	 
	
	public void executeCommand(Command command)
	{
		// Reads myAvatar, not sceneCommander.myAvatar, so that field must be set. While it loads,
		// the click is dropped with no sound.
		if (myAvatar.IsLoading)
			return;

		ICommandHandler sender = command.sender;
		bool playSound = true;
		
		// BEGIN SELECT / TOGGLE BUTTONS ------------------------------------------------------------
		if (sender == btnArmR)
		{
			modifySelection(FrameCharCreate.Mode.Armor);
		}
		else if (sender == btnArmL)
		{
			modifySelection(FrameCharCreate.Mode.Armor, false);
		}
		else if (sender == btnEyeR)
		{
			modifySelection(FrameCharCreate.Mode.Eyes);
		}
		else if (sender == btnEyeL)
		{
			modifySelection(FrameCharCreate.Mode.Eyes, false);
		}
		else if (sender == btnHairR)
		{
			modifySelection(FrameCharCreate.Mode.Hair);
		}
		else if (sender == btnHairL)
		{
			modifySelection(FrameCharCreate.Mode.Hair, false);
		}
		else if (sender == btnWpnR)
		{
			modifySelection(FrameCharCreate.Mode.Weapon);
		}
		else if (sender == btnWpnL)
		{
			modifySelection(FrameCharCreate.Mode.Weapon, false);
		}
		else if (sender == btnCapeR)
		{
			modifySelection(FrameCharCreate.Mode.Cape);
		}
		
		else if (sender == btnCapeL)
		{
			modifySelection(FrameCharCreate.Mode.Cape, false);
		}
		else if (sender == btnHelmR)
		{
			modifySelection(FrameCharCreate.Mode.Helm);
		}
		else if (sender == btnHelmL)
		{
			modifySelection(FrameCharCreate.Mode.Helm, false);
		}
		else if (sender == btnGndR || sender == btnGndL)
		{
			sceneCommander.setMode(FrameCharCreate.Mode.Gender);
		}
		else if (sender == btnSkinColR)
		{
			setColor(0, sceneCommander.currentSkin + 1);
		}
		else if (sender == btnSkinColL)
		{
			setColor(0, sceneCommander.currentSkin - 1);
		}
		else if (sender == btnHairColR)
		{
			setColor(1, sceneCommander.currentHairColor + 1);
		}
		else if (sender == btnHairColL)
		{
			setColor(1, sceneCommander.currentHairColor - 1);
		}
		else if (sender == btnEyeColR)
		{
			setColor(2, sceneCommander.currentEyeColor + 1);
		}
		else if (sender == btnEyeColL)
		{
			setColor(2, sceneCommander.currentEyeColor - 1);
		}
		// END SELECT / TOGGLE BUTTONS --------------------------------------------------------------
		
		// BEGIN ACTION BUTTONS ---------------------------------------------------------------------
		else if (sender == btnRandom)
		{
			sceneCommander.random();
		}
		else if (sender == btnOkay)
		{
			if (sceneCommander.isAvatarLoaded)
			{
				btnOkay.GetComponent<Button>().interactable = false;
				
				playSound = false;
				sceneCommander.saveAndExit();
			}
		}
		else if (sender == btnClose)
		{
			if (sceneCommander.isAvatarLoaded)
			{
				playSound = false;
				sceneCommander.goBack();
				// Once this is set, Handle ignores every later command, so no button on this
				// screen responds after going back.
				isCloseButtonPressed = true;
			}
		}
		// END ACTION BUTTONS -----------------------------------------------------------------------

		else if(sender == btnPetR)
		{
			Debug.Log ("FrameCharCreate.Mode.Pet " + FrameCharCreate.Mode.Pet);
			modifySelection(FrameCharCreate.Mode.Pet);
		}
		else if(sender == btnPetL)
		{
			Debug.Log ("FrameCharCreate.Mode.Pet " + FrameCharCreate.Mode.Pet);
			modifySelection(FrameCharCreate.Mode.Pet, false);
		}

		// Reached for every command that passes the loading check, including senders that match no
		// branch.
		audio.play("click");
	}
	 
	/// <summary>
	/// Plays the healing effect on sceneCommander's avatar at most once per instance, because isFX
	/// is cleared at the end and nothing here sets it back.
	/// </summary>
	public void spawnEffect()
	{
		if (!isFX)
			return;

		EntityAnimation myAnimation = EntityAnimations.Get("Cast");
		Avatar myTargetAvatar = sceneCommander.myAvatar;
		
		GameObject fx = (GameObject)GameObject.Instantiate(Resources.Load("SceneGame/Prefabs/SpellFX/spellfx_healing"));
		fx.name = "HEAL_EFFECT";
		// Both the effect objects and the SpellFX component are given the CustomUI layer before
		// Init runs.
		Utilities.SetLayerRecursively(fx, LayerMask.NameToLayer("CustomUI"));
		
		fx.transform.localPosition = new Vector3(600, -264, 0);
		fx.transform.localScale = new Vector3(2,2,1);
		
		SpellFXBase myFX = fx.GetComponent<SpellFXBase>();
		myFX.Layer = LayerMask.NameToLayer("CustomUI");
		myFX.Init(myTargetAvatar.entity, myTargetAvatar, null, null, true, myAnimation, 1, GemTypes.Undefined);
		
		isFX = false;
	}
	 
	/// <summary>
	/// Undoes Init: the scene hidden there is shown again and the OnClick registration is removed.
	/// </summary>
	public void Destroy()
	{
		if (Main.sceneGO != null)
			Main.sceneGO.SetActive(true);

		UIManager.GetInstance().DeRegisterHandler(this, Commands.OnClick);
	}
	
	/// <summary>
	/// Set only by the close button; while it is true, Handle stops forwarding commands.
	/// </summary>
	bool isCloseButtonPressed = false;
	/// <summary>
	/// Commands are dropped until sceneCommander is assigned and after the close button has been
	/// handled.
	/// </summary>
	public override void Handle(Command command)
	{
		if (sceneCommander != null && !isCloseButtonPressed) 
		{
			executeCommand (command);	
		}
	}


}
