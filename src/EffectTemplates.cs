/*
 * Keeps a static name-keyed table of effect templates built from a JSON array. Get only works
 * after InitFromJSON has run, because the map is null until then.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

public class EffectTemplates
{
	private static Dictionary<string, EffectTemplate> map;

	public static void InitFromJSON(string jsonString) {
		map = new Dictionary<string, EffectTemplate>();
		EffectTemplate[] list = JsonConvert.DeserializeObject<EffectTemplate[]>(jsonString);
		
		foreach (EffectTemplate et in list) {
			// A duplicate name makes Dictionary.Add throw, which ends the load partway.
			map.Add(et.name, et);
		}
	}
	
	public static EffectTemplate Get(string name) {
		// An unknown name throws KeyNotFoundException.
		return map[name];
	}
}
