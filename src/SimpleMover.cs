/*
 * Moves the transform in a straight line from fromPosition to toPosition over duration seconds,
 * after delay, once Init has armed it. The rule picks what happens on arrival: restart, stop or
 * destroy the object.
 */
using UnityEngine;

public class SimpleMover : MonoBehaviour
{
	public Vector3 fromPosition;
	public Vector3 toPosition;
	public float duration;
	public float delay;
	
	private bool isReady;
	private float startTime;
	
	private AnimationRules rule;
	
	private Transform _t;
	
	public void Init(Vector3 fromPosition, Vector3 toPosition, float duration, float delay, AnimationRules rule = AnimationRules.Undefined)
	{
		this.fromPosition = 			fromPosition;
		this.toPosition = 				toPosition;
		this.duration = 				duration;
		this.delay = 					delay;
		this.rule = 					rule;
		this.isReady = 					true;
		this.startTime =				Time.realtimeSinceStartup;
		this._t = 						gameObject.transform;
	}
	
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(isReady)
		{
			float now = Time.realtimeSinceStartup;
			float t = Mathf.Clamp01((now-startTime-delay)/duration);
			// With delay 0, duration 4 and 1 s elapsed, t = 0.25, so the position is a quarter of
			// the way along the path.
			_t.position = fromPosition+(toPosition-fromPosition)*t;
			
			if(t == 1f)
				checkRule();
		}
	}
	
	void checkRule()
	{
		switch(rule)
		{
			case AnimationRules.Loop:
				// Restarting from now means the delay applies again, so the object holds at
				// fromPosition for delay seconds before each pass.
				startTime = 					Time.realtimeSinceStartup;
			break;
			
			case AnimationRules.Oneshot:
				isReady = 						false;
			break;
			
			case AnimationRules.Kill:
				Destroy(gameObject);
			break;
		}
	}
}
