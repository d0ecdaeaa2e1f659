/*
 * Moves an object's local position in a straight line between two points, using real time so
 * Time.timeScale has no effect. Move arms the animation, Update advances it each frame, and the
 * rule decides what happens at the end.
 */
using UnityEngine;

public class Lava : MonoBehaviour
{
	public Vector3 fromPosition;
	public Vector3 toPosition;
	public float duration;
	public float delay;

	bool isReady = false;
	
	Transform _t;
    private AnimationRules rule;
      
	public void Move(Vector3 fromPosition, Vector3 toPosition, float duration, float delay, AnimationRules rule = AnimationRules.Undefined)
	{
		this.fromPosition = fromPosition;
		this.toPosition = toPosition;
		this.duration = duration;
		this.delay = delay;
		this.rule = rule;
		isReady = true;
        startTime = Time.realtimeSinceStartup;
		_t = gameObject.transform;
	}
	
	void Start()
	{
		
	}

	float startTime;
	void Update()
	{
		if (isReady)
		{
            float curTime = Time.realtimeSinceStartup;

            // The delay is subtracted before dividing and the clamp holds the object at the start
            // during the delay. For example, with delay 0.5 and duration 2, at 1.5 seconds elapsed
            // the ratio is (1.5 - 0.5) / 2 = 0.5, halfway.
            float ratio = Mathf.Clamp01((curTime - startTime - delay) / duration);
			
			_t.localPosition = fromPosition + ((toPosition-fromPosition) * ratio);

			if (ratio == 1) checkRule();
		}
	}

	/// <summary>
	/// Loop resets the start time, so the delay repeats before each pass. Kill destroys the object.
	/// Undefined and any other rule stop the motion.
	/// </summary>
	void checkRule() {
		switch (rule) {
			default: isReady = false; break;
			case AnimationRules.Loop: startTime = Time.realtimeSinceStartup; break;
			case AnimationRules.Kill: Destroy(gameObject); break;
		}
	}
}
