/*
 * Lists pending Facebook requests as selectable mail rows and acts on the selected ones.
 * UpdateMail rebuilds the rows from the manager's requests, keeping only senders found among the
 * player's friends, and switches the empty label and action buttons. Each row's selection event
 * drives the select-all check mark. Accepting walks the selected rows, applies each request by its
 * type, deletes the request and destroys its row.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DBEntities;

public class FrameMailbox : TweenUIFrame
{
    private Button btnClose;
	private Button btnSelectAll;
	private Button btnAccept;
	private Image checkMarkSelectAll;
	private Text lblEmpty;
    private Button btnCollider;
    private UIPanel panelClip;

    private VerticalLayoutGroup grid;

	private bool allSelected = false;
	
    private FBManager fb;
    private DataManager db;
    private DBEntities.PlayerData pData;
    private UnityEngine.Object itemPrefab;

    private UnityEngine.Camera uiCamera;

    private Camera clipCamera;

    /// <summary>
    /// Rows currently shown; UpdateMail, accept and Destroy keep it in step with the instantiated
    /// UIMail objects.
    /// </summary>
    private List<UIMail> mails = new List<UIMail>();

    public FrameMailbox ()
    {
        fb = FBManager.GetInstance();
        db = DataManager.GetInstance();
        pData = db.PlayerData;
    }

    public override void Init(string name, ICommandHandler parent, GameObject wrapper)
    {
        base.Init(name, parent, wrapper);
        itemPrefab = Resources.Load("UI/UnityUIPrefabs/UIMail");

		grid = this.wrapper.transform.Find ("Anchor/PanelClip/PanelClipContents/Grid").GetComponent<VerticalLayoutGroup>();
		lblEmpty = this.wrapper.transform.Find ("Anchor/LabelEmpty").GetComponent<Text>();
        
        btnClose = this.wrapper.transform.Find("Anchor/ButtonClose").GetComponent<Button>();
        btnClose.onClick.AddListener(() => onCloseClick(btnClose.gameObject));

        btnCollider = this.wrapper.transform.Find("BGCollider").GetComponent<Button>();
        btnCollider.onClick.AddListener(() => onCloseClick(btnCollider.gameObject));

        btnAccept = this.wrapper.transform.Find("Anchor/ButtonAccept").GetComponent<Button>();
        btnAccept.onClick.AddListener(() => onAcceptClick(btnAccept.gameObject));

        btnSelectAll = this.wrapper.transform.Find("Anchor/ButtonSelectAll").GetComponent<Button>();
        btnSelectAll.onClick.AddListener(() => onSelectAllClick(btnSelectAll.gameObject));
        
		checkMarkSelectAll = btnSelectAll.transform.Find ("SpriteCheckMark").GetComponent<Image>();

		allSelected = false;
		NGUITools.SetActive (checkMarkSelectAll.gameObject, false);

        UpdateMail();

	}

	private void UpdateMail()
    {
        // Existing rows are destroyed first, so repeated calls do not duplicate entries.
        foreach(UIMail m in mails)
        {
            m.Destroy();
        }
        mails.Clear();

        foreach (FBAPIRequest r in fb.UserRequests)
        {
            Debug.Log(r.from.id);
            DBEntities.FBUser fbUser = pData.GetFBFriend(r.from.id);
            Debug.Log("fbUser " + fbUser);
            if(fbUser == null)
            {
                // Falls back to a lookup by the sender ID parsed as a 64-bit integer, so the ID
                // must be numeric text at this point; a sender found by neither lookup gets no
                // row.
                fbUser = pData.GetFBFriend(Int64.Parse(r.from.id));
            }

            if(fbUser != null)
            {
                GameObject go = (GameObject)GameObject.Instantiate(itemPrefab);

                go.name = "Mail_"+r.request_id;
                go.transform.SetParent(grid.transform);
                go.transform.localPosition = new Vector3(0,0,0);
                go.transform.localScale = Vector3.one;
                

                UIMail m = go.GetComponent<UIMail>();
                m.request = r;
                m.fbUser = fbUser;
                // Subscribed before Init, so selection changes from the row reach
                // OnSelectionChange and update the select-all mark.
                m.SelectionChange += OnSelectionChange;

                m.Init();

                mails.Add(m);
            }
        }
        
        Debug.Log("mails.Count > " + mails.Count);
        // With no rows, both action buttons are disabled through their interactable flag and their
        // BoxCollider and the empty label is shown; one or more rows reverse all of these.
        if (mails.Count == 0)
        {
            Debug.Log("mails.Count enable ");
            lblEmpty.gameObject.SetActive(true);

            btnSelectAll.interactable = false;
            btnAccept.interactable = false;

            btnSelectAll.transform.GetComponent<BoxCollider>().enabled = false;
            btnAccept.transform.GetComponent<BoxCollider>().enabled = false;
        }
        else
        {
            Debug.Log("mails.Count disable ");
            lblEmpty.gameObject.SetActive(false);

            btnSelectAll.interactable = true;
            btnAccept.interactable = true;

            btnSelectAll.transform.GetComponent<BoxCollider>().enabled = true;
            btnAccept.transform.GetComponent<BoxCollider>().enabled = true;
        }

    }
    
    private void OnSelectionChange()
    {
        AllSelected = AreAllSelected();
    }

    /// <summary>
    /// An empty list counts as not all selected, so the check mark stays off when there is nothing
    /// to select.
    /// </summary>
    private bool AreAllSelected()
    {
        if (mails.Count == 0)
            return false;

		foreach(UIMail m in mails)
        {
            if(!m.Selected)
            {
                return false;
            }
        }
        return true;
    }

	private bool AllSelected
	{
		get
		{
			return allSelected;
		}
		set
        {
			allSelected = value;
			// The setter keeps the check mark's visibility in step with the flag.
			NGUITools.SetActive (checkMarkSelectAll.gameObject, allSelected);
		}
	}

    private void AcceptMail(UIMail mail)
    {
        FBAPIRequest request = mail.request;
        // Type 0 sends a life back to the sender, 1 adds a life locally, 2 sends a ticket for the
        // given node, and 3 stores the sender's ticket for that node; any other type does nothing
        // here but is still deleted below.
        switch (request.dataObj.type)
        {
            case 0:
                fb.SendLife(request.from.id);
                break;
            case 1:
                db.AddLife(null);
                break;
            case 2:
                fb.SendTicket(request.from.id, request.dataObj.nodeid);
                break;
            case 3:
                db.AddFBNodeTicket(request.dataObj.nodeid, request.from.id, (DBRequestCallback)null);
                break;
        }

        Debug.Log("Delete this request: " + request.request_id);
        fb.deleteRequest(request.request_id);

        mail.gameObject.SetActive(false);
        GameObject.Destroy(mail.gameObject);
    }

    private void onSelectAllClick(GameObject go)
    {
		// Toggles against the current state: if all rows were selected every row is cleared,
		// otherwise only unselected rows are set, e.g. with 2 of 3 selected just the third
		// changes.
		bool wasAllSelected = AllSelected;
		foreach (UIMail m in mails) {
			if(m.Selected == wasAllSelected)
            {
				m.Selected = !wasAllSelected;
			}
		}
	}

    private void onAcceptClick(GameObject go)
    {
        // Walks backwards so RemoveAt does not shift rows still to be checked; e.g. with A and C
        // of [A, B, C] selected, C is removed at index 2, then A at index 0.
        for(int i=mails.Count-1; i>=0; i--)
        {
            if(mails[i].Selected)
            {
                AcceptMail(mails[i]);
                mails.RemoveAt(i);
            }
        }
    }

    private void onCloseClick(GameObject go)
    {
        TweenToClose();
	}

    public override void Destroy()
    {
        foreach(UIMail m in mails)
        {
            m.Destroy();
        }
        mails.Clear();

        base.Destroy();
    }

}
