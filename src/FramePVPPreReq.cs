/*
 * Waits for two independent asynchronous results before opening the leaderboard. One is the
 * Facebook login result on the static FBManager.FBLoginCompleted event; the other is the server
 * token check on DataManager.FBAuthComplete. Each success sets its own flag and calls
 * LoadLeaderboard, which acts only once both flags are set, whichever arrives last. Either failure
 * closes the frame and shows a message. Both handlers are subscribed in the constructor and
 * removed in the Destroy override.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

/// <summary>
/// Frame prereq.
/// 
/// show this popup when attempting to view leader board with no fb connection
/// ask player to connect to fb. when player connects to fb, then show the actual
/// leaderboard popup
/// </summary>
public class FramePVPPreReq : UIFrame {
	private Button btnClose;
  private Button btnConnect;
  private FBManager fbmanager;
  private DataManager db;
  /// <summary>
  /// Both flags start false, so the order in which the two results arrive does not matter.
  /// </summary>
  private bool friendsloaded;
  private bool tokenvalidated;
	
	public FramePVPPreReq() : base() {
		UIFrameType = UIFrame.Type.MODAL;
    fbmanager = FBManager.GetInstance();
    // This event is static, so the handler must be removed in Destroy.
    FBManager.FBLoginCompleted += OnLoginComplete;

    db = DataManager.GetInstance();
    db.FBAuthComplete += OnFBAuthComplete;
	}
	
	public override void Init(string name, ICommandHandler parent, GameObject wrapper) {
		base.Init(name, parent, wrapper);
    Debug.Log("wrapper "+wrapper.name);
    btnClose = wrapper.transform.Find("Top/ButtonClose").GetComponent<Button>();
    btnClose.onClick.AddListener(() => { onCloseClick(btnClose.gameObject); });
    btnConnect = wrapper.transform.Find("Fore/ButtonConnect").GetComponent<Button>();
    btnConnect.onClick.AddListener(() => { onConnectClick(btnConnect.gameObject); });

  }

	private void onCloseClick(GameObject go) {
		Close();
	}

  private void onConnectClick(GameObject go) {
    // Disabled to block a second login call while one is pending. It is not re-enabled, because a
    // failed login closes the frame.
    btnConnect.interactable = false;
    fbmanager.CallFBLogin();
  }

  private void OnLoginComplete() {

    if(FBManager.IsLoggedIn) { //Successful login
      OnAppUsersLoaded();
    }
    else {
      Debug.Log("Login Failed: ");
      Close();
      Helper.ShowText("FB Login Failed!");
    }

  }

  private void OnAppUsersLoaded() {
    friendsloaded = true;
    LoadLeaderboard();
  }

  private void OnFBAuthComplete(bool status) {
    if(!status) {
      Close();
      Helper.ShowText("Error","Server could not be reached at this time. Please try again later.");
    }
    else {
      tokenvalidated = true;
      LoadLeaderboard();
    }
  }

  private void LoadLeaderboard() {
    // For example, if login succeeds first, only friendsloaded is set and nothing opens until the
    // auth result sets tokenvalidated.
    if(friendsloaded && tokenvalidated) {
      Close();
      UIManager.GetInstance().ShowLeaderboard();
    }
  }

	public void Close() {

		Destroy();
	}

  /// <summary>
  /// Close leads here, so every exit path removes both event handlers.
  /// </summary>
  public override void Destroy() {
    FBManager.FBLoginCompleted -= OnLoginComplete;
    db.FBAuthComplete -= OnFBAuthComplete;
    base.Destroy();
  }
}
