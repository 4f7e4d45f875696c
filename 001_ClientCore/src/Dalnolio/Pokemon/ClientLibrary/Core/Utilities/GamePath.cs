using System.IO;
using UnityEngine;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Utilities
{
    /// <summary>
    /// Where the game keeps its files: the built-in data under the streaming assets,
    /// the updated templates, asset bundles and scripts under the persistent data folder.
    /// </summary>
    public static class GamePath
    {
        public static string StreamingAssetPath { get; private set; }
        public static string BuiltInTemplatePath { get; private set; }
        public static string TemplatePath { get; private set; }
        public static string TemporaryTemplatePath { get; private set; }
        public static string AssetBundlePath { get; private set; }
        public static string GameLuaPath { get; private set; }

        /// <summary>
        /// Sets the paths and makes the writable folders (again, after the update cache was cleared).
        /// </summary>
        public static void Initialize()
        {
            // Initialize must run before any path below is read; until then every property is
            // null.
            StreamingAssetPath = Application.streamingAssetsPath;
            BuiltInTemplatePath = StreamingAssetPath + "/Templates";
            TemplatePath = Application.persistentDataPath + "/Templates";
            TemporaryTemplatePath = Application.temporaryCachePath + "/Templates";
            AssetBundlePath = Application.persistentDataPath + "/AssetBundles";
            GameLuaPath = Application.persistentDataPath + "/Lua";

            // CreateDirectory does nothing when the folder already exists, so calling Initialize
            // again is harmless. Only the persistent and temporary folders are made; the
            // streaming-assets one is left as shipped.
            Directory.CreateDirectory(TemplatePath);
            Directory.CreateDirectory(TemporaryTemplatePath);
            Directory.CreateDirectory(AssetBundlePath);
            Directory.CreateDirectory(GameLuaPath);
        }

        public static bool IsLocalUrl(string url)
        {
            return !url.Contains("://") || url.StartsWith("file://");
        }

        /// <summary>
        /// A local path in the form WWW reads (file://), other urls as they are.
        /// </summary>
        public static string GetUrlForWww(string url)
        {
            return url.Contains("://") ? url : "file://" + url;
        }
    }
}
