/*
 * Builds the map menu bar and keeps its mail button in step with pending Facebook requests. The
 * constructor subscribes to the requests-updated and request-deleted events and instantiates the
 * menu prefab itself, so Init ignores the wrapper it is given and uses the prefab. Each event
 * recomputes the mail badge, and Destroy unsubscribes both handlers.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FrameMapMenuUI : UIFrame
{
	private Image panel;
	private Button btnMail;
    private Text lblMailCount;
    private Button btnPVP;

	private UIManager ui;
    private FBManager fb;

    public FrameMapMenuUI ()
	{
		ui = UIManager.GetInstance ();
        fb = FBManager.GetInstance();

        fb.RequestsUpdated += OnRequestsUpdated;
        fb.RequestDeleted += OnRequestsUpdated;

        InstantiatePrefab();
    }

    public void InstantiatePrefab()
    {
        this.wrapper = (GameObject)GameObject.Instantiate(Resources.Load("UI/UnityUIPrefabs/PanelMapMenu"));
        this.wrapper.name = "PanelMapMenu";
        // The canvas renders through the main camera, and the prefab is parented under the current
        // scene's UI root at the scale given.
        this.wrapper.GetComponent<Canvas>().worldCamera = Camera.main;
        this.wrapper.transform.SetParent(ui.CurrentScene.uiRoot.transform);
        this.wrapper.transform.localPosition = new Vector3(0, 0, 0);
        this.wrapper.transform.localScale = new Vector3(0.004f, 0.004f, -1);
    }

	public override void Init(string name, ICommandHandler parent, GameObject wrapper)
	{
        base.Init(name, parent, this.wrapper);
        

        btnMail = this.wrapper.transform.Find("ButtonMail").GetComponent<Button>();
        btnMail.onClick.AddListener(() => onMailClick(btnMail.gameObject));

        lblMailCount = this.wrapper.transform.Find("ButtonMail/Count/Label").GetComponent<Text>();

        // Hidden until UpdateMail sees at least one pending request.
        btnMail.gameObject.SetActive(false);

        btnPVP = this.wrapper.transform.Find("ButtonPVP").GetComponent<Button>();
        btnPVP.onClick.AddListener(() => onPVPClick(btnPVP.gameObject));
    }
    
    private void onMailClick(GameObject go)
    {
        // The mailbox opens only when no window is current, or the current one is neither modal
        // nor already a mailbox; open windows are cleared first.
        if (!(ui.CurrentWindow != null && (ui.CurrentWindow.UIFrameType == UIFrame.Type.MODAL || ui.CurrentWindow as FrameMailbox != null)))
        {
            ui.ClearWindows();
            ui.LoadMailbox();
        }
    }

    private void onPVPClick(GameObject go)
    {
        ui.ShowLeaderboard();
    }
    
    private void UpdateMail()
    {
        btnMail.gameObject.SetActive(false);

        // With 3 pending requests the badge shows "3" and the button appears; with zero the button
        // stays hidden.
        if (fb.UserRequests.Count > 0)
        {
            lblMailCount.text = fb.UserRequests.Count.ToString();
            btnMail.gameObject.SetActive(true);
        }
        else
        {
            btnMail.gameObject.SetActive(false);
        }
    }

    public override void Destroy()
    {
        fb.RequestsUpdated -= OnRequestsUpdated;
        fb.RequestDeleted -= OnRequestsUpdated;
        base.Destroy();
    }

    private void OnRequestsUpdated(object sender, EXTEventArgs e)
    {
        Debug.Log("OnRequestsUpdated");
        foreach(FBAPIRequest r in fb.UserRequests)
        {
            Debug.Log(r.ToString());
        }
        UpdateMail();
    }
    
}
