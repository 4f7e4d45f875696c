/*
 * Keeps the client-side view of the arena and sends the arena's network requests: the enemy list,
 * the player's arena record and honor, fight records and the arena shop. Each Co… method runs a
 * request from Network.Arena as a coroutine and yields its GameErrorCode last, and the internal
 * …Result methods take the matching server responses and rebuild the cached state. The cached
 * ArenaPlayer and ArenaShop are each wrapped in a shared operator (ArenaOperator,
 * ArenaShopOperator) that runs cost and permission checks locally and applies changes before the
 * server confirms them. Init must run before any response is applied, because it creates the enemy
 * and record collections. The shop methods need OpenArenaShopResult or AutoRefreshArenaShopResult
 * to have run first so that a shop operator exists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using static Dalnolio.Pokemon.ClientLibrary.Core.Events.EventSenders;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared.Core;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;
using Dalnolio.Pokemon.ServerClientShared.Templates;

using Dalnolio.Pokemon.ClientLibrary.Core.DebugTools;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Operations
{
    /// <summary>
    /// 竞技场Operations
    /// </summary>
    public class ArenaOperations : OperationsBase
    {
        /// <summary>
        /// 当前竞技场敌人信息
        /// </summary>
        private Dictionary<Guid, BasePlayer> _arenaEnemys;

        /// <summary>
        /// 竞技场记录
        /// </summary>
        private List<FightWithPlayerEntity> _fightRecord;

        /// <summary>
        /// 竞技场商店
        /// </summary>
        private ArenaShop _arenaShopInfo;

        /// <summary>
        /// 缓存的竞技场信息
        /// </summary>
        private ArenaOperator _sharedArenaOperator;


        /// <summary>
        /// 缓存的竞技场商店信息
        /// </summary>
        private ArenaShopOperator _sharedArenaShopOperator;

        /// <summary>
        /// 购物后返回的物品
        /// </summary>
        private List<TemplateWithCount> _shopItem = new List<TemplateWithCount>();

        /// <summary>
        /// 购物后返回的宠物
        /// </summary>
        private List<Entities.Pokemon> _pokemons = new List<Entities.Pokemon>();


        /// <summary>
        /// Does nothing itself; the collections are built in Init, so an instance is unusable for
        /// responses until Init has run.
        /// </summary>
        public ArenaOperations()
        {
        }

        #region 属性

        /// <summary>
        /// 当前竞技场敌人信息
        /// </summary>
        public Dictionary<Guid, BasePlayer> ArenaEnemys
        {
            get
            {
                // Null until Init runs; after that it is the same dictionary instance each time,
                // cleared and refilled by SetArenaDataFromServer.
                return _arenaEnemys;
            }
        }


        /// <summary>
        /// 玩家的竞技场信息
        /// </summary>
        public ArenaPlayer ArenaInfo { get; private set; }

        /// <summary>
        /// 竞技场商店信息
        /// </summary>
        public ArenaShop AenaShopInfo
        {
            get
            {
                // Null until a shop response has been applied; each open or refresh replaces it
                // with a new object rather than updating it.
                return _arenaShopInfo;
            }
        }
        #endregion

        #region 覆写父类函数

        /// <summary>
        /// 初始化
        /// </summary>
        internal override void Init()
        {
            // The base class is initialized before the collections are created, so its setup runs
            // first.
            base.Init();

            _arenaEnemys = new Dictionary<Guid, BasePlayer>();
            _fightRecord = new List<FightWithPlayerEntity>();
        }
        
        /// <summary>
        /// 缓存的竞技场商店信息
        /// </summary>
        private ArenaShopOperator ShopOperator
        {
            get
            {
                // Null until a shop response has been applied, so callers that use it without a
                // check throw if the shop has never been opened.
                return _sharedArenaShopOperator;
            }
        }
        #endregion

        #region 帮助函数


        public bool CanAccessArenaUI()
        {
            // Compares with an inclusive bound: if the configured open level is 10, a level 10
            // player gets true and a level 9 player gets false.
            return Client.CurrentPlayer.Level >= OperatorBase.CoreSetting.ArenaOpenConditionLevel;
        }

        /// <summary>
        /// 发送进入竞技场请求
        /// </summary>
        /// <returns></returns>
        public IEnumerator CoSendArenaRequestToServer()
        {
            Coroutine<GameErrorCode> coro =
                StartCoroutine<GameErrorCode>(Network.Arena.CoGetArenaInfoRequest());

            // Waits for the network coroutine to finish before its ReturnValue is read.
            yield return coro.ActualCoroutine;

            GameErrorCode errroCode = coro.ReturnValue;

            // The last value yielded is the error code, which is how a caller wrapping this in
            // Coroutine<GameErrorCode> reads the result, as coro.ReturnValue does just above.
            yield return errroCode;
        }
        
        /// <summary>
        /// 读取服务器返回的竞技场信息
        /// </summary>
        /// <param name="response"></param>
        internal void SetArenaDataFromServer(EnterArenaResponse response)
        {
            // The enemy list is replaced, not merged, so enemies missing from the new response
            // disappear. Dictionary.Add throws on a duplicate key, but clearing first means only
            // duplicates within a single response could trigger that.
            _arenaEnemys.Clear();
            foreach (KeyValuePair<Guid,BasePlayerEntity> pair in response.Enemys)
            {
                _arenaEnemys.Add(pair.Key,BasePlayer.FromServer(pair.Value));
            }

            // A new ArenaPlayer is built for every response, and the operator is rebuilt around
            // it, so the operator always checks against the latest server data and not an earlier
            // instance.
            ArenaInfo = ArenaPlayer.FromServer(response.ArenaInfo);
            _sharedArenaOperator = new ArenaOperator(ArenaInfo);
            // The rank is also copied onto the current player, where SetFightResult updates it
            // after later fights.
            Client.CurrentPlayer.ArenaRank = response.ArenaInfo.Rank;
            ArenaInfo.Honor = response.ArenaInfo.Honor;
        }


        #region 获得相关模版信息
        /// <summary>
        /// 通过TempId获取Template
        /// </summary>
        /// <param name="TempId"></param>
        /// <returns></returns>
        public PokemonTemplate GetPokemonTempByTemplateId(string TempId)
        {
            // Looks the template up only in the local template cache and passes on whatever that
            // lookup returns.
            PokemonTemplate pokemonTemplate = TemplateManager.Instance.FindTemplateFromCache<PokemonTemplate>(TempId);

            return pokemonTemplate;
        }
        #endregion
        #endregion

        #region 与玩家战斗相关
        /// <summary>
        /// 与阵营中的某个玩家战斗
        /// </summary>
        /// <param name="id">阵营玩家的Id</param>
        /// <returns></returns>
        public IEnumerator CoFightWithPlayer(Guid id)
        {
            Coroutine<GameErrorCode> coro =
                StartCoroutine<GameErrorCode>(Network.Arena.CoFightWithPlayerRequest(id));

            // The error code is only logged here; the caller gets it from the final yield and
            // handles it there.
            yield return coro.ActualCoroutine;

            GameErrorCode errorCode = coro.ReturnValue;

            if (errorCode != GameErrorCode.Success)
                DebugLog.LogDebug("[DEBUG] CoFightWithPlayer returned {0}.", errorCode);

            yield return errorCode;
        }

        /// <summary>
        /// 设置战斗结果
        /// </summary>
        public void SetFightResult(FightWithPlayerResponse result)
        {
            // The server's rank and money overwrite the local values, but experience goes through
            // the player operator, which works out the level gain and the experience required used
            // for the award shown below.
            Client.CurrentPlayer.ArenaRank = result.Rank;
            
            uint requiredExp;
            byte addLevel;
            int needChangeToMax;
            Game.PlayerLogic.SharedPlayerOperator.IncreasePlayerExperince(
                result.IncreaseExp,out requiredExp,out addLevel,out needChangeToMax);

            Client.CurrentPlayer.GameMoney = result.GameMoney;
            // Raised after the money is assigned, so listeners read the new value.
            LogicEventHolder.OnGameMoneyChanged();
            
            //将战斗结果封装然后放到队列中
           
            FightResultInfo pair = new FightResultInfo();
            // Each result is packaged with its award and appended to the player's FightResultInfos
            // queue; the queue count is raised at the end so the UI can show how many results are
            // waiting.
            pair.FightRecord = result.FightRecord;

            pair.FightAward.PlayerAddExp.AddExp = requiredExp;
            pair.FightAward.PlayerAddExp.AddLevel = addLevel;
            pair.FightAward.PlayerIncreaseGameMoney.AddGameMoney = result.IncreaseGameMoney;
            
            //如果对方是机器人，保存他的名字
            if (pair.FightRecord.EnemyFightPokemonsInfos[0].GroupType == GroupTypes.Robot)
            {
                // Only robot opponents get a name stored. Indexing element 0 requires the record
                // to hold at least one enemy Pokémon entry.
                pair.NextFightPlayerName = string.Format(ExtendedMonoBehaviour._(" {0}"), result.FightRecord.EnemeyName);
            }
            
            

            Client.CurrentPlayer.FightResultInfos.Add(pair);

            // Called after the result is queued, so whatever it reads about the next opponent
            // includes this fight.
            Game.FightLogic.SetNextPlayerInfoEvent();

            int count = Client.CurrentPlayer.FightResultInfos.Count;

            LogicEventHolder.OnShowFightQueueInfo(count);
        }

        /// <summary>
        /// 检查是否能进入竞技场
        /// </summary>
        /// <returns></returns>
        public GameErrorCode CheckCanEnterArena()
        {
            // Runs only locally against the shared player operator; no request is sent.
            var errCode = ArenaOperator.CheckCanEnterArena(this.Game.PlayerLogic.SharedPlayerOperator);

            return errCode;
        }

        /// <summary>
        /// 战斗花费多少钱
        /// </summary>
        /// <returns></returns>
        public uint FightingNeedMoney()
        {
            // Reads from the operator built in SetArenaDataFromServer, so the arena info must have
            // been loaded first.
            return this._sharedArenaOperator.BuyFightCountCost;
        }


        /// <summary>
        /// 通过vip等级，获取VipTemplate
        /// </summary>
        /// <param name="VipLevel"></param>
        /// <returns></returns>
        private VipTemplate GetVipTemplateByLevel(byte VipLevel)
        {
            // Linear scan of every cached VIP template; the first one whose level matches is
            // returned, or null if none does.
            IEnumerable<VipTemplate> vipTemplates = TemplateManager.Instance.FindTemplateFromCache<VipTemplate>();

            foreach (VipTemplate vi in vipTemplates)
            {
                if (vi.Level == VipLevel)
                    return vi;
            }

            return null;
        }
        /// <summary>
        /// 检测能否与玩家战斗
        /// </summary>
        /// <param name="enemy"></param>
        /// <param name="needCostRealMoney"></param>
        /// <returns></returns>
        public GameErrorCode CheckCanFightingWithPlayer(IBasePlayerEntity enemy, out bool needCostRealMoney)
        {
            // The enemy argument is not passed on; only the player's VIP template and arena state
            // decide the result and whether real money is needed.
            VipTemplate template = GetVipTemplateByLevel(Client.CurrentPlayer.VipLevel);
            var errCode = this._sharedArenaOperator.CheckCanFightWithPlayer(this.Game.PlayerLogic.SharedPlayerOperator,
                template, out needCostRealMoney);

            return errCode;
        }
        /// <summary>
        /// 与某个对手战斗
        /// </summary>
        /// <param name="needCostRealMoney"></param>
        public void FightingWithPlayer(bool needCostRealMoney)
        {
            uint requireExp;
            byte levelAdvance;
            byte needAdvance;
            // Applies the fight's cost to the local state ahead of the server; the experience and
            // level values it returns are not used here.
            this._sharedArenaOperator.FightWithPlayer(this.Game.PlayerLogic.SharedPlayerOperator,
                needCostRealMoney, out requireExp, out levelAdvance, out needAdvance);
           
        }


        #endregion


        #region 查看战斗记录
        /// <summary>
        /// 获取竞技场战斗记录请求
        /// </summary>
        /// <returns></returns>
        public IEnumerator CoGetFightRecords(Action<List<FightWithPlayerEntity>> callback)
        {
            Coroutine<GameErrorCode> coro =
                StartCoroutine<GameErrorCode>(Network.Arena.CoGetFightWithPlayerRecordsRequest());

            // The callback gets the _fightRecord list itself, not a copy, so it holds whatever
            // FightRecoresResult last filled in, and later refreshes change the list the caller
            // holds.
            yield return coro.ActualCoroutine;

            GameErrorCode errorCode = coro.ReturnValue;

            if (errorCode == GameErrorCode.Success)
            {
                callback(_fightRecord);
            }
            else
            {

                DebugLog.LogDebug("[DEBUG] CoGetFightRecords returned {0}.", errorCode);
            }
            yield return errorCode;
        }

       /// <summary>
       /// 获取战斗记录后的回调
       /// </summary>
       /// <param name="result"></param>
        internal void FightRecoresResult(List<FightWithPlayerEntity> result)
        {
            // The list is refilled in place rather than replaced, so references handed out by
            // CoGetFightRecords stay valid and show the new records.
            _fightRecord.Clear(); 

            foreach (FightWithPlayerEntity pair in result)
            {
                _fightRecord.Add(pair);
            }
        }
        #endregion

        #region 竞技场商店相关

        /// <summary>
        /// 打开竞技场商店请求
        /// </summary>
        /// <returns></returns>
        public IEnumerator CoRequestOpenArenaShop()
        {
            Coroutine<GameErrorCode> coro =
                StartCoroutine<GameErrorCode>(Network.Arena.CoOpenArenaShopRequest());

            yield return coro.ActualCoroutine;

            GameErrorCode errorCode = coro.ReturnValue;

            if (errorCode != GameErrorCode.Success)
                DebugLog.LogDebug("[DEBUG] CoRequestOpenArenaShop returned {0}.", errorCode);

            yield return errorCode;
        }

        /// <summary>
        /// 打开竞技场商店结果回调
        /// </summary>
        /// <param name="response"></param>
        internal void OpenArenaShopResult(GetArenaShopItemsResponse response)
        {
            // Every shop response replaces both the shop and its operator, so checks always run on
            // the latest item list and refresh state.
            _arenaShopInfo = ArenaShop.FromServer(response.ShopEntity);
            _sharedArenaShopOperator = new ArenaShopOperator(_arenaShopInfo);
        }

        /// <summary>
        /// 通过模版Id获取模版
        /// </summary>
        /// <param name="tempId"></param>
        /// <returns></returns>
        public static ArenaShopTemplate GetShopTempByTempId(string tempId)
        {
            ArenaShopTemplate arenaTemp = TemplateManager.Instance.FindTemplateFromCache<ArenaShopTemplate>(tempId);

            return arenaTemp;
        }

        /// <summary>
        /// 通过模版Id获取物品
        /// </summary>
        /// <param name="tempid"></param>
        /// <returns></returns>
        public static PokemonItemTemplate GetPokemonItemByTempId(string tempid)
        {
            PokemonItemTemplate itemTemp = TemplateManager.Instance.FindTemplateFromCache<PokemonItemTemplate>(tempid);

            return itemTemp;
        }
       /// <summary>
       /// 通过模版Id获取宠物
       /// </summary>
       /// <param name="tempid"></param>
       /// <returns></returns>
        public static PokemonTemplate GetPokemonByTempId(string tempid)
        {
            PokemonTemplate pokemonTemp = TemplateManager.Instance.FindTemplateFromCache<PokemonTemplate>(tempid);

            return pokemonTemp;
        }

        /// <summary>
        /// 根据商品的略图模版Id，获取Icon
        /// </summary>
        /// <param name="shopTemplateId"></param>
        /// <returns></returns>
        public static string GetItemOrPokemonIconByTempId(string shopTemplateId)
        {
            // Expects the shop template to be in the cache. Its ItemId is tried as an item
            // template first and then as a Pokémon template, and null comes back if it matches
            // neither.
            ArenaShopTemplate arenaTemp = TemplateManager.Instance.FindTemplateFromCache<ArenaShopTemplate>(shopTemplateId);
            PokemonItemTemplate itemTemp = GetPokemonItemByTempId(arenaTemp.ItemId);
            if (itemTemp != null)
            {
                return itemTemp.Picture;
            }

            PokemonTemplate pokemonTemp = GetPokemonByTempId(arenaTemp.ItemId);
            if (pokemonTemp != null)
            {
                return pokemonTemp.PictureLittle;
            }
            return null;
        }
    

        /// <summary>
        /// 获得某一物品的对应的币值
        /// </summary>
        /// <param name="tempid"></param>
        /// <returns></returns>
        public uint ItemHonorCost(string tempid)
        {
            // A static lookup on the operator type, so it works even before any shop has been
            // opened.
            return ArenaShopOperator.HonorCost(tempid);
        }

        /// <summary>
        /// 检测能否自动刷新
        /// </summary>
        /// <returns></returns>
        public GameErrorCode CheckCanAutoRefreshShopItem()
        {
            // Uses the calculated server time instead of the device clock, so the refresh check
            // follows server time.
            DateTime serverTime = Game.ServerTimerLogic.GetCaculatedServerTime();
            var errCode = this.ShopOperator.CheckCanAutoRefreshShopItems(serverTime);

            return errCode;
        }

        /// <summary>
        /// 刷新下一次的时间
        /// </summary>
        /// <param name="serverTime"></param>
        /// <returns></returns>
        public DateTime GetNextRefreshShopTime(DateTime serverTime)
        {
            // The caller supplies the time, usually the same calculated server time used by
            // CheckCanAutoRefreshShopItem.
            var nextDate = this.ShopOperator.NextRefreshShopTime(serverTime);

            return nextDate;
        }

        /// <summary>
        /// 请求自动刷新
        /// </summary>
        /// <returns></returns>
        public IEnumerator CoRequestAutoRefreshArenaShop()
        {
            Coroutine<GameErrorCode> coro =
                StartCoroutine<GameErrorCode>(Network.Arena.CoAutoRefreshArenaShop());

            yield return coro.ActualCoroutine;

            GameErrorCode errorCode = coro.ReturnValue;

            if (errorCode != GameErrorCode.Success)
                DebugLog.LogDebug("[DEBUG] CoRequestAutoRefreshArenaShop returned {0}.", errorCode);

            yield return errorCode;
        }

        /// <summary>
        /// 自动刷新结果
        /// </summary>
        /// <param name="response"></param>
        internal void AutoRefreshArenaShopResult(GetArenaShopItemsResponse response)
        {
            // Has the same effect as OpenArenaShopResult: the shop and its operator are rebuilt
            // from the response.
            this._arenaShopInfo = ArenaShop.FromServer(response.ShopEntity);
            this._sharedArenaShopOperator = new ArenaShopOperator(_arenaShopInfo);
        }
        
        /// <summary>
        /// 检测能否手动刷新
        /// </summary>
        public GameErrorCode CheckCanManualRefreshShop()
        {
            // If no shop has been opened, a fixed error code is returned instead of calling the
            // operator.
            if (this.ShopOperator == null)
            {
                return GameErrorCode.FarmTileNotFoundForAdd;
            }

            var errCode = this.ShopOperator.CheckCanManualRefreshShopItems(this.ArenaInfo);

            return errCode;
        }
        
        public uint GetManualRefreshNeedMoney()
        {
            // Returns 0 while no shop operator exists, so the UI can show a cost before the shop
            // loads.
            return ((this.ShopOperator == null) ? (0) : (this.ShopOperator.ManualRefreshShopCost));
        }

        /// <summary>
        /// 请求手动刷新
        /// </summary>
        /// <returns></returns>
        public IEnumerator CoRequestManualRefreshArenaShop()
        {
            Coroutine<GameErrorCode> coro =
                StartCoroutine<GameErrorCode>(Network.Arena.CoManualRefreshArenaShop());

            yield return coro.ActualCoroutine;

            GameErrorCode errorCode = coro.ReturnValue;

            yield return errorCode;
        }
        
        /// <summary>
        /// 手动刷新回调
        /// </summary>
        /// <param name="response"></param>
        internal void ManualRefreshArenaShopResult(ManualRefreshArenaShopItemsResponse response)
        {
            uint requireHonor = 0;
            // This is done on the old operator, before it is replaced, so the local ArenaInfo's
            // honor is reduced by the refresh cost. The two must stay in this order, or the cost
            // would be charged through the new shop.
            this._sharedArenaShopOperator.ManualRefreshShopItems(this.ArenaInfo, out requireHonor);
            //本地先计算手动刷新花的币
            this._arenaShopInfo = ArenaShop.FromServer(response.ShopEntity);
            this._sharedArenaShopOperator = new ArenaShopOperator(_arenaShopInfo);
            
            // The response's honor is only compared with the locally reduced value and a mismatch
            // is only logged; ArenaInfo.Honor keeps the local value.
            if (response.Honor != ArenaInfo.Honor)
            {
                DebugLog .LogDebug("手动刷新商店荣誉出错");
            }
        }
        /// <summary>
        /// 检测能否购买某件物品
        /// </summary>
        public GameErrorCode CheckCanBuyArenaShopItem(byte position)
        {
            // Assumes the shop has been opened; unlike the manual-refresh check there is no null
            // guard on ShopOperator.
            var errCode = this.ShopOperator.CheckCanBuyArenaShopItems(position, this.ArenaInfo);
            return errCode;
        }
        /// <summary>
        /// 购买竞技场物品
        /// </summary>
        /// <param name="position"></param>
        /// <param name="action"></param>
        public void BuyArenaItemFromShop(byte position,Action<GameErrorCode> action)
        {
            uint requireHonor;
            //先修改降低本地缓存的币，服务器做检测,现在购买时会改变Arenaopearator里的ArenaInfo,所以，不能够在这里改变,需要等到发起请求
            this.ShopOperator.BuyArenaShopItems(position, this.ArenaInfo, out requireHonor);
            StartCoroutine(CoBuyArenaItemRequest(position,action));
        }

        /// <summary>
        /// 请求购买物品
        /// </summary>
        /// <param name="position"></param>
        /// <param name="callback"></param>
        /// <returns></returns>
        private IEnumerator CoBuyArenaItemRequest(byte position,Action<GameErrorCode> callback)
        {
            Coroutine<GameErrorCode> coro=
            StartCoroutine<GameErrorCode>(
                Network.Arena.CoBuyArenaShop(position));

            yield return coro.ActualCoroutine;

            // The callback gets the raw error code whether or not the purchase succeeded; on
            // failure nothing here restores the honor deducted in BuyArenaItemFromShop.
            callback(coro.ReturnValue);
        }

        /// <summary>
        /// 购买物品成功后，回调
        /// </summary>
        /// <param name="response"></param>
        internal void BuyArenaItemResult(BuyArenaItemsResponse response)
        {
            // The server's honor replaces the value lowered by the local deduction, so the two end
            // up matching.
            this.ArenaInfo.Honor = response.Honor;
            
            //购物后返回的物品
            _shopItem.Clear();
            // _shopItem is cleared and refilled with only this purchase's items, and each one is
            // also added to the inventory with the arena-buy reason.
            foreach (TemplateWithCount pair in response.ShopItems)
            {
                _shopItem.Add(pair);
                Client.CurrentPlayer.ItemInventory.AddItem(pair.TemplateId, pair.Count,
                    LogEventTypes.ItemChangeReason.ArenaBuy);
            }

            //购物后返回的宠物
            _pokemons.Clear();
           
            // Each returned Pokémon is converted once, and the same object is kept in _pokemons
            // and added to the inventory under its server id.
            foreach (PokemonEntity pair in response.Pokemons)
            {
                Entities.Pokemon pokemon = Entities.Pokemon.FromServer(pair);
                _pokemons.Add(pokemon);
                Client.CurrentPlayer.PokemonInventory.AddPokemon(pair.Id, pokemon);
            }
        }
        #endregion
        #region 获取竞技场信息

        public ArenaDailyTemplate GetArenaDailyTemplate(int currentRank)
        {
            IEnumerable<ArenaDailyTemplate> arenaDailyTemplate = TemplateManager.Instance.FindTemplateFromCache<ArenaDailyTemplate>();

            foreach (ArenaDailyTemplate arenaTemp in arenaDailyTemplate)
            {
                // Both limits are inclusive, and the first template whose range contains the rank
                // wins: a rank of 5 matches a template covering 1 to 10. Null is returned if no
                // range contains the rank.
                if (arenaTemp.ArenaRankLowerLimit <= currentRank && arenaTemp.ArenaRankUpperLimit >= currentRank)
                    return arenaTemp;
            }

            return null;
        }

        public AwardsWeekDay GetArenaAwardWeekDay(ArenaDailyTemplate arenaTemp)
        {
            DateTime serverTime = Game.ServerTimerLogic.GetCaculatedServerTime();

            // The award is chosen by the server's day of the week; a day missing from the template
            // gives null.
            if (arenaTemp.DailyAwardDictionary.ContainsKey(serverTime.DayOfWeek))
            {
                return arenaTemp.DailyAwardDictionary[serverTime.DayOfWeek];
            }
            return null;
        }
        #endregion

        #region 竞技场领取每日奖励
        public DateTime GetRewardsAtRank()
        {
            DateTime currentServerTime = Game.ServerTimerLogic.GetCaculatedServerTime();

            // The settlement time is today's midnight plus the configured hour, plus 20 seconds.
            // With a setting of 21, at 10:00 this returns today at 21:00:20, and at 22:00 it
            // returns tomorrow at 21:00:20.
            DateTime settleTime = currentServerTime.Date.AddHours(OperatorBase.CoreSetting.ArenaRankSettlingClock).AddSeconds(20);

            if (currentServerTime < settleTime)
            {
                return settleTime;
            }
            else
            {
                //当结算过后，那么是明日的结算时间
                return settleTime.AddDays(1);
            }
        }
        public IEnumerator CoRequestRankRewards()
        {
            Coroutine<GameErrorCode> coro =
                StartCoroutine<GameErrorCode>(Network.Arena.CoGetArenaRankAward());

            yield return coro.ActualCoroutine;

            GameErrorCode errorCode = coro.ReturnValue;

            // Yields only the error code; any award data comes back through whatever handles the
            // network response, not through this coroutine.
            yield return errorCode;
        }
        #endregion
    }
}
