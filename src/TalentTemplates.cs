/*
 * Keeps talent templates in a static dictionary keyed by name. InitFromJSON builds that
 * dictionary, and lookups by name, lookups by id, ToList and Count read from it.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

public class TalentTemplate
{
	public int id;
	public string name;
	public string desc;
	public int requiredLevel;
	public GemTypes gemType;
	/// <summary>
	/// Newtonsoft keeps -1 when the JSON gives no probability.
	/// </summary>
	public float probability = -1;
}

public static class TalentTemplates
{
	static Dictionary<string,TalentTemplate> map;

	public static void InitFromJSON(string jsonString) 
	{
		// Each call starts a fresh map. A repeated name makes Dictionary.Add throw part way
		// through, leaving only the templates before it.
		map = new Dictionary<string,TalentTemplate>();
		TalentTemplate[] templates = JsonConvert.DeserializeObject<TalentTemplate[]>(jsonString);
		foreach (TalentTemplate t in templates) {
			map.Add(t.name, t);
		}
	}

	public static TalentTemplate Get(string name) {
		// Before InitFromJSON the map is null, so both Get methods throw NullReferenceException,
		// while Count returns 0. An unknown name returns null.
		if (map.ContainsKey(name)) {
			return map[name];
		}
		return null;
	}

	public static TalentTemplate Get(int id) 
	{
		// Searches the values one by one and returns the first template with a matching id, or
		// null if none matches.
		foreach (TalentTemplate t in map.Values) 
		{
			if (t.id == id) return t;
		}
		return null;
	}

	public static List<TalentTemplate> ToList() {
		return new List<TalentTemplate>(map.Values);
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
}
