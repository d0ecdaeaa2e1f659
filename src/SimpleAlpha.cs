/*
 * Fades the Renderer's material alpha from fromAlpha to toAlpha over duration seconds, starting
 * after delay. Init arms the fade, and Update does nothing until it is called. At the end, the
 * rule restarts the fade, stops it or destroys the object.
 */
using UnityEngine;

public class SimpleAlpha : MonoBehaviour
{
	public float fromAlpha;
	public float toAlpha;
	public float duration;
	public float delay;
	
	private bool isReady;
	private float startTime;
	
	private AnimationRules rule;
	
	public void Init(float fromAlpha, float toAlpha, float duration, float delay, AnimationRules rule = AnimationRules.Undefined)
	{
		this.fromAlpha = 				fromAlpha;
		this.toAlpha = 					toAlpha;
		this.duration = 				duration;
		this.delay = 					delay;
		this.rule = 					rule;
		this.isReady = 					true;
		this.startTime =				Time.realtimeSinceStartup;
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
			// t stays clamped at 0 until delay has passed. For example, with delay 1 and duration
			// 2, 2 s after Init gives t = 0.5 and alpha halfway between the two values.
			float t = Mathf.Clamp01((now-startTime-delay)/duration);
			
			Color c = gameObject.GetComponent<Renderer>().material.color;
			
			c.a = fromAlpha+(toAlpha-fromAlpha)*t;
			
			gameObject.GetComponent<Renderer>().material.color = c;
			
			if(t == 1f)
				checkRule();
		}
	}
	
	void checkRule()
	{
		// Undefined matches no case, so the final alpha is written again every frame.
		switch(rule)
		{
			case AnimationRules.Loop:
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
