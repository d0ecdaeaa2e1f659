/*
 * Init hides the battle monster label and sets the frame fields directly. It then finds the
 * current and next rank from the player's trophy total, fills the rank labels, and plays the
 * victory stinger. ShowNPC writes the next-rank message and starts loading the avatar for NPC 108.
 * Positioning waits for the avatar's OnLoadComplete event, where OnNPCLoadComplete places and
 * scales it by skeleton type and slides its wrapper in. Continue destroys the frame, including the
 * avatar, then sends GameEndPress to the parent.
 */
using UnityEngine;
using UnityEngine.UI;
using DBEntities;

/// <summary>
/// FramePVPRankUp
/// 
/// -handles events for the rank up popup that appears after victory
/// -lets player keep track of trophies and ranks
/// </summary>
/// 
public class FramePVPRankUp : UIFrame
{

  private DataManager db;
  protected UIManager ui;
  protected AudioMan audio;
  protected PlayerData pData;
  protected PVPRank rank;
  protected PVPRank nextrank;
  private CustomizableAvatar npcAvatar;
  protected Text lblRankName;
  protected Text lblRankNum;
  protected Text lblDesc;
  private Button btnContinue;
  private GameObject goNPCWrapper;

  public FramePVPRankUp()
  {
    db = DataManager.GetInstance();
    ui = UIManager.GetInstance();
    audio = AudioMan.GetInstance();
  }

  public override void Init(string name, ICommandHandler parent, GameObject wrapper) {

    // Expects a cloned MonsterLabel under scene/Battle_wrapper; the result is used without a null
    // check.
    GameObject labelToDestroy = GameObject.Find("scene/Battle_wrapper/MonsterLabel(Clone)");
    labelToDestroy.SetActive(false);

    // These base frame fields are assigned here directly; base.Init is not called.
    this.name = name;
    this.parent = parent;
    this.wrapper = wrapper;
    wrapperTransform = wrapper.transform;

    pData = db.PlayerData;

    // The current and next rank are both derived from the same trophy total, read once at Init.
    rank = PVPRanks.currentRank(pData.Trophies);
    nextrank = PVPRanks.nextRank(pData.Trophies); 
    UIPanel panel = wrapper.GetComponent<UIPanel>();

    lblRankName = this.wrapper.transform.Find("Anchor/LabelRankName").GetComponent<Text>();
    lblRankNum = this.wrapper.transform.Find("Anchor/LabelRankNum").GetComponent<Text>();
    lblDesc = this.wrapper.transform.Find("Anchor/Quest/LabelDesc").GetComponent<Text>();
    btnContinue = this.wrapper.transform.Find("Anchor/Quest/ButtonContinue").GetComponent<Button>();
    btnContinue.onClick.AddListener(()=> { onContinueClick(btnContinue.gameObject); });

    lblRankName.text = rank.label;
    // For example, rank id 3 gives "Title #3".
    lblRankNum.text = "Title #" + rank.id;

    // The clip is registered under the name "victory" before play looks it up by that name.
    audio.addTrack(new AudioTrack("victory", (AudioClip)Resources.Load("Global/Audio/Clips/stinger-victory"), TrackType.SFX, 0.8f));
    audio.play("victory", 0f);

    ShowNPC();
  }

  public void ShowNPC() {
    NPCData npcData = db.GetNPCData(108);

    // nextrank.trophies is the next rank's threshold, not the remaining gap. A threshold of 400
    // reads "You need 400 trophies".
    lblDesc.text = "Well done! You need " + nextrank.trophies + " trophies to reach the next title, "+nextrank.label+"!";

    LoadNPC(npcData);
  }

  private void LoadNPC(NPCData npcData) {
    goNPCWrapper = wrapper.transform.Find("Anchor/Quest/NPC").gameObject;

    NPC npc = new NPC(npcData);
    npc.LoadAvatar();

    npcAvatar = npc.myAvatar;
    // The avatar is parented to the NPC wrapper so that the later tween of the wrapper carries it
    // along.
    npcAvatar.transform.SetParent(goNPCWrapper.transform);
    npcAvatar.transform.localPosition = new Vector3(-30, 0, 1);
    npcAvatar.gameObject.layer = LayerMask.NameToLayer("CustomUI");

    // Placement by skeleton type waits for this event, since the avatar finishes loading later.
    npcAvatar.OnLoadComplete += OnNPCLoadComplete;
  }

  private void OnNPCLoadComplete(Avatar avt) {
    goNPCWrapper.SetActive(true);

    // Types 1 and 10 share one layout and choose an idle animation by weapon. Type 3 and any
    // unlisted type keep the position set in LoadNPC.
    switch(avt.SkeletonTypeID) {
      case 1:
      case 10:
        avt.transform.localPosition = new Vector3(-30, 0, 1);
        avt.transform.localScale = new Vector3(3, 3, 1);

        // Any weapon value above 0 selects the armed idle animation "node-default2".
        if(avt.entity.EntityData.Weapon > 0)
          avt.skeleton.state.SetAnimation("node-default2", true);
        else
          avt.skeleton.state.SetAnimation("node-default1", true);
        break;
      case 2:
        avt.transform.localPosition = new Vector3(-331, 83, 0.05f);
        avt.transform.localScale = new Vector3(1.75f, 1.75f, 1f);
        break;
      case 3:
        break;
      case 4:
        avt.transform.localPosition = new Vector3(-165, 195, 0.05f);
        avt.transform.localScale = new Vector3(2, 2, 1);
        break;
      case 5:
        avt.transform.localPosition = new Vector3(-123, 0 , 0.05f);
        avt.transform.localScale = new Vector3(2, 2, 1);
        break;
      case 6:
        avt.transform.localPosition = new Vector3(-342, 0 , 0.05f);
        avt.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
        break;
      case 7:
        avt.transform.localPosition = new Vector3(-177, 75 , 0.05f);
        avt.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
        break;
      case 8:
        avt.transform.localPosition = new Vector3(-288, 140 , 0.05f);
        avt.transform.localScale = new Vector3(1.5f, 1.5f, 1f);
        break;
      case 9:
        avt.transform.localPosition = new Vector3(-441, 21 , 0.05f);
        avt.transform.localScale = new Vector3(2, 2, 1);
        break;
    }

    // 3000 is where Unity's transparent render queue starts. Because sharedMaterial is changed,
    // every renderer using that material is affected.
    avt.skeleton.GetComponent<Renderer>().sharedMaterial.renderQueue = 3000;


    // animateIn
    goNPCWrapper.transform.localPosition = new Vector3(-1076, -1032, 0);
    TweenPosition.Begin(goNPCWrapper, 0.1f, new Vector3(-460,-1032, 0));
  }

  private void onContinueClick(GameObject go) {
    // The frame is destroyed first; the parent still receives this frame as the command's sender.
    Destroy();
    parent.Handle(new Command(Commands.GameEndPress, this));
  }

  public override void Destroy() {
    // The null check covers the case where Destroy runs before LoadNPC has assigned the avatar.
    if (npcAvatar != null)
    {
      npcAvatar.Destroy();
    }
    base.Destroy();
  }
}
