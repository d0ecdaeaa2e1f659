/*
 * Web login frame. Init resets the web data manager and loads game data. The Facebook button stays
 * disabled until that load succeeds. A click starts the Facebook login and disables the button
 * again. A successful login is validated with the server before the parent handler moves on. A
 * failed login or a failed validation re-enables the button.
 */
using Facebook.Unity;
using DBEntities;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class FrameLoginUIWWW : FrameLoginUI
{
    private Button btnLogin;

    public FrameLoginUIWWW()
    {

    }

    public override string PrefabName
    {
        get
        {
            return "UI/UnityUIPrefabs/PanelLoginWWW";
        }
    }

    public override void Init(string name, ICommandHandler parent, GameObject wrapper)
    {
        base.Init(name, parent, wrapper);

        btnLogin = wrapper.transform.Find("Anchor/Buttons/ButtonLoginFB").GetComponent<Button>();
        btnLogin.onClick.AddListener(() =>
        {
            onLoginClick(btnLogin.gameObject);
        });
		btnLogin.interactable=false;
        ((DataManagerWeb)datamanager).Reset();
        datamanager.LoadGameData("Build 001", OnGameDataLoaded);
    }

    public void onLoginClick(GameObject go)
    {
        FBManager.GetInstance().CallFBLogin();
        // This prevents a second login request while the first is pending; OnLoginComplete or
        // onFBTokenValidated re-enables the button on failure.
        btnLogin.interactable = false;
    }

    protected override void OnLoginComplete()
    {
        if (FB.IsLoggedIn)
        {
            datamanager.ValidateFBToken(onFBTokenValidated);
        }
        else
        {
            Debug.Log("Login Failed: ");
            btnLogin.interactable = true;
        }
    }

    private void onFBTokenValidated(DBResponse response)
    {
        // On a failed server validation the button is enabled again, so the player can retry from
        // here.
        if (!response.Status)
        {
            Debug.Log("Auth Failed: " + response.Message);
            btnLogin.interactable = true;
            return;
        }

        parent.Handle(new Command(Commands.OnSceneLoginContinue, this));
    }

    private void OnGameDataLoaded(DBResponse response)
    {
        // A failed game-data load leaves login disabled, but the avatar is still loaded.
        btnLogin.interactable = response.Status;
        LoadAvatar();
    }
}
