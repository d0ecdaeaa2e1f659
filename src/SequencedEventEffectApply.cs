/*
 * Sequenced event that applies an effect to an entity at its scheduled time.
 */
using UnityEngine;

public class SequencedEventEffectApply : SequencedEvent {

	public Effect effect;
	public Entity entity;

	public SequencedEventEffectApply(float time) : base(SEventTypes.EffectApply, time) {
	}
}
