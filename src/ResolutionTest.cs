/*
 * Draws two debug buttons that store the high- or low-resolution preference. HDSD_ResManager
 * caches the value once it has been read, so the choice applies on the next run.
 */
using UnityEngine;

public class ResolutionTest : MonoBehaviour
{
	void OnGUI(){
		if(GUI.Button(new Rect(10,10,100,40),"2X")){
			print("2X will load in next run.");
            HDSD_ResManager.isHiRes = true;
		}
        if (GUI.Button(new Rect(10, 60, 100, 40), "1X"))
        {
            print("1X will load in next run.");
            HDSD_ResManager.isHiRes = false;
        }
	}
}
