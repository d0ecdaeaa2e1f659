/*
 * Runs the character creation screen. The chosen look and gear are kept as indexes (the currentX
 * fields) into lists of item IDs built by setUpInventories. modifySelected, setMode, reset and
 * random change those indexes and then call drawAvatar, which writes the resolved values into the
 * entity's data through setPData and reloads the avatar. Init must build the lists before build
 * runs, since build and setPData index into them. saveAndExit hands the new player to DataManager,
 * whose callback destroys the frame, while goBack destroys it after a short timer.
 */
using UnityEngine;
using DBEntities;
using System.Collections.Generic;

#pragma warning disable
public class FrameCharCreate : TweenUIFrame
{
	/// <summary>
	/// Selects which option modifySelected steps; passing Gender to setMode also flips the gender
	/// at once.
	/// </summary>
	public enum Mode
	{
		Gender,
		Skin,
		Hair,
		Weapon,
		Eyes,
		Armor,
		Pet,
		Helm,
		Cape
	};

	public Mode mode = Mode.Skin;
	public Gender gender;
	/// <summary>
	/// Every currentX is an index, not an ID: skin, eye, hair and their colors go to the entity as
	/// they are, while armor, weapon, pet, cape and helm index the id_ lists.
	/// </summary>
	public int currentSkin;
	public int currentEye;
	public int currentEyeColor;
	public int currentHair;
	public int currentHairColor;
	public int currentArmor;
	public int currentWeapon;
	public int currentPet;
	public int currentCape;
	public int currentHelm;

	/// <summary>
	/// Indexes held when editing began, so reset can return to them; only FrameCharEdit's
	/// initStartValues sets them.
	/// </summary>
	public int startWeapon;
	public int startArmor;
	public int startPet;
	public int startHelm;
	public int startCape;

	public Entity entity;
	public CustomizableAvatar myAvatar;

	protected string resourceDir = "SceneGame/";
	/// <summary>
	/// Each numX is the highest valid index and serves as the inclusive max for getCircularVal;
	/// setUpInventories recomputes the gear ones as list count minus one.
	/// </summary>
	protected int numSkin = 9;
	protected int numHair = CustomizationOptions.hairs_m.Count - 1;
	protected int numEye = 4;
	protected int numArmor = 2;
	protected int numWeapon = 4;
	protected int numPet = 2;
	protected int numCape;
	protected int numHelm;
	//	Default IDs start
	protected List<int> id_weapons;
	protected List<int> id_armors;
	protected List<int> id_helms;
	protected List<int> id_capes;
	protected List<int> id_pets;
	//	Default IDs end

	protected SceneTypes prevScene;

	protected UICharCreate ui;
    protected List<Item> masterList;
    protected Camera mainCamera;
    private AudioMan audioman;
	/// <summary>
	/// Track that was playing before this screen opened, restored by goBack.
	/// </summary>
	private string oldMusic = string.Empty;
    private string appendArmor = "Data/Items/Armor/";
    private string appendGender = "M/";
    /// <summary>
    /// Working copies of girls and boys; announceGender removes names from them so a title does not
    /// repeat until checkLists refills the list.
    /// </summary>
    protected List<string> girlList;
    protected List<string> boyList;
    protected string[] girls = { "Girly Girl", "Legendary Lady", "Wondrous Woman", "Fighting Female", "Massacring Maiden", "Vengeful Vixen", "Sword-Fighting Senorita" };
    protected string[] boys = { "Manly Man", "Tough Guy", "Brawling Bro", "Macho Man", "Dragonslaying Dude", "MR of Mayhem" };

    /// <summary>
    /// Only these exact screen widths get the larger avatar and pet scale.
    /// </summary>
    int minWidth = 768;
    int maxWidth = 1536;
	/// <summary>
	/// Set by FrameCharEdit; when true, the music steps in Init, goBack and dbCallback are skipped.
	/// </summary>
	protected bool ModeEdit;

