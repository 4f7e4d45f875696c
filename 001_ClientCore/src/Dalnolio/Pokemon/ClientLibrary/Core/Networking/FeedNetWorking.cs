/*
 * Sends an experience-potion feeding request for one entity as a coroutine, and on success
 * forwards the EatExpPotionResponse to GameManager.Instance.FeedLogic. CoSendExpPotion builds an
 * EatExpPotionRequest from the Guid and the potion dictionary. It waits on the inherited
 * CoSendRequest with GetExpPotion as the callback, then yields the error code stored for
 * EatExpPotion.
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
    public class FeedNetWorking : NetworkingBase
    {
        public FeedNetWorking() { }

        #region Protected Methods

        protected override TResponseBody GetFakeResponseBodyForTest<TResponseBody>(CommandCodes command,
            PacketBodyBase requestPacketBody) 
        {
            // No fake response is produced; default is null when TResponseBody is a reference
            // type.
            return default(TResponseBody);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// 吃經驗藥水請求
        /// </summary>
        public IEnumerator CoSendExpPotion(Guid guid, Dictionary<string, int> feedDic)
        {
            var commandCode = CommandCodes.EatExpPotion;

            var request = new EatExpPotionRequest();
            request.Id = guid;
            // feedDic is placed on the request as given, with no check here for null or an empty
            // dictionary.
            request.ExpPotions = feedDic;

            yield return StartCoroutine(CoSendRequest<EatExpPotionResponse>(commandCode, request, GetExpPotion));
            yield return LastGameErrorCodeByCommand[commandCode];
        }

        /// <summary>
        /// 吃經驗藥水
        /// </summary>
        private void GetExpPotion(NetworkRequestStatus status, IPacketHeader header, EatExpPotionResponse response)
        {
            // A failed header or a non-Success Result ends the callback silently, so FeedLogic
            // only receives successful responses from this path.
            if (header.StatusCode == ProtocolStatusCodes.Success)
            {
                if (response.Result == GameErrorCode.Success)
                    GameManager.Instance.FeedLogic.GetExpPotion(response);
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
