/*
 * Handles recharge and VIP-box purchases on the client. Init subscribes to the SDK charge-result
 * event, which only shows a tip. ServerChargeSucceed applies the server's list of processed orders
 * to the current player: it credits diamonds, charge totals and per-product counts, then
 * overwrites the VIP level and diamond balance with the server's values. Each purchase or query
 * flow runs as a coroutine that awaits a network call and passes the resulting error code to a
 * callback. SetPayParams and GetCardValidPeriodData store server data that PayParams and
 * CoSendGetCardValidPeriodMsg later hand out. VIP-box ownership checks combine a local list,
 * filled by UseMoneyAndGetVipBoxData, with the player's server-side list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Events;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ServerClientShared.Net;
using Dalnolio.Pokemon.ServerClientShared.Core;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;
using Dalnolio.Utilities;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ClientLibrary.Core;
using Dalnolio.Pokemon.ServerClientShared.Templates;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Operations {
    public class RechargeOperations : OperationsBase {
        /// <summary>
        /// The setters are internal, so code outside this assembly can only read the values;
        /// SetPayParams fills all four at once.
        /// </summary>
        public class PayParam {
            /// <summary>
            /// 游戏服务器订单号
            /// </summary>
            public string OrderId { get; internal set; }
            /// <summary>
            /// 平台订单号
            /// </summary>
            public string ThirdPartyOrderId { get; internal set; }
            /// <summary>
            /// 支付秘钥
            /// </summary>
            public string PaySecret { get; internal set; }

            /// <summary>
            /// 订单提交时间
            /// </summary>
            public string SubmitTime { get; internal set; }
        }

        /// <summary>
        /// This stays null until SetPayParams runs, so PayParams returns null before the first
        /// order.
        /// </summary>
        private PayParam _payParam;

        /// <summary>
        /// 购买月卡的本地标记列表
        /// </summary>
        private List<string> _buyVipBoxRecordList = new List<string>();



        /// <summary>
        /// 获取充值金额信息 
        /// </summary>
        private bool _RequestCardValidDaysFinished = false;
        /// <summary>
        /// 商品有效期信息
        /// <para></para>
        /// key : CardId 卡号(ProductId)
        /// <para>v : ValidDay 有效期天数</para>
        /// </summary>
        private Dictionary<string, uint> _cardValidDays = new Dictionary<string, uint>();


        public RechargeOperations() {
        }

        internal override void Init() {
            base.Init();
            // Both branches of the handler only show a tip; balances change later, when the
            // server's order list reaches ServerChargeSucceed.
            EventCenter.LogicEvents.GotSdkChargeResult += LogicEvents_GotSdkChargeResult;
        }

        void LogicEvents_GotSdkChargeResult(bool success) {
            DebugTools.DebugLog.LogDebug("[DEBUG] Received new {0} recharge order.", success ? "success" : "fail");
            if (success) {
                UIManager.Instance.ShowTipBox("订单处理中，请稍候".@_(), 5);
            }
            else {
                UIManager.Instance.ShowTipBox("充值失败，如有疑问，请联系客服".@_(), 5);
            }
        }

        /// <summary>
        /// 接收服务器充值成功消息
        /// </summary>
        /// <param name="orders">服务器处理的订单</param>
        /// <param name="currentRealMoney">服务器角色的当前钻石数量</param>
        internal void ServerChargeSucceed(List<OrderInfo> orders, uint currentRealMoney, byte vipLevel) {
            // Failed orders are gathered during the loop so that a single message box after it can
            // list every failure.
            var failedOrders = new List<OrderInfo>();

            foreach (var item in orders) {
                if (item.Status != OrderStatus.Success) {
                    failedOrders.Add(item);
                } else {

                    // 加钻
                    Game.PlayerLogic.SharedPlayerOperator.IncreaseRealMoney(item.IncreaseRealMoney, item.IncreaseRealMoney, LogEventTypes.RealMoneyChangeReasons.GotFromCash, "", item.OrderId);
                    //+BaseRealMoney
                    Client.CurrentPlayer.TotalChargeRealMoneyAmount += item.BaseRealMoney;

                    // 对变量RechargeDataEntity的值的改变，影响RechargeOperator的单时段活动计算结果
                    Client.CurrentPlayer.RechargeDataEntity.BaseRealMoneyCount += item.BaseRealMoney;

                    // 充值情况（某商品的充值次数）
                    var dict = Client.CurrentPlayer.RechargeDataEntity.OrderDetails;
                    // Counts successful orders per product type. The first success adds the type
                    // with 1, and each later one increments it, so two successful orders of the
                    // same type leave 2.
                    if (dict.ContainsKey(item.OrderType)) {
                        dict[item.OrderType]++;
                    }
                    else {
                        dict.Add(item.OrderType, 1);
                    }

                    // The event is raised once per successful order, after the counters above are
                    // updated, so listeners see the new totals.
                    EventSenders.LogicEventHolder.OnRechargeFinished(item.OrderType);
                }
            }

            // The VIP level is taken from the server whatever the order outcomes were.
            Client.CurrentPlayer.VipLevel = vipLevel;

            // 安全检查
            if (Client.CurrentPlayer.RealMoney != currentRealMoney) {
                // A mismatch is only logged and never stops processing.
                DebugTools.DebugLog.LogError("[ERROR] Realmoney count mismatch: client is {0}, server is {1}", Client.CurrentPlayer.RealMoney, currentRealMoney);
            }
            // The server value always wins. For example, if the client holds 100, adds 60 locally
            // to reach 160, and the server reports 150, the log fires and the balance becomes 150.
            Client.CurrentPlayer.RealMoney = currentRealMoney;

            // When every order succeeded, or the list was empty, no message box is shown.
            if (failedOrders.Count == 0) return;

            string str = "";
            foreach (var item in failedOrders) {
                // Each failed order adds one newline-terminated line to a single text, and its
                // status enum is cast to int to serve as the error code.
                str += string.Format("订单{0}充值失败，错误码：{1}，请联系客服解决。\n".@_(), item.OrderId, (int)item.Status);
            }
            UIManager.Instance.ShowMessageBox("充值失败".@_(), str, "确定".@_(), "", true);


        }

        /// <summary>
        /// 从服务器获取充值数据
        /// </summary>
        /// <param name="productId"></param>
        /// <param name="callback"></param>
        public void GetPayParamsFromServer(string productId, Action<GameErrorCode> callback) {
            // Returns at once; the outcome arrives later through the callback.
            StartCoroutine(CoGetPayParamsFromServer(productId, callback));
        }
        IEnumerator CoGetPayParamsFromServer(string productId, Action<GameErrorCode> callback) {
            // The callback receives only the error code; any order data is read afterwards through
            // PayParams.
            var result = StartCoroutine<GameErrorCode>(Network.Recharge.CoGetPayOrderIdAndPaySecret(productId));
            yield return result.ActualCoroutine;
            callback(result.ReturnValue);
        }
        internal void SetPayParams(string orderId, string thirdPartyOrderId, string paySecret, string submitTime) {
            // Each call replaces the previous parameters entirely rather than merging into them.
            this._payParam = new PayParam() {
                OrderId = orderId,
                ThirdPartyOrderId = thirdPartyOrderId,
                PaySecret = paySecret,
                SubmitTime = submitTime,
            };
        }

        /// <summary>
        /// 是否有尚未购买的活动月卡
        /// </summary>
        /// <returns></returns>
        public bool IsMoreVipBoxsReady() {
            // Returns true at the first template whose required VIP level is at or below the
            // player's and that is not yet recorded as bought. For example, at VIP 3 with
            // templates needing 2 and 5, where the first is already bought, the result is false.
            var level = Client.CurrentPlayer.VipLevel;
            var vipBoxList = Game.PlayerLogic.GetVipBoxTemplates();
            foreach (var item in vipBoxList) {
                if (item.RequireVipLevel <= level && !InBuyVipBoxRecords(item.Id)) {
                    return true;
                }
            }
            return false;
        }


        public PayParam PayParams { get { return this._payParam; } }

        /// <summary>
        /// The local list is checked before the server list, so a box bought in this session counts
        /// even though the player's BuyVipBoxList is not updated here.
        /// </summary>
        public bool InBuyVipBoxRecords(string vipBoxId) {
            if (_buyVipBoxRecordList.Contains(vipBoxId))
                return true;
            else if (Client.CurrentPlayer.RechargeDataEntity.BuyVipBoxList.Contains(vipBoxId))
                return true;
            else
                return false;
        }
        private void AddBuyVipBoxRecord(string vipBoxId) {
            // Duplicate ids are ignored, so each box appears at most once.
            if (!_buyVipBoxRecordList.Contains(vipBoxId))
                _buyVipBoxRecordList.Add(vipBoxId);
        }

        /// <summary>
        /// 生成订单号
        /// </summary>
        /// <param name="productId"></param>
        /// <returns></returns>
        public string GenerateOrderId(string productId) {
            // The id joins five '|'-separated fields: platform code, server id, player Num, the
            // current server timestamp and the product id. Two calls for the same product within
            // one timestamp unit therefore give the same string.
            return string.Format("{0}|{1}|{2}|{3}|{4}",
    Client.PlatformFunctions.GetRechargePlatformCode(),
    Network.CurrentServerTemplate.ServerId,
    Client.CurrentPlayer.Num,
    Game.ServerTimerLogic.GetCaculatedServerTime().ToTimestamp().ToString(),
    productId);
        }


        public GameErrorCode CheckBuyVipBox(string vipBoxId) {
            List<string>  existPokemonTemplateIdList;
            List<TemplateWithCount> addItems;
            var playerOperator = Game.PlayerLogic.SharedPlayerOperator;
            // This is a local pre-check against the player's recharge data. The items that would
            // be added and the list of already-owned Pokemon template ids are discarded, and only
            // the error code is returned.
            var rechargeOperator = new RechargeOperator(Client.CurrentPlayer.RechargeDataEntity);
            var error = rechargeOperator.CheckCanBuyVipBox<Entities.Pokemon>(playerOperator, vipBoxId, ClientApplication.Instance.CurrentPlayer.PokemonInventory,out addItems, out existPokemonTemplateIdList);
            return error;
        }

        public IEnumerator CoSendBuyVipBoxMsg(string vipBoxId, Action<GameErrorCode,string> callback) {
            // The box id is passed back with the code so that one handler can serve several boxes.
            var result = StartCoroutine<GameErrorCode>(Network.Recharge.CoSendBuyVipBox(vipBoxId));
            yield return result.ActualCoroutine;
            callback(result.ReturnValue,vipBoxId);
        }

        public void UseMoneyAndGetVipBoxData(BuyVipBoxResponse response) {

            // The box is recorded locally first, so InBuyVipBoxRecords and IsMoreVipBoxsReady
            // reflect the purchase straight away.
            AddBuyVipBoxRecord(response.VipBoxId);

            foreach (PokemonEntity pl in response.Pokemons) {
                var pokemon = Entities.Pokemon.FromServer(pl);
                ClientApplication.Instance.CurrentPlayer.PokemonInventory.AddPokemon(pokemon.Id, pokemon);
            }
            foreach (var item in response.Items) {
                ClientApplication.Instance.CurrentPlayer.ItemInventory.AddItem(item.TemplateId, item.Count, LogEventTypes.ItemChangeReason.Gained);
            }

            // The cost comes from the matching template. If no template matches, it stays 0 and
            // nothing is deducted; if several match, the last one wins.
            uint consumeRealMoney = 0;
            var vipBoxList = Managers.GameManager.Instance.PlayerLogic.GetVipBoxTemplates();
            foreach (var item in vipBoxList) {
                if (item.Id == response.VipBoxId) {
                    consumeRealMoney = item.ConsumeRealMoney;
                }
            }
            Game.PlayerLogic.SharedPlayerOperator.UseRealMoney(consumeRealMoney, consumeRealMoney, LogEventTypes.RealMoneyChangeReasons.BuyVipBox, "", "");

            // The event is raised only after the inventories and the diamond balance have been
            // updated.
            EventSenders.LogicEventHolder.OnVipBoxBuyFinished(response.VipBoxId);
        }

        /// <summary>
        /// CardId | Date | ...
        /// <para>返回：CardId | ValidDay| ...</para>
        /// </summary>
        /// <param name="forceRefresh"></param>
        /// <param name="callback"></param>
        /// <returns></returns>
        public IEnumerator CoSendGetCardValidPeriodMsg(Action<GameErrorCode, Dictionary<string, uint>> callback, bool forceRefresh = false) {
            //打开暂存的充值界面
            if (forceRefresh) {
                // A forced refresh always re-requests and then passes the same dictionary
                // instance, which GetCardValidPeriodData fills.
                var result = StartCoroutine<GameErrorCode>(Network.Recharge.CoSendGetCardValidPeriod());
                yield return result.ActualCoroutine;
                callback(result.ReturnValue, _cardValidDays);
                yield break;
            }
            //打开新的充值界面
            if (_RequestCardValidDaysFinished == false) {
                // This request is made only while the finished flag is false; otherwise the cached
                // dictionary is returned with OK.
                var result = StartCoroutine<GameErrorCode>(Network.Recharge.CoSendGetCardValidPeriod());
                yield return result.ActualCoroutine;
                callback(result.ReturnValue, _cardValidDays);
            }
            else {
                // On the cached path the callback runs synchronously, before the coroutine's first
                // yield.
                callback(GameErrorCode.OK, _cardValidDays);
                yield return 0;
            }
        }

        /// <summary>
        /// 充值界面，不用传表格中的所有按钮的CardId，服务器会返回他们。
        /// <para>传CardId|当前日期（0点的.ToTimestamp）</para>
        /// </summary>
        /// <param name="response"></param>
        public void GetCardValidPeriodData(SimpleStringResponse response) {
            var TimeNow = GameManager.Instance.ServerTimerLogic.GetCaculatedServerTime();
            // The time of day is dropped, so remaining days are counted from midnight of the
            // current server day.
            var todayInDateTime = new DateTime(TimeNow.Year, TimeNow.Month, TimeNow.Day, 0, 0, 0);

            // Clearing first keeps cards from an earlier response from lingering. A CardId that is
            // repeated within one response makes Add throw.
            _cardValidDays.Clear();
            var result = response.Message;
            // Entries are comma-separated and empty entries are dropped; each entry is
            // "CardId|date".
            var infos = result.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
            // 服务器返回信息：CardId|ValidDay 分隔符用,
            foreach (var info in infos) {
                var str = info.Split('|');
                // Convert.ToDateTime throws on text it cannot parse, and an entry with no '|'
                // fails at str[1].
                var ValidDay = Convert.ToDateTime(str[1]);

                // Only whole days are kept. An expiry 2 days 6 hours after today's midnight gives
                // 2, and an expiry at or before midnight gives 0.
                if (ValidDay > todayInDateTime) {
                    var span = ValidDay - todayInDateTime;
                    _cardValidDays.Add(str[0], (uint)span.Days);
                }
                else {
                    _cardValidDays.Add(str[0], 0);
                }
            }
        }

    }
}
