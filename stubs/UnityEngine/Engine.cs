// Part of the engine stand-in (a stand-in for Unity's UnityEngine assembly).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    /// <summary>
    /// The stand-in's own API for the host program (the Unity player's part): where the player's data
    /// folder is, the frame loop (RunFrame), and Reset between runs in one process.
    /// Lifecycle methods are called by name through reflection, as Unity calls them.
    /// </summary>
    public static partial class Engine
    {
        /// <summary>Game time added by each frame, in seconds. Every Time value advances by it, so runs repeat.</summary>
        public const float FrameStep = 1f / 30f;

        private static string _dataPath = Path.Combine(Path.GetTempPath(), "UnityEngineStandIn");
        private static int _frame;
        private static bool _inFrame;
        private static readonly List<GameObject> SceneObjects = new List<GameObject>();
        private static readonly List<Object> Assets = new List<Object>();
        private static readonly List<Object> PendingDestroy = new List<Object>();
        private static readonly List<PendingInvoke> Invokes = new List<PendingInvoke>();
        private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> MethodCache =
            new Dictionary<Type, Dictionary<string, MethodInfo>>();

        /// <summary>
        /// The player's data folder. Application's paths, PlayerPrefs, the device id and the
        /// placeholder prefabs (DataPath/Resources/NAME.prefab) all live under it.
        /// </summary>
        public static string DataPath
        {
            get { return _dataPath; }
            set
            {
                PlayerPrefs.Unload();
                SystemInfo.Forget();
                Placeholders.ClearCache();
                _dataPath = value;
            }
        }

        /// <summary>Frames run since the start or the last Reset.</summary>
        public static int FrameCount
        {
            get { return _frame; }
        }

        /// <summary>Receives every log line (Debug.Log*, exceptions thrown by scripts). When null, lines go to standard error.</summary>
        public static Action<LogType, string> LogHandler { get; set; }

        internal static double GameTime
        {
            // Game time here is only the frame count times FrameStep, so it never follows the real
            // clock. In Unity, Time.time advances by each frame's measured deltaTime unless a
            // capture frame rate is set. For example, 45 frames give 45 × 1/30 = 1.5 seconds here,
            // however long they really took.
            get { return _frame * (double)FrameStep; }
        }

        /// <summary>Real time since the start (or the last Reset), whatever the frames: Time.realtimeSinceStartup.</summary>
        private static readonly System.Diagnostics.Stopwatch RealClock = System.Diagnostics.Stopwatch.StartNew();

        private static double _idled;

        internal static double RealTime
        {
            get { return RealClock.Elapsed.TotalSeconds + _idled; }
        }

        /// <summary>For tests only: as if the player had waited so many seconds without a frame (the real clock skips ahead).</summary>
        public static void Idle(double seconds)
        {
            _idled += seconds;
        }

        /// <summary>
        /// Runs one frame: advances Time by FrameStep, finishes the WWW requests started before it,
        /// delivers the messages device plugins sent (UnitySendMessage), calls Start (before a behaviour's
        /// first Update) and Update on active enabled behaviours, fires due Invoke/InvokeRepeating calls,
        /// resumes coroutines whose yield is over, then destroys what Destroy named.
        /// </summary>
        public static void RunFrame()
        {
            if (_inFrame) throw new InvalidOperationException("RunFrame called from inside a frame.");
            _inFrame = true;
            try
            {
                _frame++;
                CompleteRequests();
                DeliverJavaMessages();

                foreach (var mb in BehavioursSnapshot())
                {
                    if (mb.IsDestroyed || !mb.EnabledState || mb.Started) continue;
                    mb.Started = true;
                    var routine = Call(mb, "Start") as IEnumerator;
                    if (routine != null)
                        StartCoroutine(mb, routine);
                }

                foreach (var mb in BehavioursSnapshot())
                {
                    if (mb.IsDestroyed || !mb.EnabledState || !mb.Started) continue;
                    Call(mb, "Update");
                }

                RunInvokes();
                RunCoroutines();
                ProcessDestroys();
            }
            finally
            {
                _inFrame = false;
            }
        }

        /// <summary>
        /// Forgets everything, as if the player had quit: every object is destroyed without callbacks,
        /// coroutines, invokes and requests are dropped, Time goes back to 0, PlayerPrefs are saved and
        /// re-read from the data folder on next use.
        /// </summary>
        public static void Reset()
        {
            // Scripts get no OnDisable or OnDestroy here. A Unity player that quits does send
            // OnDisable and OnDestroy to the scripts still in its scene.
            foreach (var go in SceneObjects.ToArray())
                MarkDestroyed(go);
            foreach (var o in Assets.ToArray())
            {
                var go = o as GameObject;
                if (!ReferenceEquals(go, null)) MarkDestroyed(go);
                else o.IsDestroyed = true;
            }
            SceneObjects.Clear();
            Assets.Clear();
            PendingDestroy.Clear();
            Invokes.Clear();
            foreach (var co in Coroutines) co.Done = true;
            Coroutines.Clear();
            lock (Requests) Requests.Clear();
            ForgetJavaMessages();
            DelayedDestroys.Clear();
            _quitRequested = false;
            Random.Reseed();
            _frame = 0;
            RealClock.Restart();
            _idled = 0;
            Placeholders.ClearCache();
            PlayerPrefs.Unload();
            SystemInfo.Forget();
        }

        /// <summary>The scene's root objects (active or not), in creation order.</summary>
        public static GameObject[] GetRootObjects()
        {
            var roots = new List<GameObject>();
            foreach (var go in SceneObjects)
                if (!go.IsDestroyed && ReferenceEquals(go.TransformRef.ParentRef, null))
                    roots.Add(go);
            return roots.ToArray();
        }

        // ---- objects -------------------------------------------------------------------------

        internal static void Register(GameObject go)
        {
            if (go.InScene) SceneObjects.Add(go);
            else Assets.Add(go);
        }

        internal static void RegisterAsset(Object asset)
        {
            Assets.Add(asset);
        }

        internal static GameObject[] SceneObjectsSnapshot()
        {
            return SceneObjects.ToArray();
        }

        internal static void MoveToScene(GameObject root, bool inScene)
        {
            foreach (var go in Subtree(root))
            {
                if (go.InScene == inScene) continue;
                go.InScene = inScene;
                if (inScene) { Assets.Remove(go); SceneObjects.Add(go); }
                else { SceneObjects.Remove(go); Assets.Add(go); }
            }
        }

        internal static List<GameObject> Subtree(GameObject root)
        {
            var list = new List<GameObject>();
            AddSubtree(root, list);
            return list;
        }

        private static void AddSubtree(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (var child in go.TransformRef.Children.ToArray())
                AddSubtree(child.GameObjectRef, into);
        }

        private static List<MonoBehaviour> BehavioursSnapshot()
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in SceneObjects.ToArray())
            {
                if (go.IsDestroyed) continue;
                foreach (var c in go.Components.ToArray())
                {
                    var mb = c as MonoBehaviour;
                    if (!ReferenceEquals(mb, null)) list.Add(mb);
                }
            }
            return list;
        }

        internal static Component AddComponent(GameObject go, Type type, bool fillFields)
        {
            if (!Object.IsAlive(go))
            {
                Debug.LogError("AddComponent on a destroyed GameObject.");
                return null;
            }
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type == typeof(Transform) || type.ContainsGenericParameters)
            {
                Debug.LogError("AddComponent: " + type.FullName + " cannot be added as a component.");
                return null;
            }
            AddRequiredComponents(go, type, fillFields);
            Component c;
            try
            {
                c = (Component)Activator.CreateInstance(type, true);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException ?? e);
                return null;
            }
            catch (Exception e)
            {
                LogException(e);
                return null;
            }
            c.GameObjectRef = go;
            go.Components.Add(c);
            if (fillFields)
                Placeholders.FillFields(c);
            var mb = c as MonoBehaviour;
            if (!ReferenceEquals(mb, null))
                Refresh(mb);
            return c;
        }

        /// <summary>[RequireComponent]: the required types the object lacks are added first, as Unity does.</summary>
        private static void AddRequiredComponents(GameObject go, Type type, bool fillFields)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                var required = req.m_Type0;
                if (required == null || required == typeof(Transform)) continue;
                var present = false;
                foreach (var existing in go.Components)
                    if (!existing.IsDestroyed && required.IsInstanceOfType(existing))
                        present = true;
                if (!present)
                    AddComponent(go, required, fillFields);
            }
        }

        /// <summary>Brings a behaviour's Awake/OnEnable/OnDisable state in line with its object's activity and its enabled flag.</summary>
        internal static void Refresh(MonoBehaviour mb)
        {
            if (mb.IsDestroyed || ReferenceEquals(mb.GameObjectRef, null)) return;
            var go = mb.GameObjectRef;
            var active = go.activeInHierarchy;
            if (active && !mb.Awoken)
            {
                mb.Awoken = true;
                Call(mb, "Awake");
                if (mb.IsDestroyed) return;
                active = go.activeInHierarchy;
            }
            var shouldBeEnabled = active && mb.enabled && mb.Awoken;
            if (shouldBeEnabled && !mb.EnabledState)
            {
                mb.EnabledState = true;
                Call(mb, "OnEnable");
            }
            else if (!shouldBeEnabled && mb.EnabledState)
            {
                mb.EnabledState = false;
                Call(mb, "OnDisable");
            }
            if (!go.activeInHierarchy)
                StopCoroutines(mb);
        }

        internal static void RefreshHierarchy(GameObject root)
        {
            foreach (var go in Subtree(root))
            {
                foreach (var c in go.Components.ToArray())
                {
                    var mb = c as MonoBehaviour;
                    if (!ReferenceEquals(mb, null)) Refresh(mb);
                }
            }
        }

        // ---- destroy -------------------------------------------------------------------------

        private sealed class DelayedDestroy
        {
            public Object Target;
            public double Due;
        }

        private static readonly List<DelayedDestroy> DelayedDestroys = new List<DelayedDestroy>();
        private static bool _quitRequested;

        /// <summary>True once the game has called Application.Quit (until Reset).</summary>
        public static bool QuitRequested
        {
            get { return _quitRequested; }
        }

        internal static void RequestQuit()
        {
            _quitRequested = true;
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (delay <= 0f)
            {
                ScheduleDestroy(obj);
                return;
            }
            if (!Object.IsAlive(obj)) return;
            DelayedDestroys.Add(new DelayedDestroy { Target = obj, Due = GameTime + delay });
        }

        internal static void DestroyImmediate(Object obj)
        {
            if (!Object.IsAlive(obj)) return;
            PendingDestroy.RemoveAll(o => ReferenceEquals(o, obj));
            DestroyNow(obj);
        }

        internal static void ScheduleDestroy(Object obj)
        {
            if (!Object.IsAlive(obj)) return;
            foreach (var o in PendingDestroy)
                if (ReferenceEquals(o, obj)) return;
            PendingDestroy.Add(obj);
        }

        private static void ProcessDestroys()
        {
            foreach (var d in DelayedDestroys.ToArray())
            {
                if (GameTime + 1e-6 < d.Due) continue;
                DelayedDestroys.Remove(d);
                ScheduleDestroy(d.Target);
            }
            for (var round = 0; PendingDestroy.Count > 0 && round < 100; round++)
            {
                var batch = PendingDestroy.ToArray();
                PendingDestroy.Clear();
                foreach (var o in batch)
                    DestroyNow(o);
            }
            SceneObjects.RemoveAll(go => go.IsDestroyed);
            Assets.RemoveAll(o => o.IsDestroyed);
        }

        private static void DestroyNow(Object o)
        {
            if (!Object.IsAlive(o)) return;
            var go = o as GameObject;
            if (!ReferenceEquals(go, null))
            {
                DestroyGameObject(go);
                return;
            }
            if (o is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted; destroy the GameObject instead.");
                return;
            }
            var c = o as Component;
            if (!ReferenceEquals(c, null))
            {
                DestroyComponent(c);
                return;
            }
            o.IsDestroyed = true;
        }

        private static void DestroyGameObject(GameObject root)
        {
            var all = Subtree(root);
            foreach (var go in all)
                foreach (var c in go.Components.ToArray())
                {
                    var mb = c as MonoBehaviour;
                    if (!ReferenceEquals(mb, null) && !mb.IsDestroyed && mb.EnabledState)
                    {
                        mb.EnabledState = false;
                        Call(mb, "OnDisable");
                    }
                }
            foreach (var go in all)
                foreach (var c in go.Components.ToArray())
                {
                    var mb = c as MonoBehaviour;
                    if (!ReferenceEquals(mb, null) && !mb.IsDestroyed && mb.Awoken)
                        Call(mb, "OnDestroy");
                }
            root.TransformRef.AttachTo(null);
            MarkDestroyed(root);
        }

        private static void DestroyComponent(Component c)
        {
            var mb = c as MonoBehaviour;
            if (!ReferenceEquals(mb, null))
            {
                if (mb.EnabledState)
                {
                    mb.EnabledState = false;
                    Call(mb, "OnDisable");
                }
                if (mb.Awoken)
                    Call(mb, "OnDestroy");
                StopCoroutines(mb);
                RemoveInvokes(mb);
            }
            c.IsDestroyed = true;
            if (!ReferenceEquals(c.GameObjectRef, null))
                c.GameObjectRef.Components.Remove(c);
        }

        private static void MarkDestroyed(GameObject root)
        {
            foreach (var go in Subtree(root))
            {
                go.IsDestroyed = true;
                foreach (var c in go.Components)
                {
                    c.IsDestroyed = true;
                    var mb = c as MonoBehaviour;
                    if (!ReferenceEquals(mb, null))
                    {
                        StopCoroutines(mb);
                        RemoveInvokes(mb);
                    }
                }
            }
        }

        // ---- invoke --------------------------------------------------------------------------

        private sealed class PendingInvoke
        {
            public MonoBehaviour Owner;
            public string Method;
            public double Due;
            public double Repeat;
        }

        internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeatRate)
        {
            if (!Object.IsAlive(owner)) return;
            Invokes.Add(new PendingInvoke
            {
                Owner = owner,
                Method = method,
                Due = GameTime + Math.Max(0f, time),
                Repeat = repeatRate
            });
        }

        private static void RunInvokes()
        {
            foreach (var inv in Invokes.ToArray())
            {
                if (!Object.IsAlive(inv.Owner))
                {
                    Invokes.Remove(inv);
                    continue;
                }
                if (GameTime + 1e-6 < inv.Due) continue;
                if (inv.Repeat > 0) inv.Due += inv.Repeat;
                else Invokes.Remove(inv);
                if (FindMethod(inv.Owner.GetType(), inv.Method) == null)
                    Debug.LogError("Trying to Invoke method: " + inv.Owner.GetType().Name + "." + inv.Method + " couldn't be called.");
                else
                    Call(inv.Owner, inv.Method);
            }
        }

        private static void RemoveInvokes(MonoBehaviour owner)
        {
            Invokes.RemoveAll(i => ReferenceEquals(i.Owner, owner));
        }

        // ---- calling scripts -----------------------------------------------------------------

        /// <summary>Calls a parameterless method by name (private ones and those of base classes too); exceptions are logged.</summary>
        internal static object Call(MonoBehaviour mb, string methodName)
        {
            var m = FindMethod(mb.GetType(), methodName);
            if (m == null) return null;
            try
            {
                return m.Invoke(mb, null);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException ?? e);
                return null;
            }
        }

        internal static MethodInfo FindMethod(Type type, string methodName)
        {
            Dictionary<string, MethodInfo> byName;
            if (!MethodCache.TryGetValue(type, out byName))
            {
                byName = new Dictionary<string, MethodInfo>();
                MethodCache[type] = byName;
            }
            MethodInfo found;
            if (byName.TryGetValue(methodName, out found)) return found;
            found = null;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (m.Name == methodName && m.GetParameters().Length == 0 && !m.IsAbstract && !m.ContainsGenericParameters)
                    {
                        found = m;
                        break;
                    }
                }
            }
            byName[methodName] = found;
            return found;
        }

        /// <summary>SendMessage's call: the method taking the value if there is one, else the parameterless one.</summary>
        internal static bool CallMessage(MonoBehaviour mb, string methodName, object value)
        {
            MethodInfo withParam = null;
            MethodInfo without = null;
            for (var t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (m.Name != methodName || m.IsAbstract || m.ContainsGenericParameters) continue;
                    var ps = m.GetParameters();
                    if (ps.Length == 0 && without == null) without = m;
                    if (ps.Length == 1 && withParam == null &&
                        (value == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(value)))
                        withParam = m;
                }
            }
            MethodInfo target;
            object[] args;
            if (withParam != null && (value != null || without == null))
            {
                target = withParam;
                args = new[] { value };
            }
            else
            {
                target = without;
                args = null;
            }
            if (target == null) return false;
            try
            {
                target.Invoke(mb, args);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException ?? e);
            }
            return true;
        }

        // ---- log -----------------------------------------------------------------------------

        internal static void Log(LogType type, string message)
        {
            var handler = LogHandler;
            if (handler != null)
            {
                handler(type, message);
                return;
            }
            var prefix = type == LogType.Log ? "" : type + ": ";
            Console.Error.WriteLine(prefix + message);
        }

        internal static void LogException(Exception e)
        {
            Log(LogType.Exception, e.ToString());
        }
    }
}
