/*
 * Holds one level's ID, name, progress texts and start and end NPCs; it has no behavior.
 */
using UnityEngine;
using Newtonsoft.Json;

public class Level
{
	public int ID;
	public string name;
	public string textProgress;
	public string textComplete;
	public int startNPCID;
	public string startNPCName = string.Empty;
	public int endNPCID;
	public string endNPCName = string.Empty;
	public bool hide;
}
