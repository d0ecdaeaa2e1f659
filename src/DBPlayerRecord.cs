/*
 * Plain data record of a player's full saved state: appearance and equipment choices, progress
 * counters, stat allocations, byte arrays for items, spells, talents and quests, and a list of
 * node tickets. It has no logic of its own.
 */
using System.Collections.Generic;
using DBEntities;

public class DBPlayerRecord
{
	public int SkinColor;
	public int EyeColor;
	public int HairColor;
	public int Eyes;
    public int Hair;
    public string Gender;
	public int Helm;
	public int Weapon;
	public int Back;
	public int Armor;

	public int Pet;
	public int Gold;
	public int XP;
	public int NodeID;
	public int Level;
    public int StatWeapon;
    public int StatMagic;
    public int StatPotion;
    public int StatPet;
    public int StatHP;
    public byte[] Items;
    public byte[] Spells;
    public byte[] Talents;
    public byte[] Quests;
    public byte[] TalentsActive;
    public List<NodeTicket> NodeTickets;
}
