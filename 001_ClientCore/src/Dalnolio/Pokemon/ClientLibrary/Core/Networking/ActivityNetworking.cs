/*
 * Sends activity requests to the server as Unity coroutines and passes successful results on to
 * GameManager.Instance.ActivityLogic. Each coroutine builds a request, runs CoSendRequest with a
 * numeric command code and a matching callback, and then yields the LastGameErrorCodeByCommand
 * entry for that code. A caller driving the coroutine can read that yielded value to learn the
 * outcome. Callbacks fire when the response arrives and forward data only when both the transport
 * check and response.Result report no error. The four award coroutines send the same
 * GetActivityAwardRequest shape and differ only in command code, response type and callback.
 */
using System.Collections;
using UnityEngine;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Net;
using Dalnolio.Pokemon.ServerClientShared.Net.Request;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Networking
{
    public class ActivityNetworking : NetworkingBase
    {
        public ActivityNetworking()
        {
        }
        /// <summary>
        /// Returns default for every command and request, so a test path that relies on fake bodies
        /// gets null for reference-type response bodies.
        /// </summary>
        protected override TResponseBody GetFakeResponseBodyForTest<TResponseBody>(CommandCodes command, PacketBodyBase requestPacketBody)
        {

            return default(TResponseBody);
        }

        internal IEnumerator CoGetActivitiesInfoMation()
        {
            yield return StartCoroutine(
                  CoSendRequest<GetActivityBasicDataResponse>((CommandCodes)401, new EmptyRequest(), GetActivityInfoCallback));

            // Yielded only after the send coroutine has finished, so the caller sees the entry for
            // command 401 as it stands after this request.
            yield return LastGameErrorCodeByCommand[(CommandCodes)401];
        }
        private void GetActivityInfoCallback(
          NetworkRequestStatus status, IPacketHeader header, GetActivityBasicDataResponse response)
        {
            // Unlike the other callbacks, this checks the protocol status in the header rather
            // than the request status. The data string is stored only when both it and the game
            // result are NoError.
            if (header.StatusCode == ProtocolStatusCodes.NoError)
            {
                if (response.Result == ServerClientShared.Definations.GameErrorCode.NoError)
                {
                   
                    GameManager.Instance.ActivityLogic.SetActivityDataFromServer(response.DataString);
                }
            }
        }

        internal IEnumerator CoGetAward(byte type ,int id,string imei)
        {

          
            // The type, id and imei arguments go into the request unchanged, with no checks.
            var content = new GetActivityAwardRequest
            {
                ActivitySerialNumber = id,
                ActivityType = type,
                UniqueId=imei
                
            };
            yield return StartCoroutine(
                 CoSendRequest<ErrorCodeResponse>((CommandCodes)400, content, GetAwardCallback));

            yield return LastGameErrorCodeByCommand[(CommandCodes)400];
        }
        /// <summary>
        /// The body is empty, so this award's outcome is visible only through the error code that
        /// CoGetAward yields afterwards.
        /// </summary>
        private void GetAwardCallback(
         NetworkRequestStatus status, IPacketHeader header, ErrorCodeResponse response)
        {
          
        }


        internal IEnumerator CoGetDragonBoatAward(byte type, int id, string imei)
        {


            var content = new GetActivityAwardRequest
            {
                ActivitySerialNumber = id,
                ActivityType = type,
                UniqueId = imei

            };
            yield return StartCoroutine(
                 CoSendRequest<SimpleStringResponse>((CommandCodes)404, content, GetDragonBoatAwardCallback));

            yield return LastGameErrorCodeByCommand[(CommandCodes)404];
        }
        private void GetDragonBoatAwardCallback(
         NetworkRequestStatus status, IPacketHeader header, SimpleStringResponse response)
        {
            // If the request status is not Ok or the result is an error, the message is dropped
            // and the activity logic is never updated.
            if (status == NetworkRequestStatus.Ok)
            {
                if (response.Result == ServerClientShared.Definations.GameErrorCode.NoError)
                {
                    GameManager.Instance.ActivityLogic.SetDragonBoatAwardsJson(response.Message);
                }
            }
        }







        internal IEnumerator CoGetCountdwonGift(byte type, int id, string imei)
        {
            var content = new GetActivityAwardRequest
            {
                ActivitySerialNumber = id,
                ActivityType = type,
                UniqueId=imei
            };
            // Command 402 uses its own response type because the server returns an award time
            // rather than a plain error code.
            yield return StartCoroutine(
                 CoSendRequest<GetCountdownGiftResponse>((CommandCodes)402, content, GetCountdwonGiftCallback));

            yield return LastGameErrorCodeByCommand[(CommandCodes)402];
        }
        private void GetCountdwonGiftCallback(NetworkRequestStatus status, IPacketHeader header, GetCountdownGiftResponse response)
        {
            if (status == NetworkRequestStatus.Ok)
            {
                if (response.Result== ServerClientShared.Definations.GameErrorCode.NoError)
                {
                    // Only AwardTime is forwarded, and only when the request status and game
                    // result both succeed.
                    GameManager.Instance.ActivityLogic.GetCountdwonGiftCallback(response.AwardTime);
                }
            }
        }

        internal IEnumerator CoGetLoginPokemonGift(byte type, int id, string imei)
        {
            var content = new GetActivityAwardRequest
            {
                ActivitySerialNumber = id,
                ActivityType = type,
                UniqueId = imei
            };
            yield return StartCoroutine(
                 CoSendRequest<ErrorCodeResponse>((CommandCodes)403, content, GetLoginPokemonGiftCallback));

            yield return LastGameErrorCodeByCommand[(CommandCodes)403];
        }
        private void GetLoginPokemonGiftCallback(NetworkRequestStatus status, IPacketHeader header, ErrorCodeResponse response)
        {
            if (status == NetworkRequestStatus.Ok)
            {
                // Both branches of this check are empty, so the callback changes nothing. Callers
                // must rely on the error code yielded for command 403.
                if (response.Result != ServerClientShared.Definations.GameErrorCode.NoError)
                {
                   
                }
            }
        }
    }
}
