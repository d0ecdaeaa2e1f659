/*
 * Facebook logout window. Init builds its prefab under the wrapper at z -1 and wires the action
 * and close buttons. The action button logs out through FBManager and replaces the description
 * with a confirmation, but the window stays open; only the close button tweens it away.
 */
using UnityEngine;
using UnityEngine.UI;

public class FrameOptionFB : TweenUIFrame
{
	private Button btnClose;
	private Button btnAction;
	private Text lblDescription;
	public FrameOptionFB()
    {
	}


    public override void Init(string name, ICommandHandler parent, GameObject wrapper)
	{
		GameObject go = ( GameObject ) Object.Instantiate(Resources.Load("UI/UnityUIPrefabs/PanelOptionFB"));
		go.name = "PanelOptionFB";
		go.transform.SetParent(wrapper.transform);
		go.transform.localPosition = new Vector3(0, 0, -1);
		go.transform.localScale = Vector3.one;

		base.Init(name, parent, go);
		
		
		var panel = go.GetComponent<UIPanel>();
		
		btnAction = go.transform.Find("Anchor/ButtonAction").GetComponent<Button>();
        btnAction.onClick.AddListener(() => { this.onActionClick(btnAction.gameObject); });

        btnClose = go.transform.Find("Anchor/ButtonClose").GetComponent<Button>();
		btnClose.onClick.AddListener(() => { this.onCloseClick(btnClose.gameObject); });

		lblDescription = go.transform.Find ( "Anchor/LabelDescription" ).GetComponent < Text > ();
	}

	/// <summary>
	/// The message is set right after the logout call, without waiting for any result.
	/// </summary>
	private void onActionClick ( GameObject go )
	{

        FBManager.GetInstance().CallFBLogout();
		lblDescription.text = "You have been successfully logged out.";
	}

	private void onCloseClick ( GameObject go )
	{
		TweenToClose();
	}	
}
