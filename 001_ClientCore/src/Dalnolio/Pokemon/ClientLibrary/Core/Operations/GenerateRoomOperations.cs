/*
 * Client-side driver for the breeding-room flow. It lists recommended rooms, enters a room,
 * creates one, adds or withdraws a requesting Pokemon, kicks one off, cancels a room and triggers
 * the birth. Every Co* coroutine starts the matching Network.GenerateRoom request and waits for
 * its GameErrorCode; most apply the local change and call the caller's callback only on Success,
 * and otherwise write a debug log. Entering and querying a room instead keep their callbacks in
 * fields, which the internal *Callback methods call once the server response arrives. The flows
 * share CurrentGenerateRoom, enmGenerateRoomState and the buyGenerateCount/useRealMoney/useItem
 * flags that the Can* checks fill in and later steps read back.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using UnityEngine;

using Dalnolio.Pokemon.ClientLibrary;
using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;
using Dalnolio.Pokemon.ServerClientShared.Templates;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Core;


namespace Dalnolio.Pokemon.ClientLibrary.Core.Operations
{
    using Pokemon = Dalnolio.Pokemon.ClientLibrary.Core.Entities.Pokemon;

    public class GenerateRoomOperations : OperationsBase
    {
        /// <summary>
        /// Number of one-second ticks in the refresh countdown that CoRefreshGenerateRoomCD runs
        /// after each successful room-list fetch; a byte is enough because the countdown never goes
        /// above this value.
        /// </summary>
        private const byte _maxGenerateRoomCD = 20;

        /// <summary>
        /// Cached copy of every PokemonItemTemplate, filled once in Init; Init uses it only to find
        /// the picture of the first MaleGenerateItem.
        /// </summary>
        private List<PokemonItemTemplate> _pokemonItemTemplateList;


        #region 频率显示
        /// <summary>
        /// Seconds left in the current countdown: it starts at _maxGenerateRoomCD, goes down by one
        /// per second, and is reset to the maximum once it reaches zero.
        /// </summary>
        private byte GenerateRoomCD =  _maxGenerateRoomCD;
        /// <summary>
        /// Optional UI hook that receives the remaining seconds on every countdown tick, including
        /// the final 0; a null value just skips the update.
        /// </summary>
        public System.Action<byte> UpdateButtonLabelCallback;
        #endregion

        /// <summary>
        /// 房间不存在的时候处理
        /// </summary>
        public System.Action RoomNotFoundAction;
        /// <summary>
        /// 已被踢出的处理
        /// </summary>
        public System.Action PokemonKickOffAction;
        /// <summary>
        /// 已生成宝可梦时的处理
        /// </summary>
        public System.Action HasPokemonBornAction;
        /// <summary>
        /// 房间已满的时候处理
        /// </summary>
        public System.Action RoomFullAction;

        public System.Action EnterRoomSuccessAction;

        /// <summary>
        /// Success and failure handlers saved by CoQueryGenerateRoom, so that
        /// QueryGenerateRoomCallback can call them when the response arrives after the coroutine
        /// has already returned.
        /// </summary>
        private System.Action<GenerateRoomInfoEntity> QueryGenerateRoomAction;
        private System.Action QueryGenerateRoomActionFailed;

        #region 创建房间
        /// <summary>
        /// 购买能量块
        /// </summary>
        public bool buyGenerateCount = false;

        /// <summary>
        /// Written through the out parameters of CanCreateGenerateRoom and CanAddRequestPokemon
        /// together with buyGenerateCount and useItem. ResumeResourceForGenerateRoom reads all
        /// three back, so they describe whichever of those checks ran last.
        /// </summary>
        public uint useRealMoney = 0;

        /// <summary>
        /// 使用道具
        /// </summary>
        public bool useItem = false;
        #endregion

        /// <summary>
        /// Runs the base initialisation first, then reads the template cache. If no
        /// MaleGenerateItem template exists, GenerateItemAssetId stays null.
        /// </summary>
        internal override void Init()
        {
            base.Init();
            _pokemonItemTemplateList = SingletonMonoBehaviourBase<TemplateManager>.Instance.FindTemplateFromCache<PokemonItemTemplate>().ToList();
            foreach (var pItem in _pokemonItemTemplateList)
            {
                // Stops at the first match, so if several MaleGenerateItem templates exist the one
                // that comes first in the cache decides the picture.
                if (pItem.Type == ItemType.MaleGenerateItem)
                {
                    GenerateItemAssetId = pItem.Picture;
                    break;
                }
            }
        }

        /// <summary>
        /// 繁殖道具的图片资源
        /// </summary>
        public string GenerateItemAssetId { get; private set; }

        /// <summary>
        /// Replaced as a whole by GenerateRoomCallback with the server's recommended-room list; it
        /// is null until the first response arrives.
        /// </summary>
        private List<GenerateRoomInfoEntity> generateRoomInfoList;
        /// <summary>
        /// 可用繁殖房间列表
        /// </summary>
        public List<GenerateRoomInfoEntity> GenerateRoomInfoList
        {
            get { return generateRoomInfoList; }
            private set { generateRoomInfoList = value; }
        }

        /// <summary>
        /// Local model of the room the player is in or is building. The create, generate, add and
        /// cancel flows dereference it without a null check, so one of CoEnterRoom,
        /// CoPerpareForCreateRoom or SetCurrentGenerateRoomFromUi has to set it before those flows
        /// run.
        /// </summary>
        private GenerateRoom currentGenerateRoom;

        /// <summary>
        /// 当前房间信息（包含宝可梦）
        /// </summary>
        public GenerateRoom CurrentGenerateRoom
        {
            get { return currentGenerateRoom; }
            private set { currentGenerateRoom = value; }
        }

        /// <summary>
        /// Five distinct values; the names after None are aliases that share those values, so
        /// Creator equals HomeWaitForRequest and Chosen equals AwayRequest. Code that compares or
        /// switches on the value cannot tell aliases apart.
        /// </summary>
        public enum GenerateRoomState : int
        {
            CreateRoom = 0,

            HomeWaitForRequest = 1,
            HomePrepareGenerate = 2,

            AwayViewRoom = 3,
            AwayRequest = 4,

            None = CreateRoom,
            CreateGenerateRoom = CreateRoom,
            HomeCreatedGenerateRoom = HomeWaitForRequest,
            Creator = HomeWaitForRequest,
            HomeVerifyGenerateRoom = HomePrepareGenerate,
            Requester = HomePrepareGenerate,
            AwayApplyGenerateRoom = AwayViewRoom,
            NotParticipate = AwayViewRoom,
            AwayGenerateRoomResult = AwayRequest,
            Chosen = AwayRequest
        }

        #region 没有操作时，隔一段时间刷新页面
        /// <summary>
        /// Each pass reports the current value, waits one second, decrements, and starts itself
        /// again as a new coroutine instead of looping. Starting at 20, the callback sees 20, 19,
        /// …, 0 over 20 seconds (21 calls), after which GenerateRoomCD is set back to 20 without
        /// another report.
        /// </summary>
        private IEnumerator CoRefreshGenerateRoomCD()
        {
            if (UpdateButtonLabelCallback != null)
                UpdateButtonLabelCallback(GenerateRoomCD);
            // The zero check comes before the decrement, which keeps the byte from wrapping below
            // 0.
            if(GenerateRoomCD > 0)
            {
                yield return new WaitForSeconds(1);
                GenerateRoomCD--;
                StartCoroutine(CoRefreshGenerateRoomCD());
            }
            else
            {
                GenerateRoomCD = _maxGenerateRoomCD;
            }
        }
        #endregion

        public GenerateRoomState enmGenerateRoomState { get; set; }

        #region 获取可用繁殖房间列表
        /// <summary>
        /// isForceGet goes straight to the network request. On success this starts a fresh
        /// countdown and then calls callback, which must not be null because it is called directly;
        /// on failure only the error code is logged and callback is not called.
        /// </summary>
        public IEnumerator CoGenerateRoom(bool isForceGet, System.Action callback)
        {
            var coroutine = StartCoroutine<GameErrorCode>(
                Network.GenerateRoom.CoGenerateRoom(isForceGet)
                );
            yield return coroutine.ActualCoroutine;

            if (coroutine.ReturnValue == GameErrorCode.Success)
            {
                StartCoroutine(CoRefreshGenerateRoomCD());
                callback();
            }
            else
            {
                DebugLog.LogDebug("[DEBUG] {0}", coroutine.ReturnValue);
            }
        }

        /// <summary>
        /// 获取可用繁殖房间列表 回调
        /// </summary>
        /// <param name="response"></param>
        internal void GenerateRoomCallback(GetRecommendGenerateRoomsResponse response)
        {
            // Keeps the server's list object as it is, with no copy and no merge with the earlier
            // list.
            GenerateRoomInfoList = response.GenerateRoomInfos;

        }  
        #endregion

        /// <summary>
        /// Room summary handed to GenerateRoom.FromServer when the enter response arrives. The
        /// ulong overload of CoEnterRoom sets it to null, so a room entered by id is built without
        /// a summary entity.
        /// </summary>
        private GenerateRoomInfoEntity CurrentRoomInfoEntity { get; set; }

        #region 进入繁殖房间
        /// <summary>
        /// Sets up state for EnterRoomCallback and leaves the rest to it: the callback is stored,
        /// not called here, and EnterRoomCallback calls it only when the room is actually entered.
        /// A failed request only logs, and the stored callback stays in place.
        /// </summary>
        public IEnumerator CoEnterRoom(ulong proomid, System.Action callback)
        {
            CurrentRoomInfoEntity = null;
            EnterRoomSuccessAction = callback;
            var coroutine = StartCoroutine<GameErrorCode>(
                Network.GenerateRoom.CoEnterRoom(proomid));
            yield return coroutine.ActualCoroutine;

            if (coroutine.ReturnValue != GameErrorCode.Success)
            {
                DebugLog.LogDebug("[DEBUG] {0}", coroutine.ReturnValue);
            }
        }

        /// <summary>
        /// Same flow as the id overload, except that the summary entity is kept for
        /// GenerateRoom.FromServer. After the request it yields the GameErrorCode as one last
        /// element, so a caller enumerating the coroutine by hand can read the result.
        /// </summary>
        public IEnumerator CoEnterRoom(
            GenerateRoomInfoEntity pGenerateRoomInfoEntity,
            System.Action callback)
        {
            CurrentRoomInfoEntity = pGenerateRoomInfoEntity;
            EnterRoomSuccessAction = callback;
            var coroutine = StartCoroutine<GameErrorCode>(
                Network.GenerateRoom.CoEnterRoom(pGenerateRoomInfoEntity.RoomId));
            yield return coroutine.ActualCoroutine;

            if (coroutine.ReturnValue != GameErrorCode.Success)
            {
                DebugLog.LogDebug("[DEBUG] {0}", coroutine.ReturnValue);
            }
            yield return coroutine.ReturnValue;
        }

        internal void EnterRoomCallback(EnterGenerateRoomResponse response)
        {
            #region 处理：有可能在进入滴千房间后，服务器才到账
            // Brings the local MaleGenerateItem count in line with the server's count before the
            // room outcome is handled. For example, if the local count is 3 and the response says
            // 5, the difference of 2 is added.
            if (ClientApplication.Instance.CurrentPlayer.ItemInventory.GetItemCount(OperatorBase.CoreSetting.MaleGenerateItem) != response.MaleGenerateItemCount)
            {
                ClientApplication.Instance.CurrentPlayer.ItemInventory.AddItem(OperatorBase.CoreSetting.MaleGenerateItem, (int)Math.Abs(response.MaleGenerateItemCount - ClientApplication.Instance.CurrentPlayer.ItemInventory.GetItemCount(OperatorBase.CoreSetting.MaleGenerateItem)), LogEventTypes.ItemChangeReason.ADD_OTHER);
            }
            #endregion
            // The checks run in a fixed order: kicked off, then not found, then already born, then
            // full, and only then a successful entry. Only the first matching case runs, so a
            // response that is both kicked off and not found is treated as kicked off.
            if (response.IsKickOff)
            {
                // 被踢出的情况
                CurrentGenerateRoom = null;
                if (PokemonKickOffAction != null)
                    PokemonKickOffAction();
                DebugLog.LogDebug("[DEBUG] Pokemon is kicked off.");
            }
            else if (!response.Found)
            {
                if (RoomNotFoundAction != null)
                    RoomNotFoundAction();
                DebugLog.LogDebug("[DEBUG] Not found room.");
            }
            else if (response.HasPokemonBorn)
            {
                // When the birth has already happened, the player's GenerateRoomId is set back to
                // 0 as well as the local room, so the player no longer counts as being in a room.
                CurrentGenerateRoom = null;
                ClientApplication.Instance.CurrentPlayer.GenerateRoomId = 0;
                if (HasPokemonBornAction != null)
                    HasPokemonBornAction();
                DebugLog.LogDebug("[DEBUG] There is a pokemon born.");
            }
            else if (response.PositionCount >= OperatorBase.CoreSetting.AskPokemonsInGenerateRoomCount)
            {
                if (RoomFullAction != null)
                    RoomFullAction();
                DebugLog.LogDebug("[DEBUG] Room is full.");
            }
            else
            {
                // Builds the local room from the creator, the creator's Pokemon, the other
                // players' asked Pokemon and the player's own Pokemon ids.
                CurrentGenerateRoom =
                       GenerateRoom.FromServer(CurrentRoomInfoEntity,
                       response.CreateBasePlayerEntity,
                           response.CreatePokemonEntity,
                           response.OthersAskedPokemons,
                           response.SelfPokemonIds);

                // The starting state depends on role and contents. A creator goes to
                // HomePrepareGenerate if anyone has asked or if they have placed their own
                // Pokemon, and otherwise to HomeWaitForRequest. A visitor goes to AwayRequest if
                // they already have a Pokemon in the room, and otherwise to AwayViewRoom.
                if (response.IsCreator)
                {
                    //房主 有询问者 则安排
                    if (CurrentGenerateRoom.OthersAskedPokemons != null && CurrentGenerateRoom.OthersAskedPokemons.Count > 0)
                    {
                        enmGenerateRoomState = GenerateRoomState.HomePrepareGenerate;
                    }
                    //房主 有自己宝可梦 则大厅里提示安排
                    else if (CurrentGenerateRoom.SelfPokemons != null && CurrentGenerateRoom.SelfPokemons.Count > 0)
                    {
                        enmGenerateRoomState = GenerateRoomState.HomePrepareGenerate;
                    }
                    //房主 无询问者 无自己宝可梦 则等待
                    else
                    {
                        enmGenerateRoomState = GenerateRoomState.HomeWaitForRequest;
                    }
                }
                else
                {
                    //非房主 有自己宝可梦 则在询问界面提示安排
                    if (CurrentGenerateRoom.SelfPokemons != null && CurrentGenerateRoom.SelfPokemons.Count > 0)
                    {
                        enmGenerateRoomState = GenerateRoomState.AwayRequest;
                    }
                    else
                    {
                        enmGenerateRoomState = GenerateRoomState.AwayViewRoom;
                    }
                }

                // Called without a null check, so the CoEnterRoom callback must not be null.
                EnterRoomSuccessAction();
            }
        }
        
        #endregion

        #region 安排繁殖宝可梦

        /// <summary>
        /// Callbacks are saved before the request starts. On a failed request callbackfail is
        /// called directly, and must not be null. On a successful request nothing happens here:
        /// QueryGenerateRoomCallback decides which saved handler runs, based on whether the room
        /// was found.
        /// </summary>
        public IEnumerator CoQueryGenerateRoom(ulong proomid,Action<GenerateRoomInfoEntity> callback, Action callbackfail)
        {
            QueryGenerateRoomAction = callback;
            QueryGenerateRoomActionFailed = callbackfail;

            var coroutine = StartCoroutine<GameErrorCode>(
                Network.GenerateRoom.CoQueryGenerateRoom(proomid));
            yield return coroutine.ActualCoroutine;

            if (coroutine.ReturnValue != GameErrorCode.Success)
            {
                callbackfail();
                DebugLog.LogDebug("[DEBUG] {0}", coroutine.ReturnValue);
            }
        }
        internal void QueryGenerateRoomCallback(QueryGenerateRoomResponse response)
        {
            // The response is handled in one of two ways: if the room was found, its info goes to
            // the success handler, otherwise the failure handler runs. Each handler is skipped if
            // it is null.
            if (response.Found)
            {
                if (QueryGenerateRoomAction != null)
                    QueryGenerateRoomAction(response.GenerateRoomInfo);
            }
            else
            {
                if (QueryGenerateRoomActionFailed != null)
                    QueryGenerateRoomActionFailed();
            }
        }

        /// <summary>
        /// Checks whether a room can be created with the given Pokemon at the given server time,
        /// and as a side effect overwrites buyGenerateCount, useRealMoney and useItem with the
        /// resources that creating the room would use.
        /// </summary>
        public GameErrorCode CanCreateGenerateRoom(Pokemon ppokemon,DateTime serverNow)
        {
            var generateRoomOperator = new GenerateRoomOperator();
            var pokemonOperator = new PokemonOperator(ppokemon);
            return generateRoomOperator.CanCreateGenerateRoom(
                Game.PlayerLogic.SharedPlayerOperator,
                pokemonOperator,
                Client.CurrentPlayer.ItemInventory,
                out buyGenerateCount,
                out useRealMoney,
                out useItem,serverNow);
        }

        /// <summary>
        /// First step of creating a room. Only when the server accepts the preparation does this
        /// build the local CurrentGenerateRoom, which CoCreateRoom depends on later, and then call
        /// callback.
        /// </summary>
        public IEnumerator CoPerpareForCreateRoom(Pokemon ppokemon, System.Action callback)
        {
            var coroutine = StartCoroutine<GameErrorCode>(
                Network.GenerateRoom.CoPerpareForCreateRoom(ppokemon.Id));
            yield return coroutine.ActualCoroutine;

            if (coroutine.ReturnValue == GameErrorCode.Success)
            {
                SetCurrentGenerateRoomFromUi(ppokemon);
                callback();
            }
            else
            {
                DebugLog.LogDebug("[DEBUG] {0}", coroutine.ReturnValue);
            }
        }

        internal void PerpareForCreateRoomCallback(SimpleUInt32Response response)
        {
            #region RealMoney - 绝对是为了检测回滚和预期的数据
            // The server's number is treated as the player's RealMoney. When the local value
            // differs, the mismatch is logged as an error and the local value is replaced.
            if (response.Number != Client.CurrentPlayer.RealMoney)
            {
                DebugLog.LogError(string.Format("[Client Data Not Equals Server] RealMoney:{0};response.RealMoney:{1}", Client.CurrentPlayer.RealMoney, response.Number));
                Client.CurrentPlayer.RealMoney = response.Number;
            }
            #endregion
        }

        /// <summary>
        /// Builds a room model on the client for the current player and Pokemon; the city passed in
        /// is String.Empty.
        /// </summary>
        public void SetCurrentGenerateRoomFromUi(Pokemon ppokemon)
        {
            string City = String.Empty;

            CurrentGenerateRoom = GenerateRoom.ClientCreate(ClientApplication.Instance.CurrentPlayer, ppokemon, City);
        }

        /// <summary>
        /// Narrower check than CanCreateGenerateRoom: of the three flag fields it writes only
        /// useItem.
        /// </summary>
        public GameErrorCode CanRealCreateGenerateRoom(Pokemon ppokemon, DateTime serverNow)
        {
            var generateRoomOperator = new GenerateRoomOperator();
            var pokemonOperator = new PokemonOperator(ppokemon);
            return generateRoomOperator.CanRealCreateGenerateRoom(
                GameManager.Instance.PlayerLogic.SharedPlayerOperator,
                pokemonOperator,
                ClientApplication.Instance.CurrentPlayer.ItemInventory,
                out useItem,serverNow);
        }

        /// <summary>
        /// Uses the server-assigned RoomId to update the player and the room's creating Pokemon, so
        /// CurrentGenerateRoom must already have been set.
        /// </summary>
        private void ChangePokemonAndPlayerWhenRealCreateSuccess(CreateRoomResponse response)
        {
            var generateRoomOperator = new GenerateRoomOperator();
            generateRoomOperator.ChangePokemonAndPlayerWhenRealCreateSuccess(
                ClientApplication.Instance.CurrentPlayer,
                CurrentGenerateRoom.CreatePokemon,
                response.RoomId);
        }

        private void UseMaleEquipment()
        {
            var generateRoomOperator = new GenerateRoomOperator();
            generateRoomOperator.UseMaleEquipment(
                ClientApplication.Instance.CurrentPlayer.ItemInventory);
        }

        /// <summary>
        /// Needs CurrentGenerateRoom from CoPerpareForCreateRoom, because the male check below
        /// reads its CreatePokemon. On success the creator starts out waiting for requests, the
        /// male equipment item is used only for a male Pokemon, and then callback runs.
        /// </summary>
        public IEnumerator CoCreateRoom(Guid ppokemonid, string ptitle, System.Action callback)
        {
            var coroutine = StartCoroutine<GameErrorCode>(
                Network.GenerateRoom.CoCreateRoom(ppokemonid,ptitle));
            yield return coroutine.ActualCoroutine; 
            
            if (coroutine.ReturnValue == GameErrorCode.Success)
            {
                enmGenerateRoomState =  GenerateRoomState.HomeWaitForRequest;
                if (CurrentGenerateRoom.CreatePokemon.IsMale)
                {
                    UseMaleEquipment();
                }
                callback();
            }
            else
            {
                DebugLog.LogDebug("[DEBUG] {0}", coroutine.ReturnValue);
            }
        }

        internal void CreateRoomCallback(CreateRoomResponse response)
        {
            // Stores the new room id on the local model before the player and Pokemon changes,
            // which take the same id from the response.
            CurrentGenerateRoom.Id = response.RoomId;
            ChangePokemonAndPlayerWhenRealCreateSuccess(response);
        }

        /// <summary>
        /// Triggers the birth in room proomid. On success it releases the room on the client: it
        /// clears the creator's GenerateRoomId, unlocks every Pokemon the local model knows about,
        /// drops CurrentGenerateRoom and then calls callback.
        /// </summary>
        public IEnumerator CoGeneratePokemon(Pokemon ppokemon, ulong proomid, System.Action callback)
        {
            var coroutine = StartCoroutine<GameErrorCode>(
                Network.GenerateRoom.CoGeneratePokemon(ppokemon.Id,proomid));
            yield return coroutine.ActualCoroutine;

            if (coroutine.ReturnValue == GameErrorCode.Success)
            {
                //the creator exit the room 
                if (CurrentGenerateRoom.CreatePlayer.Id == ClientApplication.Instance.CurrentPlayer.Id)
                {
                    ClientApplication.Instance.CurrentPlayer.GenerateRoomId = 0;
                }
                CurrentGenerateRoom.CreatePokemon.IsLock = false;
                if (CurrentGenerateRoom.SelfPokemons != null && CurrentGenerateRoom.SelfPokemons.Count > 0)
                {
                    foreach (var item in CurrentGenerateRoom.SelfPokemons)
                    {
                        item.IsLock = false;
                    }
                }
                // OthersAskedPokemons is enumerated as key/value pairs, and each Pokemon is the
                // pair's Value.
                if (CurrentGenerateRoom.OthersAskedPokemons != null && CurrentGenerateRoom.OthersAskedPokemons.Count > 0)
                {
                    foreach (var item in CurrentGenerateRoom.OthersAskedPokemons)
                    {
                        item.Value.IsLock = false;
                    }
                }
                // The room model is cleared after the unlocking, because the loops above read it.
                CurrentGenerateRoom = null;
                callback();
            }
            else
            {
                DebugLog.LogDebug("[DEBUG] {0}", coroutine.ReturnValue);
            }
        }
        internal void GeneratePokemonCallback(ErrorCodeResponse response)
        {
            if (response.Result != GameErrorCode.Success)
                DebugLog.LogDebug("[DEBUG] {0}", response.Result);
        }

        #endregion

        #region 询问繁殖宝可梦

        /// <summary>
        /// Checks against the room currently held whether this Pokemon can be added as a request,
        /// and overwrites the three resource flags that CoAddRequestPokemon later passes to
        /// ResumeResourceForGenerateRoom; this check therefore has to run before that coroutine.
        /// </summary>
        public GameErrorCode CanAddRequestPokemon(Pokemon ppokemon, DateTime serverNow)
        {
            var generateRoomOperator = new GenerateRoomOperator();
            var pokemonOperator = new PokemonOperator(ppokemon);
            return generateRoomOperator.CanAddRequestPokemon(
                CurrentGenerateRoom,
                GameManager.Instance.PlayerLogic.SharedPlayerOperator,
                pokemonOperator,
                ClientApplication.Instance.CurrentPlayer.ItemInventory,
                out buyGenerateCount,
                out useRealMoney,
                out useItem,serverNow);
        }

        private void ChangePokemonAndPlayerWhenAddSuccess(Pokemon ppokemon, ulong proomid)
        {
            var generateRoomOperator = new GenerateRoomOperator();
            generateRoomOperator.ChangePokemonAndPlayerWhenAddSuccess(
                ClientApplication.Instance.CurrentPlayer,
                ppokemon,
                proomid);
        }

        /// <summary>
        /// Applies the resource use that the last Can* check worked out, reading the
        /// buyGenerateCount, useRealMoney and useItem field values as they are now.
        /// </summary>
        private void ResumeResourceForGenerateRoom(Pokemon ppokemon)
        {
            var gameOperator = new GenerateRoomOperator();
            var pokemonOperator = new PokemonOperator(ppokemon);
            gameOperator.ResumeResourceForGenerateRoom(
                GameManager.Instance.PlayerLogic.SharedPlayerOperator,
                pokemonOperator,
                ClientApplication.Instance.CurrentPlayer.ItemInventory,
                buyGenerateCount,
                useRealMoney,
                useItem);
        }

        /// <summary>
        /// On success it updates the room model, then player resources, then the Pokemon and player
        /// for proomid, and finally the state. A failure of the local AddRequestPokemon is only
        /// logged and the remaining steps still run.
        /// </summary>
        public IEnumerator CoAddRequestPokemon(Pokemon ppokemon, ulong proomid, System.Action callback)
        {
            var coroutine = StartCoroutine<GameErrorCode>(
                Network.GenerateRoom.CoAddRequestPokemon(ppokemon.Id,proomid));
            yield return coroutine.ActualCoroutine;

            if (coroutine.ReturnValue == GameErrorCode.Success)
            {
                var code = CurrentGenerateRoom.AddRequestPokemon(ClientApplication.Instance.CurrentPlayer.Id, ppokemon.Id);
                if(code != GameErrorCode.Success)
                    DebugLog.LogDebug("[DEBUG] AddPokemon：{0}", code);

                ResumeResourceForGenerateRoom(ppokemon);

                ChangePokemonAndPlayerWhenAddSuccess(ppokemon, proomid);

                // The state is written on GameManager's GenerateRoomLogic instance, and ownership
                // is read from that instance's room. A creator ends up in HomePrepareGenerate and
                // anyone else in AwayRequest.
                if (GameManager.Instance.GenerateRoomLogic.CurrentGenerateRoom.CreatePlayer.Id == ClientApplication.Instance.CurrentPlayer.Id)// 如果是自己的房间
                {
                    GameManager.Instance.GenerateRoomLogic.enmGenerateRoomState = GenerateRoomState.HomePrepareGenerate;
                }
                else
                {
                    GameManager.Instance.GenerateRoomLogic.enmGenerateRoomState = GenerateRoomState.AwayRequest;
                }
                callback();
            }
            else
            {
                DebugLog.LogDebug("[DEBUG] {0}", coroutine.ReturnValue);
            }
        }
        #endregion

        #region 取消询问繁殖宝可梦

        /// <summary>
        /// 是否能取消订单
        /// </summary>
        /// <returns></returns>
        public bool CanCancelRoom()
        {
           var gameOperator = new GenerateRoomOperator();
           // The current player's id and room are passed to the shared operator, which gives the
           // answer.
           return gameOperator.CanCancelRoom(ClientApplication.Instance.CurrentPlayer.Id, CurrentGenerateRoom);
        }

        /// <summary>
        /// Gathers the creator's Pokemon and each of the player's own placed Pokemon into one list,
        /// so the operator can undo all of them along with the player's items.
        /// </summary>
        private void CancelRoom()
        {
            var generateRoomOperator = new GenerateRoomOperator();

            var pokemons = new List<IPokemonEntity>();
            pokemons.Add(CurrentGenerateRoom.CreatePokemon);
            if (CurrentGenerateRoom.SelfPokemons != null && CurrentGenerateRoom.SelfPokemons.Count>0)
            {
                for (int i = 0; i < CurrentGenerateRoom.SelfPokemons.Count;i++)
                {
                    pokemons.Add(CurrentGenerateRoom.SelfPokemons[i]);
                }
            }

            generateRoomOperator.CancelRoom(
                ClientApplication.Instance.CurrentPlayer,
                pokemons,
                ClientApplication.Instance.CurrentPlayer.ItemInventory);
        }

        public IEnumerator CoCancelRoom(System.Action callback)
        {
            // The room to cancel is the player's GenerateRoomId, not CurrentGenerateRoom.Id. On
            // success the local undo runs, the state goes back to CreateRoom, and callback is
            // called.
            var coroutine = StartCoroutine<GameErrorCode>(
                Network.GenerateRoom.CoCancelRoom(ClientApplication.Instance.CurrentPlayer.GenerateRoomId));
            yield return coroutine.ActualCoroutine;

            if (coroutine.ReturnValue == GameErrorCode.Success)
            {
                CancelRoom();
                enmGenerateRoomState = GenerateRoomState.CreateRoom; 
                callback();
            }
            else
            {
                DebugLog.LogDebug("[DEBUG] {0}", coroutine.ReturnValue);
            }
        }
        #endregion

        #region
        /// <summary>
        /// 是否能取消询问宝可梦
        /// </summary>
        /// <returns></returns>
        public bool CanCancelPokemon()
        {
            var gameOperator = new GenerateRoomOperator();
            // The question is passed to the operator using the current room's RoomId.
            return gameOperator.CanCancelPokemon(GameManager.Instance.PlayerLogic.SharedPlayerOperator, CurrentGenerateRoom.RoomId);
        }

        private void CancelPokemon(Pokemon ppokemon)
        {
            var generateRoomOperator = new GenerateRoomOperator();
            generateRoomOperator.CancelPokemon(
                ClientApplication.Instance.CurrentPlayer
                , ppokemon
                , ClientApplication.Instance.CurrentPlayer.ItemInventory);
        }

        /// <summary>
        /// pplayer names the owner whose entry is removed from the room model. The state is worked
        /// out after the removal so that it reflects what is left, and the local undo in
        /// CancelPokemon runs after the state is set.
        /// </summary>
        public IEnumerator CoCancelPokemon(IBasePlayerEntity pplayer, Pokemon ppokemon,ulong proomid, System.Action callback)
        {
            var coroutine = StartCoroutine<GameErrorCode>(
                Network.GenerateRoom.CoCancelPokemon(ppokemon.Id,proomid));
            yield return coroutine.ActualCoroutine;

            if (coroutine.ReturnValue == GameErrorCode.Success)
            {
                var code = CurrentGenerateRoom.RemoveRequestPokemon(pplayer.Id, ppokemon.Id);
                if (code != GameErrorCode.Success)
                    DebugLog.LogDebug("[DEBUG] RemoveRequestPokemon：{0}", code);

                // A creator drops to HomeWaitForRequest only when neither asked nor own Pokemon
                // remain. A visitor always goes back to AwayViewRoom, and the room id is logged at
                // error level.
                if (CurrentGenerateRoom.IsCreator(ClientApplication.Instance.CurrentPlayer.Id))
                {
                    if (CurrentGenerateRoom.OthersAskedPokemons != null && CurrentGenerateRoom.OthersAskedPokemons.Count > 0)
                    {
                        enmGenerateRoomState = GenerateRoomState.HomePrepareGenerate;
                    }
                    else if (CurrentGenerateRoom.SelfPokemons != null && CurrentGenerateRoom.SelfPokemons.Count > 0)
                    {
                        enmGenerateRoomState = GenerateRoomState.HomePrepareGenerate;
                    }
                    else
                    {
                        enmGenerateRoomState = GenerateRoomState.HomeWaitForRequest;
                    }
                }
                else 
                {
                    enmGenerateRoomState = GenerateRoomState.AwayViewRoom;
                    DebugLog.LogError("[------] CurrentRoomId - " + CurrentGenerateRoom.RoomId);
                }

                CancelPokemon(ppokemon);
                callback();
            }
            else
            {
                DebugLog.LogDebug("[DEBUG] {0}", coroutine.ReturnValue);
            }
        }

        internal void CancelPokemonCallback(ErrorCodeResponse response)
        {
            if (response.Result != GameErrorCode.Success)
                DebugLog.LogDebug("[DEBUG] {0}", response.Result);
        }

        /// <summary>
        /// Creator-side removal of another player's request. The state is worked out from what
        /// remains, the same way as for a creator in CoCancelPokemon, but CancelPokemon is not
        /// called, so the local player's items and Pokemon stay unchanged.
        /// </summary>
        public IEnumerator CoKickOffRequestPokemon(IBasePlayerEntity pplayer, Pokemon ppokemon,ulong proomid, System.Action callback)
        {
            var coroutine = StartCoroutine<GameErrorCode>(
                Network.GenerateRoom.CoKickOffRequestPokemon(ppokemon.Id, proomid));
            yield return coroutine.ActualCoroutine;

            if (coroutine.ReturnValue == GameErrorCode.Success)
            {
                var code = CurrentGenerateRoom.RemoveRequestPokemon(pplayer.Id, ppokemon.Id);
                if (code != GameErrorCode.Success)
                    DebugLog.LogDebug("[DEBUG] RemoveRequestPokemon：{0}", code);

                // A room with asked or own Pokemon left stays in HomePrepareGenerate; an empty
                // room goes back to HomeWaitForRequest.
                if (CurrentGenerateRoom.OthersAskedPokemons != null && CurrentGenerateRoom.OthersAskedPokemons.Count > 0)
                {
                    enmGenerateRoomState = GenerateRoomState.HomePrepareGenerate;
                }
                else if (CurrentGenerateRoom.SelfPokemons != null && CurrentGenerateRoom.SelfPokemons.Count > 0)
                {
                    enmGenerateRoomState = GenerateRoomState.HomePrepareGenerate;
                }
                else
                {
                    enmGenerateRoomState = GenerateRoomState.HomeWaitForRequest;
                }

                callback();
            }
            else
            {
                DebugLog.LogDebug("[DEBUG] {0}", coroutine.ReturnValue);
            }
        }
        #endregion
    }
}
