/*
 * Wraps the client's friend, blacklist, berry-tree and player-title server commands as coroutines
 * built on NetworkingBase. Each public method fills a request, runs CoSendRequest with a command
 * code and a callback, and after that inner coroutine finishes yields the entry stored under the
 * same command in LastGameErrorCodeByCommand, so a caller stepping the enumerator reads the
 * outcome from Current. Callbacks pass response data to GameManager.Instance.FriendLogic only when
 * both the transport status and the game result are Success. Some callbacks are empty, so for
 * those commands the yielded error code is the only result. The two tree-information overloads
 * share one command code and one error-code entry but hand their responses to different
 * FriendLogic methods.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Networking;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Net;
using Dalnolio.Pokemon.ServerClientShared.Net.Request;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;
using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Networking
{
    public class FriendNetworking : NetworkingBase
    {
        /// <summary>
        /// Test fakes for this class carry no body: the override returns default(TResponseBody),
        /// which is null whenever the response body type is a class.
        /// </summary>
        protected override TResponseBody GetFakeResponseBodyForTest<TResponseBody>(CommandCodes command, PacketBodyBase requestPacketBody)
        {
            return default(TResponseBody);
        }

        /// <summary>
        /// 查询我的好友列表
        /// </summary>
        public IEnumerator CoGetFriendRequest()
        {
            // Yielding the StartCoroutine result suspends this coroutine until the send coroutine,
            // and the callback it is given, have finished; only then is the per-command error code
            // read on the next line.
            yield return StartCoroutine(CoSendRequest<GetFriendsResponse>(CommandCodes.GetFriends, new EmptyRequest(), GetFriendsCallback));
            // The error code is yielded whether or not the request succeeded, so callers must
            // inspect it rather than assume FriendLogic was updated.
            yield return LastGameErrorCodeByCommand[CommandCodes.GetFriends];
        }

        private void GetFriendsCallback(NetworkRequestStatus status, IPacketHeader header, GetFriendsResponse response)
        {
            // Two gates apply in turn: the packet header status first, then the game-level result
            // inside the body. If either fails, FriendLogic is not touched and keeps whatever
            // friend list it held before.
            if (header.StatusCode == ProtocolStatusCodes.Success)
            {
                if (response.Result == GameErrorCode.Success)
                {
                    GameManager.Instance.FriendLogic.SetMyFriendListFromSever(response);
                }
            }
        }

        /// <summary>
        /// 获取推荐好友
        /// </summary>
        public IEnumerator CoGetRecommendFriend()
        {
            // The number of recommendations asked for is fixed at 10 and stored as a byte in
            // SimpleCountRequest.Count.
            const byte count = 10;
            SimpleCountRequest request = new SimpleCountRequest();
            request.Count = count;

            // Recommendations are handed to FriendLogic.GetRecommendResult only after both success
            // checks in the callback pass.
            yield return StartCoroutine(CoSendRequest<GetRecommendFriendsResponse>(CommandCodes.GetRecommendFriends, request, GetRecommendFriendsCallback));
            yield return LastGameErrorCodeByCommand[CommandCodes.GetRecommendFriends];
        }

        private void GetRecommendFriendsCallback(NetworkRequestStatus status, IPacketHeader header, GetRecommendFriendsResponse response)
        {
            if (header.StatusCode == ProtocolStatusCodes.Success)
            {
                if (response.Result == GameErrorCode.Success)
                {
                    GameManager.Instance.FriendLogic.GetRecommendResult(response);
                }
            }
        }

        /// <summary>
        /// 获取好友请求列表
        /// </summary>
        public IEnumerator CoGetApplyFriend()
        {
            yield return StartCoroutine(CoSendRequest<GetApplyFriendsResponse>(CommandCodes.GetApplyFriends, new EmptyRequest(), GetApplyFriendsCallback));
            yield return LastGameErrorCodeByCommand[CommandCodes.GetApplyFriends];
        }

        private void GetApplyFriendsCallback(NetworkRequestStatus status, IPacketHeader header, GetApplyFriendsResponse response)
        {
            if (header.StatusCode == ProtocolStatusCodes.Success)
            {
                if (response.Result == GameErrorCode.Success)
                {
                    // The whole pending-application response is handed over through
                    // FirstAddApplyFriendList.
                    GameManager.Instance.FriendLogic.FirstAddApplyFriendList(response);
                }
            }
        }

        /// <summary>
        /// 申请添加好友
        /// </summary>
        public IEnumerator CoApplyFriend(Guid id)
        {
            // The target player's id travels in SimpleGuidRequest.Id; the same request shape
            // serves reject, agree, delete, view-player, watering, stealing and blacklisting.
            SimpleGuidRequest request = new SimpleGuidRequest();
            request.Id = id;

            // The reply is a SimpleCountResponse, and only its Count is passed on to FriendLogic.
            yield return StartCoroutine(CoSendRequest<SimpleCountResponse>(CommandCodes.ApplyFriend, request, ApplyFriendCallback));
            yield return LastGameErrorCodeByCommand[CommandCodes.ApplyFriend];
        }

        private void ApplyFriendCallback(NetworkRequestStatus status, IPacketHeader header, SimpleCountResponse response)
        {
            if (header.StatusCode == ProtocolStatusCodes.Success)
            {
                if (response.Result == GameErrorCode.Success)
                {
                    // Only the count from the response reaches FriendLogic; the applied-to id is
                    // not passed along.
                    GameManager.Instance.FriendLogic.ApplyFriendResult(response.Count);
                }
            }
        }

        /// <summary>
        /// 拒绝添加好友
        /// </summary>
        public IEnumerator CoRejectFriend(Guid id)
        {
            SimpleGuidRequest request = new SimpleGuidRequest();
            request.Id = id;

            yield return StartCoroutine(CoSendRequest<ErrorCodeResponse>(CommandCodes.RejectFriend, request, RejectFriendCallback));
            yield return LastGameErrorCodeByCommand[CommandCodes.RejectFriend];
        }

        /// <summary>
        /// Empty callback: a successful reject changes no local state here, so any update to the
        /// application list has to follow from the caller acting on the yielded error code.
        /// </summary>
        private void RejectFriendCallback(NetworkRequestStatus status, IPacketHeader header, ErrorCodeResponse response)
        {
        }

        /// <summary>
        /// 同意加好友
        /// </summary>
        public IEnumerator CoAgreeFriend(Guid id)
        {
            SimpleGuidRequest request = new SimpleGuidRequest();
            request.Id = id;

            yield return StartCoroutine(CoSendRequest<ErrorCodeResponse>(CommandCodes.AgreeFriend, request, AgreeFriendCallback));
            yield return LastGameErrorCodeByCommand[CommandCodes.AgreeFriend];
        }

        /// <summary>
        /// Empty as well; an accepted request does not add the friend locally through this
        /// callback.
        /// </summary>
        private void AgreeFriendCallback(NetworkRequestStatus status, IPacketHeader header, ErrorCodeResponse response)
        {
        }

        /// <summary>
        /// 删除好友
        /// </summary>
        public IEnumerator CoDeleteFriend(Guid id)
        {
            SimpleGuidRequest request = new SimpleGuidRequest();
            request.Id = id;

            yield return StartCoroutine(CoSendRequest<ErrorCodeResponse>(CommandCodes.DeleteFriend, request, DeleteFriendCallback));
            yield return LastGameErrorCodeByCommand[CommandCodes.DeleteFriend];
        }

        /// <summary>
        /// No local removal happens on success; the friend list stays as it was until refreshed by
        /// other code.
        /// </summary>
        private void DeleteFriendCallback(NetworkRequestStatus status, IPacketHeader header, ErrorCodeResponse response)
        {
        }

        /// <summary>
        /// 搜索好友
        /// </summary>
        public IEnumerator CoSearchFriend(string name)
        {
            // The search text is carried in the request's Name field, passed through unchanged.
            SimpleStringRequest request = new SimpleStringRequest();
            request.Name = name;

            yield return StartCoroutine(CoSendRequest<GetSearchFriendResponse>(CommandCodes.SearchFriend, request, SearchFriendCallback));
            yield return LastGameErrorCodeByCommand[CommandCodes.SearchFriend];
        }

        private void SearchFriendCallback(NetworkRequestStatus status, IPacketHeader header, GetSearchFriendResponse response)
        {
            if (header.StatusCode == ProtocolStatusCodes.Success)
            {
                if (response.Result == GameErrorCode.Success)
                {
                    GameManager.Instance.FriendLogic.SearchResult(response);
                }
            }
        }

        /// <summary>
        /// 查看宠物
        /// </summary>
        public IEnumerator CoViewPokemons(Guid id, bool attack)
        {
            ViewAttackOrDefensePokemonsRequest request = new ViewAttackOrDefensePokemonsRequest();
            request.Id = id;
            // The Attack flag is copied as given; the response's Pokemons collection is what
            // reaches FriendLogic either way.
            request.Attack = attack;

            yield return StartCoroutine(CoSendRequest<ViewAttackOrDefensePokemonsResponse>(CommandCodes.ViewAttackOrDefensePokemons, request, ViewPokemonsCallback));
            yield return LastGameErrorCodeByCommand[CommandCodes.ViewAttackOrDefensePokemons];
        }

        private void ViewPokemonsCallback(NetworkRequestStatus status, IPacketHeader header, ViewAttackOrDefensePokemonsResponse response)
        {
            if (header.StatusCode == ProtocolStatusCodes.Success)
            {
                if (response.Result == GameErrorCode.Success)
                {
                    GameManager.Instance.FriendLogic.PokemonsResult(response.Pokemons);
                }
            }
        }

        /// <summary>
        /// 查看玩家详细信息
        /// </summary>
        public IEnumerator CoViewPlayerDetailsInfo(Guid id)
        {
            SimpleGuidRequest request = new SimpleGuidRequest();
            request.Id = id;

            yield return StartCoroutine(CoSendRequest<ViewPlayerResponse>(CommandCodes.ViewPlayer, request, ViewPlayerDetailsInfoCallback));
            yield return LastGameErrorCodeByCommand[CommandCodes.ViewPlayer];
        }

        private void ViewPlayerDetailsInfoCallback(NetworkRequestStatus status, IPacketHeader header, ViewPlayerResponse response)
        {
            if (header.StatusCode == ProtocolStatusCodes.Success)
            {
                if (response.Result == GameErrorCode.Success)
                {
                    // The three parts of the response (fight Pokémon, equipped equipment, player
                    // attributes) are passed as separate arguments rather than as the response
                    // object.
                    GameManager.Instance.FriendLogic.ViewPlayerDetailsInfoResult(response.FightPokemonEntities, response.EquippedEquipmentEntities, response.PlayerAttribute);
                }
            }
        }

        /// <summary>
        /// 给树浇水
        /// </summary>
        public IEnumerator CoWaterTree(Guid id)
        {
            SimpleGuidRequest request = new SimpleGuidRequest();
            request.Id = id;

            yield return StartCoroutine(CoSendRequest<ErrorCodeResponse>(CommandCodes.WaterTree, request, WaterTreeCallback));
            yield return LastGameErrorCodeByCommand[CommandCodes.WaterTree];
        }

        /// <summary>
        /// On success FriendLogic.WaterTreeResult is called with no arguments; ErrorCodeResponse
        /// carries nothing beyond the result.
        /// </summary>
        private void WaterTreeCallback(NetworkRequestStatus status, IPacketHeader header, ErrorCodeResponse response)
        {
            if (header.StatusCode == ProtocolStatusCodes.Success)
            {
                if (response.Result == GameErrorCode.Success)
                {
                    GameManager.Instance.FriendLogic.WaterTreeResult();
                }
            }
        }

        /// <summary>
        /// 查看树木信息 自己和所有好友的树木信息
        /// </summary>
        public IEnumerator CoGetFriendTreeInformation(Guid myGuid, List<Friend> allFriends)
        {
            SimpleGuidListRequest request = new SimpleGuidListRequest();
            // The caller's own id is placed first, so index 0 of the request, and the ordering the
            // callback relies on, belongs to the local player.
            request.Ids.Add(myGuid);//把自己的信息放在第一个下标里
            
            // Friends follow in list order; an empty list sends just the caller's id, and a null
            // list or a friend with a null PlayerEntity throws before anything is sent.
            foreach (Friend friend in allFriends)
            {
                request.Ids.Add(friend.PlayerEntity.Id);
            }

            // This callback routes the combined self-and-friends result to FriendLogic.MyTreeInfo.
            yield return StartCoroutine(CoSendRequest<GetTreeInformationResponse>(CommandCodes.GetTreeInformation, request, GetMyTreeInfoCallback));
            yield return LastGameErrorCodeByCommand[CommandCodes.GetTreeInformation];
        }

        private void GetMyTreeInfoCallback(NetworkRequestStatus status, IPacketHeader header, GetTreeInformationResponse response)
        {
            if (header.StatusCode == ProtocolStatusCodes.Success)
            {
                if (response.Result == GameErrorCode.Success)
                {
                    GameManager.Instance.FriendLogic.MyTreeInfo(response);
                }
            }
        }

        /// <summary>
        /// 查看树木信息单个
        /// </summary>
        public IEnumerator CoGetFriendTreeInformation(Guid myGuid, Guid FriendGuid)
        {
            // Single-friend form of the same command: for example, own id then one friend id gives
            // a two-entry Ids list, with the caller still at index 0.
            SimpleGuidListRequest request = new SimpleGuidListRequest();
            request.Ids.Add(myGuid);//把自己的信息放在第一个下标里
            request.Ids.Add(FriendGuid);

            // Same GetTreeInformation command as the list overload but a different callback, so
            // the response goes to FriendTreeInfoResult; both overloads read and overwrite the
            // same error-code entry.
            yield return StartCoroutine(CoSendRequest<GetTreeInformationResponse>(CommandCodes.GetTreeInformation, request, GetFriendTreeInfoCallback));
            yield return LastGameErrorCodeByCommand[CommandCodes.GetTreeInformation];
        }

        private void GetFriendTreeInfoCallback(NetworkRequestStatus status, IPacketHeader header, GetTreeInformationResponse response)
        {
            if (header.StatusCode == ProtocolStatusCodes.Success)
            {
                if (response.Result == GameErrorCode.Success)
                {
                    GameManager.Instance.FriendLogic.FriendTreeInfoResult(response);
                }
            }
        }

        /// <summary>
        /// 摘取果子
        /// </summary>
        public IEnumerator CoGatherFruit()
        {
            // Gathering sends an EmptyRequest, so no tree id is given; the server response alone
            // decides what is gathered.
            yield return StartCoroutine(CoSendRequest<GatherBerryResponse>(CommandCodes.GatherBerry, new EmptyRequest(), GatherFruitCallback));
            yield return LastGameErrorCodeByCommand[CommandCodes.GatherBerry];
        }

        private void GatherFruitCallback(NetworkRequestStatus status, IPacketHeader header, GatherBerryResponse response)
        {
            if (header.StatusCode == ProtocolStatusCodes.Success)
            {
                if (response.Result == GameErrorCode.Success)
                {
                    GameManager.Instance.FriendLogic.GatherFruitResult(response);
                }
            }
        }

        /// <summary>
        /// 偷果子
        /// </summary>
        public IEnumerator CoStealFruit(Guid id)
        {
            // Stealing targets another player's tree through its owner's id, unlike gathering,
            // which sends no id.
            SimpleGuidRequest request = new SimpleGuidRequest();
            request.Id = id;
            yield return StartCoroutine(CoSendRequest<StealBerryResponse>(CommandCodes.StealBerry, request, StealFruitCallback));
            yield return LastGameErrorCodeByCommand[CommandCodes.StealBerry];
        }

        private void StealFruitCallback(NetworkRequestStatus status, IPacketHeader header, StealBerryResponse response)
        {
            if (header.StatusCode == ProtocolStatusCodes.Success)
            {
                if (response.Result == GameErrorCode.Success)
                {
                    // The full StealBerryResponse is forwarded so FriendLogic can read whatever
                    // the server granted.
                    GameManager.Instance.FriendLogic.StealFruitResult(response);
                }
            }
        }

        /// <summary>
        /// 树木生长记录查询
        /// </summary>
        public IEnumerator CoGetTreeGrowthRecord()
        {
            // The growth record is requested with an EmptyRequest and no id, and the full response
            // goes to FriendLogic.GetTreeGrowthRecord.
            yield return StartCoroutine(CoSendRequest<GetTreeGrowthRecordResponse>(CommandCodes.GetTreeGrowthRecord, new EmptyRequest(), GetTreeGrowthCallback));
            yield return LastGameErrorCodeByCommand[CommandCodes.GetTreeGrowthRecord];
        }

        private void GetTreeGrowthCallback(NetworkRequestStatus status, IPacketHeader header, GetTreeGrowthRecordResponse response)
        {
            if (header.StatusCode == ProtocolStatusCodes.Success)
            {
                if (response.Result == GameErrorCode.Success)
                {
                    GameManager.Instance.FriendLogic.GetTreeGrowthRecord(response);
                }
            }
        }

        /// <summary>
        /// 查询我的黑名单列表
        /// </summary>
        internal IEnumerator CoViewBlacklistRequest()
        {
            // Internal, unlike the friend-list query above; the response replaces the local
            // blacklist through SetBlacklistFromSever.
            yield return StartCoroutine(CoSendRequest<ViewBlacklistResponse>(CommandCodes.ViewBlacklist, new EmptyRequest(), GetBlacklistCallback));
            yield return LastGameErrorCodeByCommand[CommandCodes.ViewBlacklist];
        }

        private void GetBlacklistCallback(NetworkRequestStatus status, IPacketHeader header, ViewBlacklistResponse response)
        {
            if (header.StatusCode == ProtocolStatusCodes.Success)
            {
                if (response.Result == GameErrorCode.Success)
                {
                    GameManager.Instance.FriendLogic.SetBlacklistFromSever(response);
                }
            }
        }

        /// <summary>
        /// 拖入黑名单请求
        /// </summary>
        internal IEnumerator CoDragToBlacklistRequest(Guid id)
        {
            SimpleGuidRequest request = new SimpleGuidRequest();
            request.Id = id;
            // Blacklisting uses a single-id request, while removal below uses a list request.
            yield return StartCoroutine(CoSendRequest<ErrorCodeResponse>(CommandCodes.DragToBlacklist, request, DragToBlacklistCallback));
            yield return LastGameErrorCodeByCommand[CommandCodes.DragToBlacklist];
        }

        /// <summary>
        /// Empty callback: adding to the blacklist changes no local list here.
        /// </summary>
        private void DragToBlacklistCallback(NetworkRequestStatus status, IPacketHeader header, ErrorCodeResponse response)
        {
        }

        /// <summary>
        /// 取出黑名单列表请求
        /// </summary>
        internal IEnumerator CoRemoveFromBlacklistRequest(Guid id)
        {
            // The list-shaped request could carry several ids, but this method always sends
            // exactly one.
            SimpleGuidListRequest request = new SimpleGuidListRequest();
            request.Ids.Add(id);
            yield return StartCoroutine(CoSendRequest<ErrorCodeResponse>(CommandCodes.RemoveFromBlacklist, request, RemoveFromBlacklistCallback));
            yield return LastGameErrorCodeByCommand[CommandCodes.RemoveFromBlacklist];
        }

        /// <summary>
        /// Empty callback: removal is reported only through the yielded error code.
        /// </summary>
        private void RemoveFromBlacklistCallback(NetworkRequestStatus status, IPacketHeader header, ErrorCodeResponse response)
        {
        }

        /// <summary>
        /// 变更玩家称号的请求
        /// </summary>
        internal IEnumerator CoUpdatePlayerTitle(string str)
        {
            SimpleStringRequest request = new SimpleStringRequest();
            // The new title text goes in the Name field of SimpleStringRequest.
            request.Name = str;
            
            yield return StartCoroutine(CoSendRequest<SimpleStringResponse>(CommandCodes.UpdatePlayerTitle, request, UpdatePlayerTitleCallback));
            yield return LastGameErrorCodeByCommand[CommandCodes.UpdatePlayerTitle];
        }

        private void UpdatePlayerTitleCallback(NetworkRequestStatus status, IPacketHeader header, SimpleStringResponse response)
        {
            if (header.StatusCode == ProtocolStatusCodes.Success)
            {
                if (response.Result == GameErrorCode.Success)
                {
                    // FriendLogic gets the title from the response's Message, not the string that
                    // was sent, so the server's version is the one stored.
                    GameManager.Instance.FriendLogic.PlayerNewTitleFromServer(response.Message);
                }
            }
        }
    }
}
