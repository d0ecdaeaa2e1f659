/*
 * NodeTemplate describes a story node: its place in the node tree, XP, boss and lock flags, battle
 * length, animations, and the NPC IDs, stats and AI rulesets it fights, plus gem-board data.
 * Populate fills defaults for missing values, and GetActiveNPC picks one of the node's NPC IDs at
 * random.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;

public class NodeTemplate
{
	public int ID;
	public int storyID;
	
	public string name;
	public string description;
	public int[] childIDs;
	
	public int parentID = -1;

	public int XP;
	
	public bool isBoss;
	public bool isMiniBoss;
	public bool lockedNode;
	public bool isRequired;
	
	public int battleLength;

	public int? displayNPCID;

	public string defaultAnimation;
	public string clearedAnimation;
	
	[System.Obsolete]
	public EntityStatsBaseline rewardStats = new EntityStatsBaseline ();

	[System.Obsolete]
	public int rewardGold;
	[System.Obsolete]
	public int[] rewardItemIDs;
	[System.Obsolete]
	public int[] rewardSpellIDs;
	[System.Obsolete]
	public int[] rewardTalentIDs;
	
	// should match with chunk size always and is endless loop to read from unless = -1
	public int[] npcIDs;
	public EntityStatsBaseline[] npcStats;
	
	public AIRuleset[] npcAIRulesets;
	
	public Quest quest;
	
	
	// runtime
	public List<NodeGemCommon> gemCommons;
	public List<NodeGemRule> gemSpecials;
	public GemTypes[][] gemMap;
	public int[][] slimeMap;
	public int[][] cageMap;
	public GemTypes[] gemsList;
	
	public List<AIRule> VictoryRules;
	
	/// <summary>
	/// An empty npcIDs array makes the indexing throw IndexOutOfRangeException.
	/// </summary>
	public int GetActiveNPC ()
	{
		// Upper bound is exclusive, so every NPC ID can be chosen.
		return npcIDs [Random.Range (0, npcIDs.Length)];
	}
	
	/// <summary>
	/// XP 0 becomes 1000 and battleLength 0 becomes 1; battleLength -1 becomes the NPC count, which
	/// needs npcIDs set. Other values are kept.
	/// </summary>
	public void Populate ()
	{
		if (XP == 0) XP = 1000;
		if (battleLength == 0) battleLength = 1;
		if (battleLength == -1) {
			battleLength = npcIDs.Length;
		} else {
			
		}
	}
}
