/*
 * Sequenced tick event that applies an amount from a solver result to a resource bar.
 */
using UnityEngine;

public class SequencedEventCombatTick : SequencedEvent {

	public SolverResult result;
	public int amount;
	public ResourceBar bar;

	public SequencedEventCombatTick(float time) : base(SEventTypes.Tick, time) {
	}
}