	private bool isReady;
	protected AudioMan audio;
	/// <summary>
	/// ui.Init must run before build because loadPlayerAvatar parents the avatar under ui.uiGo1.
	/// setUpInventories must also run before build because build indexes the id_ lists. ui.myAvatar
	/// can only be assigned once build has made the entity.
	/// </summary>
	public override void Init(string name, ICommandHandler parent, GameObject wrapper)
	{
		base.name = name;
		base.parent = parent;
		base.wrapper = wrapper;
		this.ui = new UICharCreate();
		this.audio = AudioMan.GetInstance();
		this.audio.addTrack(new AudioTrack("lightning1", (AudioClip)Resources.Load("Global/Audio/Clips/lightning1"), TrackType.SFX, 0.5f));
		this.ui.Init(wrapper);
		this.ui.sceneCommander = this;
		this.mode = FrameCharCreate.Mode.Skin;
		this.gender = Gender.Male;
        this.girlList = new List<string>(girls);
        this.boyList = new List<string>(boys);
        this.setUpInventories(true);
		Main.MainCamera.orthographicSize = 4f;
		this.prevScene = SceneTypes.Login;
		this.ui.Show(false);
		this.build();
		this.ui.myAvatar = this.entity.myAvatar;
		// Raised here and set back to 0 in Destroy.
		Main.UICamera.depth = 2f;
		if (!ModeEdit)
		{
			this.startMusic();
		}
	}

	/// <summary>
	/// Collects, in list order, the IDs of items whose slot matches; an empty master or no match
	/// gives an empty list.
	/// </summary>
	protected List<int> getInventoryIds(List<Item> master, EquipSlots slot)
    {
        int len = master.Count;
        List<int> ids = new List<int>();
        for (int i = 0; i < len; i++)
        {
            if (master[i].Slot == slot)
            {
                ids.Add(master[i].ID);
            }
        }
        return ids;
    }

    /// <summary>
    /// With modeCreate the choices are fixed starter IDs, and helms and capes get a single 0 entry.
    /// Otherwise the choices come from the player's inventory, with a 0 appended as the last helm
    /// and cape. Three weapons give numWeapon 2, the top index for getCircularVal.
    /// </summary>
    protected void setUpInventories(bool modeCreate)
    {
        if (modeCreate)
        {
            id_weapons = new List<int>(new int[] { 322, 323, 324 });
            id_armors = new List<int>(new int[] { 57, 7, 24 });
            id_pets = new List<int>(new int[] { 23, 181, 174 });
            // new int[1] yields a list holding one 0, so numHelm and numCape become 0 and
            // shopCheck fires for them.
            id_helms = new List<int>(new int[1]);
            id_capes = new List<int>(new int[1]);
		} else
        {
			masterList = DataManager.GetInstance().GetInvItems();
			id_weapons = getInventoryIds(masterList, EquipSlots.Weapon);
            id_armors = getInventoryIds(masterList, EquipSlots.Armor);
            id_pets = getInventoryIds(masterList, EquipSlots.Pet);
            id_helms = getInventoryIds(masterList, EquipSlots.Helm);
            id_capes = getInventoryIds(masterList, EquipSlots.Cape);
            id_helms.Add(0);
            id_capes.Add(0);
        }
        numWeapon = id_weapons.Count - 1;
        numArmor = id_armors.Count - 1;
        numPet = id_pets.Count - 1;
        numCape = id_capes.Count - 1;
        numHelm = id_helms.Count - 1;
    }

