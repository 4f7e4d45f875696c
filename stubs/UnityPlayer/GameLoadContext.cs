// Part of the host stand-in (a stand-in for the Unity player): the load context one boot of the game lives in.
using System;
using System.IO;
using System.Reflection;
using System.Runtime.Loader;

namespace UnityPlayer
{
    /// <summary>
    /// A collectible load context holding one boot's copy of the game (Pokemon), the engine stand-in
    /// (UnityEngine) and the plugin stand-ins (Plugins). Their static state (the game's singletons, the
    /// engine's scene) belongs to this context alone, so a second boot in the same process starts clean.
    /// Their dependencies resolve from the same folder; the framework's assemblies are shared with the host.
    /// </summary>
    internal sealed class GameLoadContext : AssemblyLoadContext
    {
        private readonly string _binDir;
        private readonly string _frameworkDir;

        public GameLoadContext(string binDir) : base("UnityPlayer.Game#" + Guid.NewGuid().ToString("N").Substring(0, 8), true)
        {
            _binDir = binDir;
            _frameworkDir = Path.GetDirectoryName(typeof(object).Assembly.Location);
        }

        /// <summary>Loads NAME.dll from the player's folder into this context.</summary>
        public Assembly LoadGameAssembly(string name)
        {
            var file = Path.Combine(_binDir, name + ".dll");
            if (!File.Exists(file))
                throw new FileNotFoundException("The player's folder holds no " + name + ".dll (build stubs/UnityPlayer first).", file);
            return LoadFromAssemblyPath(file);
        }

        protected override Assembly Load(AssemblyName assemblyName)
        {
            var name = assemblyName.Name;
            if (string.IsNullOrEmpty(name)) return null;
            // The framework's own assemblies (System.*, ...) come from the shared framework, as for the host.
            if (_frameworkDir != null && File.Exists(Path.Combine(_frameworkDir, name + ".dll"))) return null;
            var file = Path.Combine(_binDir, name + ".dll");
            return File.Exists(file) ? LoadFromAssemblyPath(file) : null;
        }

        protected override IntPtr LoadUnmanagedDll(string unmanagedDllName)
        {
            var file = Path.Combine(_binDir, unmanagedDllName);
            return File.Exists(file) ? LoadUnmanagedDllFromPath(file) : IntPtr.Zero;
        }
    }
}
