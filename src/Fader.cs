/*
 * Each frame adds inc to the AudioSource volume, clamped between zero and maxvol. At zero it stops
 * non-LOOP tracks through AudioMan, and a negative inc then destroys the fader's object.
 */
using UnityEngine;

public class Fader : MonoBehaviour {

	public AudioSource Source;
	public float inc;
	public string label;
	public bool MarkedForDeath;
	public float maxvol = 1f;
	public TrackType type;
	/// <summary>
	/// The step is applied once per Update, so a fade's length depends on frame rate.
	/// </summary>
	public void setFader (float amount)
	{
		inc = amount;
	}
	public void Update () {
		Source.volume += inc;
		if (Source.volume <= 0)
		{
			Source.volume = 0;
			if (type != TrackType.LOOP)
			{
				AudioMan.GetInstance().stop (label, 0);
			}
			if (inc < 0)
			{
				MarkedForDeath = true;
			}
		}
		else
		{
			if (Source.volume > maxvol)
			{
				Source.volume = maxvol;
			}
		}
		if (!Source.isPlaying)
		{
			Source.Stop();
		}
		if (MarkedForDeath)
		{
			Destroy (gameObject);
		}
	}

}
