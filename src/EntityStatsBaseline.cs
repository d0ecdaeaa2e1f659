/// <summary>
/// Holds base stats for an entity. ApplyMod and ApplyStatReward add only into the five core
/// counters, leaving hpMax, the plain stats, defense, offense and modHP unchanged.
/// </summary>
public class EntityStatsBaseline
{
	public int hpMax;
	
	public int weaponCore;
	public int magicCore;
	public int potionCore;
	public int petCore;
	public int hpCore;
	
	public int weapon   = 0;
	public int magic    = 0;
	public int potion   = 0;
	public int pet      = 0;
	public float defense;
	public float offense = 1.0f;
	
	public float modHP = 1.0f;
	
	public void ApplyMod(EntityStatsBaseline mod) {
		weaponCore += mod.weaponCore;
		magicCore  += mod.magicCore;
		potionCore += mod.potionCore;
		petCore    += mod.petCore;
		hpCore     += mod.hpCore;
	}
	
	public void ApplyStatReward(StatReward sr) {
		weaponCore += sr.weapon;
		magicCore  += sr.magic;
		potionCore += sr.potion;
		petCore    += sr.pet;
		hpCore     += sr.hp;
	}
}
