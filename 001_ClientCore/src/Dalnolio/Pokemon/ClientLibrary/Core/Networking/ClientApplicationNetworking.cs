/*
 * Runs the client's opening exchange with a server and forwards assertion messages to it. Each
 * public coroutine starts the inherited CoSendRequest coroutine for one command code and waits for
 * it to finish. It then yields the error code stored for that command in
 * LastGameErrorCodeByCommand, so a caller stepping through it gets the outcome as the last yielded
 * value. HelloCallback handles the Hello reply and writes connection permissions, core settings,
 * server time and announcement text into shared singletons used elsewhere in the client.
 */
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using System.Collections;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Net;
using Dalnolio.Pokemon.ServerClientShared.Net.Request;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;
using Dalnolio.Pokemon.ServerClientShared.Core;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Networking
{
    public class ClientApplicationNetworking  : NetworkingBase
    {
        public ClientApplicationNetworking ( )
        {
        }

        #region CoHello
        public IEnumerator CoHello ( )
        {
            yield return StartCoroutine ( CoSendRequest < HelloResponse > ( CommandCodes.Hello , new EmptyRequest ( ) , HelloCallback ) ) ;
            // Read only after the request coroutine has finished, because yielding the result of
            // StartCoroutine makes Unity wait for it.
            yield return LastGameErrorCodeByCommand [ CommandCodes.Hello ] ;
        }
        #endregion

        #region CoSendAssertionMessage
        public IEnumerator CoSendAssertionMessage ( string message )
        {
            // The assertion text travels in the Name field of a SimpleStringRequest.
            yield return StartCoroutine ( CoSendRequest < ErrorCodeResponse > ( CommandCodes.NotifyAssertionMessage , new SimpleStringRequest ( ) { Name = message } , RecordDebugInfoCallback ) ) ;
            yield return LastGameErrorCodeByCommand [ CommandCodes.NotifyAssertionMessage ] ;
        }
        #endregion

        #region RecordDebugInfoCallback
        private void RecordDebugInfoCallback ( NetworkRequestStatus status , IPacketHeader header , ErrorCodeResponse response )
        {

        }
        #endregion

        #region HelloCallback
        private void HelloCallback ( NetworkRequestStatus status , IPacketHeader header , HelloResponse response )
        {
            // Nothing is updated unless the request completed with an Ok status, so the previous
            // permission flags stay in place.
            if ( status != NetworkRequestStatus.Ok )
                return;

            NetworkManager.Instance.IsCurrentServerAllowConnect = response.AllowedToConnect ;
            NetworkManager.Instance.IsCurrentServerAllowNewUserConnect = response.AllowedRegister ;

            // Both permission flags are stored before this check, so a refused connection still
            // records whether registration is allowed. The settings, clock, announcement and open
            // time below are applied only when connecting is permitted.
            if ( ! NetworkManager.Instance.IsCurrentServerAllowConnect )
                return;

            OperatorBase.CoreSetting = response.CoreSetting ;

            // Records which server supplied the core settings just assigned, using the id of the
            // current server template.
            NetworkManager.Instance.CoreSettingProviderServerId = NetworkManager.Instance.CurrentServerTemplate.ServerId ;
            GameManager.Instance.ServerTimerLogic.SyncTimeWithServer ( response.ServerTime ) ;
            Game.PlayerLogic.AnnounceText = response.Announcement ;
            Game.MagnificentMatchLogic.ServerOpenTime = response.ServerOpenTime ;
        }
        #endregion
    }
}
