// Stand-in for NGUI's UIEventListener: per-object delegates for the events a tap sends (OnClick, OnPress).
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);

    public VoidDelegate onClick;
    public BoolDelegate onPress;

    /// <summary>The object's listener, added if it has none.</summary>
    public static UIEventListener Get(GameObject go)
    {
        var listener = go.GetComponent<UIEventListener>();
        if (listener == null) listener = go.AddComponent<UIEventListener>();
        return listener;
    }

    private void OnClick()
    {
        if (onClick != null) onClick(gameObject);
    }

    private void OnPress(bool isPressed)
    {
        if (onPress != null) onPress(gameObject, isPressed);
    }
}
