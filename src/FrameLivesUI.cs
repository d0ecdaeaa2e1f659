/*
 * Sets up a lives panel. Init instantiates the lives prefab inside the wrapper and wires its
 * buttons to the shared UI, data and Facebook managers. The request button sends a Facebook life
 * request, the self-request variant also opens the store on the energy entry, and the mailbox
 * button fetches pending requests. Two more buttons switch the main and UI cameras on and off.
 */
using UnityEngine;
using UnityEngine.UI;
using DBEntities;

public class FrameLivesUI : Frame, ICommandHandler,IUI 
{

    private UIPanel panel;
    private Button btnUse;
    private Button btnRequest; 
    private Button btnMailbox;
    private Button btnRequestSelf; 
    private UIManager ui;
    private DataManager db;
    private FBManager fb;

    public FrameLivesUI()
    {
    }

    public override void Init(string name, ICommandHandler parent, GameObject wrapper)
    {
        base.Init(name, parent, wrapper);

        ui = UIManager.GetInstance();
        db = DataManager.GetInstance();
        fb = FBManager.GetInstance();
        
        // The panel prefab sits at z -5 relative to the wrapper with unit scale; the buttons below
        // are looked up by name directly under the wrapper's transform.
        GameObject panelGO = (GameObject)GameObject.Instantiate(Resources.Load("UI/UnityUIPrefabs/PanelLives"));
        panelGO.transform.SetParent(wrapper.transform);
        panelGO.transform.localPosition = new Vector3 (0, 0, -5);
        panelGO.transform.localScale = Vector3.one;

        panel = panelGO.GetComponent<UIPanel> ();
        
        btnUse = this.wrapper.transform.Find("ButtonUse").GetComponent<Button>();
        btnUse.onClick.AddListener(() => onUseClick(btnUse.gameObject));

        btnRequest = this.wrapper.transform.Find("ButtonRequest").GetComponent<Button>();
        btnRequest.onClick.AddListener(() => onRequestClick(btnRequest.gameObject));

        btnMailbox = this.wrapper.transform.Find("ButtonMailbox").GetComponent<Button>();
        btnMailbox.onClick.AddListener(() => onMailboxClick(btnMailbox.gameObject));

        btnRequestSelf = this.wrapper.transform.Find("ButtonRequestSelf").GetComponent<Button>();
        btnRequestSelf.onClick.AddListener(() => onRequestSelfClick(btnRequestSelf.gameObject));

        // These two buttons are wired through UIEventListener rather than Button.onClick; each
        // click flips the camera's enabled flag, so a second click restores it.
        UIEventListener.Get(this.wrapper.transform.Find("ButtonMain").gameObject).onClick +=
            (GameObject gameobject) =>
            {
                Main.MainCamera.enabled = !Main.MainCamera.enabled;
            };

        UIEventListener.Get(this.wrapper.transform.Find("ButtonUI").gameObject).onClick +=
            (GameObject gameobject) =>
            {
                Main.UICamera.enabled = !Main.UICamera.enabled;
            };
    }
    
    private void onRequestClick(GameObject go)
    {        
        fb.SendLifeRequest();
    }

    private void onRequestSelfClick(GameObject go)
    {
        fb.SendLifeRequest();
        // The life request goes out first, then the UI manager gets a store command with this
        // frame as sender and "ENERGY" as the store key.
        ui.Recevier(new CommandLoadStore(this, "ENERGY"));
    }

    private void onMailboxClick(GameObject go)
    {
        fb.getRequests();
    }

    private void onUseClick(GameObject go)
    {

    }

    public void close()
    {
    }

    public void refresh()
    {
    }
}