    /// <summary>
    /// Saves the playing track in oldMusic and as the manager's PreviousMusic before swapping in
    /// the creation theme, so goBack can restore it.
    /// </summary>
    protected virtual void startMusic()
    {
        audioman = AudioMan.GetInstance();
		oldMusic = audioman.CurrentMusic;
		audioman.PreviousMusic = oldMusic;
        audioman.stop(oldMusic);
        audioman.addTrack(new AudioTrack("create-music", (AudioClip)Resources.Load("Global/Audio/Clips/bgems-create"), TrackType.MUSIC, 0.8f));
        audioman.play("create-music");
    }
    /// <summary>
    /// Resolves the gear indexes to item IDs through the id_ lists, so each index must lie inside
    /// its list or the lookup throws.
    /// </summary>
    protected virtual void setPData()
    {
		EntityData eData = this.entity.getEntityData();
		eData.Armor = id_armors[currentArmor];
		eData.Gender = (gender == Gender.Male) ? "M" : "F";
		eData.Eyes = currentEye;
		eData.Hair = currentHair;
		eData.SkinColor = currentSkin;
		eData.EyeColor = currentEyeColor;
		eData.HairColor = currentHairColor;
		eData.Weapon = id_weapons[currentWeapon];
		eData.Pet = id_pets[currentPet];
		eData.Helm = id_helms[currentHelm];
		eData.Back = id_capes[currentCape];
		Debug.Log("setPData Method succuesfully executed ");
    }

	/// <summary>
	/// Starting avatar: male, skeleton 0, and the first armor, weapon and pet in the lists, since
	/// the current indexes are still 0 here.
	/// </summary>
	protected virtual void build()
	{
		PlayerData pData = new PlayerData();
		pData.SkeletonTypeID = 0;
		pData.Gender = "M";
		pData.SkinColor = this.currentSkin;
		pData.Hair = this.currentHair;
		pData.Eyes = this.currentEye;
		pData.Armor = id_armors[currentArmor];
		pData.Weapon = id_weapons[currentWeapon];
		pData.Pet = id_pets[currentPet];
		loadPlayerAvatar(pData);
		Debug.Log("Loading avatar here");
	}

	/// <summary>
	/// Replaces the entity, so data held by the previous entity is dropped; the name CUST_Avatar is
	/// what Destroy later searches for.
	/// </summary>
	public void loadPlayerAvatar(PlayerData eData)
	{
	
		this.entity = new Entity(eData);
		this.entity.LoadAvatar();
		this.myAvatar = this.entity.myAvatar;
		this.myAvatar.gameObject.name = "CUST_Avatar";
		this.myAvatar.gameObject.layer = LayerMask.NameToLayer("CustomUI");
		this.myAvatar.transform.SetParent(this.ui.uiGo1.transform);
		// Only widths of exactly 768 or 1536 get scale 3; any other width gets 2.6 at the same
		// position.
		if ((Screen.width == this.maxWidth) || (Screen.width == this.minWidth))
		{
			this.myAvatar.transform.localPosition = new UnityEngine.Vector3(0f, -450, 3250f);
			this.myAvatar.transform.localScale = new UnityEngine.Vector3(3f, 3f, 1f);
		}
		else
		{
			this.myAvatar.transform.localPosition = new UnityEngine.Vector3(0f, -450f, 3250f);
			this.myAvatar.transform.localScale = new UnityEngine.Vector3(2.6f, 2.6f, 1f);
		}
		// Stays false until the pet avatar reports loaded in petAvatarLoaded.
		this.isAvatarLoaded = false;
		this.myAvatar.OnLoadComplete += this.avatarLoaded;
		this.loadPetAvatar();
	}

	/// <summary>
	/// Runs when the avatar finishes loading; the render queue is set on the shared material, so
	/// every renderer using that material is affected.
	/// </summary>
	protected void avatarLoaded(Avatar av)
	{
		Debug.Log("Avatar avatarLoaded method called");
		av.GetComponent<Renderer>().sharedMaterial.renderQueue = 3000;
		this.ui.ColorSplotches();
	}

