/*
 * Shows a passing text notice. ShowText activates the wrapper, sets the label and restarts the
 * scale and alpha tweens, and the wrapper is hidden again once the alpha tween finishes. The user
 * cannot close this frame, and Destroy removes the tween callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class FrameNotify : UIFrame {
    
	private UIPanel panel;
	private Text lblText;
	private TweenScale tScale;
	private TweenAlpha tAlpha;
	private Animator anim;
	private float fadeOutValue = 0;
	public FrameNotify()
	{
		isClosable = false;
	}

    public override void Init(string name, ICommandHandler parent, GameObject wrapper)
	{
		base.Init(name, parent, wrapper);
		panel = wrapper.GetComponent<UIPanel>();
		lblText = wrapper.transform.Find("Anchor/Wrapper/Label").GetComponent<Text>();


		tScale = wrapper.transform.Find("Anchor/Wrapper").GetComponent<TweenScale>();
		tAlpha = wrapper.transform.Find("Anchor/Wrapper").GetComponent<TweenAlpha>();
		anim = wrapper.transform.Find("Anchor/Wrapper").GetComponent<Animator>();

		tAlpha.onFinished += this.OnAlphaComplete;
	}

    public void ShowText(string text)
    {
		wrapper.SetActive(true);
		lblText.text = text;
		tScale.Play( true );
		tScale.Reset();

		FadeOutPanel.PlayAnim();

		tAlpha.Play( true );
		tAlpha.Reset();
    }

	private void OnAlphaComplete ( UITweener tween )
	{
		// Hides rather than destroys, so the next ShowText call can reuse the same frame.
		wrapper.SetActive(false);
	}
	
	public override void Destroy ()
	{
		tAlpha.onFinished -= OnAlphaComplete;
		base.Destroy();
	}
}
