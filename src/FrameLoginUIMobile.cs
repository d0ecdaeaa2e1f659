/*
 * Mobile login frame. Its constructor subscribes to the static Facebook logout event and to the
 * data manager's sync events, and Destroy removes all three. Init finds the play, Facebook-login
 * and option buttons under the bottom-buttons object and wires their clicks. Play normally tells
 * the parent handler to continue past login. A user without a Facebook id instead gets a one-time
 * Facebook popup, and the login continues once that popup frame is destroyed. While a remote sync
 * runs, a busy message shows and Play is disabled.
 */
using System;
using Facebook.Unity;
using UnityEngine;
using UnityEngine.Events;
using DBEntities;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class FrameLoginUIMobile : FrameLoginUI
{
    /// <summary>
    /// Static, so the popup is offered at most once per run across every instance of this frame,
    /// whatever the player chose the first time.
    /// </summary>
    private static bool ShowFBPopup = true;
    private Button btnPlay, btnLogin, btnOption;
    private int btnPlayCount = 0, btnLoginCount = 0, btnOptionCount = 0;
    private DataManagerMobile dbm;
    private GameObject uiRoot;
    private GameObject panelGameMenu;
    private GameObject panelOptions;
    private GameObject panelFBLoginPopup;
    private int buttonClickCount = 0;
    public static FrameLoginUIMobile instance;

    public FrameLoginUIMobile()
    {
        FBManager.FBLoggedOut += OnLogout;
        // The inherited data manager must be a DataManagerMobile here; otherwise the as-cast gives
        // null and the subscription on the next line throws.
        dbm = this.datamanager as DataManagerMobile;
        dbm.SyncBegin += OnSyncBegin;
        dbm.SyncEnd += OnSyncEnd;
    }


    void Awake()
    {
        instance = this;
    }

    public override string PrefabName
    {
        get
        {
            return "UI/UnityUIPrefabs/PanelLoginMobile";
        }
    }

    public override void Init(string name, ICommandHandler parent, GameObject wrapper)
    {

        base.Init(name, parent, wrapper);

        btnPlay = bottomButtonsParentObj.transform.Find("Bottom/Buttons/ButtonPlayLocal").GetComponent<Button>();
        btnLogin = bottomButtonsParentObj.transform.Find("Bottom/Buttons/ButtonLoginFB").GetComponent<Button>();
        btnOption = bottomButtonsParentObj.transform.Find("Bottom/Buttons/ButtonOption").GetComponent<Button>();

        btnPlay.onClick.AddListener(() =>
        {
            onPlayClick(btnPlay.gameObject);
        });

        btnLogin.onClick.AddListener(() =>
        {
            onLoginClick(btnLogin.gameObject);
        });

        btnOption.onClick.AddListener(() =>
        {
            onOptionClick(btnOption.gameObject);
        });

        bottomButtonsParentObj.transform.Find("Bottom/Buttons/BuildID").GetComponent<Text>().text = Main.BUILD_ID;

        UpdateButtonFB();
    }


    private void UpdateButtonFB()
    {
        if (FB.IsLoggedIn)
        {
            btnLogin.gameObject.SetActive(false);
        }
    }

    public void onPlayClick(GameObject go)
    {
        if (btnPlay.isActiveAndEnabled)
        {
            // The popup route needs all three: the static flag still set, a loaded user, and an
            // empty Facebook id; any other case continues directly.
            if (ShowFBPopup && datamanager.user != null && datamanager.user.strFBID == string.Empty)
            {
                ShowFBPopup = false;
                if (!Main.isoptionPanelOpened)
                {
                    LoadFBPopup();
                }

                // When the popup route is taken, an active options panel found by this path is
                // destroyed.
                panelOptions = GameObject.Find("UIRoot/PanelOption");
                if (panelOptions != null)
                {
                    if (panelOptions.activeInHierarchy.Equals(true))
                    {
                        GameObject.Destroy(panelOptions);
                    }
                }
            }
            else
            {
                // The parent handler receives OnSceneLoginContinue, which SceneLogin turns into
                // character creation or the map.
                parent.Handle(new Command(Commands.OnSceneLoginContinue, this));
            }
        }
    }

    public void onOptionClick(GameObject go)
    {
        parent.Handle(new Command(Commands.LoadOption, this));
    }


    public void onLoginClick(GameObject go)
    {
        if (FBManager.GetInstance() != null)
        {
            FBManager.GetInstance().CallFBLogin();
        }
        else
            Helper.ShowText("Error Showing FBManager Login Screen");
    }

    protected override void OnLoginComplete()
    {
        btnLogin.gameObject.SetActive(false);

        if (FB.IsLoggedIn)
        {
            btnLogin.gameObject.SetActive(false);
        }
        else
        {
            Helper.ShowText("FB Login Failed!");
            btnLogin.interactable = true;
        }
    }

    private void OnLogout(object sender, EventArgs e)
    {
        // The button comes back only if Facebook really reports no logged-in user when the event
        // fires.
        if (!FB.IsLoggedIn)
        {
            btnLogin.gameObject.SetActive(true);
        }
    }

    private void OnLogout()
    {
        btnLogin.gameObject.SetActive(true);
    }

    public override void Destroy()
    {
        Debug.Log("Destroy Called");
        // These mirror the constructor's subscriptions; the static FBLoggedOut event would
        // otherwise keep a reference to this frame after it is gone.
        dbm.SyncBegin -= OnSyncBegin;
        dbm.SyncEnd -= OnSyncEnd;
        dbm = null;
        FBManager.FBLoggedOut -= OnLogout;
        Helper.Close();
        base.Destroy();
    }

    private void LoadFBPopup()
    {
        GameObject go = (GameObject)GameObject.Instantiate(Resources.Load("UI/UnityUIPrefabs/PanelFBLoginPopup"));
        go.name = "PanelFBLoginPopup";
        Debug.Log("wrapper.name " + wrapper.name);
        go.transform.SetParent(bottomButtonsParentObj.transform.Find("Bottom/Buttons"));
        go.transform.localScale = Vector3.one;
        // The popup is parented under the bottom button row, at a fixed offset below it.
        go.transform.localPosition = new Vector3(0f, -555f, -1f);

        FrameFBloginPopup panel = new FrameFBloginPopup();
        panel.Init("FrameFBloginPopup", parent, go);
        // The popup reuses this frame's parent handler, and its destruction is what moves the
        // login on to the next scene.
        panel.Destroyed += FBFrameDestroyed;
    }

    private void FBFrameDestroyed(UIFrame obj)
    {
        parent.Handle(new Command(Commands.OnSceneLoginContinue, this));
    }


    private void OnSyncBegin()
    {
        Helper.ShowBusy("Retrieving remote player data...");
        btnPlay.interactable = false;
    }

    private void OnSyncEnd()
    {
        Debug.Log("Getting to sync end...");
        Helper.Close();

        // The avatar is reloaded only when one already exists, so it reflects the freshly synced
        // player data.
        if (myAvatar != null)
        {
            LoadAvatar();
        }
        btnPlay.interactable = true;
    }
}
