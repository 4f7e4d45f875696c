/*
 * Sends three recharge-related requests: one gets order and payment parameters for a product, one
 * buys a VIP box, and one queries the card validity period. Successful replies go to the recharge
 * logic on the game manager. Each coroutine builds its request, waits for the base class's
 * CoSendRequest to finish, then yields the error code stored for its command. The callbacks here
 * gate on the packet header's StatusCode rather than the status argument, and then on
 * response.Result being Success.
 */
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
    public class RechargeNetworking : NetworkingBase
    {
        /// <summary>
        /// Returns the response type's default, so no fake body is produced for tests.
        /// </summary>
        protected override TResponseBody GetFakeResponseBodyForTest<TResponseBody>(Net.CommandCodes command, Net.PacketBodyBase requestPacketBody)
        {
            return default(TResponseBody);
        }

        #region 发送请求支付密钥


        /// <summary>
        /// 请求支付密钥
        /// </summary>
        internal IEnumerator CoGetPayOrderIdAndPaySecret(string productId)
        {
            // The product id travels in the request's Name field.
            var request = new SimpleStringRequest {Name = productId};
            yield return StartCoroutine(CoSendRequest<GetRechargeInfoResponse>(Net.CommandCodes.Client_GetRechargeInfo, request,
                GetPaySecretCallback));
            yield return LastGameErrorCodeByCommand[Net.CommandCodes.Client_GetRechargeInfo];
        }

        private void GetPaySecretCallback(NetworkRequestStatus status, Net.IPacketHeader header,
            GetRechargeInfoResponse response)
        {
            // The header's protocol status is checked before the body's result, so the body's
            // fields are read only after the header reports Ok.
            if (header.StatusCode != ProtocolStatusCodes.Ok) return;
            if (response.Result != GameErrorCode.Success) return;

            // Four values from the response are handed over in one call: the custom order number,
            // the SDK order number, the access key and the submit time.
            GameManager.Instance.RechargeLogic.SetPayParams(response.CustomOrderNumber, response.SDKOrderNumber, response.AccessKey,
                response.SubmitTime);
        }


        #endregion


        #region 请求神秘礼包
        internal IEnumerator CoSendBuyVipBox(string vipBoxId)
        {
            // The VIP box id is sent in the Name field, the same way as the product id above.
            var request = new SimpleStringRequest { Name = vipBoxId };
            yield return StartCoroutine(CoSendRequest<BuyVipBoxResponse>(Net.CommandCodes.Client_BuyVipBox, request,
                BuyVipBoxCallback));
            yield return LastGameErrorCodeByCommand[Net.CommandCodes.Client_BuyVipBox];
        }

        private void BuyVipBoxCallback(NetworkRequestStatus status, Net.IPacketHeader header,
            BuyVipBoxResponse response)
        {
            if (header.StatusCode != ProtocolStatusCodes.Ok) return;
            if (response.Result != GameErrorCode.Success) return;

            GameManager.Instance.RechargeLogic.UseMoneyAndGetVipBoxData(response);
        }
        #endregion

        #region 请求月卡有效期
        internal IEnumerator CoSendGetCardValidPeriod()
        {
            var request = new EmptyRequest();
            // No input is needed, and the reply is a plain string response.
            yield return StartCoroutine(CoSendRequest<SimpleStringResponse>(Net.CommandCodes.Client_GetCardValidPeriod, request, GetCardValidPeriodCallback));
            yield return LastGameErrorCodeByCommand[Net.CommandCodes.Client_GetCardValidPeriod];
        }
        private void GetCardValidPeriodCallback(NetworkRequestStatus status, Net.IPacketHeader header, SimpleStringResponse response)
        {
            if (header.StatusCode != ProtocolStatusCodes.Ok) return;
            if (response.Result != GameErrorCode.Success) return;
            // The whole string response is passed on for the recharge logic to interpret.
            GameManager.Instance.RechargeLogic.GetCardValidPeriodData(response);
        }
        #endregion
    }
}