	/// <summary>
	/// Builds the pet from the entity's current data, so a new pet index must be written with
	/// setPData first, as modifySelected does; the load handler is added on each call.
	/// </summary>
	public void loadPetAvatar()
	{
		this.entity.LoadPetAvatar();
		this.entity.petAvatar.gameObject.name = "CUST_Pet";
		this.entity.petAvatar.gameObject.layer = LayerMask.NameToLayer("CustomUI");
		this.entity.petAvatar.transform.SetParent(this.ui.uiGo1.transform);
		if ((Screen.width == this.maxWidth) || (Screen.width == this.minWidth))
        {
			this.entity.petAvatar.transform.localPosition = new UnityEngine.Vector3(-300, -543, 3250f);
			this.entity.petAvatar.transform.localScale = new UnityEngine.Vector3(4f, 4f, 1f);
		}
		else
		{
			this.entity.petAvatar.transform.localPosition = new UnityEngine.Vector3(-250, -543, 3250f);
			this.entity.petAvatar.transform.localScale = new UnityEngine.Vector3(3f, 3f, 1f);
		}
		 
		this.entity.petAvatar.OnLoadComplete += this.petAvatarLoaded;
	}

	public bool isAvatarLoaded;
	protected void petAvatarLoaded(Avatar av)
	{
		av.GetComponent<Renderer>().sharedMaterial.renderQueue = 3000;
		isAvatarLoaded = true;
	}

	/// <summary>
	/// Pushes currentSkin into the entity and reloads the avatar; drawAvatar relies on this reload
	/// after setPData to show the new data.
	/// </summary>
	public void updateSkin(bool makeItFresh = false, bool ret = false)
	{
		this.entity.getEntityData().SkinColor = this.currentSkin;
		this.entity.myAvatar.Reload();
	}

	/// <summary>
	/// Wraps an index: above max goes to 0 and below min goes to max. With max 2, a value of 3
	/// becomes 0 and -1 becomes 2, while values in range pass through unchanged.
	/// </summary>
	public int getCircularVal(int num, int min = 0, int max = 9)
	{
		if (num > max)
		{
			num = 0;
		}
		else
		{
			if (num < min)
			{
				num = max;
			}
		}
		return num;
	}

	/// <summary>
	/// num is a top index, so a value below 1 means at most one choice to cycle through; the change
	/// still goes ahead afterwards.
	/// </summary>
	public void shopCheck(int num)
    {
        if(num < 1)
        {
            UIManager.GetInstance().Notify("Visit the shop to buy more items");
        }
    }

    /// <summary>
    /// Picks and removes a random name; an empty list gives an empty string.
    /// </summary>
    protected string popRandom(List<string> list)
    {
        string toReturn = string.Empty;
        if (list.Count >= 1)
        {
            // The upper bound is exclusive for ints, so any name in the list can be picked.
            int r = Random.Range(0, list.Count);
            toReturn = list[r];
            list.RemoveAt(r);
        }
        return toReturn;
    }

    /// <summary>
    /// Refills an emptied name list; because of the else if, only one list is refilled per call,
    /// with girls checked first.
    /// </summary>
    protected void checkLists()
    {
        if (girlList.Count < 1)
        {
            girlList = new List<string>(girls);
        }
        else if (boyList.Count < 1)
        {
            boyList = new List<string>(boys);
        }
    }

    /// <summary>
    /// Pops the title before calling checkLists, so the list just used is refilled right after it
    /// runs dry.
    /// </summary>
    public void announceGender()
    {
        string type = (gender == Gender.Male) ? popRandom(boyList) : popRandom(girlList);
        UIManager.GetInstance().Notify("You are a " + type + "!");
        audio.play("lightning1");
        checkLists();
    }

