// Stand-in for NGUI's tweens (UITweener, TweenPosition, TweenScale, TweenAlpha), written from the
// game's calls: an enabled tween moves its value from `from` to `to` over `duration` seconds in
// Update, shaped by its curve, then (style Once) reaches the end value, disables itself and calls
// onFinished.
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Style { Once, Loop, PingPong }

    public delegate void OnFinished(UITweener tween);

    public OnFinished onFinished;
    public Style style = Style.Once;
    public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
    /// <summary>True: the tween runs on real time; false: on scaled game time.</summary>
    public bool ignoreTimeScale = true;
    public float duration = 1f;

    float factor;
    float direction = 1f;

    protected abstract void OnUpdate(float factor, bool isFinished);

    protected void Update()
    {
        float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
        factor += duration > 0f ? direction * delta / duration : direction;

        if (style == Style.Loop)
        {
            if (factor > 1f) factor -= Mathf.Floor(factor);
            else if (factor < 0f) factor += Mathf.Ceil(-factor);
        }
        else if (style == Style.PingPong)
        {
            if (factor > 1f) { factor = 2f - factor; direction = -direction; }
            else if (factor < 0f) { factor = -factor; direction = -direction; }
        }

        if (style == Style.Once && (factor >= 1f || factor <= 0f))
        {
            factor = Mathf.Clamp01(factor);
            Sample(factor, true);
            enabled = false;
            if (onFinished != null) onFinished(this);
        }
        else Sample(factor, false);
    }

    /// <summary>Applies the value at the given point (0 start, 1 end) through the curve.</summary>
    public void Sample(float factor, bool isFinished)
    {
        float f = Mathf.Clamp01(factor);
        OnUpdate(animationCurve != null ? animationCurve.Evaluate(f) : f, isFinished);
    }

    /// <summary>Runs the tween toward its end (forward) or back toward its start.</summary>
    public void Play(bool forward)
    {
        direction = forward ? 1f : -1f;
        enabled = true;
    }

    /// <summary>Goes back to the start of the current direction.</summary>
    public void Reset()
    {
        factor = direction > 0f ? 0f : 1f;
    }

    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = NGUITools.Find<T>(go);
        if (comp == null) comp = go.AddComponent<T>();
        comp.duration = duration;
        comp.direction = 1f;
        comp.factor = 0f;
        comp.enabled = true;
        return comp;
    }

    /// <summary>For the tweens' own Begin: a tween with no duration jumps to its end value.</summary>
    protected static T Jump<T>(T comp, float duration) where T : UITweener
    {
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    public Vector3 position
    {
        get { return transform.localPosition; }
        set { transform.localPosition = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished) { position = from * (1f - factor) + to * factor; }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition comp = Begin<TweenPosition>(go, duration);
        comp.from = comp.position;
        comp.to = pos;
        return Jump(comp, duration);
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    public Vector3 scale
    {
        get { return transform.localScale; }
        set { transform.localScale = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished) { scale = from * (1f - factor) + to * factor; }

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        TweenScale comp = Begin<TweenScale>(go, duration);
        comp.from = comp.scale;
        comp.to = scale;
        return Jump(comp, duration);
    }
}

/// <summary>Fades the widget on its object, else its panel; with neither it only keeps the value.</summary>
public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    float kept = 1f;

    public float alpha
    {
        get
        {
            UIWidget w = NGUITools.Find<UIWidget>(gameObject);
            if (w != null) return w.alpha;
            UIPanel p = NGUITools.Find<UIPanel>(gameObject);
            return p != null ? p.alpha : kept;
        }
        set
        {
            kept = value;
            UIWidget w = NGUITools.Find<UIWidget>(gameObject);
            if (w != null) w.alpha = value;
            UIPanel p = NGUITools.Find<UIPanel>(gameObject);
            if (w == null && p != null) p.alpha = value;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished) { alpha = Mathf.Lerp(from, to, factor); }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha comp = Begin<TweenAlpha>(go, duration);
        comp.from = comp.alpha;
        comp.to = alpha;
        return Jump(comp, duration);
    }
}
