using UnityEngine;

/// <summary>
/// Attach this to a camera to make it adjust the furthest view to match its parent panel.
/// If you want to use this script, I recommend parenting the camera to a panel, and setting
/// it's position to the top-left corner of the screen.
/// 
/// NOTE: I do not recommend changing the camera rect through script. If you want to manipulate
/// the camera's rectangle, do it through the panel -- that way it will properly adjust pretty
/// much everything else as well, such as scroll bars, draggable panels, clipping and such.
/// </summary>

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour
{
	public Camera sourceCamera;
	public Transform topLeft;		// Optional Pseudo-3D viewport adjustment
	public Transform bottomRight;	// Optional Pseudo-3D viewport adjustment

	private Camera mCam;

	public float fullSize = 1f;

	void Start ()
	{
		mCam = GetComponent<Camera>();
		// Without an assigned camera, the main camera is used to project the corner markers.
		if (sourceCamera == null) sourceCamera = Camera.main;
	}

	void LateUpdate ()
	{
		// Both markers are needed; with either one missing the camera rect is left unchanged.
		if (topLeft != null && bottomRight != null)
		{
			Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
			Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);

			// Screen y grows upward, so the bottom-right y is the rect's bottom. A 1000x1000
			// screen with markers at (100,700) and (500,300) gives (0.1, 0.3, 0.4, 0.4).
			Rect rect = new Rect(
				tl.x / Screen.width,
				br.y / Screen.height,
				(br.x - tl.x) / Screen.width,
				(tl.y - br.y) / Screen.height);

			// The orthographic size scales with the rect height, so fullSize 1 and height 0.4 give
			// 0.4.
			float s = fullSize * rect.height;
			// Values are written only when they change.
			if (rect != mCam.rect) mCam.rect = rect;
			if (mCam.orthographicSize != s) mCam.orthographicSize = s;
		}
	}
}
