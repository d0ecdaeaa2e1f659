/*
 * A store frame that instantiates the upgrade-shop prefab under the given wrapper and hands that
 * instance to FrameStore.Init as the frame's wrapper. It then computes hours since a start time
 * stored in PlayerPrefs and sets flags from the purchase state of a founder product. ShowProduct
 * is overridden to do nothing.
 */
using UnityEngine;
using DBEntities;


public class FramePackagesUpgrade : FrameStore
{
  private const string prefabURI = "UI/UnityUIPrefabs/Store/PanelUpgradeShop";

  private FramePacakgesUpgradesMB mb;
  private GameObject go;
  private GameObject ui;
  private DataManager db;
  private int playtime;

  private bool founder;
  private bool intro;
  private bool gold;
  private bool skeleton;
  private bool energy;

  public FramePackagesUpgrade()
    : base()
  {
    db = DataManager.GetInstance();
  }

  public override void Init(string name, ICommandHandler parent, GameObject wrapper)
  {
    go = (GameObject)GameObject.Instantiate(Resources.Load(prefabURI));
    go.name = "PanelShopUpgradePackages";
    go.GetComponent<Canvas>().worldCamera = Main.MainCamera;
    
    // set game objects
    go.transform.SetParent(wrapper.transform);
    go.transform.localPosition = new Vector3(0f, 0f, -2f);
    go.transform.localScale = Vector3.one;

    mb = go.GetComponent<FramePacakgesUpgradesMB>();
    // The base frame receives the prefab instance rather than the original wrapper.
    base.Init(name, parent, go);

    // get uiroot
    ui = GameObject.Find("UIRoot");

    // get playtime
    string timestr = PlayerPrefs.GetString("IsTimeStarted1_2_1");
    System.TimeSpan dif = System.DateTime.Now - System.DateTime.Parse(timestr);
    double playtime = dif.TotalHours;

    founder = db.IsProductPurchased("FOUDNER");

    // Owning the founder product also sets the skeleton flag.
    if (founder == true)
    {
      skeleton = true;
    }
  }

  public override void ShowProduct(string productIdentifier, string title, string description, string cost) {
  }
}
