// Stand-in for NGUI (widgets, panels, camera and small helpers), written from the game's calls:
// widgets keep their state (text, colour, alpha, clip range, anchor offset); nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

/// <summary>A drawn element. Its local rect is the unit square centred on its transform, so its size is the transform's scale.</summary>
public abstract class UIWidget : MonoBehaviour
{
    public Color color = Color.white;

    public float alpha
    {
        get { return color.a; }
        set { Color c = color; c.a = value; color = c; }
    }
}

public class UISprite : UIWidget
{
    public enum Type { Simple, Sliced, Tiled, Filled }

    public virtual Type type { get { return Type.Simple; } }
}

public class UISlicedSprite : UISprite
{
    public override Type type { get { return Type.Sliced; } }
}

public class UILabel : UIWidget
{
    public string text { get; set; }
}

public class UIPanel : MonoBehaviour
{
    public float alpha = 1f;
    /// <summary>Clip area: x, y centre and z, w size.</summary>
    public Vector4 clipRange;
}

/// <summary>Scrolls its panel's content: moving the content one way shifts the clip area the other.</summary>
public class UIDraggablePanel : MonoBehaviour
{
    public void MoveRelative(Vector3 relative)
    {
        transform.localPosition += relative;
        UIPanel panel = NGUITools.Find<UIPanel>(gameObject);
        if (panel != null)
        {
            Vector4 cr = panel.clipRange;
            cr.x -= relative.x;
            cr.y -= relative.y;
            panel.clipRange = cr;
        }
    }
}

public class UIAnchor : MonoBehaviour
{
    public Vector2 relativeOffset = Vector2.zero;
}

public class UIAtlas : MonoBehaviour { }

public class UIGrid : MonoBehaviour { }

public class UIButton : MonoBehaviour { }

public class UIButtonScale : MonoBehaviour { }

public class UIOrthoCamera : MonoBehaviour { }

/// <summary>Marks a camera that sends UI events; the first enabled one is the current camera.</summary>
public class UICamera : MonoBehaviour
{
    static readonly List<UICamera> cameras = new List<UICamera>();

    /// <summary>What the last pointer ray hit; no rays are cast here, so it stays empty.</summary>
    public static RaycastHit lastHit;

    public static Camera currentCamera
    {
        get
        {
            foreach (UICamera c in cameras)
                if (c != null && c.isActiveAndEnabled) return NGUITools.Find<Camera>(c.gameObject);
            return null;
        }
    }

    void OnEnable() { cameras.Add(this); }
    void OnDisable() { cameras.Remove(this); }
}

/// <summary>Calls the delegates the game sets when the engine sends the object's messages.</summary>
public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);

    public VoidDelegate onClick;

    void OnClick() { if (onClick != null) onClick(gameObject); }

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = NGUITools.Find<UIEventListener>(go);
        if (listener == null) listener = go.AddComponent<UIEventListener>();
        return listener;
    }
}

public static class NGUITools
{
    public static void SetActive(GameObject go, bool state) { go.SetActive(state); }

    public static T FindInParents<T>(GameObject go) where T : Component
    {
        for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
        {
            T comp = Find<T>(t.gameObject);
            if (comp != null) return comp;
        }
        return null;
    }

    /// <summary>The component of type T already on the object, or null (never adds one).</summary>
    internal static T Find<T>(GameObject go) where T : Component
    {
        T[] all = go.GetComponents<T>();
        return all.Length > 0 ? all[0] : null;
    }
}

public static class NGUIMath
{
    /// <summary>World-space bounds of the active widgets under t (t's position with no size when there are none).</summary>
    public static Bounds CalculateAbsoluteWidgetBounds(Transform t)
    {
        return Calculate(t, null);
    }

    /// <summary>The same bounds in t's local space.</summary>
    public static Bounds CalculateRelativeWidgetBounds(Transform t)
    {
        return Calculate(t, t);
    }

    static Bounds Calculate(Transform t, Transform space)
    {
        bool any = false;
        Bounds b = new Bounds(space != null ? Vector3.zero : t.position, Vector3.zero);
        foreach (UIWidget w in t.GetComponentsInChildren<UIWidget>())
        {
            if (!w.enabled) continue;
            for (int i = 0; i < 4; i++)
            {
                Vector3 p = w.transform.TransformPoint(new Vector3(i < 2 ? -0.5f : 0.5f, i % 2 == 0 ? -0.5f : 0.5f, 0f));
                if (space != null) p = space.InverseTransformPoint(p);
                if (!any) { b = new Bounds(p, Vector3.zero); any = true; }
                else b.Encapsulate(p);
            }
        }
        return b;
    }
}
