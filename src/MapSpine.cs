/// <summary>
/// Plain data: Spine asset names and animation names, with npcID defaulting to 0.
/// </summary>
public class MapSpine
{
	public int npcID = 0;
	public string skeleton;
	public string atlas;
	public string texture;
	public string idle;
	public string action;
	public string trigger;
}
