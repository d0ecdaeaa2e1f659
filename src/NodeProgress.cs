/*
 * Runtime progress for one quest: current battle, last score and XP, tickets, lock and clear
 * state; it starts locked.
 */
using UnityEngine;
using DBEntities;


	public class NodeProgress
	{
		public Quest quest;
		
		public int currentBattle;
		public int lastScore;
		public int lastXPGain;
		
		public NodeTicket tickets;
		
		public bool isLocked = true;
		public bool cleared;
		public int clearedBattles;
		
		public System.DateTime lockBattle;
		public NodeProgress ()
		{
		}
	}
