/*
 * Sizes the orthographic camera from a target pixel width, on enable and optionally every frame.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ScaleCamera : MonoBehaviour
{
	Camera orthoCamera;
	public bool shouldEnableUpdate;
	// __________________ camera
	public int targetWidth = 640;
	public float pixelsToUnits = 0.42f;

	void OnEnable ()
	{
		orthoCamera = GetComponent<Camera> ();
		Calculate ();
	}

	void Update ()
	{
		if (shouldEnableUpdate)
			Calculate ();
	}

	void Calculate ()
	{
		// At 1280x720, height is 360 pixels and size 360/0.42/2, about 428.6.
		var heightInPixels = Mathf.RoundToInt ((float)targetWidth / Screen.width * Screen.height);
		orthoCamera.orthographicSize = heightInPixels / pixelsToUnits / 2;
	}

}
