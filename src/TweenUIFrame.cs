/*
 * A window frame that slides its child TweenOffset components in on activation and out on
 * deactivation or close. It acts only after every started tween has finished. Tween records each
 * started tween, TweenFinished removes them one by one, and OnTweenComplete then destroys the
 * frame after a close or shows or hides the wrapper. With no tweens, completion runs at once.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Derived UIFrame class with transition functionality 
/// </summary>
public class TweenUIFrame : UIFrame, IUI
{
    /// <summary>
    /// Focusing slides from (0,1) to the center, unfocusing slides back to (0,1), and closing
    /// slides to (0,-1).
    /// </summary>
    private static Vector2 tweenLeft = new Vector3(0, 1);
    private static Vector2 tweenCenter = new Vector3(0, 0);
    private static Vector2 tweenRight = new Vector3(0, -1);

    private List<TweenOffset> tweens;
    private bool focused;
    private bool closed;
    private bool isTweening = false;
    private List<UITweener> tweening = new List<UITweener>(); 

    public TweenUIFrame()
    {
        UIFrameType = Type.WINDOW;
    }

    public override void Init(string name, ICommandHandler parent, GameObject wrapper)
    {
        base.Init(name, parent, wrapper);

        // Back-button closing stays blocked until the first transition completes.
        isClosable = false;

        // transitions
        tweens = new List<TweenOffset>(wrapper.GetComponentsInChildren<TweenOffset>());

        foreach(TweenOffset to in tweens)
        {
            to.ignoreTimeScale = false; // we'll pause time during this, so do not ignore it
            to.onFinished += TweenFinished;

            // The curve reaches full value halfway through, so with 0.2 seconds each slide arrives
            // after about 0.1 seconds and then holds.
            to.animationCurve = new AnimationCurve(new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 1));
            to.duration = 0.2f;
        }
    }

    public bool Focused
    {
        get { return focused; }
        set {
            focused = value;
            
            // The wrapper must be active for the slide-in to show; when unfocusing it stays
            // visible until OnTweenComplete hides it.
            if(focused)
            {
                wrapper.SetActive(true);
                Tween(tweenLeft, tweenCenter);
            }
            else
            {
                Tween(tweenCenter, tweenLeft);
            }
        }
    }

    public override void Activate()
    {
        // back button
        UIManager.GetInstance().onBackPressed += DeviceBack;
        Focused = true;
    }

    public override void Deactivate()
    {
        // release back button
        UIManager.GetInstance().onBackPressed -= DeviceBack;
        Focused = false;
    }

    protected virtual void Tween(Vector3 from, Vector3 to)
    {
        if (tweens != null && tweens.Count > 0)
        {
            foreach (TweenOffset to2 in tweens)
            {
                to2.from = from;
                to2.to = to;
                to2.Play(true);
                to2.Reset();
                // Each tween is added only once, so restarting during a slide does not count it
                // twice.
                if (!tweening.Contains(to2))
                    tweening.Add(to2);
            }

            isTweening = true;
        }
        else
        {
            OnTweenComplete();
        }
    }

    private void TweenFinished(UITweener tween)
    {
        // all finished?
        tweening.Remove(tween);

        if(tweening.Count == 0)
        {
            isTweening = false;
            OnTweenComplete();
        }
    }

    protected virtual void OnTweenComplete()
    {
        if (closed)
        {
            close();
        }
        else
        {
            wrapper.SetActive(focused);
            isClosable = true;

            if (focused)
            {
                OnFocused();
            }
        }
    }

    public virtual void OnFocused()
    { }

    public void TweenToClose()
    {
        // Setting closed first makes OnTweenComplete destroy the frame instead of toggling
        // visibility.
        closed = true;
        Tween(tweenCenter, tweenRight);
    }

    public void close()
    {
        closed = true;

        // Handlers are detached so that tweens finishing later do not call back into a destroyed
        // frame.
        foreach (TweenOffset to in tweens)
        {
            to.onFinished -= TweenFinished;
        }

        Destroy();
    }

    public virtual void refresh()
    { }
}
