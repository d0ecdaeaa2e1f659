/*
 * A general dialog with three views (busy, single text, and title with description) that reports
 * answers through the static Confirmation.actionCallback. Continue reports true and switches to
 * the busy view without closing. Both close controls report false and destroy the frame. Each Show
 * method picks one view by toggling the three containers, so these methods can only be called
 * after Init has found them.
 */
using UnityEngine;
using UnityEngine.UI;

public class FrameConfirmation : UIFrame
{
    GameObject goBusy;
    GameObject goText;
    GameObject goTitleDesc;

    Button btnClose;
    Button btnContinue;
    Button btnCloseClick;

    public FrameConfirmation()
    {

    }

    public override void Init(string name, ICommandHandler parent, GameObject wrapper)
    {
        base.Init(name, parent, wrapper);

        goBusy = wrapper.transform.Find("Anchor/goBusy").gameObject;
        goText = wrapper.transform.Find("Anchor/goText").gameObject;
        goTitleDesc = wrapper.transform.Find("Anchor/goTitleDesc").gameObject;


        //Button

        btnClose = wrapper.transform.Find("Anchor/ButtonClose").GetComponent<Button>();
        btnClose.onClick.AddListener(() => { this.onCloseClick(btnClose.gameObject); });

        btnContinue = wrapper.transform.Find("Anchor/ButtonContinue").GetComponent<Button>();
        btnContinue.onClick.AddListener(() => { this.onContinueClick(btnContinue.gameObject); });

        btnCloseClick = wrapper.transform.Find("Anchor/ButtonCloseClick").GetComponent<Button>();
        btnCloseClick.onClick.AddListener(() => { this.onCloseClick(btnCloseClick.gameObject); });
    }

    /// <summary>
    /// The frame stays open showing "Processing..."; the code handling the callback must close it,
    /// as FrameAQW does through Confirmation.Close.
    /// </summary>
    void onContinueClick(GameObject go)
    {
        ShowBusy("Processing...");
        if (Confirmation.actionCallback != null)
            Confirmation.actionCallback(true);
    }

    /// <summary>
    /// Shared by both close controls; the callback receives false before the frame is destroyed.
    /// </summary>
    void onCloseClick(GameObject go)
    {
        if (Confirmation.actionCallback != null)
            Confirmation.actionCallback(false);

        Close();
    }

    public void ShowBusy(string text)
    {
        // Hides all three buttons as well, so the player cannot answer again while busy.
        goBusy.SetActive(true);
        goText.SetActive(false);
        goTitleDesc.SetActive(false);

        btnContinue.gameObject.SetActive(false);
        btnCloseClick.gameObject.SetActive(false);
        btnClose.gameObject.SetActive(false);

        goBusy.transform.Find("Label").GetComponent<Text>().text = text;
    }

    /// <summary>
    /// Only btnClose is turned back on; btnContinue and btnCloseClick keep whatever state they had,
    /// for example hidden after ShowBusy.
    /// </summary>
    public void ShowText(string text)
    {
        goBusy.SetActive(false);
        goText.SetActive(true);
        goTitleDesc.SetActive(false);
        btnClose.gameObject.SetActive(true);

        goText.transform.Find("Label").GetComponent<Text>().text = text;
    }

    public void ShowText(string title, string description)
    {
        goBusy.SetActive(false);
        goText.SetActive(false);
        goTitleDesc.SetActive(true);
        btnClose.gameObject.SetActive(true);

        goTitleDesc.transform.Find("LabelTitle").GetComponent<Text>().text = title;
        goTitleDesc.transform.Find("LabelDescription").GetComponent<Text>().text = description;
    }

    public void Close()
    {
        Destroy();
    }
}
