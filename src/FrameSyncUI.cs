/*
 * Shows a spinning sync indicator while DataManager reports network activity. The constructor
 * subscribes to the start and end events and builds the panel under the current scene's UI root.
 * Init finds the sync button and its rotator and hides the panel until activity starts. Destroy
 * unsubscribes and removes the panel.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FrameSyncUI : UIFrame, IUI {
	private UIPanel panel;
	private Button btnSync;
	private SimpleRotation rotator;
	private DataManager db;
	private UIManager ui;

	public FrameSyncUI () {
		ui = UIManager.GetInstance ();
		db = DataManager.GetInstance();
		db.NetworkActivityStart += DataNetworkActivityStart;
		db.NetworkActivityEnd += DataNetworkActivityEnd;
		// This frame is marked as not closable.
		isClosable = false;
		InstantiatePrefab ();
	}

	public void InstantiatePrefab() {
		wrapper = (GameObject)MonoBehaviour.Instantiate(Resources.Load("UI/UnityUIPrefabs/PanelSync"));
		wrapper.name = "PanelSync";
		wrapper.transform.SetParent(ui.CurrentScene.uiRoot.transform);
		wrapper.transform.localPosition = new Vector3 (0, 0, 0);
		wrapper.transform.localScale = Vector3.one;

	}

	public override void Init(string name, ICommandHandler parent, GameObject wrapper) {
		// The wrapper argument is ignored in favour of the panel the constructor already created.
		base.Init(name, parent, this.wrapper);
		btnSync = this.wrapper.transform.Find("Anchor/ButtonSync").GetComponent<Button>();
		rotator = btnSync.GetComponent<SimpleRotation>();
		this.wrapper.SetActive(false);
	}



	public override void Destroy()
	{
		db.NetworkActivityStart -= DataNetworkActivityStart;
		db.NetworkActivityEnd -= DataNetworkActivityEnd;
		GameObject.Destroy(wrapper.gameObject);
		base.Destroy();
	}

	private void DataNetworkActivityStart(object sender, EventArgs e)
	{
		wrapper.SetActive(true);
		rotator.StartRotate ();
	}

	private void DataNetworkActivityEnd(object sender, EventArgs e)
	{
		wrapper.SetActive (false);
		rotator.EndRotate ();
		// Resetting the rotation makes the icon start upright the next time activity begins.
		btnSync.transform.localRotation = Quaternion.identity;
	}

	public void close()
	{

	}

	public void refresh()
	{

	}
}
