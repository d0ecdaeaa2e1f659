/*
 * Holds one story's deserialized data, including quests, boss, battles, levels, map positions and
 * shop items, plus display fields that are excluded from JSON. It picks a battle suited to the
 * player's level and looks up quests and levels by ID. getQuest falls back to the boss and then to
 * a synthesized default quest. Populate forwards to each quest and the boss.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;
using DBEntities;

public class Story{
	
	public int ID;
	public string Name;
	public int NPCID;
	// Tempory holding for NPC Text to determine what kind of NPC to instantiate
	// then add the npc to the mapinfo
	public string NPCText;
	public int requiredStars = 0;
	public int levelMinExpected;
	public int levelMaxExpected;
	public int shopItemCostBase;
	public string ShopName = String.Empty;
	public EntityStatsBaseline npcStatsBase;
    public EntityStatsBaseline npcStatsMax;

	public Quest boss;
	public Quest[] quests;
	public Battle[] battles;

 	public MapInfo[] positions;
	public Level[] levels;

	public List<RewardItem> shopItems;

	[JsonIgnore]
 	public GameObject wrapper;
 	[JsonIgnore]
    public float centery;
    [JsonIgnore]
    public UIPanel panel;

	//these need to be set by SuperStoryDisplay
	public int starCount = -1;

	/// <summary>
	/// Eligible battles are sorted by ascending required level, and a second random offset is
	/// subtracted from the pick, which favors low levels: with 4 eligible battles the threshold is
	/// 0 or 1, index 0 comes up 3 times in 8, and index 3 comes up once.
	/// </summary>
	public Battle GetBattle() 
	{
		PlayerData p = DataManager.GetInstance().PlayerData;
		int currentLevel = p.Level;
		List<Battle> list = new List<Battle> (this.battles);
		List<Battle> searchList = (from b in list
			where b.requiredLevel <= currentLevel
			orderby b.requiredLevel
			select b).ToList();
		
		Battle battle = null;
		if (searchList.Count > 0) {
			int randomThreshold = UnityEngine.Random.Range (0, searchList.Count () / 2);	
			int randomResult = UnityEngine.Random.Range (0, searchList.Count ());	
			randomResult = Mathf.Clamp (randomResult - randomThreshold, 0, searchList.Count () - 1);
			battle = searchList [randomResult];
		}
		// When the player's level allows no battle, any battle is picked uniformly.
		if (battle == null) {
			battle = battles [UnityEngine.Random.Range (0, battles.Length)];
			battle.setIndex ();
		} 
		battle.setIndex ();
		return battle; 
	}

	public void Populate(){
        if (quests == null) {
            return;
        }

		foreach (Quest q in quests) {
			q.Populate ();
		}

		if (boss != null) {
			boss.Populate ();
		}
	}

	public Quest getQuest(int id){
		Quest ret = this.quests == null ? null : (from p in this.quests where p.ID==id select p).FirstOrDefault();
		if(this.boss != null && ret == null && id == boss.ID){ 
			return boss;
		}
                    
		// For an unknown ID, a new quest is built with the requested ID and parentID -1, borrowing
		// battles and reward stats from the first entry of GameData.Quests.
		if(ret == null){
            Quest q = ret = GameData.Quests.Values.FirstOrDefault();
            ret = new Quest(); // empty Quest;
            ret.ID = id;                        
            ret.name = "DEFAULT QUEST";
            ret.isRequired = false;
            ret.battles = q.battles;
            ret.DropCount = 1;
            ret.parentID = -1;
            ret.rewardStats = q.rewardStats;
            ret.Populate();
		}

        return ret;
	}

	/// <summary>
	/// Returns null when no level has the ID.
	/// </summary>
	public Level getLevel(int id){
		Level ret = (from p in this.levels where p.ID==id select p).FirstOrDefault();
		return ret;
	}
}
