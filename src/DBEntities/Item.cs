namespace DBEntities
{
	/// <summary>
	/// One row of the item table in the game data.
	/// </summary>
	public class Item
	{
		public int ID;
		public string Name;
		public string Description;
		public EquipSlots Slot;
		public string fileTexture;
		public int Cost;
		public int Level;
		public int StoryID;
		public int SkeletonTypeID;
		public int AI;
		public bool GenderNeutral;
	}

	/// <summary>
	/// One row of the shop table in the game data.
	/// </summary>
	public class Shop
	{
		public int ID;
		public string Name;
	}

	/// <summary>
	/// Gear slots, numbered as the item table's slot column. Several names share a value; the first
	/// name of each value is the one ToString gives, and the item texture folders are named by it.
	/// </summary>
	public enum EquipSlots
	{
		Weapon = 0, WEAPON = 0, OFFHAND = 0, Hat = 0,
		Armor = 1, ARMOR = 1, Body = 1,
		Helm = 2, HELM = 2, Head = 2, Talisman = 2, POTION = 2,
		Cape = 3, BACK = 3, BackPack = 3,
		Pet = 4, PET = 4
	}

	/// <summary>
	/// NPC elements, numbered as the NPC table's element column.
	/// </summary>
	public enum NPCElements
	{
		Fire = 0,
		TitanOfHeat = 1,
		Water = 2,
		Rock = 3,
		Metal = 4,
		TitanOfEnergy = 5,
		TitanOfMagic = 6,
		Wood = 7,
		Earth = 8,
		Air = 9,
		TitanOfTheElements = 10
	}
}
