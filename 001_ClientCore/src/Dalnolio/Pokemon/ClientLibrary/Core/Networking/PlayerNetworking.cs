/*
 * PlayerNetworking sends the player's account requests to the server and applies the typed
 * responses to the client's game state. These cover redeem codes, creating and selecting a player,
 * status polling, pending orders, the player list, the gallery, avatar saving and tutorial steps.
 * Each Co* coroutine yields on the inherited CoSendRequest with a command code, a request body and
 * a callback. Once that finishes, it copies the command's entry from LastGameErrorCodeByCommand
 * into LastGameErrorCode. Most callbacks return early unless the transport status is Ok and Result
 * is zero, then write into Client.CurrentPlayer or the GameManager logic objects.
 * SelectPlayerCallback builds the SharedPlayerOperator that the status callback later uses for
 * experience and currency changes, so a player must be selected or created before status updates
 * are applied.
 */
using System.Collections;
using System.Collections.Generic;
using System;

using Dalnolio.Pokemon.ClientLibrary.Core.Events.EventArgs;
using static Dalnolio.Pokemon.ClientLibrary.Core.Events.EventSenders;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Net;
using Dalnolio.Pokemon.ServerClientShared.Net.Request;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
using Dalnolio.Pokemon.ServerClientShared.Core;
using Dalnolio.Utilities;



namespace Dalnolio.Pokemon.ClientLibrary.Core.Networking
{
    public class PlayerNetworking : NetworkingBase
    {
        /// <summary>
        /// Shared by every Co* method in this class and overwritten when each one finishes, so
        /// callers should read it right after yielding the coroutine whose result they want.
        /// </summary>
        internal GameErrorCode LastGameErrorCode { get; private set; }

        #region Redeem Codes

        /// <summary>
        /// The redeem code travels as the Name field of a generic string request.
        /// </summary>
        internal IEnumerator CoRedeemCode(string cdkey)
        {
            yield return StartCoroutine(CoSendRequest<ExChangeCdKeyResponse>(
                CommandCodes.ExChangeCdKey,
                new SimpleStringRequest { Name = cdkey },
                OnResponseCallback));

            LastGameErrorCode = LastGameErrorCodeByCommand[CommandCodes.ExChangeCdKey];
            yield break;
        }

        /// <summary>
        /// Unlike most callbacks here, this one passes the response to OnRedeem without checking
        /// status or Result, so OnRedeem receives unsuccessful responses as well.
        /// </summary>
        private void OnResponseCallback(NetworkRequestStatus status, IPacketHeader header, ExChangeCdKeyResponse response)
        {
            Game.PlayerLogic.OnRedeem(response);
        }

        #endregion

        #region CreatePlayer,SelectPlayer

        /// <summary>
        /// Creation is answered with a SelectPlayerResponse and handled by SelectPlayerCallback, so
        /// a successful create also makes the new player current and sets up the operator and
        /// notifications.
        /// </summary>
        internal IEnumerator CoCreatePlayer(string playerName, string templateId)
        {
            var request =
                new CreatePlayerRequest
                {
                    PlayerName = playerName,
                    TemplateId = templateId
                };

            yield return StartCoroutine(CoSendRequest<SelectPlayerResponse>(
                CommandCodes.CreatePlayer,
                request,
                SelectPlayerCallback)
            );

            LastGameErrorCode = LastGameErrorCodeByCommand[CommandCodes.CreatePlayer];
            yield break;
        }

        /// <summary>
        /// A status poll with an empty body, whose response carries everything that changed on the
        /// server since the last poll.
        /// </summary>
        internal IEnumerator CoUpdatePlayerStatus()
        {
            yield return StartCoroutine(CoSendRequest<StatusChangeResponse>(
                CommandCodes.UpdatePlayerStatus,
                new EmptyRequest(),
                UpdatePlayerStatusCallback)
            );
            LastGameErrorCode = LastGameErrorCodeByCommand[CommandCodes.UpdatePlayerStatus];
            yield break;
        }

