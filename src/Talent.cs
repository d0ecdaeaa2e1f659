/*
 * Holds one talent: the template constructor copies its id and name and keeps a reference to the
 * template, while the numeric fields start at zero.
 */
using UnityEngine;

public class Talent
{
	public float floatA;
	public float floatB;
	public int intA;
	public int intB;
	public string name;
	public int id;
	public TalentTemplate template;

	public Talent() {
	}

	public Talent(TalentTemplate talentT) {
		id = talentT.id;
		name = talentT.name;
		template = talentT;
	}
}
