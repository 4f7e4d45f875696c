/*
 * Sends the generate-room requests to the server as Unity coroutines, each pairing a request
 * object with a fixed command code and a response type through the base class's CoSendRequest.
 * When a send reports Ok status, its callback passes the response to the GenerateRoomLogic of the
 * GameManager singleton. Once the send coroutine finishes, each coroutine yields the base class's
 * entry in LastGameErrorCodeByCommand for its own command code, so a caller can check the outcome.
 * The add-request, cancel-room and kick-off callbacks only check the status and pass nothing on.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using System.Collections;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Net;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;
using Dalnolio.Pokemon.ServerClientShared.Net.Request;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Networking
{
    /// <summary>
    /// Keeps no state of its own; CoSendRequest and LastGameErrorCodeByCommand come from
    /// NetworkingBase.
    /// </summary>
    public class GenerateRoomNetworking : NetworkingBase
    {
        // =======================================================
        // サーバリクエスト送信
        // =======================================================

        /// <summary>
        /// 現在生成中のポケモンを衝突せず、任意に後5匹のポケモン一覧を返し
        /// </summary>
        internal IEnumerator CoGenerateRoom(bool isForceGet)
        {
            // isForceGet is sent unchanged as BoolValue, and the server decides what it means.
            var req = new SimpleBooleanRequest { BoolValue = isForceGet };
            // Yielding StartCoroutine suspends this coroutine until the send coroutine is done, so
            // the error code on the next line is read only after the request has finished.
            yield return StartCoroutine(base.CoSendRequest<GetRecommendGenerateRoomsResponse>((CommandCodes)300, req, this.GenerateRoomCallback));
            // The last value this enumerator yields is the stored entry for the same command code,
            // which a caller driving it can read as Current.
            yield return LastGameErrorCodeByCommand[(CommandCodes)300];

        }

        private void GenerateRoomCallback(NetworkRequestStatus status, IPacketHeader header, GetRecommendGenerateRoomsResponse response)
        {
            // Any status other than Ok returns without calling GenerateRoomLogic, so a failed
            // request can only be seen through the yielded error code.
            if (status != NetworkRequestStatus.Ok) return;
            SingletonMonoBehaviourBase<GameManager>.Instance.GenerateRoomLogic.GenerateRoomCallback(response);
        }

        /// <summary>
        /// 入場
        /// </summary>
        internal IEnumerator CoEnterRoom(ulong pid)
        {
            var req = new SimpleUlongIdRequest { Id = pid };
            // This follows the same send, wait and yield-error-code order as CoGenerateRoom, with
            // pid sent as Id under command code 301.
            yield return this.StartCoroutine(base.CoSendRequest<EnterGenerateRoomResponse>((CommandCodes)301, req, this.EnterRoomCallback));
            yield return LastGameErrorCodeByCommand[(CommandCodes)301];
        }

        private void EnterRoomCallback(NetworkRequestStatus status, IPacketHeader header, EnterGenerateRoomResponse response)
        {
            if (status != NetworkRequestStatus.Ok) return;
            SingletonMonoBehaviourBase<GameManager>.Instance.GenerateRoomLogic.EnterRoomCallback(response);
        }
        internal IEnumerator CoQueryGenerateRoom(ulong proomid)
        {
            // The room id goes into RoomId of a SimpleUlongRequest, a different request type from
            // the SimpleUlongIdRequest that CoEnterRoom and CoCancelRoom use.
            var req = new SimpleUlongRequest { RoomId = proomid };
            yield return this.StartCoroutine(base.CoSendRequest<QueryGenerateRoomResponse>((CommandCodes)302, req, this.QueryGenerateRoomCallback));
            yield return LastGameErrorCodeByCommand[(CommandCodes)302];
        }

        private void QueryGenerateRoomCallback(NetworkRequestStatus status, IPacketHeader header, QueryGenerateRoomResponse response)
        {
            if (status != NetworkRequestStatus.Ok) return;
            SingletonMonoBehaviourBase<GameManager>.Instance.GenerateRoomLogic.QueryGenerateRoomCallback(response);
        }

        internal IEnumerator CoPerpareForCreateRoom(System.Guid pid)
        {
            var req = new SimpleGuidRequest { Id = pid };
            // The SimpleUInt32Response is passed whole to
            // GenerateRoomLogic.PerpareForCreateRoomCallback.
            yield return this.StartCoroutine(base.CoSendRequest<SimpleUInt32Response>((CommandCodes)304, req, this.PerpareForCreateRoomCallback));
            yield return LastGameErrorCodeByCommand[(CommandCodes)304];
        }

        private void PerpareForCreateRoomCallback(NetworkRequestStatus status, IPacketHeader header, SimpleUInt32Response response)
        {
            if (status != NetworkRequestStatus.Ok) return;
            SingletonMonoBehaviourBase<GameManager>.Instance.GenerateRoomLogic.PerpareForCreateRoomCallback(response);
        }

        internal IEnumerator CoCreateRoom(System.Guid ppokemonid, string ptitle)
        {
            var req = new CreateRoomRequest
            {
                PokemonId = ppokemonid,
                Title = ptitle
            };
            // Command code 303 is used here and 304 in CoPerpareForCreateRoom. Each method's cast
            // code must match the code it looks up on the next line, or it yields another
            // command's error code.
            yield return this.StartCoroutine(base.CoSendRequest<CreateRoomResponse>((CommandCodes)303, req, this.CreateRoomCallback));
            yield return LastGameErrorCodeByCommand[(CommandCodes)303];
        }
        private void CreateRoomCallback(NetworkRequestStatus status, IPacketHeader header, CreateRoomResponse response)
        {
            if (status != NetworkRequestStatus.Ok) return;
            SingletonMonoBehaviourBase<GameManager>.Instance.GenerateRoomLogic.CreateRoomCallback(response);
        }

        /// <summary>
        /// ポケモンをチームに加入する
        /// </summary>
        internal IEnumerator CoGeneratePokemon(Guid ppokemonid, ulong proomid)
        {
            // CoGeneratePokemon, CoAddRequestPokemon, CoCancelPokemon and CoKickOffRequestPokemon
            // all build this same request from a pokemon Guid and a room id; they differ only in
            // command code, response type and callback.
            var req = new GenerateRoomWithPokemonIdRequestPokemonRequest
            {
                PokemonId = ppokemonid,
                RoomId = proomid
            };
            yield return this.StartCoroutine(base.CoSendRequest<ErrorCodeResponse>((CommandCodes)305, req, this.GeneratePokemonCallback));
            yield return LastGameErrorCodeByCommand[(CommandCodes)305];
        }
        private void GeneratePokemonCallback(NetworkRequestStatus status, IPacketHeader header, ErrorCodeResponse response)
        {
            if (status != NetworkRequestStatus.Ok) return;
            SingletonMonoBehaviourBase<GameManager>.Instance.GenerateRoomLogic.GeneratePokemonCallback(response);
        }

        /// <summary>
        /// ポケモンをチームに参加を申し込め
        /// </summary>
        internal IEnumerator CoAddRequestPokemon(Guid ppokemonid, ulong proomid)
        {
            var req = new GenerateRoomWithPokemonIdRequestPokemonRequest
            {
                PokemonId = ppokemonid,
                RoomId = proomid
            };
            // This request expects an AddRequestPokemonResponse, while the other three
            // pokemon-and-room requests expect an ErrorCodeResponse.
            yield return this.StartCoroutine(base.CoSendRequest<AddRequestPokemonResponse>((CommandCodes)306, req, this.AddRequestPokemonCallback));
            yield return LastGameErrorCodeByCommand[(CommandCodes)306];
        }
        private void AddRequestPokemonCallback(NetworkRequestStatus status, IPacketHeader header, AddRequestPokemonResponse response)
        {
            // The response is not passed to GenerateRoomLogic, so the yielded error code for 306
            // is the only result a caller gets.
            if (status != NetworkRequestStatus.Ok) return;
        }
        internal IEnumerator CoCancelRoom(ulong pid)
        {
            var req = new SimpleUlongIdRequest { Id = pid };
            // pid is sent as Id with the same request type that CoEnterRoom uses, but under
            // command code 307.
            yield return this.StartCoroutine(base.CoSendRequest<ErrorCodeResponse>((CommandCodes)307, req, this.CancelRoomCallback));
            yield return LastGameErrorCodeByCommand[(CommandCodes)307];
        }
        private void CancelRoomCallback(NetworkRequestStatus status, IPacketHeader header, ErrorCodeResponse response)
        {
            // As with the add-request callback, nothing is passed on; callers rely on the error
            // code for 307.
            if (status != NetworkRequestStatus.Ok) return;
        }
        internal IEnumerator CoCancelPokemon(Guid ppokemonid, ulong proomid)
        {
            var req = new GenerateRoomWithPokemonIdRequestPokemonRequest
            {
                PokemonId = ppokemonid,
                RoomId = proomid
            };
            yield return this.StartCoroutine(base.CoSendRequest<ErrorCodeResponse>((CommandCodes)308, req, this.CancelPokemonCallback));
            yield return LastGameErrorCodeByCommand[(CommandCodes)308];
        }
        private void CancelPokemonCallback(NetworkRequestStatus status, IPacketHeader header, ErrorCodeResponse response)
        {
            if (status != NetworkRequestStatus.Ok) return;
            // Unlike the cancel-room callback, this one passes its ErrorCodeResponse to
            // GenerateRoomLogic.CancelPokemonCallback.
            SingletonMonoBehaviourBase<GameManager>.Instance.GenerateRoomLogic.CancelPokemonCallback(response);
        }
        internal IEnumerator CoKickOffRequestPokemon(Guid ppokemonid, ulong proomid)
        {
            var req = new GenerateRoomWithPokemonIdRequestPokemonRequest
            {
                PokemonId = ppokemonid,
                RoomId = proomid
            };
            // Command code 309 is used for both the send and the error-code lookup that follows.
            yield return this.StartCoroutine(base.CoSendRequest<ErrorCodeResponse>((CommandCodes)309, req, this.KickOffRequestPokemonCallback));
            yield return LastGameErrorCodeByCommand[(CommandCodes)309];
        }
        private void KickOffRequestPokemonCallback(NetworkRequestStatus status, IPacketHeader header, ErrorCodeResponse response)
        {
            // Only the status is checked; the kick-off result reaches callers solely through the
            // yielded error code.
            if (status != NetworkRequestStatus.Ok) return;
        }
    }

}
