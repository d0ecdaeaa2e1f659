/*
 * Sequenced combat event naming the entity, its animation, the gem type, the solver result and
 * whether it is a reaction.
 */
using UnityEngine;

public class SequencedEventCombat : SequencedEvent {

	public bool isReaction;
	public Entity entity;
	public EntityAnimation anim;
	public GemTypes type;
	public SolverResult result;
	public float animTimeScale = 1;

	public SequencedEventCombat(float time) : base(SEventTypes.CombatEvent, time) {
	}
}
