/*
 * SpellTemplate holds one spell's definition as deserialised from JSON, with two derived flags.
 * SpellTemplates is a static registry that InitFromJSON fills into two dictionaries, one keyed by
 * name and one by id. Lookups, per-gem-type groupings and filtered lists all read from these
 * dictionaries.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;


public class SpellTemplate
{
	public string name;
	public int id;
	public string[] anims;
	public SpellTypes spellType;
	public GemTypes gemType;
	public bool isPetCaster;
	public float damageTuning;
	public string damageModel;
	public bool isPerfectOnly;
	public SideEffects sideEffect;
	public STEffect[] effects;
	public int cooldown;
	public bool isFXImpactOnly;

	/// <summary>
	/// Newtonsoft keeps these initial values for any field the JSON omits, so every spell reacts
	/// with "All Hit Body" and accepts a gem range of 0 to 999 unless told otherwise.
	/// </summary>
	public string[] reactionNames = new string[]{"All Hit Body"};
	public int[] gemRange = new int[]{0,999};

	public string aiBoardModel = string.Empty;
	public string masterSpellFX = string.Empty;
	public string description = "Skill Descriptions have not been added yet!  This is a skill that does something nifty!";

	public bool isPetTarget {
		get {
			return (sideEffect == SideEffects.FreezePet);
		}
	}

	/// <summary>
	/// The test works on the numeric enum values: spellType must be 1 to 4 and gemType 2 to 5. A
	/// spellType of 3 with a gemType of 6 is not a player spell.
	/// </summary>
	public bool IsPlayerSpell
	{
		get {
			int st = (int)spellType;
			int gt = (int)gemType;
			return (st >= 1 && st <= 4 && gt >= 2 && gt <= 5);
		}
	}
}

public static class SpellTemplates
{
	public static void InitFromJSON(string jsonString) 
	{		
		SpellTemplate[] templates = JsonConvert.DeserializeObject<SpellTemplate[]>(jsonString);
		foreach (SpellTemplate s in templates) {
			// When names repeat, the first template is kept and later ones are logged and skipped.
			// Calling this again skips every name already loaded.
			if (map.ContainsKey(s.name)) {
				Debug.Log(" ************** DUPLICATE SPELLT: " + s.name);
				continue;
			}
			map.Add(s.name,s);	
			// Ids are not checked for repeats, so two differently named templates with the same id
			// make Dictionary.Add throw after the second name has already been stored.
			mapbyid.Add(s.id,s);
		}
	}

	/// <summary>
	/// The dictionary indexer throws KeyNotFoundException for an unknown name; Get by id does the
	/// same for an unknown id.
	/// </summary>
	public static SpellTemplate Get(string name) {
		Debug.Log("SPELL TEMPLATE NAME: +++++++++++++++> " + name);
		return map[name];
	}

	public static SpellTemplate Get(int id) 
	{
		return mapbyid[id];
	}

	public static List<SpellTemplate> GetByGemType(GemTypes type) 
	{
		List<SpellTemplate> list = new List<SpellTemplate>();
		
		foreach (SpellTemplate s in map.Values) 
		{
			if (s.gemType == type) {
				list.Add(s);
			}
		}
		
		return list;
	}

	public static Dictionary<GemTypes,List<SpellTemplate>> GetAllSpellsByType() 
	{
		Dictionary<GemTypes,List<SpellTemplate>> list = new Dictionary<GemTypes,List<SpellTemplate>>();
		
		foreach (SpellTemplate s in map.Values) 
		{
			// A gem type gets a key only once a spell of that type is found, so types with no
			// spells are absent from the result.
			if (!list.ContainsKey(s.gemType)) {
				list.Add(s.gemType, new List<SpellTemplate>());
			}
			
			list[s.gemType].Add(s);
		}
		
		return list;
	}

	public static List<SpellTemplate> GetAllPlayerSpells() 
	{
		List<SpellTemplate> list = new List<SpellTemplate>();
		
		foreach (SpellTemplate s in map.Values) 
		{
			if (s.IsPlayerSpell) {
				list.Add(s);
			}
		}
		
		return list;
	}

	public static List<SpellTemplate> GetAllSpells() {
		return new List<SpellTemplate>(map.Values);
	}

	public static int Count 
	{
		get {
			if (map != null) {
				return map.Count;
			} else {
				return 0;
			}
		}
	}

	static Dictionary<string,SpellTemplate> map = new Dictionary<string,SpellTemplate>();
	static Dictionary<int,SpellTemplate> mapbyid = new Dictionary<int,SpellTemplate>();
}
