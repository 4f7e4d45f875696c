/*
 * Fetches four leaderboards from the server (player, Pokemon, gallery and red-envelope rankings)
 * and hands each successful result to the rank list logic held by the game manager. Each coroutine
 * sends an empty request through the base class's CoSendRequest with a command code and a private
 * callback. It waits for that send to finish, then yields the error code recorded for the same
 * command so the caller can inspect it. A callback passes data on only when both the request
 * status and the response result report success; otherwise it returns without touching the logic.
 */
using System.Collections;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Net.Request;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;
using Net = Dalnolio.Pokemon.ServerClientShared.Net;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Networking
{
    public class RankListNetworking : NetworkingBase
    {
        #region Get Ranking List
        /// <summary>
        /// Yielding the started coroutine makes this one wait until the send completes. The second
        /// yield then exposes the stored error code as the enumerator's current value, so whatever
        /// drives this coroutine can read the outcome afterwards.
        /// </summary>
        internal IEnumerator CoGetPlayerRankingList()
        {
            yield return StartCoroutine(CoSendRequest<GetPlayerRankingListResponse>(Net.CommandCodes.Client_GetPlayerRankingList, new EmptyRequest(),
                GetPlayerRankingListCallback));
            yield return LastGameErrorCodeByCommand[Net.CommandCodes.Client_GetPlayerRankingList];
        }

        private void GetPlayerRankingListCallback(NetworkRequestStatus status, Net.IPacketHeader header,
            GetPlayerRankingListResponse response)
        {
            // Status is checked before response.Result so the body is read only when the request
            // itself reported Ok.
            if (status != NetworkRequestStatus.Ok) return;
            if (response.Result != GameErrorCode.Success) return;

            GameManager.Instance.RankListLogic.GetPlayerRankingListCallback(response);
        }

        internal IEnumerator CoGetPokemonRankingList()
        {
            yield return StartCoroutine(CoSendRequest<GetPokemonRankingListResponse>(Net.CommandCodes.Client_GetPokemonRankingList, new EmptyRequest(),
                GetPokemonRankingListCallback));
            yield return LastGameErrorCodeByCommand[Net.CommandCodes.Client_GetPokemonRankingList];
        }

        private void GetPokemonRankingListCallback(NetworkRequestStatus status, Net.IPacketHeader header,
            GetPokemonRankingListResponse response)
        {
            if (status != NetworkRequestStatus.Ok) return;
            if (response.Result != GameErrorCode.Success) return;

            GameManager.Instance.RankListLogic.GetPokemonRankingListCallback(response);
        }
        /// <summary>
        /// Follows the same send-then-yield-error-code pattern as the other ranking requests, keyed
        /// by the gallery command code.
        /// </summary>
        internal IEnumerator CoGetGalleryRankingList()
        {
            yield return StartCoroutine(CoSendRequest<GetGalleryRankingListResponse>(Net.CommandCodes.Client_GetGalleryRankingList, new EmptyRequest(),
                GetGalleryRankingListCallback));
            yield return LastGameErrorCodeByCommand[Net.CommandCodes.Client_GetGalleryRankingList];
        }

        private void GetGalleryRankingListCallback(NetworkRequestStatus status, Net.IPacketHeader header,
            GetGalleryRankingListResponse response)
        {
            if (status != NetworkRequestStatus.Ok) return;
            if (response.Result != GameErrorCode.Success) return;

            // Unlike the other callbacks, this one passes on only the Players collection, not the
            // whole response.
            GameManager.Instance.RankListLogic.SetGalleryRankingList(response.Players);
        }
        internal IEnumerator CoGetRedEnvelopeRankingList()
        {
            yield return StartCoroutine(CoSendRequest<GetRedEnvelopeRankingListResponse>(Net.CommandCodes.Client_GetRedEnvelopeRankingList,
                new EmptyRequest(), GetRedEnvelopeRankingListCallback));
            yield return LastGameErrorCodeByCommand[Net.CommandCodes.Client_GetRedEnvelopeRankingList];
        }

        private void GetRedEnvelopeRankingListCallback(NetworkRequestStatus status, Net.IPacketHeader header,
            GetRedEnvelopeRankingListResponse response)
        {
            if (status != NetworkRequestStatus.Ok) return;
            if (response.Result != GameErrorCode.Success) return;

            GameManager.Instance.RankListLogic.GetRedEnvelopeRankingListCallback(response);
        }
        #endregion
        /// <summary>
        /// Returns the default for the response type, which is null for reference types, so this
        /// class supplies no fake body for any command.
        /// </summary>
        protected override TResponseBody GetFakeResponseBodyForTest<TResponseBody>(Net.CommandCodes command,
            Net.PacketBodyBase requestPacketBody)
        {
            return default(TResponseBody);
        }
    }
}
