/*
 * A modal popup with four panels: busy, plain text, title with description, and a yes/no confirm.
 * Each Show method calls HideAll first, so only one panel is visible at a time. It then fills that
 * panel's labels by looking up child objects by name. Only ShowConfirm stores a callback, which
 * Yes and No call with true or false, and Close clears it before destroying the frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class FrameHelper : UIFrame
{
	private GameObject goBusy, goText, goTitleDesc, goConfirm;
	private Button btnClose, btnClose1, btnYes, btnNo;

    /// <summary>
    /// This is null until ShowConfirm sets it and again after Close; while null, Yes and No do
    /// nothing.
    /// </summary>
    private Action<Boolean> confirmCallback;

    GameObject checkGameMenuStatus;

    GameObject btnChar, btnEnergy, btnStore, btnOption, btnPVP, uiRoot;

    public FrameHelper()
    {
        UIFrameType = UIFrame.Type.MODAL;

        isClosable = false;
    }

	public override void Init (string name, ICommandHandler parent, GameObject wrapper)
	{
        uiRoot = GameObject.Find("UIRoot");
        checkGameMenuStatus = GameObject.Find("UIRoot/PanelMapMenu");

        base.Init (name, parent, wrapper);

		goBusy = wrapper.transform.Find("Anchor/goBusy").gameObject;
		goText = wrapper.transform.Find("Anchor/goText").gameObject;
		btnClose = this.wrapper.transform.Find("Anchor/goText/ButtonClose").GetComponent<Button>();
		btnClose.onClick.AddListener(()=>{this.onCloseClick(btnClose.gameObject); });

		goTitleDesc = this.wrapper.transform.Find ("Anchor/goTitleDesc").gameObject;
		btnClose1 = this.wrapper.transform.Find("Anchor/goTitleDesc/ButtonClose").GetComponent<Button>();
		btnClose1.onClick.AddListener(()=>{this.onCloseClick(btnClose1.gameObject); });

		goConfirm = wrapper.transform.Find("Anchor/goConfirm").gameObject; 

		btnYes = this.wrapper.transform.Find("Anchor/goConfirm/ButtonYes").GetComponent<Button>();
		btnYes.onClick.AddListener(()=>{this.onYesClick(btnYes.gameObject); });
		btnNo = this.wrapper.transform.Find("Anchor/goConfirm/ButtonNo").GetComponent<Button>();
		btnNo.onClick.AddListener(()=>{this.onNoClick(btnNo.gameObject); });


	}

	private void onCloseClick(GameObject go)
	{
		    Close();
	}

	/// <summary>
	/// The callback is not cleared and the frame stays open, so each further click calls it again
	/// until the caller closes the frame.
	/// </summary>
	private void onYesClick(GameObject go)
	{
		if (confirmCallback != null)
			confirmCallback(true);
	}

	private void onNoClick(GameObject go)
	{
		if (confirmCallback != null)
			confirmCallback(false);
	}
		
	public void ShowBusy(String text)
	{
		HideAll();

		goBusy.SetActive(true);
		goBusy.transform.Find("Label").GetComponent<Text>().text = text;
	}

	public void ShowText(String text)
	{
		HideAll();

		goText.SetActive(true);
		goText.transform.Find("Label").GetComponent<Text>().text = text;
	}

    public void ShowText(String title, String description)
    {
        HideAll();

        goTitleDesc.SetActive(true);
        goTitleDesc.transform.Find("LabelTitle").GetComponent<Text>().text = title;
        goTitleDesc.transform.Find("LabelDescription").GetComponent<Text>().text = description;
    }

    /// <summary>
    /// The callback replaces any earlier one, so only the most recent confirm receives the answer.
    /// </summary>
    public void ShowConfirm(String title, String description, String btnYesText, String btnNoText, Action<Boolean> callback)
    {
        HideAll();

		goConfirm.SetActive(true);
        goConfirm.transform.Find("LabelTitle").GetComponent<Text>().text = title;
        goConfirm.transform.Find("LabelDescription").GetComponent<Text>().text = description;
		goConfirm.transform.Find("ButtonYes/Label").GetComponent<Text>().text = btnYesText;
		goConfirm.transform.Find("ButtonNo/Label").GetComponent<Text>().text = btnNoText;

        confirmCallback = callback;
    }

    /// <summary>
    /// Hides all four panels so that the Show method that called it can turn on exactly one.
    /// </summary>
    private void HideAll()
    {
        goBusy.SetActive(false);
        goText.SetActive(false);
        goTitleDesc.SetActive(false);
        goConfirm.SetActive(false);

	}

	public void Close()
	{
		this.confirmCallback = null;
		Destroy ();

	}

}
