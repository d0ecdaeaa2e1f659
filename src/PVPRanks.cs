/*
 * Maps a trophy count to a named PVP rank and to the next rank above it, using one fixed table of
 * rank entries built by a static constructor. Each entry pairs an id with the lowest trophy count
 * that earns it. The lookups filter the table by that threshold and then choose by id, so they
 * rely on ids rising together with thresholds. RankUp builds on currentRank to tell whether a
 * trophy gain crossed a threshold. The logging helpers call both lookups for a list of test
 * values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A single rank entry: id orders the ranks, trophies is the lowest count that earns this rank, and
/// label is the display text.
/// </summary>
public class PVPRank {
	/// <summary>
	/// Position of the rank in the ladder. The lookups choose between ranks by this value, not by
	/// list order.
	/// </summary>
	public int id;
	/// <summary>
	/// Lowest trophy count at which this rank counts as reached. A count equal to it already
	/// qualifies.
	/// </summary>
	public int trophies;
	/// <summary>
	/// Labels are not unique: "Duelist", "King of Fighters" and "Arena Champion" each appear twice,
	/// so look a rank up by id, never by label.
	/// </summary>
	public string label;
	
	/// <summary>
	/// Stores the three values as given, with no checks on order or range.
	/// </summary>
	public PVPRank(int i, int t, string l)
	{
		id = i;
		trophies = t;
		label = l;
	}
}

/// <summary>
/// Shared, read-only in practice, rank ladder plus the queries over it. Every method reads the
/// static Map.
/// </summary>
public static class PVPRanks
{
	/// <summary>
	/// Public and not readonly, so other code can change it. Every lookup reads whatever list it
	/// holds at call time.
	/// </summary>
	public static List<PVPRank> Map;
	
	static PVPRanks()
	{
		// In this table ids run from 1 to 216 without gaps, and thresholds rise strictly with id,
		// from 0 up to 142215. The threshold of 0 on id 1 means every trophy count of zero or more
		// has a current rank. A new entry must keep thresholds rising with id, or currentRank and
		// nextRank will pick ranks that do not match the trophy count.
		Map = new List<PVPRank>() {
			new PVPRank(1, 0, "Untested"),
			new PVPRank(2, 15, "Arena Rookie"), 
			new PVPRank(3, 45, "Brawler"),
			new PVPRank(4, 90, "Slugger"),
			new PVPRank(5, 150, "Scapper"),
			new PVPRank(6, 225, "Rumbler"),
			new PVPRank(7, 315, "Grinder"), 
			new PVPRank(8, 420, "Pit Fighter"), 
			new PVPRank(9, 540, "Duelist"), 
			new PVPRank(10, 660, "Gladiator"),
			new PVPRank(11, 795, "Arena Novice"), 
			new PVPRank(12, 930, "Cage Fighter"), 
			new PVPRank(13, 1080, "Pit Champion"), 
			new PVPRank(14, 1230, "The \"Slayer Slayer\""), 
			new PVPRank(15, 1395, "Street Fighter"),
			new PVPRank(16, 1560, "Royal Rumbler"),
			new PVPRank(17, 1755, "King of Fighters"), 
			new PVPRank(18, 1965, "Primal Rager"),
			new PVPRank(19, 2175, "Gem Smasher"),
			new PVPRank(20, 2550, "Fury Fists"),
			
			new PVPRank(21, 2700, "Super Fighter"),
			new PVPRank(22, 2925, "Cow Tipper"),
			new PVPRank(23, 3180, "Dead Ringer"),
			new PVPRank(24, 3480, "Hero Grinder"),
			new PVPRank(25, 3855, "Leeroy Jenkin-ator"),
			
			new PVPRank(26, 4455, "Challenger"),
			new PVPRank(27, 4530, "Copper Gladiator"),
			new PVPRank(28, 4680, "Silver Gladiator"),
			new PVPRank(29, 5055, "Golden Gladiator"),
			new PVPRank(30, 5580, "Platinum Gladiator"),
			new PVPRank(31, 6705, "Legendary Gladiator"),
			new PVPRank(32, 7185, "The Conquerer"),
			new PVPRank(33, 8010, "Prize Fighter"),
			new PVPRank(34, 8610, "Contender"),
			new PVPRank(35, 8835, "Battle Seeker"),
			new PVPRank(36, 9210, "Battle Leader"), 
			new PVPRank(37, 9735, "Battle Master"), 
			new PVPRank(38, 10560, "Battle Lord"),
			new PVPRank(39, 10635, "Dragon Eye"),
			new PVPRank(40, 10785, "Dragon Wing"),
			new PVPRank(41, 11085, "Dragon Talon"), 
			new PVPRank(42, 11535, "Dragon Claw"), 
			new PVPRank(43, 12060, "Dragon Fang"),
			new PVPRank(44, 12660, "Dragon Heart"),
			new PVPRank(45, 13785, "Gem Crusher"),
			new PVPRank(46, 15285, "Warlord"),
			new PVPRank(47, 16935, "Carnage Khan"),
			new PVPRank(48, 18735, "Hero Slayer"),
			new PVPRank(49, 20985, "Unstoppable Force"),
			
			new PVPRank(50, 21135, "Champion"),
			new PVPRank(51, 21360, "Natural Champion"), 
			new PVPRank(52, 21735, "Trained Champion"), 
			new PVPRank(53, 22485, "Skilled Champion"), 
			new PVPRank(54, 23610, "Advanced Champion"), 
			new PVPRank(55, 25110, "Expert Champion"), 
			new PVPRank(56, 26985, "Elite Champion"), 
			new PVPRank(57, 29235, "Arena Champion"), 
			new PVPRank(58, 31860, "Master Champion"), 
			new PVPRank(59, 34860, "Super Champion"), 
			new PVPRank(60, 36360, "Lord Champion"), 
			
			new PVPRank(61, 37110, "Doom Hurricane"),
			new PVPRank(62, 37410, "Champion Slayer"),
			new PVPRank(63, 37785, "Death Dealer"),
			new PVPRank(64, 38235, "Mr. Fatality"),
			new PVPRank(65, 38985, "Lord Of The Ring"),
			
			new PVPRank(66, 41985, "Corpse-Maker"),
			new PVPRank(67, 42135, "Duelist"),
			new PVPRank(68, 42435, "Natural Duelist"), 
			new PVPRank(69, 42810, "Trained Duelist"), 
			new PVPRank(70, 43260, "Skilled Duelist"), 
			new PVPRank(71, 43860, "Advanced Duelist"), 
			new PVPRank(72, 44610, "Expert Duelist"), 
			new PVPRank(73, 45510, "Elite Duelist"), 
			new PVPRank(74, 46560, "Arena Duelist"), 
			new PVPRank(75, 47760, "Master  Duelist"), 
			new PVPRank(76, 49110, "Super  Duelist"), 
			new PVPRank(77, 50610, "Lord Duelist"), 
			
			new PVPRank(78, 50760, "Gore Monger"),
			new PVPRank(79, 50985, "Champion of Blood"),
			new PVPRank(80, 51285, "Bringer of Death"),
			
			new PVPRank(81, 51435, "Slap Happy"),
			new PVPRank(82, 51660, "Dog Of War"),
			new PVPRank(83, 52410, "Wrestler"),
			new PVPRank(84, 52485, "Pro Wrestler"),
			new PVPRank(85, 52785, "Champion Wrester"),
			new PVPRank(86, 53235, "Legendary Wrestler"),
			
			new PVPRank(87, 53985, "WWB Champion"),
			new PVPRank(88, 55485, "Hall of Famer"),
			new PVPRank(89, 55710, "War Chief"),
			new PVPRank(90, 57210, "Death Incarnate"),
			new PVPRank(91, 57420, "Iron Heart"),
			new PVPRank(92, 57870, "Sulton of Slaughter"),
			new PVPRank(93, 57945, "Master of Disaster"),
			
			new PVPRank(94, 58695, "MMA Fighter"),
			new PVPRank(95, 58770, "Atomweight"),
			new PVPRank(96, 58890, "Flyweight"), 
			new PVPRank(97, 59130, "Lightweight"), 
			new PVPRank(98, 59550, "Middleweight"), 
			new PVPRank(99, 60330, "Heavy Weight"), 
			new PVPRank(100, 62580, "MMA Champion"), 
			
			new PVPRank(101, 63255, "Juggernaut"),
			new PVPRank(102, 64455, "Arena God"), 
			new PVPRank(103, 64950, "Fist of the HamStar"), 
			new PVPRank(104, 65700, "Martial Harmist"), 
			
			new PVPRank(105, 65715, "White Belt"),
			new PVPRank(106, 65775, "Yellow Belt"),
			new PVPRank(107, 65895, "Green Belt"),
			new PVPRank(108, 66045, "Blue Belt"),
			new PVPRank(109, 66240, "Orange Belt"),
			new PVPRank(110, 66525, "Red Belt"),
			new PVPRank(111, 66825, "Rainbow Belt"),
			new PVPRank(112, 66900, "Spikey Belt"),
			new PVPRank(113, 67035, "Designer Belt"),
			new PVPRank(114, 68160, "Black Belt"),
			new PVPRank(115, 69660, "Darker Belt"),
			new PVPRank(116, 70110, "Studded Black Belt"),
			new PVPRank(117, 70785, "Void Belt"),
			new PVPRank(118, 73035, "Blackhole Belt"),
			
			new PVPRank(119, 73485, "Iron Eagle"),
			
			new PVPRank(120, 74010, "The Last Dragon"),
			new PVPRank(121, 74085, "Streetfighter"),
			
			new PVPRank(122, 77085, "The Chosen One"),
			new PVPRank(123, 77280, "Arena Gladiator"),
			new PVPRank(124, 77505, "Ichiban"),
			new PVPRank(125, 77805, "Gem-o-cidal Maniac"),
			new PVPRank(126, 78030, "Gem Reaper"),
			new PVPRank(127, 78780, "Amefyst of the North Star"),
			new PVPRank(128, 79380, "Cat's Eye of the Tiger"),
			
			new PVPRank(129, 79530, "Battle Brute"), 
			new PVPRank(130, 79755, "Shogun Show-off"), 
			new PVPRank(131, 80055, "Cyber Hacker"), 
			new PVPRank(132, 80505, "Concusionist"), 
			new PVPRank(133, 80655, "Fight Fixer"), 
			new PVPRank(134, 80805, "Ring Assasin"),
			new PVPRank(135, 81105, "Perfectionist"), 
			new PVPRank(136, 81855, "Terminator"), 
			new PVPRank(137, 82605, "Slayer"), 
			new PVPRank(138, 82680, "Natural Slayer"), 
			new PVPRank(139, 82830, "Trained Slayer"), 
			new PVPRank(140, 83055, "Skilled Slayer"), 
			new PVPRank(141, 83355, "Advanced Slayer"), 
			new PVPRank(142, 83730, "Expert Slayer"), 
			new PVPRank(143, 84180, "Elite Slayer"), 
			new PVPRank(144, 84705, "Arena Slayer"), 
			new PVPRank(145, 85305, "Master Slayer"), 
			new PVPRank(146, 85980, "Super Slayer"), 
			new PVPRank(147, 86730, "Lord Slayer"),
			
			new PVPRank(148, 87555, "War Dancer"),
			new PVPRank(149, 88455, "Arch Duelist"),
			
			new PVPRank(150, 89430, "Mortal Combatist"), 
			new PVPRank(151, 90480, "King of Fighters"), 
			new PVPRank(152, 91980, "God of Fighters"), 
			
			new PVPRank(153, 92055, "Natural Enforcer"), 
			new PVPRank(154, 92205, "Trained Enforcer"), 
			new PVPRank(155, 92430, "Skilled Enforcer"), 
			new PVPRank(156, 92730, "Advanced Enforcer"), 
			new PVPRank(157, 93105, "Expert Enforcer"), 
			new PVPRank(158, 93555, "Elite Enforcer"), 
			new PVPRank(159, 94080, "Arena Enforcer"), 
			new PVPRank(160, 94680, "Master Enforcer"), 
			new PVPRank(161, 95355, "Super Enforcer"), 
			new PVPRank(162, 96105, "Lord Enforcer"), 
			new PVPRank(163, 96930, "King Enforcer"), 
			
			new PVPRank(164, 97830, "Praetorian"),
			new PVPRank(165, 98130, "Immortal"),
			new PVPRank(166, 98355, "Executioner"),
			new PVPRank(167, 98655, "Fightng Ace"),
			
			new PVPRank(168, 98880, "Victor"), 
			new PVPRank(169, 98895, "Natural Victor"), 
			new PVPRank(170, 98940, "Trained Victor"), 
			new PVPRank(171, 99015, "Skilled Victor"), 
			new PVPRank(172, 99135, "Advanced Victor"), 
			new PVPRank(173, 99285, "Expert Victor"), 
			new PVPRank(174, 99465, "Elite Victor"), 
			new PVPRank(175, 99675, "Arena Victor"), 
			new PVPRank(176, 99915, "Master Victor"), 
			new PVPRank(177, 100170, "Super Victor"), 
			new PVPRank(178, 100440, "Lord Victor"), 
			
			new PVPRank(179, 100590, "Mad Dog"),
			new PVPRank(180, 102090, "Top Dog"),
			new PVPRank(181, 102240, "Seasoned Veteran"),
			new PVPRank(182, 102465, "Vindicator"),
			new PVPRank(183, 102765, "Facemelter"),
			new PVPRank(184, 103215, "Firebrand"),
			new PVPRank(185, 103740, "Ring Assassin"),
			new PVPRank(186, 104415, "Fighting Ringwraith"),
			new PVPRank(187, 105165, "Powerhouse"),
			
			new PVPRank(188, 105240, "Natural Savage"), 
			new PVPRank(189, 105390, "Trained Savage"), 
			new PVPRank(190, 105615, "Skilled Savage"), 
			new PVPRank(191, 105915, "Advanced Savage"), 
			new PVPRank(192, 106290, "Expert Savage"), 
			new PVPRank(193, 106740, "Elite Savage"), 
			new PVPRank(194, 107265, "Arena Savage"), 
			new PVPRank(195, 107865, "Master Savage"), 
			new PVPRank(196, 108540, "Super Savage"), 
			new PVPRank(197, 109290, "Lord Savage"), 
			
			new PVPRank(198, 110115, "Demolisher"),
			new PVPRank(199, 110340, "Headknocker"),
			new PVPRank(200, 110490, "Nightmare"),
			new PVPRank(201, 111990, "Living Blade"),
			new PVPRank(202, 112065, "Ring Ravager"),
			new PVPRank(203, 112215, "Diemond Back"),
			
			new PVPRank(204, 112515, "Arena Warrior"), 
			new PVPRank(205, 112965, "Arena Hero"), 
			new PVPRank(206, 113565, "Arena Legend"), 
			new PVPRank(207, 114315, "Arena Overlord"), 
			new PVPRank(208, 115215, "Anrea Conquerer"), 
			new PVPRank(209, 116265, "Arena BattleMaster"), 
			new PVPRank(210, 117465, "Arena Crusader"), 
			new PVPRank(211, 118965, "Arena Vindicator"), 
			new PVPRank(212, 121215, "Arena Warlord"), 
			new PVPRank(213, 124215, "Arena Master"), 
			new PVPRank(214, 128715, "Top Contender"), 
			new PVPRank(215, 134715, "Arena Champion"), 
			new PVPRank(216, 142215, "Arena Grand Master")
			
		};
	}
	
	/// <summary>
	/// Returns the reached rank with the highest id. Worked example: for 100 trophies the
	/// thresholds 0, 15, 45 and 90 qualify (ids 1 to 4), so the result is id 4, "Slugger". At
	/// exactly 150 the result is id 5, since the comparison is less-or-equal.
	/// </summary>
	public static PVPRank currentRank(int trophies)
	{
		// Scans the whole table on every call, then sorts the matches, so each call costs time in
		// proportion to the table size plus a sort.
		List<PVPRank> list = Map.Where(r => r.trophies <= trophies).ToList();
		// The filter is empty only when trophies is below the lowest threshold, which with this
		// table means a negative count.
		if (list.Count > 0)
		{
			// Sorting by id makes the choice depend on ids rather than on the entries' order in
			// Map.
			return list.OrderBy(r => r.id).LastOrDefault();
		}
		else
		{
			return Map[Map.Count - 1];	
		}
	}
	
	/// <summary>
	/// Returns the lowest-id rank whose threshold is still above trophies. For 100 trophies that is
	/// id 5, "Scapper", at 150. The comparison is strict, so at exactly 150 the result is id 6, at
	/// 225.
	/// </summary>
	public static PVPRank nextRank(int trophies)
	{
		List<PVPRank> list = Map.Where(r => r.trophies > trophies).ToList();
		if (list.Count > 0)
		{
			return list.OrderBy(r => r.id).FirstOrDefault();
		}
		else
		{
			// Reached once trophies is at or above the top threshold of 142215. The top entry
			// itself is then returned, so the gap computed from it is zero or negative.
			return Map[Map.Count - 1];	
		}
	}

	/// <summary>
	/// Here trophies is the total after the reward was added. The method answers whether the total
	/// before the reward was below the current rank's threshold, meaning the gain crossed into a
	/// new rank. Crossing several ranks at once still gives only true.
	/// </summary>
	public static bool RankUp(int reward, int trophies)
	{
		// Threshold of the rank reached at the new total.
		int c_t_r = currentRank(trophies).trophies;
		// Worked example: RankUp(20, 160) gives current rank id 5 at threshold 150, and 160 - 20 =
		// 140 is below 150, so the result is true. RankUp(5, 160) checks 155 against 150 and
		// returns false. A reward of zero or less returns false for any non-negative total.
		return ((trophies - reward) < c_t_r);
	}
	
	/// <summary>
	/// Logs one line per value in input between the two banner lines. Passing null makes the
	/// foreach throw.
	/// </summary>
	public static void testRanks(List<int> input)
	{
		Debug.Log(" =============== TESING PVP RANKS=========================");
		foreach (int i in input)
		{
			logRank(i);
		}
		Debug.Log(" ============== END TESTING PVP RANKS=====================");
	}
	
	/// <summary>
	/// Logs the current rank's label for r, the trophies still needed to reach the next rank, and
	/// that next rank's label. For 100 trophies it reports "Slugger", 50 and "Scapper".
	/// </summary>
	public static void logRank(int r)
	{
		// nextRank runs twice here, and each call filters and sorts the whole table again.
		Debug.Log("Trophies " + r + ": currentRank: " + currentRank(r).label + ", Next Rank in:" + (nextRank(r).trophies - r) + ", Next Rank Label: " + nextRank(r).label);
	}
	
	/// <summary>
	/// Searches by id rather than by list position, so the result does not depend on where the
	/// entry sits in Map.
	/// </summary>
	public static PVPRank GetRankByID(int id)
	{
		// FirstOrDefault yields null when no entry has this id, for example 0 or 217 with this
		// table. Callers must check for null before reading any fields.
		PVPRank r = Map.Where(rank => rank.id == id).FirstOrDefault();
		return r;
	}
	
}
