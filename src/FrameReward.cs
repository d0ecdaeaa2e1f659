/*
 * Runs the quest-completion reward screen. Init hides the gameplay menus and the world scene,
 * reads the current map location's quest from the session, and shows either an NPC dialogue panel
 * (when the quest has completion text) or a rattling chest. Continuing past the NPC panel leads to
 * the chest, and clicking the chest calls ShowReward, which fills in the stat, gold and item,
 * talent or spell labels. ShowReward then calls SaveRewardDB, which writes the reward through
 * DataManager and clears the session's quest, battle and map location. The continue or shop button
 * then calls close, which restores the hidden UI, tears the frame down and either starts a
 * quest-finish cutscene or reports the game end to the parent.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using DBEntities;

public class FrameReward : UIFrame {
  /// <summary>
  /// Screen widths that the click handlers in ShowNPC and ShowChest compare against Screen.width
  /// before moving the quad, sprite and chest objects.
  /// </summary>
  private int minWidth = 768;
	private int maxWidth = 1536;
  private DataManager db;
  private Session session;
  /// <summary>
  /// Copied from the session in Init and kept here, because SaveRewardDB later sets
  /// session.currentMapLocation to null while ShowReward, onShopClick and close still read the
  /// quest.
  /// </summary>
  private Quest quest;
  private GameObject detailsGO;
  private GameObject detailsGOStatsValue;
  private GameObject itemHolderGO;
  private SkeletonAnimation chestSkeleton;
  private Material mat;
  private Text lblName;
  private Text lblWeaponStat;
  private Text lblMagicStat;
  private Text lblPetStat;
  private Text lblPotionStat;
  private Text lblGold;
  private Text lblRankName;
  private Text lblClick;
  private Text lblQuest;
  private Text lblTitle;
  private Image sprGold;
  private Button btnContinue;
  private Button btnContinue1;
  private Button btnShop;
  private SpellTemplate spell;
  private CustomizableAvatar npcAvatar;
  private CustomizableAvatar myAvatar;
  private Avatar petAvatar;
  private GameObject goNPCWrapper;
  /// <summary>
  /// Set only by ShowReward. close checks it, so a quest-finish cutscene can start only after the
  /// reward was actually shown and saved.
  /// </summary>
  private bool newlyTurnedIn = false;
  private GameObject sceneGO;
  private GameObject uiRoot;
  private GameObject gamePlayMenuButtons;
  private GameObject gamePlayPVPButtons;

  private UIManager ui;
  /// <summary>
  /// A separate instance of the PanelReward1 prefab holding the four stat labels. It is parented to
  /// the UI root rather than the frame wrapper, so close destroys it explicitly.
  /// </summary>
  private GameObject statDetailsCanvas;

  /// <summary>
  /// Caches the UI, data and session singletons that every later step uses.
  /// </summary>
  public FrameReward() {
    this.ui = UIManager.GetInstance();
    this.db = DataManager.GetInstance();
    this.session = Session.GetInstance();
  }

  /// <summary>
  /// Order matters here: the menu panels and scene are hidden and every label is looked up before
  /// the quest is read, because ShowNPC and ShowChest use those cached references immediately.
  /// </summary>
  public override void Init(string name, ICommandHandler parent, GameObject wrapper) {
    base.Init(name, parent, wrapper);
    this.sceneGO = GameObject.Find("scene");
    this.gamePlayMenuButtons = GameObject.Find("UIRoot/PanelGameMenu");
    this.gamePlayPVPButtons = GameObject.Find("UIRoot/PanelMapMenu");
    // The menu panels are hidden only when the main game menu is active. close reverses this only
    // when that menu is inactive, so a screen opened with the menu already hidden leaves it hidden
    // on exit.
    if (this.gamePlayMenuButtons != null)
    {
      if (this.gamePlayMenuButtons.activeInHierarchy.Equals(true))
      {
        this.gamePlayMenuButtons.SetActive(false);
        this.gamePlayPVPButtons.SetActive(false);
      }
    }
    this.sceneGO.SetActive(false);

    this.statDetailsCanvas = (GameObject)GameObject.Instantiate(Resources.Load("UI/UnityUIPrefabs/PanelReward1"));
    this.statDetailsCanvas.transform.SetParent(ui.CurrentScene.uiRoot.transform);
    
    this.detailsGO = this.wrapper.transform.Find("Anchor/Details").gameObject;
    this.detailsGOStatsValue = this.statDetailsCanvas.transform.Find("Stats").gameObject;
    this.chestSkeleton = this.wrapper.transform.Find("Anchor/SpineChest").GetComponent<SkeletonAnimation>();
    this.itemHolderGO = this.wrapper.transform.Find("Anchor/Details/Item").gameObject;
    this.lblName = this.wrapper.transform.Find("Anchor/Details/LabelItemName").GetComponent<Text>();
    this.btnContinue = this.wrapper.transform.Find("Anchor/Details/ButtonContinue").GetComponent<Button>();
    this.btnShop = this.wrapper.transform.Find("Anchor/Details/ButtonShop").GetComponent<Button>();
    this.btnShop.gameObject.SetActive(false);
    this.lblWeaponStat = this.statDetailsCanvas.transform.Find("Stats/Stat1/Label").GetComponent<Text>();
    this.lblMagicStat = this.statDetailsCanvas.transform.Find("Stats/Stat2/Label").GetComponent<Text>();
    this.lblPetStat = this.statDetailsCanvas.transform.Find("Stats/Stat3/Label").GetComponent<Text>();
    this.lblPotionStat = this.statDetailsCanvas.transform.Find("Stats/Stat4/Label").GetComponent<Text>();
    this.lblGold = this.wrapper.transform.Find("Anchor/Details/Gold/LabelGold").GetComponent<Text>();
    this.sprGold = this.wrapper.transform.Find("Anchor/Details/Gold/Sprite (GoldCoin)").GetComponent<Image>();
    this.lblClick = this.wrapper.transform.Find("Anchor/LabelClick").GetComponent<Text>();
    this.lblQuest = this.wrapper.transform.Find("Anchor/LabelQuest").GetComponent<Text>();
    this.lblTitle = this.wrapper.transform.Find("Anchor/LabelTitle").GetComponent<Text>();

    AudioMan.GetInstance().addTrack(new AudioTrack("reward", (AudioClip)Resources.Load("Global/Audio/Clips/stinger-reward"), TrackType.SFX, 0.8f));
    AudioMan.GetInstance().addTrack(new AudioTrack("victory", (AudioClip)Resources.Load("Global/Audio/Clips/stinger-victory"), TrackType.SFX, 0.8f));

    // The quest comes from the session's current map location, which must be set before this frame
    // opens. Its name fills the quest label in quotes, and ShowReward later reuses this same label
    // for the new level.
    this.quest = this.session.currentMapLocation.quest;
    this.lblQuest.text = "\"" + this.quest.name + "\"";

    AudioMan.GetInstance().play("reward", 0f);

    // A null or empty textComplete skips the NPC dialogue and goes straight to the chest.
    if (this.quest.textComplete == null || this.quest.textComplete == string.Empty) {
      ShowChest();
    }
    else {
      ShowNPC();
    }
  }

  public void ShowNPC() {
    this.detailsGO.SetActive(false);
    this.detailsGOStatsValue.SetActive(false);
    this.chestSkeleton.gameObject.SetActive(false);
    this.lblClick.gameObject.SetActive(false);

    // The NPC record is fetched by the quest's EndNPCID, and its name is overwritten when the
    // quest supplies its own EndNPCName.
    NPCData npcData = this.db.GetNPCData(this.quest.EndNPCID);
    if (!string.IsNullOrEmpty(this.quest.EndNPCName)) {
      npcData.name = this.quest.EndNPCName;
    }
    // Convert "["->"<color=#" and "]"->"FF>" and "<color=#-FF>"->"</color>"
    string text = this.quest.textComplete.Replace("[", "<color=#");
    // Worked example: "[FF0000]Hi[-]" becomes "<color=#FF0000]Hi<color=#-]" after the first
    // replace, then "<color=#FF0000FF>Hi<color=#-FF>", and finally "<color=#FF0000FF>Hi</color>".
    string text2 = text.Replace("]", "FF>");
    string text3 = text2.Replace("<color=#-FF>", "</color>");
    this.wrapper.transform.Find("Anchor/Quest/LabelTitle").GetComponent<Text>().text = this.quest.name;
    // Quest ID 9 replaces the converted completion text with a fixed message.
    if (this.quest.ID == 9) {
        this.wrapper.transform.Find("Anchor/Quest/LabelDesc").GetComponent<Text>().text = "<color=#336600FF>Ancient mystery SOLVED! The Fox says,</color> Hatee-hatee hatee ho! Hatee hatee hatee... OWWWWW!!!! That really hurts!";
    } else {
        this.wrapper.transform.Find("Anchor/Quest/LabelDesc").GetComponent<Text>().text = text3;
    }
    this.wrapper.transform.Find("Anchor/Quest/NPC/LabelNPCName").GetComponent<Text>().text = npcData.name;
    // The continue handler pushes the quad, sprite and chest to z -4, -5 and -6 so they stack in
    // that order. When an NPC avatar exists, it unhooks the load callback, destroys the avatar and
    // the Quest panel, and then switches to the chest.
    UIEventListener.Get(this.wrapper.transform.Find("Anchor/Quest/ButtonContinue").gameObject).onClick += delegate (GameObject go)
      {
				if (Screen.width == maxWidth || Screen.width == minWidth)
				{
					GameObject go1 = GameObject.Find("UIRoot/PanelReward/Quad");
					go1.transform.localPosition = new Vector3(0f, 0.0f, -4f);
					GameObject go2 = GameObject.Find("UIRoot/PanelReward/Sprite");
					go2.transform.localPosition = new Vector3(0f, 0.0f, -5f);
          GameObject goChest = GameObject.Find("UIRoot/PanelReward/Anchor/SpineChest");
					goChest.transform.localPosition = new Vector3(0f, 0.0f, -6f);
				}
				else
				{
					GameObject go1 = GameObject.Find("UIRoot/PanelReward/Quad");
					go1.transform.localPosition = new Vector3(0f, 0.0f, -4f);
					GameObject go2 = GameObject.Find("UIRoot/PanelReward/Sprite");
					go2.transform.localPosition = new Vector3(0f, 0.0f, -5f);
          GameObject goChest = GameObject.Find("UIRoot/PanelReward/Anchor/SpineChest");
					goChest.transform.localPosition = new Vector3(0f, 0.0f, -6f);
				}
                if ((this.npcAvatar != null)) {
                    this.npcAvatar.OnLoadComplete -= new CustomizableAvatar.onEvent(this.OnNPCLoadComplete);
                    this.npcAvatar.Destroy();
                    GameObject.Destroy(this.wrapper.transform.Find("Anchor/Quest").gameObject);
                    Resources.UnloadUnusedAssets(); // added 10/12/2015 to reduce memory footprint
                }
                this.ShowChest();
            };
        // Loading starts after the handler is attached. Placement of the avatar waits for
        // OnNPCLoadComplete.
        this.LoadNPC(npcData);
    }

    /// <summary>
    /// Hides the details, stats and Quest panel, shows the chest looping its "Rattle" animation
    /// with the click prompt, and waits for a click on the chest.
    /// </summary>
    public void ShowChest() {
        this.detailsGO.SetActive(false);
        this.detailsGOStatsValue.SetActive(false);
        this.wrapper.transform.Find("Anchor/Quest").gameObject.SetActive(false);
        this.chestSkeleton.gameObject.SetActive(true);
        this.lblClick.gameObject.SetActive(true);
		this.chestSkeleton.state.SetAnimation("Rattle", true);
        UIEventListener.Get(this.chestSkeleton.gameObject).onClick += delegate (GameObject go)
        {
            if (Screen.width == maxWidth || Screen.width == minWidth)
            {
              GameObject goChest = GameObject.Find("UIRoot/PanelReward/Anchor/SpineChest");
              goChest.transform.localPosition = new Vector3(0f, 0.0f, -5f);
            }
            else
            {
              GameObject goChest = GameObject.Find("UIRoot/PanelReward/Anchor/SpineChest");
              goChest.transform.localPosition = new Vector3(0f, 0.0f, -5f);
            }
            // Disabling the chest's collider also stops a second click from running ShowReward
            // again, which would save the reward twice.
            go.GetComponent<Collider>().enabled = false; // rendering sawtooth when within scrollview
            this.ShowReward();
        };
    }

    /// <summary>
    /// Swaps the chest to a one-shot "Open" animation, shows the details and stats, saves the
    /// reward, and only then attaches the continue handler.
    /// </summary>
    public void ShowReward() {
        Debug.Log("ShowReward()");
        this.lblClick.gameObject.SetActive(false);
        this.detailsGO.SetActive(true);
        this.detailsGOStatsValue.SetActive(true);
        this.chestSkeleton.state.SetAnimation("Open", false);
        this.newlyTurnedIn = true;
        this.lblTitle.text = "LEVEL UP!";
        // Shows the level after this reward by adding one to the stored level, so a player at
        // level 4 sees "Level 5".
        this.lblQuest.text = "Level " + (((EntityData)this.db.PlayerData).Level + 1);
        this.lblWeaponStat.text = "+ " + this.quest.rewardStats.weapon;
        this.lblMagicStat.text = "+ " + this.quest.rewardStats.magic;
        this.lblPetStat.text = "+ " + this.quest.rewardStats.pet;
        this.lblPotionStat.text = "+ " + this.quest.rewardStats.potion;
        // A null reward list or a first entry of type Gold means a gold doubler. Otherwise only
        // the first reward entry is displayed, and the shop button appears only for an Item
        // reward.
        if(this.quest.rewardItems == null ||this.quest.rewardItems[0].type == RewardItemType.Gold) { // doubler reward
            this.lblName.text = "Double Gold";
        }
        else {
            RewardItem reward = this.quest.rewardItems[0];
            if (reward.type == RewardItemType.Item) {
                this.AddItem(reward.itemID);
                btnShop.gameObject.SetActive(true);
                btnShop.onClick.AddListener(() => onShopClick(btnShop.gameObject));
            }
            else if (reward.type == RewardItemType.Talent) {
                this.AddTalent(reward.talentID);
            }
            else if (reward.type == RewardItemType.SpellTemplate) {
                this.AddSkill(reward.spellTemplateID);
            }
        }

        // Called before the continue listener is attached, so the reward is written before the
        // player can leave the screen.
        this.SaveRewardDB(this.quest);        
        AudioMan.GetInstance().play("victory", 0f);
        this.btnContinue.onClick.AddListener(() => onContinueClick(btnContinue.gameObject));

    }

    /// <summary>
    /// Asks the parent to refresh the map before close tears the frame down.
    /// </summary>
    public void onContinueClick(GameObject go) {
        this.parent.Handle(new Command(Commands.RefreshMap, this));
        this.close();
    }
    /// <summary>
    /// On the map scene the shop for the quest's story opens immediately. In any other scene the
    /// story ID is stored in session.ShopID, and close runs in both cases.
    /// </summary>
    public void onShopClick(GameObject go) {
        if(UIManager.GetInstance().CurrentScene is SceneMap) {
            this.parent.Handle(new Command(Commands.RefreshMap, this));
            UIManager.GetInstance().LoadShop(quest.storyID);
        }
        else {
            this.session.ShopID = quest.storyID;
        }
        
        this.close();
    }

    /// <summary>
    /// Gold is computed from the first battle's required level, so it must run before
    /// currentMapLocation is cleared at the end of this method. Worked example: if GetGoldXPByLevel
    /// returns 50, base is 200; modRewardGold 1.5 makes 300; upgrade 17 or 18 makes 600; a gold
    /// doubler reward makes 1200.
    /// </summary>
    private void SaveRewardDB(Quest quest) {
        int num = GameData.GetGoldXPByLevel(session.currentMapLocation.quest.battles[0].requiredLevel) * 4;
        // The multiplier applies only above 1, so values of 1 or less leave the base amount
        // unchanged. The result is rounded to the nearest integer.
        if (quest.modRewardGold>1f){
            num = Mathf.RoundToInt(num * quest.modRewardGold);//Gold override in CS
        }
        if(this.db.PlayerData.HasUpgrade(18) || this.db.PlayerData.HasUpgrade(17)) {
            num = (int)(num * 2f);
        }
        // The quest's five stat rewards, hp included, are copied into a fresh StatReward that
        // AddStats sends in one request.
        StatReward statReward = new StatReward();
        statReward.weapon += quest.rewardStats.weapon;
        statReward.magic += quest.rewardStats.magic;
        statReward.pet += quest.rewardStats.pet;
        statReward.potion += quest.rewardStats.potion;
        statReward.hp += quest.rewardStats.hp;

        // Uses the same rule as ShowReward, so the displayed reward type and the saved one agree.
        // Gold doubles here, and the other reward types go to their matching DataManager call.
        if(quest.rewardItems == null || quest.rewardItems[0].type == RewardItemType.Gold) {
            num *= 2; // doubler reward
        }
        else {

            RewardItem reward = quest.rewardItems[0];
            if (reward.type == RewardItemType.Item) {
                this.db.AddItem(reward.itemID, new DBRequestCallback(this.dbcallback));
            }
            else if (reward.type == RewardItemType.Talent) {
                this.db.AddTalent(reward.talentID, new DBRequestCallback(this.dbcallback));
            }
            else if (reward.type == RewardItemType.SpellTemplate) {
                this.db.AddSpell(reward.spellTemplateID, new DBRequestCallback(this.dbcallback));
            }
        }
        this.lblGold.text = "+" + num + " Gold";
        // Worked example: if the gold group's bounds have extents.x 120.4, the coin is placed at x
        // -120 and the label 150 units to its right, at x 30.
        Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(this.lblGold.transform.parent);
        this.sprGold.transform.localPosition = new Vector3(Mathf.Round(-bounds.extents.x), 0f, 0f);
        this.lblGold.transform.localPosition = new Vector3(this.sprGold.transform.localPosition.x + 150f, 0f, 0f);
        this.db.AddStats(statReward, new DBRequestCallback(this.dbcallback));
        // The new drop count is DropCount + 1 cast to byte, so a count of 255 would wrap to 0. The
        // old count is passed alongside it.
        this.db.SaveQuest(num, this.quest.ProgressIndex, (byte)(this.quest.DropCount + 1), this.quest.DropCount, new DBRequestCallback(this.dbcallback));
        // Clearing these marks the quest as finished in the session. The frame keeps its own quest
        // field for later steps.
        this.session.currentQuest = null;
        this.session.currentBattle = null;
        this.session.currentMapLocation = null;
    }

    /// <summary>
    /// Each slot picks its display prefab, offset and scale. Armor and pet prefabs use small
    /// factors, for example 94 × 0.01 = 0.94, while the generic ItemDisplay quad is scaled in
    /// hundreds with a z scale of 0.
    /// </summary>
    private void AddItem(int itemID) {
        Item item = this.db.GetItem(itemID);
        this.lblName.text = item.Name;
        GameObject go;
        switch (item.Slot) {
            case EquipSlots.Armor: {
                    go = (GameObject)GameObject.Instantiate(Resources.Load("UI/Prefabs/ItemDisplay-Armor"));
                    go.transform.SetParent(this.itemHolderGO.transform);
                    go.transform.localPosition = new Vector3(140f, -30f, -5f);
                    go.transform.localScale = new Vector3(94f*0.01f, 94f*0.01f, 1f);
                    break;
                }
            case EquipSlots.Pet: {
                    go = (GameObject)GameObject.Instantiate(Resources.Load("UI/Prefabs/ItemDisplay-Pet"));
                    go.transform.SetParent(this.itemHolderGO.transform);
                    go.transform.localPosition = new Vector3(120f, 30f, -5f);
                    go.transform.localScale = new Vector3(134f * 0.01f, 134f * 0.01f, 1f);
                    break;
                }
            case EquipSlots.Weapon: {
                    go = (GameObject)GameObject.Instantiate(Resources.Load("UI/Prefabs/ItemDisplay"));
                    go.transform.SetParent(this.itemHolderGO.transform);
                    go.transform.localPosition = new Vector3(64f, -5f, -5f);
                    go.transform.localScale = new Vector3(128f, 256f, 0f);
                    break;
                }
            case EquipSlots.Head: {
                    go = (GameObject)GameObject.Instantiate(Resources.Load("UI/Prefabs/ItemDisplay"));
                    go.transform.SetParent(this.itemHolderGO.transform);
                    go.transform.localPosition = new Vector3(-45f, 0f, -5f);
                    go.transform.localScale = new Vector3(256f, 256f, 0f);
                    break;
                }
            default: {
                    go = (GameObject)GameObject.Instantiate(Resources.Load("UI/Prefabs/ItemDisplay"));
                    go.transform.SetParent(this.itemHolderGO.transform);
                    go.transform.localPosition = new Vector3(0f, 0f, -5f);
                    go.transform.localScale = new Vector3(256f, 256f, 0f);
                    break;
                }
        }
        go.name = "ItemDisplay";
        go.layer = 8;
        
        // A fresh material instance is made per item, so setting its texture later does not change
        // the shared material asset.
        this.mat = (Material)GameObject.Instantiate(Resources.Load("UI/Materials/Item"));
        go.GetComponent< MeshRenderer >().material=this.mat;
        
        // The texture is applied at once when the asset is already available. Otherwise this frame
        // is registered to be notified, and Notify applies it on "status_loaded".
        AssetResponse itemSA = Assets.GetInstance().GetStreamingAsset(AssetPath.GetItemTexture(item, "M"), new System.Collections.Generic.List<INotify>() { this });
        if (itemSA != null) {
            this.setTexture(itemSA);
        }
    }

    /// <summary>
    /// An unknown talent ID is shown in the label as "TalentID:&lt;id&gt; undefined" instead of
    /// throwing.
    /// </summary>
    private void AddTalent(int id) {
        TalentTemplate talentTemplate = TalentTemplates.Get(id);
        if (talentTemplate == null) {
            this.lblName.text = "TalentID:" + id + " undefined";
            return;
        }
        this.lblName.text = "New Power! " + talentTemplate.name + "!";
    }

    /// <summary>
    /// Builds the player and pet avatars under the details panel before looking up the spell, so
    /// both still appear when the spell ID is unknown.
    /// </summary>
    private void AddSkill(int id) {
        Player player = new Player(this.db.PlayerData);
        player.LoadAvatar();
        this.myAvatar = player.myAvatar;
        this.myAvatar.transform.SetParent(this.detailsGO.transform);
        this.myAvatar.transform.localPosition = new Vector3(-300f, -266f, -25f);
        this.myAvatar.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
        this.myAvatar.gameObject.layer = LayerMask.NameToLayer("CustomUI");
        player.LoadPetAvatar();
        this.petAvatar = player.petAvatar;
        this.petAvatar.transform.SetParent(this.detailsGO.transform);
        this.petAvatar.transform.localPosition = new Vector3(-480f, -340f, -25f);
        this.petAvatar.transform.localScale = new Vector3(2.5f, 2.5f, 2.5f);
        this.petAvatar.gameObject.layer = LayerMask.NameToLayer("CustomUI");
        this.spell = SpellTemplates.Get(id);
        if (this.spell == null) {
            this.lblName.text = "SkillID:" + id + " undefined";
            return;
        }
        this.lblName.text = "Learned " + this.spell.name;
        // A spell the player already has gets " Upgrade" appended to the label.
        if (this.db.PlayerData.HasSpell(id)) {
            this.lblName.text += " Upgrade";
        }
        // Whichever avatar casts the spell, player or pet per isPetCaster, triggers OnAvatarLoaded
        // once it has loaded.
        Avatar customizableAvatar = (!this.spell.isPetCaster) ? this.myAvatar : this.petAvatar;
        customizableAvatar.OnLoadComplete += new CustomizableAvatar.onEvent(this.OnAvatarLoaded);
    }

    /// <summary>
    /// Adds a timer to the wrapper and starts it at 1000 × 0.001 = 1 second before the first cast
    /// animation.
    /// </summary>
    private void OnAvatarLoaded(Avatar avt) {
        UITimer uiTimer = this.wrapper.AddComponent<UITimer>();
        uiTimer.OnTimerComplete += new UITimer.onCompleteDelegate(this.OnTimerComplete);
        uiTimer.Start(1000f * 0.001f);
    }

    /// <summary>
    /// Plays the spell's first animation on the casting avatar and queues idle after it. Spell
    /// effects are spawned only when masterSpellFX is non-empty and the spell is not impact-only.
    /// </summary>
    private void OnTimerComplete(UITimer timer) {
        EntityAnimation animation = EntityAnimations.Get(this.spell.anims[0]);
        Avatar customizableAvatar = (!this.spell.isPetCaster) ? this.myAvatar : this.petAvatar;
        customizableAvatar.skeleton.state.SetAnimation(animation.label, false);
        customizableAvatar.PlayIdle();
        if (this.spell.masterSpellFX.Length > 0 && !this.spell.isFXImpactOnly) {
            // A failure while loading or initialising the effect prefab is logged with the effect
            // path, and the cast animation still plays.
            try {
                GameObject gameObject = (GameObject)GameObject.Instantiate(Resources.Load(this.spell.masterSpellFX));
                gameObject.transform.SetParent(this.wrapper.transform);
                Utilities.SetLayerRecursively(gameObject, LayerMask.NameToLayer("CustomUI"));
                gameObject.transform.localPosition = new Vector3(600f, -264f, -5f);
                gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
                SpellFXBase component = gameObject.GetComponent<SpellFXBase>();
                component.Layer = LayerMask.NameToLayer("CustomUI");
                component.Init(customizableAvatar.entity, customizableAvatar, null, null, true, animation, 1f, GemTypes.Undefined);
            }
            catch (System.Exception) {
                Debug.Log("Missing spell fx:" + this.spell.masterSpellFX);
            }
        }
        // The timer restarts with 3 while this method stays subscribed to its completion event.
        timer.Start(3f);
    }

    /// <summary>
    /// Only "status_loaded" events are handled, and their body is expected to be the AssetResponse
    /// for the item texture requested in AddItem.
    /// </summary>
    public override void Notify(EventGeneric e) {
        string type = e.type;
        if (type == "status_loaded") {
            AssetResponse ar = (AssetResponse)e.body;
            this.setTexture(ar);
        }
    }

    /// <summary>
    /// Writes to the material made in AddItem, which is the only place that requests a texture for
    /// this frame.
    /// </summary>
    private void setTexture(AssetResponse ar) {
        this.mat.mainTexture = ar.tex2D;
    }
    private void dbcallback(DBResponse response) {
    }

    /// <summary>
    /// Restores the menus and scene, destroys the stats canvas and the frame, and then picks the
    /// next step. The first cutscene whose playState is FINISH_QUEST loads with a return to the
    /// map. Otherwise the parent receives GameEndPress.
    /// </summary>
    public void close() {

        if (this.gamePlayMenuButtons != null)
        {
          if (this.gamePlayMenuButtons.activeInHierarchy.Equals(false))
          {
            this.gamePlayMenuButtons.SetActive(true);
            this.gamePlayPVPButtons.SetActive(true);
          }
        }
        this.sceneGO.SetActive(true);
        GameObject.Destroy(this.statDetailsCanvas);

        this.Destroy();
        if (this.newlyTurnedIn && this.quest.cutscenes != null) {
            CutScene nextCutSceneToPlay = this.quest.cutscenes.Where(p => p.playState == (int)CutScenePlayState.FINISH_QUEST).FirstOrDefault();
            if (nextCutSceneToPlay != null) {
                this.session.CutScene = nextCutSceneToPlay;
                this.session.CutSceneReturnState = SceneTypes.Map;
                this.session.currentMapLocation = null;
                this.parent.Handle(new Command(Commands.LoadScene, this, SceneTypes.CutScene));
                return;
            }
        }
        this.parent.Handle(new Command(Commands.GameEndPress, this));
    }

    /// <summary>
    /// The NPC avatar is parented under the Quest panel's NPC object and placed only once its load
    /// completes.
    /// </summary>
    private void LoadNPC(NPCData npcData) {
        this.goNPCWrapper = this.wrapper.transform.Find("Anchor/Quest/NPC").gameObject;
        NPC npc = new NPC(npcData);
        npc.LoadAvatar();
        this.npcAvatar = npc.myAvatar;
        this.npcAvatar.transform.SetParent(this.goNPCWrapper.transform);
        this.npcAvatar.gameObject.layer = LayerMask.NameToLayer("CustomUI");
        this.npcAvatar.OnLoadComplete += new CustomizableAvatar.onEvent(this.OnNPCLoadComplete);
    }

    /// <summary>
    /// Placement depends on the avatar's skeleton type. Types 1 and 10 also pick an idle animation
    /// by whether the NPC holds a weapon. Type 3 and any unlisted type keep their loaded transform.
    /// </summary>
    private void OnNPCLoadComplete(Avatar avt) {
        GameObject go = GameObject.Find("UIRoot/PanelReward/Anchor/Quest/NPC/Quad");
        go.transform.localPosition = new Vector3(0f, -195, 6f);
        this.goNPCWrapper.SetActive(true);
        switch (avt.SkeletonTypeID) {
            case 1:
            case 10: {
                   avt.transform.localPosition = new Vector3(-30f, 0f, 5f);
                   avt.transform.localScale = new Vector3(3*1f, 3*1f, 1f);
                   if (avt.entity.EntityData.Weapon > 0) {
                       avt.skeleton.state.SetAnimation("node-default2", true);
                   }
                   else {
                       avt.skeleton.state.SetAnimation("node-default1", true);
                   }
                   break;
               }
            case 2: {
                    avt.transform.localPosition = new Vector3(-331f, 83f, 0.05f);
                    avt.transform.localScale = new Vector3(1.75f, 1.75f, 1f);
                    break;
                }
            case 3: {
                    break;
                }
            case 4: {
                    avt.transform.localPosition = new Vector3(-165f, 195f, 0.05f);
                    avt.transform.localScale = new Vector3(2f, 2f, 1f);
                    break;
                }
            case 5: {
                    avt.transform.localPosition = new Vector3(-123f, 0f, 0.05f);
                    avt.transform.localScale = new Vector3(2f, 2f, 1f);
                    break;
                }
            case 6: {
                    avt.transform.localPosition = new Vector3(-342f, 0f, 0.05f);
                    avt.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
                    break;
                }
            case 7: {
                    avt.transform.localPosition = new Vector3(-177f, 75f, 0.05f);
                    avt.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
                    break;
                }
            case 8: {
                    avt.transform.localPosition = new Vector3(-288f, 140f, 0.05f);
                    avt.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
                    break;
                }
            case 9: {
                    avt.transform.localPosition = new Vector3(-441f, 21f, 0.05f);
                    avt.transform.localScale = new Vector3(2f, 2f, 1f);
                    break;
                }
        }
        // Because this changes sharedMaterial, the render queue also changes for every renderer
        // sharing that material.
        avt.skeleton.GetComponent< Renderer >().sharedMaterial.renderQueue=3000; // for proper rendering order of transparency - texture cuts quad's bg off
        // After the avatar is placed, the whole NPC group is moved to its final offset within the
        // panel.
        this.goNPCWrapper.transform.localPosition = new Vector3(-460f, -1032f, -5f);
    }

    /// <summary>
    /// Unregisters from Assets so a late texture load cannot call Notify on a torn-down frame, and
    /// destroys the player avatar built by AddSkill before the base cleanup.
    /// </summary>
    public override void Destroy() {
        Assets.GetInstance().RemoveCallbacks(this);
        if (this.myAvatar != null) {
            this.myAvatar.Destroy();
        }
        base.Destroy();
    }
}
