/*
 * Plays a list of tutorial steps as a Spine animation with alpha fades, an optional popup prefab
 * and a sliding text label. Init builds the atlas and skeleton assets at runtime, adds the text
 * prefab and hides the object. Each PlayNextTutorialStep call takes the next step, collects the
 * gems its logical map marks, and either shows a popup whose buttons lead to startGems or calls
 * startGems at once. Update then loops the animation: near its end the overlay fades out, waits,
 * fades back in and replays.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Spine;
using Spine.Unity;

using UnityEngine.UI;


public class TutorialOverlay : MonoBehaviour {

	string defaultFileAtlasTexture = "SceneGame/Textures/Tutorials/MouseHand_256.png";
	string defaultFileAtlasJSON = "SceneGame/Spine/mousehand.atlas.txt";
	string defaultFileSkeletonJSON = "SceneGame/Spine/Tutorials.json.txt";

	Texture atlasTexture;
	TextAsset atlasFile;
	TextAsset skeletonJSON;

	Text lblText;
	GameObject popupAsset;

	float delayLoop = 2f;
	float lblPositionX = 850f;
	float durationColor = 0.25f;
	float durationOut = 0.08f;

	Material material;
	AtlasAsset atlasAsset;
	SkeletonDataAsset skeletonDataAsset;
	SkeletonAnimation skeleton;

	/// <summary>
	/// Init must run before PlayNextTutorialStep, which reads the steps, skeleton and label set up
	/// here; gems may be null, which skips gem selection.
	/// </summary>
	public void Init(TutorialStep[] tutorialSteps, List<Gem> gems = null) {

		this.tutorialSteps = tutorialSteps;
		if (gems != null) {
			this.gems = gems;
		} else {
			this.gems = null;
		}

		string fileAtlasTexture = defaultFileAtlasTexture;
		string fileAtlasJSON = defaultFileAtlasJSON;
		string fileSkeletonJSON = defaultFileSkeletonJSON;

		Assets assets = Assets.GetInstance();

		Debug.Log("TutorialOverlay loading fileAtlasTexture:" + fileAtlasTexture + ", fileAtlasJSON:" + fileAtlasJSON + ", fileSkeletonJSON:" + fileSkeletonJSON);

		Texture2D texAtlasTex = assets.GetAsset(fileAtlasTexture, null).tex2D;
		TextAsset assetAtlasJSON = assets.GetAsset(fileAtlasJSON, null).textAsset;
		TextAsset assetSkeletonJSON = assets.GetAsset(fileSkeletonJSON, null).textAsset;

		// The Spine assets are built in code: the atlas gets a new material using the tutorial
		// shader and the loaded texture.
		atlasAsset = ScriptableObject.CreateInstance<AtlasAsset>();
		atlasAsset.name = "TutorialAtlas";

		atlasAsset.atlasFile = assetAtlasJSON;
		atlasAsset.material = new Material(Shader.Find("BattleGems/Gameboard Tutorial"));
		atlasAsset.material.mainTexture = texAtlasTex;

		Debug.Log("Loaded material :" + atlasAsset.material.name);

		skeletonDataAsset = ScriptableObject.CreateInstance<SkeletonDataAsset>();
		skeletonDataAsset.atlasAsset = atlasAsset;
		skeletonDataAsset.skeletonJSON = assetSkeletonJSON;
		skeletonDataAsset.fromAnimation = new string[0];
		skeletonDataAsset.toAnimation = new string[0];
		skeletonDataAsset.duration = new float[0];

		skeleton = gameObject.AddComponent<SkeletonAnimation>();
		skeleton.skeletonDataAsset = skeletonDataAsset;
		// Initialize builds the skeleton and its animation state from the data asset; Update and
		// startGems later use that state.
		skeleton.Initialize();



		textOverlay = Instantiate<GameObject>(assets.GetAsset("UI/UnityUIPrefabs/UITutorialText", null).go);
		textOverlay.transform.SetParent(gameObject.transform);
		lblText = textOverlay.GetComponentInChildren<Text>();
		lblPositionX = lblText.transform.localPosition.x;



		// The object stays inactive until startGems shows a step, and Unity does not call Update
		// while it is inactive.
		gameObject.SetActive(false);
	}
	
	public void Destroy() {
		if (skeleton != null) {
			skeleton.Clear();
		}
		skeleton = null;

		tutorialSteps = null;
		isAnimatingAlpha = false;
		isAnimatingSkeleton = false;

		// Called with an argument, this resolves to Unity's Object.Destroy and removes only this
		// component; the popup is destroyed separately.
		Destroy(this);
		if (popupAsset != null) {
			Destroy(popupAsset);
		}
	}

	void Start() {

	}

	void ApplyShaderTween(float duration = 0) {
	}

	private float fromAlpha;
    private float toAlpha;
    private float durationAlpha;
    private float delayAlpha;
    private bool isAnimatingAlpha = false; 
    private float startTimeAlpha;
	private bool isFadingOut = false;
	private bool resetColor = false;

    private bool isAnimatingSkeleton = false; 
    private float skeletonAnimationTS;
    private AnimationRules animationRuleAlpha;
	private float startTimeColor;
	private bool isAnimatingColor = false;
	private int tutorialStepID = 0;
	private TutorialStep[] tutorialSteps;
	private Spine.Animation currentAnimation;
	private List<Cell> cells;
	private List<Gem> gems;
	public List<Gem> TutorialGems;

	public TutorialStep tutorialStep;
	private GameObject textOverlay;

	void Update() {
		float realtime = Time.realtimeSinceStartup;

		if (isAnimatingColor) {
			ApplyShaderTween();
			isAnimatingColor = false;
		}
		if (resetColor) {
			ApplyShaderTween();
			resetColor = false;
		}

		if (isAnimatingAlpha) {
			// Fade progress after the delay: a 0.66 s fade that is 0.33 s in gives lap 0.5, so a
			// fade from alpha 1 to 0 reads 0.5.
			float lap = Mathf.Clamp01((realtime - startTimeAlpha - delayAlpha)/(durationAlpha));
			Color p = GetComponent<Renderer>().sharedMaterial.color;
			p.a = fromAlpha + (toAlpha - fromAlpha) * lap;
			GetComponent<Renderer>().sharedMaterial.color = p;
			if (lap >= 1) {
				switch (animationRuleAlpha) {
					case AnimationRules.Hide: {
						// The Hide rule ends the step: the animation is cleared and the object is
						// deactivated, which also stops these updates.
						skeleton.state.ClearAnimation();
						startTimeColor = Time.realtimeSinceStartup;
						resetColor = true;
						gameObject.SetActive(false);
						break;
					}
					case AnimationRules.Wait: {
						// This is timed from the start of the fade-out: with delayLoop 2 and
						// FadeOutLoop's 1 s fade, the overlay stays invisible for about 1 s before
						// it fades in and replays.
						if (realtime - startTimeAlpha > delayLoop) {
							FadeIn();
							isFadingOut = false;
							isAnimatingSkeleton = true;
							skeleton.state.AddAnimation(currentAnimation, false);
							skeletonAnimationTS = Time.realtimeSinceStartup;
						}	
						break;
					}
					default: {
						isAnimatingAlpha = false;
						break;
					}
				}
			}
		}

		if (isAnimatingSkeleton) {
			// The loop's fade-out begins once less than 0.7 s of the animation remains, but only
			// while no fade is running, so it is not restarted every frame.
			if ((currentAnimation.Duration - (realtime - skeletonAnimationTS)) < 0.7f  && !isAnimatingAlpha) {
				FadeOutLoop();
			}
			// The skeleton flag clears only after at least 0.33 s have passed and the state
			// reports completion.
			if ((realtime - skeletonAnimationTS) > 0.33f  && skeleton.state.IsComplete()) {
				isAnimatingSkeleton = false;
			}
		}
	}

	// a transition function that sets up easy stuff for a hide and wait happening at the same time
    private void Fade(float fromAlpha, float toAlpha, float duration, float delay, AnimationRules rule = AnimationRules.Undefined) {
        this.fromAlpha = fromAlpha;
        this.toAlpha = toAlpha;
        this.durationAlpha = duration;
        this.delayAlpha = delay;
        this.animationRuleAlpha = rule;
        isAnimatingAlpha = true;
        startTimeAlpha = Time.realtimeSinceStartup;
    }

	//	Fading functions
	public void FadeIn() {
        isAnimatingAlpha = true;
        isFadingOut = false;
        float fromAlpha = GetComponent<Renderer>().sharedMaterial.color.a;
        float toAlpha = 1;
		float duration = 0.66f;
		Fade(fromAlpha, toAlpha, duration, 0f, AnimationRules.Undefined);
    }
	
	public void FadeOut() {
		if (!isFadingOut) {
            isFadingOut = true;
		}
		startTimeColor = Time.realtimeSinceStartup;
		resetColor = true;
       	
       	if (GetComponent<Renderer>().sharedMaterial != null) {
       		float fromAlpha = GetComponent<Renderer>().sharedMaterial.color.a;
        	// With the Hide rule, when this 0.66 s fade to 0 ends, Update clears the animation and
        	// hides the overlay; the fade is skipped if there is no material.
        	Fade(fromAlpha,0f, 0.66f, 0, AnimationRules.Hide);
        }
    }
	
	public void FadeOutLoop() {
		if (!isFadingOut) {
            isFadingOut = true;
        }
        float fromAlpha = GetComponent<Renderer>().sharedMaterial.color.a;
        // The Wait rule keeps the loop going: after this 1 s fade, Update waits, fades in and
        // replays currentAnimation.
        Fade(fromAlpha, 0f, 1f, 0f, AnimationRules.Wait);
    }

	/// <summary>
	/// This is registered on every popup button: it removes the popup and starts the step's
	/// animation.
	/// </summary>
	public void closePopup(GameObject go) {
		Destroy(popupAsset);
		startGems();
	}

	public bool startGems() {
		if (tutorialStep.popupText != null && tutorialStep.popupText != string.Empty) {
			lblText.text = tutorialStep.popupText;

			TweenPosition tween1 = lblText.gameObject.AddComponent<TweenPosition>();
			tween1.style = UITweener.Style.Once;
			tween1.duration = 0.3f;
			Vector3 pos1 = lblText.transform.localPosition;
			// Slides the label up from 400 units below (and 2 units nearer) to its resting
			// position over 0.3 s.
			Vector3 nextPos = pos1 + new Vector3(0, -400, -2);
			tween1.from = nextPos;
			tween1.to = pos1;

		}

		// FindAnimation returns null for an unknown label; the animation found here is kept for
		// Update's loop timing.
		if((currentAnimation = skeleton.state.Data.SkeletonData.FindAnimation(tutorialStep.animationLabel)) != null) { //if true, animation exists, otherwise null
			startTimeColor = Time.realtimeSinceStartup;
			isAnimatingColor = true;

			Debug.Log(" >> playing");

			gameObject.SetActive(true);

			// Alpha is zeroed first, so FadeIn, which starts from the current alpha, fades up from
			// 0.
			Color c = GetComponent<Renderer>().sharedMaterial.color;
			c.a = 0;
			GetComponent<Renderer>().sharedMaterial.color = c;

			isAnimatingSkeleton = true;
			skeletonAnimationTS = Time.realtimeSinceStartup;
			skeleton.state.AddAnimation(tutorialStep.animationLabel, false);

			FadeIn();

			// The step counter advances on both paths, so a step whose animation is missing is not
			// retried.
			tutorialStepID++;

			Update();

			return true;
		} else {
			startTimeColor = Time.realtimeSinceStartup;
			resetColor = true;

			Debug.Log(" >> FAILED, could not find Tutorial Animation " + tutorialStep.animationLabel);

			tutorialStepID++;
			return false;
		}
	}

	/// <summary>
	/// Returns false when there are no steps, every step is used, or the popup fails to load;
	/// returns true when a popup is shown or the animation starts.
	/// </summary>
	public bool PlayNextTutorialStep () {
		if (tutorialSteps == null) {
			return false;
		}
		if (tutorialStepID < tutorialSteps.Length) {
			tutorialStep = tutorialSteps[tutorialStepID];

			// TutorialGems is rebuilt for every step and stays empty when the step has no map or
			// no gems were given.
			TutorialGems = new List<Gem>();
			if (tutorialStep.logicalMap != null && gems != null) {
				for (int i = 0; i < gems.Count; i++) {
					Gem g = gems[i];
					if (g != null) {
						Cell c = g.cell;
						int[][] logicalMap = tutorialStep.logicalMap;
						// Map rows run top-down while cell y runs bottom-up, so in an 8-row map a
						// gem at y 0 reads row 7; a nonzero entry marks the gem.
						if (logicalMap[logicalMap.Length - c.position.y - 1][c.position.x] != 0) {
							TutorialGems.Add(g);
						}
					}
				}
			}

			if (!string.IsNullOrEmpty(tutorialStep.popupAsset)) {
				Debug.Log("SceneGame/Prefabs/" + tutorialStep.popupAsset);
				try {
					// When the prefab is missing, Resources.Load returns null and Instantiate
					// throws, so the step returns false.
					popupAsset = (GameObject)Instantiate(Resources.Load("UI/Prefabs/" + tutorialStep.popupAsset));
				} catch (System.Exception ex) {
					Debug.Log(ex.Message);
					return false;
				}

				popupAsset.transform.SetParent(UIManager.GetInstance().CurrentScene.uiRoot.transform);
				popupAsset.transform.localScale = Vector3.one;
				popupAsset.transform.localPosition = Vector3.zero;

				popupAsset.GetComponent<Canvas>().worldCamera = Camera.main;
				
				Button[] buttons = popupAsset.GetComponentsInChildren<Button>();
				foreach (var btn in buttons) {
					btn.onClick.AddListener(delegate{closePopup(btn.gameObject);});
				}
				// The step's animation waits for a button press, which calls closePopup.
				return true;
			} else {
				return startGems();
			}
		} else {
			startTimeColor = Time.realtimeSinceStartup;
			resetColor = true;
			return false;
		}
	}



}
