/*
 * Sends typed requests to the game server as Unity coroutines and routes each reply back to the
 * caller. CoSendRequest waits until no earlier request for the same command is pending, unless the
 * command is listed in ParellelSendableCommands. It then registers the request, sends it (or
 * builds a test response in local mode) and waits until Callback unregisters it. Callback records
 * the last GameErrorCode for each command, raises network status events and calls the caller's
 * callback only when both the transport status and the server status are Ok. Init must supply the
 * connection before any non-local request is sent.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;
using static Dalnolio.Pokemon.ClientLibrary.Core.Events.EventSenders;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Net;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;
using UnityEngine;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Networking
{
    public abstract class NetworkingBase: ExtendedMonoBehaviour
    {
        /// <summary>
        /// Set by Init; still null until then, so a non-local send would fail.
        /// </summary>
        private ServerConnection _connection;

        protected static ClientApplication Client => ClientApplication.Instance;
        protected static GameManager Game => GameManager.Instance;

        internal virtual void Init(ServerConnection connection)
        {
            _connection = connection;
        }

        // Only for localMode test usage
        protected virtual TResponseBody GetFakeResponseBodyForTest<TResponseBody>(CommandCodes command, PacketBodyBase requestPacketBody) where TResponseBody : PacketBodyBase, new() { return null; }

        /// <summary>
        /// A subclass sends with this and receives the reply through responseCallback. The callback
        /// is skipped on an auth block, a transport failure, a non-Ok server status or a null test
        /// response, so callers should read LastGameErrorCodeByCommand for the outcome.
        /// </summary>
        protected IEnumerator CoSendRequest<TResponseBody>(CommandCodes command, PacketBodyBase requestPacketBody, Action<NetworkRequestStatus, IPacketHeader, TResponseBody> responseCallback) where TResponseBody : ResponseBodyBase, new()
        {
            // Once any reply has been Unauthorized, every later request is dropped here and marked
            // NetworkError.
            if (ServerConnection.AuthFailed)
            {
                LastGameErrorCodeByCommand[command] = GameErrorCode.NetworkError;
                DebugLog.LogDebug("[DEBUG] Authentication error, ignoring request sending...");
                yield break;
            }

            if (NetworkingConfig.ShouldShowNetworkStatusIcon(command))
            {
                NetworkEventHolder.OnNetworkRequest();
            }

            // Waiting before the Add below keeps a second non-parallel request for the same
            // command from hitting a duplicate key. Nothing yields between the wait and the Add.
            yield return StartCoroutine(CoWaitForOtherRequestCompleted(command));

            var requestInfo = new RequestInfo();

            if (! NetworkingConfig.ParellelSendableCommands.Contains(command))
                _requestsByCommand.Add(command, requestInfo);
            _requests.Add(requestInfo.RequestId, requestInfo);

            // In local mode the test response stands in for the server with a null header. A null
            // body becomes Error status, so the callback is not invoked.
            if (ClientLibrary.Core.Extensions.SingletonMonoBehaviourBase<NetworkManager>.Instance.IsLocalMode)
            {
                var responseBody = GetFakeResponseBodyForTest<TResponseBody>(command, requestPacketBody);
                Callback(command, requestInfo,
                    responseBody == null ? NetworkRequestStatus.Error : NetworkRequestStatus.Ok, null, responseBody,
                    responseCallback);
                yield break;
            }

            _connection.SendRequest<TResponseBody>(command, requestPacketBody, 
                (status, header, response) => Callback(command, requestInfo, status, header, response, responseCallback));
            // Resumes only after Callback has removed the request from _requests.
            yield return StartCoroutine(CoWaitForRequestCompleted(requestInfo.RequestId));
        }

        /// <summary>
        /// Unregisters the request first, so the next request for the same command can proceed
        /// however this reply turns out.
        /// </summary>
        private void Callback<TResponseBody>(CommandCodes command, RequestInfo request, 
            NetworkRequestStatus status, IPacketHeader header, TResponseBody body, Action<NetworkRequestStatus, IPacketHeader, TResponseBody> responseCallback) where TResponseBody : ResponseBodyBase, new()
        {
            request.IsCompleted = true;
            _requestsByCommand.Remove(command);
            _requests.Remove(request.RequestId);

            // Reset first so that server statuses without their own handling, such as BadRequest,
            // leave Unknown rather than a stale code.
            LastGameErrorCodeByCommand[command] = GameErrorCode.Unknown;

            DebugLog.LogDebug("[DEBUG] {0} command network status:{1}", command, status);

            if (status != NetworkRequestStatus.Ok)
            {
                LastGameErrorCodeByCommand[command] = GameErrorCode.NetworkError;
                if (NetworkingConfig.ShouldShowNetworkStatusIcon(command))
                    NetworkEventHolder.OnNetworkRequestFailed();
            }
            else if (header != null && header.StatusCode != ProtocolStatusCodes.Ok)
            {
                DebugLog.LogError("[ERROR] {0} command server status:{1}", command, header.StatusCode);

                switch (header.StatusCode)
                {
                    case ProtocolStatusCodes.BadRequest:
                        break;
                    case ProtocolStatusCodes.Unauthorized:
                        // The previous flag is captured so the restart message box is shown only
                        // for the first Unauthorized reply; later ones just set NetworkError.
                        var authFailed = ServerConnection.AuthFailed;
                        ServerConnection.AuthFailed = true;
                        LastGameErrorCodeByCommand[command] = GameErrorCode.NetworkError;
                        Debug.Log(ServerConnection.AuthFailed);
                        if (!authFailed)
                        {
                            UIManager.Instance.ShowMessageBox(_("连接中断"), _("与服务器的连接中断，游戏将退出并重新连接。"), _("确定"), "", true, true, false, () => ClientApplication.Instance.PlatformFunctions.RestartApp(2000), null);
                        }
                        break;
                    case ProtocolStatusCodes.Forbidden:
                        break;
                    case ProtocolStatusCodes.MethodNotAllowed:
                        break;
                    case ProtocolStatusCodes.TooManyRequests:
                        break;
                    case ProtocolStatusCodes.PaymentRequired:
                        break;
                    case ProtocolStatusCodes.NotFound:
                        break;
                    case ProtocolStatusCodes.InternalServerError:
                        break;
                    case ProtocolStatusCodes.BadGateway:
                        break;
                    case ProtocolStatusCodes.GatewayTimeout:
                        break;
                    case ProtocolStatusCodes.NotImplemented:
                        break;
                    case ProtocolStatusCodes.ServiceUnavailable:
                        break;
                    case ProtocolStatusCodes.HttpVersionNotSupported:
                        break;
                }

                if (NetworkingConfig.ShouldShowNetworkStatusIcon(command))
                    NetworkEventHolder.OnNetworkRequestFailed();
            }
            else
            {
                // The game-level result from the body is stored even when it is an error code, and
                // the caller is still invoked with it.
                LastGameErrorCodeByCommand[command] = body.Result;
                if (NetworkingConfig.ShouldShowNetworkStatusIcon(command))
                    NetworkEventHolder.OnNetworkRequestCompleted();

                responseCallback(status, header, body);
            }
        }

        /// <summary>
        /// Polls once per frame and has no timeout of its own. It ends when Callback removes the
        /// id. If a request starts at t=10, a warning is logged on the first frame past t=11 and
        /// again roughly every second after that.
        /// </summary>
        private IEnumerator CoWaitForRequestCompleted(Guid requestId)
        {
            var watch = Time.timeSinceLevelLoad;
            var lastAlert = watch;
            while (_requests.ContainsKey(requestId))
            {
                if (Time.timeSinceLevelLoad - lastAlert > 1)
                {
                    lastAlert = Time.timeSinceLevelLoad;
                    DebugLog.LogWarning("[WARN] Request lasts for {0:f00} seconds...",
                        Time.timeSinceLevelLoad - watch);
                }

                yield return null;
            }
        }

        /// <summary>
        /// Parallel-sendable commands never wait. Other commands wait frame by frame while an entry
        /// for the command exists in _requestsByCommand.
        /// </summary>
        private IEnumerator CoWaitForOtherRequestCompleted(CommandCodes command)
        {
            while (!NetworkingConfig.ParellelSendableCommands.Contains(command) && _requestsByCommand.ContainsKey(command))
                yield return null;
        }

        #region Class: RequestInfo
        /// <summary>
        /// Tracks one in-flight request under a fresh Guid, so that parallel requests for the same
        /// command stay distinct in _requests.
        /// </summary>
        private class RequestInfo
        {
            public RequestInfo()
            {
                RequestId = Guid.NewGuid();
            }
            public Guid RequestId { get; private set; }

            public bool IsCompleted
            {
                set; private get;
            }
        }
        #endregion

        /// <summary>
        /// At most one pending request per non-parallel command, keyed by command.
        /// </summary>
        private readonly Dictionary<CommandCodes, RequestInfo> _requestsByCommand = new Dictionary<CommandCodes, RequestInfo>();
        /// <summary>
        /// Every pending request, parallel or not. Removal by Callback is what ends
        /// CoWaitForRequestCompleted.
        /// </summary>
        private readonly Dictionary<Guid, RequestInfo> _requests = new Dictionary<Guid, RequestInfo>();
        /// <summary>
        /// Holds the most recent outcome per command: NetworkError, Unknown, or the body's Result
        /// on success.
        /// </summary>
        protected Dictionary<CommandCodes, GameErrorCode> LastGameErrorCodeByCommand = new Dictionary<CommandCodes, GameErrorCode>();
    }
}
