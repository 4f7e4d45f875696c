// Stand-in for NGUI's EventDelegate: a callback kept in the event lists of buttons, toggles, inputs and tweens.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// A callback. One made from a method of a MonoBehaviour also keeps that target and the method's name
/// (serialized, as NGUI does), so a copy made by Instantiate calls the same method on the copied target.
/// </summary>
[Serializable]
public class EventDelegate
{
    public delegate void Callback();

    [SerializeField] private MonoBehaviour mTarget;
    [SerializeField] private string mMethodName;
    [NonSerialized] private Callback mCachedCallback;
    [NonSerialized] private MonoBehaviour mCachedTarget;

    /// <summary>Removed from its list after it has run once.</summary>
    public bool oneShot;

    public EventDelegate()
    {
    }

    public EventDelegate(Callback call)
    {
        mCachedCallback = call;
        mTarget = null;
        mMethodName = null;
        if (call == null) return;
        var target = call.Target as MonoBehaviour;
        if (!ReferenceEquals(target, null) && !call.Method.IsStatic && call.Method.GetParameters().Length == 0)
        {
            mTarget = target;
            mMethodName = call.Method.Name;
            mCachedTarget = target;
        }
    }

    /// <summary>Something to call: a live callback, or a target with a method of that name.</summary>
    public bool isValid
    {
        get { return GetCallback() != null; }
    }

    private Callback GetCallback()
    {
        if (!string.IsNullOrEmpty(mMethodName))
        {
            if (mTarget == null) return null;
            if (mCachedCallback == null || !ReferenceEquals(mCachedTarget, mTarget))
            {
                mCachedCallback = null;
                mCachedTarget = mTarget;
                for (var t = mTarget.GetType(); t != null && mCachedCallback == null; t = t.BaseType)
                {
                    var m = t.GetMethod(mMethodName,
                        BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                        null, Type.EmptyTypes, null);
                    if (m != null && m.ReturnType == typeof(void))
                        mCachedCallback = (Callback)Delegate.CreateDelegate(typeof(Callback), mTarget, m);
                }
            }
        }
        return mCachedCallback;
    }

    /// <summary>Calls the callback; false when there is nothing to call.</summary>
    public bool Execute()
    {
        var call = GetCallback();
        if (call == null) return false;
        call();
        return true;
    }

    /// <summary>Runs every delegate of the list in order, dropping one-shot ones after they ran; an exception is logged and the rest still run.</summary>
    public static void Execute(List<EventDelegate> list)
    {
        if (list == null) return;
        for (var i = 0; i < list.Count; )
        {
            var del = list[i];
            if (del != null)
            {
                try
                {
                    del.Execute();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
                if (i >= list.Count) break;
                if (!ReferenceEquals(list[i], del)) continue;
                if (del.oneShot)
                {
                    list.RemoveAt(i);
                    continue;
                }
            }
            ++i;
        }
    }

    /// <summary>True if one delegate of the list has something to call.</summary>
    public static bool IsValid(List<EventDelegate> list)
    {
        if (list == null) return false;
        foreach (var del in list)
            if (del != null && del.isValid)
                return true;
        return false;
    }

    /// <summary>Makes the callback the list's only delegate.</summary>
    public static EventDelegate Set(List<EventDelegate> list, Callback callback)
    {
        if (list == null) return null;
        var del = new EventDelegate(callback);
        list.Clear();
        list.Add(del);
        return del;
    }

    public static void Set(List<EventDelegate> list, EventDelegate del)
    {
        if (list == null) return;
        list.Clear();
        list.Add(del);
    }

    /// <summary>Adds the callback unless the list already holds it; returns the delegate holding it.</summary>
    public static EventDelegate Add(List<EventDelegate> list, Callback callback)
    {
        return Add(list, callback, false);
    }

    public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot)
    {
        if (list == null) return null;
        foreach (var existing in list)
            if (existing != null && existing.Holds(callback))
                return existing;
        var del = new EventDelegate(callback) { oneShot = oneShot };
        list.Add(del);
        return del;
    }

    /// <summary>Adds the delegate unless the list already holds an equal one.</summary>
    public static void Add(List<EventDelegate> list, EventDelegate ev)
    {
        if (list == null || ev == null) return;
        foreach (var existing in list)
            if (existing != null && existing.Equals(ev))
                return;
        list.Add(ev);
    }

    /// <summary>Removes the delegate holding the callback; false if there was none.</summary>
    public static bool Remove(List<EventDelegate> list, Callback callback)
    {
        if (list == null) return false;
        for (var i = 0; i < list.Count; ++i)
        {
            if (list[i] != null && list[i].Holds(callback))
            {
                list.RemoveAt(i);
                return true;
            }
        }
        return false;
    }

    public static bool Remove(List<EventDelegate> list, EventDelegate ev)
    {
        if (list == null) return false;
        for (var i = 0; i < list.Count; ++i)
        {
            if (list[i] != null && list[i].Equals(ev))
            {
                list.RemoveAt(i);
                return true;
            }
        }
        return false;
    }

    private bool Holds(Callback callback)
    {
        return callback != null && Equals(GetCallback(), callback);
    }

    public override bool Equals(object obj)
    {
        if (obj == null) return !isValid;
        var cb = obj as Callback;
        if (cb != null) return Holds(cb);
        var other = obj as EventDelegate;
        if (other == null) return false;
        if (ReferenceEquals(other, this)) return true;
        if (!string.IsNullOrEmpty(mMethodName))
            return ReferenceEquals(mTarget, other.mTarget) && mMethodName == other.mMethodName;
        return mCachedCallback != null && Equals(mCachedCallback, other.mCachedCallback);
    }

    public override int GetHashCode()
    {
        return 0;
    }

    public override string ToString()
    {
        if (!string.IsNullOrEmpty(mMethodName))
            return (mTarget == null ? "[delegate]" : mTarget.GetType().ToString()) + "/" + mMethodName;
        return mCachedCallback != null ? "[delegate]" : string.Empty;
    }
}
