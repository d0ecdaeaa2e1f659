/*
 * Runs the energy (lives) window. Init finds the close, buy, ask and founder buttons under the
 * wrapper's "Anchor" child and wires each click to a handler. It then hides the founder button
 * according to stored purchase records and caches the two labels. Update is called repeatedly and
 * assumes Init has already run, because it writes to those labels. Each time, it reads lives and
 * max lives from DataManager, shows the count and a countdown while below the maximum, and outside
 * debug mode shows the buy button only at zero lives. The handlers forward to the UIManager store
 * command, the FBManager life request or the closing tween.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class FrameEnergy : TweenUIFrame {
  private Button btnClose, btnBuy, btnAsk, btnFounder;
  private Text lblEnergyCount, lblEnergyRengen;
  private UIManager ui;
  private DataManager db;
  private FBManager fb;
  private int testvalue = 1000;
  public FrameEnergy() {
    ui = UIManager.GetInstance();
    db = DataManager.GetInstance();
    fb = FBManager.GetInstance();
  }

  override public void Init(string name, ICommandHandler parent, GameObject wrapper) {
    base.Init(name, parent, wrapper);
    btnClose = this.wrapper.transform.Find("Anchor/ButtonClose").GetComponent<Button>();
    btnClose.onClick.AddListener(
      delegate() {
        onCloseClick(btnClose.gameObject);
      }
    );
    btnBuy = this.wrapper.transform.Find("Anchor/ButtonBuy").GetComponent<Button>();
    btnBuy.onClick.AddListener(
      delegate() {
        onBuyClick(btnBuy.gameObject);
      }
    );
    btnAsk = this.wrapper.transform.Find("Anchor/ButtonAsk").GetComponent<Button>();
    btnAsk.onClick.AddListener(
      delegate() {
        onAskClick(btnAsk.gameObject);
      }
    );
    
    btnFounder = this.wrapper.transform.Find("Anchor/ButtonFounder").GetComponent<Button>();
    btnFounder.onClick.AddListener(
      delegate() {
        onFounderClick(btnFounder.gameObject);
      }
    );
    
    // The founder button is hidden if any of these three products is recorded as purchased.
    if(db.IsProductPurchased("UNLIMITEDENERGY") || db.IsProductPurchased("FOUNDER") || db.IsProductPurchased("DRAGONSLAYERPACKAGE")){
      btnFounder.gameObject.SetActive(false);
    }
    
    // GetInt returns 0 when the key was never saved, so the button stays visible unless exactly 20
    // was stored.
    int isPurchased = PlayerPrefs.GetInt("UnlimitedEnergyPurchasedStatus");
    Debug.Log("test "+isPurchased);
    if(isPurchased == 20){
      btnFounder.gameObject.SetActive(false);
    }

    lblEnergyCount = this.wrapper.transform.Find("Anchor/LabelEnergyCount").GetComponent<Text>();
    lblEnergyRengen = this.wrapper.transform.Find("Anchor/LabelEnergyRegen").GetComponent<Text>();
  }
  
  override public void Update() {
    int lives = db.GetLives();
    int maxlives = db.GetMaxLives();
    lblEnergyCount.text = lives.ToString()+"/"+maxlives;
    // The regen label is visible only while lives are below the maximum; at or above it, the timer
    // is neither shown nor recomputed.
    lblEnergyRengen.gameObject.SetActive(lives < maxlives);
    if(lives < maxlives) {
      int secs = db.GetNextRegenInSeconds();
      // Minutes and seconds are each padded to two digits, so 125 seconds shows as "02:05".
      lblEnergyRengen.text = "Time till next energy - " +
                                 String.Format("{0:00}:{1:00}", secs/60, secs % 60);
    }
    // In debug mode this line is skipped, so the buy button keeps whatever visibility it already
    // had.
    if (!Main.DEBUG_MODE) btnBuy.gameObject.SetActive(lives == 0);
    // Key A loads the purchase frame, whose return value is discarded, and key S calls
    // Helper.Close.
    if(Input.GetKeyUp(KeyCode.A)) {
      FrameStorePurchased frame = ui.LoadFramePurchase();
    }
    if(Input.GetKeyUp(KeyCode.S)) {
      Helper.Close();
    }
  }
  
  private void onBuyClick(GameObject go) {
    ui.Recevier(new CommandLoadStore(this, "ENERGYREFILL"));
  }

  private void onAskClick(GameObject go) {
    fb.SendLifeRequest();
  }

  private void onFounderClick(GameObject go) {
    // Open windows are cleared first, then the same ENERGYREFILL store command as the buy button
    // is sent.
    ui.ClearWindows();
    ui.Recevier(new CommandLoadStore(this, "ENERGYREFILL"));
  }

  private void onCloseClick(GameObject go) {
    TweenToClose();
  }
}