        /// <summary>
        /// Applies a status poll in a fixed order: auto-fight trophies, red envelopes, the status
        /// event, friend count, items, experience, VIP level, game money, real money, pending
        /// orders, then activity data.
        /// </summary>
        private void UpdatePlayerStatusCallback(NetworkRequestStatus status, IPacketHeader header, StatusChangeResponse response)
        {
            if (status != NetworkRequestStatus.Ok) return;
            if (response.Result != 0) return;

            // Offline auto-fight rewards are split three ways, with items and equipment to the
            // backpack, experience and money to the player, and new Pokémon and their experience
            // to the Pokémon logic.
            if (response.Record.WinCount > 0)
            {
                Game.BackpackLogic.ProcessAutoFightTrophy(response.PlayerChangesAfterFight.AddItems, response.PlayerChangesAfterFight.AddPlayerEquipments);
                Game.PlayerLogic.ProcessAutoFightTrophy(response.PlayerChangesAfterFight.PlayerAddExp, response.PlayerChangesAfterFight.PlayerIncreaseGameMoney);
                Game.PokemonLogic.ProcessAutoFightTrophy(response.PlayerChangesAfterFight.AddPokemons.PokemonEntities, response.PlayerChangesAfterFight.PokemonIncreaseExp.Pokemons);
            }

            var statusArgs = new StatusChangeArgs(response.StatusEntity.GenerateRoomChange, response.StatusEntity.NewPokemonFromGenerateRoom, response.StatusEntity.NewIndividualMailCount, response.StatusEntity.NewFriendRequestCount);


            List<RedEnvelopEntity> redEnvelopEntities = response.RedEnvelopEntities;

            // The list is replaced on every poll, so envelopes from earlier polls are dropped, and
            // a null or empty server list leaves it empty.
            Game.RedEnvelopeLogic.RedEnvelopeList = new List<RedEnvelope>();
            if (redEnvelopEntities != null && redEnvelopEntities.Count > 0)
            {
                foreach (RedEnvelopEntity redEnvelopEntity in redEnvelopEntities)
                {
                    Game.RedEnvelopeLogic.RedEnvelopeList.Add(RedEnvelope.FromServer(redEnvelopEntity));
                }
            }

            // Raised after the envelope list is rebuilt but before NewApplyFriendCount is
            // assigned, so handlers reading that property during the event still see the previous
            // count.
            LogicEventHolder.OnNewStatusChange(statusArgs);
            GameManager.Instance.FriendLogic.NewApplyFriendCount = response.StatusEntity.NewFriendRequestCount;

            //更新道具
            foreach (KeyValuePair<string, int> pair in response.StatusEntity.ItemWithCount)
            {
                // Each entry is an item id with a count added to the current player's inventory.
                ClientApplication.Instance.CurrentPlayer.ItemInventory.AddItem(pair.Key, pair.Value);
            }

            //更新经验
            if (response.StatusEntity.PlayerAddExp != 0)
            {
                uint prevLevel;
                byte prevLevelHighest;
                int pointAdded;
                // The previous-level and added-point outputs are required by the signature but not
                // used here.
                Game.PlayerLogic.SharedPlayerOperator.IncreasePlayerExperince(response.StatusEntity.PlayerAddExp, out prevLevel, out prevLevelHighest, out pointAdded);
            }

            //更新VIP等级
            if (response.StatusEntity.VipLevelChange != 0)
            {
                Client.CurrentPlayer.VipLevel +=(byte)(response.StatusEntity.VipLevelChange);
            }

            //更新游戏币
            if (response.StatusEntity.ChangePlayerGameMoney > 0)
            {
                // The same amount is passed twice and logged as SMSExchange; a signed change of
                // +200 calls IncreaseGameMoney(200, 200, …).
                Game.PlayerLogic.SharedPlayerOperator.IncreaseGameMoney((ulong)response.StatusEntity.ChangePlayerGameMoney, (ulong)response.StatusEntity.ChangePlayerGameMoney, LogEventTypes.GameMoneyChangeReasons.SMSExchange);
            }
            if (response.StatusEntity.ChangePlayerGameMoney < 0)
            {
                // A negative change is negated before the unsigned cast, so -50 becomes
                // UseGameMoney(50, 50, …).
                Game.PlayerLogic.SharedPlayerOperator.UseGameMoney((ulong)(-response.StatusEntity.ChangePlayerGameMoney), (ulong)(-response.StatusEntity.ChangePlayerGameMoney), LogEventTypes.GameMoneyChangeReasons.SMSExchange);
            }

            //更新钻石
            if (response.StatusEntity.ChangePlayerRealMoney > 0)
            {
                // Real money follows the same sign split as game money, with the positive value
                // cast to uint.
                Game.PlayerLogic.SharedPlayerOperator.IncreaseRealMoney((uint)response.StatusEntity.ChangePlayerRealMoney, (uint)response.StatusEntity.ChangePlayerRealMoney, LogEventTypes.RealMoneyChangeReasons.SMSExchange);
            }
            if (response.StatusEntity.ChangePlayerRealMoney < 0)
            {
                // For example, -30 is negated to 30 and spent through UseRealMoney.
                Game.PlayerLogic.SharedPlayerOperator.UseRealMoney((uint)(-response.StatusEntity.ChangePlayerRealMoney), (uint)(-response.StatusEntity.ChangePlayerRealMoney), LogEventTypes.RealMoneyChangeReasons.SMSExchange);
            }

            //检查订单，兑换货币
            if (response.StatusEntity.NotExchangedOrders.Count > 0)
                StartCoroutine(CoMakeOrder());

            // The activity string goes to the UI last, after all player state from this poll has
            // been applied.
            UIEventHolder.OnActivityDataResponse(response.ActivityBasicDataString);
        }

