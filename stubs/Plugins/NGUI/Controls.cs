// Stand-in for NGUI's controls (UIButtonColor, UIButton, UIToggle, UIToggledObjects, UIInput, UIProgressBar, UISlider, UIScrollBar): their values and events.
using System.Collections.Generic;
using UnityEngine;

/// <summary>A button's look for its state; only the state is kept.</summary>
public class UIButtonColor : MonoBehaviour
{
    public enum State
    {
        Normal,
        Hover,
        Pressed,
        Disabled
    }

    [SerializeField] private State mState = State.Normal;

    public virtual void SetState(State state, bool instant)
    {
        mState = state;
    }
}

/// <summary>A button: a tap (OnClick) runs onClick while the button is enabled, with UIButton.current set to it.</summary>
public class UIButton : UIButtonColor
{
    /// <summary>The button whose onClick is running.</summary>
    public static UIButton current;

    public List<EventDelegate> onClick = new List<EventDelegate>();

    [SerializeField] private bool mIsEnabled = true;

    /// <summary>Enabled component and not switched off (NGUI switches the collider; there is none here).</summary>
    public bool isEnabled
    {
        get { return enabled && mIsEnabled; }
        set
        {
            if (mIsEnabled == value) return;
            mIsEnabled = value;
            SetState(value ? State.Normal : State.Disabled, false);
        }
    }

    protected virtual void OnClick()
    {
        if (current == null && isEnabled)
        {
            current = this;
            try
            {
                EventDelegate.Execute(onClick);
            }
            finally
            {
                current = null;
            }
        }
    }
}

/// <summary>
/// A check box. Setting value runs onChange (UIToggle.current set to the toggle) once the toggle has
/// started; toggles sharing a non-zero group are radio buttons: turning one on turns the others off, and
/// one can't be turned off by a tap unless optionCanBeNone. A tap (OnClick) flips it.
/// Before Start, value only sets startsActive; Start applies it (and runs onChange), as in NGUI.
/// </summary>
public class UIToggle : MonoBehaviour
{
    private static readonly List<UIToggle> list = new List<UIToggle>();

    /// <summary>The toggle whose onChange is running.</summary>
    public static UIToggle current;

    public int group;
    public bool startsActive;
    public bool optionCanBeNone;
    public List<EventDelegate> onChange = new List<EventDelegate>();

    private bool mIsActive = true;
    private bool mStarted;

    public bool value
    {
        get { return mStarted ? mIsActive : startsActive; }
        set
        {
            if (!mStarted) startsActive = value;
            else if (group == 0 || value || optionCanBeNone) Set(value);
        }
    }

    /// <summary>The toggle of the group that is on (among enabled toggles on active objects), or null.</summary>
    public static UIToggle GetActiveToggle(int group)
    {
        foreach (var toggle in list)
            if (toggle != null && toggle.group == group && toggle.mIsActive)
                return toggle;
        return null;
    }

    private void OnEnable()
    {
        list.RemoveAll(t => t == null);
        list.Add(this);
    }

    private void OnDisable()
    {
        list.Remove(this);
    }

    private void Start()
    {
        if (mStarted) return;
        mIsActive = !startsActive;
        mStarted = true;
        Set(startsActive);
    }

    private void OnClick()
    {
        if (enabled) value = !value;
    }

    private void Set(bool state)
    {
        if (!mStarted)
        {
            mIsActive = state;
            startsActive = state;
            return;
        }
        if (mIsActive == state) return;
        if (group != 0 && state)
        {
            for (int i = 0, imax = list.Count; i < imax; )
            {
                var other = list[i];
                if (other != null && other != this && other.group == group) other.Set(false);
                if (list.Count != imax)
                {
                    imax = list.Count;
                    i = 0;
                }
                else
                {
                    ++i;
                }
            }
        }
        mIsActive = state;
        if (current == null)
        {
            current = this;
            try
            {
                EventDelegate.Execute(onChange);
            }
            finally
            {
                current = null;
            }
        }
    }
}

/// <summary>Shows the objects of its list while the object's toggle is on, hides them while it is off.</summary>
public class UIToggledObjects : MonoBehaviour
{
    public List<GameObject> activate = new List<GameObject>();

    private void Awake()
    {
        var toggle = GetComponent<UIToggle>();
        if (toggle != null) EventDelegate.Add(toggle.onChange, Toggle);
    }

    public void Toggle()
    {
        var val = UIToggle.current.value;
        if (!enabled) return;
        foreach (var go in activate)
            if (go != null)
                go.SetActive(val);
    }
}

/// <summary>
/// A text input. Setting value (cut to characterLimit when one is set) runs onChange if it changed;
/// Submit runs onSubmit, as pressing Enter does. UIInput.current is the input whose event is running.
/// </summary>
public class UIInput : MonoBehaviour
{
    public static UIInput current;

    public int characterLimit;
    public List<EventDelegate> onSubmit = new List<EventDelegate>();
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] private string mValue = string.Empty;
    [SerializeField] private string mDefaultText = string.Empty;

    public string value
    {
        get { return mValue; }
        set
        {
            value = Validate(value);
            if (mValue == value) return;
            mValue = value;
            if (current == null)
            {
                current = this;
                try
                {
                    EventDelegate.Execute(onChange);
                }
                finally
                {
                    current = null;
                }
            }
        }
    }

    /// <summary>The old name of value.</summary>
    public string text
    {
        get { return value; }
        set { this.value = value; }
    }

    /// <summary>The hint shown while the input is empty.</summary>
    public string defaultText
    {
        get { return mDefaultText; }
        set { mDefaultText = value ?? string.Empty; }
    }

    /// <summary>Runs onSubmit if the input is enabled on an active object.</summary>
    public void Submit()
    {
        if (!NGUITools.GetActive(this) || current != null) return;
        current = this;
        try
        {
            EventDelegate.Execute(onSubmit);
        }
        finally
        {
            current = null;
        }
    }

    private string Validate(string val)
    {
        if (string.IsNullOrEmpty(val)) return string.Empty;
        if (characterLimit > 0 && val.Length > characterLimit) return val.Substring(0, characterLimit);
        return val;
    }
}

/// <summary>A progress bar: its value, kept between 0 and 1.</summary>
public class UIProgressBar : MonoBehaviour
{
    [SerializeField] private float mValue = 1f;

    public float value
    {
        get { return mValue; }
        set { mValue = value < 0f ? 0f : (value > 1f ? 1f : value); }
    }
}

/// <summary>A slider: a progress bar the player drags.</summary>
public class UISlider : UIProgressBar
{
}

/// <summary>A scroll bar: a slider whose value is the scroll position.</summary>
public class UIScrollBar : UISlider
{
}
