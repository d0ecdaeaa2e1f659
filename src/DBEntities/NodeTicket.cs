using System;
using System.Collections.Generic;
using System.Linq;

namespace DBEntities
{
	/// <summary>
	/// Keys toward unlocking one locked quest node: tickets (Tickets), friends' gifts (strTickets)
	/// and one timer key per whole window since the last battle on the node.
	/// </summary>
	public class NodeTicket
	{
		public int NodeID;
		public List<long> Tickets = new List<long>();
		public List<string> strTickets = new List<string>();
		public int battleCount;
		public DateTime lastBattleCompleted;

		/// <summary>
		/// Whole windows of the given hours since lastBattleCompleted, from 0 up to 3. For example
		/// 17.5 hours with 8-hour windows gives 2.
		/// </summary>
		public int GetTimerTicketCount(DateTime now, float hours = 8f)
		{
			double windows = Math.Floor((now - lastBattleCompleted).TotalHours / hours);
			return (int)Math.Max(0, Math.Min(3, windows));
		}

		internal bool IsSameAs(NodeTicket o)
		{
			return NodeID == o.NodeID && battleCount == o.battleCount && lastBattleCompleted == o.lastBattleCompleted
				&& SameItems(Tickets, o.Tickets) && SameItems(strTickets, o.strTickets);
		}

		private static bool SameItems<T>(List<T> a, List<T> b)
		{
			IEnumerable<T> x = a ?? new List<T>();
			IEnumerable<T> y = b ?? new List<T>();
			return x.OrderBy(v => v).SequenceEqual(y.OrderBy(v => v));
		}
	}
}
