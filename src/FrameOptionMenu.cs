/*
 * Slide-out settings popup. Init builds the menu prefab, finds the option, sound, music and back
 * buttons, idles the popup's position tween and registers a slide sound. The option button swaps
 * the tween's from and to points, so the popup slides between x -560 and x 540 and the sound plays
 * on each toggle. The sound and music buttons flip DataManager flags, show a cancel icon while a
 * flag is off, and enable or disable that track type in AudioMan. Back sends SceneBack to the
 * parent.
 */
using UnityEngine;
using UnityEngine.UI;

public class FrameOptionMenu : UIFrame, ICommandHandler, IUI
{
    private static Vector3 tweenFrom = new Vector3 ( -560, 100 , 0 );
    private static Vector3 tweenTo = new Vector3 ( 540, 100 , 0 );
	private bool active;
	private UIPanel panel;
	private Button btnOptionMenu;
	private Button btnSound;
	private Button btnMusic;
    private Button btnHelp;
	private Button btnBack;
    private Image sprMusicCancel;
    private Image sprSoundCancel;
    
    private TweenPosition popupTween;
    private DataManager db;
    
	public FrameOptionMenu()
	{
	}

    public override void Init(string name, ICommandHandler parent, GameObject wrapper)
	{
        base.Init(name, parent, wrapper);

        db = DataManager.GetInstance();

        var go = (GameObject)Object.Instantiate(Resources.Load("UI/UnityUIPrefabs/PanelOptionMenu"));
        go.name = "PanelOptionMenu";
        go.transform.SetParent(wrapper.transform);
        go.transform.localPosition = new Vector3(0, 0, 0);
        go.transform.localScale = Vector3.one;

        this.panel = go.GetComponent<UIPanel>();

        // The buttons are found under the wrapper that was passed in, not under the instantiated
        // panel.
        this.btnOptionMenu = wrapper.transform.Find("ButtonOptionMenu").GetComponent<Button>();

        this.btnSound = wrapper.transform.Find("Popup/ButtonSound").GetComponent<Button>();
        this.btnMusic = wrapper.transform.Find("Popup/ButtonMusic").GetComponent<Button>();

        this.sprSoundCancel = wrapper.transform.Find("Popup/ButtonSound/SpriteCancel").GetComponent<Image>();
        this.sprMusicCancel = wrapper.transform.Find("Popup/ButtonMusic/SpriteCancel").GetComponent<Image>();

        this.btnBack = wrapper.transform.Find("Popup/ButtonBack").GetComponent<Button>();

        this.btnOptionMenu.onClick.AddListener(() => { this.onOptionClick(btnOptionMenu.gameObject); });

        this.btnBack.onClick.AddListener ( () => { this.onBackClick ( this.btnBack.gameObject ); } );

        this.btnSound.onClick.AddListener(() => { this.onSoundClick(this.btnSound.gameObject); });
        this.btnMusic.onClick.AddListener(() => { this.onMusicClick(this.btnMusic.gameObject); });

        this.popupTween = wrapper.transform.Find("Popup").GetComponent<TweenPosition>();
        
		// Keeps the popup tween idle until ToggleActive plays it.
		this.popupTween.enabled = false;

        this.popupTween.duration = 0.5f;

		// The cancel icons start in step with the stored flags, and the click handlers keep them
		// that way.
		this.sprSoundCancel.gameObject.SetActive(!db.Sound);
		this.sprMusicCancel.gameObject.SetActive(!db.Music);


		// Registers the slide clip as an SFX track named menu, and ToggleActive plays it by that
		// name.
		AudioMan.GetInstance().addTrack(new AudioTrack("menu", (AudioClip)Resources.Load("Global/Audio/Clips/menu-slideup"), TrackType.SFX, 0.1f));
    }

    private void onOptionClick(GameObject go)
    {
		ToggleActive ();
    }

	/// <summary>
	/// active tells which way the popup last slid. Going from false to true plays -560 to 540, and
	/// going back plays 540 to -560. Each branch calls Reset before Play.
	/// </summary>
	private void ToggleActive ()
	{
		if ( !this.active )
		{
			this.active = true;
			
            popupTween.from = tweenFrom;
            popupTween.to = tweenTo;

			this.popupTween.Reset ();
			this.popupTween.Play ( true );

			AudioMan.GetInstance().play("menu");
		}
		else
		{
			this.active = false;

            popupTween.from = tweenTo;
            popupTween.to = tweenFrom;


			this.popupTween.Reset ();
			this.popupTween.Play ( true );
			
			AudioMan.GetInstance().play("menu");
		}
	}

    private void onBackClick(GameObject go)
    {
        this.parent.Handle(new Command(Commands.SceneBack, this));
    }

    private void onSoundClick(GameObject go)
    {
	    // The flag flips first, so the icon and the AudioMan call both read the new value: turning
	    // sound off shows the cancel icon and disables SFX.
	    db.Sound = !db.Sound;
	    sprSoundCancel.gameObject.SetActive(!db.Sound);
	    if (db.Sound)
	    {
			AudioMan.GetInstance().EnableType(TrackType.SFX);
	    }
	    else
	    {
			AudioMan.GetInstance().DisableType(TrackType.SFX);
	    }
        
    }

    private void onMusicClick(GameObject go)
    {
        db.Music = !db.Music;
        sprMusicCancel.gameObject.SetActive(!db.Music);
        if (db.Music)
        {
			AudioMan.GetInstance().EnableType(TrackType.MUSIC);
        }
        else
        {
			AudioMan.GetInstance().DisableType(TrackType.MUSIC);
        }
    }

    /// <summary>
    /// The back button stays visible but stops taking clicks.
    /// </summary>
    public void DisableBack()
    {
        this.btnBack.interactable = false;
    }

	/// <summary>
	/// Commands sent to this frame are ignored.
	/// </summary>
	public override void Handle(Command command)
	{

	}
	
	public void close()
	{

	}

	public void refresh ()
	{
	}
}
