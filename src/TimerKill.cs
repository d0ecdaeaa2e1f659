using UnityEngine;

public class TimerKill : MonoBehaviour
{
	private float timestamp;
	public float timeUntilKill = 1f;
	private bool isAlive = true;
	
	// Use this for initialization
	void Start ()
	{
		timestamp = 			Time.time;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(isAlive)
		{
			if(Time.time-timestamp > timeUntilKill)
			{
				// Cleared first because Destroy only takes effect at the end of the frame.
				isAlive = 			false;
				Destroy(gameObject);
			}
		}
	}
}
