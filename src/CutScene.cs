/*
 * Plain data for one cut scene, filled from JSON by CutScenes.
 */
using System.Collections.Generic;

public class CutScene
{
	public int ID;
	public string PrefabName;
	public List<CSAvatar> Avatars;
	public List<string> Dialogues;
	public List<string> Banters;
	public int playState = -1;
	/// <summary>
	/// Left empty, CSManager loads no background prefab.
	/// </summary>
	public string bgPrefab = string.Empty;
}
