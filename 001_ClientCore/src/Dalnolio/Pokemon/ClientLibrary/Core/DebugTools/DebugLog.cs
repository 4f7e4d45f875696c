/*
 * Wraps Unity's Debug logging so that each level writes only when the matching flag is set in
 * CompileTimeConfig.LogLevel.
 */
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Configuration;
using Dalnolio.Pokemon.ClientLibrary.Core.Utilities;

namespace Dalnolio.Pokemon.ClientLibrary.Core.DebugTools
{
    public static class DebugLog
    {
        /// <summary>
        /// Every message goes through string.Format even when no args are given, so literal braces
        /// must be written as {{ and }}.
        /// </summary>
        public static void LogDebug(string format, params object[] args)
        {
            if (CompileTimeConfig.LogLevel.HasFlag(LogLevels.Debug))
                Debug.Log(string.Format(format, args));
        }

        public static void LogError(string format, params object[] args)
        {
            if (CompileTimeConfig.LogLevel.HasFlag(LogLevels.Error))
                Debug.LogError(string.Format(format, args));
        }

        public static void LogFatal(string format, params object[] args)
        {
            // Fatal messages are written with Debug.LogError, the same as errors; only the gating
            // flag differs.
            if (CompileTimeConfig.LogLevel.HasFlag(LogLevels.Fatal))
                Debug.LogError(string.Format(format, args));
        }

        public static void LogInfo(string format, params object[] args)
        {
            if (CompileTimeConfig.LogLevel.HasFlag(LogLevels.Infomation))
                Debug.Log(string.Format(format, args));
        }

        public static void LogWarning(string format, params object[] args)
        {
            if (CompileTimeConfig.LogLevel.HasFlag(LogLevels.Warning))
                Debug.LogWarning(string.Format(format, args));
        }
    }
}
