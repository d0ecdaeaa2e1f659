/*
 * A modal frame for upgrades. Init loads the upgrade item prefab, finds the clip panel, grid and
 * close button, and points the clip camera's viewport at the current UI camera, using that
 * camera's orthographic size as the full size. UpdateGrid has an empty body, so no items are
 * built. The close button tweens the frame closed.
 */
using System.Collections;
using SydeTia;
using UnityEngine;
using UnityEngine.UI;
using Hashtable = System.Collections.Hashtable;

public class FrameUpgrade : TweenUIFrame, ICommandHandler, IUI {
	private UIPanel panelClip;
	private UIGrid grid;
	private Button btnClose;
	private Button bgCollider;
	private Object itemPrefab;
	
	private Camera uiCamera;
	private Camera clipCamera;
		
	public FrameUpgrade() {
	}

	public override void Init(string name, ICommandHandler parent, GameObject wrapper) {
		base.Init(name, parent, wrapper);
		UIFrameType = UIFrame.Type.MODAL;
		itemPrefab = Resources.Load("UI/UnityUIPrefabs/UIUpgrade");
		UIPanel panel = wrapper.GetComponent<UIPanel>();
		panelClip = this.wrapper.transform.Find("Anchor/PanelClip").GetComponent<UIPanel>();
		grid = panelClip.transform.Find("Grid").GetComponent<UIGrid>();
		btnClose = this.wrapper.transform.Find("Anchor/ButtonClose").GetComponent<Button>();
		btnClose.onClick.AddListener(() => onCloseClick(btnClose.gameObject));
		uiCamera = UICamera.currentCamera;
		clipCamera = this.wrapper.transform.Find("Anchor/ClipCamera").GetComponent<Camera>();
		UIViewport viewport = clipCamera.GetComponent<UIViewport>();
		viewport.sourceCamera = uiCamera;
		// The viewport copies the UI camera's orthographic size as its full size.
		viewport.fullSize = uiCamera.orthographicSize;
		UpdateGrid();
	}

	private void UpdateGrid() {
	}

	/// <summary>
	/// Passes the product's ID to the parent handler as a CommandLoadStore, with this frame as the
	/// source.
	/// </summary>
	private void OnBuyClicked(UIItemUpgrade uiItemUpgrade) {
		parent.Handle(new CommandLoadStore(this, uiItemUpgrade.Product.GetProductID()));
	}

	private void onCloseClick(GameObject go) {
		TweenToClose();
	}
}
