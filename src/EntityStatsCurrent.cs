/// <summary>
/// Holds an entity's live stat values, with hp kept apart from hpMax and defaults set for offense,
/// accuracy and avoidance.
/// </summary>
public class EntityStatsCurrent
{
	public int hp;
	public int hpMax;
	public int weapon = 0;
	public int magic  = 0;
	public int potion = 0;
	public int pet    = 0;
	public float defense  = 0f;
	public float offense   = 1.0f;
	public float accuracy   = 1.0f;
	public float avoidance   = 0.03f;	
}
