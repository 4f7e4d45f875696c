/*
 * Client-side shop logic that checks and applies shop purchases, buying game money with real
 * money, and automatic and manual shop refreshes. Init caches VIP, shop and item templates, and
 * each check wraps the current ShopInfo in a fresh ShopOperator, so no operator state survives
 * between calls. Public coroutines send requests through Network.ShopNetworking and yield the
 * resulting GameErrorCode last, while internal response handlers apply what the server returns.
 * Calls share state through fields: CoBuyShopItems and CoBuyAllShopItems store the clicked
 * position and a refresh callback for the response handlers, and BuyGameMoneyResponse stores
 * records that CoBuyGameMoney then hands to its caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Templates;
using Dalnolio.Pokemon.ServerClientShared.Core;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Operations
{
    public class ShopOperations : OperationsBase
    {
        #region Vip Info
        /// <summary>
        /// Vip定义
        /// </summary>
        private List<VipTemplate> _vipTemplateList;

        /// <summary>
        /// Maps VIP level to template; it is null until Init runs, so every VIP-dependent check
        /// must be called after Init.
        /// </summary>
        private Dictionary<byte, VipTemplate> _vipTemplateDict;

        /// <summary>
        /// Loads template caches once; later changes to the template cache are not seen by this
        /// instance.
        /// </summary>
        internal override void Init()
        {
            base.Init();

            // 仅在初始化阶段加载Vip模版缓存
            _vipTemplateList = TemplateManager.Instance.FindTemplateFromCache<VipTemplate>().ToList();

            _vipTemplateDict = new Dictionary<byte, VipTemplate>();
            foreach (var vipTemplate in _vipTemplateList)
            {
                // Dictionary.Add throws ArgumentException if two VIP templates share a Level, so
                // levels must be unique in the template data.
                _vipTemplateDict.Add(vipTemplate.Level, vipTemplate);
            }

            _shopTemplateList = TemplateManager.Instance.FindTemplateFromCache<ShopTemplate>().ToList();
            _itemTemplateList = TemplateManager.Instance.FindTemplateFromCache<PokemonItemTemplate>().ToList();

        }
        #endregion

        #region Shop
        /// <summary>
        /// 商店定义
        /// </summary>
        private List<ShopTemplate> _shopTemplateList;
        /// <summary>
        /// 商店道具定义
        /// </summary>
        private List<PokemonItemTemplate> _itemTemplateList;

        /// <summary>
        /// 购买消耗金币的总数
        /// </summary>
        public ulong deltaGameMoney;
        /// <summary>
        /// 购买消耗钻石的总数
        /// </summary>
        public uint deltaRealMoney;

        /// <summary>
        /// IShopEntity介绍了商店的状态
        /// </summary>
        public Shop ShopInfo { get; private set; }

        /// <summary>
        /// 检测是否可以访问商店的UI
        /// </summary>
        /// <returns>如果通过检测，返回为true</returns>
        public bool CanAccessShopUI()
        {
            // Opens the shop UI when the player's level is at or above the shared core setting,
            // for example level 20 against a limit of 20 passes.
            if (ClientApplication.Instance.CurrentPlayer.Level >= ServerClientShared.Core.OperatorBase.CoreSetting.OpenShopLevelLimited)
                return true;
            return false;
        }

        /// <summary>
        /// 这里设置了一个协程，用来从服务器获得商店的内容
        /// 为了防止玩家自行修改，所有的检测逻辑都要在服务器端进行
        /// </summary>
        /// <returns>协程</returns>
        public IEnumerator CoGetShopFromSever()
        {
            // Waits for the network coroutine, then yields its error code as the last value so
            // callers can read the outcome.
            var returnCoroutine = StartCoroutine<GameErrorCode>(Network.ShopNetworking.CoGetShopRequest());
            yield return returnCoroutine.ActualCoroutine;
            yield return returnCoroutine.ReturnValue;
        }

        /// <summary>
        /// 当GetShopItemResponse收到服务器GetShopItemRequest的返回时调用
        /// 从服务器端传回的值赋值给响应的变量保存
        /// </summary>
        /// <param name="pResponse">响应对象回调</param>
        internal void SetShopFromSever(GetShopItemsResponse pResponse)
        {
            // Replaces ShopInfo wholesale with the server's shop state.
            UpdateShopEntity(pResponse.ShopEntity);
        }

        /// <summary>
        /// 更新商店，将商店信息更新为服务器端传来的内容。
        /// </summary>
        /// <param name="entity">商店内容</param>
        private void UpdateShopEntity(ShopEntity entity)
        {
            // ShopInfo is assigned only here, so checks made before any server shop response wrap
            // whatever ShopInfo held before.
            ShopInfo = Shop.FromServer(entity);
        }
        #endregion

        #region Buy Shop Item
        /// <summary>
        /// 检测特定坐标的商品能不能购买
        /// </summary>
        /// <param name="position">商店上的坐标</param>
        /// <returns>返回检测结果</returns>
        public GameErrorCode CheckCanBuyShopItems(byte position)
        {
            var shopOperator = new ShopOperator(ShopInfo);
            // Passes the equipment inventory as well as the shared player operator to the position
            // check.
            return shopOperator.CheckCanBuyShopItems(position, Game.PlayerLogic.SharedPlayerOperator, ClientApplication.Instance.CurrentPlayer.PlayerEquipmentInventory);
        }

        /// <summary>
        /// 购买处理，扣除玩家金币，扣除钻石，商店购买计数+1。
        /// 如果购买后刷新，则仅仅可购买数恢复初始值，刷新操作在响应中单独处理
        /// 并计算实际的差值变化；
        /// 扣除在此处是因为响应返回的开销比较大且前后间会被其他的流程扣费影响；
        /// </summary>
        /// <param name="position">位置信息</param>
        private void BuyShopItems(byte position)
        {
            var shopOperator = new ShopOperator(ShopInfo);
            // Deducts costs locally against the current ShopInfo and writes the amounts spent into
            // the public delta fields through out parameters.
            shopOperator.BuyShopItems(position, Game.PlayerLogic.SharedPlayerOperator, out deltaGameMoney, out deltaRealMoney);
        }

        /// <summary>
        /// 设置购买结果的回调函数，收到服务器返回之后调用
        /// 再调用刷新商店，完成点击购买的整个流程
        /// </summary>
        /// <param name="position">点击购买的位置</param>
        /// <param name="callback">回调函数委托</param>
        /// <returns>返回得到的值</returns>
        public IEnumerator CoBuyShopItems(byte position, Action callback)
        {
            // Stored for BuyItemResponse, which cannot read the position from the response;
            // starting another purchase before the response arrives overwrites it.
            disableButtonPosition = position;
            // Kept until a response reports a refreshed shop; if no refresh happens it stays set
            // and can be invoked by a later response.
            RefreshShopAction = callback;
            var buyItemCoroutine = StartCoroutine<GameErrorCode>(Network.ShopNetworking.CoBuyShopItems(position));
            yield return buyItemCoroutine.ActualCoroutine;
            if (buyItemCoroutine.ReturnValue != GameErrorCode.Success)
            {
                DebugLog.LogDebug(buyItemCoroutine.ReturnValue.ToString());
            }
            yield return buyItemCoroutine.ReturnValue;
        }

        /// <summary>
        /// 购买道具消息返回之后的回调函数
        /// </summary>
        /// <param name="response">响应对象</param>
        internal void BuyItemResponse(BuyItemsResponse response)
        {
            // 将购买结果应用
            foreach (var twc in response.ShopItems)
            {
                // Adds each purchased item by template id and count to the player's item
                // inventory.
                ClientApplication.Instance.CurrentPlayer.ItemInventory.AddItem(twc.TemplateId, twc.Count);
            }
            foreach (var equipment in response.PlayerEquipments)
            {
                // Equipment is keyed by the server-assigned id and converted from the server
                // entity.
                ClientApplication.Instance.CurrentPlayer.PlayerEquipmentInventory.AddEquipment(
                    equipment.Id, Entities.PlayerEquipment.FromServer(equipment));
            }

            // 扣费提前在此处进行
            BuyShopItems(disableButtonPosition);

            // Only when the server refreshed the shop is ShopInfo replaced and the UI callback
            // fired once, then cleared so it cannot run twice.
            if (response.IsRefreshedShop)
            {
                UpdateShopEntity(response.ShopEntity);
                if (RefreshShopAction != null)
                {
                    RefreshShopAction();
                    RefreshShopAction = null;
                }
            }
        }
        #endregion

        #region Buy GameMoney
        /// <summary>
        /// 检测是否可以购买金币
        /// </summary>
        /// <param name="count">购买数量</param>
        /// <returns>所有检测通过则返回Success，否则返回错误信息</returns>
        public GameErrorCode CheckCanBuyGameMoney(byte count)
        {
            // The indexer throws KeyNotFoundException if the player's VIP level has no template.
            var vip = _vipTemplateDict[ClientApplication.Instance.CurrentPlayer.VipLevel];
            var shopOperator = new ShopOperator(ShopInfo);
            // Server-synchronised time is passed so time-based limits match the server clock.
            return shopOperator.CheckCanBuyGameMoney(Game.PlayerLogic.SharedPlayerOperator, count, vip,
                GameManager.Instance.ServerTimerLogic.GetCaculatedServerTime());
        }

        /// <summary>
        /// 这里设置了一个协程，用来从服务器获得购买金币的内容
        /// 为了防止玩家自行修改，所有的检测逻辑都要在服务器端进行
        /// </summary>
        /// <returns>协程</returns>
        public IEnumerator CoBuyGameMoney(byte count, Action<List<BuyGameMoneyRecord>> callback)
        {
            var returnCoroutine = StartCoroutine<GameErrorCode>(Network.ShopNetworking.CoBuyMoney(count));
            yield return returnCoroutine.ActualCoroutine;
            if (returnCoroutine.ReturnValue == GameErrorCode.Success)
            {
                // The local purchase counter is bumped only on success, by the number of purchases
                // requested.
                ShopInfo.BuyGameMoneyCount += count;
                // Hands over the records stored by BuyGameMoneyResponse; callback must not be
                // null, or this line throws NullReferenceException.
                callback(_criticalInfos);
            }
            else
            {
                DebugLog.LogDebug(
                    "[DEBUG] CoBuyGameMoney returned {0}.", returnCoroutine.ReturnValue);
            }
            yield return returnCoroutine.ReturnValue;
        }

        /// <summary>
        /// Last batch of game-money purchase records from the server, replaced on each response.
        /// </summary>
        private List<BuyGameMoneyRecord> _criticalInfos;

        /// <summary>
        /// 购买金币的响应回调
        /// 这里将计算实际的差值再写入
        /// </summary>
        /// <param name="response">收到的服务器响应</param>
        internal void BuyGameMoneyResponse(BuyGameMoneyResponse response)
        {
            foreach (var record in response.BuyGameMoneyRecords)
            {
                // Each record applies its own real-money decrease and game-money increase, passing
                // the same value for both amount arguments.
                Game.PlayerLogic.SharedPlayerOperator.UseRealMoney(record.RealMoneyDecrease, record.RealMoneyDecrease,
                    ServerClientShared.Definations.LogEventTypes.RealMoneyChangeReasons.BuyGameMoney, "", "");
                Game.PlayerLogic.SharedPlayerOperator.IncreaseGameMoney(record.GameMoneyIncrease, record.GameMoneyIncrease,
                    ServerClientShared.Definations.LogEventTypes.GameMoneyChangeReasons.BuyGameMoney, "");
            }
            // The server's real-money total overwrites the locally adjusted value, so the server
            // figure wins after the per-record updates.
            Client.CurrentPlayer.RealMoney = response.RealMoney;

            _criticalInfos = response.BuyGameMoneyRecords;
        }

        /// <summary>
        /// 返回每次购买能获得的金币数
        /// </summary>
        /// <returns>每次能够购买的金币</returns>
        public uint AmountOfBuyGameMoney()
        {
            byte level = ClientApplication.Instance.CurrentPlayer.Level;
            // Computes level times 200 times max(ceil(78 × level^-1.185), 2); level 1 gives
            // 1×200×78 = 15600, level 10 gives ceil(5.09) = 6 so 12000, and from level 23 up the
            // floor of 2 applies, so level 30 gives 12000.
            uint result = (uint)((double)level * 200 * Math.Max(Math.Ceiling((double)78 * Math.Pow(level, -1.185)), 2));
            return result;
        }
        #endregion

        #region Auto Refresh Shop
        /// <summary>
        /// 检测商店刷新能不能进行
        /// </summary>
        /// <returns>返回检测结果</returns>
        public GameErrorCode CheckCanAutoRefreshShopItems()
        {
            var shopOperator = new ShopOperator(ShopInfo);
            // Uses server-synchronised time, so the check follows the server's refresh schedule
            // rather than the device clock.
            return shopOperator.CheckCanAutoRefreshShopItems(GameManager.Instance.ServerTimerLogic.GetCaculatedServerTime());
        }

        public IEnumerator CoAutoRefreshShop()
        {
            // Nothing is applied locally here; only failures are logged before the code is
            // yielded.
            var returnCoroutine = StartCoroutine<GameErrorCode>(Network.ShopNetworking.CoAutoRefreshShop());
            yield return returnCoroutine.ActualCoroutine;
            if (returnCoroutine.ReturnValue != GameErrorCode.Success)
            {
                DebugLog.LogDebug(
                    "[DEBUG] CoAutoRefreshShop returned {0}.", returnCoroutine.ReturnValue);
            }
            yield return returnCoroutine.ReturnValue;
        }
        #endregion

        #region Manual Refresh Shop

        /// <summary>
        /// 手工刷新商店，判断手工刷新是不是可以进行
        /// </summary>
        /// <returns>返回检测结果</returns>
        public GameErrorCode CheckCanManualRefreshShopItems()
        {
            var vip = _vipTemplateDict[ClientApplication.Instance.CurrentPlayer.VipLevel];
            var shopOperator = new ShopOperator(ShopInfo);
            // Manual refresh depends on VIP level and the player's resources, and uses the same
            // dictionary lookup as CheckCanBuyGameMoney.
            return shopOperator.CheckCanManualRefreshShopItems(Game.PlayerLogic.SharedPlayerOperator, vip);
        }

        /// <summary>
        /// 手工刷新商店
        /// 因为需要有时已经发送过了刷新请求，又要求购买换取更多的游戏币；
        /// 所以这里根据累加的扣费来进行，只有手工刷新才能累计扣除，
        /// 刷新的最终扣费结果在响应中给出，此处提前进行扣费，
        /// 所以扣费的代码不能在响应函数中，否则手工刷新扣费步骤将被计算两次
        /// </summary>
        private void ManualRefreshShopItems()
        {
            var shopOperator = new ShopOperator(ShopInfo);
            // Writes only deltaRealMoney; deltaGameMoney keeps its value from the last purchase.
            shopOperator.ManualRefreshShopItems(Game.PlayerLogic.SharedPlayerOperator, out deltaRealMoney);
        }

        /// <summary>
        /// 手工刷新商店协程，协程用来获得响应，中间进行的处理函数在ManualRefreshShop响应中被处理
        /// </summary>
        /// <returns>协程</returns>
        public IEnumerator CoManualRefreshShopItems()
        {
            var returnCoroutine = StartCoroutine<GameErrorCode>(Network.ShopNetworking.CoManualRefreshShopItems());
            yield return returnCoroutine.ActualCoroutine;
            if (returnCoroutine.ReturnValue == GameErrorCode.Success)
            {
                // The local deduction runs only after the request succeeds and is kept out of
                // ManualRefreshShopResponse so it is applied once.
                ManualRefreshShopItems();
            }
            else
            {
                DebugLog.LogDebug(
                "[DEBUG] CoManualRefreshShopItems returned {0}.", returnCoroutine.ReturnValue);
            }
            yield return returnCoroutine.ReturnValue;
        }

        /// <summary>
        /// 手工刷新商店响应
        /// </summary>
        /// <param name="pResponse">收到的服务器响应</param>
        internal void ManualRefreshShopResponse(ManualRefreshShopItemsResponse pResponse)
        {
            // The response only replaces the shop state; no money changes happen here.
            UpdateShopEntity(pResponse.ShopEntity);
        }

        #endregion

        #region BuyAllShopItems

        /// <summary>
        /// 委托刷新商店界面
        /// </summary>
        private Action RefreshShopAction;
        /// <summary>
        /// 在响应中不能立即获取到要禁用按钮的位置
        /// 所以设置一个变量来保存这个位置，以免由于请求多个响应中的值被错误取到
        /// </summary>
        private byte disableButtonPosition;

        /// <summary>
        /// 检测是否可以进行购买
        /// </summary>
        /// <returns>检测结果</returns>
        public GameErrorCode CheckCanBuyAllShopItems()
        {
            var shopOperator = new ShopOperator(ShopInfo);
            // Checks buying every shop item against the shared player operator and the equipment
            // inventory.
            return shopOperator.CheckCanBuyAllShopItems(Game.PlayerLogic.SharedPlayerOperator, Client.CurrentPlayer.PlayerEquipmentInventory);
        }

        /// <summary>
        /// 全部购买，扣除玩家金币，扣除钻石，商店购买计数+1。
        /// 全部购买时，商店刷新后购买计数仍然需要增加，这点不同于购买时刷新；
        /// 并计算实际的差值变化；
        /// 扣除在此处是因为响应返回的开销比较大且前后间会被其他的流程扣费影响；
        /// </summary>
        private void BuyAllShopItems()
        {
            var shopOperator = new ShopOperator(ShopInfo);
            // Deducts for every item at once and fills both delta fields through out parameters.
            shopOperator.BuyAllShopItems(Game.PlayerLogic.SharedPlayerOperator, out deltaGameMoney, out deltaRealMoney);
        }

        /// <summary>
        /// 一键购买商品
        /// </summary>
        /// <param name="callback">一键购买回调函数</param>
        /// <returns>返回协程</returns>
        public IEnumerator CoBuyAllShopItems(Action callback)
        {
            // Unlike CoBuyShopItems, no position is stored, since the whole shop is bought.
            RefreshShopAction = callback;
            var buyAllItemCoroutine = StartCoroutine<GameErrorCode>(Network.ShopNetworking.CoBuyAllShopItems());
            yield return buyAllItemCoroutine.ActualCoroutine;
            if (buyAllItemCoroutine.ReturnValue != GameErrorCode.Success)
            {
                DebugLog.LogDebug("[DEBUG] CoBuyAllShopItems returned {0}.", buyAllItemCoroutine.ReturnValue);
            }
            yield return buyAllItemCoroutine.ReturnValue;
        }

        /// <summary>
        /// 响应服务器一键购买请求的回调
        /// 将整体购买过程分为响应之前和之后两部分，以保证响应函数中尽可能少的使用服务器资源
        /// </summary>
        /// <param name="response">服务器请求的响应结果</param>
        internal void BuyAllShopItemsCallback(BuyItemsResponse response)
        {
            // 质量关键代码放在响应函数之前执行
            BuyAllShopItems();

            // 分响应前后两类：购买响应前进行的操作，购买响应后进行的操作

            // 将购买结果应用
            foreach (var twc in response.ShopItems)
            {
                ClientApplication.Instance.CurrentPlayer.ItemInventory.AddItem(twc.TemplateId, twc.Count);
            }
            foreach (var equipment in response.PlayerEquipments)
            {
                ClientApplication.Instance.CurrentPlayer.PlayerEquipmentInventory.AddEquipment(
                    equipment.Id, Entities.PlayerEquipment.FromServer(equipment));
            }

            // Same refresh-then-notify-once sequence as BuyItemResponse.
            if (response.IsRefreshedShop)
            {
                UpdateShopEntity(response.ShopEntity);
                if (RefreshShopAction != null)
                {
                    RefreshShopAction();
                    RefreshShopAction = null;
                }
            }
        }
        #endregion

        #region Sweep
        /// <summary>
        /// 计算买金币需要花费的钻石数
        /// </summary>
        /// <param name="count">买金币的次数（需要上游代码进行检测可以购买该次数）</param>
        /// <returns>需要花费的钻石数目</returns>
        public uint CostRealMoneyOfBuyGameMoney(byte count)
        {
            var shopOperator = new ShopOperator(ShopInfo);
            // Count must already have been checked as purchasable upstream; this only prices it
            // from the current shop state.
            return shopOperator.CostRealMoneyOfBuyGameMoney(count);
        }

        /// <summary>
        /// Remaining game-money purchases allowed, derived from the VIP template and the shop's
        /// purchase count.
        /// </summary>
        public int LeftCountOfBuyGameMoney()
        {
            var vip = _vipTemplateDict[ClientApplication.Instance.CurrentPlayer.VipLevel];
            var shopOperator = new ShopOperator(ShopInfo);
            return shopOperator.LeftCountOfBuyGameMoney(vip);
        }

        public uint ManualRefreshShopCost
        {
            get
            {
                var shopOperator = new ShopOperator(ShopInfo);
                // Recomputed on every read from the current ShopInfo, so the value changes after a
                // refresh or a purchase.
                return shopOperator.ManualRefreshShopCost;
            }
        }
        #endregion

        /// <summary>
        /// Combines one shop entry with its shop, item and equipment templates for display.
        /// </summary>
        public class ShopItemInfoDetails
        {
            /// <summary>
            /// Private so instances come only from CreateByShopItemInfo.
            /// </summary>
            private ShopItemInfoDetails()
            {
            }

            public ShopItemInfo ShopItemInfoData { get; private set; }
            public ShopTemplate ShopTemplateInfo { get; private set; }
            public PokemonItemTemplate ItemTemplateInfo { get; private set; }
            public PlayerEquipmentTemplate PlayerEquipmentTemplateInfo { get; private set; }

            public static ShopItemInfoDetails CreateByShopItemInfo(ShopItemInfo shopItemInfo)
            {
                var shouw = new ShopItemInfoDetails();
                shouw.ShopItemInfoData = shopItemInfo;
                // Each lookup runs only if the previous one produced a value, so a null
                // shopItemInfo yields an object with every template property null.
                if (null != shouw.ShopItemInfoData)
                    shouw.ShopTemplateInfo = TemplateManager.Instance
                        .FindTemplateFromCache<ShopTemplate>(shouw.ShopItemInfoData.TemplateId);
                if (null != shouw.ShopTemplateInfo)
                {
                    // Both item and equipment templates are looked up with the same ItemId, so a
                    // caller checks which of the two is set.
                    shouw.ItemTemplateInfo = TemplateManager.Instance
                        .FindTemplateFromCache<PokemonItemTemplate>(shouw.ShopTemplateInfo.ItemId);
                    shouw.PlayerEquipmentTemplateInfo = TemplateManager.Instance
                        .FindTemplateFromCache<PlayerEquipmentTemplate>(shouw.ShopTemplateInfo.ItemId);
                }
                return shouw;
            }
        }
    }
}
