/*
 * Client-side wrappers for pokemon requests: refreshing effort with game money or real money,
 * accepting a refresh result, evolving, levelling a skill, adding to or changing the attack queue,
 * and locking or unlocking for wonder. Each public coroutine fills a request packet and runs the
 * inherited CoSendRequest as a nested coroutine, passing a command code and a callback. It then
 * yields the LastGameErrorCodeByCommand entry for that command, so whoever iterates it gets that
 * error code as the last yielded value. Callbacks stop early on failure; otherwise they update the
 * current player or hand off to PokemonLogic.
 */
using System;
using System.Collections.Generic;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using static Dalnolio.Pokemon.ServerClientShared.Core.OperatorBase;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Definations.LogEventTypes;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Net;
using Dalnolio.Pokemon.ServerClientShared.Net.Request;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;
using System.Collections;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Networking
{
    /// <summary>
    /// Relies on the base class to send packets, invoke callbacks and record per-command error
    /// codes in LastGameErrorCodeByCommand.
    /// </summary>
    public class PokemonNetworking : NetworkingBase
    {
        public PokemonNetworking()
        {

        }

        //洗练（金币）
        public IEnumerator CoTrainByGameMoney(Guid targetId)
        {
            // The request carries only the target pokemon id.
            SimpleGuidRequest request = new SimpleGuidRequest();
            request.Id = targetId;
            yield return StartCoroutine(
                CoSendRequest<CRefreshEffortByGameMoneyResponse>(
                    CommandCodes.CRefreshEffortByGameMoney,
                    request,
                    GameMoneyTrainCallback
                    )
                );
            // This is read only after the nested send coroutine has finished, so it returns
            // whatever the base recorded for this command by then, whether or not the callback
            // changed any state.
            yield return LastGameErrorCodeByCommand[CommandCodes.CRefreshEffortByGameMoney];
        }

        //洗练（接受洗练结果）
        public IEnumerator CoAcceptGameMoneyTrainResult(Guid targetId)
        {
            SimpleGuidRequest request = new SimpleGuidRequest();
            request.Id = targetId;
            yield return StartCoroutine(
                CoSendRequest<PokemonAttributeResponse>(
                    CommandCodes.AcceptRefreshEffortResult,
                    request,
                    AcceptGameMoneyTrainCallback
                    )
                );
            yield return LastGameErrorCodeByCommand[CommandCodes.AcceptRefreshEffortResult];
        }

        //洗练（点钻）
        public IEnumerator CoTrainByRealMoney(Guid targetId, int count)
        {
            // The repeat count goes to the server as RefreshCount.
            RefreshEffortByRealMoneyRequest request = new RefreshEffortByRealMoneyRequest();
            request.PokemonId = targetId;
            request.RefreshCount = count;
            yield return StartCoroutine(
                CoSendRequest<RefreshEffortByRealMoneyResponse>(
                    CommandCodes.RefreshEffortByRealMoney,
                    request,
                    RealMoneyTrainCallback
                    )
                );
            yield return LastGameErrorCodeByCommand[CommandCodes.RefreshEffortByRealMoney];
        }

        //进化
        internal IEnumerator CoEvolve(Guid guid, List<Guid> consumePmIds)
        {
            // The consumed id list is assigned by reference, not copied, so later changes the
            // caller makes to that list show through this request object.
            EvolvePokemonRequest request = new EvolvePokemonRequest();
            request.EvolvePokemonId = guid;
            request.ConsumePokemonIds = consumePmIds;
            yield return StartCoroutine(
                CoSendRequest<EvolveResponse>(
                    CommandCodes.EvolvePokemon,
                    request,
                    EvolveCallback
                    )
                );
            yield return LastGameErrorCodeByCommand[CommandCodes.EvolvePokemon];
        }

        //学习技能
        public IEnumerator CoLevelUpSkill(Guid pokemonId, byte slot, Action<bool> successCallback)
        {
            LearnOrLevelUpSkillRequest request = new LearnOrLevelUpSkillRequest();
            request.PokemonId = pokemonId;
            // The slot is sent as SlotKey, the same byte the caller passed in.
            request.SlotKey = slot;
            yield return StartCoroutine(
                CoSendRequest<LevelUpSkillResponse>(
                    CommandCodes.LevelUpSkill,
                    request,
                    (arg1, arg2, arg3) =>
                    {
                        // On a transport failure or a non-Ok game result, successCallback is never
                        // invoked, so callers must use the yielded error code to detect failure.
                        // On success it receives the server's Success flag, which may itself be
                        // false.
                        if (arg1 != NetworkRequestStatus.Ok)
                        {
                            return;
                        }
                        else if (arg3.Result != GameErrorCode.Ok)
                        {
                            return;
                        }
                        successCallback(arg3.Success);
                    }
                    )
                );
            yield return LastGameErrorCodeByCommand[CommandCodes.LevelUpSkill];
        }

        /// <summary>
        /// The checks run in order: transport status first, then the game result in the body. Only
        /// when both are Ok does local state change.
        /// </summary>
        private void RealMoneyTrainCallback(NetworkRequestStatus arg1, IPacketHeader arg2, RefreshEffortByRealMoneyResponse arg3)
        {
            //服务器错误处理
            if (arg1 != NetworkRequestStatus.Ok)
            {
                return;
            }
            else if (arg3.Result != GameErrorCode.Ok)
            {
                return;
            }

            // This deducts the configured refresh price through the shared player operator,
            // passing the same constant for both amount arguments.
            Game.PlayerLogic.SharedPlayerOperator.UseRealMoney(CoreSetting.RealMoneyForRefreshEffort, CoreSetting.RealMoneyForRefreshEffort, RealMoneyChangeReasons.RefreshEffort, string.Empty, string.Empty);
            // The balance is then overwritten with the server's reported figure, so the local
            // deduction above does not decide the final RealMoney value.
            Client.CurrentPlayer.RealMoney = arg3.RealMoney;

            // The stat changes go to PokemonLogic only after the money update, so any handler
            // reading the balance sees the server value.
            Game.PokemonLogic.TrainCallback(arg3.Changes);
        }

        private void GameMoneyTrainCallback(NetworkRequestStatus arg1, IPacketHeader arg2, CRefreshEffortByGameMoneyResponse arg3)
        {
            //服务器错误处理
            if (arg1 != NetworkRequestStatus.Ok)
            {
                return;
            }
            else if (arg3.Result != GameErrorCode.Ok)
            {
                return;
            }

            // Unlike the real-money path, the balance is not taken from the server and is reduced
            // locally by a fixed price. For example, 1000 with a price of 200 leaves 800. No lower
            // bound is checked here.
            Client.CurrentPlayer.GameMoney -= CoreSetting.GameMoneyForRefreshEffort;
            Game.PokemonLogic.TrainCallback(arg3.Changes);
        }

        private void AcceptGameMoneyTrainCallback(NetworkRequestStatus arg1, IPacketHeader arg2, PokemonAttributeResponse arg3)
        {
            //服务器错误处理
            if (arg1 != NetworkRequestStatus.Ok)
            {
                return;
            }
            else if (arg3.Result != GameErrorCode.Ok)
            {
                return;
            }
            // The response body is not passed on; PokemonLogic is only told that the pending
            // result was accepted.
            Game.PokemonLogic.AcceptTrainResultCallback();
        }

        private void EvolveCallback(NetworkRequestStatus status, IPacketHeader header, EvolveResponse response)
        {
            //服务器错误处理
            if (status != NetworkRequestStatus.Ok)
            {
                return;
            }
            else if (response.Result != GameErrorCode.Ok)
            {
                return;
            }
            // The whole EvolveResponse is forwarded, reached through the GameManager singleton
            // instead of the Game property used by the training callbacks.
            SingletonMonoBehaviourBase<GameManager>.Instance.PokemonLogic.EvolveCallback(response);
        }

        //加入攻击列表
        public IEnumerator CoSendAddPokemon(Guid guid)
        {

            AddPokemonIntoAttckQueueRequest request = new AddPokemonIntoAttckQueueRequest();
            request.PokemonId = guid;
            yield return StartCoroutine(
                CoSendRequest<ErrorCodeResponse>(
                    CommandCodes.AddPokemonIntoAttackQueue,
                    request,
                    GetAddPokemonIntoAttackQueue
                    )
                );
            yield return LastGameErrorCodeByCommand[CommandCodes.AddPokemonIntoAttackQueue];
        }

        private void GetAddPokemonIntoAttackQueue(NetworkRequestStatus status, IPacketHeader header, ErrorCodeResponse response)
        {
            // This handler gates on the packet header's StatusCode, not the NetworkRequestStatus
            // argument, and then on the game result. It forwards the response only when both are
            // Ok.
            if (header.StatusCode == ProtocolStatusCodes.Ok)
            {
                if (response.Result != GameErrorCode.Ok)
                {
                    return;
                }
                SingletonMonoBehaviourBase<GameManager>.Instance.PokemonLogic.GetAddPokemonIntoAttackQueue(response);
            }
        }

        //更改攻击列表
        public IEnumerator CoSendReplacePokemon(byte slot, Guid guid)
        {

            ChangePokemonInAttackQueueRequest request = new ChangePokemonInAttackQueueRequest();
            // The slot picks which attack-queue position receives the new pokemon.
            request.Slot = slot;
            request.NewPokemonId = guid;
            yield return StartCoroutine(
                CoSendRequest<ErrorCodeResponse>(
                    CommandCodes.ChangePokemonInAttackQueue,
                    request,
                    GetChangePokemonInAttackQueue
                    )
                );
            yield return LastGameErrorCodeByCommand[CommandCodes.ChangePokemonInAttackQueue];
        }

        private void GetChangePokemonInAttackQueue(NetworkRequestStatus status, IPacketHeader header, ErrorCodeResponse response)
        {
            // The same two-stage header-then-result gate as the add handler, before PokemonLogic
            // applies the replacement.
            if (header.StatusCode == ProtocolStatusCodes.Ok)
            {
                if (response.Result != GameErrorCode.Ok)
                {
                    return;
                }
                SingletonMonoBehaviourBase<GameManager>.Instance.PokemonLogic.GetChangePokemonInAttackQueue(response);
            }

        }

        //锁定宠物
        public IEnumerator CoLockForWonder(Guid guid)
        {

            var request = new SimpleGuidRequest();
            request.Id = guid;
            yield return StartCoroutine(
                CoSendRequest<ErrorCodeResponse>(
                    CommandCodes.LockForWonder,
                    request,
                    LockForWonderResponse
                    )
                );
            yield return LastGameErrorCodeByCommand[CommandCodes.LockForWonder];
        }

        private void LockForWonderResponse(NetworkRequestStatus status, IPacketHeader header, ErrorCodeResponse response)
        {

            // No local state changes on any path, so callers learn the outcome only from the error
            // code that CoLockForWonder yields.
            if (header.StatusCode == ProtocolStatusCodes.Ok)
            {
                if (response.Result != GameErrorCode.Ok)
                {
                    return;
                }

            }
        }

        //解锁宠物
        public IEnumerator CoUnLockForWonder(Guid guid)
        {

            var request = new SimpleGuidRequest();
            request.Id = guid;
            yield return StartCoroutine(
                CoSendRequest<ErrorCodeResponse>(
                    CommandCodes.UnLockForWonder,
                    request,
                    UnLockForWonderResponse
                    )
                );
            yield return LastGameErrorCodeByCommand[CommandCodes.UnLockForWonder];
        }

        private void UnLockForWonderResponse(NetworkRequestStatus status, IPacketHeader header, ErrorCodeResponse response)
        {

            // Like the lock handler, this changes nothing locally; the result reaches callers
            // through the error code yielded by CoUnLockForWonder.
            if (header.StatusCode == ProtocolStatusCodes.Ok)
            {
                if (response.Result != GameErrorCode.Ok)
                {
                    return;
                }

            }
        }

        /// <summary>
        /// Throws for every command, so this class supplies no fake response bodies for tests.
        /// </summary>
        protected override TResponseBody GetFakeResponseBodyForTest<TResponseBody>(CommandCodes command, PacketBodyBase requestPacketBody)
        {
            throw new NotSupportedException();
        }

    }
}
