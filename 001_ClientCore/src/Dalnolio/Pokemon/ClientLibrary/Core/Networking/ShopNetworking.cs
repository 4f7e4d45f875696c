/*
 * Runs the shop's server requests and applies successful replies to the shop logic. Each public
 * coroutine builds a request body and waits on CoSendRequest from NetworkingBase with a matching
 * private callback. Each callback forwards to GameManager.Instance.ShopLogic only when the header
 * status is Ok and the response's Result is GameErrorCode.Ok. Otherwise the reply is dropped. None
 * of the callbacks reads the status argument.
 */
using System.Collections;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Net;
using Dalnolio.Pokemon.ServerClientShared.Net.Request;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;
using Debug = Dalnolio.Pokemon.ClientLibrary.Core.DebugTools.DebugLog;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Networking
{
    public class ShopNetworking : NetworkingBase
    {
        #region GetShopItemRequest

        public ShopNetworking()
        {
        }

        /// <summary>
        /// Yields the type's default value, so no fake shop body is supplied for tests.
        /// </summary>
        protected override TResponseBody GetFakeResponseBodyForTest<TResponseBody>(CommandCodes command,
          PacketBodyBase requestPacketBody)
        {
            return default(TResponseBody);
        }

        /// <summary>
        /// Uses an empty body, because the server identifies the player from the session, not from
        /// request fields.
        /// </summary>
        public IEnumerator CoGetShopRequest()
        {
            yield return StartCoroutine(CoSendRequest<GetShopItemsResponse>(CommandCodes.GetShopItems,
               new EmptyRequest(), GetShopCallback));
        }


        private void GetShopCallback(NetworkRequestStatus status, Dalnolio.Pokemon.ServerClientShared.Net.IPacketHeader header, GetShopItemsResponse response)
        {
            // The header check comes first. A protocol-level failure skips the body entirely, even
            // before Result is read.
            if (header.StatusCode == ProtocolStatusCodes.Ok)
            {
                if (response.Result != GameErrorCode.Ok) return;
                GameManager.Instance.ShopLogic.SetShopFromSever(response);
            }

        }
        #endregion

        #region BuyShopItem
        /// <summary>
        /// The position is a byte, so only slots 0 to 255 can be addressed.
        /// </summary>
        public IEnumerator CoBuyShopItems(byte position)
        {
            var body = new BuyItemsRequest
            {
                Position = position
            };

            yield return StartCoroutine(CoSendRequest<BuyItemsResponse>(CommandCodes.BuyShopItems,
               body, BuyShopCallback));
        }

        private void BuyShopCallback(NetworkRequestStatus status, Dalnolio.Pokemon.ServerClientShared.Net.IPacketHeader header, BuyItemsResponse response)
        {
            if (header.StatusCode == ProtocolStatusCodes.Ok)
            {
                if (response.Result != GameErrorCode.Ok) return;
                GameManager.Instance.ShopLogic.BuyItemResponse(response);
            }

        }
        #endregion

        #region ManualRefreshShopItem
        public IEnumerator CoManualRefreshShopItems()
        {
            yield return StartCoroutine(CoSendRequest<ManualRefreshShopItemsResponse>(CommandCodes.ManualRefreshShopItem,
              new EmptyRequest(), ManualRefreshShopItemsCallback));
        }

        private void ManualRefreshShopItemsCallback(NetworkRequestStatus status, Dalnolio.Pokemon.ServerClientShared.Net.IPacketHeader header, ManualRefreshShopItemsResponse response)
        {
            if (header.StatusCode == ProtocolStatusCodes.Ok)
            {
                if (response.Result != GameErrorCode.Ok) return;
                GameManager.Instance.ShopLogic.ManualRefreshShopResponse(response);
            }
        }
        #endregion

        #region AutoRefreshTimer
        /// <summary>
        /// Sends the same GetShopItems command as CoGetShopRequest, but its last yielded value is
        /// the LastGameErrorCodeByCommand entry for that command. That value is read after the
        /// request completes, so a caller stepping through the coroutine can see the outcome.
        /// </summary>
        public IEnumerator CoAutoRefreshShop()
        {
            yield return StartCoroutine(CoSendRequest<GetShopItemsResponse>(CommandCodes.GetShopItems,
              new EmptyRequest(), AutoRefreshShopItemsCallback));
            yield return LastGameErrorCodeByCommand[CommandCodes.GetShopItems];
        }

        private void AutoRefreshShopItemsCallback(NetworkRequestStatus status, Dalnolio.Pokemon.ServerClientShared.Net.IPacketHeader header, GetShopItemsResponse response)
        {
           // Applies the reply the same way as GetShopCallback, through SetShopFromSever.
           if (header.StatusCode == ProtocolStatusCodes.Ok)
            {
                if (response.Result != GameErrorCode.Ok) return;
                GameManager.Instance.ShopLogic.SetShopFromSever(response);
            }
        }
        #endregion

        #region CoBuyMoney
        public IEnumerator CoBuyMoney(byte count)
        {
            // The count travels as the single byte Value of the request, limited to 0 to 255.
            var request = new SimpleByteRequest
            {
                Value = count
            };
            yield return StartCoroutine(CoSendRequest<BuyGameMoneyResponse>(CommandCodes.UseBeansToBuyGameMoney,
            request, CoBuyMoneyCallback));
        }

        private void CoBuyMoneyCallback(NetworkRequestStatus status, Dalnolio.Pokemon.ServerClientShared.Net.IPacketHeader header, BuyGameMoneyResponse response)
        {
            if (header.StatusCode == ProtocolStatusCodes.Ok)
            {
                if (response.Result != GameErrorCode.Ok) return;
                GameManager.Instance.ShopLogic.BuyGameMoneyResponse(response);
            }
        }
        #endregion

        #region Cheat
        /// <summary>
        /// Sends an empty body with BuyAllShopItems. The reply reuses BuyItemsResponse but goes to
        /// a separate ShopLogic handler.
        /// </summary>
        public IEnumerator CoBuyAllShopItems()
        {
            yield return StartCoroutine(CoSendRequest<BuyItemsResponse>(CommandCodes.BuyAllShopItems,
            new EmptyRequest(), BuyAllShopItemsCallback));
        }

        private void BuyAllShopItemsCallback(NetworkRequestStatus status, Dalnolio.Pokemon.ServerClientShared.Net.IPacketHeader header, BuyItemsResponse response)
        {
            if (header.StatusCode == ProtocolStatusCodes.Ok)
            {
                if (response.Result != GameErrorCode.Ok) return;
                GameManager.Instance.ShopLogic.BuyAllShopItemsCallback(response);
            }
        }
        #endregion
    }
}
