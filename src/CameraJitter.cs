/*
 * Shakes a transform around a centre point with random offsets that fade out linearly over a set
 * duration. Init stores the parameters and arms Update. Each frame then picks a fresh offset, and
 * once the time is used up checkRule decides whether to restart, stop and re-centre, or destroy
 * the object. Timing uses real time, so it ignores Time.timeScale.
 */
using UnityEngine;

public class CameraJitter : MonoBehaviour {

	public Vector3 centerPosition;

	public float amplitudeX;
	public float amplitudeY;
	public float duration;
	bool isReady;
	float startTime;
	private AnimationRules rule;

	public void Init(Vector3 centerPosition, float amplitudeX, float amplitudeY, float duration, AnimationRules rule = AnimationRules.Oneshot)
	{
		this.centerPosition = centerPosition;
		this.amplitudeX = amplitudeX;
		this.amplitudeY = amplitudeY;
		this.duration = duration;
		this.rule = rule;
		isReady = true;
		startTime = Time.realtimeSinceStartup;
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		if (isReady)
		{
			var elapsedTime = Time.realtimeSinceStartup;
			var normalizedTime = Mathf.Clamp01( (elapsedTime-startTime)/duration);
			Vector3 t = centerPosition;
			float xModifier = (1f - normalizedTime) * amplitudeX;
			float yModifier = (1f - normalizedTime) * amplitudeY;
			// The offset spans ±modifier/2: with amplitudeX 4 at half duration, xModifier is 2, so
			// x moves within centre ±1.
			t.x += Random.value * xModifier - (xModifier/2.0f);
			t.y += Random.value * yModifier - (yModifier/2.0f);
			gameObject.transform.localPosition = t;
			if ( normalizedTime == 1.0f )
			{
				checkRule();
			}
		}
	}

	void checkRule()
	{
		switch (rule) {
		case AnimationRules.Loop:
			startTime = Time.realtimeSinceStartup;
			break; 
		case AnimationRules.Oneshot:
			isReady = false;
			gameObject.transform.localPosition = centerPosition;
			break; 
		case AnimationRules.Kill:
			GameObject.Destroy(gameObject);
			break; 
		}
	}
}
