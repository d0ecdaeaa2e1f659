/*
 * Base for UI frames built around a wrapper GameObject. World and viewport bounds are cached and
 * rebuilt together by recursively scanning MeshRenderers under the wrapper. Every position and
 * scale setter marks that cache dirty, so the next bounds query or ContainsPoint recomputes it.
 * ContainsPoint hit-tests input against the viewport bounds. Commands not handled by a subclass
 * pass up the parent chain. Init must run before any bounds or position call, because those use
 * wrapper and wrapperTransform.
 */
using UnityEngine;

public abstract class Frame : ICommandHandler, INotify {
	public string name;
	protected ICommandHandler parent;

	public GameObject wrapper;
	public Transform wrapperTransform;
	public GameObject gamePlayBG;

	public Bounds bounds;
	protected Bounds _worldBounds;
	protected Bounds _viewportBounds;
	protected Assets sm;
	/// <summary>
	/// Starts true, so the first bounds query always computes.
	/// </summary>
	protected bool isBoundsDirty = true;
	
	
	public Frame () {
		// Takes the Assets singleton once, at construction.
		sm = Assets.GetInstance();
	}
	
	/// <summary>
	/// Retrieves the world bounds of this Frame.
	/// </summary>
	/// <returns>The bounds of this Frame in its parent's local coords.</returns>
	public virtual Bounds GetWorldBounds (bool forceDirty = false) {
		// GetViewportBounds uses the same flag. Whichever runs first clears it, so both caches
		// are rebuilt together.
		if (isBoundsDirty || forceDirty) {
			isBoundsDirty = false;
			// The sentinels are replaced by the first renderer found; for child boxes with x spans
			// of 2..5 and -1..3, the result is -1..5. With no renderer at all the sentinels stay
			// in place.
			Vector3 min = new Vector3(999999,999999,999999);
			Vector3 max = new Vector3(-999999,-999999,-999999);
			
			// Uses wrapperTransform, which Init sets.
			ScanChildBounds(wrapperTransform, ref min, ref max);
			
			_worldBounds = new Bounds();
			_worldBounds.SetMinMax(min, max);
			// Both caches come from the same world box, so they stay consistent.
			_viewportBounds = Utilities.GetViewportBounds(_worldBounds);
		}
		
		return _worldBounds;
	}
	
	/// <summary>
	/// Returns the viewport bounds.  This is used for input.
	/// </summary>
	/// <returns>The viewport bounds.</returns>
	public virtual Bounds GetViewportBounds (bool forceDirty = false) {
		if (isBoundsDirty || forceDirty) {
			isBoundsDirty = false;
			Vector3 min = new Vector3(999999,999999,999999);
			Vector3 max = new Vector3(-999999,-999999,-999999);
			
			// Same scan as GetWorldBounds, reached through wrapper.transform.
			ScanChildBounds(wrapper.transform, ref min, ref max);
			
			Bounds worldBounds = new Bounds();
			worldBounds.SetMinMax(min, max);
			_worldBounds = worldBounds;
			
			_viewportBounds = Utilities.GetViewportBounds(worldBounds);
		}
		
		return _viewportBounds;
	}
	
	/// <summary>
	/// Depth-first scan that counts t itself and then each descendant; objects without a
	/// MeshRenderer add nothing but are still searched.
	/// </summary>
	private void ScanChildBounds (Transform t, ref Vector3 omin, ref Vector3 omax) {
		// Check if we have a renderer child
		if (t.GetComponent<MeshRenderer>() != null) {
	    	Bounds b = t.GetComponent<Renderer>().bounds;
			
			// Check dimensions
			if (b.min.x < omin.x) {
				omin.x = b.min.x;
			}
			
			if (b.min.y < omin.y) {
				omin.y = b.min.y;
			}
			
			if (b.min.z < omin.z) {
				omin.z = b.min.z;
			}
			
			if (b.max.x > omax.x) {
				omax.x = b.max.x;
			}
			
			if (b.max.y > omax.y) {
				omax.y = b.max.y;
			}
			
			if (b.max.z > omax.z) {
				omax.z = b.max.z;
			}
		}
		
		foreach (Transform child in t.transform) {
	    	ScanChildBounds(child, ref omin, ref omax);
	    }
	}
	
	/// <summary>
	/// Must run before the bounds, position and AddChild methods, which read wrapper and
	/// wrapperTransform.
	/// </summary>
	public virtual void Init (string name, ICommandHandler parent, GameObject wrapper) {
		this.name = name;
		this.parent = parent;
		this.wrapper = wrapper;
		this.wrapperTransform = wrapper.transform;
	}
	
	public virtual void Destroy () {
	}
	
	
	
	/// <summary>
	/// Edges count as inside and z is ignored; with a viewport box of x 0.2..0.4 and y 0.2..0.5,
	/// the point (0.4, 0.3) is inside.
	/// </summary>
	public bool ContainsPoint (Vector3 p) {
		if (isBoundsDirty) {
			GetViewportBounds();
		}
		
		return (_viewportBounds.min.x <= p.x &&
			_viewportBounds.min.y <= p.y &&
			_viewportBounds.max.x >= p.x &&
			_viewportBounds.max.y >= p.y);
	}
	
	public void AddChild (GameObject go) {
		// Check frame's wrapper game object
		if (wrapper != null) {
			// Bounds are not marked dirty here, so call SetBoundsDirty after adding renderers.
			go.transform.SetParent(wrapperTransform);
		} else {
			Say.p("Frame '" + name + "' does not have a GameObject wrapper!", SayVerbosity.Debugging);
		}
	}
	
	/// <summary>
	/// The default forwards every command to the parent; a frame with no parent drops it.
	/// </summary>
	public virtual void Handle (Command c) {
		// Propagate up
		if (parent != null) {
			parent.Handle(c);
		}
	}
	
	public virtual void Notify (EventGeneric e) {
	}
	
	public virtual void HandlePointerPosition (Vector3 p) {}
	public virtual void HandlePointerDown (Vector3 p) {}
	public virtual void HandlePointerUp (Vector3 p) {}
	
	public void SetBoundsDirty () {
		isBoundsDirty = true;
	}
	
	/// <summary>
	/// This and the following setters all mark the bounds dirty, so the next query rescans.
	/// </summary>
	public void SetPosition (Vector3 position) {
		wrapperTransform.position = position;
		isBoundsDirty = true;
	}

	public void SetLocalPosition (Vector3 position) {
		wrapperTransform.localPosition = position;
		isBoundsDirty = true;
	}
	
	public void SetLocalScale (Vector3 scale) {
		wrapperTransform.localScale = scale;
		isBoundsDirty = true;
	}
	
	public void MoveBy (Vector3 position) {
		wrapperTransform.position += position;
		isBoundsDirty = true;
	}
	
	public void MoveByLocal (Vector3 position) {
		wrapperTransform.localPosition += position;
		isBoundsDirty = true;
	}
	
	public void ScaleByLocal (Vector3 scale) {
		// Adds to the scale rather than multiplying: (1,1,1) plus (0.5,0,0) gives (1.5,1,1).
		wrapperTransform.localScale += scale;
		isBoundsDirty = true;
	}
	
	public virtual void Update () {
		
	}
}
