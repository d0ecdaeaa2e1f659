/*
 * Options window. Init builds the option panel prefab under the wrapper, hides the avatar, wires
 * the close and quality buttons and fills the grid with rows for restoring purchases, Facebook
 * connect or logout, the help site and support data. The Facebook row's title follows the login
 * state through static FBManager events, which the constructor subscribes and Destroy removes.
 * Opening sets Main.isoptionPanelOpened and closing clears it, and Destroy shows the avatar again.
 */
using Facebook.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FrameOption : TweenUIFrame, IPointerEnterHandler, IPointerExitHandler
{
    private UIPanel panelClip;

    private VerticalLayoutGroup grid;

    private Button btnClose;

    private Button btnQuality;
    private Text labelQuality;
    private Text qualityText;

    /// <summary>
    /// Row prefab loaded once in Init; InitOptions clones it for each row.
    /// </summary>
    private Object itemPrefab;

    private Camera uiCamera;
    private Camera clipCamera;

    private DataManager db = DataManager.GetInstance();
    private UIManager ui = UIManager.GetInstance();
    
    private FBManager fbmanager;
    private UIOptionItem uiItemFB, uiItemAQW, uiItemHelp;
    public UIOptionItem uiItemCharacters { get; private set; }

    private bool setText = false;

    /// <summary>
    /// Login and logout share one handler because it only rereads FB.IsLoggedIn.
    /// </summary>
    public FrameOption()
    {
        fbmanager = FBManager.GetInstance();
        FBManager.FBLoginCompleted += OnLoginComplete;
        FBManager.FBLoggedOut += OnLoginComplete;
    }

    /// <summary>
    /// Rebuilds the rows after a restore attempt ends, whether it failed or finished.
    /// </summary>
    private void RestoreTransactionsFailed(string error)
    {
        this.InitOptions();
    }
    private void RestoreTransactionsFinished()
    {
        this.InitOptions();
    }

    public override void Init(string name, ICommandHandler parent, GameObject wrapper)
    {
        Main.isoptionPanelOpened = true;
		var go = ( GameObject ) Object.Instantiate(Resources.Load("UI/UnityUIPrefabs/PanelOption"));
		UIManager.ToggleAvatar ( false );
        go.name = "PanelOption";
        go.transform.SetParent(wrapper.transform);
        go.transform.localPosition = new Vector3(0, 0, 20);
        go.transform.localScale = Vector3.one;
		go.GetComponent<Canvas>().worldCamera = Camera.main;
        // The base frame is given the instantiated panel, not the wrapper that was passed in.
        base.Init(name, parent, go);

        itemPrefab = Resources.Load("UI/UnityUIPrefabs/UIOptionItem");
        
        var panel = go.GetComponent<UIPanel>();

        grid = go.transform.Find("Anchor/PanelClip/OptionsContents/Grid").GetComponent<VerticalLayoutGroup>();
        
        btnClose = go.transform.Find("Anchor/ButtonClose").GetComponent<Button>();
        btnClose.onClick.AddListener(() => { this.onCloseClick(btnClose.gameObject); });
        
        btnQuality = go.transform.Find("Anchor/ButtonQuality").GetComponent<Button>();
        btnQuality.onClick.AddListener(() => { this.onQualityClick(btnQuality.gameObject); });
        
        labelQuality = go.transform.Find("Anchor/ButtonQuality/LabelQuality").GetComponent<Text>();
        qualityText = go.transform.Find("Anchor/ButtonQuality/Label").GetComponent<Text>();

        // InitOptions sets the same label again at its end.
        setQualityText();

        InitOptions();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        qualityText.color = new Color((float)0.5, (float)0.5, (float)0.5);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        qualityText.color = Color.white;
    }

    /// <summary>
    /// Can run more than once, so it clears the grid first. Old rows are deactivated at once
    /// because Object.Destroy only takes effect at the end of the frame, and this keeps old and new
    /// rows from showing together.
    /// </summary>
    private void InitOptions()
    {
        foreach (Transform child in grid.transform)
        {
            child.gameObject.SetActive(false);
            Object.Destroy(child.gameObject);
        }
        var instance = (GameObject)Object.Instantiate(itemPrefab);
        // The numeric prefix in each row name follows the order the rows are added: restore,
        // Facebook, help, support.
        instance.name = "01Option_RestoreTransactions";
        instance.transform.SetParent(grid.transform);
        instance.transform.localPosition = Vector3.zero;
        instance.transform.localScale = Vector3.one;

        var uiOptionItem = instance.GetComponent<UIOptionItem>();
        uiOptionItem.Title.text = "Restore Purchases";
        uiOptionItem.Icon.GetComponent<Image>().sprite = Main.images[38];
        uiOptionItem.Clicked += OnRestoreClick;

        instance = (GameObject)Object.Instantiate(itemPrefab);
        instance.name = "02Option_Logout";
        instance.transform.SetParent(grid.transform);
        instance.transform.localPosition = Vector3.zero;
        instance.transform.localScale = Vector3.one;

        uiItemFB = instance.GetComponent<UIOptionItem>();
        // The title shows the login state at build time; OnLoginComplete updates it afterwards.
        uiItemFB.Title.text = FB.IsLoggedIn ? "Logout" : "Connect";
        uiItemFB.Icon.name = "FB-Icon";
        uiItemFB.Icon.GetComponent<Image>().sprite = Main.images[49];

        uiItemFB.Clicked += OnFBClick;

        instance = (GameObject)Object.Instantiate(itemPrefab);
        instance.name = "03Option_Help";
        instance.transform.SetParent(grid.transform);
        instance.transform.localPosition = Vector3.zero;
        instance.transform.localScale = Vector3.one;

        uiItemHelp = instance.GetComponent<UIOptionItem>();
        uiItemHelp.Title.text = "FAQ / Help website";
        uiItemHelp.Icon.name = "questActive";
        uiItemHelp.Icon.GetComponent<Image>().sprite = Main.images[105];

        uiItemHelp.Clicked += OnHelpClick;

        instance = (GameObject)Object.Instantiate(itemPrefab);
        instance.name = "04Option_SendSupportInfo";
        instance.transform.SetParent(grid.transform);
        instance.transform.localPosition = Vector3.zero;
        instance.transform.localScale = Vector3.one;

        uiOptionItem = instance.GetComponent<UIOptionItem>();
        uiOptionItem.Title.text = "Send Support Data";
        uiOptionItem.Icon.GetComponent<Image>().sprite = Main.images[39];

        uiOptionItem.Clicked += OnSupportClick;

        setQualityText();
    }

    private void OnSupportClick(UIOptionItem obj)
    {
        SupportSend.SendSupprt();        
    }

    private void setQualityText()
    {
        labelQuality.text = (Main.halfRes ? "Low" : "High");
    }

    private void onQualityClick(GameObject go)
    {
        // Flips the flag, refreshes the label and saves the bool's string form under the halfRes
        // key.
        Main.halfRes = !Main.halfRes;
        labelQuality.text = (Main.halfRes ? "Low" : "High");
        PlayerPrefs.SetString("halfRes", Main.halfRes.ToString());
    }

    private void OnLinkClick(UIOptionItem obj)
    {
        ui.LoadFrameAQW();
    }

    private void OnHelpClick(UIOptionItem obj)
    {
        Application.OpenURL("http://help.example/Help/");
    }

    private void OnRestoreClick(UIOptionItem uiItem)
    {
        Debug.Log("OnRestoreClick");
        UIManager.GetInstance().LoadFrameOptionRestore();
    }

    /// <summary>
    /// When logged in, opens the Facebook option window; otherwise it starts a login, and the login
    /// event then retitles the row.
    /// </summary>
    private void OnFBClick(UIOptionItem uiItem)
    {
        Debug.Log("OnLogoutClick");
        if (FB.IsLoggedIn)
        {
            UIManager.GetInstance().LoadFrameFrameOptionFB();
        }
        else
        {
            FBManager.GetInstance().CallFBLogin();
        }
    }

    private void onCloseClick(GameObject go)
    {
        // The flag is cleared here, before the close tween starts, and not in Destroy.
        Main.isoptionPanelOpened = false;
        TweenToClose();
    }

    private void OnLoginComplete()
    {
        uiItemFB.Title.text = FB.IsLoggedIn ? "Logout" : "Connect";
    }

    /// <summary>
    /// The FBManager events are static, so an attached handler would keep this frame reachable and
    /// keep calling into its rows after teardown.
    /// </summary>
    public override void Destroy()
    {
        base.Destroy();
        FBManager.FBLoginCompleted -= OnLoginComplete;
        FBManager.FBLoggedOut -= OnLoginComplete;

		UIManager.ToggleAvatar ( true );
    }
}
