/*
 * Provides a base for spell effect behaviours: a shared prefab cache and a time-ordered event
 * queue. Init stores the caster, target and animation context. Subclasses schedule events with
 * AddEvent, using delays relative to now, and take due events with GetCurrentEvents.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class SpellFXEvent {
	public float    time;
	/// <summary>
	/// The time field is a delay in seconds when passed to AddEvent, which rewrites it in place as
	/// an absolute time.
	/// </summary>
	public string   arg;
}

public abstract class SpellFXBase : MonoBehaviour {
	
	public static Dictionary<string, GameObject> LoadedFX = new Dictionary<string, GameObject>();
	
	/// <summary>
	/// Each path is loaded once and cached, and every call returns a fresh instance. A missing
	/// resource caches null, so Instantiate throws, the error is logged and null is returned. The
	/// next call retries the load because the cached entry is null.
	/// </summary>
	protected static GameObject loadCachable(string prefabURL) {
		try {
			if (LoadedFX.ContainsKey(prefabURL)) {
				if (LoadedFX[prefabURL] == null) {
					GameObject load = UnityEngine.Resources.Load<GameObject>(prefabURL);
					LoadedFX[prefabURL] = load;
				}
				
				return (GameObject)Instantiate(LoadedFX[prefabURL]);
			} else {
				GameObject ao = UnityEngine.Resources.Load<GameObject>(prefabURL);
				LoadedFX.Add(prefabURL, ao);
				return (GameObject)Instantiate(ao);
			}
		} catch (Exception e) {
			Debug.Log("BAHHHHH --->"+e.Message);
		}
		return null;
	}
	
	public Entity       casterE;
	public Avatar       casterA;
	public Entity       targetE;
	public Avatar       targetA;
	public bool         isCasterOnLeft;
	public EntityAnimation anim;
	public GemTypes      type;
	public int           Layer;
	public float         animTimeScale  = 1;
	public float         SpineSize  = 600;
	protected LinkedList<SpellFXEvent> events;
	
	/// <summary>
	/// The queue exists from construction. Destroy nulls it, so AddEvent and GetCurrentEvents must
	/// not run after Destroy.
	/// </summary>
	public SpellFXBase() {
		events = new LinkedList<SpellFXEvent>();
	}
	
	public void Init(Entity casterE, Avatar casterA, Entity targetE, Avatar targetA, bool isCasterOnLeft, EntityAnimation anim, float animTimeScale, GemTypes type) {
		this.casterE = casterE;
		this.casterA = casterA;
		this.targetE = targetE;
		this.targetA = targetA;
		this.isCasterOnLeft = isCasterOnLeft;
		this.anim = anim;
		this.animTimeScale = animTimeScale;
		this.type  = type;
	}
	
	public virtual void Destroy() {
		events = null;
	}
	
	protected void AddEvent(SpellFXEvent e) {
		
		e.time += Time.realtimeSinceStartup;
		
		if (events.Count == 0) 
			events.AddLast(e);
		else {
			for (LinkedListNode<SpellFXEvent> n = events.First; n != null; n = n.Next) {
				SpellFXEvent ev = n.Value;
				// Strict less-than keeps equal times in insertion order. With queued times 1.0 and
				// 2.0, a new 2.0 goes after the existing 2.0.
				if (e.time < ev.time) {
					events.AddBefore(n, e);
					return;
				}
			}
			events.AddLast(e); //Inject at the end if not found
		}
	}
	
	protected List<SpellFXEvent> GetCurrentEvents() {
		float    curTime = Time.realtimeSinceStartup;
		
		List<SpellFXEvent> curEvents = new List<SpellFXEvent>();
		// The queue is sorted ascending, so popping from the front until an event is not yet due
		// returns all due events in order.
		while (events.Count > 0 && events.First.Value.time <= curTime) {
			curEvents.Add(events.First.Value);
			events.RemoveFirst();
		}
		return curEvents;
	}
}
