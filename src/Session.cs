/*
 * Holds process-wide game state in one lazily created singleton: the current map location, quest,
 * battle, story, shop and PvP opponent. The battle is resolved on demand and cached until the map
 * location changes. The current story is worked out from boss completion.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DBEntities;

public class Session
{
    private static Session instance;
    public int LastShopStoryID;

    public int CutSceneID;
    public SceneTypes CutSceneReturnState;
    
    public MapLocation lastMapLocation;
    public MapLocation currentMapLocation;
    public NodeTemplate currentNodeTemplate;
    public Quest currentQuest;
    public Battle currentBattle;
    public BattleType BattleType;
    public PlayerData pvpOpp;
    public Story currentStory;
    public int ShopID = -999;
    public int lastMapLevel;
    private Dictionary<int, NodeProgress> progressMap;
    public Difficulties difficulty;

    public CutScene CutScene;

    public Dictionary<string, string> KeyValue = new Dictionary<string, string>();

    private Session() {
    }

    /// <summary>
    /// ShopID goes back to its initial -999, and pvpOpp to null.
    /// </summary>
    public void Reset(){
        BattleType = BattleType.NPC;
        pvpOpp = null;
        ShopID = -999;
    }

    public static Session GetInstance() {
        if (instance == null) {
            instance = new Session();
        }
        return instance;
    }

    public void SetCurrentMapLocation(MapLocation mapNode) {
        currentMapLocation = mapNode;
        // Clearing currentBattle makes the next getCurrentBattle rebuild it from the new location.
        currentBattle = null;
    }
	
	
	
	/// <summary>
	/// Returns the cached battle if there is one. Otherwise it takes it from the location's quest,
	/// also setting currentQuest, or else from its story while clearing currentNodeTemplate.
	/// currentMapLocation must be set first.
	/// </summary>
	public Battle getCurrentBattle(){
	    if(currentBattle != null){
	        return currentBattle;
	    }
		if(currentMapLocation.quest != null)
		{
            currentQuest = currentMapLocation.quest;
			currentBattle = currentQuest.GetBattle();
		}
		else
		{
			currentNodeTemplate = null;
			currentBattle = currentMapLocation.story.GetBattle();
		}
		return currentBattle;
	}
	
    
    private void buildProgressMap() {
        
        // Keyed by quest ID. Dictionary.Add throws if two quests or bosses share an ID.
        progressMap = new Dictionary<int, NodeProgress>();

        foreach (Story story in GameData.GetAllStories())
        {
            foreach (Quest quest in story.quests)
            {
                NodeProgress progress = new NodeProgress();
                progress.quest = quest;

                if (progress.quest.lockedNode){
                    // Only locked nodes get ticket counts from DataManager.
                    progress.tickets = DataManager.GetInstance().GetNodeTicket(quest.ID);
                }
                
                progressMap.Add(quest.ID, progress);
                
            }

        if (story.boss != null)
        {
                NodeProgress progress = new NodeProgress();
            progress.quest = story.boss;
                progressMap.Add(story.boss.ID, progress);
            }

        }
    }

    public void Init()
    {
        Story lastStory = getCurrentStory();
        // Init needs getCurrentStory to return a story, since it reads its ID.
        LastShopStoryID = lastStory.ID;
        DataManager.GetInstance().SyncPlayerLevel();
    }

    /// <summary>
    /// Walks the stories in ID order, skipping IDs below 1, and returns the first one whose boss is
    /// not turned in. For example, with stories 1, 2 and 3 where only boss 1 is turned in, it
    /// returns story 2. If every boss is turned in, it returns the highest-ID story. A story with
    /// no boss is logged and can still become that fallback. The result is also stored in
    /// currentStory.
    /// </summary>
    public Story getCurrentStory()
    {
        Story lastStory = null;
        Story[] roadmap = GameData.GetAllStories().ToArray().OrderBy(p => p.ID).ToArray();

        for (int s = 0; s < roadmap.Length; s++)
        {
            if (roadmap[s].ID < 1){
                continue;
            }
            lastStory = roadmap[s];
            if (roadmap[s].boss != null)
            {
                if (!roadmap[s].boss.IsTurnedIn())
                {
                    currentStory = lastStory;
                    return lastStory;
                }
            }
            else
            {
                Debug.Log("Boss not defined for " + roadmap[s].Name);
            }
        }


        // lastStory is still null here only when no story has an ID of 1 or more, so the result is
        // null then too.
        if (lastStory == null)
        {
            lastStory = roadmap.Where(p => p.ID >= 1).FirstOrDefault();
        }

        currentStory = lastStory;
        return lastStory;
    }
}
