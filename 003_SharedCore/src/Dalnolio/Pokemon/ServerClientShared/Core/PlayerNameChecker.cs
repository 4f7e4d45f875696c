/*
 * Checks a proposed player name and returns the first rule it breaks as a GameErrorCode, testing
 * in order for too short, too long and disallowed characters, or returns OK when all pass.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Core
{
	using System.Text.RegularExpressions;
	using Dalnolio.Pokemon.ServerClientShared.Definations;

	public class PlayerNameChecker
	{
		private static readonly Regex PlayerNameRegex = new Regex("^[\\u4E00-\\u9FA5a-zA-Z0-9]{2,12}$");

		private static readonly byte PlayerNameMaxLength = 12;

		private static readonly byte PlayerNameMinLength = 4;

		public static GameErrorCode ValidatePlayeName(string playerName)
		{
			var length = StringUnity.GetStringLength(playerName);
			if (length < PlayerNameMinLength)
			{
				return GameErrorCode.PlayerNameErrorLengthShort;
			}

			if (length > PlayerNameMaxLength)
			{
				return GameErrorCode.PlayerNameErrorLengthLong;
			}

			if (!PlayerNameRegex.IsMatch(playerName))
			{
				return GameErrorCode.PlayerNameErrorInvalidCharacter;
			}

			return GameErrorCode.OK;
		}
	}
}