	/// <summary>
	/// Steps the field for the current mode by one, wrapping at both ends, then redraws. Pet mode
	/// reloads just the pet, and every other mode goes through drawAvatar.
	/// </summary>
	public void modifySelected(bool increment = true)
	{
        int val = increment ? 1 : -1;
		switch (this.mode)
		{
		case Mode.Gender:
			this.gender = ((this.gender != Gender.Female) ? Gender.Female : Gender.Male);
			break;
		case Mode.Eyes:
			this.currentEye = this.getCircularVal(this.currentEye + val, 0, this.numEye);
			break;
		case Mode.Hair:
                // While a helm other than the last list entry is worn, the first press moves the
                // helm to that last entry instead of changing the hair.
                if (currentHelm < numHelm)
                {
                    currentHelm = numHelm;
                }else
                {
                    this.currentHair = this.getCircularVal(this.currentHair + val, 0, this.numHair);
                }
                break;
		case Mode.Armor:
                shopCheck(numArmor);
                this.currentArmor = this.getCircularVal(this.currentArmor + val, 0, this.numArmor);
			break;
        case Mode.Cape:
                shopCheck(numCape);
                this.currentCape = this.getCircularVal(this.currentCape + val, 0, this.numCape);
                break;
        case Mode.Helm:
                shopCheck(numHelm);
                this.currentHelm = this.getCircularVal(this.currentHelm + val, 0, this.numHelm);
			break;
		case Mode.Skin:
			this.currentSkin = this.getCircularVal(this.currentSkin + val, 0, this.numSkin);
			break;
		case Mode.Weapon:
                shopCheck(numWeapon);
                this.currentWeapon = this.getCircularVal(this.currentWeapon + val, 0, this.numWeapon);
			break;
		case Mode.Pet:
                shopCheck(numPet);
                this.currentPet = this.getCircularVal(this.currentPet + val, 0, this.numPet);
			// Pet mode needs setPData here, since the pet branch below skips drawAvatar.
			this.setPData();
			break;
		}

		if (this.mode == Mode.Pet)
		{
			this.loadPetAvatar();
		}
		else
		{
			this.drawAvatar();
		}
	}

	/// <summary>
	/// Restores the creation defaults and redraws; the eye starts at 1 rather than 0.
	/// </summary>
	public virtual void reset()
	{
		this.currentSkin = 0;
		this.currentEye = 1;
		this.currentEyeColor = 0;
		this.currentHair = 0;
		this.currentHairColor = 0;
		this.currentArmor = 0;
		this.currentWeapon = 0;
		this.currentHelm = 0;
		this.currentCape = 0;
		this.gender = Gender.Male;
		this.drawAvatar();
	}

	/// <summary>
	/// Int Random.Range excludes its top value, so the look values fall in 0 to numX-1 and the gear
	/// values cover every list index.
	/// </summary>
	public virtual void random()
	{
		this.currentSkin = Random.Range(0, this.numSkin);
		this.currentEye = Random.Range(0, this.numEye);
		this.currentEyeColor = Random.Range(0, 9);
		this.currentHair = Random.Range(0, this.numHair);
		this.currentHairColor = Random.Range(0, 9);
		this.currentArmor = Random.Range(0, id_armors.Count);
		this.currentWeapon = Random.Range(0, id_weapons.Count);
		this.currentHelm = Random.Range(0, id_helms.Count);
		this.currentCape = Random.Range(0, id_capes.Count);
		this.currentPet = Random.Range(0, id_pets.Count);
		// Draws from 1 to 199, so 100 of the 199 values give Female.
		this.gender = (Random.Range(1, 200) <= 100) ? Gender.Female : Gender.Male;
        announceGender();
		this.drawAvatar();
		this.loadPetAvatar();
	}

	/// <summary>
	/// Acts only while this frame is the current window and closable.
	/// </summary>
	protected override void DeviceBack()
	{
		if (this == UIManager.GetInstance().CurrentWindow && this.isClosable)
		{
			this.goBack();
		}
	}
	/// <summary>
	/// Stops a second goBack from starting another timer while the first is still pending.
	/// </summary>
	bool isGoingBack = false;
	public void goBack()
	{
		if (!isGoingBack)
		{
			isGoingBack = true;
			this.reset();
			// audioman is set only by startMusic, which edit mode skips, so this branch must stay
			// behind the same check.
			if (!ModeEdit)
			{
				audioman.stop("create-music");
				audioman.play(oldMusic);
			}
			// Destroy runs 0.3 s later in TimerComplete, which removes the handler first so it
			// fires only once.
			FBManager.GetInstance().onTimerComplete += TimerComplete;
			FBManager.GetInstance().StartTimer(0.3f);
		}
	}

