/*
 * Reuses the creation screen to edit an existing player. Choices come from the player's inventory,
 * the current look and gear become the starting point, and reset returns to them. ModeEdit is set
 * first in Init so the shared code skips the creation music. Saving sends only the customization
 * fields through DataManager, after which dbCallback destroys the frame and Destroy opens the
 * character frame.
 */
using UnityEngine;
using DBEntities;
using System.Collections.Generic;

#pragma warning disable
public class FrameCharEdit : FrameCharCreate
{
	private PlayerData initData;
	private EntityData saveData;
	private GameObject hiddenPanel;
	private FrameCharacter fc;

	protected delegate int del(int x);

	/// <summary>
	/// Differs from the base Init in that the UI is shown at once, the previous scene is the map,
	/// and no music is started.
	/// </summary>
	public override void Init(string name, ICommandHandler parent, GameObject wrapper)
	{
		ModeEdit = true;
		base.name = name;
		base.parent = parent;
		base.wrapper = wrapper;
		this.ui = new UICharCreate();
		this.ui.Init(wrapper);
		this.ui.sceneCommander = this;
		this.mode = FrameCharCreate.Mode.Skin;
		this.gender = Gender.Male;
        setUpInventories(false);
		Main.MainCamera.orthographicSize = 4f;
		this.prevScene = SceneTypes.Map;
		this.ui.Show(true);
		this.girlList = new List<string>(girls);
		this.boyList = new List<string>(boys);
		this.build();
		this.ui.myAvatar = this.entity.myAvatar;
		this.mainCamera = Camera.main;
		this.audio = AudioMan.GetInstance();
		this.audio.addTrack(new AudioTrack("lightning1", (AudioClip)Resources.Load("Global/Audio/Clips/lightning1"), TrackType.SFX, 0.5f));
	}

	/// <summary>
	/// Copies the saved player's look into initData and the current indexes, then copies its gear
	/// IDs for initStartValues; the avatar is built from the stored PlayerData itself.
	/// </summary>
	protected override void build()
	{
		this.initData = new PlayerData();
		PlayerData pData = DataManager.GetInstance().PlayerData;
		this.gender = ((pData.Gender == "M") ? Gender.Male : Gender.Female);
		this.initData.Gender = pData.Gender;
		currentSkin = this.initData.SkinColor = pData.SkinColor;
		currentEye = this.initData.Eyes = pData.Eyes;
		currentEyeColor = this.initData.EyeColor = pData.EyeColor;
		currentHair = this.initData.Hair = pData.Hair;
		currentHairColor = this.initData.HairColor = pData.HairColor;
		this.initData.SkeletonTypeID = pData.SkeletonTypeID;

		this.initData.Armor = pData.Armor;
		this.initData.Weapon = pData.Weapon;
		this.initData.Back = pData.Back;
		this.initData.Helm = pData.Helm;
		this.initData.Pet = pData.Pet;

		// Must follow the gear copies, since it reads initData's IDs.
		initStartValues();
		loadPlayerAvatar(pData);
        this.ui.ColorSplotches();
    }

	/// <summary>
	/// Turns the saved gear IDs into list indexes. An ID missing from its list (IndexOf gives -1)
	/// falls back to 0, so a helm ID absent from id_helms starts on the first helm.
	/// </summary>
	protected void initStartValues()
	{
		del x = (int i) => {
			return i < 0 ? 0 : i;
		};
		startWeapon = currentWeapon = x(id_weapons.IndexOf(initData.Weapon));
		startArmor = currentArmor = x(id_armors.IndexOf(initData.Armor));
		startPet = currentPet = x(id_pets.IndexOf(initData.Pet));
		startHelm = currentHelm = x(id_helms.IndexOf(initData.Helm));
		startCape = currentCape = x(id_capes.IndexOf(initData.Back));
	}

	/// <summary>
	/// Returns to the values captured by build and initStartValues instead of the creation
	/// defaults.
	/// </summary>
	public override void reset()
	{
		currentSkin = this.initData.SkinColor;
		currentEye = this.initData.Eyes;
		currentEyeColor = this.initData.EyeColor;
		currentHair = this.initData.Hair;
		currentHairColor = this.initData.HairColor;
		currentWeapon = startWeapon;
		currentArmor = startArmor;
		currentPet = startPet;
		currentCape = startCape;
		currentHelm = startHelm;
		this.gender = ((this.initData.Gender == "M") ? Gender.Male : Gender.Female);
		this.drawAvatar();
	}

	/// <summary>
	/// Opens the character frame after the base teardown.
	/// </summary>
	public override void Destroy()
	{
		base.Destroy();
		UIManager.GetInstance().LoadFrameCharacter();
	}

	/// <summary>
	/// Sends the ten look and gear fields; dbCallback then only destroys the frame, since ModeEdit
	/// is set.
	/// </summary>
	public override void saveAndExit()
	{
		PlayerData player = (PlayerData)this.entity.getEntityData();
		DataManager.GetInstance().SaveCustomization(
			player.SkinColor, 
			player.HairColor, 
			player.EyeColor, 
			player.Eyes, 
			player.Hair, 
			player.Helm, 
			player.Weapon, 
			player.Back, 
			player.Armor, 
			player.Pet, 
			new DBRequestCallback(dbCallback));
	}

	/// <summary>
	/// Copies the ten look and gear fields of pData into a new EntityData kept in saveData.
	/// </summary>
	private void setSaveData(PlayerData pData)
	{
		this.saveData = new EntityData();
		this.saveData.SkinColor = pData.SkinColor;
		this.saveData.HairColor = pData.HairColor;
		this.saveData.EyeColor = pData.EyeColor;
		this.saveData.Eyes = pData.Eyes;
		this.saveData.Hair = pData.Hair;
		this.saveData.Helm = pData.Helm;
		this.saveData.Weapon = pData.Weapon;
		this.saveData.Back = pData.Back;
		this.saveData.Armor = pData.Armor;
		this.saveData.Pet = pData.Pet;
	}
}
