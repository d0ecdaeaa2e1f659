/*
 * Older progress bar built from two child pieces, top and bot, which are moved by transform rather
 * than by shader. MoveTo captures both pieces' positions and a target. Update slides top to the
 * target over duration, and slides bot the same way but delta seconds later, then snaps both
 * pieces to the exact end position. Init must run before SetPosition, MoveTo or SetClip, since
 * those use the children it finds.
 */
using System;
using UnityEngine;

public class ResourceBarOld : MonoBehaviour {

	public BoardSide side;

	private GameObject top;
	private GameObject bot;
	private float timestamp;

	private float x,y,w,h;
	private bool isMoving;
	private float duration = 1;
	private float delta = 1f;
	private float p = 1f;
	/// <summary>
	/// Start positions for the current move, set by MoveTo.
	/// </summary>
	private Vector3 topPos = Vector3.zero;
	private Vector3 botPos = Vector3.zero;

	void Start() {

	}

	void Update() {
		Vector3 tempVector = Vector3.zero;

		if (isMoving) {
			// Update pos
			float t = Time.realtimeSinceStartup;
			// This start time is shifted back by delta, which makes bot lag top by delta seconds.
			float delayTop = Mathf.Max(Time.realtimeSinceStartup - delta, 0);

			// After delta + duration (2 s with the defaults), both pieces are set exactly and the
			// move ends.
			if (t - timestamp > delta + duration) {
				// Set end position
				if (side == BoardSide.Player) {
					tempVector = top.transform.localPosition;
					// The player bar slides left by the missing share: w = 100 and p = 0.25 give x
					// = −75.
					tempVector.x = -w * ( 1 - p );
					top.transform.localPosition = tempVector;
					tempVector = bot.transform.localPosition;
					tempVector.x = -w * ( 1 - p );
					bot.transform.localPosition = tempVector;
				}else{
					tempVector = top.transform.localPosition;
					// For the opposing bar, w = 100 and p = 0.25 give x = −25.
					tempVector.x = -w * p;
					top.transform.localPosition = tempVector;
					tempVector = bot.transform.localPosition;
					tempVector.x = -w * p;
					bot.transform.localPosition = tempVector;
				}
				isMoving = false;
				return;
			}else{
				// Interpolate
				if (side == BoardSide.Player) {
					float to = -w * (1 - p);

					float from = topPos.x;
					float thisT = Mathf.Clamp01((t - timestamp) / duration);
					tempVector = top.transform.localPosition;
					tempVector.x = from + thisT * (to - from);
					top.transform.localPosition = tempVector;

					from = botPos.x;
					// With the defaults, 1.5 s into a move top has reached its target while bot is
					// halfway: (t − 1 − timestamp) / 1 = 0.5.
					thisT = Mathf.Clamp01((delayTop - timestamp) / duration);
					tempVector = bot.transform.localPosition;
					tempVector.x = from + thisT * (to - from);
					bot.transform.localPosition = tempVector;
				}else{
					float to = -w * p;

					float from = topPos.x;
					float thisT = Mathf.Clamp01((t - timestamp) / duration);
					tempVector = top.transform.localPosition;
					tempVector.x = from + thisT * (to - from);
					top.transform.localPosition = tempVector;

					from = botPos.x;
					thisT = Mathf.Clamp01((delayTop - timestamp) / duration);
					tempVector = bot.transform.localPosition;
					tempVector.x = from + thisT * (to - from);
					bot.transform.localPosition = tempVector;
				}
			}

		}
	}

	/**
	* Initializes the bar
	*/
	public void Init() {
		top = transform.Find("top").gameObject;
		bot = transform.Find("bot").gameObject;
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
			tempVector = bot.transform.localPosition;
			tempVector.x = 0;
			bot.transform.localPosition = tempVector;
			tempVector = transform.localPosition;
			tempVector.x = x;
			tempVector.y = y;
			transform.localPosition = tempVector;
		} else{
			// The opposing bar starts both pieces at −w and is anchored at x + w.
			tempVector = top.transform.localPosition;
			tempVector.x = -w;
			top.transform.localPosition = tempVector;
			tempVector = bot.transform.localPosition;
			tempVector.x = -w;
			bot.transform.localPosition = tempVector;
			tempVector = transform.localPosition;
			tempVector.x = x + w;
			tempVector.y = y;
			transform.localPosition = tempVector;
		}

		tempVector = top.transform.localScale;
		tempVector.x = w;
		tempVector.y = h;
		top.transform.localScale = tempVector;

		tempVector = bot.transform.localScale;
		tempVector.x = w;
		tempVector.y = h;
		bot.transform.localScale = tempVector;
	}

	/**
	* Move bar progress
	* @p1: Progress value between 0 and 1
	*/
	public void MoveTo(float p) {
		isMoving = true;
		this.p = Mathf.Clamp01(p);
		timestamp = Time.realtimeSinceStartup;
		// Capturing the current positions lets a new move start from wherever the pieces are now,
		// even in mid-slide.
		topPos = top.transform.localPosition;
		botPos = bot.transform.localPosition;
	}

	/**
	* Sets clip mask for bar
	* @p1: Start clip value between 0 and 1
	* @p2: End clip value between 0 and 1
	*/
	public void SetClip(float uMin, float uMax) {
		// Both pieces get the same _UMin and _UMax, so their clipping ranges stay matched.
		Material mat = top.GetComponent<Renderer>().material;
		mat.SetFloat("_UMin", uMin);
		mat.SetFloat("_UMax", uMax);
		top.GetComponent<Renderer>().material = mat;
		mat = bot.GetComponent<Renderer>().material;
		mat.SetFloat("_UMin", uMin);
		mat.SetFloat("_UMax", uMax);
		bot.GetComponent<Renderer>().material = mat;
	}
}
