/*
 * Counts remaining time down each frame while running, clamped at zero, reporting it through
 * OnTimerUpdate and raising OnTimerComplete once on reaching zero.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITimer : MonoBehaviour
{
	[HideInInspector]
	public delegate void onCompleteDelegate(UITimer timer);
	[HideInInspector]
	public event onCompleteDelegate OnTimerComplete;

	[HideInInspector]
	public delegate void onUpdateDelegate(float remainingTime);
	[HideInInspector]
	public event onUpdateDelegate OnTimerUpdate;

	float remainingTime, totalTime;
	bool running = false;

	void Start ()
	{

	}

	void Update ()
	{
		if (running) {
			// deltaTime is scaled time, so a zero timeScale pauses the countdown.
			remainingTime -= Time.deltaTime;
			if (remainingTime < 0) {
				remainingTime = 0;
			}

			// update UI
			if (OnTimerUpdate != null) {
				OnTimerUpdate(remainingTime);
			}

			// check if time ran out
			if (remainingTime <= 0) {
				// Cleared before the callback so a handler can restart the timer.
				running = false;

				if (OnTimerComplete != null) {
					OnTimerComplete(this);
				}
			}
		}
	}

	public float TotalTime {
		get { 
			return totalTime;
		}
	}

	public float RemainingTime {
		get { 
			return remainingTime;
		}
	}

	public void Start (float time)
	{
		totalTime = remainingTime = time;
		running = true;
	}

	public void StartTimer (float timeTotal, float timeElapsed = 0)
	{
		// Starts only if time remains: total 10, elapsed 4 leaves 6 seconds; elapsed 10 or more
		// changes nothing.
		if (timeTotal > timeElapsed) {
			totalTime = timeTotal;
			remainingTime = timeTotal - timeElapsed;
			running = true;
		}
	}

	public void Stop ()
	{
		running = false;
	}
}
