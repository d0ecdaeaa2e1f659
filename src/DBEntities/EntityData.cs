namespace DBEntities
{
	/// <summary>
	/// The look of a character (player or NPC): colours, face, gear item IDs and skeleton.
	/// </summary>
	public class EntityData
	{
		public int ID;
		public string Gender;
		public int SkinColor;
		public int HairColor;
		public int EyeColor;
		public int Eyes;
		public int Hair;
		public int Helm;
		public int Weapon;
		public int Back;
		public int Armor;
		public int Pet;
		public int SkeletonTypeID;
		public int Level;

		public EntityData()
		{
		}

		/// <summary>
		/// A plain EntityData with the same look, so a preview can change gear without touching
		/// the original.
		/// </summary>
		public EntityData Clone()
		{
			EntityData e = new EntityData();
			e.ID = ID;
			e.Gender = Gender;
			e.SkinColor = SkinColor;
			e.HairColor = HairColor;
			e.EyeColor = EyeColor;
			e.Eyes = Eyes;
			e.Hair = Hair;
			e.Helm = Helm;
			e.Weapon = Weapon;
			e.Back = Back;
			e.Armor = Armor;
			e.Pet = Pet;
			e.SkeletonTypeID = SkeletonTypeID;
			e.Level = Level;
			return e;
		}

		/// <summary>
		/// Puts the item's ID in the field of its slot.
		/// </summary>
		public void EquipItem(Item item)
		{
			switch (item.Slot)
			{
				case EquipSlots.Weapon: Weapon = item.ID; break;
				case EquipSlots.Armor: Armor = item.ID; break;
				case EquipSlots.Helm: Helm = item.ID; break;
				case EquipSlots.Cape: Back = item.ID; break;
				case EquipSlots.Pet: Pet = item.ID; break;
			}
		}

		/// <summary>
		/// True when the field of the item's slot holds the item's ID.
		/// </summary>
		public bool IsItemEquipped(Item item)
		{
			switch (item.Slot)
			{
				case EquipSlots.Weapon: return Weapon == item.ID;
				case EquipSlots.Armor: return Armor == item.ID;
				case EquipSlots.Helm: return Helm == item.ID;
				case EquipSlots.Cape: return Back == item.ID;
				case EquipSlots.Pet: return Pet == item.ID;
			}
			return false;
		}
	}

	/// <summary>
	/// An enemy: one row of the NPC table in the game data.
	/// </summary>
	public class NPCData : EntityData
	{
		public string name;
		public string fileAtlasTexture;
		public int AI;
		public NPCElements Element;
		public int NPCType;
	}
}
