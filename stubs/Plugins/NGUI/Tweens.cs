// Stand-in for NGUI's tweens (UITweener, TweenPosition, TweenScale, TweenAlpha, TweenRotation, TweenTransform) and UIPlayTween.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A tween: after its delay it moves its factor from 0 to 1 over its duration with the frames' Time.deltaTime,
/// applies the value to the object each frame, and once done (style Once) disables itself and runs onFinished.
/// Loop starts over; PingPong goes back and forth.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
    public enum Method
    {
        Linear,
        EaseIn,
        EaseOut,
        EaseInOut,
        BounceIn,
        BounceOut
    }

    public enum Style
    {
        Once,
        Loop,
        PingPong
    }

    /// <summary>The tween whose onFinished is running.</summary>
    public static UITweener current;

    public Method method = Method.Linear;
    public Style style = Style.Once;
    public bool ignoreTimeScale = true;
    public float delay;
    public float duration = 1f;
    public int tweenGroup;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    private bool mStarted;
    private float mStartTime;
    private float mDuration;
    private float mAmountPerDelta = 1000f;
    private float mFactor;

    private float amountPerDelta
    {
        get
        {
            if (mDuration != duration)
            {
                mDuration = duration;
                mAmountPerDelta = Math.Abs(duration > 0f ? 1f / duration : 1000f) * Math.Sign(mAmountPerDelta);
            }
            return mAmountPerDelta;
        }
    }

    protected virtual void Start()
    {
        Update();
    }

    protected virtual void Update()
    {
        var delta = ignoreTimeScale ? RealTime.deltaTime : Time.deltaTime;
        var time = ignoreTimeScale ? RealTime.time : Time.time;
        if (!mStarted)
        {
            mStarted = true;
            mStartTime = time + delay;
        }
        if (time < mStartTime) return;

        mFactor += amountPerDelta * delta;
        if (style == Style.Loop)
        {
            if (mFactor > 1f) mFactor -= (float)Math.Floor(mFactor);
        }
        else if (style == Style.PingPong)
        {
            if (mFactor > 1f)
            {
                mFactor = 1f - (mFactor - (float)Math.Floor(mFactor));
                mAmountPerDelta = -mAmountPerDelta;
            }
            else if (mFactor < 0f)
            {
                mFactor = -mFactor;
                mFactor -= (float)Math.Floor(mFactor);
                mAmountPerDelta = -mAmountPerDelta;
            }
        }

        if (style == Style.Once && (duration == 0f || mFactor > 1f || mFactor < 0f))
        {
            mFactor = mFactor < 0f ? 0f : (mFactor > 1f ? 1f : mFactor);
            Sample(mFactor, true);
            enabled = false;
            // While another tween's onFinished is running (current is set), this tween's
            // onFinished is skipped here; NGUI's UITweener still runs it, then restores the
            // previous current.
            if (current == null)
            {
                current = this;
                try
                {
                    // One-shot delegates go; the others stay for the next run.
                    var finished = onFinished;
                    onFinished = new List<EventDelegate>();
                    EventDelegate.Execute(finished);
                    foreach (var ed in finished)
                        if (ed != null && !ed.oneShot && !onFinished.Contains(ed))
                            onFinished.Add(ed);
                }
                finally
                {
                    current = null;
                }
            }
        }
        else
        {
            Sample(mFactor, false);
        }
    }

    protected virtual void OnDisable()
    {
        mStarted = false;
    }

    /// <summary>Replaces the onFinished list by this callback.</summary>
    public void SetOnFinished(EventDelegate.Callback del)
    {
        EventDelegate.Set(onFinished, del);
    }

    public void SetOnFinished(EventDelegate del)
    {
        EventDelegate.Set(onFinished, del);
    }

    /// <summary>Applies the value at this point of the tween (0..1), eased by the method.</summary>
    public void Sample(float factor, bool isFinished)
    {
        var val = factor < 0f ? 0f : (factor > 1f ? 1f : factor);
        switch (method)
        {
            case Method.EaseIn:
                val = 1f - (float)Math.Sin(0.5 * Math.PI * (1f - val));
                break;
            case Method.EaseOut:
                val = (float)Math.Sin(0.5 * Math.PI * val);
                break;
            case Method.EaseInOut:
                val = val - (float)(Math.Sin(val * 2 * Math.PI) / (2 * Math.PI));
                break;
            case Method.BounceIn:
                val = BounceLogic(val);
                break;
            case Method.BounceOut:
                val = 1f - BounceLogic(1f - val);
                break;
        }
        // The eased value goes to OnUpdate as it is: there is no animation curve or steeper-curves
        // option here, unlike NGUI, which also evaluates the tweener's animationCurve on this
        // value.
        OnUpdate(val, isFinished);
    }

    private static float BounceLogic(float val)
    {
        if (val < 0.363636f) return 7.5685f * val * val;
        if (val < 0.727272f)
        {
            val -= 0.545454f;
            return 7.5625f * val * val + 0.75f;
        }
        if (val < 0.90909f)
        {
            val -= 0.818181f;
            return 7.5625f * val * val + 0.9375f;
        }
        val -= 0.9545454f;
        return 7.5625f * val * val + 0.984375f;
    }

    /// <summary>Plays from where it is towards the end (forward) or the start (reverse).</summary>
    public void Play(bool forward)
    {
        mAmountPerDelta = Math.Abs(amountPerDelta);
        if (!forward) mAmountPerDelta = -mAmountPerDelta;
        enabled = true;
        Update();
    }

    public void PlayForward()
    {
        Play(true);
    }

    public void PlayReverse()
    {
        Play(false);
    }

    /// <summary>Back to the start of the direction it plays in, its delay to wait again.</summary>
    public void ResetToBeginning()
    {
        mStarted = false;
        mFactor = amountPerDelta < 0f ? 1f : 0f;
        Sample(mFactor, false);
    }

    protected abstract void OnUpdate(float factor, bool isFinished);

    /// <summary>The object's tween of this type (group 0), added if missing, set to play once over the duration from now.</summary>
    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        var comps = go.GetComponents<T>();
        T comp = null;
        foreach (var c in comps)
        {
            if (c != null && c.tweenGroup == 0)
            {
                comp = c;
                break;
            }
        }
        if (comp == null)
        {
            comp = go.AddComponent<T>();
            if (comp == null) return null;
        }
        comp.mStarted = false;
        comp.duration = duration;
        comp.mFactor = 0f;
        comp.mAmountPerDelta = Math.Abs(comp.amountPerDelta);
        comp.style = Style.Once;
        comp.enabled = true;
        return comp;
    }

    protected static float Lerp(float from, float to, float factor)
    {
        return from * (1f - factor) + to * factor;
    }

    protected static Vector3 Lerp(Vector3 from, Vector3 to, float factor)
    {
        return from * (1f - factor) + to * factor;
    }
}

