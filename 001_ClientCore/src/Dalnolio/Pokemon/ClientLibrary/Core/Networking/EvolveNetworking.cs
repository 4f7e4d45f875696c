/*
 * Sends an evolve request for one entity, identified by a Guid, as a coroutine through the
 * inherited CoSendRequest, and hands a successful EvolveResponse to
 * GameManager.Instance.EvolveLogic. CoSendEvolve must be run as a coroutine. It waits for the send
 * coroutine to finish and then yields the error code stored for the PlayerEvolve command, which a
 * caller can read as the enumerator's current value.
 */
#region Using Directives


using System.Collections;
using System.Collections.Generic;


using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Net;
using Dalnolio.Pokemon.ServerClientShared.Net.Request;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;
using System;
#endregion

namespace Dalnolio.Pokemon.ClientLibrary.Core.Networking
{
    public class EvolveNetworking : NetworkingBase
    {
        public EvolveNetworking() { }

        #region Protected Methods

        protected override TResponseBody GetFakeResponseBodyForTest<TResponseBody>(CommandCodes command,
            PacketBodyBase requestPacketBody) 
        {
            // No fake response is produced here; when TResponseBody is a reference type, default
            // is null.
            return default(TResponseBody);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// 進化請求
        /// </summary>
        public IEnumerator CoSendEvolve(Guid guid)
        {
            var commandCode = CommandCodes.PlayerEvolve;

            var request = new SimpleGuidRequest();
            request.Id = guid;

            // Yielding the started coroutine makes this method wait until the send coroutine
            // finishes before it reads the per-command error code.
            yield return StartCoroutine(CoSendRequest<EvolveResponse>(commandCode, request, GetEvolve));
            yield return LastGameErrorCodeByCommand[commandCode];
        }

        /// <summary>
        /// 進化
        /// </summary>
        private void GetEvolve(NetworkRequestStatus status, IPacketHeader header, EvolveResponse response)
        {
            if (header.StatusCode == ProtocolStatusCodes.Success)
            {
                if (response.Result == GameErrorCode.Success)
                    GameManager.Instance.EvolveLogic.GetEvolve(response);
                else
                    return;
            }
            else
            {
                return;
            }
        }

        #endregion
    }
}
