/*
 * Map layout that stores twice the main camera's orthographic size (the full view height) at
 * construction; its hooks store no state.
 */
using DBEntities;
using UnityEngine;

public class LayoutMapWWW : LayoutMap { 
    private float orthoSize;

    public LayoutMapWWW() {
        orthoSize = Camera.main.orthographicSize * 2;
    }

    public override void SetFrameParameters() {
    }

    public override void ArrangeFrames() {
        float aspect = (float)Screen.width / (float)Screen.height;
    }
}
