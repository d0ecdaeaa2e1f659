/*
 * Loads the game's story data from network JSON or a bundled resource, adds hard-coded stories
 * with negative IDs, and registers every story in storyMap and every quest, boss included, in
 * Quests. populateStats is a separate pass over a GameDataCore that sets each story's level range,
 * generates stat rewards and shop prices from one shared, fixed-seed shuffled stat deck, and sets
 * NPC stat baselines. The lookup methods read the static maps, so Init must have run first, and
 * the derived figures (stat goals, gold per level) all come from the statGoalsByStoryID and
 * avgBattleByStoryID tables.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using System.Linq;
using System;
using Newtonsoft.Json.Linq;
public class GameData
{
	/// <summary>
	/// Set true and then Loaded is raised at the very end of Init, so listeners already see isReady
	/// true; nothing here sets it back to false.
	/// </summary>
	public static bool isReady;
	public static event System.Action Loaded;

	public static NodeGemCommon[] gemCommonsDefault;
	public static NodeGemRule[] gemSpecialsDefault;

	/// <summary>
	/// storyList keeps every story in insertion order, hard-coded first and duplicates included;
	/// storyMap keeps one story per ID.
	/// </summary>
	static List<Story> storyList;
	static Dictionary<int, Story> storyMap;

	/// <summary>
	/// Keyed by quest ID across all stories; boss quests are stored here too.
	/// </summary>
	public static Dictionary<int, Quest> Quests;

	static GameDataCore core;

	/// <summary>
	/// An empty or null jsonString loads the bundled resource instead of network data.
	/// </summary>
	public static void Init (string jsonString = "", bool webLoad = false)
	{
		if (!string.IsNullOrEmpty(jsonString))
		{
			Debug.Log("Deserializing from network data");
			core = JsonConvert.DeserializeObject <GameDataCore>(jsonString);
		}
		else
		{
			Debug.Log("Loading from local");
			core = JsonConvert.DeserializeObject <GameDataCore>(((TextAsset)Resources.Load("Data/Templates/GameData.json")).text);
		}
		gemCommonsDefault = core.gemCommonsDefault;
		gemSpecialsDefault = core.gemSpecialsDefault;
		// The lookups are rebuilt from scratch, so a repeated Init drops whatever the previous
		// call registered.
		storyMap = new Dictionary<int, Story> ();
		Quests = new Dictionary<int, Quest>();
		storyList = new List<Story>();

		// NOTE
		// NEGATIVE KEYS ARE VOLATILE/HARD CODED
		// AND WILL BE OVERWRITTEN OR DELETED

		// PVP SYSTEM
		Story sPVP = new Story();
		// Stories with IDs of 0 or below are skipped by GetAllStories and GetStoryByLevel but
		// still appear in GetAllShopStories, GetStory, Count and GetIDs.
		sPVP.ID = -3;
		sPVP.Name = "PvP";
		sPVP.ShopName = "PvP Items";
		// Arguments are item ID, gold cost, stat reward and required rank.
		sPVP.shopItems = new List<RewardItem>()
		{
			new RewardItem(345, 400000, new StatReward(1, 0, 0, 0, 0), 1),
			new RewardItem(339, 410526, new StatReward(0, 0, 0, 0, 1), 4),
			new RewardItem(348, 421053, new StatReward(0, 0, 0, 1, 0), 9),
			new RewardItem(336, 431579, new StatReward(1, 0, 1, 0, 0), 12),
			new RewardItem(346, 442105, new StatReward(1, 1, 0, 0, 0), 19),
			new RewardItem(349, 452632, new StatReward(0, 0, 1, 1, 0), 25),
			new RewardItem(337, 463158, new StatReward(0, 1, 0, 0, 1), 32),
			new RewardItem(344, 473684, new StatReward(1, 0, 1, 0, 0), 45),
			new RewardItem(332, 484211, new StatReward(1, 1, 1, 0, 0), 52),
			new RewardItem(340, 494737, new StatReward(0, 1, 1, 1, 0), 60),
			new RewardItem(350, 505263, new StatReward(1, 1, 0, 1, 0), 67),
			new RewardItem(333, 515789, new StatReward(0, 1, 1, 0, 1), 72),
			new RewardItem(343, 526316, new StatReward(1, 1, 1, 0, 1), 84),
			new RewardItem(329, 536842, new StatReward(2, 0, 1, 0, 1), 95),
			new RewardItem(342, 547368, new StatReward(2, 2, 0, 0, 0), 116),
			new RewardItem(334, 557895, new StatReward(0, 0, 1, 0, 3), 130),
			new RewardItem(347, 568421, new StatReward(0, 0, 2, 2, 0), 155),
			new RewardItem(341, 578947, new StatReward(2, 0, 1, 0, 2), 170),
			new RewardItem(335, 589474, new StatReward(2, 1, 2, 0, 0), 186),
			new RewardItem(338, 600000, new StatReward(1, 1, 1, 1, 1), 215),
		};
		storyList.Add(sPVP);
		
		// ULTIMATE DRAGONSLAYER
		Story sUltimateDragonSlayer = new Story();
		sUltimateDragonSlayer.ID = -4;
		sUltimateDragonSlayer.Name = "Ultimate DragonSlayer";
		sUltimateDragonSlayer.ShopName = "Ultimate DragonSlayer Shop";
		// Arguments are item ID and required upgrade; no cost is set, so costGold stays 0.
		sUltimateDragonSlayer.shopItems = new List<RewardItem>()
		{
			new RewardItem(354, 2),
			new RewardItem(356, 2),
			new RewardItem(358, 2),
			new RewardItem(359, 2)
		};
		storyList.Add(sUltimateDragonSlayer);

		// DRAGONKNIGHT STORY
		Story sDragonKnight = new Story();
		sDragonKnight.ID = -2;
		sDragonKnight.Name = "DragonKnight";
		sDragonKnight.ShopName = "DragonKnight Items";
		sDragonKnight.shopItems = new List<RewardItem>()
		{
			new RewardItem(318, 1),
			new RewardItem(319, 1),
			new RewardItem(320, 1),
			new RewardItem(321, 1),
		};
		storyList.Add(sDragonKnight);

		// NEWBIE STORY
		Story sNewbie = new Story();
		sNewbie.ID = -1;
		sNewbie.Name = "Newbie";
		sNewbie.ShopName = "Newbie Items";
		// Arguments are item ID, gold cost and stat reward; requiredRank stays 0.
		sNewbie.shopItems = new List<RewardItem>()
		{
			new RewardItem(322, 26, new StatReward(1, 0,0,0,0)),
			new RewardItem(323, 28, new StatReward(1, 0,0,0,0)),
			new RewardItem(324, 30, new StatReward(0, 1,0,0,0)),
			new RewardItem(57, 32, new StatReward(1, 0,0,0,0)),
			new RewardItem(7, 34, new StatReward(0, 1,0,0,0)),
			new RewardItem(24, 36, new StatReward(0, 0,1,0,0)),
			new RewardItem(23, 38, new StatReward(0, 0,0,1,0)),
			new RewardItem(181, 40, new StatReward(0, 0,0,1,0)),
			new RewardItem(174, 42, new StatReward(0, 0,1,0,0)),
		};
		storyList.Add(sNewbie);

		// POPULATE web stories
		storyList.AddRange(core.stories);

		// OrderBy is stable, so among stories sharing an ID the one added first, a hard-coded
		// story before a web story, reaches storyMap first.
		List<Story> sorted = storyList.OrderBy(p => p.ID).ToList();

		for (int i = 0; i < sorted.Count(); i++)
		{
			Story s = sorted[i];
			s.Populate();

			// A duplicate ID is only logged and not mapped, but its quests are still registered
			// below.
			if (storyMap.ContainsKey(s.ID))
			{
				Debug.Log(" ************** DUPLICATE STORY DEFINITION : " + s.ID);
			}
			else
			{
				storyMap.Add(s.ID, s);
			}
			if (s.quests != null)
			{
				foreach (Quest n in s.quests)
				{
					n.storyID = s.ID;
					// Dictionary.Add throws on a repeated quest ID, which ends Init before isReady
					// is set or Loaded is raised.
					Quests.Add(n.ID, n);	
				}
			}
			if (s.boss != null)
			{
				// The boss quest is tagged with its story and registered like any other quest.
				s.boss.storyID = s.ID;
				Quests.Add(s.boss.ID, s.boss);
			}
		}
		isReady = true;
		if (Loaded != null) Loaded();
	}

	/// <summary>
	/// Tally of how many points of each stat getNextStat has handed out; only getNextStat writes
	/// it.
	/// </summary>
	public class StatTotalCounter
	{
		public int totalWeapon;
		public int totalMagic;
		public int totalPotion;
		public int totalPet;
		public int totalHP;
	}
	
	/// <summary>
	/// Fisher-Yates shuffle with a fresh generator on the same seed each call, so an array of a
	/// given length always gets the same sequence of swaps and the result repeats from run to run.
	/// </summary>
	private static void RandomizeElementsFixedSeed<T>(ref T[] a)
	{
		System.Random r = new System.Random (-12345);
		for (int i = 0; i < a.Length; i++)
		{
			int j = r.Next (i, a.Length);
			T temp = a [j];
			a [j] = a [i];
			a [i] = temp;
		}
	}
	
	/// <summary>
	/// Fills total slots with equal runs of the five stats and shuffles them; for 500, each stat
	/// appears 100 times. When total is not a multiple of 5, the leftover tail slots keep the
	/// enum's default value.
	/// </summary>
	public static CoreStats[] generateStatsArray (int total)
	{
		CoreStats[] s = new CoreStats[total];
		int index = 0;
		int division = total / 5;
		
		CoreStats[] coreStats = new CoreStats[]
		{
			CoreStats.Weapon,
			CoreStats.Magic,
			CoreStats.Potion,
			CoreStats.Pet,
			CoreStats.HP
		};
		
		foreach (CoreStats c in coreStats)
		{
			for (int i = 0; i < division; i++)
			{
				s [index++] = c;
			}
		}
		RandomizeElementsFixedSeed (ref s);
		return s;
	}
	/// <summary>
	/// Cumulative stat goal per story ID; callers read entries ID-1 and ID, so a story's budget is
	/// the gap between them, e.g. story 1 gets 84-20 = 64.
	/// </summary>
	public static int[] statGoalsByStoryID = new int[]{20,84,160,256,380,540,744,1000,1316,1700,2160,2704,3340,4076,4920,5880};

	/// <summary>
	/// Mutates the stories inside core and returns the same object. One stat deck, index and
	/// counter are shared across all stories, so the rewards each story gets depend on story order.
	/// </summary>
	public static GameDataCore populateStats(GameDataCore core)
	{
		List<int> equipmentItems = new List<int>(){97,105,237,240,133,3,19,12,47,111,149,305,30,52,232,101,300,301,302,50,266,279,236,235,254,259,269,169,285,287,10,80,215,134,136,137,271,191};
		string key = string.Empty;
		int index = 0;
		StatTotalCounter counter = new StatTotalCounter ();
		// 500 entries split evenly over the five stats; getNextStat reshuffles it when it runs
		// near the end.
		CoreStats[] stats = generateStatsArray (500);

		// unbounded total sum
		int total = core.stories.Length;
		
		// bounded 1 > [total] sum
		int runningTotal = 1;
		
		foreach (Story s in core.stories)
		{
			int storyID = s.ID;
			List<Quest> nodes = new List<Quest>();
			List<Quest> required = new List<Quest>();
			List<Quest> optional = new List<Quest>();
			foreach (Quest n in s.quests)
			{
				// Locked nodes join neither list, so they get no stat reward, do not widen the
				// level range and do not enter itemMap.
				if (!n.lockedNode)
				{
					if (n.isRequired)
					{
						required.Add(n);
					}
					else
					{
						optional.Add(n);
					}
				}
			}
			// Boss is alway 'required'
			required.Add(s.boss);
			// Required quests, boss last, come before optional ones; this order sets which reward
			// items itemMap records last.
			nodes.AddRange(required);
			nodes.AddRange(optional);
			
			var count = nodes.Count; // int 
			
			// Stories take consecutive level ranges in core.stories order; e.g. a first story with
			// 4 required and 2 optional quests spans levels 1 to 6 and the next starts at 7.
			s.levelMinExpected = runningTotal;
			s.levelMaxExpected = runningTotal + required.Count + optional.Count - 1;
			runningTotal = s.levelMaxExpected + 1;
			
			int itemRewards = 0;
			
			// count rewards items
			// minus boss reward item
			// should be 3 in a full story
			foreach (Quest n in nodes)
			{
				if (n.rewardItems != null)
				{
					foreach (RewardItem ri in n.rewardItems)
					{
						if (ri != null)
						{
							if (ri.type == RewardItemType.Item)
							{
								itemRewards++;
							}
						}
					}
				}
			}
			int shopItems = 0;
			if (s.shopItems != null)
			{

				foreach (RewardItem si in s.shopItems)
				{
					if (si.type == RewardItemType.Item)
					{
						shopItems++;
					}
				}
			}
			// Used as the number of shop items that receive generated stats and prices below, i.e.
			// shop items minus item rewards from quests.
			int shopItemsOnlyFinalReward = shopItems-itemRewards;

			// Total stat points for the story; for story 1, (84-20)*5 = 320, split below into 160
			// required, 32 optional and 128 shop points.
			int nodeCount = statGoalsByStoryID[storyID] - statGoalsByStoryID[storyID-1];
			nodeCount *= 5;

			float reqTotal = nodeCount * 0.5f;
			float optTotal = nodeCount * 0.1f;
			float shopTotal = nodeCount * 0.4f;

			float shopItemStatLerpTotal = shopTotal / shopItemsOnlyFinalReward;

			float reqPointsEach = reqTotal / (required.Count);
			float optPointsEach = optTotal / (optional.Count);

			// Maps each reward item ID to the quest that gives it; with repeats the last quest in
			// nodes order wins.
			Dictionary<int, int> itemMap = new Dictionary<int, int>();
			for (int i = 0; i < nodes.Count; i++)
			{
				Quest n = nodes[i];
				if (n.rewardItems != null)
				{
					for (int j = 0; j < n.rewardItems.Length; j++)
					{
						RewardItem ri = n.rewardItems[j];
						if (ri != null)
						{
							if (ri.type == RewardItemType.Item)
							{
								itemMap[ri.itemID] = n.ID;
							}
						}
					}
				}
			}

			for (int i = 0; i < required.Count; i++)
			{
				Quest node = required[i];
				// t runs 0 to 1 along the list, so points scale from 0.8x to 1.2x the average;
				// with 4 required quests sharing 160, they get 32, 37, 43 and 48.
				float t = (float)i/(float)(required.Count-1);
				StatReward reward = new StatReward();
				int pointsNode = Mathf.RoundToInt(reqPointsEach * (0.8f + 0.4f * t));
				for (int j = 0; j < pointsNode; j ++)
				{
					// Each draw adds one point of the next stat in the shared deck.
					StatValue sv = getNextStat (ref stats, ref index, counter);
					reward.ApplyStatValue (sv);
				}
				
				node.rewardStats = reward;
			}

			for (int i = 0; i < optional.Count; i++)
			{
				Quest node = optional[i];
				// Same ramp for optional quests; 2 optional quests sharing 32 get 13 and 19.
				float t = (float)i/(float)(optional.Count-1);
				StatReward reward = new StatReward();
				int pointsNode = Mathf.RoundToInt(optPointsEach * (0.8f + 0.4f * t));
				for (int j = 0; j < pointsNode; j ++)
				{
					StatValue sv = getNextStat (ref stats, ref index, counter);
					reward.ApplyStatValue (sv);
				}
				node.rewardStats = reward;
			}

			// Gold/XP for the story's middle level; for levels 1 to 6 that is level 3, giving 20.
			int gxpNormal = GetGoldXPByLevel((s.levelMinExpected+s.levelMaxExpected)/2);
			
			// instead of (boss.Length x battleCount)
			// multiply (boss.Length) x (battleCount - boss.Length)
			// by doing this we consider bosses from adjacent chapters
			// avoid - minX thing
			// list [2,3,3,3] vs [1,3,3,3]
			// battleCount {3} boss.Length {1}
			// next {2,6,6,6} vs {3,6,6,6}
			int bossBattlesPerStoryOnly = required.Count - 1;
			// With 4 required, 2 optional and avgBattleByStoryID[1] = 1: 3*1 + 3 = 6 battles, so
			// battlesBoss = 6*20 = 120, and battlesOptional = 6 nodes*20*4 = 480.
			int allBattlesSubbosses = bossBattlesPerStoryOnly * avgBattleByStoryID[storyID] + (optional.Count + 1);
			int battlesBoss = allBattlesSubbosses * gxpNormal;
			int battlesOptional = nodes.Count * gxpNormal * 4;

			if (s.shopItems != null)
			{
				int runningIndex = 0;
				for (int i = 0; i < s.shopItems.Count; i++)
				{
					RewardItem ri = s.shopItems[i];
					if (ri.type == RewardItemType.Item)
					{
						
						// Shop items that a quest also rewards are linked to that quest and lose
						// their stat reward.
						if (itemMap.ContainsKey(ri.itemID))
						{
							ri.QuestID = itemMap[ri.itemID];
							ri.statReward = null;
						}
						else
						{
							// Only unlinked items advance runningIndex; with 4 of them, prices
							// ramp from 840*0.5/4 = 105 to 840*1.5/4 = 315 gold using the figures
							// above, and stats from 26 to 38 points.
							float tInner = (float)runningIndex/(float)(shopItemsOnlyFinalReward-1);
							int pointsShopItem = Mathf.RoundToInt(shopItemStatLerpTotal * (0.8f + 0.4f * tInner));
							StatReward reward = new StatReward();
							for (int j = 0; j < pointsShopItem; j ++)
							{
								StatValue sv = getNextStat (ref stats, ref index, counter);
								reward.ApplyStatValue (sv);
							}
							ri.statReward = reward;
							ri.costGold = Mathf.RoundToInt(((3*battlesBoss+battlesOptional)*(tInner+0.5f))/shopItemsOnlyFinalReward);
							runningIndex++;
						}
					}
				}
			}

			if (s.shopItems != null)
			{
				// Unlinked items get Item_ keys, which sort before Quest_ keys, so they keep their
				// original order first, followed by linked items ordered by quest ID and then
				// original index; the index suffix keeps every key unique.
				SortedList<string, RewardItem> sorted = new SortedList<string, RewardItem>();
				for (int i = 0;i < s.shopItems.Count; i++)
				{
					string key2 = s.shopItems[i].QuestID > 0?
						"Quest_"+s.shopItems[i].QuestID.ToString("0000")+"_"+i.ToString("00000")
						: "Item_"+i.ToString("00000");
					Debug.Log("Key "+key2);
					sorted.Add(key2, s.shopItems[i]);
				}
				s.shopItems = sorted.Values.ToList();
			}



			// NPC stats span the story's goal gap; story 1 gives base 20 with 300 HP and max 84
			// with 940 HP, since HP is 100 + stat*10.
			int npcRange = statGoalsByStoryID [storyID] - statGoalsByStoryID [storyID - 1];
			float npcStart = 0.0f;
			float npcEnd = 1.0f;
			int npcStat1 = Mathf.RoundToInt(statGoalsByStoryID [storyID - 1] + npcRange * npcStart);
			int npcStat2 = Mathf.RoundToInt(statGoalsByStoryID [storyID - 1] + npcRange * npcEnd);
			
			EntityStatsBaseline npcBase = new EntityStatsBaseline();
			npcBase.weapon = npcStat1;
			npcBase.magic = npcStat1;
			npcBase.pet = npcStat1;
			npcBase.potion = npcStat1;
			npcBase.hpMax = Mathf.RoundToInt(100 + npcStat1*10);
			npcBase.weaponCore = npcBase.weapon;
			npcBase.magicCore = npcBase.magic;
			npcBase.petCore = npcBase.pet;
			npcBase.potionCore = npcBase.potion;
			npcBase.hpCore = npcBase.hpMax;
			s.npcStatsBase = npcBase;
			
			EntityStatsBaseline npcMax = new EntityStatsBaseline();
			npcMax.weapon = npcStat2;
			npcMax.magic = npcStat2;
			npcMax.pet = npcStat2;
			npcMax.potion = npcStat2;
			npcMax.hpMax = Mathf.RoundToInt(100 + npcStat2*10);
			npcMax.weaponCore = npcMax.weapon;
			npcMax.magicCore = npcMax.magic;
			npcMax.petCore = npcMax.pet;
			npcMax.potionCore = npcMax.potion;
			npcMax.hpCore = npcMax.hpMax;
			s.npcStatsMax = npcMax;

		}
		
		
		
		return core;
	}
	
	/// <summary>
	/// Returns null for an unknown ID; on any lookup exception it logs the ID and rethrows the
	/// original.
	/// </summary>
	public static Story GetStory (int id)
	{
		if (storyMap.ContainsKey (id)) {
			try {
				return storyMap [id];
			} catch (Exception ex) {
				Debug.Log ("Failed on ID " + id);
				throw;
			}
		} else {
			return null;
		}
	}
	
	/// <summary>
	/// First throws InvalidOperationException when no positive-ID story's level range contains the
	/// level; with overlapping ranges the first match in storyMap's value order is returned.
	/// </summary>
	public static Story GetStoryByLevel (int level)
	{
		List<Story> stories = 
			storyMap.Values.Where (p => p.ID > 0 && p.levelMinExpected <= level && p.levelMaxExpected >= level).ToList ();
		return stories.First();
	}
	
	/// <summary>
	/// Returns a new list in storyList order, hard-coded stories excluded.
	/// </summary>
	public static List<Story> GetAllStories ()
	{
		return storyList.Where (p => p.ID > 0).ToList ();
	}

	/// <summary>
	/// Returns the live list itself, negative-ID stories included, so changes by the caller affect
	/// GameData.
	/// </summary>
	public static List<Story> GetAllShopStories ()
	{
		return storyList;
	}

	public static List<Quest> GetAllQuests()
	{
		return Quests.Values.ToList();
	}

	/// <summary>
	/// Chooses uniformly among quests that have battles and require a level above 5, then returns
	/// that quest's first battle; with no such quest, indexing throws ArgumentOutOfRangeException.
	/// </summary>
	public static Battle GetPvPBattle ()
	{
		List<Quest> quests = Quests.Values.Where (p => p.battles != null && p.battles.Length > 0 && p.requiredLevel > 5).ToList ();
		return quests[UnityEngine.Random.Range(0,quests.Count)].battles[0];
	}
	
	/// <summary>
	/// Counts distinct story IDs, hard-coded stories included.
	/// </summary>
	public static int Count ()
	{
		return storyMap.Count;
	}
	
	public static int[] GetIDs ()
	{
		int[] ids = new int[storyMap.Count];
		int index = 0;
		foreach (Story s in storyMap.Values)
		{
			ids [index++] = s.ID;
		}
		return ids;
	}
	
	/// <summary>
	/// Returns the shared array itself, so writes to it change the goals for every caller.
	/// </summary>
	public static int[] GetStatGoals ()
	{
		return statGoalsByStoryID;
	}
	
	/// <summary>
	/// Reshuffles once index reaches Length-1, so each pass draws Length-1 entries before the same
	/// fixed swaps are applied again; every draw is worth one point.
	/// </summary>
	public static StatValue getNextStat (ref CoreStats[] a, ref int index, StatTotalCounter counter)
	{
		if (index >= a.Length - 1)
		{
			RandomizeElementsFixedSeed (ref a);
			index = 0;
		}
		
		StatValue sv = new StatValue ();
		CoreStats c = a [index++];
		
		switch (c)
		{
			case CoreStats.Weapon:
				counter.totalWeapon++;
				break;
			case CoreStats.Magic:
				counter.totalMagic++;
				break;
			case CoreStats.Potion:
				counter.totalPotion++;
				break;
			case CoreStats.Pet:
				counter.totalPet++;
				break;
			case CoreStats.HP:
				counter.totalHP++;
				break;
		}
		sv.stat = c;
		sv.v = 1;
		return sv;
	}
	
	/// <summary>
	/// The square is cast to int before the integer division; level 3 gives 20 + 9/50 = 20, level
	/// 60 gives 20 + 3600/50 = 92.
	/// </summary>
	public static int GetGoldXPByLevel (int level)
	{
		return 20 + (int)Mathf.Pow (level, 2) / 50;
	}
	
	/// <summary>
	/// For story 1 spanning levels 1 to 6, level 3 gives lerp 0.4, Lerp(20, 84, 0.4) = 45.6, cast
	/// to 45 before multiplying, result 225.
	/// </summary>
	public static int GetStatGoalByLevel (int level)
	{
		Story story = GetStoryByLevel (level);
		float lerp = (float)(level - story.levelMinExpected) / (float)(story.levelMaxExpected - story.levelMinExpected);
		
		return (int)Mathf.Lerp (statGoalsByStoryID [story.ID - 1], statGoalsByStoryID [story.ID], lerp) * 5;
	}
	
	/// <summary>
	/// Averages the positive shop prices of the level's story and rounds up to a multiple of
	/// roundto; prices 105 and 315 average 210, which becomes 1000. Average throws when no shop
	/// item has a positive price.
	/// </summary>
	public static double GetScaledGoldAmount (int level, int roundto = 1000)
	{
		double d = 0;
		Story story = GameData.GetStoryByLevel (level);
		if (story != null && story.shopItems != null) {
			List<int> shopGoldCosts = story.shopItems.Where (k => k.costGold > 0).Select (k => k.costGold).ToList ();
			double z = shopGoldCosts.Average () / roundto;
			z = Math.Ceiling (z);
			d = z * roundto;
		}
		return d;
	}

	// RPG Data
	// used by initial push
	public static int[] avgBattleByStoryID = new int[]{0,1,3,3,4,5,6,7,7,7,7,7,7,7,7,7};
}

/// <summary>
/// Root object of the game data JSON that Init deserializes.
/// </summary>
public class GameDataCore
{
	public Story[] stories;
	public NodeGemCommon[] gemCommonsDefault;
	public NodeGemRule[] gemSpecialsDefault;
}
