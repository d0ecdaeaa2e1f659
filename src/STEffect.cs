/// <summary>
/// Plain data: an effect name, a target choice, and four string arrays of conditions on the target
/// and caster.
/// </summary>
public class STEffect
{
	public string effectName;
	public STEffectTargets target;
	public string[] targetHas;
	public string[] targetHasNo;
	public string[] casterHas;
	public string[] casterHasNo;
}
