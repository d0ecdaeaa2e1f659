/*
 * Login scene. Init creates the platform's login frame, instantiates its prefab and a separate
 * buttons prefab under the UI root, and starts the title music. The frame then drives the scene
 * through commands. Continue opens character creation when no player data exists, or initializes
 * the session and loads the map. A created character starts the game scene at the first quest
 * position of story 1.
 */
using System.Linq;
using UnityEngine;

using DBEntities;
using UnityEngine.SceneManagement;

public class SceneLogin : Scene, ICommandHandler
{
    private DataManager dataManager;
    private FrameLoginUI login;
    private AudioMan audioman;
    private Session session;

    /// <summary>
    /// Set in Init, go1 holds the buttons panel, which is shown and hidden together with the login
    /// frame's wrapper.
    /// </summary>
    private string resourceDir = "SceneLogin/";
    /// <summary>
    /// Only these exact screen widths get the smaller orthographic size in the Enable command.
    /// </summary>
    private int minWidth = 768, maxWidth = 1536;
    /// <summary>
    /// This is set while the quit confirmation is pending and cleared when the player declines.
    /// </summary>
    private bool isQuitPressed = false;
    private GameObject go1;
    #region O.O.P
    public SceneLogin() : base()
    {
    }
 
    #endregion

    public override void Update() 
    {
    }


    void onQuit(bool val)
    {
        if (val == true)
        {
            Application.Quit();
        }
        else
            isQuitPressed = false;
    }

    #region Scene Implementation
    public override void Init(ISceneManager sceneManager, GameObject sceneGO)
    {
        Debug.Log("SceneLogin.Init() "+sceneGO);
        base.Init(sceneManager, sceneGO);

        dataManager = DataManager.GetInstance();
        session = Session.GetInstance();
			
		login = FrameLoginUI.Create();
		GameObject goParent = (GameObject)GameObject.Instantiate(Resources.Load(login.PrefabName));
		goParent.name = "PanelLogin";
		goParent.transform.SetParent(this.uiRoot.transform);
		goParent.transform.localScale = Vector3.one;

        go1 = (GameObject)GameObject.Instantiate(Resources.Load("UI/UnityUIPrefabs/PanelLoginMobileButtons"));
        go1.name = "PanelLoginButtons";
        go1.transform.SetParent(this.uiRoot.transform);
        go1.transform.localScale = Vector3.one;
        // This must come before login.Init, because the mobile frame's Init looks up its buttons
        // under this object.
        login.UpdateBottomButtonsParentObj(go1);
        login.Init("FrameLoginUI", this, goParent);
        go1.GetComponent<Canvas>().worldCamera = Camera.main;

        audioman = AudioMan.GetInstance();
        audioman.addTrack(new AudioTrack("title", (AudioClip)Resources.Load("Global/Audio/Clips/bgems-title"), TrackType.MUSIC, 0.8f));
        audioman.CurrentMusic = "title";
        audioman.play("title", 0.1f);

		//Fix for weird unity UI stuff that stops the UI to show up from the start
		Camera m = Camera.main;
		m.enabled = false;
		m.enabled = true;

    }
	#endregion
	

	#region Scene Handler Implementation
	
	public override void onDeviceBack()
	{
		// The back button offers to quit only when no UI frame has focus.
		if (!ui.IsUIFocused)
		{
			AndroidQuit();
		}
	}
	
	public void AndroidQuit()
	{
		isQuitPressed = true;
		Confirmation.ShowText("Quit", "Would You Like To Quit?");
		// onQuit receives the player's answer: true quits the application, false clears the
		// pending flag.
		Confirmation.setCallback(onQuit);		
	}

    public override void Handle(Command c)
    {
        switch (c.type)
        {
            case Commands.Enable:
				// For example, a width of 768 or 1536 gives 1016, while 1080 gives 1355.
				if (Screen.width == this.maxWidth || Screen.width == this.minWidth)
				{
					Main.MainCamera.orthographicSize = 1016f;
				} else
				{
					Main.MainCamera.orthographicSize = 1355f;
				}
				login.wrapper.SetActive(true);
                go1.SetActive(true);
                break;
            case Commands.OnCharacterCreate:
                CreatedCharacter();
                break;
			case Commands.OnSceneLoginContinue:
				ContinueToNextScene ();
				break;
			case Commands.LoadOption:
				this.ui.LoadFrameOption();
                break;
            default:
                base.Handle(c);
                break;
        }
    }

	private void ContinueToNextScene()
	{
        Say.p("SceneLogin.ContinueToNextScene()", SayVerbosity.Debugging);
        // Clearing these keeps any earlier map location, battle, node or story out of the next
        // scene.
        session.currentMapLocation = null;
        session.currentBattle = null;
        session.currentNodeTemplate = null;
        session.currentStory = null;
        Debug.Log(dataManager.PlayerData);
        // Get Character from Datamanager if one exists. If one does not exist, prompt the user to create a character
        if (dataManager.PlayerData == null)
        {
            // Both login panels are hidden so the character-creation frame is shown alone.
            login.wrapper.SetActive(false);
            go1.SetActive(false);
            ui.LoadFrameCreate();
        }

        else
        {
            Say.p("CHARACTER DETECTED", SayVerbosity.Debugging);
            session.Init();
            this.LoadSceneMap();
        }
	}

	public void CreatedCharacter()
	{
		// Retrieve Story from Main DataStore and create new MapLocation for current Session
		Story s = GameData.GetStory(1);
        
        // The location uses story 1's quest position with id 1; if there is none, FirstOrDefault
        // passes null to the MapLocation constructor.
        MapLocation mapLoc = new MapLocation(
            (from mapinfo in s.positions
                      where mapinfo.id == 1 && mapinfo.type==MapInfoType.Quest
             select mapinfo).FirstOrDefault(), s);
              
		session.Init();
		session.SetCurrentMapLocation(mapLoc);
        session.getCurrentBattle();
        // The title track stops at once before the game scene loads, as it does in LoadSceneMap
        // before the map loads.
        audioman.stop("title", 0.0f);
        sceneManager.Load(SceneTypes.Game);
	}

	private void LoadSceneMap()
	{
        audioman.stop("title", 0.0f);
		sceneManager.Load (SceneTypes.Map);
	}


	#endregion

	#region Scene Destroyer Implementation
	/// <summary>
	/// This also unhooks AndroidQuit from the back-button event and destroys the login frame, which
	/// removes that frame's own event subscriptions.
	/// </summary>
	public override void Destroy()
	{
        base.Destroy();
        UIManager.GetInstance().onBackPressed -= this.AndroidQuit;
        login.Destroy();
    }

    #endregion
}
