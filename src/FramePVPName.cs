/*
 * A modal frame for building a three-part PVP name from fixed word lists and saving it. The three
 * indices Name1–Name3 point into PVPNames.NameList1–3. The prev/next buttons step an index with
 * wrap-around, and the random button redraws all three; after each change UpdateName rewrites the
 * four labels. Saving sends the indices to DataManager.SavePVPName. The reply arrives on the
 * PVPNameSaved event, which the constructor subscribes to. A successful reply closes the frame and
 * opens the leaderboard, and a failed one shows the server message. Close removes the subscription
 * before destroying the frame.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using DBEntities;

public class FramePVPName : UIFrame {
  private Button btnClose;
  private Button btnRandom;
  private Button btnSave;
  private Text lblName1;
  private Text lblName2;
  private Text lblName3;
  private Text lblNameFull;
  private Button btnNamePrev1;
  private Button btnNamePrev2;
  private Button btnNamePrev3;
  private Button btnNameNext1;
  private Button btnNameNext2;
  private Button btnNameNext3;
  private DataManager db;
  /// <summary>
  /// Name1–Name3 start at 0, so the first UpdateName call shows the first entry of each list. Each
  /// list must therefore hold at least one entry.
  /// </summary>
  private int Name1;
  private int Name2;
  private int Name3;
  private GameObject gameBanner;
  private GameObject scene;


  public FramePVPName() :
    base() {
      UIFrameType = UIFrame.Type.MODAL;
      db = DataManager.GetInstance();
      // The handler stays attached from construction until Close removes it, even across several
      // save attempts.
      db.PVPNameSaved += OnPVPNameSaved;
    }

  public override void Init(string name, ICommandHandler parent, GameObject wrapper) {
    base.Init(name, parent, wrapper);
    // Init expects an object named "scene" in the hierarchy, because its transform is used
    // straight away to look for the banner.
    scene = GameObject.Find("scene");
    // The map banner is hidden while the frame is open and shown again on save or close.
    Transform bannerTransform = scene.transform.Find("PanelMapBanner");
    // gameBanner stays null when the panel is absent, and every later use checks for that.
    gameBanner = bannerTransform != null ? bannerTransform.gameObject : null;
    if (gameBanner != null)
    {
      gameBanner.SetActive(false);
    }
    btnClose = wrapper.transform.Find("Top/ButtonClose").GetComponent<Button>();
    // Each lambda captures the button field and passes its GameObject along; the handlers do not
    // use that argument.
    btnClose.onClick.AddListener(() => { OnCloseClick(btnClose.gameObject); });

    btnRandom = wrapper.transform.Find("Anchor/ButtonRandom").GetComponent<Button>();
    btnRandom.onClick.AddListener(() => { OnRandomClick(btnRandom.gameObject); });

    btnSave = wrapper.transform.Find("Anchor/ButtonSave").GetComponent<Button>();
    btnSave.onClick.AddListener(() => { OnSaveClick(btnSave.gameObject); });

    btnNamePrev1 = wrapper.transform.Find("Anchor/Name1/ButtonPrev").GetComponent<Button>();
    btnNamePrev1.onClick.AddListener(() => { OnNamePrev1Click(btnNamePrev1.gameObject); });

    btnNameNext1 = wrapper.transform.Find("Anchor/Name1/ButtonNext").GetComponent<Button>();
    btnNameNext1.onClick.AddListener(() => { OnNameNext1Click(btnNameNext1.gameObject); });

    btnNamePrev2 = wrapper.transform.Find("Anchor/Name2/ButtonPrev").GetComponent<Button>();
    btnNamePrev2.onClick.AddListener(() => { OnNamePrev2Click(btnNamePrev2.gameObject); });

    btnNameNext2 = wrapper.transform.Find("Anchor/Name2/ButtonNext").GetComponent<Button>();
    btnNameNext2.onClick.AddListener(() => { OnNameNext2Click(btnNameNext2.gameObject); });

    btnNamePrev3 = wrapper.transform.Find("Anchor/Name3/ButtonPrev").GetComponent<Button>();
    btnNamePrev3.onClick.AddListener(() => { OnNamePrev3Click(btnNamePrev3.gameObject); });

    btnNameNext3 = wrapper.transform.Find("Anchor/Name3/ButtonNext").GetComponent<Button>();
    btnNameNext3.onClick.AddListener(() => { OnNameNext3Click(btnNameNext3.gameObject); });

    lblName1 = wrapper.transform.Find("Anchor/Name1/Label").GetComponent<Text>();
    lblName2 = wrapper.transform.Find("Anchor/Name2/Label").GetComponent<Text>();
    lblName3 = wrapper.transform.Find("Anchor/Name3/Label").GetComponent<Text>();
    lblNameFull = wrapper.transform.Find("Anchor/NameFull/Label").GetComponent<Text>();

    // Fills the labels with the starting combination (0, 0, 0) before any click.
    UpdateName();
  }

  private void UpdateName() {
    lblName1.text = PVPNames.NameList1[Name1];
    lblName2.text = PVPNames.NameList2[Name2];
    lblName3.text = PVPNames.NameList3[Name3];
    // The full name is built from the same three indices, so it always matches the three part
    // labels.
    lblNameFull.text = PVPNames.GetName(Name1, Name2, Name3);
  }

  private void OnCloseClick(GameObject go) {
    if (gameBanner != null) {
      gameBanner.SetActive(true);
    }
    Close();
  }

  private void OnRandomClick(GameObject go) {
    // The integer overload of Random.Range excludes its upper bound, so each draw is a valid
    // index. For example, a Count of 5 yields 0 to 4.
    Name1 = UnityEngine.Random.Range(0, PVPNames.NameList1.Count);
    Name2 = UnityEngine.Random.Range(0, PVPNames.NameList2.Count);
    Name3 = UnityEngine.Random.Range(0, PVPNames.NameList3.Count);

    UpdateName();
  }

  private void OnSaveClick(GameObject go) {
    if (gameBanner != null) {
      gameBanner.SetActive(true);
    }
    // The busy indicator stays up until the save reply arrives; Helper.Close dismisses it on
    // success.
    Helper.ShowBusy("Saving Data to Remote Server...");
    // The indices are narrowed to short for the request; they always lie in 0..Count-1.
    db.SavePVPName((short)Name1, (short)Name2, (short)Name3);
  }

  private void OnPVPNameSaved(DBResponsePVPSaveName response) {

    // On failure the frame stays open and subscribed, so the player can change the name and save
    // again.
    if(response.Status) {
      Helper.Close();
      Close();
      UIManager.GetInstance().ShowLeaderboard();
    }
    else {
      Helper.ShowText("Error",response.Message);
    }
  }

  private void OnNamePrev1Click(GameObject go) {
    Debug.Log("Name prev clicked");
    // Count is added before subtracting 1 so that the left operand never goes negative, because C#
    // % keeps the dividend's sign. With Count 10 and index 0: (0 + 10 - 1) % 10 = 9.
    Name1 = (Name1 + PVPNames.NameList1.Count - 1) % PVPNames.NameList1.Count;
    UpdateName();
  }

  private void OnNamePrev2Click(GameObject go) {
    Debug.Log("Name prev 2 clicked");
    Name2 = (Name2 + PVPNames.NameList2.Count - 1) % PVPNames.NameList2.Count;
    UpdateName();
  }

  private void OnNamePrev3Click(GameObject go) {
    Debug.Log("Name prev 3 clicked");
    Name3 = (Name3 + PVPNames.NameList3.Count - 1) % PVPNames.NameList3.Count;
    UpdateName();
  }

  private void OnNameNext1Click(GameObject go) {
    Debug.Log("Name next clicked");
    // Stepping forward wraps to the start. With Count 10 and index 9: 10 % 10 = 0.
    Name1 = (Name1 + 1) % PVPNames.NameList1.Count;
    UpdateName();
  }

  private void OnNameNext2Click(GameObject go) {
    Debug.Log("Name next 2 clicked");
    Name2 = (Name2 + 1) % PVPNames.NameList2.Count;
    UpdateName();
  }

  private void OnNameNext3Click(GameObject go) {
    Debug.Log("Name next 3 clicked");
    Name3 = (Name3 + 1) % PVPNames.NameList3.Count;
    UpdateName();
  }
  public void Close() {
    // The handler is unsubscribed before Destroy so that a late save reply cannot reach a
    // destroyed frame.
    db.PVPNameSaved -= OnPVPNameSaved;
    Destroy();
  }

}