        #region Activity
        /// <summary>
        /// Starts the activity request as a typed coroutine and then waits on its ActualCoroutine
        /// so this method ends only after the request completes; the callback ignores the error
        /// code.
        /// </summary>
        private IEnumerator CoScheduleActivityData()
        {
            Coroutine<GameErrorCode> co;
            yield return co = StartCoroutine<GameErrorCode>(Game.ActivityLogic.CoSendGetActivitiesInfoRequest(ActivityData_callback));
            yield return co.ActualCoroutine;
        }
        private void ActivityData_callback(GameErrorCode err)
        {
        }
        #endregion

        /// <summary>
        /// Also started by the status callback without being awaited whenever the status lists
        /// orders not yet exchanged.
        /// </summary>
        internal IEnumerator CoMakeOrder()
        {
            yield return StartCoroutine(CoSendRequest<MakeOrderResponse>(
                CommandCodes.MakeOrder,
                new EmptyRequest(),
                MakeOrderCallback)
            );

            LastGameErrorCode = LastGameErrorCodeByCommand[CommandCodes.MakeOrder];
            yield break;
        }

        /// <summary>
        /// On success, hands the settled orders plus the server's real-money and VIP values to
        /// RechargeLogic.
        /// </summary>
        private void MakeOrderCallback(NetworkRequestStatus status, IPacketHeader header, MakeOrderResponse response)
        {
            if (status != NetworkRequestStatus.Ok) return;
            if (response.Result != 0) return;

            Game.RechargeLogic.ServerChargeSucceed(response.OrderInfos, response.RealMoney, response.VipLevel);
        }


        /// <summary>
        /// Fetches this account's players on the server; the callback replaces PlayerLogic.Players
        /// wholesale.
        /// </summary>
        internal IEnumerator CoGetPlayerList()
        {
            yield return StartCoroutine(CoSendRequest<GetPlayerEntitiesInServerResponse>(
                CommandCodes.GetPlayerList,
                new EmptyRequest(),
                GetPlayerListCallback)
            );

            LastGameErrorCode = LastGameErrorCodeByCommand[CommandCodes.GetPlayerList];
            yield break;
        }

        internal IEnumerator CoGetGallery()
        {
            yield return StartCoroutine(CoSendRequest<GetGalleryResponse>(
                CommandCodes.GetGallery,
                new EmptyRequest(),
                GetGalleryCallback)
            );

            LastGameErrorCode = LastGameErrorCodeByCommand[CommandCodes.GetGallery];
            yield break;
        }
        /// <summary>
        /// Replaces the whole gallery with the server copy; on failure the previous gallery stays.
        /// </summary>
        private void GetGalleryCallback(NetworkRequestStatus status, IPacketHeader header, GetGalleryResponse response)
        {
            if (status != NetworkRequestStatus.Ok) return;
            if (response.Result != 0) return;
            GameManager.Instance.PlayerLogic.Gallery = response.Gallery;
        }

        /// <summary>
        /// Same pattern as the gallery: the stored list stays as it was unless the request and
        /// Result both succeed.
        /// </summary>
        private void GetPlayerListCallback(NetworkRequestStatus status, IPacketHeader header, GetPlayerEntitiesInServerResponse response)
        {
            if (status != NetworkRequestStatus.Ok) return;
            if (response.Result != 0) return;
            GameManager.Instance.PlayerLogic.Players = response.Players;
        }

