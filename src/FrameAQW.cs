/*
 * Shows a panel that takes a username and password and, once the player confirms in the shared
 * Confirmation dialog, asks DataManager to link that account. Init builds the panel from a prefab
 * and wires its buttons. onActionClick checks the fields and opens the dialog, and confirmed
 * subscribes to DataManager's link events and starts the request. callback and failback
 * unsubscribe those handlers again. Every exit goes through the tweening flag, so the close tween
 * and refreshCallback run at most once per panel.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class FrameAQW : TweenUIFrame
{
    InputField lblUsername;
    InputField lblPassword;

    Button btnClose;
    Button btnAction;
    Button btnTx;

    bool beenLinked;

    DataManager db = DataManager.GetInstance();
    UIManager ui = UIManager.GetInstance();

    /// <summary>
    /// Set by whichever close path runs first; later clicks or link events then skip both
    /// TweenToClose and refreshCallback.
    /// </summary>
    bool tweening;

    /// <summary>
    /// Optional action supplied by the opener; each close path calls it when it is not null.
    /// </summary>
    public Action refreshCallback;

    public FrameAQW()
    {

    }
    public override void Init(string name, ICommandHandler parent, GameObject wrapper)
    {
        // The prefab is created here and parented under wrapper, and that new object, not wrapper,
        // is handed to base.Init, so the base frame manages the panel itself.
        GameObject go = (GameObject)GameObject.Instantiate(Resources.Load("UI/UnityUIPrefabs/AQWLink/PanelAQWLink"));
        go.name = "PanelAQWLink";
        go.GetComponent<Canvas>().worldCamera = Camera.main;
        go.transform.SetParent(wrapper.transform);
        go.transform.position = new Vector3(0, 0, -3);
        go.transform.localScale = Vector3.one;

        base.Init(name, parent, go);

		Debug.Log("TESTING!!!!!!");

        btnAction = go.transform.Find("Anchor/Unlinked/ButtonAction").GetComponent<Button>();
        btnAction.onClick.AddListener(() => { this.onActionClick(btnAction.gameObject); });

        btnClose = go.transform.Find("Anchor/Unlinked/ButtonClose").GetComponent<Button>();
        btnClose.onClick.AddListener(() => { this.onCloseClick(btnClose.gameObject); });

		lblUsername = go.transform.Find("Anchor/Unlinked/LabelUsername").GetComponent<InputField>();
		lblPassword = go.transform.Find("Anchor/Unlinked/LabelPassword").GetComponent<InputField>();
    }

    void onActionClick(GameObject go)
    {
        // Only an exactly empty field is rejected; text made of spaces passes.
        if(lblUsername.text == string.Empty)
        {
            UIManager.GetInstance().Notify("Enter Username");
            return;
        }
        if(lblPassword.text == string.Empty)
        {
            UIManager.GetInstance().Notify("Enter Password");
            return;
        }
        
        Confirmation.ShowText("Linking to an AQW Account is non-reversable.  Are you SURE!?");
        // confirmed receives the dialog's answer, true for continue and false for close.
        Confirmation.setCallback(confirmed);
    }

    void confirmed(bool isConfirmed)
    {
        // Unhooks itself first, so a later answer from the shared dialog does not reach this frame
        // again.
        Confirmation.removeCallback(confirmed);
        Confirmation.Close();
        Debug.Log("FrameAQW.confirmed" + isConfirmed);
        // The handlers are attached before LinkAQWAccountToFounder runs, so a result raised during
        // that call still reaches callback or failback.
        db.AQWLinked += callback;
		db.AQWLinkFailed += failback;
        if (isConfirmed)
        {
            db.LinkAQWAccountToFounder(lblUsername.text, lblPassword.text);
        }

        if (!tweening)
        {
            tweening = true;
            TweenToClose();
            if (refreshCallback != null)
                refreshCallback();
        }
    }

	void failback()
	{
        Debug.Log("failback.");
		db.AQWLinked -= callback;
		db.AQWLinkFailed -= failback;
        if (!tweening)
        {
            tweening = true;
            TweenToClose();
            if (refreshCallback != null)
                refreshCallback();
        }
	}

	/// <summary>
	/// success and canLink are only logged; both handlers are removed so one link attempt delivers
	/// one result.
	/// </summary>
	void callback(bool success, bool canLink)
	{
		db.AQWLinked -= callback;
		db.AQWLinkFailed -= failback;
		Debug.Log("Callback " + success + " | " + canLink);
        if (refreshCallback != null)
            refreshCallback();
        if (!tweening)
        {
            tweening = true;
            TweenToClose();
        }
	}

    void onCloseClick(GameObject go)
    {
        if (!tweening)
        {
            tweening = true;
            TweenToClose();
            if (refreshCallback != null)
                refreshCallback();
        }
    }
}
