using System;

namespace Dalnolio.Pokemon.ClientLibrary.Core.DebugTools
{
    /// <summary>
    /// The levels of log lines that are written; Verbose writes all.
    /// </summary>
    [Flags]
    public enum LogLevels
    {
        Debug = 1,
        Infomation = 2,
        Warning = 4,
        Error = 8,
        Fatal = 16,
        /// <summary>
        /// Verbose is all five flags, 31. Test a single level with HasFlag or a bitwise AND.
        /// </summary>
        Verbose = Debug | Infomation | Warning | Error | Fatal,
    }
}
