/*
 * A modal shown after a PVP win. Init caches the widgets, plays the victory stinger and stops the
 * music. The caller then passes the trophies gained to SetBattleOutcome, which shows "+N" and
 * fills the rank bar from the stored trophy total. Continue destroys the victory panel, then
 * either opens the rank-up frame and closes, or sends GameEndPress to the parent, depending on
 * PVPRanks.RankUp.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DBEntities;

public class FramePVPVictory : UIFrame
{
  protected string resourceDir = "SceneMap/";
  protected DataManager db;
  protected DBEntities.PlayerData pData;
  protected UIManager ui;
  protected Session session;
  private Button btnReplay;
  protected Text lblTrophies;
  protected Text lblXP;
  protected Text lblAction;
  protected Text lblRank;
  protected Slider sliderMastery;

  // utils
  private UITimer timer;

  /// <summary>
  /// Set only by SetBattleOutcome and passed to RankUp on continue, so SetBattleOutcome must run
  /// before the continue click.
  /// </summary>
  protected int trophies; //trophies gained in battle
  protected int curTrophies; // trophies gained before
  protected bool isLeveling = false;
  protected StatReward levelUpStat;

  private AnimState animState;
  private Quest quest;
  private Battle battle;
  private UILabel lblQuestProgress;
  private GameObject goVictoryShield;
  private GameObject goQuestDrop;
  private SceneGame sg;
  private GameObject victoryPanel;

  private enum AnimState
  {
    Gold = 0,
    XP,
    Complete
  }

  public FramePVPVictory()
  {
    ui = UIManager.GetInstance();
    session = Session.GetInstance();
    db = DataManager.GetInstance();
    pData = db.PlayerData;

    UIFrameType = UIFrame.Type.MODAL;
  }

  public override void Init(string name, ICommandHandler parent, GameObject wrapper) {
    // Looked up before base.Init and destroyed when the player continues.
    victoryPanel = GameObject.Find("UIRoot/PanelVictory");
    base.Init(name, parent, wrapper);

    lblRank = this.wrapper.transform.Find("Center/LabelRank").GetComponent<Text>();
    lblXP = this.wrapper.transform.Find("Center/Bar/LabelXP").GetComponent<Text>();
    lblTrophies = this.wrapper.transform.Find("Center/Trophies/LabelTrophies").GetComponent<Text>();
    sliderMastery = this.wrapper.transform.Find("Center/Bar/Slider").GetComponent<Slider>();

    btnReplay = this.wrapper.transform.Find("Center/ButtonReplay").GetComponent<Button>();

    // The cast throws InvalidCastException if the parent is not a SceneGame.
    sg = (SceneGame)parent;

    lblAction = btnReplay.transform.Find("Label").GetComponent<Text>();
    btnReplay.onClick.AddListener(()=>
      { onContinueClick(btnReplay.gameObject); });

    quest = session.currentQuest;
    battle = session.currentBattle;

    // Audio
    string trackName = "victory";
    AudioMan.GetInstance().addTrack(new AudioTrack(
          trackName,
          (AudioClip)Resources.Load("Global/Audio/Clips/stinger-" + trackName),
          TrackType.SFX,
          0.8f
          ));
    AudioMan.GetInstance().play(trackName, 0);
    AudioMan.GetInstance().stop("music", -0.1f);
  }

  public void SetBattleOutcome (int trophies)
  {
    Debug.Log("SetBattleOutcome called trophies "+trophies);
    // Keeps the PlayerData total as of this call.
    curTrophies = pData.Trophies;
    this.trophies = trophies;
    lblTrophies.text = "+"+trophies.ToString();

    Debug.Log("setTrophies calling, pData.Trophies "+pData.Trophies);
    setTrophies(pData.Trophies);
  }

  public void setTrophies(int t)
  {
    Debug.Log("setTrophies called "+t);
    var rank = PVPRanks.currentRank(t);
    var nextrank = PVPRanks.nextRank(t);

    sliderMastery = wrapper.transform.Find("Center/Bar/Slider").GetComponent<Slider>();
    // This local lblXP shadows the field; the label written below is the one looked up here.
    var lblXP = wrapper.transform.Find("Center/Bar/LabelXP").GetComponent<Text>();

    var totalSlide = nextrank.trophies - rank.trophies;
    Debug.Log("totalSlide "+totalSlide);
    // travelledSlide holds the trophies still needed. With thresholds 100 and 250 and t = 160:
    // total 150, remaining 90, sliderValue 60, slider 0.4, label "60 / 150".
    var travelledSlide = nextrank.trophies - t;
    Debug.Log("travelledSlide "+travelledSlide);
    var sliderValue = totalSlide - travelledSlide;
    Debug.Log("sliderValue "+sliderValue);
    sliderMastery.value = sliderValue / (float)totalSlide;
    Debug.Log("sliderMastery "+sliderValue / (float)totalSlide);

    lblXP.text = sliderValue+" / "+totalSlide;
    Debug.Log("sliderValue "+sliderValue);
    Debug.Log("sliderValue "+sliderValue);

    lblRank.text = "Rank: "+rank.label;
    Debug.Log("Rank "+rank.label);
  }

  public void onContinueClick(GameObject go) {

    UnityEngine.Object.Destroy(victoryPanel);

    // RankUp receives the trophies gained in this battle and the current total.
    if(PVPRanks.RankUp(trophies, db.PlayerData.Trophies)) {
      Debug.Log(" ------> RANK UP Detected <-------");
      ui.LoadFramePVPRankUp();
      // Closes after the rank-up frame is loaded; close also unloads unused assets.
      close();
    }
    else
      parent.Handle(new Command(Commands.GameEndPress, this));
  }


  public void close() {
    Destroy();
    // Releases loaded assets that nothing references any longer once the frame is destroyed.
    Resources.UnloadUnusedAssets();
  }
}
