/*
 * Scales a UI root every frame so its content keeps a fixed virtual height against the main
 * camera's orthographic size. Each instance sits in a static list from Awake to OnDestroy, which
 * Broadcast walks to send a message through each root's hierarchy. activeHeight picks the virtual
 * height from the scaling style, and Update turns it into a uniform local scale; Start disables
 * any child UIOrthoCamera and applies the scale once.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

//used in metagame main and avatar screen
[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/UIRootAuto")]
public class UIRootAuto : MonoBehaviour
{
	static List<UIRootAuto> mRoots = new List<UIRootAuto>();
	
	public static List<UIRootAuto> list
	{
		get { return mRoots; }
	}
	
	public enum Scaling
	{
		PixelPerfect,
		FixedSize,
		FixedSizeOnMobiles,
	}
	
	[HideInInspector]
	public bool automatic;
	public Scaling scalingStyle = Scaling.FixedSize;
	public int manualHeight = 720;
	public int minimumHeight = 320;
	public int maximumHeight = 1536;
	
	Transform mTrans;


	Camera uiCamera;

	
	/// <summary>
	/// FixedSize and FixedSizeOnMobiles both return manualHeight; PixelPerfect returns the screen
	/// height clamped to the minimum and maximum, so a 2000 pixel screen gives 1536.
	/// </summary>
	public int activeHeight
	{
		get
		{
			int height = Mathf.Max(2, Screen.height);
			
			if(scalingStyle == Scaling.FixedSize)
			{
				return  manualHeight;
			}

			if(scalingStyle == Scaling.FixedSizeOnMobiles)
			{
				return manualHeight;
			}
			
			if (height < minimumHeight) return minimumHeight;
			if (height > maximumHeight) return maximumHeight;
			return height;
		}
	}

	public float pixelSizeAdjustment
	{
		get { return GetPixelSizeAdjustment(Screen.height); }
	}

	public static float GetPixelSizeAdjustment(GameObject go)
	{
		UIRootAuto r = NGUITools.FindInParents<UIRootAuto>(go);
		return (r != null) ? r.pixelSizeAdjustment : 1f;
	}

	/// <summary>
	/// Ratio of the chosen virtual height to the given height: manualHeight 720 on a 1080 pixel
	/// screen gives about 0.67, and PixelPerfect within range gives 1.
	/// </summary>
	public float GetPixelSizeAdjustment (int height)
	{
		height = Mathf.Max(2, height);
			
		if(scalingStyle == Scaling.FixedSize)
			return  (float)manualHeight / height;
		
		if(scalingStyle == Scaling.FixedSizeOnMobiles)
			return  (float)manualHeight / height;
		
		if (height < minimumHeight) return (float)minimumHeight / height;
		if (height > maximumHeight) return (float)maximumHeight / height;
		return 1f;
	}
	
	
	void Awake ()
	{
		mTrans = transform;
		mRoots.Add(this);
		// automatic switches the style to PixelPerfect once and then clears itself.
		if (automatic)
		{
			scalingStyle = Scaling.PixelPerfect;
			automatic = false;
		}
	}
	
	void OnDestroy () { mRoots.Remove(this); }

	void Start ()
	{
		UIOrthoCamera ortho = GetComponentInChildren<UIOrthoCamera>();
		
		if(ortho != null){
			Debug.LogWarning("UIRoot should not be active at the same time as UIOrthoCamera. Disabling UIOrthoCamera.", ortho);
		
			Camera cam = ortho.gameObject.GetComponent<Camera>();
			ortho.enabled = false;

			if (cam != null) {
				cam.orthographicSize = 1f;
			}
		}

		Update();
	}

	void Update ()
	{
		if (mTrans!=null){

			
			float scale = activeHeight;
			
			if(scale > 0f)
			{
				float pixelSizeAdjustment =(1024f/768f); // this is the value used in the NGUI calculation.
				float aspectRatio = (float)Screen.height / (float)Screen.width;
				
				if(uiCamera == null){
					// Needs an object named Main Camera with a Camera component; the camera is
					// cached after the first lookup.
					uiCamera =  GameObject.Find("Main Camera").GetComponent<Camera>();
				}
				// E.g. camera size 1 on a 1280 by 720 screen with height 720: aspect 0.5625, so 2
				// × 1 × (1.333 / 0.5625) / 720 ≈ 0.00658.
				float actualSize = 2f * uiCamera.orthographicSize *(pixelSizeAdjustment / aspectRatio) / scale;
				
				Vector3 ls = mTrans.localScale;
				if (	Mathf.Abs(ls.x - actualSize) > float.Epsilon	||
					Mathf.Abs(ls.y - actualSize) > float.Epsilon	||
					Mathf.Abs(ls.z - actualSize) > float.Epsilon	)
				{
					mTrans.localScale = new Vector3(actualSize, actualSize, actualSize);
				}
			}

		}
	}
	
	public static void Broadcast (string funcName)
	{
		for (int i = 0, imax = mRoots.Count; i < imax; ++i)
		{
			UIRootAuto root = mRoots[i];
			if (root != null) root.BroadcastMessage(funcName, SendMessageOptions.DontRequireReceiver);
		}
	}
	
	public static void Broadcast (string funcName, object param)
	{
		if (param == null)
		{
			Debug.LogError("SendMessage is bugged when you try to pass 'null' in the parameter field. It behaves as if no parameter was specified.");
		}
		else
		{
			for (int i = 0, imax = mRoots.Count; i < imax; ++i)
			{
				UIRootAuto root = mRoots[i];
				if (root != null) root.BroadcastMessage(funcName, param, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
}