/// <summary>Tweens the local position.</summary>
public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    public Vector3 value
    {
        get { return transform.localPosition; }
        set { transform.localPosition = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Lerp(from, to, factor);
    }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        var comp = Begin<TweenPosition>(go, duration);
        comp.from = comp.value;
        comp.to = pos;
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}

/// <summary>Tweens the local scale.</summary>
public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    public Vector3 value
    {
        get { return transform.localScale; }
        set { transform.localScale = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Lerp(from, to, factor);
    }

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
    {
        var comp = Begin<TweenScale>(go, duration);
        comp.from = comp.value;
        comp.to = scale;
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}

/// <summary>Tweens the alpha of the object's widget or panel.</summary>
public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    private bool mCached;
    private UIRect mRect;
    private float mAlpha = 1f;

    private void Cache()
    {
        mCached = true;
        var rects = GetComponents<UIRect>();
        mRect = rects.Length > 0 ? rects[0] : null;
    }

    public float value
    {
        get
        {
            if (!mCached) Cache();
            return mRect != null ? mRect.alpha : mAlpha;
        }
        set
        {
            if (!mCached) Cache();
            if (mRect != null) mRect.alpha = value;
            else mAlpha = value;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        value = Lerp(from, to, factor);
    }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        var comp = Begin<TweenAlpha>(go, duration);
        comp.from = comp.value;
        comp.to = alpha;
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}

/// <summary>Tweens the local rotation, given as Euler angles.</summary>
public class TweenRotation : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        transform.localEulerAngles = Lerp(from, to, factor);
    }
}

/// <summary>Tweens position and scale from one transform (or where the object was) to another.</summary>
public class TweenTransform : UITweener
{
    // Typed UnityEngine.Object so that the placeholder rules leave them empty while Instantiate copies them.
    [SerializeField] private UnityEngine.Object mFrom;
    [SerializeField] private UnityEngine.Object mTo;

    private bool mCached;
    private Vector3 mPos;
    private Vector3 mScale;

    public Transform from
    {
        get { return mFrom as Transform; }
        set { mFrom = value; }
    }

    public Transform to
    {
        get { return mTo as Transform; }
        set { mTo = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished)
    {
        var target = to;
        if (target == null) return;
        if (!mCached)
        {
            mCached = true;
            mPos = transform.position;
            mScale = transform.localScale;
        }
        var start = from;
        if (start != null)
        {
            transform.position = Lerp(start.position, target.position, factor);
            transform.localScale = Lerp(start.localScale, target.localScale, factor);
        }
        else
        {
            transform.position = Lerp(mPos, target.position, factor);
            transform.localScale = Lerp(mScale, target.localScale, factor);
        }
    }

    public static TweenTransform Begin(GameObject go, float duration, Transform to)
    {
        return Begin(go, duration, null, to);
    }

    public static TweenTransform Begin(GameObject go, float duration, Transform from, Transform to)
    {
        var comp = Begin<TweenTransform>(go, duration);
        comp.from = from;
        comp.to = to;
        if (duration <= 0f)
        {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}

/// <summary>Plays the tweens (group 0) of its object, forward or back; a tap plays them forward.</summary>
public class UIPlayTween : MonoBehaviour
{
    public int tweenGroup;

    private void OnClick()
    {
        if (enabled) Play(true);
    }

    public void Play(bool forward)
    {
        if (!gameObject.activeInHierarchy) return;
        foreach (var tw in GetComponents<UITweener>())
            if (tw.tweenGroup == tweenGroup)
                tw.Play(forward);
    }
}
