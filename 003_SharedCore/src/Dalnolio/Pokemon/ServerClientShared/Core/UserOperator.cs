/*
 * Validates registration input. Both strings must be non-empty, the user name's display width from
 * StringUnity must be 6 to 14, and the name must consist of 6 to 14 ASCII letters or digits. The
 * password is only tested for emptiness.
 */
using System.Text.RegularExpressions;
using Dalnolio.Pokemon.ServerClientShared.Core;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Core
{
    public static class UserOperator
    {
        //账户名 数字或字母 长度在6~14
        const byte UserNameMaxLength = 14;
        const byte UserNameMinLength = 6;
        private static readonly Regex UserNameRegex = new Regex("^[A-Za-z0-9]{6,14}$");

        public static GameErrorCode CheckRegisterArgs(string userName, string password)
        {
            if (string.IsNullOrEmpty(userName) || string.IsNullOrEmpty(password))
                return GameErrorCode.InvalidArgument;

            int nameLength = StringUnity.GetStringLength(userName);

            if (nameLength > UserNameMaxLength)
            {
                return GameErrorCode.RegisterUserNameTooLong;
            }

            if (nameLength < UserNameMinLength)
            {
                return GameErrorCode.RegisterUserNameTooShort;
            }
            // Length is checked before the pattern, so a name such as abc中文, with width 7, passes
            // the length tests and is rejected here instead.
            if (!UserNameRegex.IsMatch(userName))
            {
                return GameErrorCode.RegisterUserNameLegal;
            }

            return GameErrorCode.Success;
        }
    }
}
