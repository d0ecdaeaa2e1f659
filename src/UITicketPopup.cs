/*
 * On Init, instantiates a popup prefab under the wrapper and hooks its buttons; okay and close
 * both destroy it, and an OnClick message raises OnClickEvent.
 */
using UnityEngine;

public class UITicketPopup : Frame
{
	[HideInInspector]
	public delegate void onEvent(UITicketPopup uiTicketScore);
	[HideInInspector]
	public event onEvent OnClickEvent;

	UIButton buttonClose;
	UIButton buttonOkay;
	UIButton buttonFacebook;

	GameObject go;
	UIPanel panel;

	protected string resourceDir = "SceneMap/";
	void Start () {

	}

	public override void Init(string name, ICommandHandler parent, GameObject wrapper){
		base.Init(name, parent, wrapper);

		// load UI klass
		go = (GameObject)GameObject.Instantiate(Resources.Load(resourceDir + "UI/New/Prefabs/TicektPopup"));
		go.transform.SetParent(wrapper.transform);
		// SetParent keeps world scale by default, so the local scale is reset to one to inherit
		// the wrapper's scale.
		go.transform.localScale = Vector3.one;
		buttonClose = go.transform.Find("ButtonClose").GetComponent<UIButton>();
		buttonFacebook = go.transform.Find("ButtonFacebook").GetComponent<UIButton>();
		buttonOkay = go.transform.Find("ButtonOkay").GetComponent<UIButton>();

		UIEventListener.Get(buttonOkay.gameObject).onClick += onButtonOkay;
		UIEventListener.Get(buttonClose.gameObject).onClick += onButtonOkay;
		UIEventListener.Get(buttonFacebook.gameObject).onClick += onButtonFacebook;

	}


	void onButtonFacebook(GameObject go){
	}
	void onButtonOkay(GameObject go){
		// Destroys only the instantiated popup, not this frame; this.go is needed since the
		// parameter shadows the field.
		GameObject.Destroy (this.go);
	}

	void OnClick(){
		if (OnClickEvent != null) {
			OnClickEvent(this);
		}
	}

	public override void Notify(EventGeneric e){
		base.Notify(e);
	}
}
