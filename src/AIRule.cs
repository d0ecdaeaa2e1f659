/*
 * Loads AI rules from JSON into a static array of rulesets and hands out one ruleset by index as a
 * new list.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

public class AIRule {
	public AITest[] tests;
	public string action; //"cast", "next", "switch"
	public int spell;
	public bool greedy = false;
	public float chance = 1;
}

public class AITest {
	public string field;
	public string test; //"===", "!==","<=",">=",">","<"
	public string value;
	public string valueType;
}


public class AIRuleset
{
	public static AIRule[][] AIRuleSets;

	public static void InitFromJSON (string jsonString) {
		AIRuleSets = JsonConvert.DeserializeObject<AIRule[][]>(jsonString);
	}
	public static List<AIRule> GetRuleSet(int index) {
		// Indexes outside the array give null; InitFromJSON must run first.
		if (index >= 0 && index < AIRuleSets.Length) {
			return AIRuleSets[index].ToList();
		}
		return null;
	}
}
