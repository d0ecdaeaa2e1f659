/*
 * Plain data record pairing a shop item with its gold cost, stat reward, optional quest, and
 * required upgrade and rank.
 */
using DBEntities;
public class ShopItem
{
	public Item Item;
	public int Cost;
	public StatReward Stats;
	public Quest Quest;
	public int requiredUpgrade;
	public int requiredRank;
	
	public ShopItem(Item item, int cost, StatReward stats, int requiredUpgrade, int requiredRank)
	{
		this.Item = item;
		this.Cost = cost;
		this.Stats = stats;
		this.requiredUpgrade = requiredUpgrade;
		this.requiredRank = requiredRank;
	}
}
