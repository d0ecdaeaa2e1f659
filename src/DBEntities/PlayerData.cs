using System;
using System.Collections.Generic;
using System.Linq;

namespace DBEntities
{
	/// <summary>
	/// The player's character and progress. Items, Spells, Talents and Upgrades are bit arrays: ID n
	/// is bit n-1, most significant bit first in each byte (as LeaderboardRank reads Upgrades).
	/// Quests holds one progress byte per quest ID. The arrays are sized for every ID the game data
	/// uses and grow when a larger ID is added.
	/// </summary>
	public class PlayerData : EntityData
	{
		public string facebookID;
		public int Gold;
		public int XP;
		public int NodeID;
		public int Lives;
		public DateTime LifeRegenTS;
		public int StatWeapon;
		public int StatMagic;
		public int StatPet;
		public int StatPotion;
		public int StatHP;
		public int Trophies;
		public bool PVPEnabled;
		public int Name1;
		public int Name2;
		public int Name3;

		public byte[] Items = new byte[128];
		public byte[] Spells = new byte[64];
		public byte[] Talents = new byte[16];
		public byte[] Upgrades = new byte[8];
		public byte[] Quests = new byte[512];
		public byte[] TalentsActive = new byte[4];

		public List<NodeTicket> NodeTickets = new List<NodeTicket>();
		public List<FBUser> FBFriends = new List<FBUser>();
		public FBUser FBData;

		public PlayerData()
		{
			Level = 1;
		}

		public int ItemCount { get { return CountBits(Items); } }
		public int SpellCount { get { return CountBits(Spells); } }
		public int TalentCount { get { return CountBits(Talents); } }

		public bool HasUpgrade(int id) { return IsBitSet(Upgrades, id - 1); }
		public void AddUpgrade(int id) { Upgrades = SetBit(Upgrades, id - 1, true); }

		public bool HasItem(Item item) { return HasItem(item.ID); }
		public bool HasItem(int itemID) { return IsBitSet(Items, itemID - 1); }
		public void AddItem(Item item) { AddItem(item.ID); }
		public void AddItem(int itemID) { Items = SetBit(Items, itemID - 1, true); }
		public void RemoveItem(Item item) { Items = SetBit(Items, item.ID - 1, false); }

		public bool HasSpell(int id) { return IsBitSet(Spells, id - 1); }
		public void AddSpell(int id) { Spells = SetBit(Spells, id - 1, true); }
		public void RemoveSpell(int id) { Spells = SetBit(Spells, id - 1, false); }

		public bool HasTalent(int id) { return IsBitSet(Talents, id - 1); }
		public void AddTalent(int id) { Talents = SetBit(Talents, id - 1, true); }

		/// <summary>
		/// True when the talent fills one of the four active slots (0 marks an empty slot).
		/// </summary>
		public bool IsTalentEquipped(int id)
		{
			return id > 0 && TalentsActive != null && Array.IndexOf(TalentsActive, (byte)id) >= 0;
		}

		public void AddStats(int weapon, int magic, int pet, int potion, int hp)
		{
			StatWeapon += weapon;
			StatMagic += magic;
			StatPet += pet;
			StatPotion += potion;
			StatHP += hp;
		}

		/// <summary>
		/// 0 for a quest never played.
		/// </summary>
		public byte getQuestProgress(int progressIndex)
		{
			if (Quests == null || progressIndex < 0 || progressIndex >= Quests.Length)
				return 0;
			return Quests[progressIndex];
		}

		public void setQuestProgress(int index, byte value)
		{
			if (index < 0)
				return;
			Quests = Grow(Quests, index + 1);
			Quests[index] = value;
		}

		public FBUser GetFBFriend(string fbid)
		{
			return FBFriends.Find(f => f.strFBID == fbid);
		}

		public FBUser GetFBFriend(long fbid)
		{
			return GetFBFriend(fbid.ToString());
		}

		/// <summary>
		/// True when a sync with the other record would change neither side: the same look, numbers,
		/// PvP name and trophies, bit arrays, quest progress, active talents and node tickets.
		/// </summary>
		public bool IsPlayerRecordSync(PlayerData other)
		{
			return SkinColor == other.SkinColor && EyeColor == other.EyeColor && HairColor == other.HairColor
				&& Eyes == other.Eyes && Hair == other.Hair && Gender == other.Gender
				&& Helm == other.Helm && Weapon == other.Weapon && Back == other.Back && Armor == other.Armor && Pet == other.Pet
				&& Gold == other.Gold && XP == other.XP && NodeID == other.NodeID && Level == other.Level
				&& StatWeapon == other.StatWeapon && StatMagic == other.StatMagic && StatPet == other.StatPet
				&& StatPotion == other.StatPotion && StatHP == other.StatHP
				&& PVPEnabled == other.PVPEnabled && Name1 == other.Name1 && Name2 == other.Name2 && Name3 == other.Name3
				&& Trophies == other.Trophies
				&& Same(Items, other.Items) && Same(Spells, other.Spells) && Same(Talents, other.Talents)
				&& Same(Upgrades, other.Upgrades) && Same(Quests, other.Quests) && Same(TalentsActive, other.TalentsActive)
				&& IsTicketsSync(other);
		}

		/// <summary>
		/// True when both records hold the same node tickets: one per node on each side, with the
		/// same tickets, friend tickets, battle count and last battle time.
		/// </summary>
		public bool IsTicketsSync(PlayerData other)
		{
			List<NodeTicket> mine = NodeTickets ?? new List<NodeTicket>();
			List<NodeTicket> theirs = other.NodeTickets ?? new List<NodeTicket>();
			if (mine.Count != theirs.Count)
				return false;
			foreach (NodeTicket t in mine)
			{
				NodeTicket o = theirs.Find(p => p.NodeID == t.NodeID);
				if (o == null || !t.IsSameAs(o))
					return false;
			}
			return true;
		}

		private static bool Same(byte[] a, byte[] b)
		{
			if (a == null || b == null)
				return a == b;
			return a.SequenceEqual(b);
		}

		private static int CountBits(byte[] bits)
		{
			int n = 0;
			if (bits != null)
			{
				foreach (byte b in bits)
				{
					for (int v = b; v != 0; v &= v - 1)
						n++;
				}
			}
			return n;
		}

		private static bool IsBitSet(byte[] bits, int index)
		{
			if (bits == null || index < 0 || index >= bits.Length * 8)
				return false;
			return (bits[index / 8] & (1 << (7 - index % 8))) != 0;
		}

		private static byte[] SetBit(byte[] bits, int index, bool on)
		{
			if (index < 0)
				return bits;
			bits = Grow(bits, index / 8 + 1);
			byte mask = (byte)(1 << (7 - index % 8));
			if (on)
				bits[index / 8] |= mask;
			else
				bits[index / 8] &= (byte)~mask;
			return bits;
		}

		private static byte[] Grow(byte[] bytes, int length)
		{
			if (bytes == null)
				return new byte[length];
			if (bytes.Length < length)
				Array.Resize(ref bytes, length);
			return bytes;
		}
	}
}
