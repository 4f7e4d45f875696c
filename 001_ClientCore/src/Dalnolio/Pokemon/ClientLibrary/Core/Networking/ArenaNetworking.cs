/*
 * Sends arena commands and applies their results on the client. Each Co… coroutine sends one
 * command through the base class's CoSendRequest and waits for it to finish. It then yields the
 * value stored under that command in LastGameErrorCodeByCommand, so the caller can read the
 * outcome as the coroutine's second yielded value. Each paired callback changes nothing unless
 * both the protocol header status and the response's Result are Success; when both are, it hands
 * data to GameManager.Instance.ArenaLogic.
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

namespace Dalnolio.Pokemon.ClientLibrary.Core.Networking
{
    public class ArenaNetworking : NetworkingBase
    {
        /// <summary>
        /// Returns the default value for every command and request body, so this class supplies no
        /// fake response bodies for tests.
        /// </summary>
        protected override TResponseBody GetFakeResponseBodyForTest<TResponseBody>(CommandCodes command, PacketBodyBase requestPacketBody)
        {
            return default;
        }

        internal IEnumerator CoGetArenaInfoRequest()
        {
            // The error code is read on the next line only after this nested coroutine has
            // completed, so it is taken once the request has finished.
            yield return StartCoroutine(CoSendRequest<EnterArenaResponse>(CommandCodes.CommandArenaEnter, new EmptyRequest(), GetArenaInfoCallback));
            yield return LastGameErrorCodeByCommand[CommandCodes.CommandArenaEnter];

        }

        /// <summary>
        /// Two checks guard the update: a header status other than Success, or a Result other than
        /// Success, leaves the arena data unchanged. The status argument is not examined.
        /// </summary>
        void GetArenaInfoCallback(NetworkRequestStatus status, IPacketHeader header, EnterArenaResponse response)
        {
            if (header.StatusCode == ProtocolStatusCodes.Success)
            {
                if (response.Result != GameErrorCode.Success) return;
                GameManager.Instance.ArenaLogic.SetArenaDataFromServer(response);
            }
        }
        internal IEnumerator CoFightWithPlayerRequest(Guid id)
        {
            // The opponent's Guid is the only field sent with this command.
            var request = new SimpleGuidRequest() { Id = id };
            yield return StartCoroutine(CoSendRequest<FightWithPlayerResponse>(CommandCodes.CommandArenaFightWith, request, GetFightWithPlayerResponseCallback));
            yield return LastGameErrorCodeByCommand[CommandCodes.CommandArenaFightWith];
        }
        void GetFightWithPlayerResponseCallback(NetworkRequestStatus status, IPacketHeader header, FightWithPlayerResponse response)
        {
            if (header.StatusCode == ProtocolStatusCodes.Success)
            {
                if (response.Result != GameErrorCode.Success) return;
                // The whole response is passed on, so ArenaLogic decides which parts of the fight
                // result to use.
                GameManager.Instance.ArenaLogic.SetFightResult(response);
            }
        }
        /// <summary>
        /// 获得玩家的挑战记录
        /// </summary>
        internal IEnumerator CoGetFightWithPlayerRecordsRequest()
        {
            // The request body is empty because the command alone identifies what is asked for.
            yield return StartCoroutine(CoSendRequest<GetFightWithPlayerRecordsResponse>(CommandCodes.CommandArenaFightWithRecord, new EmptyRequest(), GetFightWithPlayerRecordsResponseCallback));
            yield return LastGameErrorCodeByCommand[CommandCodes.CommandArenaFightWithRecord];

        }
        void GetFightWithPlayerRecordsResponseCallback(NetworkRequestStatus status, IPacketHeader header, GetFightWithPlayerRecordsResponse response)
        {
            if (header.StatusCode == ProtocolStatusCodes.Success)
            {
                if (response.Result != GameErrorCode.Success) return;
                // Only the FightWithPlayerEntities collection is passed, not the response itself.
                GameManager.Instance.ArenaLogic.FightRecoresResult(response.FightWithPlayerEntities);
            }
        }

        /// <summary>
        /// 请求打开商店
        /// </summary>
        internal IEnumerator CoOpenArenaShopRequest()
        {
            // This and the automatic refresh both receive a GetArenaShopItemsResponse. They are
            // told apart only by the command code and by which ArenaLogic handler their callback
            // calls.
            yield return StartCoroutine(CoSendRequest<GetArenaShopItemsResponse>(CommandCodes.CommandArenaEnterShop, new EmptyRequest(), SetOpenArenaShopCallback));
            yield return LastGameErrorCodeByCommand[CommandCodes.CommandArenaEnterShop];
        }

        void SetOpenArenaShopCallback(NetworkRequestStatus status, IPacketHeader header, GetArenaShopItemsResponse response)
        {
            if (header.StatusCode == ProtocolStatusCodes.Success)
            {
                if (response.Result != GameErrorCode.Success) return;
                GameManager.Instance.ArenaLogic.OpenArenaShopResult(response);
            }
        }

        /// <summary>
        /// 自动刷新打开竞技场商店
        /// </summary>
        internal IEnumerator CoAutoRefreshArenaShop()
        {
            // Uses CommandArenaAutoRequestArenaShop, so its result is stored and read under that
            // key, not under CommandArenaEnterShop.
            yield return StartCoroutine(CoSendRequest<GetArenaShopItemsResponse>(CommandCodes.CommandArenaAutoRequestArenaShop, new EmptyRequest(), AutoRefreshArenaShopCallback));
            yield return LastGameErrorCodeByCommand[CommandCodes.CommandArenaAutoRequestArenaShop];
        }

        void AutoRefreshArenaShopCallback(NetworkRequestStatus status, IPacketHeader header, GetArenaShopItemsResponse response)
        {
            if (header.StatusCode == ProtocolStatusCodes.Success)
            {
                if (response.Result != GameErrorCode.Success) return;
                GameManager.Instance.ArenaLogic.AutoRefreshArenaShopResult(response);
            }
        }

        /// <summary>
        /// 手动刷新竞技场商店信息
        /// </summary>
        internal IEnumerator CoManualRefreshArenaShop()
        {
            // The manual refresh has its own response type, ManualRefreshArenaShopItemsResponse,
            // unlike the two shop-opening requests.
            yield return StartCoroutine(CoSendRequest<ManualRefreshArenaShopItemsResponse>(CommandCodes.CommandArenaRefreshShop, new EmptyRequest(), ManualRefreshArenaShopCallback));
            yield return LastGameErrorCodeByCommand[CommandCodes.CommandArenaRefreshShop];
        }
        void ManualRefreshArenaShopCallback(NetworkRequestStatus status, IPacketHeader header, ManualRefreshArenaShopItemsResponse response)
        {
            if (header.StatusCode == ProtocolStatusCodes.Success)
            {
                if (response.Result != GameErrorCode.Success) return;
                GameManager.Instance.ArenaLogic.ManualRefreshArenaShopResult(response);
            }
        }

        /// <summary>
        /// 竞技场购买商品
        /// </summary>
        internal IEnumerator CoBuyArenaShop(byte position)
        {
            // Position is a byte, so only slot values from 0 to 255 can be sent.
            var request = new BuyItemsRequest() { Position = position };
            yield return StartCoroutine(CoSendRequest<BuyArenaItemsResponse>(CommandCodes.CommandArenaPurchaseArenaGoods, request, BuyArenaItemCallback));
            yield return LastGameErrorCodeByCommand[CommandCodes.CommandArenaPurchaseArenaGoods];
        }

        void BuyArenaItemCallback(NetworkRequestStatus status, IPacketHeader header, BuyArenaItemsResponse response)
        {
            if (header.StatusCode == ProtocolStatusCodes.Success)
            {
                if (response.Result != GameErrorCode.Success) return;
                // BuyArenaItemResult is called only for a successful purchase; a failed purchase
                // is seen only through the yielded error code.
                GameManager.Instance.ArenaLogic.BuyArenaItemResult(response);
            }
        }

        /// <summary>
        /// 领取竞技场排名奖励
        /// </summary>
        internal IEnumerator CoGetArenaRankAward()
        {
            // ErrorCodeResponse is used here, so the reply carries a result code rather than item
            // or rank data.
            yield return StartCoroutine(CoSendRequest<ErrorCodeResponse>(CommandCodes.CommandArenaGetArenaRewards, new EmptyRequest(), GetArenaRankAwardCallback));
            yield return LastGameErrorCodeByCommand[CommandCodes.CommandArenaGetArenaRewards];
        }

        /// <summary>
        /// Nothing is updated even on success, so callers learn the outcome only from the error
        /// code that CoGetArenaRankAward yields.
        /// </summary>
        void GetArenaRankAwardCallback(NetworkRequestStatus status, IPacketHeader header, ErrorCodeResponse response)
        {
            if (header.StatusCode == ProtocolStatusCodes.Success)
            {
                if (response.Result != GameErrorCode.Success) return;
            }
        }
    }
}
