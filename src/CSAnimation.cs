/*
 * Plays every clip on the legacy Animation component one after another, in the order the component
 * enumerates them. Start collects their names and starts the first. Update moves to the next clip
 * once the current one stops playing. After the last clip it raises OnAnimationComplete and
 * disables itself. Trigger passes animation-event strings on to OnAnimationEvent, and Play, Pause
 * and Continue act only on the current clip.
 */
using UnityEngine;
using System.Collections.Generic;

public class CSAnimation : MonoBehaviour {



	public GameObject[] SpineGOs;

	public event System.Action<string> OnAnimationEvent;
	public event System.Action OnAnimationComplete;

	private int curAnimationIndex = 0;
	private List<string> anim_labels = new List<string>();

	// Use this for initialization
	void Start () {
		
		foreach( AnimationState s in this.GetComponent<Animation>() ) 
		{			
			anim_labels.Add( s.name );
		}

		if (!this.GetComponent<Animation>().IsPlaying(this.CurAnimation))
		{
			this.GetComponent<Animation>().Play(this.CurAnimation);
		}

	}

	public void Update()
	{
		
		if (!GetComponent<Animation>().IsPlaying(this.anim_labels[ this.curAnimationIndex ]))
		{
			this.curAnimationIndex++;

			if (IsAnimationComplete())
			{
				if (OnAnimationComplete != null) OnAnimationComplete();

				// disable animator 
				this.enabled = false;
			}
			else
			{
				this.GetComponent<Animation>().Play(this.CurAnimation);
			}
		}
	}

	/**
	 * Check to see if we have finished.
	 */
	private bool IsAnimationComplete()
	{
		return (this.curAnimationIndex >= this.anim_labels.Count);
	}

	/**
	 * Get the current animation name.
	 */
	private string CurAnimation
	{
		// Once the index has passed the end this gives an empty string, e.g. with 3 clips an index
		// of 3 returns "".
		get { return ( this.curAnimationIndex >= 0 && this.curAnimationIndex < this.anim_labels.Count )?this.anim_labels[ this.curAnimationIndex ]:string.Empty; }
	}

	/**
	 * Animation Trigger from within the animation...
	 */
	private void Trigger(string param) 
	{
		if (OnAnimationEvent != null) OnAnimationEvent(param);
	}

	// Controls
	public void Play() 
	{
		if (curAnimationIndex<anim_labels.Count)
		{
			this.GetComponent<Animation>().Play (this.CurAnimation);
		}
	}
	
	public void Pause() 
	{
		if (curAnimationIndex<anim_labels.Count)
		{
			// Speed 0 freezes the clip without stopping it, so IsPlaying stays true and Update
			// does not advance to the next clip.
			this.GetComponent<Animation>()[this.CurAnimation].speed= 0.0f;
		}
	}
	
	public void Continue() 
	{
		if (curAnimationIndex<anim_labels.Count)
		{
			this.GetComponent<Animation>()[ this.CurAnimation ].speed = 1.0f;
		}
	}
}
