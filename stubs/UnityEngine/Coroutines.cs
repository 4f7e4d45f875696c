// Part of the engine stand-in (a stand-in for Unity's UnityEngine assembly).
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>A running coroutine; yielding it waits until it ends.</summary>
    public sealed class Coroutine
    {
        internal readonly MonoBehaviour Owner;
        internal readonly Stack<IEnumerator> Routines = new Stack<IEnumerator>();
        internal readonly List<Coroutine> Waiters = new List<Coroutine>();
        internal object Waiting;
        internal int WaitFrame;
        internal double WaitUntil;
        internal bool Done;
        internal bool Running;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Owner = owner;
            Routines.Push(routine);
        }
    }

    /// <summary>Yielded from a coroutine: resumes after the given seconds of game time (at least one frame).</summary>
    public sealed class WaitForSeconds
    {
        internal readonly float Seconds;

        public WaitForSeconds(float seconds)
        {
            Seconds = seconds;
        }
    }

    /// <summary>An asynchronous operation; the stand-in's are done when made. Yielding one waits until it is done.</summary>
    public class AsyncOperation
    {
        /// <summary>
        /// Unity's AsyncOperation offers this as the public isDone, which stays false until the
        /// load ends, along with a progress value. Here it is internal, so game code cannot read
        /// it, and there is no progress.
        /// </summary>
        internal virtual bool IsDone
        {
            get { return true; }
        }
    }

    public sealed class ResourceRequest : AsyncOperation
    {
        private readonly Object _asset;

        internal ResourceRequest(Object asset)
        {
            _asset = asset;
        }

        public Object asset
        {
            get { return _asset; }
        }
    }

    public sealed class AssetBundleRequest : AsyncOperation
    {
        private readonly Object _asset;

        internal AssetBundleRequest(Object asset)
        {
            _asset = asset;
        }

        public Object asset
        {
            get { return _asset; }
        }
    }

    public static partial class Engine
    {
        private static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        private static readonly List<WWW> Requests = new List<WWW>();

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                Debug.LogError("StartCoroutine: the routine is null.");
                return null;
            }
            if (!Object.IsAlive(owner) || ReferenceEquals(owner.GameObjectRef, null) || !owner.GameObjectRef.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" +
                               (ReferenceEquals(owner, null) ? "" : owner.name) + "' is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine);
            Coroutines.Add(co);
            Step(co);
            return co;
        }

        /// <summary>Runs a coroutine until it yields something to wait for, or ends.</summary>
        private static void Step(Coroutine co)
        {
            if (co.Done || co.Running) return;
            co.Running = true;
            try
            {
                while (true)
                {
                    if (co.Done) return;
                    var top = co.Routines.Peek();
                    bool moved;
                    try
                    {
                        moved = top.MoveNext();
                    }
                    catch (Exception e)
                    {
                        LogException(e);
                        Finish(co);
                        return;
                    }
                    if (co.Done) return; // stopped while running (its object was deactivated or destroyed)
                    if (!moved)
                    {
                        co.Routines.Pop();
                        if (co.Routines.Count == 0)
                        {
                            Finish(co);
                            return;
                        }
                        continue;
                    }
                    var yielded = top.Current;
                    var nested = yielded as IEnumerator;
                    if (nested != null)
                    {
                        co.Routines.Push(nested);
                        continue;
                    }
                    if (IsDoneAlready(yielded)) continue;
                    co.Waiting = yielded;
                    co.WaitFrame = _frame + 1;
                    var seconds = yielded as WaitForSeconds;
                    if (seconds != null) co.WaitUntil = GameTime + seconds.Seconds;
                    var other = yielded as Coroutine;
                    if (other != null) other.Waiters.Add(co);
                    return;
                }
            }
            finally
            {
                co.Running = false;
            }
        }

        private static bool IsDoneAlready(object yielded)
        {
            var c = yielded as Coroutine;
            if (c != null) return c.Done;
            var w = yielded as WWW;
            if (w != null) return w.isDone;
            var op = yielded as AsyncOperation;
            if (op != null) return op.IsDone;
            return false;
        }

        private static bool IsReady(Coroutine co)
        {
            var y = co.Waiting;
            if (y is WaitForSeconds) return _frame >= co.WaitFrame && GameTime + 1e-6 >= co.WaitUntil;
            var c = y as Coroutine;
            if (c != null) return c.Done;
            var w = y as WWW;
            if (w != null) return w.isDone;
            var op = y as AsyncOperation;
            if (op != null) return op.IsDone;
            return _frame >= co.WaitFrame;
        }

        /// <summary>Ends a coroutine and resumes at once those that yielded it.</summary>
        private static void Finish(Coroutine co)
        {
            co.Done = true;
            var waiters = co.Waiters.ToArray();
            co.Waiters.Clear();
            foreach (var w in waiters)
                if (!w.Done && ReferenceEquals(w.Waiting, co) && CanRun(w))
                    Step(w);
        }

        private static bool CanRun(Coroutine co)
        {
            return Object.IsAlive(co.Owner) && !ReferenceEquals(co.Owner.GameObjectRef, null) && co.Owner.GameObjectRef.activeInHierarchy;
        }

        private static void RunCoroutines()
        {
            foreach (var co in Coroutines.ToArray())
            {
                if (co.Done || co.Running) continue;
                if (!CanRun(co))
                {
                    co.Done = true;
                    continue;
                }
                if (IsReady(co))
                    Step(co);
            }
            Coroutines.RemoveAll(c => c.Done);
        }

        /// <summary>Stops a behaviour's coroutines (its object went inactive or was destroyed), as Unity does.</summary>
        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (var co in Coroutines)
                if (ReferenceEquals(co.Owner, owner))
                    co.Done = true;
        }

        // ---- WWW requests: finished at the start of the frame after they were made -------------

        internal static void RegisterRequest(WWW www)
        {
            lock (Requests) Requests.Add(www);
        }

        internal static void ForgetRequest(WWW www)
        {
            lock (Requests) Requests.Remove(www);
        }

        private static void CompleteRequests()
        {
            WWW[] pending;
            lock (Requests)
            {
                pending = Requests.ToArray();
                Requests.Clear();
            }
            foreach (var w in pending)
                w.Complete();
        }
    }
}
