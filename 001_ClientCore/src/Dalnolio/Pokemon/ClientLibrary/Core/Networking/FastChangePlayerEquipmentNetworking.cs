/*
 * Sends a one-tap equipment change for a list of FastChangePlayerEquipmentInfo entries as a
 * coroutine, and on success passes the ErrorCodeResponse to GameManager.Instance.AutoDressLogic.
 * CoSendAutoDressRequest starts the inherited CoSendRequest with GetAutoDressCallback as the
 * callback and waits for it to finish. It then yields the error code recorded for
 * FastChangePlayerEquipment, so a caller stepping the enumerator sees that code last.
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
    public class FastChangePlayerEquipmentNetworking : NetworkingBase
    {
        public FastChangePlayerEquipmentNetworking() { }

        #region Protected Methods

        protected override TResponseBody GetFakeResponseBodyForTest<TResponseBody>(CommandCodes command,
            PacketBodyBase requestPacketBody)
        {
            throw new NotImplementedException();
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// 一鍵換裝請求
        /// </summary>
        /// <param name="dataList">裝備換裝資料列表</param>
        public IEnumerator CoSendAutoDressRequest(List<FastChangePlayerEquipmentInfo<Guid>> dataList)
        {
            var commandCode = CommandCodes.FastChangePlayerEquipment;

            var request = new FastChangePlayerEquipmentRequest();
            request.PlayerEquipmentInfos = dataList;
            yield return StartCoroutine(CoSendRequest<ErrorCodeResponse>(commandCode, request,
                GetAutoDressCallback));
            // This line is reached only after the send coroutine above finishes. The value comes
            // from the per-command table, not from the response passed to the callback.
            yield return LastGameErrorCodeByCommand[commandCode];
        }

        /// <summary>
        /// 一鍵換裝成功
        /// </summary>
        private void GetAutoDressCallback(NetworkRequestStatus status, IPacketHeader header, ErrorCodeResponse response)
        {
            // AutoDressLogic is updated only when both the protocol status and the game result are
            // Success. Any other combination returns without touching client state.
            if (header.StatusCode == ProtocolStatusCodes.Success)
            {
                if (response.Result == GameErrorCode.Success)
                    GameManager.Instance.AutoDressLogic.GetAutoDressData(response);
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
