/*
 * Pans the map by moving the wrapper transform in world space. A press that is not over UI starts
 * a drag, the wrapper follows the pointer each frame, and release turns the drag into a decaying
 * coast. Every Update clamps the position to the limits FrameMap.Build sets (minDragX, maxDragX,
 * minDragY) plus a fixed top of -3.6. Any move of more than bannerRate since the last report calls
 * FrameMap.Refresh(PositioningRefresh). scaler converts map coordinates to world units, and setAt,
 * transformInfo and distanceFromCenter all depend on it, so it must be set before they are used.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

public class MapMover {
	private FrameMap map;
	private GameObject wrapper;

	public int speed = 4;

	public float MINSCALE = 2;
	public float MAXSCALE = 5;

	public float minPinchSpeed = 5;
	public float varianceInDistances = 5;

	private Vector2 prevDist = new Vector2(0,0);
	private Vector2 curDist = new Vector2(0,0);

	private float touchDelta = 0;
	private float speedTouch0 = 0;
	private float speedTouch1 = 0;
	
	private float scalerBase = 0;
	private float scalerMax = 0;
	
	private bool watch = true;

	public float minDragY;
	public float maxDragX;
	public float minDragX;
	public float offset;

	public float scaler;

	/// <summary>
	/// Distance the wrapper must travel from the last reported point before the story and banner
	/// are re-evaluated.
	/// </summary>
	public const float bannerRate = 0.51f;

	public Vector3 startZoom;
	public Vector3 maxZoom;

	public bool coasting = false;
	private float coast = 0;
	private float coastX = 0;
	private float coastZoom = 0;

	/// <summary>
	/// Ring buffers of 20 per-sample drag deltas. Null slots are samples that were never taken.
	/// </summary>
	private float?[] deltaXTemp;
	private float?[] deltaYTemp;

	public bool clicking = false;

	/// <summary>
	/// Average per-sample delta a release needs for a coast to start.
	/// </summary>
	public static float shortDeltaThreshold = 0.3f;

	private Vector3 startPoint;
	private Vector3 currentPoint;

	private Vector3 lastBannerPoint;
	
	private int dragFrames = 0;

	/// <summary>
	/// Set when a press is already held at init, so that press cannot start a drag until it is
	/// released.
	/// </summary>
	public bool waitUp = false;

	public bool onUI = true;
	private UIPanel panel;

	private float screenHeight;

	public MapMover() {
	}

	public void init(FrameMap map, UIPanel panel) {
		screenHeight = Screen.height * 0.1f;
		this.map = map;
		this.wrapper = map.wrapper;
		this.panel = panel;

		if (this.panel != null) {
		}

		// Takes scaler as it is when init runs, so the zoom range follows whatever value scaler
		// held at that moment.
		MINSCALE = scaler;
		MAXSCALE = scaler * 1.2f;
		
		maxZoom = startZoom * (MAXSCALE);

		if (InputManager.Down()) {
			waitUp = true;
		}

		lastBannerPoint = startPoint;
	}

	public void setAt(float x, float y) {
		// Puts map point (x, y) at the world origin. With scaler 1.5 and point (3, 2), the wrapper
		// moves to (-4.5, -3). Update then applies the clamps, which can stop it short.
		wrapper.transform.position = new Vector3(-(x * scaler), -(y * scaler), wrapper.transform.position.z);
		Update();
	}

	public float distanceFromCenter(MapInfo inf) {
		Vector2 pt = new Vector2(inf.x * scaler, inf.y * scaler) + (Vector2)wrapper.transform.position;
		// World-space distance from the map point to (0, -0.2), just below the view centre.
		return Vector2.Distance(pt, new Vector2(0, 0 - 0.2f));
	}

	public Vector3 transformInfo(MapInfo inf) {
		var x = inf.x;
		var y = inf.y;
		var z = this.wrapper.transform.position.z;
		
		return new Vector3(x * scaler, y * scaler, wrapper.transform.position.z) + wrapper.transform.position;
	}

	public void pointAt(float x, float y) {
		// Subtracts a world position from the wrapper's, which moves that point to the origin when
		// it lies on the map, then clamps.
		wrapper.transform.position -= new Vector3(x, y, 0);
		Update();
	}

	public void pointAtB(float x, float y) {
		wrapper.transform.localPosition = new Vector3(x * scaler, y * scaler, wrapper.transform.position.z);
	}
	

	public void Update() {
		Vector3 wrapperPos = wrapper.transform.position;
		
		if (InputManager.MultiTouch() > 0 && Input.touchCount == 2) {
			// Store both touches.
			Touch touchZero = Input.GetTouch(0);
			Touch touchOne = Input.GetTouch(1);

			if (touchZero.phase == TouchPhase.Moved) {
				if (touchOne.phase == TouchPhase.Moved) {
				}				
			}
		}
	
		if (InputManager.Down() && !waitUp) {
			// A drag starts only when the press is not over a UI object, nothing is selected, and
			// fewer than two fingers are down.
			if (!EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId) && EventSystem.current.currentSelectedGameObject == null) {
				if (Input.touchCount < 2) {
					trackDown();
				}
			}
		}
		else if (InputManager.Up()) {
			trackUp();
			waitUp = false;
		}
		else if (clicking) {
			var worldPoint = Main.MainCamera.ScreenToWorldPoint(InputManager.Position());

			var dist = Math.Abs(Vector3.Distance(startPoint, worldPoint)); 

			// Ignores the first 0.002 units of movement from the press point, so a tap does not
			// pan the map.
			dist = Mathf.Max(dist - 0.002f, 0);

			float deltaY = 0;
			float deltaX = 0;

			if (dist > 0 || currentPoint != startPoint) {
				if (Vector3.Distance(worldPoint, currentPoint) >= 0.001f ) {
					deltaY = currentPoint.y - worldPoint.y;
					deltaX = currentPoint.x - worldPoint.x;
					// The wrapper moves by the pointer's movement, so the map stays under the
					// finger.
					wrapperPos.x -= deltaX;
					wrapperPos.y -= deltaY;
					currentPoint = worldPoint;
				}
			}

			// Samples every third frame. dragFrames counts samples and picks the slot, so after 20
			// samples the oldest ones are overwritten.
			if (Time.frameCount % 3 == 0) {
				dragFrames += 1;
				watch = false;
				deltaYTemp[dragFrames % deltaYTemp.Length] = deltaY;
				deltaXTemp[dragFrames % deltaXTemp.Length] = deltaX;
			}
		}
		else {
			// Coasting decays by 10% per frame until it falls below 0.0001. A coast of 0.1 travels
			// about 1 unit in total (0.1 / 0.1).
			if (Mathf.Abs(coast) > 0.0001) {
				wrapperPos.y -= coast;
				coast *= 0.9f;
			}  else {
				coast = 0;
			}

			if (Mathf.Abs(coastX) > 0.0001) {
				wrapperPos.x -= coastX;
				coastX *= 0.9f;
			}  else {
				coastX = 0;
			}
			
			if (coast == 0 && coastX == 0) {
				coasting = false;
			}
		}
	
		if (wrapperPos.x > maxDragX) {
			wrapperPos.x = maxDragX;
			// Hitting a limit reverses the coast and keeps 1% of it, a small bounce that dies out
			// quickly.
			if (coasting) coastX *= -0.01f;
		} else if (wrapperPos.x  < minDragX) {
			wrapperPos.x = minDragX;
			if (coasting) coastX *= -0.01f;
		}

		// Fixed upper limit. Unlike the other limits, this one does not depend on the map's size.
		if (wrapperPos.y  >  -3.6f) {
			wrapperPos.y  =  -3.6f;
			if (coasting) coast *= -0.01f;
		} else if (wrapperPos.y  < minDragY) {
			wrapperPos.y  = minDragY;
			if (coasting) coast *= -0.01f;
		}
	
		if (wrapperPos != wrapper.transform.position) {
			wrapper.transform.position = wrapperPos;

			// Reports only larger moves, so Refresh runs about once per 0.51 units of travel.
			if (wrapperPos != lastBannerPoint && 
				Vector3.Distance(wrapperPos, lastBannerPoint)  > bannerRate) {
				lastBannerPoint = wrapperPos;
				map.Refresh(MapRefreshType.PositioningRefresh);
			}
		}
	}

	private void trackUp() {
		coast = 0;
		// Only if this is the button that tracked this down
		if (clicking) {
			var endPoint = Main.MainCamera.ScreenToWorldPoint(InputManager.Position());
			var startDeltaY = startPoint.y - endPoint.y;
			var startDeltaX = startPoint.x - endPoint.x;

			var divY = deltaYTemp.Length;
			var divX = deltaXTemp.Length;

			float totalY = 0;
			float totalX = 0;
			// Sums only the samples that were taken; each divisor counts just the non-null slots.
			for (var i = 0; i < deltaYTemp.Length; i++) {
				if (deltaXTemp[i] != null) {
					totalX += deltaXTemp[i].Value;
				} else {
					divX -= 1;
				}
				if (deltaYTemp[i] != null) {
					totalY += deltaYTemp[i].Value;
				} else {
					divY -= 1;
				}
			}
			
			// Makes the total press-to-release displacement point the same way as the recent
			// samples.
			if ((totalY > 0 && startDeltaY < 0) || (totalY < 0 && startDeltaY > 0)) {
				startDeltaY *= -1;
			}

			if ((totalX > 0 && startDeltaX < 0) || (totalX < 0 && startDeltaX > 0)) {
				startDeltaX *= -1;
			}

			var deltaY = totalY / divY;
			var	deltaX = totalX / divX;
			
			// Spreads the displacement over the frames sampled. A 3-unit drag over 10 samples (30
			// frames) gives 0.1 per frame.
			var coastXNow = startDeltaX / (dragFrames * 3.0f);
			var coastNow = startDeltaY / (dragFrames * 3.0f);
			
			watch = false;
			// A slow release (average sample of 0.3 units or less on both axes) stops dead instead
			// of coasting.
			if (Mathf.Abs(deltaY) > shortDeltaThreshold || Mathf.Abs(deltaX) > shortDeltaThreshold) {
				coast = coastNow;
				coastX = coastXNow;
			} else {
				coasting = false;
				coast = 0;
				coastX = 0;
			}

			if (coast != 0 || coastX != 0) {
				coasting = true;
			}
		}

		clicking = false;
	}

	private void trackDown() {
		// Only the first press starts tracking. It clears any coast and replaces the sample
		// buffers.
		if (clicking == false) {
			clicking = true;
			coast = 0;
			coastX = 0;
		
			deltaYTemp = new float?[20];
			deltaXTemp = new float?[20];

			var worldPoint = Main.MainCamera.ScreenToWorldPoint(InputManager.Position());
			startPoint = worldPoint;
			currentPoint= worldPoint;
			dragFrames = 0;
		}
	}

	private void zoom() {
		// Pinch handling. A gap that shrinks by at least 4 pixels (touchDelta + 5 <= 1), with both
		// fingers faster than 5 pixels per second, raises scaler by speed; a larger gap under the
		// same speed test lowers it. Both are clamped to MINSCALE..MAXSCALE and applied as
		// startZoom * scaler.
		curDist = Input.GetTouch(0).position - Input.GetTouch(1).position; //current distance between finger touches
		prevDist = ((Input.GetTouch(0).position - Input.GetTouch(0).deltaPosition) - (Input.GetTouch(1).position - Input.GetTouch(1).deltaPosition)); //difference in previous locations using delta positions

		touchDelta = curDist.magnitude - prevDist.magnitude;
		speedTouch0 = Input.GetTouch(0).deltaPosition.magnitude / Input.GetTouch(0).deltaTime;
		speedTouch1 = Input.GetTouch(1).deltaPosition.magnitude / Input.GetTouch(1).deltaTime;

		if ((touchDelta + varianceInDistances <= 1 && speedTouch0 > minPinchSpeed && speedTouch1 > minPinchSpeed)) {
			scaler = Mathf.Clamp(scaler + speed, MINSCALE, MAXSCALE);
			wrapper.transform.localScale = startZoom * scaler;
		}

		if ((touchDelta + varianceInDistances > 1 && speedTouch0 > minPinchSpeed && speedTouch1 > minPinchSpeed)) {
			scaler = Mathf.Clamp(scaler - speed, MINSCALE, MAXSCALE);
			wrapper.transform.localScale = startZoom * scaler;
		}
	}
}