        /// <summary>
        /// Replaces the current player and rebuilds every value derived from it, then schedules the
        /// local push notifications.
        /// </summary>
        private void SelectPlayerCallback(NetworkRequestStatus status, IPacketHeader header, SelectPlayerResponse response)
        {
            if (status != NetworkRequestStatus.Ok) return;
            if (response.Result != 0) return;

            // The player is replaced before the tutorial status and the level event are set, so
            // that the event sees the new player. The friend, tower, recharge and gacha fields are
            // assigned only after that event.
            Client.CurrentPlayer = Player.FromServer(response.Player);
            Client.CurrentPlayer.TutorialStatus = Tutorial.FromServer(response.TutorialEntity);
            LogicEventHolder.OnPlayerLevelChanged();
            Client.CurrentPlayer.ApplyFriendCount = response.ApplyFriendCount;
            Client.CurrentPlayer.DestinyTowerLayer = response.DestinyTowerLayer;
            Client.CurrentPlayer.DestinyTowerSweepCount = response.DestinyTowerSweepCount;
            Client.CurrentPlayer.RechargeDataEntity = RechargeInfo.FromServer(response.RechargeEntity);
            Client.CurrentPlayer.GachaDataEntity = GachaInfo.FromServer(response.GachaEntity);
            Client.CurrentPlayer.FriendList = response.FriendList;
            Client.CurrentPlayer.AppliedFriendList = response.AppliedFriendList;
            // Rebuilt here because the operator wraps the player object. An operator kept from a
            // previous selection would keep changing the old player. Both constructor arguments
            // are the same current player.
            GameManager.Instance.PlayerLogic.SharedPlayerOperator = new PlayerOperator(Client.CurrentPlayer, Client.CurrentPlayer);

            GameManager.Instance.FriendLogic.SetRemainTreeRipeTime(response.RemainTreeRipeTime);
            GameManager.Instance.FightLogic.OffLineFightingData(response.Record, response.PlayerChangesAfterFight);
            GameManager.Instance.ActivityLogic.CountdownGiftInfo = response.CountdownGiftInfo;
            GameManager.Instance.ActivityLogic.HasGotSecondDayGiftList = response.AwardedLoginPokemonActivityNumbers;

            DateTime now;

            // 注册通知
            Double leftTime = Game.GachaLogic.GetFreeGachaLeftTimeBySeconds();
            // Free-gacha reminder at local now plus the seconds the gacha logic reports as
            // remaining.
            now = DateTime.Now;

            // --- 免抽卡
            var gachaFreeTime = now.AddSeconds(leftTime);
            Client.PlatformFunctions.AddNotificationPush(NotificationTypes.FreeGacha, ExtendedMonoBehaviour._("免费抽卡时间到！训练师快来抽精灵吧！"), gachaFreeTime.ToTimestamp());

            // --- 神灵树果实成熟
            if (response.RemainTreeRipeTime > TimeSpan.Zero)
            {
                // A tree reminder is scheduled only when the server reports time left; zero or
                // negative means nothing is pushed.
                now = DateTime.Now;
                var treeRipeTime = now.Add(response.RemainTreeRipeTime);
                Client.PlatformFunctions.AddNotificationPush(NotificationTypes.FriendTree, ExtendedMonoBehaviour._("果实成熟"), treeRipeTime.ToTimestamp());
            }

            // --- 华丽大赛开赛、晋级战结束前半小时提醒
            var curPlayerTime = Game.ServerTimerLogic.GetCaculatedServerTime();
            // Match times are computed against the calculated server time, and only the difference
            // is added to the local clock because notifications use local timestamps. For example,
            // server time 10:00 with a start at 12:00 schedules the push two hours from local now.
            var matchStartTime = GameManager.Instance.MagnificentMatchLogic.GetNextMatchStartTime(curPlayerTime);
            var matchEndTime = GameManager.Instance.MagnificentMatchLogic.GetNextMatchEndTime(curPlayerTime);

            now = DateTime.Now;
            Client.PlatformFunctions.AddNotificationPush(NotificationTypes.MagnificentMatch, ExtendedMonoBehaviour._("华丽大赛开赛啦！“主人，我们也好想去战斗!”"), now.Add(matchStartTime.Subtract(curPlayerTime)).ToTimestamp());
            now = DateTime.Now;
            // The end reminder fires thirty minutes early: an end three hours away gives 3h − 30m,
            // a push 2h30m from local now.
            Client.PlatformFunctions.AddNotificationPush(NotificationTypes.MagnificentMatchEnd, ExtendedMonoBehaviour._("华丽大赛剩余时间不多啦！加油！冲刺！"), now.Add(matchEndTime.Subtract(curPlayerTime).Add(new TimeSpan(0, -30, 0))).ToTimestamp());
        }

        /// <summary>
        /// Sends the chosen player's Guid and shares SelectPlayerCallback with creation.
        /// </summary>
        public IEnumerator CoSelectPlayer(Guid playerId)
        {
            yield return StartCoroutine(CoSendRequest<SelectPlayerResponse>(
                CommandCodes.SelectPlayer,
                new SimpleGuidRequest { Id = playerId },
                SelectPlayerCallback)
            );

            LastGameErrorCode = LastGameErrorCodeByCommand[CommandCodes.SelectPlayer];
            yield break;
        }

