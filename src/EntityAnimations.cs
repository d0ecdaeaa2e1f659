/*
 * Loads animation definitions from a JSON resource into a static name map and serves them by name.
 * Each entry's Init runs once, on load, so its reaction time in seconds is ready.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

public static class EntityAnimations
{
	private static Dictionary<string, EntityAnimation> map = new Dictionary<string, EntityAnimation>();
	
	public static void Init() {
		TextAsset jsonObj   = (TextAsset)Resources.Load("Data/Templates/animationtemplates");
		string    jsonString = System.Text.Encoding.UTF8.GetString(jsonObj.bytes);
		
		EntityAnimation[] list = JsonConvert.DeserializeObject<EntityAnimation[]>(jsonString);
		
		foreach (EntityAnimation anim in list) {
			// The first entry with a given name wins. Later duplicates, including those from a
			// repeated Init, are skipped without running their Init.
			if (!map.ContainsKey(anim.name)) {
				anim.Init();
				map.Add(anim.name, anim);
			}
		}
	}
	
	public static EntityAnimation Get(string name) {
		// An unknown name returns null rather than throwing, so callers must check the result.
		if (map.ContainsKey(name)) {
			Debug.Log("Playing Animation:"+name+":"+map[name].targetReactionFrame);
			return map[name];
		}
		return null;
	}
}
