/*
 * Holds at most one loading overlay with a text label and progress slider, created from a prefab
 * by Show and destroyed by Hide; SetText and SetValue do nothing while no overlay exists.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class UILoader : MonoBehaviour {

	public Text text;
	public Slider slider;
	
	private static UILoader mInstance = null;
	
	private bool isEnabled = true;
	
	void Start () {
		
	}
	
	void Update () {
	}
	
	public bool IsEnabled {
		get { return isEnabled; }
		set { 
			isEnabled = value;
			gameObject.SetActiveRecursively(isEnabled);
		}
	}
	
	public static void Show() {
		if(mInstance == null) {
			GameObject obj = (GameObject)Instantiate(Resources.Load("UI/UnityUIPrefabs/UILoader"));
			Canvas c = obj.GetComponent<Canvas>();
			
			mInstance = obj.GetComponent<UILoader>();

		}
	}
	
	public static void Hide() {
		if(mInstance != null) {
			Destroy(mInstance.gameObject);
			mInstance = null;
		}
	}

	public static void SetText(string text) {
		if(mInstance != null) {
			mInstance.text.text = text.ToString ();
		}
	}

	/// <summary>
	/// Values are clamped to 0 to 1, so 1.5 shows a full bar and -0.2 an empty one.
	/// </summary>
	public static void SetValue(float value) {
		if(mInstance != null) {
			mInstance.slider.value = Mathf.Clamp (value, 0f, 1f);
		}
	}
}
