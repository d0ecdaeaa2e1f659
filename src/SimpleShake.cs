/*
 * Shakes the object's local position around centerPosition using a sine on x and a cosine on y.
 * The shake's size shrinks linearly to zero over duration. Init must run first, and the default
 * rule is Oneshot, so the shake stops once it settles.
 */
using UnityEngine;

public class SimpleShake : MonoBehaviour
{
	public Vector3 centerPosition;
	public float frequencyX;
	public float frequencyY;
	
	public float amplitudeX;
	public float amplitudeY;
	
	public float duration;
	
	private bool isReady;
	private float startTime;
	
	private AnimationRules rule;
	
	public void Init(Vector3 centerPosition, float frequencyX, float frequencyY, float amplitudeX, float amplitudeY, float duration, AnimationRules rule = AnimationRules.Oneshot)
	{
		this.centerPosition = 				centerPosition;
		this.frequencyX = 					frequencyX;
		this.frequencyY = 					frequencyY;
		this.amplitudeX = 					amplitudeX;
		this.amplitudeY = 					amplitudeY;
		this.duration = 					duration;
		this.rule = 						rule;
		this.isReady = 						true;
		this.startTime =					Time.realtimeSinceStartup;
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
			float now = 					Time.realtimeSinceStartup;
			// There is no delay here: the shake starts as soon as Init is called.
			float t = 						Mathf.Clamp01((now-startTime)/duration);
			
			Vector3 temp = 					centerPosition;
			
			// The argument runs from 0 to frequency·π, so frequencyX 4 gives two full cycles. At t
			// = 1 the (1 - t) factor is zero, so the object ends exactly on centerPosition.
			temp.x +=						Mathf.Sin(t*frequencyX*Mathf.PI)*amplitudeX*(1f-t);
			// The cosine starts at 1, so y begins offset by the full amplitudeY while x begins at
			// the center.
			temp.y +=						Mathf.Cos(t*frequencyY*Mathf.PI)*amplitudeY*(1f-t);
			
			gameObject.transform.localPosition = 	temp;
			
			if(t == 1f)
				checkRule();
		}
	}
	
	void checkRule()
	{
		switch(rule)
		{
			case AnimationRules.Loop:
				startTime = 				Time.realtimeSinceStartup;
			break;
			
			case AnimationRules.Oneshot:
				isReady = 					false;
			break;
			
			case AnimationRules.Kill:
				Destroy(gameObject);
			break;
		}
	}
}
