/*
 * Represents one node on the story map and builds its clickable game object. The constructor
 * resolves the node's quest and parent quest, or for a shop the quest that unlocks shops.
 * GetStatus turns purchases, tickets, level and quest state into a code from 0 to 3. MakeGO maps
 * that code to a prefab name under the node resource folder, using a static cache shared by all
 * locations. Init and Refresh rebuild the object, and a click raises Clicked with this location.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using DBEntities;

public class MapLocation 
{
	private static Session s = Session.GetInstance();
	private static DataManager db = DataManager.GetInstance();
	private static Assets assets = Assets.GetInstance();
	/// <summary>
	/// Shared cache keyed by full prefab path; entries are only added here, never removed.
	/// </summary>
	public static Dictionary<string, GameObject> prefabsList = new Dictionary<string, GameObject>();
	
	public int ID;
	public MapInfo info;
	public Story story;
	public Quest quest;
	public Quest parent;
	public MapLocation parentLocation;
	public Level level;
	private string resourceName = "UI/UnityUIPrefabs/Node/";
	public GameObject go;
	private UnityEngine.UI.Button test;
	public Transform parentRef;
	private AudioMan audioman;
	
	/// <summary>
	/// Last code returned by GetStatus: 0 locked, 1 open, 2 in progress, 3 mastered or let through.
	/// </summary>
	public int status;
	public int lastProgress = -1;
	/// <summary>
	/// Filled by GetStatus with the reason a node is locked; it is not cleared when a later call
	/// unlocks the node.
	/// </summary>
	public string lockedText = string.Empty;
	
	public event Action<MapLocation,bool> Clicked;
	
	public MapLocation(MapInfo mapObject, Story story) {
		this.story = story;
		info = mapObject;
		ID = info.id;
		
		switch(info.type)
		{
			case MapInfoType.Quest:
			case MapInfoType.Boss:
				// Boss and quest nodes use the map id as the quest id; a quest whose parentID is
				// -1 has no parent.
				quest = story.getQuest(info.id);
				if ( quest!= null && quest.parentID != -1)
				{
					parent = story.getQuest(quest.parentID);
				}
				
				break;
			
			case MapInfoType.Shop:
				// A shop's parent is the first quest in the story with unlockShop set, or null if
				// there is none.
				parent = story.quests.Where(p => p.unlockShop == true ).FirstOrDefault();
				break;
			
			default:
				break;
			
		}
	}
	
	/// <summary>
	/// Sets the object's uniform scale: 0.00305 when growing and 0.0025 otherwise, or 0.0018 and
	/// 0.0014 for boss map types and boss quests. The timer event is logged even when there is no
	/// object.
	/// </summary>
	public void grow(bool isGrowing = true){
		if (go != null){
			float growingResizeStandard = 0.00305f;
			float notGrowingResizeStandard = 0.0025f;
			switch(info.type){
				case MapInfoType.Boss:
				growingResizeStandard = 0.0018f;
				notGrowingResizeStandard = 0.0014f;
				break;
				
			}
			
			// boss resizing
			if(quest != null && quest.isBoss)
			{
				growingResizeStandard = 0.0018f;
				notGrowingResizeStandard = 0.0014f;
			}
			
			if ( isGrowing ) {
				if (go != null) {
					go.transform.localScale = new Vector3(growingResizeStandard,growingResizeStandard,growingResizeStandard);
				}
			} else {
				
				go.transform.localScale = new Vector3(notGrowingResizeStandard,notGrowingResizeStandard,notGrowingResizeStandard);
			}
		}
		DebugTimers.registerEvent("SceneMap","MapLocation 4: GrowEnd");
	}
	
	// Calculate the progress of the node
	private int getProgress()
	{
		switch(info.type)
		{
			case MapInfoType.Boss:
			case MapInfoType.Quest:
				// A node without a quest has no progress.
				return quest != null ? quest.GetQuestValue() : 0;
			// Shop progress counts the story's shop items the player owns; for example, owning 2
			// of 5 gives 2.
			case MapInfoType.Shop:
				int itemCount = 0; 
				PlayerData player = DataManager.GetInstance().PlayerData;
		
				List<RewardItem> shopItems = story.shopItems;
				if(shopItems != null)
				{
					for(int i = 0; i < shopItems.Count(); ++i)
					{
						if(player.HasItem(shopItems[i].itemID))
						{
							++itemCount;
						}
					}
				}
				return itemCount;
				default:
				return 0;
		}
	}
	
	public int GetStatus() {
		if ( info == null ) {
			return 0;
		}
		
		// A shop opens once its parent quest is turned in, or at once when it has no parent.
		switch (info.type) {
			case global::MapInfoType.Shop:
				if (parent != null && !parent.IsTurnedIn()) {
					lockedText = "Complete " + parent.name + " to unlock this shop.";
					return 0;
				}
				return 1; // open status
			default:
				if ( quest == null ) {
					lockedText = "Node Template Doesn't exist Report This Error for node " + ID;
					return 0; // closed / locked
				}
				
				//check level
				if( quest.requiredLevel > db.PlayerData.Level )
				{
					// Level is checked before the parent, so a too-low level shows the level
					// message even when the parent is also unfinished.
					lockedText = "You must be level " + quest.requiredLevel + " to unlock this battle. Complete more quests to level up!"; 
					return 0;
				}
				
				if (parent != null) {
					lockedText = "Complete \"" + parent.name + "\" to unlock this quest.";
					
					// A locked parent is passed by owning its story product or any listed bundle,
					// or by holding three or more tickets on the parent's node, counting plain,
					// string and current timer tickets. ToString("00") pads the id, so story 3
					// checks STORY03, and 1 + 1 + 1 tickets pass.
					if (parent.lockedNode)
					{
						bool bCheckPurchases = db.IsProductPurchased("STORY" + parent.storyID.ToString("00"));
						bCheckPurchases = bCheckPurchases || db.IsProductPurchased("SKELETONKEY");
						bCheckPurchases = bCheckPurchases || db.IsProductPurchased("GOLDBOOSTSKELETONKEY");
						bCheckPurchases = bCheckPurchases || db.IsProductPurchased("INTRODRAGONSLAYERPACKAGE");// ADDED SINCE THE DRAGONSLAYER PACKAGE IS ALSO GIVEN WITH THIS
						bCheckPurchases = bCheckPurchases || db.IsProductPurchased("DRAGONSLAYERPACKAGE");
						if ( !bCheckPurchases )
						{
							NodeTicket nt = db.GetNodeTicket(parent.ID);
							if (nt != null && nt.Tickets.Count + nt.strTickets.Count + nt.GetTimerTicketCount(GameTime.CurrentTime) >=3) {
								// gold wings, dashing wings, or ticket count of 3 gives continue
								
							} else {
								return 0;
							}						
						}
					} else {
						if ( !parent.IsTurnedIn() ) {
							// parent isn't complete, block!
							return 0;
						}
					}
				}
				
				if (quest.lockedNode) {
					// For a locked node, owning the story or a listed bundle returns 3 at once;
					// otherwise tickets decide: no ticket record gives 1, fewer than three gives
					// 2, three or more gives 3.
					if (db.IsProductPurchased("STORY" + story.ID.ToString("00")) || db.IsProductPurchased("GOLDBOOSTSKELETONKEY") || db.IsProductPurchased("SKELETONKEY") || db.IsProductPurchased("DRAGONSLAYERPACKAGE") || db.IsProductPurchased("SKELETONKEY") || db.IsProductPurchased("FOUNDER")) {
						return 3; // let-through launch
					}
					
					// Check if this quest is awarded by packages
					NodeTicket nt = db.GetNodeTicket(quest.ID); 
					if (nt == null) {
						return 1; // special/locked
					} else if (nt.Tickets.Count + nt.strTickets.Count + nt.GetTimerTicketCount(GameTime.CurrentTime) < 3) {
						return 2; // partial, progress bar
					} else {
						return 3; // special no locking
					}
				} else {
					// On an unlocked node, a quest value of 0 means open; a non-zero value stays
					// in progress until the quest is turned in.
					if ( quest.GetQuestValue() == 0 ) {
						return 1; // open
					} else {
						// complete and is it turned in?
						if ( quest.IsTurnedIn() ) {
							// mastered
							return 3;
						} else {
							return 2; // in progress
						}
					}
				}
		}
	}


	/*	 ------------------ PARAM INFO FOR MAPLOCATION BELOW ------------------ */

	private GameObject MakeGO()
	{
		// An existing object is kept when progress equals lastProgress. Otherwise its click
		// handler is removed and the object is destroyed before a new one is built.
		if ( go != null ) {
			int progress = getProgress();
			if ( lastProgress == progress ) {
				return go;
			}
			
			// adding a listener, so keep it clean by removing it first
			UIEventListener.Get(go).onClick -= locationClick;
			
			UnityEngine.Object.Destroy(go);
		}
		
		status = GetStatus();
		
		string type = string.Empty;
		string color = string.Empty;
		
		switch (info.type) {
			case global::MapInfoType.Boss:
				type = "Boss";
				break;
			case global::MapInfoType.Shop:
				type = "Chest";
				break;
			default:
				type = "Node";
			
				// A node without a quest stays a plain node.
				if(quest != null && quest.isBoss)
				{
					type = "Boss";
				}
				break;
		}
		// A boss quest always ends as Boss and a required non-boss quest as Node, whatever the map
		// type chose above.
		if(quest != null && quest.isRequired)
		{
			type = "Node";
			if(quest.isBoss)
			{
				type = "Boss";
			}
		}
		
		if (quest != null && quest.isBoss)
		{
			type = "Boss";
		}
		
		switch(status)
		{
			case 1:
				color = "Unlocked";
				break;
			case 2:
				color = "Current";
				break;
			case 3:
				color = "Mastered";
				break;
			default:
				color = "Gray";
				break;
		}
		
		if (type == string.Empty && color == string.Empty) {
			return null;
		}

		// The prefab path joins folder, type and colour, for example
		// UI/UnityUIPrefabs/Node/BossMastered; the first load through Assets is cached for later
		// instances.
		if (prefabsList.ContainsKey(resourceName + type + color)) {
			go = GameObject.Instantiate(prefabsList[resourceName + type + color]);
		} else {
			AssetResponse asset = assets.GetAsset(resourceName + type + color, null);
			if (asset != null) {
				prefabsList.Add(resourceName + type + color, asset.go);
				go = GameObject.Instantiate(asset.go);
			}
		}

		if (go == null) 
		{
			return null;
		}
		
		if ( status == 2 ) {
			UnityEngine.UI.Slider slider;
			Transform child = null;
			child = go.transform.Find("Slider");
			if (child != null)
			{
				slider = child.GetComponent<UnityEngine.UI.Slider>();
				if ( quest.lockedNode ) {
                    	if ( db.IsProductPurchased("STORY" + story.ID.ToString("00")) ) {
                        	slider.value = 1f;
                    	} else {
                        	// Check if this quest is awarded by packages
                        	NodeTicket nt = db.GetNodeTicket(quest.ID);
                        	if ( nt == null ) {
                            	slider.value = 0f;
                        	} else if ( nt.Tickets.Count + nt.strTickets.Count + nt.GetTimerTicketCount(GameTime.CurrentTime) < 3 ) {
								// Partial ticket progress counts eight hours since the last battle
								// as one ticket and divides by three; for example one plain ticket
								// and four hours gives (0.5 + 1) / 3 = 0.5.
								slider.value = ( (  ( (float) (GameTime.CurrentTime - nt.lastBattleCompleted).TotalHours) /  8 ) +  (nt.Tickets.Count + nt.strTickets.Count) ) / 3f ; // progressbar
                        	} else {
                            	slider.value = 1f; // special no locking
							}
                      	} 
                  	} else {
                    	slider.value = quest.GetQuestProgress(); // progressbar
                  	}
            	}
		}
		
		// Shop nodes label every TextMesh under them with owned items over total, for example 2/5.
		if (info.type == global::MapInfoType.Shop) {
			TextMesh[] shopProgress = go.GetComponentsInChildren<TextMesh>();
			
			// retrieve shop info
			List<RewardItem> shopItems = story.shopItems;
			if(shopItems != null)
			{
				int itemCount = 0; PlayerData player = DataManager.GetInstance().PlayerData;
				for(int i = 0; i < shopItems.Count(); ++i)
				{
					if(player.HasItem(shopItems[i].itemID))
					{
						++itemCount;
					}
				}
			
				foreach (TextMesh obj in shopProgress) {
					obj.GetComponent<TextMesh>().text = itemCount.ToString() + "/" + shopItems.Count().ToString();
				}
			}
		}
		
		// The click handler is added once per build, which matches its removal before a rebuild.
		UIEventListener.Get(go).onClick += locationClick;
		go.name = info.type.ToString() + "_" + ID;
		go.transform.parent = parentRef;
		// The position comes from the map info, at depth 0.6 under parentRef; the node is then set
		// to its resting scale.
		go.transform.localPosition = new Vector3(info.x, info.y, 0.6f);
		if(color == "Unlocked" && info.type == MapInfoType.Quest && quest.isRequired)
		{
			AddTween();
		}
		
		grow(false);
		return go;
	}
	
	public void Init() {
		Clicked = null;
		
		// Locations from a story later than the current one are not built; Init also drops all
		// Clicked subscribers first, unlike Refresh.
		if ( story != null && s.currentStory != null ) {
			// we are currently on an earlier story than
			// where we clicked to go
			if ( s.currentStory.ID < story.ID ) {
				return;
			}
		}
		MakeGO();
	}
	
	public void Refresh() {
		if ( story != null && s.currentStory != null ) {
			// we are currently on an earlier story than
			// where we clicked to go
			if ( s.currentStory.ID < story.ID ) {
				return;
			}
		}
		
		MakeGO();
	}
	
	public void hide() {
		if ( go != null ) {
			go.SetActive(false);
		}
	}
	
	public void show() {
		if ( go != null ) {
			go.SetActive(true);
		}
	}

	/*	 ------------------ EVENT FUNCTIONS FOR MAPLOCATION BELOW ------------------ */
	
	private void locationClick(GameObject go) {
		OnClicked(false);
	}
	
	private void battleClick(GameObject go) {
		OnClicked(true);
	}
	
	protected void OnClicked(bool skip) {
		if ( Clicked != null ) {
			Clicked(this, skip);
		}
	}

	/*	 ------------------ UTILITY FUNCTIONS FOR MAPLOCATION BELOW ------------------ */
	private void AddTween() {
	}
}
