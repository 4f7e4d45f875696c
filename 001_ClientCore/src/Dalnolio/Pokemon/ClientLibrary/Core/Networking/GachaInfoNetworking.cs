/*
 * Requests treasure-box info from the server with an empty body and, once the send coroutine
 * finishes, yields the error code stored for that command. Its callback hands the response to the
 * game manager's GachaInfoLogic only when both the protocol status and the game result are
 * Success.
 */
using System.Collections;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Net;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;
using Dalnolio.Pokemon.ServerClientShared.Net.Request;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Networking
{
    public class GachaInfoNetworking : NetworkingBase
    {
        public GachaInfoNetworking()
            : base()
        {

        }

        #region 假資料測試用
        /// <summary>
        /// Supplies no fake data: every command gets default(TResponseBody), which is null for
        /// reference-type responses.
        /// </summary>
        protected override TResponseBody GetFakeResponseBodyForTest<TResponseBody>(CommandCodes command, PacketBodyBase requestPacketBody)
        {
            return default(TResponseBody);
        }
        #endregion 假資料測試用

        /// <summary>
        /// 取得寶箱資訊
        /// </summary>
        public IEnumerator CoGetGachaInfoRequest()
        {
            EmptyRequest _EmptyRequest = new EmptyRequest();
            yield return StartCoroutine(CoSendRequest<GachaSpecialItemsResponse>(CommandCodes.GachaInfo, _EmptyRequest, GetGachaInfoCallback));

            // This runs after the send coroutine ends, so the last value a caller sees from this
            // coroutine is the error code stored under GachaInfo.
            yield return LastGameErrorCodeByCommand[CommandCodes.GachaInfo];
        }

        private void GetGachaInfoCallback(NetworkRequestStatus status, IPacketHeader header, GachaSpecialItemsResponse response)
        {
            if (header.StatusCode == ProtocolStatusCodes.Success)
            {
                if (response.Result == GameErrorCode.Success)
                    Core.Extensions.SingletonMonoBehaviourBase<Managers.GameManager>.Instance.GachaInfoLogic.GetGachaInfoData(response);
            }
        }
    }
}
