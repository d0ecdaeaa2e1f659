/*
 * Sequenced event of type AnimationOnly that plays an entity animation at a given time scale.
 */
using UnityEngine;

public class SequencedEventAnimation : SequencedEvent {

	public Entity entity;
	public EntityAnimation anim;
	public float animTimeScale = 1;

	public SequencedEventAnimation(float time) : base(SEventTypes.AnimationOnly, time) {
	}
}
