/*
 * Validates a guild name and returns the first rule it breaks as a GameErrorCode: null or empty, a
 * length from StringUnity.GetStringLength above 12 or below 4, then the character pattern.
 */
using System.Text.RegularExpressions;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Core
{
    public static class GuildChecker
    {
        private const byte GuildNameMaxLength = 12;
        private const byte GuildNameMinLength = 4;
        private const byte GuildTileMaxLength = 40;

        /// <summary>
        /// Accepts 2 to 12 characters, each a CJK ideograph in U+4E00–U+9FA5, an ASCII letter or a
        /// digit; spaces and punctuation fail.
        /// </summary>
        private static readonly Regex GuildNameRegex = new Regex(@"^[\u4E00-\u9FA5a-zA-Z0-9]{2,12}$");
        private static readonly Regex GuildTileRegex = new Regex(@"^[\u4E00-\u9FA5a-zA-Z0-9]{0,80}$");

        public static GameErrorCode CheckGuildNameArgs(string guildName)
        {
            if (string.IsNullOrEmpty(guildName))
                return GameErrorCode.GuildNameError;
            var length = StringUnity.GetStringLength(guildName);
            // Length limits are tested before the regex, so an over-long name reports
            // GuildNameLengthTooLong even if it also contains symbols.
            if (length > GuildNameMaxLength)
                return GameErrorCode.GuildNameLengthTooLong;
            if (length < GuildNameMinLength)
                return GameErrorCode.GuildNameLengthTooShort;
            if (!GuildNameRegex.IsMatch(guildName))
                return GameErrorCode.GuildNameContainSpecialSymbols;
            return GameErrorCode.Ok;
        }
    }
}
