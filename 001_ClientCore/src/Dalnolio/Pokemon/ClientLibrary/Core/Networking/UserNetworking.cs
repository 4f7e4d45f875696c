/*
 * Sends login and username-bind requests to the server and reports each outcome to the caller as
 * the final value the coroutine yields. Each public coroutine builds a request, waits for the base
 * class's CoSendRequest to finish with a callback, then yields the error code stored for that
 * command. On a successful login with a user, the login callback sets Client.CurrentUser. A test
 * override supplies canned response bodies for the two commands.
 */
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
using Dalnolio.Pokemon.ServerClientShared.Net;
using Dalnolio.Pokemon.ServerClientShared.Net.Request;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Networking
{
    /// <summary>
    /// UserNetworking used to handle user's operation
    /// </summary>
    public class UserNetworking : NetworkingBase
    {
        #region Login
        /// <summary>
        /// createUser and createGuest map to Create and IsCreateGuest, and no SDK is used; the
        /// empty strings fill the fields this client does not supply.
        /// </summary>
        public System.Collections.IEnumerator CoLogin(
            Entities.User user, 
            bool createUser, 
            bool createGuest)
        {
            LoginRequest request = new LoginRequest
            {
                DeviceId = user.DeviceId,
                UserName = user.UserName,
                Password = user.Password,
                Imei = string.Empty,
                ClientProvidedIp = string.Empty,
                PromotionUdid = string.Empty,
                SdkType = LoginSdkTypes.None,
                IsCreateGuest = createGuest,
                Create = createUser
            };

            // The send coroutine runs to completion first, so the error code read on the next step
            // belongs to this request.
            yield return StartCoroutine(
                CoSendRequest<LoginResponse>(
                CommandCodes.LoginReq,
                request,
                LoginCallback));

            // The caller reads this as the login result after iterating the enumerator.
            yield return this.LastGameErrorCodeByCommand[CommandCodes.LoginReq];
        }

        /// <summary>
        /// SDK login always asks the server to create the account if needed, and never as a guest.
        /// </summary>
        public System.Collections.IEnumerator CoLogin(
            Entities.User user, 
            LoginSdkTypes sdk)
        {
            LoginRequest request = new LoginRequest
            {
                DeviceId = user.DeviceId,
                UserName = user.UserName,
                Password = user.Password,
                Imei = string.Empty,
                ClientProvidedIp = string.Empty,
                PromotionUdid = string.Empty,
                SdkType = sdk,
                IsCreateGuest = false,
                Create = true
            };

            yield return StartCoroutine(
                CoSendRequest<LoginResponse>(
                CommandCodes.LoginReq,
                request,
                LoginCallback));

            yield return this.LastGameErrorCodeByCommand[CommandCodes.LoginReq];
        }
        #endregion

        #region Bind
        public System.Collections.IEnumerator CoBind(
            string userName,
            string password)
        {
             BindUserNameRequest request = new BindUserNameRequest
             {
                 UserName = userName,
                 Password = password
             };

             yield return StartCoroutine(
                CoSendRequest<ErrorCodeResponse>(
                CommandCodes.BindUserNameReq,
                request,
                BindCallback));

            yield return this.LastGameErrorCodeByCommand[CommandCodes.BindUserNameReq];
        }

        #endregion

        #region Event Handler
        /// <summary>
        /// Returns without acting in every case; callers of CoBind get the bind outcome from the
        /// error code CoBind yields.
        /// </summary>
        private void BindCallback(NetworkRequestStatus status, IPacketHeader header, ErrorCodeResponse response)
        {
            if (status != NetworkRequestStatus.Ok)
                return;
        }

        private void LoginCallback(NetworkRequestStatus status, IPacketHeader header, LoginResponse response)
        {
            if (status != NetworkRequestStatus.Ok)
                return;

            // CurrentUser stays unchanged on a transport failure, a non-success result or a
            // response without a user.
            if (response.Result != GameErrorCode.Success || response.User == null)
                return;

            var user = Entities.User.Create(response.User);
            Client.CurrentUser = user;
        }
        #endregion

        /// <summary>
        /// Canned bodies are returned by command, and any other command gives null.
        /// </summary>
        protected override TResponseBody GetFakeResponseBodyForTest<TResponseBody>(CommandCodes command, PacketBodyBase requestPacketBody)
        {
            PacketBodyBase result = null;

            switch (command)
            {
                case CommandCodes.LoginReq:
                    {
                        // A random id and name with HasUserNameBound set, plus Success, make
                        // LoginCallback set CurrentUser as a real login would.
                        var user = UserEntity.CreateUserEntityForNet();
                        user.Id = System.Guid.NewGuid();
                        user.UserName = System.Guid.NewGuid().ToString();
                        user.HasUserNameBound = true;

                        var request = new LoginResponse();
                        request.Result = GameErrorCode.Success;
                        request.User = user;

                        result = request;
                    }
                    break;

                case CommandCodes.BindUserNameReq:
                    result = new ErrorCodeResponse();
                    break;
                default:
                    break;
            }

            // The cast goes through object because PacketBodyBase cannot be converted directly to
            // an unconstrained generic type; a null result passes through when TResponseBody is a
            // reference type.
            return (TResponseBody)(object)result;
        }
    }
}
