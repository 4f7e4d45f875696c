// Stand-in for NGUI's UIPanel, UIRoot, UIScrollView and SpringPanel: depth, alpha, clipping values and scroll positions, nothing drawn.
using UnityEngine;

/// <summary>
/// A panel: depth, alpha and its clip region (offset and base rectangle: x, y, width z, height w);
/// onClipMove is called whenever the clip offset is set (what scrolling moves).
/// </summary>
public class UIPanel : UIRect
{
    public delegate void OnClippingMoved(UIPanel panel);

    public OnClippingMoved onClipMove;

    [SerializeField] private float mAlpha = 1f;
    [SerializeField] private int mDepth;
    [SerializeField] private Vector2 mClipOffset = Vector2.zero;
    [SerializeField] private Vector4 mClipRange = new Vector4(0f, 0f, 300f, 200f);

    public override float alpha
    {
        get { return mAlpha; }
        set { mAlpha = value < 0f ? 0f : (value > 1f ? 1f : value); }
    }

    public int depth
    {
        get { return mDepth; }
        set { mDepth = value; }
    }

    public Vector2 clipOffset
    {
        get { return mClipOffset; }
        set
        {
            mClipOffset = value;
            if (onClipMove != null) onClipMove(this);
        }
    }

    public Vector4 baseClipRegion
    {
        get { return mClipRange; }
        set { mClipRange = value; }
    }

    /// <summary>The width of the clip region.</summary>
    public float width
    {
        get { return mClipRange.z; }
    }
}

/// <summary>The UI root: the virtual screen height the UI is laid out for.</summary>
public class UIRoot : MonoBehaviour
{
    [SerializeField] private int manualHeight = 720;

    /// <summary>
    /// Always manualHeight in this stub; NGUI's UIRoot works it out from its scaling style and the
    /// screen height, so it gives manualHeight only when the root's height is fixed.
    /// </summary>
    public int activeHeight
    {
        get { return manualHeight; }
    }
}

/// <summary>
/// A scrolled panel. Scrolling moves the object and shifts its panel's clip offset the other way;
/// ResetPosition goes back to where it was when it woke. No scroll bars are drawn.
/// </summary>
[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour
{
    private UIPanel mPanel;
    private bool mStartKnown;
    private Vector3 mStartPosition;
    private Vector2 mStartClipOffset;

    public UIPanel panel
    {
        get
        {
            if (mPanel == null)
            {
                mPanel = GetComponent<UIPanel>();
                if (mPanel == null) mPanel = gameObject.AddComponent<UIPanel>();
            }
            return mPanel;
        }
    }

    private void Awake()
    {
        RememberStart();
    }

    private void RememberStart()
    {
        if (mStartKnown) return;
        mStartKnown = true;
        mStartPosition = transform.localPosition;
        mStartClipOffset = panel.clipOffset;
    }

    /// <summary>Back to the start of the content (stops a running SpringPanel).</summary>
    public void ResetPosition()
    {
        RememberStart();
        var spring = GetComponent<SpringPanel>();
        if (spring != null) spring.enabled = false;
        transform.localPosition = mStartPosition;
        panel.clipOffset = mStartClipOffset;
    }

    /// <summary>Moves the content by the offset: the object, and its panel's clip offset the other way.</summary>
    public void MoveRelative(Vector3 relative)
    {
        transform.localPosition += relative;
        var offset = panel.clipOffset;
        offset.x -= relative.x;
        offset.y -= relative.y;
        panel.clipOffset = offset;
        UpdateScrollbars(false);
    }

    /// <summary>Brings the scroll bars in line with the content in NGUI; there are none here.</summary>
    public void UpdateScrollbars(bool recalculateBounds)
    {
    }

    /// <summary>Has NGUI measure the content again; nothing is measured here.</summary>
    public void InvalidateBounds()
    {
    }
}

/// <summary>Moves a scroll view's panel towards a target position over the frames, shifting its clip offset with it.</summary>
[RequireComponent(typeof(UIPanel))]
public class SpringPanel : MonoBehaviour
{
    public Vector3 target = Vector3.zero;
    public float strength = 10f;

    private UIPanel mPanel;
    private UIScrollView mDrag;

    /// <summary>Starts (or retargets) the spring on the object.</summary>
    public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
    {
        var sp = go.GetComponent<SpringPanel>();
        if (sp == null) sp = go.AddComponent<SpringPanel>();
        sp.target = pos;
        sp.strength = strength;
        sp.enabled = true;
        return sp;
    }

    private void Start()
    {
        mPanel = GetComponent<UIPanel>();
        mDrag = GetComponent<UIScrollView>();
    }

    private void Update()
    {
        if (mPanel == null) Start();
        var before = transform.localPosition;
        var after = NGUIMath.SpringLerp(before, target, strength, RealTime.deltaTime);
        if ((after - target).sqrMagnitude < 0.01f)
        {
            after = target;
            enabled = false;
        }
        transform.localPosition = after;
        var offset = after - before;
        if (mPanel != null)
        {
            var cr = mPanel.clipOffset;
            cr.x -= offset.x;
            cr.y -= offset.y;
            mPanel.clipOffset = cr;
        }
        if (mDrag != null) mDrag.UpdateScrollbars(false);
    }
}
