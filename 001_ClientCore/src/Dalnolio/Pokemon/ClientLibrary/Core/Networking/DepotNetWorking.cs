/*
 * Sends the depot requests for expanding storage and for a wonder trade, and passes successful
 * replies to the depot logic held by GameManager. Each public coroutine builds its request, waits
 * on the inherited CoSendRequest coroutine with a callback bound to the command, and then yields
 * the error code recorded for that command. The callbacks act only when the packet header reports
 * a Normal status and the response carries NoError. In every other case they leave client state
 * unchanged.
 */
using System.Collections;
using System.Collections.Generic;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Net;
using Dalnolio.Pokemon.ServerClientShared.Net.Request;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Networking
{
    public class DepotNetWorking : NetworkingBase
    {
        #region DepotNetWorking
        public DepotNetWorking ( )
        {
        }
        #endregion

        #region GetFakeResponseBodyForTest
        /// <summary>
        /// Returns default(TResponseBody) whatever the command or request, which is null when the
        /// response type is a class.
        /// </summary>
        protected override TResponseBody GetFakeResponseBodyForTest < TResponseBody > ( CommandCodes command , PacketBodyBase requestPacketBody )
        {
            TResponseBody lTResponseBody = default ( TResponseBody ) ;

            return lTResponseBody ;
        }
        #endregion

        #region CoSendExpandDepot
        public IEnumerator CoSendExpandDepot ( )
        {
            EmptyRequest request = new EmptyRequest();
            // Expanding the depot goes out under the ExpandBag command and expects an
            // ExpandBagResponse. No data is needed, so an EmptyRequest is sent.
            yield return StartCoroutine ( CoSendRequest < ExpandBagResponse > ( CommandCodes.ExpandBag , request , GetExpandDepot ) ) ;
            yield return LastGameErrorCodeByCommand [ CommandCodes.ExpandBag ] ;
        }
        #endregion

        #region CoSendWonderTrade
        public IEnumerator CoSendWonderTrade ( List < System.Guid > idList )
        {
            // The caller's id list is assigned to Ids as the same reference, without checks, so an
            // empty or null list goes out as given.
            SimpleGuidListRequest lRequest = new SimpleGuidListRequest()
            {
                Ids = idList
            };
            yield return StartCoroutine ( CoSendRequest < WonderTradePokemonResponse > ( CommandCodes.WonderTradePokemon , lRequest , GetWonderTrade ) ) ;
            yield return LastGameErrorCodeByCommand [ CommandCodes.WonderTradePokemon ] ;
        }
        #endregion

        #region GetExpandDepot
        private void GetExpandDepot ( NetworkRequestStatus status , IPacketHeader header , ExpandBagResponse response )
        {
            if(header.StatusCode == ProtocolStatusCodes.Normal)
            {
              // A normal reply that reports any game error stops here, so the depot logic only
              // ever receives successful expand results.
              if ( response.Result != GameErrorCode.NoError )
                    return;
              GameManager.Instance.DepotLogic.GetExpandDepot(response);
            }
        }
        #endregion

        #region GetWonderTrade
        private void GetWonderTrade ( NetworkRequestStatus status , IPacketHeader header , WonderTradePokemonResponse response )
        {
            if ( header.StatusCode == ProtocolStatusCodes.Normal )
            {
                // Same two-stage check as for expansion: the response body is read only when the
                // header status is Normal, and it is passed on only when its result is NoError.
                if ( response.Result != GameErrorCode.NoError )
                    return;
                GameManager.Instance.DepotLogic.GetWonderTrade ( response ) ;
            }
        }
        #endregion
    }
}
