using UnityEngine;

public class SimpleRotation : MonoBehaviour
{
	private bool IsRotating = false;
	
	
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(IsRotating)
		{
			// -360 times deltaTime gives one full turn per second around z, scaled by timeScale.
			transform.Rotate (0,0,-360 * Time.deltaTime);
		}
	}
	
	public void StartRotate()
	{
		IsRotating = true;
	}
	public void EndRotate()
	{
		IsRotating = false;
	}
}
