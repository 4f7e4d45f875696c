// Part of the host stand-in (a stand-in for the Unity player): the player's data folder.
using System;
using System.IO;

namespace UnityPlayer
{
    /// <summary>
    /// The player's data folder, as an installed Unity player has one: the shipped StreamingAssets and
    /// Resources (read-only content, as inside an install) copied from the Data folder that ships with the
    /// game; Persistent and Cache (made by the engine stand-in on first use) start empty in a fresh folder
    /// and are kept in a folder given again.
    /// </summary>
    internal static class DataFolder
    {
        private static readonly string[] ShippedParts = { "StreamingAssets", "Resources" };

        /// <summary>A fresh folder under the system temp folder.</summary>
        public static string CreateTemp()
        {
            var dir = Path.Combine(Path.GetTempPath(), "UnityPlayer", DateTime.UtcNow.ToString("yyyyMMdd-HHmmss") + "-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Replaces DIR/StreamingAssets and DIR/Resources with the shipped ones (files made read-only);
        /// everything else in DIR (persistent data, PlayerPrefs, the device id) stays.
        /// </summary>
        public static void Install(string shippedDataDir, string dir)
        {
            if (!Directory.Exists(shippedDataDir))
                throw new DirectoryNotFoundException("No shipped data folder at " + shippedDataDir + " (build stubs/UnityPlayer; the Data folder ships with the main code).");
            Directory.CreateDirectory(dir);
            foreach (var part in ShippedParts)
            {
                var target = Path.Combine(dir, part);
                DeleteTree(target);
                var source = Path.Combine(shippedDataDir, part);
                if (Directory.Exists(source))
                    CopyTree(source, target);
            }
        }

        /// <summary>Deletes a folder made by the player (read-only files included); best effort.</summary>
        public static void TryDelete(string dir)
        {
            try
            {
                DeleteTree(dir);
            }
            catch (Exception)
            {
                // A file still open somewhere: the temp folder stays behind.
            }
        }

        private static void CopyTree(string source, string target)
        {
            Directory.CreateDirectory(target);
            foreach (var file in Directory.GetFiles(source))
            {
                var copy = Path.Combine(target, Path.GetFileName(file));
                File.Copy(file, copy, true);
                File.SetAttributes(copy, File.GetAttributes(copy) | FileAttributes.ReadOnly);
            }
            foreach (var sub in Directory.GetDirectories(source))
                CopyTree(sub, Path.Combine(target, Path.GetFileName(sub)));
        }

        private static void DeleteTree(string dir)
        {
            if (!Directory.Exists(dir)) return;
            foreach (var file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
                File.SetAttributes(file, FileAttributes.Normal);
            Directory.Delete(dir, true);
        }
    }
}
