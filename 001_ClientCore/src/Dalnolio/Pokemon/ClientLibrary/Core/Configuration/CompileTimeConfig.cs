/*
 * Holds build-wide settings: a list of developer build symbols separated by semicolons, the
 * development-build switch and the log level that DebugLog reads.
 */
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Configuration
{
    public static class CompileTimeConfig
    {
        public const string DeveloperVersionSymbols = "DEVELOPMENT_BUILD;LOG_VERBOSE";

        public static readonly bool IsDevelopmentBuild = true;

        public static readonly LogLevels LogLevel = LogLevels.Verbose;
    }
}
