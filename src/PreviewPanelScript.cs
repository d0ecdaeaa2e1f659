using UnityEngine;
using UnityEngine.UI;

public class PreviewPanelScript : MonoBehaviour {

    private Image img;
    private float nextUpdate=0.0f;
	// Use this for initialization
	void Start () {
        img = this.GetComponent<Image>();
     }

    // Painted visual overlay locations for player. 
    public void ClickCallback()
    {
        // Toggle the current panel 
        Debug.Log("Visual Overlay Toggle");
        // Each click flips the overlay image between shown and hidden.
        if (img.enabled == false)
        {
            img.enabled = true;
        }
        else if (img.enabled)
        {
            img.enabled = false;
        }
    }
}
