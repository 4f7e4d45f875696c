/*
 * Claims a single red envelope identified by a Guid. The coroutine sends the id in a
 * SimpleGuidRequest, waits for the base class's send to complete, then yields the error code
 * recorded for that command. The callback passes the response to the red envelope logic only when
 * both the request status and the response result indicate success.
 */
using System;
using System.Collections;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Net;
using Dalnolio.Pokemon.ServerClientShared.Net.Request;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;
using Net = Dalnolio.Pokemon.ServerClientShared.Net;


namespace Dalnolio.Pokemon.ClientLibrary.Core.Networking
{
    public class RedEnvelopeNetworking : NetworkingBase
    {
        #region 获取红包奖励

        internal IEnumerator CoGetRedEnvelope(Guid guid)
        {
            var request = new SimpleGuidRequest {Id = guid};
            yield return StartCoroutine(CoSendRequest<GetRedEnvelopeResponse>(Net.CommandCodes.Client_GetRedEnvelope, request, GetRedEnvelopeCallback));
            yield return LastGameErrorCodeByCommand[Net.CommandCodes.Client_GetRedEnvelope];
        }

        private void GetRedEnvelopeCallback(NetworkRequestStatus status, Net.IPacketHeader header, GetRedEnvelopeResponse response)
        {
            // A failed request or a non-success result leaves the red envelope logic untouched.
            if (status != NetworkRequestStatus.Ok) return;
            if (response.Result != GameErrorCode.Success) return;

            GameManager.Instance.RedEnvelopeLogic.GetRedEnvelopeCallback(response);
        }

        #endregion


        /// <summary>
        /// Returns the default for the response type, so no fake response is supplied.
        /// </summary>
        protected override TResponseBody GetFakeResponseBodyForTest<TResponseBody>(Net.CommandCodes command, Net.PacketBodyBase requestPacketBody)
        {
            return default(TResponseBody);
        }
    }
}
