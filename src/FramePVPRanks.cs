/*
 * A window that lists every PVP rank in one rich-text label. Ranks below the player's are dark
 * green, the current rank is white, and higher ranks are grey. The progress bar is moved to the
 * current row, and its slider shows progress toward the next rank's threshold. The trophy total is
 * read once in the constructor, so the view reflects the value at creation; UpdateGrid runs once
 * from Init.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class FramePVPRanks : UIFrame {

  public enum LeaderboardMode {
    Global = 0,
    Friends = 1,
  }

  private UIPanel panel;
  private UIPanel panelClip;
  private VerticalLayoutGroup grid;
  private Button btnClose;
  private DataManager db;
  private int trophies;
  /// <summary>
  /// Screen.width is compared exactly against these two widths to choose the row height.
  /// </summary>
  private int minWidth = 768;
	private int maxWidth = 1536;

  public FramePVPRanks() : base() {
    UIFrameType = UIFrame.Type.WINDOW;

    db = DataManager.GetInstance();
    trophies = db.PlayerData.Trophies;
  }

  public override void Init(string name, ICommandHandler parent, GameObject wrapper) {
    base.Init(name, parent, wrapper);
    panel = wrapper.GetComponent<UIPanel>();
    grid = this.wrapper.transform.Find("PanelClip/PanelClipContents/Grid").GetComponent<VerticalLayoutGroup>();
    btnClose = this.wrapper.transform.Find("Top/ButtonClose").GetComponent<Button>();
    btnClose.onClick.AddListener(()=> { onCloseClick(btnClose.gameObject); });

    float anchorY = (float)((float)Screen.height * 0.75 / Screen.width * 2048);
    float anchorX = anchorY - 644;

    UpdateGrid();
  }

  void UpdateGrid() {
    var rank = PVPRanks.currentRank(trophies);
    // Rank ids are 1-based and Map indices are 0-based: id 1 maps to index 0. Map must therefore
    // hold the ranks in id order.
    int current = rank.id - 1;
    wrapper.transform.Find("Top/LabelTotalTrophies").GetComponent<Text>().text = "Total Trophies: "+trophies;

    string info = "<color=#274E07FF>"; //above color
    int gs;
    // Adds every rank below the current one, inside the green color tag.
    for( gs = 0; gs < current; gs++) {
      info += PVPRanks.Map[gs].id + ". " + PVPRanks.Map[gs].label + "\n";
    }

    info += "</color>"; //disable color structure
    info += "<color=#FFFFFFFF>"; //set white for current item
    info += PVPRanks.Map[current].id + ". " + PVPRanks.Map[current].label + "\n";
    info += "</color>"; //disable color structure

    // The grey group is added only when a higher rank exists.
    if(current < PVPRanks.Map.Count - 1) {
      info += "<color=#5E5E5EFF>"; 
      for (var i = current+1; i < PVPRanks.Map.Count; i++) {
        info += PVPRanks.Map[i].id + ". " + PVPRanks.Map[i].label + "\n";
      }
      info += "</color>"; //disable color structure
    }

    Text label = grid.transform.Find("LabelRanks").GetComponent<Text>();

    label.text = info;

    Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(grid.transform);
    Debug.Log(bounds.ToString());

    Vector3 relative = bounds.size;
    float itemsize = relative.y / PVPRanks.Map.Count;
    Debug.Log("Bar currankindex Y "+current);
    Debug.Log("Bar itemsize Y "+itemsize);
    Debug.Log("Bar Y "+current*itemsize);
    
			// The measured row size is replaced by a fixed height: 104 at exactly 768 or 1536
			// pixels wide, and 100 otherwise.
			if ( Screen.width == maxWidth || Screen.width == minWidth ) {
				itemsize = 104;
			} else
			{
				itemsize = 100;
			}
    // With current 2 and itemsize 100, the bar sits at y = -200 + 16 = -184.
    grid.transform.Find("Bar").localPosition = new Vector3(0,-current*itemsize+16,0);

    int trophyProgressCurrent = 0;
    int trophyProgressTotal = 0;
    float sliderValue = 1;

    // At the top rank the label stays "0/0" and the slider is full.
    if(current < PVPRanks.Map.Count-1) {
      trophyProgressCurrent = trophies - rank.trophies;
      trophyProgressTotal = PVPRanks.Map[current+1].trophies - rank.trophies;
      // With a rank threshold of 100, a next threshold of 250 and 160 trophies: 60 / 150 = 0.4.
      sliderValue = trophyProgressCurrent / (float)trophyProgressTotal;
    }

    grid.transform.Find("Bar/LabelXP").GetComponent<Text>().text = trophyProgressCurrent+"/"+trophyProgressTotal;
    grid.transform.Find("Bar/Slider").GetComponent<Slider>().value = sliderValue;
  }

  private void onCloseClick(GameObject go) {
    Close();
  }

  public void Close() {
    Destroy();
  }
}
