/// <summary>
/// Holds one applied instance of an EffectTemplate. The constructor copies duration, isTemporary,
/// onRemove, float1 and float2 from the template. It starts turnsRemaining at the template duration
/// and stacks at stackInitial, and sets spellType only when a spell template is passed.
/// </summary>
public class Effect
{
	
	public EffectTemplate template;
	public int turnApplied = -1;
	public int turnsRemaining = -1;
	
	public bool     isTemporary;
	public int      duration;
	public int      stacks = -1;
	public string   onRemove;
	public float    float1;
	public float    float2;
	public float    damage;
	public SpellTypes spellType;
	
	public Effect(EffectTemplate template, int turnApplied, SpellTemplate spellT = null) {
		this.template     = template;
		this.isTemporary  = template.isTemporary;
		this.duration     = template.duration;
		this.onRemove     = template.onRemove;
		this.float1       = template.float1;
		this.float2       = template.float2;
		this.turnApplied  = turnApplied;
		this.turnsRemaining = template.duration;
		stacks = template.stackInitial;
		damage = 0;
		if (spellT != null)
		spellType = spellT.spellType;
	}
}
