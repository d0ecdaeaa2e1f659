/*
 * Drives a configurable spell effect. Start copies the settings for the chosen element into
 * protected fields, picks the avatar to spawn on, places this object there and queues a "cast"
 * event. Update turns that event into Fire, which spawns the missile prefab, schedules Destroy
 * after lifeTime and, when an explosion path is set, schedules Explode 0.3 seconds later. Explode
 * swaps the missile for the explosion prefab and schedules its own cleanup. The main methods are
 * virtual so subclasses can change any step.
 */
using System;
using System.Collections.Generic;
using Spine;
using UnityEngine;
using DBEntities;

public class SpellFXSpawn : SpellFXBase {

	/// <summary>
	/// Inspector-editable settings for one element; grabPrefabStats copies them into the matching
	/// protected fields.
	/// </summary>
	[Serializable]
	public class SpellPrefab
	{
		public NPCElements elementalType;
		public SpellType fxtype = SpellType.ENEMY;
		public string spawnBone = "Shadow";
		
		public string prefabPath;
		/// <summary>
		/// The literal "none" means the spell has no explosion.
		/// </summary>
		public string explosion = "none";
		
		public int lifeTime = 2;
		public int explosionLifeTime = 2;
		
		public bool Instant;
	}

	public List<SpellPrefab> elementalPrefabs;
	public SpellPrefab defaultPrefab;

	public NPCElements elementalType;

	public string castAnimation = "magic-02";
	public SpellType fxtype = SpellType.ENEMY;
	
	protected string spawnBone = "Shadow";
	
	protected string prefabPath;
	protected string explosionPath = "none";
	
	protected int lifeTime = 2;
	protected int explosionLifeTime = 2;
	
	protected bool Instant;
	
	/// <summary>
	/// -1 marks the delay as not yet chosen; Start replaces it, and any other value set before
	/// Start is kept.
	/// </summary>
	protected float delay = -1;
	
	protected GameObject fxGO;
	
	protected GameObject missile;

	protected GameObject explosion;
	
	protected Avatar spawnA;
	
	protected Vector3 position;
	
	protected Bone castBone;

	protected Vector3 scale;		
	
	public virtual void Start() {
		fxGO = this.gameObject;
		
		type = GemTypes.Magic;
		
		// This must run first, because fxtype and Instant, which the next steps read, come from
		// the chosen prefab settings.
		grabPrefabStats ();
		
		// ENEMY spells spawn on the target, and every other type spawns on the caster.
		spawnA = fxtype==SpellType.ENEMY ? targetA : casterA;
		
		position = new Vector3(0,0,0);
		
		// An Instant spell fires at once; otherwise it waits for the animation's reaction time.
		if (delay == -1) delay = Instant ? 0 : anim.targetReactionTime;
		
		if (spawnA != null) {
			// SHOT spells read the bone in castAnimation at the reaction frame; other types read
			// it with an empty animation name and frame 0.
			if (fxtype == SpellType.SHOT) {
				castBone = spawnA.GetBone(spawnBone,castAnimation, anim.targetReactionFrame);
			} else {
				castBone = spawnA.GetBone(spawnBone, string.Empty, 0);
			}
				
			// convert local skeleton coords to world space
			if (castBone != null) {
				position = spawnA.skeleton.transform.TransformPoint(new Vector3(castBone.X, castBone.Y, 0.6f));
			} else {
				// Without the bone, the avatar's own position is used.
				position = spawnA.transform.position;
			}
	
			fxGO.transform.position = position;
			
			// When the caster is not on the left, the effect is turned 180 degrees about Y to face
			// the other way.
			if (!isCasterOnLeft) {
				fxGO.transform.localRotation = Quaternion.Euler(0, 180, 0);
			}
		}
		// create event for cast spell + missile
		SpellFXEvent eventCast = new SpellFXEvent();
		
		// Dividing by animTimeScale shortens the wait when animations run faster: a 0.6 delay at
		// scale 2 fires at 0.3.
		eventCast.time = delay / animTimeScale;
		
		eventCast.arg = "cast";
		
		AddEvent (eventCast);
	}
	
