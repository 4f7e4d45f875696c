/*
 * Drives the Destiny Tower exchanges: entering the tower, fighting its boss, auto-fighting the
 * boss and sweeping the tower. Each of the four coroutines sends an EmptyRequest under its own
 * command code, waits on the inherited CoSendRequest coroutine, then yields the error code stored
 * for that command in LastGameErrorCodeByCommand. Each paired callback passes its response to a
 * different setter on the DestinyTowerLogic held by GameManager. It does so only when the header
 * status is Normal and the response result is NoError. The coroutines are internal, so only code
 * in the same assembly can start them.
 */
using System.Collections;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Net;
using Dalnolio.Pokemon.ServerClientShared.Net.Request;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Networking
{
    public class DestinyTowerNetworking : NetworkingBase
    {
        #region DestinyTowerNetworking
        public DestinyTowerNetworking ( ) { }
        #endregion

        #region GetFakeResponseBodyForTest
        /// <summary>
        /// Returns the default value of TResponseBody for every command and request, which is null
        /// for class types.
        /// </summary>
        protected override TResponseBody GetFakeResponseBodyForTest < TResponseBody > ( CommandCodes command , PacketBodyBase requestPacketBody )
        {
            TResponseBody lTResponseBody = default ( TResponseBody ) ;

            return lTResponseBody ;
        }
        #endregion

        #region CoEnterDestinyTower
        internal IEnumerator CoEnterDestinyTower ( )
        {
            // Entering needs no payload; the tower state comes back in the
            // EnterDestinyTowerResponse.
            EmptyRequest request = new EmptyRequest();
            yield return StartCoroutine ( CoSendRequest < EnterDestinyTowerResponse > ( CommandCodes.EnterDestinyTower , request , GetDestinyTowerInfoCallback ) ) ;
            // Read only after the request coroutine has finished, because yielding the result of
            // StartCoroutine makes Unity wait for it.
            yield return LastGameErrorCodeByCommand [ CommandCodes.EnterDestinyTower ] ;
        }

        private void GetDestinyTowerInfoCallback ( NetworkRequestStatus status , IPacketHeader header , EnterDestinyTowerResponse response )
        {
            // A non-Normal header or a game error leaves the tower state as it was. Only a reply
            // passing both checks reaches SetDestinyTowerFromServer.
            if ( header.StatusCode == ProtocolStatusCodes.Normal )
            {
                if ( response.Result != GameErrorCode.NoError )
                    return;
                GameManager.Instance.DestinyTowerLogic.SetDestinyTowerFromServer ( response ) ;
            }
        }
        #endregion

        #region CoFightWithTowerBoss
        internal IEnumerator CoFightWithTowerBoss ( )
        {
            EmptyRequest request = new EmptyRequest();
            // A manual boss fight, sent under FightWithDestinyTowerBoss with a reply handled by
            // GetFightWithBossResult.
            yield return StartCoroutine ( CoSendRequest < FightWithDestinyTowerBossResponse > ( CommandCodes.FightWithDestinyTowerBoss , request , GetFightWithBossResult ) ) ;
            yield return LastGameErrorCodeByCommand [ CommandCodes.FightWithDestinyTowerBoss ] ;
        }

        private void GetFightWithBossResult ( NetworkRequestStatus status , IPacketHeader header , FightWithDestinyTowerBossResponse response )
        {
            if ( header.StatusCode == ProtocolStatusCodes.Normal )
            {
                // A boss fight that returns any game error code is dropped here, so the fight
                // result setter never sees a failed response.
                if ( response.Result != GameErrorCode.NoError )
                    return;
                GameManager.Instance.DestinyTowerLogic.SetFightWithTowerBossFromServer ( response ) ;
            }
        }
        #endregion

        #region CoAutoFightWithTowerBoss
        internal IEnumerator CoAutoFightWithTowerBoss ( )
        {
            EmptyRequest request = new EmptyRequest();
            // Auto-fighting uses its own command and response type, and its callback passes the
            // reply to SetAutoFightAwardItemsFromServer rather than to the manual fight setter.
            yield return StartCoroutine ( CoSendRequest < AutoFightWithDestinyTowerBossResponse > ( CommandCodes.AutoFightWithDestinyTowerBoss , request , GetAutoFightingResult ) ) ;
            yield return LastGameErrorCodeByCommand [ CommandCodes.AutoFightWithDestinyTowerBoss ] ;
        }

        private void GetAutoFightingResult ( NetworkRequestStatus status , IPacketHeader header , AutoFightWithDestinyTowerBossResponse response )
        {
            if ( header.StatusCode == ProtocolStatusCodes.Normal )
            {
                // As with the other tower callbacks, the header status is checked before the
                // response body is read, and the result must be NoError.
                if ( response.Result != GameErrorCode.NoError )
                    return;
                GameManager.Instance.DestinyTowerLogic.SetAutoFightAwardItemsFromServer ( response ) ;
            }
        }
        #endregion

        #region CoSweepDestinyTower
        internal IEnumerator CoSweepDestinyTower ( )
        {
            EmptyRequest request = new EmptyRequest();
            // Sweeping sends no data either; the whole SweepDestinyTowerResponse is handed on once
            // it passes both checks.
            yield return StartCoroutine ( CoSendRequest < SweepDestinyTowerResponse > ( CommandCodes.SweepDestinyTower , request , GetSweepDestinyTower ) ) ;
            yield return LastGameErrorCodeByCommand [ CommandCodes.SweepDestinyTower ] ;
        }

        private void GetSweepDestinyTower ( NetworkRequestStatus status , IPacketHeader header , SweepDestinyTowerResponse response )
        {
            if ( header.StatusCode == ProtocolStatusCodes.Normal )
            {
                // An error result ends the callback without touching DestinyTowerLogic. The caller
                // can still read the command's stored code from the value the coroutine yields
                // last.
                if ( response.Result != GameErrorCode.NoError )
                    return;
                GameManager.Instance.DestinyTowerLogic.SetSweepDestinyTowerFromServer ( response ) ;
            }
        }
        #endregion
    }
}
