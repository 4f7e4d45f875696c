/*
 * Wraps the backpack server commands as coroutines: fetching the item inventory, selling items or
 * equipment, using an item, opening treasure boxes and expanding the equipment bag. Each Co method
 * builds a request body and waits on the inherited CoSendRequest coroutine with a matching
 * callback. It then yields the error code held under that command in LastGameErrorCodeByCommand.
 * Every callback returns at once on a non-Ok transport status, and only the fetch and treasure-box
 * callbacks pass data on, to GameManager.Instance.BackpackLogic.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Net;
using Dalnolio.Pokemon.ServerClientShared.Net.Request;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Networking
{
    public class BackpackNetworking : NetworkingBase
    {
        public BackpackNetworking() : base()
        {

        }

        /// <summary>
        /// The request body is an EmptyRequest, so nothing is sent besides the command. Because the
        /// first yield waits for the started send coroutine to finish, the second yield hands the
        /// caller the code stored for GetItems, and a caller reads the outcome from the last value
        /// the enumerator yields.
        /// </summary>
        internal IEnumerator CoGetItems()
        {
            yield return StartCoroutine(CoSendRequest<GetItemsResponse>(CommandCodes.GetItems,
               new EmptyRequest(), GetItemsCallback));

            yield return LastGameErrorCodeByCommand[CommandCodes.GetItems];
        }

        /// <summary>
        /// On a transport failure the current inventory is left as it is. On Ok status the whole
        /// response goes to BackpackLogic.SetItemInventory without a check of response.Result,
        /// unlike the treasure-box callback, which checks both.
        /// </summary>
        private void GetItemsCallback(NetworkRequestStatus status, IPacketHeader header, GetItemsResponse response)
        {
            if (status != NetworkRequestStatus.Ok)
                return;

            GameManager.Instance.BackpackLogic.SetItemInventory(response);
        }

        /// <summary>
        /// Each TemplateWithCount entry pairs an item template with a quantity, and the list is
        /// placed into the request as given.
        /// </summary>
        internal IEnumerator CoSellItems(List<TemplateWithCount> pitems)
        {
            SellItemsRequest request = new SellItemsRequest()
            {
                Items = pitems,
            };

            yield return StartCoroutine(CoSendRequest<SellItemsResponse>(CommandCodes.SellItems,
               request, SellItemsCallback));

            yield return LastGameErrorCodeByCommand[CommandCodes.SellItems];
        }

        private void SellItemsCallback(NetworkRequestStatus status, IPacketHeader header, SellItemsResponse response)
        {
            if (status != NetworkRequestStatus.Ok)
                return;

            if (response.Result == GameErrorCode.Ok)
            {
            }
        }

        /// <summary>
        /// Only the template id travels in the request, so no quantity is sent for the item being
        /// used.
        /// </summary>
        internal IEnumerator CoUseItems(string ptemplateid)
        {
            SimpleTemplateIdRequest request = new SimpleTemplateIdRequest()
            {
                TemplateId = ptemplateid,
            };

            yield return StartCoroutine(CoSendRequest<UseItemsResponse>(CommandCodes.UseItems,
               request, UseItemsCallback));

            yield return LastGameErrorCodeByCommand[CommandCodes.UseItems];
        }

        private void UseItemsCallback(NetworkRequestStatus status, IPacketHeader header, UseItemsResponse response)
        {
            if (status != NetworkRequestStatus.Ok)
                return;

            if (response.Result == GameErrorCode.Ok)
            {
                
            }
        }

        /// <summary>
        /// pcount is a byte, so one call can ask for 0 to 255 boxes of the given template.
        /// </summary>
        internal IEnumerator CoOpenTreasureBox(String ptemplateid, byte pcount)
        {
            OpenTreasureBoxRequest request = new OpenTreasureBoxRequest()
            {
                TemplateId = ptemplateid,
                Count = pcount
            };

            yield return StartCoroutine(CoSendRequest<OpenTreasureBoxResponse>(CommandCodes.OpenTreasureBox,
               request, OpenTreasureBoxCallback));

            yield return LastGameErrorCodeByCommand[CommandCodes.OpenTreasureBox];
        }

        /// <summary>
        /// There are two gates: transport status first, then the game result.
        /// BackpackLogic.OpenTreasureBoxCallback therefore only sees responses whose Result is Ok;
        /// a refused open returns here with the backpack untouched.
        /// </summary>
        private void OpenTreasureBoxCallback(NetworkRequestStatus status, IPacketHeader header, OpenTreasureBoxResponse response)
        {
            if (status != NetworkRequestStatus.Ok)
                return;

            if (response.Result != GameErrorCode.Ok)
                return;

            GameManager.Instance.BackpackLogic.OpenTreasureBoxCallback(response);
        }

        /// <summary>
        /// The request carries no data. The caller learns whether the bag grew only from the final
        /// yield of the code stored under ExpandPlayerEquipmentBag.
        /// </summary>
        internal IEnumerator CoExpandPlayerEquipmentBag()
        {
            EmptyRequest request = new EmptyRequest();

            yield return StartCoroutine(CoSendRequest<ExpandBagResponse>(CommandCodes.ExpandPlayerEquipmentBag,
               request, this.ExpandPlayerEquipmentBagCallback));

            yield return LastGameErrorCodeByCommand[CommandCodes.ExpandPlayerEquipmentBag];
        }

        private void ExpandPlayerEquipmentBagCallback(NetworkRequestStatus status, IPacketHeader header, ExpandBagResponse response)
        {
            if (status != NetworkRequestStatus.Ok)
                return;

            if (response.Result == GameErrorCode.Ok)
            {
            }
        }

        /// <summary>
        /// Sells many equipment pieces, named by Guid, in one BatchSellEquipments request. The
        /// reply is parsed as a SimpleGameMoneyResponse.
        /// </summary>
        internal IEnumerator CoSellPlayerEquipments(List<Guid> pids)
        {
            BatchSellEquipmentsRequest request = new BatchSellEquipmentsRequest()
            {
                EquipmentIds = pids
            };

            yield return StartCoroutine(CoSendRequest<SimpleGameMoneyResponse>(CommandCodes.BatchSellEquipments,
               request, SellPlayerEquipmentsCallback));

            yield return LastGameErrorCodeByCommand[CommandCodes.BatchSellEquipments];
        }

        private void SellPlayerEquipmentsCallback(NetworkRequestStatus status, IPacketHeader header, SimpleGameMoneyResponse response)
        {
            if (status != NetworkRequestStatus.Ok)
                return;

            if (response.Result == GameErrorCode.Ok)
            {
            }
        }

        protected override TResponseBody GetFakeResponseBodyForTest<TResponseBody>(CommandCodes command, PacketBodyBase requestPacketBody)
        {
            throw new NotImplementedException();
        }

    }
}
