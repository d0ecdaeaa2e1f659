/*
 * Plays a flipbook over a sprite-sheet texture by setting the _Offset, _Window and _Show
 * properties on the animated object's material. Set arms the animation with a frame count, frame
 * rate, start delay and window, where the window is one cell's size as a fraction of the texture.
 * Update hides the material until the delay has passed, then picks a frame from elapsed time and
 * moves the offset to that cell. Reset clears the component for reuse, and the rule decides what
 * happens after the last frame.
 */
using UnityEngine;

public class SpriteAnimator : MonoBehaviour
{
	public int frames = -1;
	public Vector2 window = new Vector2();
	private Vector2 offset = Vector2.one;
	private int frame;
	private float framerate;
	private int w;
	private int h;
	private GameObject animated;
	private GameObject wrapper;
	private Material mat;
	private AnimationRules rule;
	
	private float setTime;
	private float delay;
	private float startTime;
	private bool isReady;
	private bool isShaderHidden;
	
	public bool isSetToKill
	{
		get
		{
			return rule == AnimationRules.Kill;
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		
	}
	
	public void Destroy()
	{
		Destroy(this);
	}
	
	public void Set(GameObject wrapper, GameObject animated, int frames, float framerate, float delay, Vector2 window, AnimationRules rule)
	{
		this.wrapper = 						wrapper;
		this.animated = 					animated;
		this.frames = 						frames;
		this.framerate = 					framerate;
		this.window = 						window;
		this.rule = 						rule;
		this.mat = 							animated.GetComponent<Renderer>().material;
		this.w = 							this.mat.mainTexture.width;
		this.h = 							this.mat.mainTexture.height;
		this.frame = 						0;
		this.offset = 						Vector2.zero;
		
		mat.SetVector("_Offset", 			offset);
		mat.SetVector("_Window", 			window);
		
		animated.GetComponent<Renderer>().material = mat;
		
		setTime = Time.time;
		// The delay is measured in Time.time, so it follows game time and pauses with timeScale.
		startTime = setTime+delay;
		
		isReady = true;
	}
	
	public void Reset()
	{
		this.wrapper = 						null;
		this.animated = 					null;
		this.frames = 						-1;
		this.framerate = 					0;
		this.frame = 						0;
		this.window	= 						Vector2.one;
		this.offset	= 						Vector2.zero;
		
		this.isReady = 						false;
	}
	
	// Update is called once per frame
	void Update ()
	{
		if(isReady)
		{
			if(Time.time >= startTime)
			{
				if(isShaderHidden)
				{
					mat.SetFloat("_Show", 	1f);
					isShaderHidden = 		false;
				}
				
				// Frames are rounded, not floored: at 12 fps, 0.3 s gives 3.6, which becomes frame
				// 4.
				frame = 					Mathf.RoundToInt((Time.time-startTime)*framerate);
				
				if(frame < frames)
				{
					// Example with window (0.25, 0.25), a 4×4 sheet, at frame 5: rawOffsetX is
					// 1.25, giving x = 0.25. The row is Floor(1.25) = 1, so y = 1 - 0.25 - 0.25 =
					// 0.5. Rows count down from the top of the texture.
					float rawOffsetX = 		window.x*frame;
					offset.x = 				rawOffsetX%1f;
					offset.y = 				1f-Mathf.Floor(frame*(window.x))*window.y-window.y;
					
					mat.SetVector("_Offset", 	offset);
				}
				else
					checkRule();
			}
			else if(!isShaderHidden)
			{
				mat.SetFloat("_Show", 		0f);
				isShaderHidden = 			true;
			}
		}
	}
	
	void checkRule()
	{
		switch(rule)
		{
			case AnimationRules.Loop:
				// Loop restarts from the current time, so the delay is not applied again.
				frame = 					0;
				startTime = Time.time;
			break;
			
			case AnimationRules.Oneshot:
				isReady = 					false;
			break;
			
			case AnimationRules.Kill:
				isReady = 					false;
				mat.SetFloat("_Show", 		0f);
				isShaderHidden = 			true;
				// Kill hides the material first, then destroys the wrapper object rather than only
				// this component.
				Destroy(wrapper);
			break;
		}
	}
}
