/*
 * Quest holds one story node as loaded from JSON: texts, NPCs, cutscenes, rewards, drop goal and
 * weighted battles. Populate stores the DataManager instance, and the progress methods compare the
 * player's stored progress byte for this quest ID with DropCount to report fraction done,
 * completion and turn-in. RewardItem and StatReward are the reward shapes that
 * GameData.populateStats fills in, with StatReward keeping its five stats in one array behind
 * named properties.
 */
using UnityEngine;

using Newtonsoft.Json;
using DBEntities;
using System.Collections.Generic;
using System.Linq;

public class Quest
{
	/// <summary>
	/// Set by Populate; the progress methods read through it, so they need Populate to have run.
	/// </summary>
	public DataManager db;
	public string name = string.Empty;
	public int ID = -1;

	public int parentID = -1;
	
	public int StartNPCID;
	public string StartNPCName;
	public int EndNPCID;
	public string EndNPCName;
	
	public List<CutScene> cutscenes;
	
	public bool isBoss;
	public bool lockedNode;
	public bool unlockTown;
	public bool unlockShop;

	public bool isRequired;

	public string textOffer = string.Empty;
	public string textProgress = string.Empty;
	public string textComplete = string.Empty;
	public int ProgressIndex;
	public string monsterNameOverride = string.Empty;

	public RewardItem[] rewardItems;
	public StatReward rewardStats;

	public Battle[] battles;

	/// <summary>
	/// Not serialized; GameData.Init copies in the owning story's ID, and it stays -1 until then.
	/// </summary>
	[JsonIgnore]
	public int storyID = -1;
	
	public float lastProgress;

	public string ObjectiveText = string.Empty;
	public int DropCount = 1;
	public float DropRate = 1.0f;
	public string DropItemName = string.Empty;

	public int requiredLevel = 1;

	public float modRewardGold = 1.0f;
	public int overrideRewardGold = -1;

	public void Populate ()
	{
		db = DataManager.GetInstance();
		ProgressIndex = ID;
	}

	public int GetQuestValue()
	{
		// The stored progress is a byte, so values run from 0 to 255.
		byte q = db.PlayerData.getQuestProgress(ID);
		return q;
	}

	public float GetQuestProgress()
	{
		// Clamped to DropCount before dividing; with DropCount 4, a value of 2 gives 0.5 and a
		// value of 6 gives 1.0.
		int v = Mathf.Clamp(GetQuestValue(), 0,DropCount);
		return (float) v / (float) DropCount;
	}

	public bool IsComplete()
	{
		bool b = GetQuestValue() >= DropCount;
		return b;
	}

	/// <summary>
	/// For locked nodes, owning the story's product, e.g. STORY03 for storyID 3, or SKELETONKEY, or
	/// holding 3 or more tickets in total counts as turned in. For other nodes progress must pass
	/// DropCount, so with DropCount 3 a value of 3 is complete and 4 is turned in.
	/// </summary>
	public bool IsTurnedIn()
	{
		if (lockedNode)
		{
			if (DataManager.GetInstance().IsProductPurchased("STORY"+storyID.ToString("00")))
			{
				return true;
			}
			if (DataManager.GetInstance().IsProductPurchased("SKELETONKEY"))
			{
				return true;
			}
			NodeTicket toCompareTIcket = db.GetNodeTicket(ID);
			if (toCompareTIcket == null)
			{
				return false;
			}
			return (toCompareTIcket.Tickets.Count + toCompareTIcket.strTickets.Count + toCompareTIcket.GetTimerTicketCount(GameTime.CurrentTime, 8))>= 3;
		}
		else
		{
			return GetQuestValue() > DropCount;
		}
	}

	/// <summary>
	/// Each battle appears weight times in the roll list, so weights 1 and 3 make a 4-entry list
	/// where the second battle comes up three times in four. setIndex changes the shared Battle
	/// object, so every call can change its NPCIndex.
	/// </summary>
	public Battle GetBattle ()
	{
		List<Battle> roll = new List<Battle>();
		for (int i = 0;i < battles.Length; i++)
		{
			for (int j = 0; j < battles[i].weight; j++)
			{
				roll.Add(battles[i]);
			}
		}
		Debug.Log(roll.Count);


		Battle b = roll.PickRandom();
		b.setIndex ();
		return b;
	}
}

