/*
 * Base map layout holding a map frame and centre, with overridable arrange hooks.
 */
using DBEntities;
using UnityEngine;

public class LayoutMap : Layout {
    public FrameMap map;
    public Vector2 mapCenter;

    public virtual void SetFrameParameters() {
    }

    public virtual void ArrangeFrames() {
    }
}
