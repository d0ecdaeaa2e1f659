/*
 * Shows the player's character sheet: stat multipliers, item, skill and talent counts, a founder
 * title or PVP name, and a live avatar that plays random spell animations. Init hides the gameplay
 * menus and the scene, fills the labels from PlayerData and calls AddPlayer. AddPlayer loads the
 * avatar and collects candidate spells. Once the avatar has loaded, a UITimer fires
 * OnTimerComplete over and over to play a spell. Every exit calls close, which brings the scene
 * back and destroys the frame; only onCloseClick also reshows the menus.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using DBEntities;
using System;

public class FrameCharacter : UIFrame
{
    Text lblWeaponStat;
    Text lblMagicStat;
    Text lblPetStat;
    Text lblPotionStat;

	Text lblItemCount;
	Text lblSkillCount;
	Text lblTalentCount;
    
    Button btnClose;
    Button btnCustomize;

    Button btnItems;
    Button btnSkills;
    Button btnTalents;

    Button btnMax;
    Button btnEnergy;

    DataManager db;
    PlayerData pData;

    Player player;
    UIManager ui;

    GameObject gameMenu;
	GameObject gamePlayMenuButtons;
    GameObject gamePlayPVPButtons;
    GameObject uiRoot;

    bool isAvatarLoaded;
    /// <summary>
    /// Spells the avatar can play on the timer; AddPlayer fills it with every spell that is not a
    /// pet caster.
    /// </summary>
    List<SpellTemplate> randomSpells = new List<SpellTemplate>();

    public FrameCharacter()
    {
        UIFrameType = UIFrame.Type.WINDOW;

        db= DataManager.GetInstance();
        pData = db.PlayerData;

        // The avatar's Player is built from the PlayerData taken in the constructor.
        player = new Player(pData);
        ui = UIManager.GetInstance();
    }

    public override void Init(string name, ICommandHandler parent, GameObject wrapper)
    {
        base.Init(name, parent, wrapper);      

		uiRoot = GameObject.Find("UIRoot");
		gamePlayMenuButtons = uiRoot.transform.Find("PanelGameMenu").gameObject;
		// Hidden while the sheet is open; onCloseClick turns it back on.
		gamePlayMenuButtons.SetActive(false);

        // The PVP map menu is only looked up when the game board is disabled. onCloseClick checks
        // the same flag before showing it again, so it is only used when it has been assigned.
        if (!Main.isGameBoardEnabled)
        {
            gamePlayPVPButtons = uiRoot.transform.Find("PanelMapMenu").gameObject;
            gamePlayPVPButtons.SetActive(false);
        }

		gameMenu = GameObject.Find("UIRoot/PanelGameMenu");
		if (gameMenu != null)
			gameMenu.GetComponent<Canvas>().sortingOrder = 0;

        // The game scene stays hidden until close reactivates it.
        Main.sceneGO.SetActive(false);

        lblWeaponStat = this.wrapper.transform.Find("Center/Info/Stat1/Label").GetComponent<Text>();
        lblMagicStat = this.wrapper.transform.Find("Center/Info/Stat2/Label").GetComponent<Text>();
        lblPetStat = this.wrapper.transform.Find("Center/Info/Stat3/Label").GetComponent<Text>();
        lblPotionStat = this.wrapper.transform.Find("Center/Info/Stat4/Label").GetComponent<Text>();

		lblItemCount = this.wrapper.transform.Find("Center/Items/LabelCount").GetComponent<Text>();
		lblSkillCount = this.wrapper.transform.Find("Center/Skills/LabelCount").GetComponent<Text>();
		lblTalentCount = this.wrapper.transform.Find("Center/Talents/LabelCount").GetComponent<Text>();

        btnClose = this.wrapper.transform.Find("Top/ButtonClose").GetComponent<Button>();
        btnCustomize = this.wrapper.transform.Find("Center/Info/ButtonCustomize").GetComponent<Button>();

        btnItems = this.wrapper.transform.Find("Center/Items/ButtonView").GetComponent<Button>();
        btnSkills = this.wrapper.transform.Find("Center/Skills/ButtonView").GetComponent<Button>();
        btnTalents = this.wrapper.transform.Find("Center/Talents/ButtonView").GetComponent<Button>();

        btnMax = this.wrapper.transform.Find("Top/ButtonMax").GetComponent<Button>();
        btnEnergy = this.wrapper.transform.Find("Top/ButtonEnergy").GetComponent<Button>();

        btnClose.onClick.AddListener(() => { this.onCloseClick(btnClose.gameObject); });
        btnCustomize.onClick.AddListener(() => { this.onCustomizeClick(btnCustomize.gameObject); });

        btnItems.onClick.AddListener(() => { this.onItemsClick(btnItems.gameObject); });
        btnSkills.onClick.AddListener(() => { this.onSkillsClick(btnSkills.gameObject); });
        btnTalents.onClick.AddListener(() => { this.onTalentsClick(btnTalents.gameObject); });

        btnMax.onClick.AddListener(() => { this.onMaxClick(btnMax.gameObject); });

        btnEnergy.onClick.AddListener(() => { this.onEnergyClick(btnEnergy.gameObject); }); 


        // Either purchase shows the founder sprite and hides the plain title label; without them
        // the sprite is hidden instead.
        if (DataManager.GetInstance().IsProductPurchased("GOLDBOOSTSKELETONKEY") || DataManager.GetInstance().IsProductPurchased("FOUNDER"))
        {
            this.wrapper.transform.Find("Top/Title/LabelTitle").gameObject.active = false;
        }
        else
        {
            this.wrapper.transform.Find("Top/Title/Sprite (Founder)").gameObject.active = false;
        }

        if (pData.PVPEnabled)
            this.wrapper.transform.Find("Top/Title/LabelPVPName").GetComponent<Text>().text = PVPNames.GetName(pData.Name1, pData.Name2, pData.Name3);
        else
            this.wrapper.transform.Find("Top/Title/LabelPVPName").gameObject.active = false;

        this.wrapper.transform.Find("Center/Info/LabelUserID").GetComponent<Text>().text = "UserID: " + pData.ID;

        lblWeaponStat.text = "x "+pData.StatWeapon.ToString();
        lblMagicStat.text = "x "+pData.StatMagic.ToString();
        lblPetStat.text = "x "+pData.StatPet.ToString();
        lblPotionStat.text = "x " + pData.StatPotion.ToString();

		// Items are shown against a cap of 300: 120 shows "120/300", and 300 or more shows the
		// count with "!", e.g. "300!".
		if (pData.ItemCount >= 300)
        {
			lblItemCount.text = pData.ItemCount + "!";
		} 
		else
		{
			lblItemCount.text = pData.ItemCount + "/300";
		}

		// The skill total is the number of all player spells, not a fixed value.
		lblSkillCount.text = pData.SpellCount + "/" + SpellTemplates.GetAllPlayerSpells().Count;
		lblTalentCount.text = pData.TalentCount + "/24";

        AddPlayer();
    }

    void AddPlayer()
    {
        // Stays false until OnAvatarLoadComplete, so onCustomizeClick does nothing while the
        // avatar is loading.
        isAvatarLoaded = false;

        player.LoadAvatar();

        CustomizableAvatar avt = player.myAvatar;
        avt.transform.SetParent(wrapper.transform.Find("Center/Avatar"));
        // The avatar starts far left at x -1450; OnAvatarLoadComplete tweens it to x -425 over 0.1
        // seconds.
        avt.transform.localPosition = new Vector3(-1450, -145, -2);
        avt.transform.localScale = new Vector3(1.75f, 1.75f, 1);
        avt.gameObject.layer = LayerMask.NameToLayer("CustomUI");

        avt.OnLoadComplete += OnAvatarLoadComplete;

        List<SpellTemplate> spells = SpellTemplates.GetAllSpells();
        foreach (SpellTemplate spell in spells)
        {
            if (!spell.isPetCaster)
                randomSpells.Add(spell);
        }
    }

    void OnAvatarLoadComplete(Avatar avt)
    {
        UITimer timer = wrapper.AddComponent<UITimer>();
        timer.OnTimerComplete += OnTimerComplete;
        // The first random spell plays one second after the avatar loads.
        timer.Start(1);

		TweenPosition.Begin(avt.gameObject, 0.1f, new Vector3(-425, -145, -2));
        isAvatarLoaded = true;
    }

    void OnTimerComplete(UITimer timer)
    {
        // With int arguments Range excludes the upper bound, so any index from 0 to Count-1 can be
        // picked.
        SpellTemplate spell = randomSpells[UnityEngine.Random.Range(0, randomSpells.Count)];
        EntityAnimation anim = EntityAnimations.Get(spell.anims[0]);

        CustomizableAvatar avt = player.myAvatar;
        // Plays the spell's first animation once (loop false), then calls PlayIdle.
        avt.skeleton.state.SetAnimation(anim.label, false);
        avt.PlayIdle();

        // An effect is spawned only for spells that have a master FX path and are not impact-only.
        // It goes on the same CustomUI layer as the avatar, at local position (505, -150).
        if (spell.masterSpellFX.Length > 0 && !spell.isFXImpactOnly)
        {
            GameObject go = (GameObject)GameObject.Instantiate(Resources.Load(spell.masterSpellFX));
            go.transform.SetParent(wrapper.transform);
            Utilities.SetLayerRecursively(go, LayerMask.NameToLayer("CustomUI"));
            go.transform.localPosition = new Vector3(505, -150, 0);
            go.transform.localScale = new Vector3(1, 1, 1);

            SpellFXBase fx = go.GetComponent<SpellFXBase>();
            fx.Layer = LayerMask.NameToLayer("CustomUI");
            fx.Init(avt.entity, avt, null, null, true, anim, 1.0f, GemTypes.Undefined);
        }

        // Restarting the same timer repeats a random spell every 5 seconds for as long as the
        // frame lives.
        timer.Start(5);        
   }

    public void onCloseClick(GameObject go)
    {
        gamePlayMenuButtons.SetActive(true);
        if(!Main.isGameBoardEnabled)
            gamePlayPVPButtons.SetActive(true);

        close();
    }

    public void onCustomizeClick(GameObject go)
    {
        if(isAvatarLoaded)
        {
            close();
            Main.isFromCharcterScreen = true;
			ui.LoadFrameCustomize();
        }
    }

    public void onItemsClick(GameObject go)
    {
        close();
        
        // Reopens the shop for the story recorded in Session.LastShopStoryID.
        ui.LoadShop(Session.GetInstance().LastShopStoryID);
    }

    public void onSkillsClick(GameObject go)
    {
        ui.LoadFrameSkillSelection();
    }

    public void onMaxClick(GameObject go)
    {
        List<Quest> quests = GameData.GetAllQuests();

        for (int i = 0; i < quests.Count; i++)
        {
            Quest quest = quests[i];
            // Saves every quest with a value of DropCount + 1 cast to byte; for example, DropCount
            // 3 saves 4, and 255 wraps to 0. onMinClick saves 0 in the same slot.
            db.SaveQuest(0, quest.ProgressIndex, (byte)(quest.DropCount + 1), quest.DropCount, null);
        }
    }

    void onEnergyClick(GameObject go)
    {
        db.RefillLives();
        Debug.Log(db.PlayerData.Lives);
    }

    public void onMinClick(GameObject go)
    {
		List<Quest> quests = GameData.GetAllQuests();
		
		for (int i = 0; i < quests.Count; i++)
		{
			Quest quest = quests[i];
			db.SaveQuest(0, quest.ProgressIndex, (byte)0, quest.DropCount, null);
		}
    }

    public void onTalentsClick(GameObject go)
    {
        close();
        ui.LoadFrameTalentSelection();
    }

    /// <summary>
    /// Brings the scene back, resets the UI camera depth to 0 and destroys the frame; it does not
    /// reshow the menus, which only onCloseClick does.
    /// </summary>
    public void close()
    {
        Main.sceneGO.SetActive(true);
        Main.UICamera.depth = 0;
        Destroy();
    }
}
