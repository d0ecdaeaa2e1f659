/*
 * Flies an object from a start point to an end point along a sideways arc. Shortly after arrival
 * it stops particle emission on its direct children, then destroys itself later. Init starts the
 * flight, and Update drives every stage through animate.
 */
using System;
using UnityEngine;

public class TrailAnimator : MonoBehaviour {
	
	private Vector3 startPos;
	private Vector3 endPos;
	private Vector3 deflection;
	private float startTime;
	private float duration;
	private bool isMoving;
	
	private float endTime;
	private bool isKillable;
	
	private float delayUntilCancel = 0.2f;
	private float delayUntilKill = 1f;
	
	// Use this for initialization
	void Start () {
		
	}
	
	public void Init(Vector3 startPos, Vector3 endPos, float duration) {
		this.startPos = startPos;
		this.endPos = endPos;
		this.duration = duration;
		
		startTime = Time.realtimeSinceStartup;
		endTime = startTime + duration;
		
		Vector3 waveDir = UnityEngine.Random.value > 0.5f ? Vector3.forward : Vector3.back;
		// The deflection is perpendicular to the path, with its side chosen at random by the
		// forward-or-back axis.
		deflection = Vector3.Cross(endPos - startPos, waveDir);
		isMoving = true;
	}
	
	private void animate() {
		if (isMoving) {
			float t = Mathf.Clamp01((Time.realtimeSinceStartup - startTime) / duration);
			Vector3 pos = Vector3.Lerp(startPos, endPos, t);
			// sin(t*pi) is 0 at both ends and 1 midway. For a 5-unit path in the XY plane, the
			// peak sideways offset is 1 unit.
			pos += Mathf.Sin(t * (float)Math.PI) * deflection*0.2f;
			// Depth is forced to -2 whatever the start and end z values are.
			pos.z = -2f;
			transform.position = pos;
			
			if (t == 1f) {
				isMoving = false;
			}
		} else {
			// Teardown has two stages, both timed from endTime. Emission stops on children 0.2
			// seconds after arrival, and the object is destroyed once more than 1 second has
			// passed.
			if (isKillable) {
				if (Time.realtimeSinceStartup - endTime > delayUntilKill) {
				
					enabled = false;
					Destroy(gameObject);
					Destroy(this);
				}
			} else {
				if (Time.realtimeSinceStartup - endTime > delayUntilCancel) {
					isKillable = true;
					
					foreach (Transform t in transform) {
						ParticleSystem ps = null;
						if (t.gameObject != null)
							if ((ps = t.gameObject.GetComponent<ParticleSystem>()) != null) {
								ps.emissionRate = 0;
								ps.enableEmission = false;
							}
					}
				}
			}
		} 
	}
	
	// Update is called once per frame
	void Update () {
		animate();
	}
}