        /// <summary>
        /// 玩家头像上传
        /// </summary>
        public IEnumerator CoUpLoadAvatarIcon(byte[] imageBytes)
        {
            
            // The raw image bytes go in a single request, and the error code is recorded like the
            // other commands.
            yield return StartCoroutine(CoSendRequest<ErrorCodeResponse>
                (
                    CommandCodes.UploadPlayerAvatarIcon,
                    new UploadPlayerAvatarRequest { ImageBytes=imageBytes },
                    UpLoadPlayerAvatarIconCallback
                )
            );

            LastGameErrorCode = LastGameErrorCodeByCommand[CommandCodes.UploadPlayerAvatarIcon];
            yield break;
        }

        /// <summary>
        /// Only checks the outcome; nothing in the client state is updated on either result.
        /// </summary>
        private void UpLoadPlayerAvatarIconCallback(NetworkRequestStatus status, IPacketHeader header, ErrorCodeResponse response)
        {
            if (status != NetworkRequestStatus.Ok) return;
            if (response.Result != 0)
            {
                
            }
        }

        /// <summary>
        /// 保存玩家头像信息
        /// </summary>
        public IEnumerator CoSaveAvatarPlayerInfo(string defaultIconId,bool isDefault)
        {
           // Sends the chosen icon id and whether it is a default icon.
           yield return  StartCoroutine(CoSendRequest<SaveAvatarPlayerInfoResponse>
               (
                   CommandCodes.SaveAvatarPlayerInfo,
                   new SaveAvatarPlayerInfoRequest { IconId = defaultIconId, IsDefault = isDefault },
                   SaveAvatarPlayerInFoCallback
               )
           );
           LastGameErrorCode = LastGameErrorCodeByCommand[CommandCodes.SaveAvatarPlayerInfo];
           yield break;

        }

        /// <summary>
        /// On success, passes the server's upload time to PlayerLogic.
        /// </summary>
        private void SaveAvatarPlayerInFoCallback(NetworkRequestStatus status, IPacketHeader header, SaveAvatarPlayerInfoResponse response)
        {
            if (status != NetworkRequestStatus.Ok) return;
            if (response.Result != 0) return;
            GameManager.Instance.PlayerLogic.UpLoadAvatarIconResponse(response.UploadServerTime);
        }
        /// <summary>
        /// This class provides no fake responses for testing, so any request to produce one throws.
        /// </summary>
        protected override TResponseBody GetFakeResponseBodyForTest<TResponseBody>(CommandCodes command, PacketBodyBase requestPacketBody)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// The tutorial step number travels in the SerialNumber field.
        /// </summary>
        internal IEnumerator CoSendTutorialSerialNumber(int serialNum)
        {
            yield return StartCoroutine(CoSendRequest<ErrorCodeResponse>(
                CommandCodes.FinishTutorial,
                new SimpleInt32Request { SerialNumber = serialNum },
                FinishTutorialCallback)
            );

            LastGameErrorCode = LastGameErrorCodeByCommand[CommandCodes.FinishTutorial];
            yield break;
        }

        /// <summary>
        /// Checks the header's protocol status rather than the status argument; either way no
        /// client state is changed.
        /// </summary>
        private void FinishTutorialCallback(NetworkRequestStatus status, IPacketHeader header, ErrorCodeResponse response)
        {
            if (header.StatusCode == ProtocolStatusCodes.OK)
            {
                if (response.Result != 0) return;
            }
        }

        /// <summary>
        /// Sent with an empty body; like the tutorial callback, its callback leaves state
        /// unchanged, so callers rely on LastGameErrorCode.
        /// </summary>
        internal IEnumerator CoSendFinishWelcome()
        {
            yield return StartCoroutine(CoSendRequest<ErrorCodeResponse>(
                CommandCodes.FinishWelcome,
                new EmptyRequest(),
                FinishWelcomeCallback)
            );

            LastGameErrorCode = LastGameErrorCodeByCommand[CommandCodes.FinishWelcome];
            yield break;
        }

        private void FinishWelcomeCallback(NetworkRequestStatus status, IPacketHeader header, ErrorCodeResponse response)
        {
            if (header.StatusCode == ProtocolStatusCodes.OK)
            {
                if (response.Result != 0) return;
            }
        }
    }
}
#endregion
