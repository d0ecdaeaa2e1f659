/*
 * Animates a progress bar by writing to its material. MoveTo records a target, and Update eases
 * the shader's _BarOffset from the last target to the new one over durationMove. SetPulse drives a
 * repeating _Pulse value. Init must run first, because it finds the top child and takes its
 * material; SetPosition then places and sizes the bar, mirroring it for the opposing side.
 */
using System;
using UnityEngine;

public class ResourceBar : MonoBehaviour {

	public BoardSide side;

	private GameObject top;
	private Material mat;
	private float timestampMove;
	private float timestampPulse;

	private float x,y,w,h;
	private bool isMoving;
	private bool isPulsing;
	private float durationMove = 1f;
	/// <summary>
	/// Extra hold after the ease: a move is marked finished only once delta + durationMove seconds
	/// have passed.
	/// </summary>
	private float delta = 1f;
	private float lastP = 1f;
	private float durationPulse = 1f;
	private float p = 1f;
	private Vector3 topPos = Vector3.zero;
	private Vector3 botPos = Vector3.zero;
	float pi2 = (float)(Math.PI * 2);

	void Start() {

	}

	void Update() {
		Vector3 tempVector = Vector3.zero;

		var t = Time.realtimeSinceStartup;

		if (isMoving) {
			float delayTop = Mathf.Max(Time.realtimeSinceStartup - delta, 0);

			if (t - timestampMove > delta + durationMove) {
				// Set end position
				if (side == BoardSide.Player) {
					mat.SetFloat("_BarOffset", p);
				}else{
					mat.SetFloat("_BarOffset", p);
				}
				isMoving = false;
				lastP = p;
			}else{
				// Interpolate
				if (side == BoardSide.Player) {
					float to = p;
					float thisT = Mathf.Clamp01((t - timestampMove) / durationMove);
					// Linear ease: with lastP 1, p 0.4 and 0.5 s elapsed, the offset is 1 + 0.5 ×
					// (0.4 − 1) = 0.7.
					mat.SetFloat("_BarOffset", lastP + thisT * (to - lastP));
				}else{
					float to = p;
					float thisT = Mathf.Clamp01((t - timestampMove) / durationMove);
					mat.SetFloat("_BarOffset", lastP  + thisT * (to - lastP));
				}
			}

		}

		if (isPulsing) {
			var lap = (t - timestampPulse) / durationPulse;
			// Each lap's fraction f maps to sin((1 − f)³ · 2π), rescaled to 0..1; at f = 0 that is
			// sin(2π) = 0, which gives 0.5.
			var pulse = Mathf.Sin(Mathf.Pow(1 - (lap % 1), 3) * pi2) * 0.5f + 0.5f;
			mat.SetFloat("_Pulse", 1 - pulse);
		}
	}

	/**
	* Initializes the bar
	*/
	public void Init() {
		top = transform.Find("top").gameObject;
		// Renderer.material gives this renderer its own material instance, so offset changes
		// affect only this bar.
		mat = top.GetComponent<MeshRenderer>().material;
		top.GetComponent<MeshRenderer>().material = mat;
	}



	/**
	* Set position and size
	*/
	public void SetPosition(float x,float y,float w,float h) {
		this.x = x;
		this.y = y;
		this.w = w;
		this.h = h;

		Vector3 tempVector = Vector3.zero;

		if (side == BoardSide.Player) {
			tempVector = top.transform.localPosition;
			tempVector.x = 0;
			top.transform.localPosition = tempVector;

			tempVector = transform.localPosition;
			tempVector.x = x;
			tempVector.y = y;
		transform.localPosition = tempVector;
		} else{
			tempVector = top.transform.localPosition;
			tempVector.x = 0;
			top.transform.localPosition = tempVector;

			tempVector = transform.localPosition;
			// The opposing bar is anchored at its right edge, x + w, and its top is scaled by −w,
			// so it extends leftward.
			tempVector.x = x + w;
			tempVector.y = y;
			transform.localPosition = tempVector;
		}

		tempVector = top.transform.localScale;
		tempVector.x = side == BoardSide.Player ? w : -w;
		tempVector.y = h;
		top.transform.localScale = tempVector;
	}

	/**
	* Move bar progress
	* @p1: Progress value between 0 and 1
	*/
	public void MoveTo(float p) {
		isMoving = true;
		// The new move starts from the previous target, not from the offset currently shown.
		lastP = this.p;
		this.p = Mathf.Clamp01(p);
		timestampMove = Time.realtimeSinceStartup;
	}

	public void SetPulse(bool pulse) { 
		// Pulse timing restarts only when the pulse turns on; turning it off resets _Pulse to 0.
		if (!isPulsing && pulse) {
			timestampPulse = Time.realtimeSinceStartup;
		}
		if (isPulsing && !pulse) {
			mat.SetFloat("_Pulse", 0);
		}
		isPulsing = pulse;
	}
}
