/*
 * Shows the player's star count against the current story's required stars, plus the boss name,
 * with two controls that close the frame. The singletons are cached in the constructor and the
 * labels are filled once in Init, so they do not change while the frame is open.
 */
using UnityEngine;
using UnityEngine.UI;

public class FrameBoss : TweenUIFrame
{
    Button btnClose;
    Button btnBuy;
    Button btnAsk;
    Button btnCollider;

    Text LabelTitle;
    Text LabelStarCount;

    UIManager ui;
    DataManager db;
    FBManager fb;
    Session session;

    public FrameBoss()
    {
        ui = UIManager.GetInstance();
        db = DataManager.GetInstance();
        fb = FBManager.GetInstance();
        session = Session.GetInstance();
    }
    public override void Init(string name, ICommandHandler parent, GameObject wrapper)
    {
        base.Init(name, parent, wrapper);

        //Button

        btnClose = this.wrapper.transform.Find("Anchor/ButtonClose").GetComponent<Button>();
        btnClose.onClick.AddListener(() => { this.onCloseClick(btnClose.gameObject); });

        // The glow panel's quad is also a button, so a tap on the backdrop closes the frame just
        // like the close button.
        btnCollider = this.wrapper.transform.Find("Anchor/GlowPanel/Quad").GetComponent<Button>();
        btnCollider.onClick.AddListener(() => { this.onCloseClick(btnCollider.gameObject); });

        //Label

        LabelStarCount = this.wrapper.transform.Find("Anchor/LabelStarsCount").GetComponent<Text>();
        LabelTitle = this.wrapper.transform.Find("Anchor/LabelTitle").GetComponent<Text>();

        int stars = db.GetStars();
        int requiredStars = session.currentStory.requiredStars;

        // For example, 12 stars with 20 required shows "12/20".
        LabelStarCount.text = stars + "/" + requiredStars;

        Quest boss = session.currentStory.boss;

        // With no boss, the title keeps the text it has in the prefab.
        if (boss != null)
        {
            string bossName = session.currentStory.boss.name;
            LabelTitle.text = bossName;
        }
    }

    public override void Update()
    {
        // Releasing A logs the player's lives and life regeneration timestamp.
        if (Input.GetKeyUp(KeyCode.A))
        {
            Debug.Log(db.PlayerData.Lives + " " + db.PlayerData.LifeRegenTS.ToString());
        }
    }

    void onClick(GameObject go)
    {
        // Sends a CommandLoadStore for the "ENERGYREFILL" entry through the UI manager.
        ui.Recevier(new CommandLoadStore(this, "ENERGYREFILL"));
    }

    void onAskClick(GameObject go)
    {
        fb.SendLifeRequest();
    }

    void onCloseClick(GameObject go)
    {
        TweenToClose();
    }
}
