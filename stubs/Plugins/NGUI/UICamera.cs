// Stand-in for NGUI's UICamera: here only its event sending (Notify), which is what a tap on an object does.
using UnityEngine;

/// <summary>
/// NGUI's UICamera turns touches into messages sent to the touched object. Nothing is touched here:
/// the host sends a tap as NGUI does, Notify(go, "OnPress", true), Notify(go, "OnPress", false), then
/// Notify(go, "OnClick", null), which reach UIButton (onClick), UIToggle (value = !value), UIEventListener
/// (onPress, onClick) and any script's own OnPress/OnClick on that object.
/// </summary>
public class UICamera : MonoBehaviour
{
    private static int mNotifying;

    /// <summary>Sends the message to every script on the object if the object is active; no receiver is fine.</summary>
    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (mNotifying > 10) return;
        if (go == null || !go.activeInHierarchy) return;
        // a switched-off button has its collider off: the touch reaches nothing on it
        // (GetComponents adds nothing to a blank placeholder object)
        foreach (var button in go.GetComponents<UIButton>())
            if (!button.isEnabled) return;
        // a collider switched off: the touch passes through
        foreach (var collider in go.GetComponents<Collider>())
            if (!collider.enabled) return;
        ++mNotifying;
        try
        {
            go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
        }
        finally
        {
            --mNotifying;
        }
    }
}
