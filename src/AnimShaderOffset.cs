using UnityEngine;

/// <summary>
/// Drives the "_Offset" float of this renderer's material, either over a fixed time or at a fixed
/// speed, and fires an optional callback when the target is reached.
/// </summary>
public class AnimShaderOffset : MonoBehaviour {
	
	public int cellsToDrop = 0;
	public float cellHeight = 1.0f;
	public float offset = 0;
	public Material material;
	
	public delegate void CompletionCallback();
	
	private float lastTS = -99999;

	private CompletionCallback callback;
	private float fromVal;
	private float toVal;
	private float seconds;
	private float speed;
	private float delay;
	private bool isMoving;
	private bool isTime;
	private bool isSpeed;
	
	// Use this for initialization
	void Start () {
	
		MeshFilter mf = gameObject.GetComponent<MeshFilter>();
	
		// Renderer.material gives this object its own material instance, so changing the offset
		// leaves other renderers alone.
		material = GetComponent<Renderer>().material;
		
		move();
	}
	
	// Update is called once per frame
	void Update () {
		move();
	}
	
	// Move to some target value over time
	public void PlayTime(float fromVal, float toVal, float seconds, CompletionCallback callback = null) {
		this.fromVal = fromVal;
		this.toVal = toVal;
		this.seconds = seconds;
		// A null callback keeps the one set by an earlier call instead of clearing it.
		if (callback != null)
			this.callback = callback;
		delay = 0;
		// Real time is used, so the slide ignores Time.timeScale.
		lastTS = Time.realtimeSinceStartup;
		isMoving = true;
		isTime = true;
		isSpeed = false;
		material = GetComponent<Renderer>().material;
	}
	
	// Slide to a target value at a specified speed
	public void PlaySpeed(float fromVal, float toVal, float speed, CompletionCallback callback = null) {
		this.fromVal = fromVal;
		this.toVal = toVal;
		this.speed = speed;
		if (callback != null)
			this.callback = callback;
		delay = 0;
		lastTS = Time.realtimeSinceStartup;
		isMoving = true;
		isTime = false;
		isSpeed = true;
		material = GetComponent<Renderer>().material;
	}
	
	// Force a move simulate an update -- used if we change the speed between frames
	public void ForceMove() {
		move();
	}
	
	// Move to orient the shader to the new target location
	private void move() {
		if (isMoving) {
			// Clamped at zero so a pending delay never runs the value backwards.
			float elapsed = Mathf.Max(Time.realtimeSinceStartup - (lastTS + delay), 0);
			
			float current = 0;
			
			if (isTime) {
				// Linear: from 0 to 4 over 2 seconds gives 2 after 1 second. A seconds of zero
				// gives an infinite or NaN step on the first frame.
				current = fromVal + (toVal - fromVal) * (elapsed / seconds);
				if ((toVal < fromVal && current <= toVal) || (toVal >= fromVal && current >= toVal)) {
					isMoving = false;
					current = toVal;
					if (callback != null)
						callback();
				}
			} else if (isSpeed) {
				// Speed is applied toward toVal whatever its sign, so speed is expected to be
				// positive.
				current = (toVal > fromVal) ? fromVal + elapsed*speed : fromVal - elapsed*speed;
				// The stop test goes by the direction of travel.
				if ((toVal > fromVal && current >= toVal) || (toVal <= fromVal && current <= toVal)) {
					isMoving = false;
					current = toVal;
					if (callback != null)
						callback();
				}
			}
			
			// Written every frame while moving, including the frame that snaps to toVal.
			material.SetFloat("_Offset", current);
		}
	
	}
}
