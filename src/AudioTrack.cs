/*
 * Holds one named audio clip with its track type and volume, defaulting to an SFX track at full
 * volume.
 */
using UnityEngine;

public class AudioTrack {

	public string label = ""; //associated name
	public AudioClip clip; //associated clip
	public TrackType type;
	public float volume = 1f;

	public AudioTrack (string name, AudioClip audio, TrackType  audiotype = TrackType.SFX, float vol = 1)
	{
		label = name;
		clip = audio;
		type = audiotype;
		volume = vol;
	}
}
