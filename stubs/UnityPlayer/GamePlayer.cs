// Part of the host stand-in (a stand-in for the Unity player): one run of the game, as a library.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityPlayer
{
    /// <summary>How a GamePlayer boots. Every member may stay unset.</summary>
    public sealed class GamePlayerOptions
    {
        /// <summary>The player's data folder. Null: a fresh folder under the temp folder, deleted on Dispose.
        /// A folder given again keeps what the last run left there (Persistent, Cache, PlayerPrefs, device id).</summary>
        public string DataDir;

        /// <summary>The folder holding Pokemon.dll, UnityEngine.dll and Plugins.dll. Null: the folder of UnityPlayer.dll.</summary>
        public string BinDir;

        /// <summary>The shipped Data folder (StreamingAssets, Resources). Null: BinDir/Data.</summary>
        public string ShippedDataDir;

        /// <summary>The full name of the boot scene's start component, looked up in the game assembly.</summary>
        public string StartComponent = "Assets.Scripts.Boot";

        /// <summary>Called for every log line of the game as it is written (besides GamePlayer.Log).</summary>
        public Action<LogLine> OnLog;
    }

    /// <summary>One line of the game's log (Debug.Log*, exceptions thrown by scripts).</summary>
    public sealed class LogLine
    {
        public LogLine(string type, string message, int frame)
        {
            Type = type;
            Message = message;
            Frame = frame;
        }

        /// <summary>UnityEngine.LogType's name: Log, Warning, Error, Exception.</summary>
        public string Type { get; private set; }

        public string Message { get; private set; }

        /// <summary>The frame count when the line was written.</summary>
        public int Frame { get; private set; }

        public bool IsError
        {
            get { return Type == "Error" || Type == "Exception" || Type == "Assert"; }
        }

        public override string ToString()
        {
            return "[" + Type + " @" + Frame + "] " + Message;
        }
    }

    /// <summary>
    /// One run of the game, doing what the Unity player does for it: it makes the data folder, loads the game
    /// and the stand-ins into a fresh collectible AssemblyLoadContext (the game's singletons are static, so
    /// every boot needs its own copy), builds the boot scene (a root "Scripts" with a child "Singletons" and
    /// the start component Assets.Scripts.Boot) and runs frames when asked. Everything of the game is reached
    /// by reflection into that context. Dispose unloads it. Not thread-safe: one caller drives it.
    /// </summary>
    public sealed partial class GamePlayer : IDisposable
    {
        private readonly List<LogLine> _log = new List<LogLine>();
        private readonly Action<LogLine> _onLog;
        private readonly bool _ownsDataDir;
        private GameLoadContext _context;
        private EngineApi _api;
        private bool _disposed;

        private GamePlayer(GamePlayerOptions options)
        {
            _onLog = options.OnLog;
            BinDir = Path.GetFullPath(options.BinDir ?? Path.GetDirectoryName(typeof(GamePlayer).Assembly.Location));
            var shipped = Path.GetFullPath(options.ShippedDataDir ?? Path.Combine(BinDir, "Data"));
            _ownsDataDir = options.DataDir == null;
            DataDir = Path.GetFullPath(options.DataDir ?? DataFolder.CreateTemp());
            try
            {
                DataFolder.Install(shipped, DataDir);
                _context = new GameLoadContext(BinDir);
                EngineAssembly = _context.LoadGameAssembly("UnityEngine");
                PluginsAssembly = _context.LoadGameAssembly("Plugins");
                GameAssembly = _context.LoadGameAssembly("Pokemon");
                _api = new EngineApi(EngineAssembly, PluginsAssembly, GameAssembly);
                using (_context.EnterContextualReflection())
                {
                    _api.SetLogHandler(this);
                    _api.SetDataPath(DataDir);
                    StartComponent = BuildBootScene(options.StartComponent);
                }
            }
            catch
            {
                Dispose();
                throw;
            }
        }

        /// <summary>Boots the game with its data folder at dataDir (null: a fresh temp folder). No frame has run yet.</summary>
        public static GamePlayer Boot(string dataDir = null)
        {
            return new GamePlayer(new GamePlayerOptions { DataDir = dataDir });
        }

        /// <summary>Boots the game as the options say. No frame has run yet.</summary>
        public static GamePlayer Boot(GamePlayerOptions options)
        {
            return new GamePlayer(options ?? new GamePlayerOptions());
        }

        /// <summary>The player's data folder (Engine.DataPath).</summary>
        public string DataDir { get; private set; }

        /// <summary>The folder the game's assemblies were loaded from.</summary>
        public string BinDir { get; private set; }

        /// <summary>This boot's copy of the game assembly (Pokemon).</summary>
        public Assembly GameAssembly { get; private set; }

        /// <summary>This boot's copy of the engine stand-in (UnityEngine).</summary>
        public Assembly EngineAssembly { get; private set; }

        /// <summary>This boot's copy of the plugin stand-ins (Plugins: NGUI, NanoXML, ...).</summary>
        public Assembly PluginsAssembly { get; private set; }

        /// <summary>The start component on "Scripts" (an Assets.Scripts.Boot of this boot's game assembly).</summary>
        public object StartComponent { get; private set; }

        /// <summary>Engine.FrameCount: the frames run so far.</summary>
        public int FrameCount
        {
            get { return (int)Within(() => _api.FrameCount()); }
        }

        /// <summary>Engine.FrameStep: the game time one frame adds.</summary>
        public float FrameStep
        {
            get { CheckAlive(); return _api.FrameStep; }
        }

        /// <summary>The game's real clock (Time.realtimeSinceStartup, in seconds; Engine.Idle skips it ahead).</summary>
        public double RealTime
        {
            get { return (double)Get(GameType("UnityEngine.Engine"), "RealTime"); }
        }

        /// <summary>Every log line written so far (since the last ClearLog).</summary>
        public IReadOnlyList<LogLine> Log
        {
            get { lock (_log) return _log.ToArray(); }
        }

        /// <summary>The error and exception lines of Log.</summary>
        public IReadOnlyList<LogLine> Errors
        {
            get { lock (_log) return _log.Where(l => l.IsError).ToArray(); }
        }

        public void ClearLog()
        {
            lock (_log) _log.Clear();
        }

        // ---- frames ------------------------------------------------------------------------------

        /// <summary>Runs n frames (Engine.RunFrame): game time advances by a fixed step each, network replies land at frame starts.</summary>
        public void Frames(int n)
        {
            CheckAlive();
            using (_context.EnterContextualReflection())
            {
                for (var i = 0; i < n; i++)
                    _api.RunFrame();
            }
        }

        /// <summary>
        /// Runs frames in batches of 10 until the screen (Show) is non-empty and has not changed for quietFrames
        /// frames, or until maxFrames have run. Returns the frames run.
        /// </summary>
        public int RunUntilStable(int maxFrames = 900, int quietFrames = 90)
        {
            const int batch = 10;
            var last = Show();
            // what the click or typing itself showed (a tip shown at once) counts as shown meanwhile too
            var before = (_beforeAction ?? string.Empty).Split('\n');
            var seen = last.Split('\n').Where(line => !before.Contains(line)).ToList();
            _beforeAction = null;
            var quiet = 0;
            var ran = 0;
            while (ran < maxFrames && (quiet < quietFrames || last.Length == 0))
            {
                var step = Math.Min(batch, maxFrames - ran);
                Frames(step);
                ran += step;
                var now = Show();
                if (now == last) quiet += step;
                else
                {
                    quiet = 0;
                    last = now;
                    foreach (var line in now.Split('\n'))
                        if (!seen.Contains(line)) seen.Add(line);
                }
            }
            var end = last.Split('\n');
            ShownMeanwhile = seen.Where(line => line.Length > 0 && !end.Contains(line)).ToArray();
            return ran;
        }

        private string _beforeAction;

        /// <summary>The lines shown during the last RunUntilStable (or by the click or typing before it) that are gone at its end (a tip box that faded).</summary>
        public string[] ShownMeanwhile { get; private set; } = new string[0];

        // ---- reaching the game -------------------------------------------------------------------

        /// <summary>A type by full name from this boot's game, plugin or engine assembly (null if none).</summary>
        public Type GameType(string fullName)
        {
            CheckAlive();
            return _api.FindType(fullName);
        }

        /// <summary>
        /// A property's or field's value (public or not, base classes too). target: an object of the game, or a
        /// Type for a static member. member may be a dotted chain ("Instance.Player.Name").
        /// </summary>
        public object Get(object target, string member)
        {
            CheckAlive();
            return Within(() =>
            {
                var current = target;
                foreach (var part in member.Split('.'))
                {
                    if (current == null) throw new NullReferenceException("Get: '" + member + "' reaches null before '" + part + "'.");
                    current = Reflect.Get(current, part);
                }
                return current;
            });
        }

        /// <summary>Sets a property or field (public or not; a Type target for a static member).</summary>
        public void Set(object target, string member, object value)
        {
            CheckAlive();
            Within(() =>
            {
                Reflect.Set(target, member, value);
                return null;
            });
        }

        /// <summary>Calls a method (public or not; a Type target for a static method) chosen by name and arguments.
        /// An exception the method throws comes out unwrapped.</summary>
        public object Invoke(object target, string method, params object[] args)
        {
            CheckAlive();
            return Within(() => Reflect.Call(target, method, args ?? new object[0]));
        }

        /// <summary>Calls a static method of a type of the game (by full name).</summary>
        public object InvokeStatic(string typeFullName, string method, params object[] args)
        {
            var type = GameType(typeFullName);
            if (type == null) throw new ArgumentException("No type " + typeFullName + " in the game.");
            return Invoke(type, method, args);
        }

        // ---- life --------------------------------------------------------------------------------

        /// <summary>Drops the scene (Engine.Reset), unloads this boot's load context and deletes a temp data folder.</summary>
        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            if (_api != null && _context != null)
            {
                try
                {
                    using (_context.EnterContextualReflection())
                    {
                        _api.Reset();
                        _api.ClearLogHandler();
                    }
                }
                catch (Exception)
                {
                    // The context goes anyway.
                }
            }
            _api = null;
            StartComponent = null;
            GameAssembly = null;
            EngineAssembly = null;
            PluginsAssembly = null;
            if (_context != null)
            {
                UnloadAndWait(_context);
                _context = null;
            }
            if (_ownsDataDir && DataDir != null)
                DataFolder.TryDelete(DataDir);
        }

        /// <summary>Unloads the context and gives the collector a few rounds to take it (its assemblies stay
        /// listed in AppDomain.GetAssemblies until then).</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void UnloadAndWait(GameLoadContext context)
        {
            var weak = Unload(context);
            for (var i = 0; i < 10 && weak.IsAlive; i++)
            {
                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static WeakReference Unload(GameLoadContext context)
        {
            context.Unload();
            return new WeakReference(context);
        }

        private object BuildBootScene(string startComponent)
        {
            var bootType = GameAssembly.GetType(startComponent, false);
            if (bootType == null)
                throw new InvalidOperationException("The game assembly holds no start component " + startComponent + ".");
            // As in a loaded scene, every object exists before the first Awake: Singletons before Boot.
            var scripts = _api.NewGameObject("Scripts");
            var singletons = _api.NewGameObject("Singletons");
            _api.SetParent(singletons, scripts);
            return _api.AddComponent(scripts, bootType);
        }

        internal void Record(string type, string message)
        {
            var frame = 0;
            try
            {
                frame = _api == null ? 0 : _api.FrameCount();
            }
            catch (Exception)
            {
                // Log lines from other threads while frames run: the count is good enough without it.
            }
            var line = new LogLine(type, message, frame);
            lock (_log) _log.Add(line);
            var handler = _onLog;
            if (handler != null) handler(line);
        }

        private object Within(Func<object> action)
        {
            CheckAlive();
            using (_context.EnterContextualReflection())
                return action();
        }

        private void CheckAlive()
        {
            if (_disposed) throw new ObjectDisposedException("GamePlayer");
        }
    }
}
