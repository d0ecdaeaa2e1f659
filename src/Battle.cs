/*
 * Battle is one deserialized fight setup: stat modifiers, lava and freeze timers that default to
 * -1, gem-board layouts, crit values, reward scaling, a pick weight and tutorial steps. NPCInfo
 * describes one possible opponent, and setIndex chooses which entry of npcInfo fights.
 */
using UnityEngine;
using System.Collections.Generic;
using DBEntities;


public class Battle {
	public int requiredLevel = 1;
	public float modOffense = 1;
	public float modHP = 1;
	public float modDefense;
	public int lavaStart = -1;
	public int lavaCooldown = -1;
	public int lavaIn = -1;
	public bool isLava;
	public int freezeCooldown = -1;
	public int freezeIn = -1;
	public bool isFreeze;
	public GemTypes freezeGem;
	[System.ComponentModel.DefaultValueAttribute(null)]
	public float[] resists;
	public float critRate = 0.1f;
	public float critPower = 1.5f;
	public string backgroundPrefab = string.Empty;
	public float questProgressChance = 1.0f;
	public float modRewardXP = 1.0f;
	public float modRewardGold = 1.0f;
	public int overrideRewardXP = -1;
	public int overrideRewardGold = -1;
	/// <summary>
	/// Quest.GetBattle adds this battle to its roll list this many times, so a weight of 3 beside
	/// one weight-1 battle is picked three times in four; zero or less leaves it out.
	/// </summary>
	public int weight = 1;
	
	public List<NodeGemCommon> gemCommons;
	public List<NodeGemRule> gemSpecials;
	public GemTypes[][] gemMap;
	public int[][] slimeMap;
	public int[][] cageMap;
	public GemTypes[] gemsList;
	[System.ComponentModel.DefaultValueAttribute(null)]
	public List<AIRule> VictoryRules;
	[System.ComponentModel.DefaultValueAttribute(null)]
	public TutorialStep[] tutorialSteps;
	public string helper;

	//runtime
	public NPCInfo[] npcInfo;
	/// <summary>
	/// Chosen again by setIndex each time Quest.GetBattle returns this battle.
	/// </summary>
	public int NPCIndex;

	public Battle ()
	{
	}

	public void Populate()
	{

	}

	public void setIndex()
	{
		// Unity's int Random.Range excludes the upper bound, so any entry of npcInfo can be
		// picked; with one entry the index is always 0. An empty array gives 0.
		NPCIndex = Random.Range (0, npcInfo.Length);
	}
}

public class NPCInfo
{
	public NPCElements Element;
	public int ID = 1;
	public string overrideName = string.Empty;
	public int AIRuleSet = 1;

	public NPCInfo ()
	{
	}
}
