/*
 * Plays a six-frame sprite slash beside the caster. Start hands the child "slash" object to the
 * SpriteAnimator with the Kill rule, mirrors and places it relative to the caster, and queues a
 * "kill" event timed to fall just after the last frame. Update destroys the effect when that event
 * comes back from GetCurrentEvents.
 */
using System.Collections.Generic;
using Spine;
using UnityEngine;

public class SpellFXSlashA : SpellFXBase
{
	void Start()
	{		
		SpriteAnimator slash = GetComponent<SpriteAnimator>();
		
		GameObject effect = transform.Find("slash").gameObject;
		
		Bone castBone = casterA.GetBone("SpellCast",string.Empty,0);
		
		float animSpeed = 17;
		
		int frameSize = 6;
		
		float delay = anim.targetReactionTime;

		slash.Set(gameObject, effect, frameSize, animSpeed, delay, new Vector2(0.5f / 1.5f, 0.5f), AnimationRules.Kill);
		
		float s = 3.5f;
		
		// A negative x scale mirrors the slash when the caster is on the left.
		Vector3 scale = new Vector3(s * (isCasterOnLeft ? -1 : 1), s, s);
		
		Vector3 position = new Vector3();
				
		// The offsets follow the scale: x shifts by 3.5 and y drops by 3.5 / 3, about 1.17.
		position.x = casterA.transform.localPosition.x + s;
		position.y = casterA.transform.localPosition.y - (s/3);
		position.z = -0.6f; // to front
		
		effect.transform.localPosition = position;
		
		effect.transform.localScale = scale;
		
		SpellFXEvent eventKill = new SpellFXEvent();
		
		// Six frames at 17 per second last about 0.353 seconds, so the kill falls roughly 0.363
		// seconds after the delay, once the animation has finished.
		eventKill.time = delay + ((1/animSpeed) * frameSize) + 0.01f; 
		
		eventKill.arg = "kill";
		
		AddEvent (eventKill);	
	}
	
	void Update() 
	{	
		List<SpellFXEvent> events = GetCurrentEvents ();
		
		foreach (SpellFXEvent e in events)
		{
			switch (e.arg)
			{
				case "kill": Destroy (); break;
			}
		}
	}

	public override void Destroy()
	{
		base.Destroy ();
		
		GameObject.Destroy(this.gameObject);
	}
}
