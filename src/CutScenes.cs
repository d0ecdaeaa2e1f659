/*
 * Keeps cut scenes keyed by ID, filled by InitFromJSON from a JSON array, and returns them through
 * Get.
 */
using System.Collections.Generic;

using Newtonsoft.Json;

public static class CutScenes
{
	private static Dictionary<int, CutScene> map;
	private static Dictionary<int, CutScene> banterMap;

	public static void InitFromJSON(string jsonString)
	{
		// Each call rebuilds both maps, so scenes from an earlier call are dropped.
		map = new Dictionary<int, CutScene>();
		banterMap = new Dictionary<int, CutScene>();
		CutScene[] tempArr = JsonConvert.DeserializeObject<CutScene[]>(jsonString);
		foreach (CutScene item in tempArr)
		{
						// Dictionary.Add throws on a repeated ID, so IDs in the array must be
						// unique.
						map.Add(item.ID, item);
		}
		
	}
	
	public static void Add(string jsonString)
	{
		CutScene cs = JsonConvert.DeserializeObject<CutScene>(jsonString);
	}
	
	public static CutScene Get(int id, bool banter = false)
	{
		// Without the banter flag the main map wins; otherwise, or on a miss, banterMap is tried,
		// and null comes back if neither holds the ID.
		if(!banter && map.ContainsKey(id))
		{
			return map[id];
		}
		if(banterMap.ContainsKey(id))
		{
			return banterMap[id];
		}
		return null;
	}
}