	private void TimerComplete()
	{
		FBManager.GetInstance().onTimerComplete -= TimerComplete;
		Debug.Log("Destroying here ++++++++++++++++++++++++++++++");
		this.Destroy();
	}

	public void setMode(Mode m)
	{
		this.mode = m;
		if (m == Mode.Gender)
		{
			this.gender = ((this.gender != Gender.Female) ? Gender.Female : Gender.Male);
            announceGender();
			this.drawAvatar();
		}
	}

	public void drawAvatar()
	{
		this.setPData();
		this.updateSkin(false, false);
	}

	/// <summary>
	/// Called by DataManager after the save: the frame is destroyed first, and in create mode the
	/// parent then receives OnCharacterCreate.
	/// </summary>
	protected void dbCallback(DBResponse response)
	{
		Debug.Log("+++++++++++++++++ Destroying here ++++++++++++++++++++++++++++++");
		this.Destroy();
		if (!ModeEdit)
		{
			this.audioman.stop("create-music");
			this.parent.Handle(new Command(Commands.OnCharacterCreate, this));
		}
	}

	/// <summary>
	/// Finalises the entity's data as a new player: skeleton 1, the chosen weapon, armor and pet as
	/// items, and stats from story 1 shop entries matching those items. It then adds six spells and
	/// 25 lives and creates the player with dbCallback as the callback.
	/// </summary>
	public virtual void saveAndExit()
	{
		DataManager dataMan = DataManager.GetInstance();
		PlayerData player = (PlayerData)this.entity.getEntityData();
		player.SkeletonTypeID = 1;
		player.AddItem(dataMan.GetItem(player.Weapon));
		player.AddItem(dataMan.GetItem(player.Armor));
		player.AddItem(dataMan.GetItem(player.Pet));
		List<int> startItems = new List<int>() { player.Weapon, player.Armor, player.Pet };
		Story storyGuide = GameData.GetStory(1);
		foreach (RewardItem item in storyGuide.shopItems)
		{
			// Entries with no item, no stat reward, or an item outside the three starters add
			// nothing.
			if (item.itemID > 0 && item.statReward != null && startItems.Contains(item.itemID))
			{
				player.AddStats(item.statReward.weapon, item.statReward.magic, item.statReward.pet, item.statReward.potion, item.statReward.hp);
			}
		}
		player.AddSpell(1);
		player.AddSpell(2);
		player.AddSpell(3);
		player.AddSpell(31);
		player.AddSpell(36);
		player.AddSpell(46);
		player.Lives = 25;
		dataMan.CreatePlayer(player, dbCallback);
    }

	public void close()
	{
	}

	/// <summary>
	/// Tears down the UI and avatars and notifies the parent; when Main.isFromCharcterScreen is
	/// set, the flag is cleared instead of sending Enable.
	/// </summary>
	public override void Destroy()
	{
		this.close();
		this.ui.Destroy();
		Main.UICamera.depth = 0f;
		Debug.Log("isFromCharcterScreen Status " + Main.isFromCharcterScreen);
		if (Main.isFromCharcterScreen)
		{
			Main.isFromCharcterScreen = false;
		} else
		{
			this.parent.Handle(new Command(Commands.Enable, this));
		}
		if (this.myAvatar != null)
		{
			this.myAvatar.OnLoadComplete -= this.avatarLoaded;
		}
		// Found by the names given in loadPlayerAvatar and loadPetAvatar.
		GameObject.Destroy(GameObject.Find("CUST_Avatar"));
		GameObject.Destroy(GameObject.Find("CUST_Pet"));
		GameObject.Destroy(ui.uiGo);
		GameObject.Destroy(ui.uiGo1);
		Resources.UnloadUnusedAssets();
		this.OnDestroyed();
	}
}
