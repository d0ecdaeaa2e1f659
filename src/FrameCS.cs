/*
 * Wraps the cut-scene UI: Init takes the CSManager from the wrapper, and SetCutScene starts it
 * with this frame as its command handler.
 */
using UnityEngine;

public class FrameCS : NGUIFrame
{
	private CSManager csmanager;
	
	public FrameCS()
		: base()
	{
	}
	
	public override void Init(string name, ICommandHandler parent, GameObject wrapper)
	{
		base.Init(name, parent, wrapper);
		// Scripts
		csmanager = wrapper.GetComponent<CSManager>();
	}
	
	public void SetCutScene(CutScene cs)
	{
		// Init must run first, since csmanager is only set there.
		csmanager.Init(this, cs);
	}
	
	public override void Destroy()
	{
		Object.Destroy(wrapper);
		base.Destroy();
	}
}
