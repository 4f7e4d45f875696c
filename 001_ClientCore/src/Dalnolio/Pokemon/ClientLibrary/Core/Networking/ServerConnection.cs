/*
 * Sends each request as one packed packet over a Unity WWW POST and hands the decoded reply, or a
 * failure status, to the caller's callback. SendRequest serializes the body through a shared
 * send-buffer pool and copies the bytes out. It then starts CoPostToServer, which adds the saved
 * session id to the URL and polls the download each frame. Callback then turns the finished
 * download into a status, header and typed body. ChangeServer sets the URL that later SendRequest
 * calls read.
 */
using System;
using System.Collections;
using System.Diagnostics;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Utilities;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Net;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;
using Debug = Dalnolio.Pokemon.ClientLibrary.Core.DebugTools.DebugLog;
using Object = UnityEngine.Object;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Networking
{
    internal sealed class ServerConnection : ExtendedMonoBehaviour
    {
        /// <summary>
        /// Seconds, compared against realtimeSinceStartup deltas in CoPostToServer.
        /// </summary>
        private const float TimeOut = 120f;
        private const bool useTimeOut = false;
        private const int SendBufferSize = 65536;

        private string _serverUrl;

        /// <summary>
        /// A single pool shared by all sends, made of slots of SendBufferSize bytes in a buffer ten
        /// slots long.
        /// </summary>
        private SendBufferPool _pool = new SendBufferPool(SendBufferSize, SendBufferSize * 10);

        internal int ServerId { get; set; }

        internal static bool AuthFailed { get; set; }


        public ServerConnection()
        {
        }


        /// <summary>
        /// Only requests started after this call use the new URL, because SendRequest passes
        /// _serverUrl to the coroutine when it starts.
        /// </summary>
        internal void ChangeServer(int serverId, string serverUri)
        {
          
            _serverUrl = serverUri;
            ServerId = serverId;
        }


        public void SendRequest<TResponseBody>(
            
             CommandCodes command, PacketBodyBase requestPacketBody, Action<NetworkRequestStatus, IPacketHeader, TResponseBody> responseCallback) where TResponseBody : ResponseBodyBase, new()
        {
            var packet = Packet.CreatePacketForSending(command, 1, 1024);
            packet.SetBody(requestPacketBody);
       

            byte[] data;
            try
            {
                // The packed bytes are copied into an exact-size array, so the pool slot can be
                // released before the send goes out asynchronously. Pack is limited to one slot's
                // SendBufferSize bytes.
                var offset = _pool.RequestBufferOffset();
                var count = packet.Pack(_pool.Buffer, offset, SendBufferSize);
                data = new byte[count];
                Buffer.BlockCopy(_pool.Buffer, offset, data, 0, count);
                _pool.Release(offset);
            }
            catch (PacketSerializationException)
            {
                responseCallback(NetworkRequestStatus.PacketStreamError, null, default(TResponseBody));
                return;
            }

            StartCoroutine(CoPostToServer(_serverUrl, data, responseCallback));
        }

        private static void Callback<TResponseBody>(UnityEngine.WWW www, Action<NetworkRequestStatus, IPacketHeader,
            TResponseBody> responseCallback, bool isTimedOut) where TResponseBody : ResponseBodyBase
        {
            // Stays Failed unless a branch below sets it. A parse failure on a good download
            // reaches the final callback with PacketStreamError or Failed.
            NetworkRequestStatus status = NetworkRequestStatus.Failed;
            
            if (!isTimedOut && string.IsNullOrEmpty(www.error))
            {
                // First of all we can get the raw response bytes..
                var responseBytes = www.bytes;

                IPacket packet = null;

                try
                {
                    // Here is where the packet is de-serialized
                    packet = Packet.CreatePacketForReceiving(responseBytes, 0, responseBytes.Length);

                    status = NetworkRequestStatus.Ok;
                }
                catch (PacketSerializationException error)
                {
                    // Parse error!
                    status = NetworkRequestStatus.PacketStreamError;
                    Debug.LogFatal("[FATAL] Packet error:{0}", error.InnerException != null ? error.InnerException.StackTrace : error.StackTrace);

                }
                catch
                {
                    Debug.LogError("[ERROR] Other error");
                    status = NetworkRequestStatus.Failed;
                }

                try
                {
                    // The cast to TResponseBody is done here. If it throws, the exception is
                    // rethrown to the coroutine and no callback runs.
                    if (status == NetworkRequestStatus.Ok)
                    {
                        // The vast majority of responses are dealt with here
                        responseCallback(NetworkRequestStatus.Ok, packet.Header, (TResponseBody)packet.Body);
                        return;
                    }
                }
                catch
                {
                    throw;
                }
                
            }
            else
            {
                var error = www.error;
                // Replaces the text so the Contains checks below never run on a null error when
                // only the timeout flag is set.
                if (isTimedOut)
                    error = "timeout";

         
                Debug.LogDebug("Request failed with error '{0}'", www.error);
                // The checks run in order, and the timeout flag wins last. For example, an error
                // "couldn't connect to host" with no timeout gives ConnectFailed. Any unmatched
                // text leaves Failed.
                if (error.Contains("couldn't connect"))
                    status = NetworkRequestStatus.ConnectFailed;
                if (error.Contains("empty response"))
                    status = NetworkRequestStatus.TimedOut;
                if (isTimedOut)
                    status = NetworkRequestStatus.TimedOut;
            }

            responseCallback(status, null, default(TResponseBody));
        }


        private IEnumerator CoPostToServer<TResponseBody>(string serverUrl, byte[] data, Action<NetworkRequestStatus,
            IPacketHeader, TResponseBody> responseCallback) where TResponseBody : ResponseBodyBase, new()
        {
            // With session id "abc", a URL "X" becomes "X/s/abc".
            var sessionId = NetworkManager.TryLoadSessionId();
            if (!string.IsNullOrEmpty(sessionId))
                serverUrl = string.Format("{0}/s/{1}", serverUrl, sessionId);
            var requestTime = UnityEngine.Time.realtimeSinceStartup;
            var timedOut = false;
            var www = new UnityEngine.WWW(serverUrl, data);
            var requestFinishTime = UnityEngine.Time.realtimeSinceStartup;
            var responseTime = requestTime;
            // The timeout only sets a flag. The loop keeps yielding once per frame until the
            // download reports done, so timedOut reflects the total elapsed time.
            while (!www.isDone)
            {
                // requestFinishTime stops advancing once the upload completes. responseTime keeps
                // advancing afterwards, so the two logged spans split upload time from wait time.
                if (www.uploadProgress < 1f)
                {
                    requestFinishTime = UnityEngine.Time.realtimeSinceStartup;
                }
                else
                {
                    responseTime = UnityEngine.Time.realtimeSinceStartup;
                }
                timedOut = UnityEngine.Time.realtimeSinceStartup - requestTime >= ServerConnection.TimeOut;
                yield return null;
            }
            if (!timedOut && string.IsNullOrEmpty(www.error))
            {
                // The session id is stored only from successful replies.
                NetworkManager.TrySaveSessionId(www);
                Debug.LogDebug("[DEBUG] Request/Response time:{0:0.0} / {1:0.0} ms", requestFinishTime - requestTime,
                    responseTime - requestFinishTime);
            }
            Callback(www, responseCallback, timedOut);
            StartCoroutine(CoWWWDisposeHelper(www));
        }

        private IEnumerator CoWWWDisposeHelper(UnityEngine.WWW toDispose)
        {
            if (toDispose != null)
            {
                while (!toDispose.isDone)
                {
                    yield return null;
                }
                toDispose.Dispose();
            }
        }
    }
}
