/*
 * Runs three timed gem effects from one Update, which a caller must invoke each frame because this
 * class is not a MonoBehaviour. Tint fades the gems' shared tint colour. Explode throws gems
 * outward or drops them. Converge flings gems outward and then pulls them into one point. Each
 * starter stamps realtimeSinceStartup and sets a flag. Update turns elapsed time into a 0-to-1
 * progress and clears the flag at 1. Explode and Converge both stop tinting, and explode is
 * checked before converge.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GemShaderAnimator
{
	private float  tintTS;
	private float  tintDuration;
	private Color  tintStart = new Color(1f,1f,1f,1f);
	private Color  tintEnd   = new Color(1f,1f,1f,1f);
	/// <summary>
	/// This carries the last applied tint, so a new Tint starts from wherever the previous one
	/// stopped.
	/// </summary>
	private Color  tintLast  = new Color(1f,1f,1f,1f);
	private bool   isAnimatingTint;
	/// <summary>
	/// This holds the caller's list by reference, and GoToCurrentTint appends to it.
	/// </summary>
	private List<Gem> tintGems;
	
	private float explodeTS;
	private float explodeDuration;
	private Color bloomStart = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	private Color bloomEnd = new Color(1f,1f,1f,0f);
	private List<Gem> explodeGems;
	private List<Vector3> explodeStarts;
	private List<Vector3> explodeEnds;
	private bool isWin;
	
	private float convergeTS;
	private float convergeDuration;
	private List<Gem> convergeGems;
	private List<Vector3> convergeStarts;
	private List<Vector3> convergeEndsA;
	private List<Vector3> convergeEndsB;
	private List<float> convergeDurationVariance;
	
	private bool isAnimatingConverge;
	private bool isAnimatingExplode;
	
	
	public void Tint(List<Gem> tintGems, Color tint, float duration) {
		tintTS = Time.realtimeSinceStartup;
		tintDuration = duration;
		tintStart = tintLast;
		tintEnd = tint;
		this.tintGems = tintGems;
		isAnimatingTint = true;
	}
	
	/// <summary>
	/// When no tint is running, this applies tintEnd directly to the gem. Otherwise it runs a full
	/// Update, which also advances explode or converge.
	/// </summary>
	public void GoToCurrentTint(Gem g) {
		if (tintGems != null && !tintGems.Contains(g))
			tintGems.Add(g);
		if (isAnimatingTint)
			Update();
		else
			g.quad.GetComponent<Renderer>().sharedMaterial.SetColor("_GemTint", tintEnd);
	}
	
	public void Explode(List<Gem> newGems, Vector3 origin, bool isWin) {
		explodeTS = Time.realtimeSinceStartup;
		explodeDuration = 0.85f;
		this.isWin = isWin;
		// The overlay alpha goes from 0.5 past zero to -0.3, since Color.Lerp clamps t but not the
		// colour components.
		bloomEnd = isWin ? new Color(1f,1f,1f,-0.3f) : new Color(0f, 0f, 0f, -0.3f);
		
		explodeGems = newGems;
		explodeStarts = new List<Vector3>();
		explodeEnds = new List<Vector3>();
		for (int i = 0; i < explodeGems.Count; i++) {
			Gem g = explodeGems[i];			
			Vector3 vector = g.wrapper.transform.localPosition - origin;
			// Nearer gems fly farther. Distance 2 gives 4, distance 9 gives 0.5, and distance 12
			// clamps to 0.5. A gem exactly at the origin normalizes to zero and stays put.
			float magnitude = Mathf.Clamp((10f - vector.magnitude) / 2f, 0.5f, 6f);
			vector.Normalize();
			vector = vector*magnitude;
			explodeStarts.Add(g.wrapper.transform.localPosition);
		// On a loss, gems keep their x and drop by a random 0 to 3 units.
		if (isWin)
			explodeEnds.Add(g.wrapper.transform.localPosition + vector);
		else {
			vector = g.wrapper.transform.localPosition;
			vector.y -= UnityEngine.Random.value*3.0f;
			explodeEnds.Add(vector);
		}
		}
		isAnimatingExplode = true;
		isAnimatingTint = false;
	}
	
	public void Converge(List<Gem> newGems, Vector3 startPos, Vector3 endPos, float duration) {
		convergeTS = Time.realtimeSinceStartup;
		convergeDuration = duration;
		bloomEnd = new Color(1f,1f,1f,0f);
		
		convergeGems = newGems;
		convergeStarts = new List<Vector3>();
		convergeEndsA = new List<Vector3>();
		convergeEndsB = new List<Vector3>();
		convergeDurationVariance = new List<float>();
		for (int i = 0; i < convergeGems.Count; i++) {
			Gem g = convergeGems[i];
			Vector3 vector = g.wrapper.transform.localPosition - startPos;
			float magnitude = Mathf.Clamp((10f - vector.magnitude) / 2f, 0.5f, 6f);
			vector.Normalize();
			vector = vector*magnitude;
			convergeStarts.Add(g.wrapper.transform.localPosition);
			convergeEndsA.Add(g.wrapper.transform.localPosition + vector);
			convergeEndsB.Add(endPos);
			// Each gem gets up to 0.2 seconds cut from its duration, so the gems land at slightly
			// different times.
			convergeDurationVariance.Add(UnityEngine.Random.value*0.2f);
		}
		isAnimatingConverge = true;
		// The clip bounds are pushed far out so flying gems are not cut off.
		Shader.SetGlobalFloat("_GlobalGemClipTop", 9999);
		Shader.SetGlobalFloat("_GlobalGemClipBot", -9999);
		isAnimatingTint = false;
	}
	
	public void Update() {
		if (isAnimatingTint) {
			if (tintGems == null) {
				isAnimatingTint = false;
				return;
			}
			float tx = Mathf.Clamp01((Time.realtimeSinceStartup-tintTS) / tintDuration);
			
			tintLast = Color.Lerp(tintStart, tintEnd, tx);
			
			for (int i = 0; i < tintGems.Count; i++) {
				Gem g = tintGems[i];
				// Setting sharedMaterial changes every renderer that uses the same material, not
				// just the listed gems.
				g.quad.GetComponent<Renderer>().sharedMaterial.SetColor("_GemTint", tintLast);
			}
			
			// Exact equality works here because Clamp01 returns exactly 1 once time is up.
			if (tx == 1) {
				isAnimatingTint = false;
			}
		}
		
		if (isAnimatingExplode) {
			float x = Mathf.Clamp01((Time.realtimeSinceStartup-explodeTS) / explodeDuration);
			// Squaring the progress makes the motion and overlay ease in.
			float y = Mathf.Pow(x, 2);
			
			for (int i = 0; i < explodeGems.Count; i++) {
				Gem g = explodeGems[i];
				Vector3 startPos = explodeStarts[i];
				Vector3 endPos = explodeEnds[i];

				g.wrapper.transform.localPosition = Vector3.Lerp(startPos, endPos, y);
			}
			
			Shader.SetGlobalColor("_GemOverlay", Color.Lerp(bloomStart, bloomEnd, y));
			
			if (x == 1) {
				isAnimatingExplode = false;
			}
		}
		else if (isAnimatingConverge) {
			
			float x = Mathf.Clamp01((Time.realtimeSinceStartup-convergeTS) / convergeDuration);
			
			for (int i = 0; i < convergeGems.Count; i++) {
				// A gem's own progress reaches 1 early by its variance. With duration 1 and
				// variance 0.2, it lands at 0.8 seconds.
				float y = Mathf.Clamp01((Time.realtimeSinceStartup-convergeTS) / (convergeDuration-convergeDurationVariance[i]));
				
				Gem g = convergeGems[i];
				Vector3 startPos = convergeStarts[i];
				Vector3 endPosA = convergeEndsA[i];
				Vector3 endPosB = convergeEndsB[i];
				
				// The target slides from the outward point toward endPos along y squared, while
				// the gem moves from its start toward that moving target. The path bulges outward
				// and then curves in, reaching endPos exactly at y = 1.
				Vector3 intermediatePos = Vector3.Lerp(endPosA, endPosB, Mathf.Pow(y, 2));
				
				g.wrapper.transform.localPosition = Vector3.Lerp(startPos, intermediatePos, Mathf.Pow(y, 1.2f));
			}
			
			Shader.SetGlobalColor("_GemOverlay", Color.Lerp(bloomStart, bloomEnd, Mathf.Pow(x, 2)));
			
			if (x == 1) {
				isAnimatingConverge = false;
			}
			
		}
	}
}
