/*
 * Shows a level-up screen whose frame is marked not closable. Init binds the stat and level labels
 * and the continue button, then SetDetails places the player's avatar on the panel and plays a
 * victory sound. Once the avatar reports it has loaded, it loops a level-up animation. The
 * continue button drops the session's battle when no node template is current, then destroys the
 * frame.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using DBEntities;

public class FrameLevelUp : UIFrame
{
	private Text lblName;
	private Text lblDesc;
	private Text lblWeaponStat;
	private Text lblMagicStat;
	private Text lblPetStat;
	private Text lblPotionStat;
	private Text lblLevel;
	private Button btnContinue;

	private DataManager db;

	public FrameLevelUp ()
	{
		db = DataManager.GetInstance ();
		isClosable = false;
	}

	public override void Init(string name, ICommandHandler parent, GameObject wrapper)
	{
		base.Init (name, parent, wrapper);

		//Game Object Assignments
		UIPanel panel = wrapper.GetComponent<UIPanel> ();
		lblWeaponStat = panel.transform.Find("Anchor/Details/Stats/Stat1/Label").GetComponent<Text>();
		lblMagicStat = panel.transform.Find("Anchor/Details/Stats/Stat2/Label").GetComponent<Text>();
		lblPetStat = panel.transform.Find("Anchor/Details/Stats/Stat3/Label").GetComponent<Text>();
		lblPotionStat = panel.transform.Find("Anchor/Details/Stats/Stat4/Label").GetComponent<Text>();
		lblLevel = panel.transform.Find("Anchor/Details/LabelLevel").GetComponent<Text>();
		btnContinue = panel.transform.Find("Anchor/Details/ButtonContinue").GetComponent<Button>();
        btnContinue.onClick.AddListener(() => onContinueClick(btnContinue.gameObject));

        SetDetails();
    }

    void AddPlayer()
    {
        PlayerData playerData = db.PlayerData;
        Player player = new Player(playerData);
        player.LoadAvatar();
        CustomizableAvatar avt = player.myAvatar;
        avt.transform.SetParent(wrapper.transform.Find("Anchor/Details/Player"));
        avt.transform.localPosition = Vector3.zero;
        avt.transform.localScale = new Vector3(2.2f, 2.2f, 1f);
        avt.gameObject.layer = LayerMask.NameToLayer("CustomUI");
        // Subscribed after parenting and scaling, so OnAvtLoaded receives the avatar from the
        // load-complete event and starts the animation on it.
        avt.OnLoadComplete += OnAvtLoaded;

        // The victory clip is registered as a sound-effect track named "victory" at volume 0.8 and
        // then played by that name; the "music" track is stopped with the -0.1f argument as given.
        AudioMan.GetInstance().addTrack(new AudioTrack("victory",(AudioClip)Resources.Load("Global/Audio/Clips/stinger-victory"), TrackType.SFX, 0.8f));
        AudioMan.GetInstance().play("victory");
        AudioMan.GetInstance().stop("music", -0.1f);
        
    }
    void OnAvtLoaded(Avatar avt)
    {
        avt.skeleton.state.SetAnimation("levelup-01", true);
    }

	private void SetDetails()
	{
        AddPlayer();
    }

	public void onContinueClick(GameObject go)
	{
		Session sess = Session.GetInstance ();
		// With no current node template the finished battle is cleared from the session; otherwise
		// currentBattle is kept before the frame closes.
		if(sess.currentNodeTemplate == null)
		{
			sess.currentBattle = null;
		}
		close ();
	}

	public void close()
	{
		Destroy ();
	}

}