/// <summary>
/// Links an item to a quest with a drop chance; it has no behavior.
/// </summary>
public class QuestDrop
{
	public int itemID = -1;
	public int questID = -1;
	public float dropChance = 1;
	public QuestDrop ()
	{
	}
}

public class RewardItem
{
	public RewardItemType type;
	public int itemID = -1; // ID of the item
	public int spellTemplateID = -1; // id of the spell template
	public int talentID = -1;
	
	/// <summary>
	/// populateStats sets this to the quest that also rewards the item; values above 0 sort the
	/// item into the quest-linked group of its shop.
	/// </summary>
	[System.ComponentModel.DefaultValueAttribute(-1)]
	public int QuestID = -1;
	
	// Stats Count for stats, Unique Items are ignored.
	public StatReward statReward;
	
	// Required Upgrade Stage for Item
	// Required Rank for Spell, Talent
	[System.ComponentModel.DefaultValueAttribute(0)]
	public int requiredUpgrade = 0;
	[System.ComponentModel.DefaultValueAttribute(0)]
	public int requiredRank = 0;
	
	// 0 is free, -1 not sellable
	public int costGold;

	public RewardItem ()
	{
		
	}
	/// <summary>
	/// Item reward with no price or stats; costGold stays 0.
	/// </summary>
	public RewardItem (int itemID, int requiredUpgrade = 0)
	{
		this.type = RewardItemType.Item;
		this.itemID = itemID;
		this.requiredUpgrade = requiredUpgrade;
	}

	public RewardItem (int itemID, int cost, StatReward statReward)
	{
		this.type = RewardItemType.Item;
		this.itemID = itemID;
		this.statReward = statReward;
		this.costGold = cost;
	}

	public RewardItem (int itemID, int cost, StatReward statReward, int requiredRank)
	{
		this.type = RewardItemType.Item;
		this.itemID = itemID;
		this.statReward = statReward;
		this.costGold = cost;
		this.requiredRank = requiredRank;
	}
}

/// <summary>
/// Stat reward stored in the five-slot stats array; the named properties read and write those slots
/// and are JsonIgnore, so only the array is serialized and the five-value constructor writes
/// straight into it.
/// </summary>
public class StatReward
{
	// 0 weapon 1 magic 2 potion 3 pet 4 hp
	public int[] stats = new int[5]{0,0,0,0,0};
	
	public StatReward()
	{
		
	}
	
	public StatReward (int weapon, int magic, int potion, int pet, int hp)
	{
		this.weapon = weapon;
		this.magic = magic;
		this.potion = potion;
		this.pet = pet;
		this.hp = hp;
	}

	[Newtonsoft.Json.JsonIgnore]
	public int weapon 
	{
		get
		{
			return stats[0];
		}
		set
		{
			stats[0] = value;
		}
	}
	
	[Newtonsoft.Json.JsonIgnore]
	public int magic 
	{
		get
		{
			return stats[1];
		}
		set
		{
			stats[1] = value;
		}
	}

	[Newtonsoft.Json.JsonIgnore]	
	public int potion 
	{
		get
		{
			return stats[2];
		}
		set
		{
			stats[2] = value;
		}
	}

	[Newtonsoft.Json.JsonIgnore]
	public int pet 
	{
		get
		{
			return stats[3];
		}
		set
		{
			stats[3] = value;
		}
	}

	[Newtonsoft.Json.JsonIgnore]
	public int hp 
	{
		get
		{
			return stats[4];
		}
		set
		{
			stats[4] = value;
		}
	}
	/// <summary>
	/// Adds sv.v to the slot matching sv.stat; a stat outside the five cases is ignored.
	/// </summary>
	public void ApplyStatValue (StatValue sv)
	{
		switch (sv.stat)
		{
			case CoreStats.Weapon:
				weapon += sv.v;
				break;
			case CoreStats.Magic:
				magic += sv.v;
				break;
			case CoreStats.Potion:
				potion += sv.v;
				break;
			case CoreStats.Pet:
				pet += sv.v;
				break;
			case CoreStats.HP:
				hp += sv.v;
				break;
		}
	}
	public string ToString()
	{
		return "weapon: " + weapon + " magic: "+magic+" potion:" + potion + " pet: " + pet + " hp: " + hp;
	}
}
