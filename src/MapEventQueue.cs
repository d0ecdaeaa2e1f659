/*
 * Runs scripted map events one at a time, in the order they were added. When idle, Update dequeues
 * the next event and starts its clock from real time, which Time.timeScale does not affect. While
 * an event runs, Update advances its tween every frame and drops the event once its duration has
 * passed. isActing stays true until an Update finds the queue empty, and FrameMap uses that flag
 * to hold back user panning. Spine events queue a named animation on the actor's skeleton once,
 * when they start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Spine;
using Spine.Unity;
using UnityEngine;

class MapEventQueue {
	private Queue<MapEvent> q;
	private MapEvent currentEvent;

	public bool isActing = false; 
	
	private float startTime = 0;
	private float currentTime = 0;
    private Spine.Animation currentAnimation = null;

	private MapMover mover;

	public MapEventQueue() {
		q = new Queue<MapEvent>();
	}

	public void Init(MapMover mover) {
		this.mover = mover;
	}

	public void AddEvent(MapEvent e) {
		q.Enqueue(e);
	}

	public void Update() {
		if (currentEvent == null) {
			if (q.Count() > 0) {
				isActing = true;
				currentEvent = q.Dequeue();
				startTime = Time.realtimeSinceStartup;

				switch (currentEvent.type) {
					case MapEventType.Tween:
						var lerp = Mathf.Clamp01((currentTime - startTime) / currentEvent.duration);
						break;
					case MapEventType.StateChange:
						break;
					case MapEventType.SpineAnimate:
						Spine();
						break;
				}
			} else {
				isActing = false;
				return;
			}
		}

		currentTime = Time.realtimeSinceStartup;

		switch (currentEvent.type) {
			case MapEventType.Tween:
				Tween();
				break;
			case MapEventType.StateChange:
				break;
		}

		// Duration is measured in real seconds. A Spine event just waits out its duration; nothing
		// checks whether the animation has finished.
		if (currentTime - startTime > currentEvent.duration) {
			currentEvent = null;
		}
	} 

	private void Tween() {
		var lerp = Mathf.Clamp01((currentTime - startTime) / currentEvent.duration);
		var act = currentEvent.actor.transform;
		// Linear interpolation: with duration 2 and 1 s elapsed, the actor is halfway from from to
		// to. pointAt then shifts the map by the actor's world position.
		act.localPosition = currentEvent.from + ((currentEvent.to - currentEvent.from) * lerp);
		mover.pointAt(act.position.x, act.position.y);
	}

	private void Spine() {
		var s = currentEvent.actor.GetComponent<SkeletonAnimation>();
		// The animation is queued only if the skeleton data has one with that name.
		if ((currentAnimation = s.state.Data.SkeletonData.FindAnimation(currentEvent.animationName)) != null) {
			s.state.AddAnimation(currentEvent.animationName, false);
		}
	}
}

class MapEvent {
	public GameObject actor;
	public MapEventType type;
	public Vector3 from;
	public Vector3 to;
	public float duration = 1;
    public string animationName = string.Empty;
    public float timescale = 1;

	public MapEvent(GameObject actor, float duration, Vector3 from, Vector3 to) {
		type = MapEventType.Tween;
		this.actor = actor;
		this.duration = duration;
		this.from = from;
		this.to = to;
	}

    public MapEvent(GameObject actor, string animationName, float duration, float timescale) {
        type = MapEventType.SpineAnimate;
        this.actor = actor;
        this.animationName = animationName;
        this.duration = duration;
        this.timescale = timescale;
    }
}
