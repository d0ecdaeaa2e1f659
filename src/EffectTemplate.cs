/// <summary>
/// Describes one kind of effect as deserialized from JSON by EffectTemplates. Effect copies several
/// of these values into each applied instance.
/// </summary>
public class EffectTemplate
{
	public string name;
	public string description;
	public EffectTypes type;
	public bool isTemporary = true;
	public int  duration;
	public Statuses status;
	public bool isStack;
	public bool isParallel;
	public int stackMax;
	public int stackInitial;
	public Entity.Stats stat;
	public string op;
	public string damageModel;
	public float damageTuning;
	public bool isVisible = true;
	public CombatPhases[] phases;
	public float float1;
	public float float2;
	public string onRemove;
	public string icon;
}
