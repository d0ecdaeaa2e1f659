/*
 * Sends OnClick to whatever a left-click ray hits, and to an optional shared handler.
 */
using UnityEngine;

public class CameraRaycast : MonoBehaviour
{
	static bool mNotifying = false;
	public Camera camera;

	// Update is called once per frame
	void Update ()
	{
		RaycastHit hit;
		Ray ray = camera.ScreenPointToRay(Input.mousePosition);

		if (Input.GetMouseButtonDown(0) && Physics.Raycast(ray,out hit)) {
			Transform myTr = hit.transform;
			Notify(myTr.gameObject, "OnClick", null);
		}
	}

	static public GameObject genericEventHandler = null;

	static public void Notify (GameObject go, string funcName, object obj)
	{
		// Nested calls made during delivery return at once, since the flag is static.
		if (mNotifying)
			return;
		mNotifying = true;
		if (go && go.activeInHierarchy) {
			go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
			// Skipped when the handler is the target itself, avoiding a double message.
			if (genericEventHandler != null && genericEventHandler != go)
				genericEventHandler.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
		}
		mNotifying = false;
	}
}
