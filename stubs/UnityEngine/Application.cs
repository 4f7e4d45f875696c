// Part of the engine stand-in (a stand-in for Unity's UnityEngine assembly).
using System;
using System.IO;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        Android = 11
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaCarrierDataNetwork = 1,
        ReachableViaLocalAreaNetwork = 2
    }

    /// <summary>The player: an Android device on a local network, its folders under Engine.DataPath.</summary>
    public static class Application
    {
        /// <summary>The game's data folder itself (placeholder prefabs are in its Resources folder).</summary>
        public static string dataPath
        {
            get { return Engine.DataPath; }
        }

        /// <summary>DataPath/StreamingAssets.</summary>
        public static string streamingAssetsPath
        {
            get { return Path.Combine(Engine.DataPath, "StreamingAssets"); }
        }

        /// <summary>DataPath/Persistent (made if missing).</summary>
        public static string persistentDataPath
        {
            get { return Ensure(Path.Combine(Engine.DataPath, "Persistent")); }
        }

        /// <summary>DataPath/Cache (made if missing).</summary>
        public static string temporaryCachePath
        {
            get { return Ensure(Path.Combine(Engine.DataPath, "Cache")); }
        }

        /// <summary>Always true in the player.</summary>
        public static bool isPlaying
        {
            get { return true; }
        }

        /// <summary>Asks the player to quit: the host sees Engine.QuitRequested.</summary>
        public static void Quit()
        {
            Engine.RequestQuit();
        }

        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.Android; }
        }

        public static NetworkReachability internetReachability
        {
            get { return NetworkReachability.ReachableViaLocalAreaNetwork; }
        }

        /// <summary>Scenes are not written: the load is done at once and nothing in the running scene changes.</summary>
        public static AsyncOperation LoadLevelAsync(string levelName)
        {
            return new AsyncOperation();
        }

        private static string Ensure(string path)
        {
            Directory.CreateDirectory(path);
            return path;
        }
    }

    public static class SystemInfo
    {
        private static string _deviceId;

        /// <summary>A fixed id, made once and kept in DataPath/DeviceId.txt.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (_deviceId != null) return _deviceId;
                var file = Path.Combine(Engine.DataPath, "DeviceId.txt");
                if (File.Exists(file))
                    _deviceId = File.ReadAllText(file).Trim();
                if (string.IsNullOrEmpty(_deviceId))
                {
                    _deviceId = Guid.NewGuid().ToString("N");
                    Directory.CreateDirectory(Engine.DataPath);
                    File.WriteAllText(file, _deviceId);
                }
                return _deviceId;
            }
        }

        internal static void Forget()
        {
            _deviceId = null;
        }
    }
}