	protected void grabPrefabStats() {
		SpellPrefab e = elementalPrefab (elementalType);
		
		if (e != null) {
			elementalType = e.elementalType;
			fxtype = e.fxtype;

			spawnBone = e.spawnBone;
			prefabPath = e.prefabPath;
			explosionPath = e.explosion;
			
			lifeTime = e.lifeTime;
			explosionLifeTime = e.explosionLifeTime;
			
			Instant = e.Instant;
		}
	}
	
	/// <summary>
	/// The first entry whose element matches wins. With no match the default is used, and
	/// grabPrefabStats then takes the default's element too. If the default is also null, the
	/// fields keep their initial values.
	/// </summary>
	SpellPrefab elementalPrefab (NPCElements element) {
		foreach (SpellPrefab sp in elementalPrefabs) {
			if (sp.elementalType == element) return sp;
		}
		
		return defaultPrefab;
	}

	/// <summary>
	/// Translate works in local space by default, so missiles with SM_moveThis are pushed 4 units
	/// along their own z; Fire does this only for casters on the right.
	/// </summary>
	void magicMissileWorkaround (GameObject missile) {
		if (missile.GetComponent<SM_moveThis>() != null) {
			missile.transform.Translate(new Vector3(0,0,4));		
		}
	}

	public virtual void Fire() 
	{				
		Debug.Log (prefabPath);
		
		// Any failure while spawning is logged, so Update keeps running, but the Destroy and
		// Explode timers that come after the failing step are never set.
		try {
			missile = loadCachable(prefabPath);
			
			// The missile is parented first and then given this object's world position, so it
			// starts exactly at the spawn point.
			missile.transform.SetParent(fxGO.transform);

			Utilities.SetLayerRecursively(missile, this.Layer);
				
			missile.transform.position = fxGO.transform.position;
				
			missile.transform.localRotation = Quaternion.Euler(0,0,0);
				
			if (!isCasterOnLeft)
			{
				magicMissileWorkaround(missile);
			}
				
			// Invoke takes seconds, so a lifeTime of 2 ends the whole effect, including the
			// missile, after 2 seconds.
			Invoke ("Destroy", lifeTime);
				
			// if an explosion exists, set a call to explode after we've gone some distance...
			if (explosionPath != "none") {
				// With a lifeTime of 1 or more, the explosion fires well before Destroy removes
				// everything.
				Invoke ("Explode", 0.3f);
			}
		} 
		catch (Exception e) {
			Debug.Log ("BAHHHHH --->"+e.Message);
		}
	}
	
	public virtual void Explode() 
	{
		try {
			explosion = loadCachable(explosionPath);
			
			explosion.transform.SetParent(fxGO.transform);
			
			explosion.transform.position = fxGO.transform.position;
			
			explosion.transform.localRotation = Quaternion.identity;

			Utilities.SetLayerRecursively(explosion, this.Layer);
			
			// With a live missile, the explosion jumps to the missile's current position and
			// replaces it; otherwise it stays at this object's position.
			if (missile != null) { 
				explosion.transform.position = missile.transform.position;
				GameObject.Destroy (missile);
			} else {
				explosion.transform.SetParent(fxGO.transform);
			}
			
			// The explosion gets its own timer, so it can outlive or end before the rest of the
			// effect depending on explosionLifeTime.
			Invoke ("DestroyExplosion", explosionLifeTime);
		}
		catch (Exception e) {
			Debug.Log(e + "  SpellFXSpawn ====>  Explode: " + explosionPath);
		}
	}
	
	public virtual void DestroyExplosion() 
	{
		GameObject.Destroy (explosion);
	}
		
	protected void Update() 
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
		
		// Unity's overloaded null check treats already-destroyed objects as null, so a missile
		// removed by Explode is skipped here.
		if (missile != null) {
			GameObject.Destroy(missile); // for loop effects				
		}
		
		if (explosion != null) {
			GameObject.Destroy(explosion);
		}
		
		GameObject.Destroy (gameObject);
	}
}
