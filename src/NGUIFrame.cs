/*
 * Computes a frame's screen area from its NGUI widgets by converting their world corners into UI
 * camera viewport space, caching the result.
 */
using UnityEngine;

public class NGUIFrame : Frame
{
    public NGUIFrame() { }

    /// <summary>
    /// Overrided for NGUI bounding box, it uses NGUIMath.CalculateAbsoluteWidgetBounds.
    /// </summary>
    public override Bounds GetViewportBounds(bool forceDirty = false)
    {
        // When neither the dirty flag nor forceDirty is set, the bounds from an earlier call are
        // returned unchanged.
        if (isBoundsDirty || forceDirty)
        {
            Bounds bounds = NGUIMath.CalculateAbsoluteWidgetBounds(wrapper.transform);
            _viewportBounds = WorldToViewportBounds(bounds);
        }
        return _viewportBounds;
    }

    public Bounds WorldToViewportBounds(Bounds bounds)
    {
        Vector3 offsetMin = Main.UICamera.WorldToViewportPoint(bounds.min);
        Vector3 offsetMax = Main.UICamera.WorldToViewportPoint(bounds.max);

        Bounds viewportBounds = new Bounds();
        viewportBounds.SetMinMax(offsetMin, offsetMax);

        return viewportBounds;
    }
}
