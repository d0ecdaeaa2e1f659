/*
 * Carries one outcome of resolving an action. DamagePopup.Show reads its event type and flags to
 * choose a material and label. The gem type lists start empty, never null.
 */
using System.Collections.Generic;

public class SolverResult
{
	public Entity caster;
	public Avatar   casterA;
	public Entity   target;
	public Avatar   targetA;	
	public bool     isAction;	
	public Spell    spell;
	public Effect   effect;
	public int       damage;
	public int       targetHPSnapshot = -1;
	public ResultEventTypes eventType;
	public SpellTypes spellType;
	public bool isCritical;
	public bool isImmune;
	public bool isAbsorbed;
	public bool isSlimeNerfed;
	public bool isReflected;
	public bool isBoardDamage;
	public bool isNewEffect;
	public bool suppressNPCReaction;
	public List<GemTypes> freezeGemTypes = new List<GemTypes>();
	public List<GemTypes> unfreezeGemTypes = new List<GemTypes>();
}
