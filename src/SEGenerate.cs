using System.Collections.Generic;
using UnityEngine;

/**
 * A delayed board generate, this allows us to have gem pops + spawns be asynchronous... i.e. you take damage while the gems are spawning...
 * */
public class SEGenerate : SequencedEvent {

	/// <summary>
	/// Cells filled in later at the event's time rather than right away.
	/// </summary>
	public List<Vector2i> emptyCells;

	public SEGenerate(List<Vector2i> emptyCells, float time) : base(SEventTypes.GameBoardDeferredGenerate, time) {
		this.emptyCells = emptyCells;
	}
}
