/*
 * Caches the Animator of the most recently started panel in a static field so PlayAnim can fire
 * its fade-out trigger from anywhere.
 */
using UnityEngine;
using UnityEngine.UI;

public class FadeOutPanel : MonoBehaviour
{

	static Animator anim;
	private float panelAlpha;


	public void Start ()
	{
		anim = transform.GetComponent<Animator> ();
		panelAlpha = transform.GetComponent<CanvasGroup> ().alpha;
	}


	public static void PlayAnim ()
	{
		if (anim != null) {
			anim.SetTrigger ("FadeOutPanel");
		}
	}

	public void Check ()
	{
	}

	public void ResetTrigger ()
	{
		panelAlpha = 1;
	}

}
