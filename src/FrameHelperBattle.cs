/*
 * Shows battle messages in one shared popup. The static ShowText loads the frame through UIManager
 * on first use, subscribes to its Destroyed event, and reuses it for later calls, which only
 * replace the text. When the frame is destroyed, OnFrameDestroyed unsubscribes and clears the
 * instance, so the next call loads a new frame. The instance method turns the marked-up text into
 * a coloured name followed by the rest of the message.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;

public class FrameHelperBattle : UIFrame {

    private static FrameHelperBattle instance;

    private Button btnClose;
    private Text lblTitle, lblText;
    private String tColor = " ", sTitle = " ";

    public FrameHelperBattle()
    {
        UIFrameType = UIFrame.Type.MODAL;
        isClosable = false;
    }

    public override void Init(string name, ICommandHandler parent, GameObject wrapper)
    {
        base.Init(name, parent, wrapper);

        lblText = wrapper.transform.Find("Anchor/LabelText").GetComponent<Text>();
        lblTitle = wrapper.transform.Find("Anchor/LabelTitle").GetComponent<Text>();

        btnClose = wrapper.transform.Find("Anchor/ButtonClose").GetComponent<Button>();
        btnClose.onClick.AddListener(() => { this.onCloseClick(btnClose.gameObject); });
    }

    private void onCloseClick(GameObject go)
    {
        Close();
    }

    /// <summary>
    /// The colour comes from the first "[...]" of the full text, and the first eight characters are
    /// dropped for the body. For "[FF0000]Hero[-] hits" this gives colorCode FF0000 and cMsg
    /// "Hero[-] hits". tColor is "Hero", the text before the first "[" of cMsg, and sTitle is "
    /// hits", the text after its last "]". The label becomes
    /// "&lt;color=#FF0000FF&gt;Hero&lt;/color&gt; hits".
    /// </summary>
    private void showText(string title, string text)
    {
        // big title
        lblTitle.text = title.ToUpper();

        string mystr = text;
        string cMsg = mystr.Substring(8, mystr.Length - 8);

        //START: color code (color text);
        int colorStart = mystr.IndexOf("[");
        int colorEnd = mystr.IndexOf("]");
        string colorCode = (mystr.Substring(colorStart + 1, colorEnd - colorStart - 1));
        //END: color code

        string txtMsg = cMsg;

        Boolean hasTitleChar = cMsg.Contains(']');
        tColor = "";
        sTitle = cMsg;

        if (hasTitleChar)
        {
            int lastIndexTitleText = txtMsg.IndexOf(']');

            // tColor and sTitle are fields reset for each message, so when a message lacks "]" or "["
            // its body is shown without a coloured name.
            sTitle = txtMsg.Substring(txtMsg.LastIndexOf("]") + 1);
        }

        if (cMsg.Contains('['))
        {
            int targetColor = txtMsg.IndexOf('[');

            tColor = txtMsg.Substring(0, targetColor);
        }


        // FF is added as the alpha byte after the six-digit colour for the rich-text colour tag.
        lblText.text = "<color=#" + colorCode + "FF" + ">" + tColor + "</color>" + sTitle;
    }

    public void Close()
    {
        Destroy();
    }


    public static void ShowText(string title, string text)
    {

        if (instance == null)
        {
            instance = UIManager.GetInstance().LoadFrameHelperBattle();
            instance.Destroyed += OnFrameDestroyed;
        }


        instance.showText(title, text);
    }


    /// <summary>
    /// Clearing the instance here makes the next ShowText load a new frame instead of using a
    /// destroyed one.
    /// </summary>
    private static void OnFrameDestroyed(UIFrame f)
    {
        instance.Destroyed -= OnFrameDestroyed;
        instance = null;
    }


}
