/*
 * Modal popup for Facebook login. Connect disables itself and calls FBManager.CallFBLogin. The
 * FBManager.FBLoginCompleted event, subscribed in the constructor, later closes the popup and
 * shows a failure message when FB.IsLoggedIn is false. Both close paths go through Destroy, which
 * removes that subscription.
 */
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;

public class FrameFBloginPopup : UIFrame
{
	private Button btnConnect;
	private Button btnClose;
	private FBManager fb;

	public FrameFBloginPopup()
	{
		UIFrameType = UIFrame.Type.MODAL;
		fb = FBManager.GetInstance();
		FBManager.FBLoginCompleted += OnLoginComplete;
	}


	public override void Init(string name, ICommandHandler parent, GameObject wrapper)
	{
		base.Init(name, parent, wrapper);
		btnConnect = wrapper.transform.Find("Anchor/ButtonConnect").GetComponent<Button>();
		btnConnect.onClick.AddListener(() => { onConnectClick(btnConnect.gameObject); });

		btnClose = wrapper.transform.Find("Anchor/ButtonClose").GetComponent<Button>();
		btnClose.onClick.AddListener(()=> { onCloseClick(btnClose.gameObject); });
	}

	void onCloseClick(GameObject go)
	{
		Close();
	}

	void onConnectClick(GameObject go)
	{
		// The popup stays open until OnLoginComplete closes it.
		btnConnect.interactable = false;
		fb.CallFBLogin();
	}

	void OnLoginComplete()
	{
		// Closing first unsubscribes this handler through Destroy; the login check after it still
		// reads the static FB state.
		Close();
		if(!FB.IsLoggedIn)
		{
			Helper.ShowText("FB Login Failed");
		}
	}

	public void Close()
	{
		Destroy();
	}

	public override void Destroy ()
	{
		FBManager.FBLoginCompleted -= OnLoginComplete;
		base.Destroy ();
	}
}
