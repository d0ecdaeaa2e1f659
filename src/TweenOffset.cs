using UnityEngine;

/// <summary>
/// Tween the object's Anchors' offsets, if anchors are present.
/// </summary>
[AddComponentMenu("NGUI/Tween/Offset")]
public class TweenOffset : UITweener
{
    public Vector2 from;
    public Vector2 to;

    Transform mTrans;
    UIAnchor mAnchor;

    /// <summary>
    /// Tween's current value.
    /// </summary>
    public Vector2 offset
    {
        get
        {
            // Without a UIAnchor the offset reads as zero and writes are ignored.
            if (mAnchor != null) return mAnchor.relativeOffset;
            return Vector2.zero;
        }
        set
        {
            if (mAnchor != null)
            {
                mAnchor.relativeOffset = value;
            }
        }
    }

    void Awake()
    {
        mAnchor = GetComponent<UIAnchor>();
    }

    /// <summary>
    /// Tween the value.
    /// </summary>

    protected override void OnUpdate(float factor, bool isFinished) { offset = from * (1f - factor) + to * factor; }

    /// <summary>
    /// Start the tweening operation.
    /// </summary>

    static public TweenOffset Begin(GameObject go, float duration, Vector2 offset)
    {
        TweenOffset comp = UITweener.Begin<TweenOffset>(go, duration);
        // Starts from the current offset so the tween continues from where the anchor already is.
        comp.from = comp.offset;
        comp.to = offset;

        // A zero or negative duration jumps straight to the end value and disables the tween.
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}
