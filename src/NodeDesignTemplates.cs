/*
 * NodeDesignTemplate is a flat record of per-quest design data: texts, NPCs, drop settings, gem
 * boards, rewards and victory rules. NodeDesignTemplates.InitFromJSON deserializes an array of
 * them into the static list, and getOverride looks a template up by ID. InitFromJSON reads
 * GameData.GetAllStories, so GameData.Init must have run before it.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;
using DBEntities;
using Newtonsoft.Json.Linq;

public class NodeDesignTemplate
{
	// common
	public int ID;
	public string name;
	public string questText;
	public string textProgress;
	public string textComplete;
	public GemTypes[] gemsList;
	
	public int parentID = -1;
	
	public int startNPCID = -1;
	public string startNPCName = string.Empty;
	public int endNPCID = -1;
	public string endNPCName = string.Empty;
	
	public bool autoComplete;
	
	public string objectiveText;
	public int dropCount = 1;
	public float dropChance = 1;
	public string dropItemName;
	public int mobID = -1;
	public string mobNameOveride = string.Empty;
	public TutorialStep[] tutorialSteps;
	public bool isRequired;
	
	public int rewardXP = -1;
	public int rewardGold = -1;
	public int levelRequired = -1;
	
	// extensions
	public GemTypes[][] gemMap;
	public int[][] slimeMap;
	public int[][] cageMap;
	public RewardItem[] rewardItems;
	public StatReward rewardStats;
	
	public List<AIRule> VictoryRules;
	public List<NodeGemCommon> gemCommons;
	public List<NodeGemRule> gemSpecials;
}

public class NodeDesignTemplates
{
	/// <summary>
	/// Replaced on each InitFromJSON call; null until the first call, so getOverride needs
	/// InitFromJSON to have run.
	/// </summary>
	public static List<NodeDesignTemplate> list;
	
	public NodeDesignTemplates()
	{	
	}
	
	public static void InitFromJSON (string jsonString)
	{
		list = new List<NodeDesignTemplate> ();
		NodeDesignTemplate[] arrayOfLists = JsonConvert.DeserializeObject <NodeDesignTemplate[]>(jsonString);
		foreach (NodeDesignTemplate l in arrayOfLists)
		{
			list.Add (l);
		}
		List<Story> stories = GameData.GetAllStories();
		foreach (Story s in stories)
		{
		}
	}
	
	private static void setDesign (Quest n)
	{
		NodeDesignTemplate o = list.Where (p => p.ID == n.ID).FirstOrDefault ();
		if (o != null)
		{
		}
	}

	public static NodeDesignTemplate getOverride (int id)
	{
		// FirstOrDefault gives null when no template has the ID; with duplicate IDs the earliest
		// in JSON order wins.
		return list.Where (p => p.ID == id).FirstOrDefault ();
	}
}
