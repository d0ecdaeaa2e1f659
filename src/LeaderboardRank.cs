/// <summary>
/// Holds one leaderboard entry, with upgrades stored as a bit array that can be queried by upgrade
/// ID.
/// </summary>
public class LeaderboardRank
{	
	public LeaderboardRank ()
	{
	}
	
	public bool World { get; set; }
	public string FBID { get; set; }
	public int Name1 { get; set; }
	public int Name2 { get; set; }
	public int Name3 { get; set; }
	public byte[] Upgrades { get; set; }
	public int Trophies { get; set; }
	public int PVPRank { get; set; }
	
	public bool HasUpgrade(int id) {
		// Upgrade IDs start at 1, so ID 10 checks bit index 9.
		return IsBitSet(Upgrades, id-1);
	} 
	
	private bool IsBitSet (byte[] bitarray, int index) {
		if (index < bitarray.Length * 8)
		{
			// Bits run from high to low in each byte: index 9 gives byteIndex 1 and bit 6, which
			// is mask 0x40.
			int byteIndex = index / 8;
			int bit = 7 - index % 8;
			return (bitarray[byteIndex] & (1 << bit)) == 0 ? false : true;
		}
		// Indexes past the array's end count as not set.
		return false;
	}
}
