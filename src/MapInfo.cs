/// <summary>
/// Plain data: a stat-value pair, and a named, typed map point with id.
/// </summary>
public class StatValue{
	public CoreStats stat;
	public int v;
}

public class MapInfo{

	public string name;
	public MapInfoType type;

	public float x;
	public float y;
	public float z;

	public int id;
}
