/*
 * Shows the game background. On Init it instantiates a prefab from the Backgrounds resource
 * folder, using prefabURL when set and BG_Forest_A otherwise, and adds it as a child.
 */
using UnityEngine;

public class FrameGameBG : Frame
{
	private Session session;

	public GameObject bg;		

	private string resourceDir = "SceneGame/Prefabs/Backgrounds/";
	public string prefabURL = string.Empty;
	public FrameGameBG()
		: base()
	{
		session = Session.GetInstance();
	}
	
	override public void Init(string name, ICommandHandler parent, GameObject wrapper)
	{
		base.Init(name, parent, wrapper);
		
		var bounds = GetViewportBounds(false);
		
		if(string.IsNullOrEmpty(prefabURL)) bg = Object.Instantiate(Resources.Load(resourceDir + "BG_Forest_A")) as GameObject;
		else bg = Object.Instantiate(Resources.Load(resourceDir + prefabURL)) as GameObject;
		AddChild(bg);
	}
}
