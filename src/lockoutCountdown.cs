using UnityEngine;
using System;
using UnityEngine.UI;
using DBEntities;

class lockoutCountdown : MonoBehaviour {
	private NodeTicket tickets = null;	//Node tickets 
	private bool isReady = false;
	private float lastTime;
	private Text lbl;
	public delegate void Callback ();
	public Callback cb;
	DateTime nextTicket;

	private void Start () {
	}

	public void init (Text lbl, Callback cb,NodeTicket tickets) {
		this.lbl = lbl;
		this.cb = cb;
		this.tickets = tickets;


		int ticketsToChargeBackTo = 0;
		DateTime a = tickets.lastBattleCompleted;
		TimeSpan currentTime = GameTime.CurrentTime - tickets.lastBattleCompleted ;	//trừ lastbattle và thời gian hiện tại
		// This counts whole 8-hour windows since the last battle. Example: 17.5 hours gives 2.
		var amt = Mathf.FloorToInt((float)currentTime.TotalHours / 8.0f); //find in 8 hour

		if (amt > 0) {
			ticketsToChargeBackTo += amt;
		}
		// From three windows on, no countdown starts and isReady stays false.
		if (amt >= 3) {
			ticketsToChargeBackTo = 3;
		} else {
			// Example: with 2 windows the current one began 16 hours after the last battle, so the
			// next key comes at 24 hours.
			DateTime startOfCurrentWindow = a.AddHours(amt * 8.0f); //gọi start of current window
			nextTicket = startOfCurrentWindow.AddHours(8); //next ticket là sau 8 giờ nữa
			isReady = true;
			refresh();
		}
	}

	private void refresh () {
		TimeSpan diff = nextTicket - GameTime.CurrentTime; //time between next ticket and current time
		if (diff > new TimeSpan(0)) {
			// Hours excludes days, which is fine because diff stays under 8 hours.
			lbl.text = string.Format("{0:0}:{1:00}:{2:00} Until the Next Key", diff.Hours, diff.Minutes, diff.Seconds);
		} else {
			isReady = false;
			if (cb != null) {
				cb();
			}
		}
	}

	void Update () {
		// realtimeSinceStartup is used so the label refreshes once a second even when timeScale is
		// zero.
		if (isReady && Time.realtimeSinceStartup - lastTime >= 1) {
			lastTime = Time.realtimeSinceStartup;
			refresh();
		}
	}
}
