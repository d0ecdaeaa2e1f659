/*
 * A modal defeat screen. It plays a stinger sound, stops the music, saves the battle's gold
 * through DataManager and counts the gold label up from 0 over a one-second UITimer. Continue and
 * Shop both send GameEndPress to the parent and destroy the frame. Shop first sets the session's
 * ShopID to the current story. The protected fields, resourceDir and soundLabel let subclasses
 * reuse this flow with other content.
 */
using UnityEngine;
using UnityEngine.UI;
using DBEntities;

public class FrameDefeat : UIFrame
{
    enum AnimState
    {
        Gold,
        XP,
        Complete
    }

    protected DataManager db;
    protected PlayerData pData;

    protected UIManager ui;

    Button btnContinue;
    Button btnShop;

    protected Text lblGold;

    UITimer timer;
    
    protected int gold;
    protected int curGold;

    AnimState animState;

    protected string resourceDir = "SceneMap/";
    protected string soundLabel = "defeat";

    public FrameDefeat()
    {
        ui  = UIManager.GetInstance();
        db  = DataManager.GetInstance();
        pData = db.PlayerData;
        UIFrameType = UIFrame.Type.MODAL;
        isClosable = false;
    }

    public override void Init(string name, ICommandHandler parent, GameObject wrapper)
    {
        base.Init(name, parent, wrapper);

        lblGold = this.wrapper.transform.Find("Center/GoldXP/LabelGold").GetComponent<Text>();

        btnContinue = this.wrapper.transform.Find("Center/ButtonContinue").GetComponent<Button>();
        btnContinue.onClick.AddListener(() => { this.onContinueClick(btnContinue.gameObject); });

        btnShop = this.wrapper.transform.Find("Center/ButtonShop").GetComponent<Button>();
        btnShop.onClick.AddListener(() => { this.onShopClick(btnShop.gameObject); });

        timer = wrapper.AddComponent<UITimer>();
        timer.OnTimerUpdate += OnTimerUpdate;

        // The clip path is built from soundLabel, so the default loads
        // "Global/Audio/Clips/stinger-defeat" and plays it as an SFX track at volume 0.8.
        AudioMan.GetInstance().addTrack(new AudioTrack(soundLabel, Resources.Load("Global/Audio/Clips/stinger-" + soundLabel) as AudioClip, TrackType.SFX, 0.8f));
        AudioMan.GetInstance().play(soundLabel, 0f);

        //kill the music for the stinger
        AudioMan.GetInstance().stop("music", -0.1f);
    }

    /// <summary>
    /// Uses lblGold and timer, so it must be called after Init. curGold keeps the player's gold
    /// from before the save.
    /// </summary>
    public void SetBattleOutcome(int gold)
    {
        curGold = pData.Gold;
        this.gold = gold;
        db.SaveBattle(gold, dbcallback);

        lblGold.text = "0";

        timer.Start(1);
    }

    public void SetPVPDefeat()
    {
        wrapper.transform.Find("Center/GoldXP").gameObject.SetActive(false);
    }

    protected void dbcallback(DBResponse response)
    {

    }

    void OnTimerUpdate(float remainingTime)
    {
        // pcg grows from 0 to 1 as the timer runs down; with gold 50 and half the second gone, the
        // label shows 25.
        float pcg = 1.0f - ((timer.RemainingTime / timer.TotalTime));

        // animState starts at Gold, its default value, so the gold count-up is the case that runs.
        switch (animState)
        {
            case AnimState.Gold:
                // Update gold
                lblGold.text = ((int)((float)gold * pcg)).ToString();
                break;
        }
    }

    void onContinueClick(GameObject go)
    {
        parent.Handle(new Command(Commands.GameEndPress, this));
        Destroy();
    }

    void onShopClick(GameObject go)
    {
        Session session = Session.GetInstance();
        // ShopID is set before the command is sent, so the shop opens on the story just lost.
        session.ShopID = session.currentStory.ID;
        parent.Handle(new Command(Commands.GameEndPress, this));
        Destroy();
    }

    public override void Destroy()
    {
        btnContinue.onClick.RemoveListener(() => { this.onContinueClick(btnContinue.gameObject); });
        btnShop.onClick.RemoveListener(() => { this.onShopClick(btnShop.gameObject); });
        base.Destroy();
    }
}
