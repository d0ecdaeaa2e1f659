/*
 * Describes one animation read from JSON. Init converts the reaction frame to seconds at 30 frames
 * per second, so frame 15 gives 0.5.
 */
using UnityEngine;

public class EntityAnimation
{
	public string	name;
	public string   label;
	public AnimationOwners owner;
	public float    duration;
	public bool     looping;
	public int       targetReactionFrame = -1;
	public float     targetReactionTime  = -1;
	
	public void Init() {
			targetReactionTime = targetReactionFrame / 30f;
	}
}
