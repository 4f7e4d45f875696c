// Part of the engine stand-in (a stand-in for Unity's UnityEngine assembly).
namespace UnityEngine
{
    public enum LogType
    {
        Error = 0,
        Warning = 2,
        Log = 3,
        Exception = 4
    }

    /// <summary>Log lines go to Engine.LogHandler, or to standard error when it is not set.</summary>
    public static class Debug
    {
        public static void Log(object message)
        {
            Engine.Log(LogType.Log, message == null ? "Null" : message.ToString());
        }

        public static void LogWarning(object message)
        {
            Engine.Log(LogType.Warning, message == null ? "Null" : message.ToString());
        }

        public static void LogError(object message)
        {
            Engine.Log(LogType.Error, message == null ? "Null" : message.ToString());
        }

        /// <summary>Pauses the editor; nothing in the player.</summary>
        public static void DebugBreak()
        {
        }

        public static void LogException(System.Exception exception)
        {
            Engine.LogException(exception);
        }
    }
}
