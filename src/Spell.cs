/// <summary>
/// Binds a caster, a template and a rank. castTurn stays -1 when the constructor is not given one.
/// </summary>
public class Spell
{
	public SpellTemplate template;
	public Entity caster;
	public int rank = 0;
	
	public int castTurn = -1;
	
	public Spell (Entity caster, SpellTemplate template, int rank, int castTurn = -1) {
		this.caster = caster;
		this.template = template;
		this.rank = rank;
		this.castTurn = castTurn;
	}
}
