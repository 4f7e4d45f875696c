// Stand-in for NGUI's static helpers NGUITools, NGUIMath and RealTime (the members the game calls).
using System;
using UnityEngine;

public static class NGUITools
{
    private static float mGlobalVolume = 1f;

    /// <summary>The volume NGUI's sounds play at (nothing is played here).</summary>
    public static float soundVolume
    {
        get { return mGlobalVolume; }
        set { mGlobalVolume = value; }
    }

    /// <summary>A new empty object under the parent, on the parent's layer.</summary>
    public static GameObject AddChild(GameObject parent)
    {
        var go = new GameObject("GameObject");
        if (parent != null)
        {
            go.transform.parent = parent.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    /// <summary>A copy of the prefab under the parent, on the parent's layer, at the parent's origin.</summary>
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        var go = (GameObject)UnityEngine.Object.Instantiate(prefab);
        if (go != null && parent != null)
        {
            go.name = prefab.name;
            go.transform.parent = parent.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    public static void SetActive(GameObject go, bool state)
    {
        if (go != null) go.SetActive(state);
    }

    /// <summary>The first T on the object or, going up, on one of its parents (none is added on the way).</summary>
    public static T FindInParents<T>(GameObject go) where T : Component
    {
        if (go == null) return null;
        return FindInParents<T>(go.transform);
    }

    public static T FindInParents<T>(Transform trans) where T : Component
    {
        for (var t = trans; t != null; t = t.parent)
        {
            var found = t.gameObject.GetComponents<T>();
            if (found.Length > 0) return found[0];
        }
        return null;
    }

    /// <summary>NGUI's GetActive(Behaviour): enabled and on an active object.</summary>
    internal static bool GetActive(Behaviour mb)
    {
        return mb != null && mb.enabled && mb.gameObject.activeInHierarchy;
    }
}

public static class NGUIMath
{
    /// <summary>How far a spring of this strength gets in deltaTime (NGUI's millisecond steps).</summary>
    public static float SpringLerp(float strength, float deltaTime)
    {
        if (deltaTime > 1f) deltaTime = 1f;
        var ms = (int)Math.Round(deltaTime * 1000f, MidpointRounding.ToEven);
        var step = 0.001f * strength;
        if (step > 1f) step = 1f;
        var cumulative = 0f;
        for (var i = 0; i < ms; ++i)
            cumulative += (1f - cumulative) * step;
        return cumulative;
    }

    public static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime)
    {
        return Vector3.Lerp(from, to, SpringLerp(strength, deltaTime));
    }
}

/// <summary>NGUI's time that ignores the time scale: here the engine's game time, which advances by a fixed step per frame.</summary>
public static class RealTime
{
    public static float time
    {
        get { return Time.realtimeSinceStartup; }
    }

    public static float deltaTime
    {
        get { return Time.deltaTime; }
    }
}
