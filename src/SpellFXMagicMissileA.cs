/*
 * Launches a missile from the caster's PetBone. Start reads that bone at the animation's reaction
 * frame, converts its skeleton-local coordinates to world space, turns this object by the bone's
 * rotation and queues a "cast" event. Update responds to that event by calling Fire, which spawns
 * the missile prefab under this object. Explode schedules the whole effect to be destroyed one
 * second later.
 */
using System.Collections.Generic;
using Spine;
using UnityEngine;

public class SpellFXMagicMissileA : SpellFXBase
{
	GameObject fxGO;
	
	Vector3 position;

	Bone castBone;

    Vector3 scale;

	void Start()
	{				
		fxGO = this.gameObject;
		
		type = GemTypes.Magic;
		
		castBone = casterA.GetBone("PetBone","AttackParticle",anim.targetReactionFrame);

		float delay = anim.targetReactionTime;
		
		position = new Vector3();

		// convert local skeleton coords to world space
		position = casterA.skeleton.transform.TransformPoint(new Vector3(castBone.X, castBone.Y, 0.6f));
		// The z value from TransformPoint is overridden so the effect draws in front of the scene.
		position.z = -6; // force pushed to the front

		fxGO.transform.position = position;
		// C# remainder keeps the sign, so a rotation of 370 becomes 10 and -400 becomes -40.
		fxGO.transform.rotation = Quaternion.Euler(0, (castBone.Rotation % 360), 0);

		SpellFXEvent eventCast = new SpellFXEvent();
		
		// Unlike the other effects, this delay is not divided by animTimeScale.
		eventCast.time = delay;
		
		eventCast.arg = "cast";
		
		AddEvent (eventCast);
	}
	
	void Fire() 
	{
		GameObject bolt = loadCachable("SceneGame/Prefabs/SpellFX/Effects/pet_missle");
		
		bolt.transform.position = fxGO.transform.position;
		
		bolt.transform.localRotation = Quaternion.identity;

		bolt.transform.SetParent(fxGO.transform);		
	}

	void Explode() 
	{		
		Invoke ("Destroy", 1.0f);
	}
		
	void Update() 
	{
		List<SpellFXEvent> events = GetCurrentEvents ();
						
		foreach (SpellFXEvent e in events)
		{
			switch (e.arg)
			{
				case "cast": Fire (); break;
			}
		}
	}
	
	public override void Destroy()
	{
		base.Destroy ();
		
		GameObject.Destroy(this.gameObject);
	}
}
