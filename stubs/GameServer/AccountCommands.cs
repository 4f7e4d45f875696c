// Part of the game server stand-in: Hello, login (register, guest, user name, channel SDK), binding a user name and the client's assertion reports.
using System;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Net;
using Dalnolio.Pokemon.ServerClientShared.Net.Request;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;

namespace Stubs.GameServer
{
    public static class AccountCommands
    {
        public static void Register(CommandTable table)
        {
            table.Add(CommandCodes.Hello, Hello);
            table.Add(CommandCodes.LoginReq, Login);
            table.Add(CommandCodes.BindUserNameReq, BindUserName);
            table.Add(CommandCodes.NotifyAssertionMessage, NotifyAssertionMessage);
        }

        /// <summary>The server's state: open, its time and open time, the announcement and the core setting.</summary>
        private static ResponseBodyBase Hello(CommandContext context)
        {
            var openTime = DateTime.Today;
            if (context.Server != null)
            {
                DateTime parsed;
                if (DateTime.TryParse(context.Server.Get("serveropentime"), System.Globalization.CultureInfo.InvariantCulture,
                        System.Globalization.DateTimeStyles.None, out parsed))
                    openTime = parsed;
            }
            return new HelloResponse
            {
                Result = GameErrorCode.Success,
                AllowedToConnect = true,
                AllowedRegister = true,
                ServerTime = DateTime.Now,
                ServerOpenTime = openTime,
                Announcement = context.World.Announcement ?? string.Empty,
                CoreSetting = context.World.NewCoreSetting(context.Server == null ? null : context.Server.Get("serverid"))
            };
        }

        /// <summary>
        /// Logs an account in and starts its session:
        /// a channel SDK user (SdkType other than None/FuYao) is found or made by its uid;
        /// IsCreateGuest makes a new guest account for the device;
        /// Create registers the user name (UserNameHasExist if taken);
        /// an empty user name logs in the device's guest account (made on first use);
        /// else the user name and password must match (LoginCredentialNotMatch).
        /// </summary>
        private static ResponseBodyBase Login(CommandContext context)
        {
            var request = context.RequestAs<LoginRequest>();
            if (request == null)
                return CommandContext.Fail<LoginResponse>(GameErrorCode.ArgumentInvalid);

            var world = context.World;
            var userName = (request.UserName ?? string.Empty).Trim();
            var password = request.Password ?? string.Empty;
            Account account;

            if (request.SdkType != LoginSdkTypes.None && request.SdkType != LoginSdkTypes.FuYao)
            {
                if (userName.Length == 0)
                    return CommandContext.Fail<LoginResponse>(GameErrorCode.ArgumentInvalid);
                account = world.FindSdkAccount(request.SdkType, userName) ?? world.CreateSdkAccount(request.SdkType, userName, password);
                account.User.ThirdPartyUser.AccessToken = password;
            }
            else if (request.IsCreateGuest)
            {
                if (string.IsNullOrEmpty(request.DeviceId))
                    return CommandContext.Fail<LoginResponse>(GameErrorCode.DeviceIdNeeded);
                account = world.CreateGuest(request.DeviceId);
            }
            else if (request.Create)
            {
                if (userName.Length == 0)
                    return CommandContext.Fail<LoginResponse>(GameErrorCode.ArgumentInvalid);
                if (world.FindAccountByName(userName) != null)
                    return CommandContext.Fail<LoginResponse>(GameErrorCode.UserNameHasExist);
                account = world.CreateAccount(userName, password);
            }
            else if (userName.Length == 0)
            {
                if (string.IsNullOrEmpty(request.DeviceId))
                    return CommandContext.Fail<LoginResponse>(GameErrorCode.DeviceIdNeeded);
                account = world.FindGuest(request.DeviceId) ?? world.CreateGuest(request.DeviceId);
            }
            else
            {
                account = world.FindAccountByName(userName);
                if (account == null || !account.User.HasUserNameBound || account.User.IsThirdParty ||
                    !string.Equals(account.Password, password, StringComparison.Ordinal))
                    return CommandContext.Fail<LoginResponse>(GameErrorCode.LoginCredentialNotMatch);
            }

            context.Account = account;
            context.SessionId = world.StartSession(account);
            return new LoginResponse { Result = GameErrorCode.Success, User = account.User };
        }

        /// <summary>Gives the session's (guest) account a user name and password.</summary>
        private static ResponseBodyBase BindUserName(CommandContext context)
        {
            if (!context.RequireAccount())
                return null;
            var request = context.RequestAs<BindUserNameRequest>();
            var userName = request == null ? string.Empty : (request.UserName ?? string.Empty).Trim();
            if (userName.Length == 0)
                return CommandContext.Fail<ErrorCodeResponse>(GameErrorCode.ArgumentInvalid);
            var owner = context.World.FindAccountByName(userName);
            if (owner != null && owner != context.Account)
                return CommandContext.Fail<ErrorCodeResponse>(GameErrorCode.UserNameHasExist);
            context.World.BindUserName(context.Account, userName, request.Password ?? string.Empty);
            return new ErrorCodeResponse { Result = GameErrorCode.Success };
        }

        /// <summary>An assertion that failed in the client's game logic: written to the server's log.</summary>
        private static ResponseBodyBase NotifyAssertionMessage(CommandContext context)
        {
            var request = context.RequestAs<SimpleStringRequest>();
            if (request == null)
                return CommandContext.Fail<ErrorCodeResponse>(GameErrorCode.ArgumentInvalid);
            context.World.Warn("client assertion failed ({0}): {1}",
                context.Account == null ? "no session" : context.Account.User.UserName, request.Name);
            return new ErrorCodeResponse { Result = GameErrorCode.Success };
        }
    }
}
