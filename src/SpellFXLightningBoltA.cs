/*
 * Shows a lightning bolt at the target. Start places this object at the target's horizontal
 * position and at the height of its Shadow bone, then queues a timed "kill" event. Update handles
 * the events returned by GetCurrentEvents by calling Fire, which spawns the bolt prefab under this
 * object and tears down the whole effect one second later.
 */
using System.Collections.Generic;
using Spine;
using UnityEngine;

public class SpellFXLightningBoltA : SpellFXBase
{
	GameObject bolt;
	
	GameObject fxGO;
	
	Vector3 position;

    Vector3 scale;

	void Start()
	{
		
		fxGO = this.gameObject;
		
		type = GemTypes.Magic;
		
		Bone targetCast = targetA.GetBone("Shadow", string.Empty, 0);

        Debug.Log("FOOOOOO --------> " + targetCast.X + "," + targetCast.Y + "," + targetCast.Rotation + ", " + targetCast.ToString());

		float delay = anim.targetReactionTime;
		
		// The position follows the target on either side.
		position = new Vector3(targetA.transform.position.x, targetCast.Y, 0.6f);
		
		fxGO.transform.position = position;

		SpellFXEvent eventKill = new SpellFXEvent();
		
		// Only the kill event is scaled by animTimeScale: a reaction time of 0.6 at scale 2 gives
		// 0.3.
		eventKill.time = delay / animTimeScale;
		
		eventKill.arg = "kill";
		
		AddEvent (eventKill);

		SpellFXEvent eventCast = new SpellFXEvent();
		
		eventCast.time = delay - (0.2f / animTimeScale);
		
		eventCast.arg = "cast";
	}
	
	void Fire() 
	{
		bolt = loadCachable("SceneGame/Prefabs/SpellFX/Effects/lightningbolt");
		
		bolt.transform.position = fxGO.transform.position;
		
		bolt.transform.rotation = Quaternion.identity;
		
		bolt.transform.SetParent(fxGO.transform);

		// Invoke calls the Destroy override by name after one second, removing the bolt together
		// with its parent.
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
                case "kill": Fire (); break;
			}
		}
	}

	public override void Destroy()
	{
		base.Destroy ();
		
		GameObject.Destroy(this.gameObject);
	}
}
