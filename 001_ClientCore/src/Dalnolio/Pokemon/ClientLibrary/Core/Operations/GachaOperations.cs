/*
 * Runs the client side of the gacha: eligibility checks, local execution through the shared gacha
 * operators, server requests as coroutines, and the handling of their responses. InitMembers must
 * run before any Check or Excute method, because it sets the player and operator those methods
 * use. Response handlers fill Pokemons, Items and PokemonEgg and add the results to the player's
 * inventories; the request coroutines then pass those same members to their success callbacks.
 * CheckCanRareGacha records whether a single rare draw is free, and CoSendRareGachaRequest reads
 * that to schedule a push notification. CheckCanEggGacha picks the EggTemplate that OpenPokemonEgg
 * later consumes.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ClientLibrary.Core.Entities;
using Dalnolio.Pokemon.ServerClientShared.Net.Response;
using Dalnolio.Pokemon.ClientLibrary.Core.Extensions;
using Dalnolio.Pokemon.ClientLibrary.Core.Managers;
using Dalnolio.Pokemon.ServerClientShared;
using Dalnolio.Pokemon.ClientLibrary.Core.Definations;
using Dalnolio.Pokemon.ServerClientShared.Templates;
using Dalnolio.Utilities;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Operations
{
    public class GachaOperations : OperationsBase
    {
        /// <summary>
        /// 卡片列表
        /// </summary>
        public List<Entities.Pokemon> Pokemons { get; private set; }
        /// <summary>
        /// 道具列表
        /// </summary>
        public List<TemplateWithCount> Items { get; private set; }
        //是否需要从邮件获取卡片
        public bool NeedGetPokemonFromMail { get; private set; }
        /// <summary>
        /// 卡蛋
        /// </summary>
        public Entities.Pokemon PokemonEgg { get; private set; }
        /// <summary>
        /// 卡蛋模板
        /// </summary>
        public PokemonEggTemplate EggTemplate { get; private set; }

        //普通抽一次所需游戏币
        public uint GameMoneyOfNormalGachaItem;

        //抽一次珍稀卡所需现金币
        public uint RealMoneyOfRareGachaItem;

        /// <summary>
        /// Null until InitMembers runs; the Check and Excute methods pass it to every gacha
        /// operator.
        /// </summary>
        ServerClientShared.Core.PlayerOperator _playerOperator;
        /// <summary>
        /// Snapshot of the current player taken in InitMembers; only its ItemInventory is used, by
        /// the Check and Excute methods.
        /// </summary>
        Entities.Player _player;

        //判断是不是免费珍稀抽
        private bool _isFreeRareGachaOne = false;

        /// <summary>
        /// Lazily built lookup from item id to RareGachaTemplate, filled on the first
        /// IsGachaItemNeedShow call.
        /// </summary>
        private Dictionary<string, RareGachaTemplate> _rareGachaTemplates = null;
        #region Init()
        /// <summary>
        /// Init
        /// </summary>
        internal override void Init()
        {
            base.Init();
            // Both lists must exist before the Get*GachaData handlers, which call Clear on them.
            Pokemons = new List<Entities.Pokemon>();
            Items = new List<TemplateWithCount>();
        }
        #endregion

        #region GachaOperations Members
        /// <summary>
        /// 初始化抽卡所需数据成员
        /// </summary>
        public void InitMembers()
        {
            _player = ClientApplication.Instance.CurrentPlayer;

            _playerOperator = this.Game.PlayerLogic.SharedPlayerOperator;
            // Prices are copied once here as uint values, so later changes to the shared prices
            // are not reflected until InitMembers runs again.
            GameMoneyOfNormalGachaItem = ServerClientShared.Core.GachaOperator.NormalGachaItemPrice;
            RealMoneyOfRareGachaItem = ServerClientShared.Core.GachaOperator.RareGachaItemPrice;
        }
        /// <summary>
        /// 是否可以进入UI
        /// </summary>
        /// <returns></returns>
        public bool CanAccessGachaUI()
        {
            // Inclusive comparison: with a limit of 10, a level-10 player may enter.
            return ClientApplication.Instance.CurrentPlayer.Level >= ServerClientShared.Core.OperatorBase.CoreSetting.GachaLevelLimited;
        }

        #region 获得抽卡数据GetGachaData()
        /// <summary>
        /// 获得抽卡数据(普通抽卡)
        /// </summary>
        /// <param name="Response"></param>
        public void GetNormalGachaData(GachaResponse Response)
        {
            // Overwritten by every response, so it always reflects the latest draw.
            NeedGetPokemonFromMail = Response.NeedGetPokemonFromMail;

            // Pokemons keeps its identity and is emptied, so a list passed to an earlier callback
            // loses its old contents.
            Pokemons.Clear();
            Items.Clear();

            foreach (var newPokemon in Response.Pokemons)
            {
                Entities.Pokemon newPok = Entities.Pokemon.FromServer(newPokemon);
                this.Pokemons.Add(newPok);
                // Each new card goes both into the result list and into the player's inventory,
                // keyed by its Id.
                ClientApplication.Instance.CurrentPlayer.PokemonInventory.AddPokemon(newPok.Id, newPok);
            }
            foreach (var newItem in Response.Items)
            {
                ClientApplication.Instance.CurrentPlayer.ItemInventory.AddItem(newItem.TemplateId, newItem.Count, LogEventTypes.ItemChangeReason.NormalGacha);
            }

            // Items gets a fresh copy of the response items; the list cleared above is no longer
            // referenced here.
            this.Items = new List<TemplateWithCount>(Response.Items);
        }

        /// <summary>
        /// 获得抽卡数据（珍稀抽卡）
        /// </summary>
        /// <param name="Response"></param>
        public void GetRareGachaData(GachaResponse Response)
        {
            NeedGetPokemonFromMail = Response.NeedGetPokemonFromMail;

            Pokemons.Clear();
            Items.Clear();

            foreach (var newPokemon in Response.Pokemons)
            {
                Entities.Pokemon newPok = Entities.Pokemon.FromServer(newPokemon);
                this.Pokemons.Add(newPok);
                ClientApplication.Instance.CurrentPlayer.PokemonInventory.AddPokemon(newPok.Id, newPok);
            }
            foreach (var newItem in Response.Items)
            {
                // Logged with the same change reason as GetNormalGachaData.
                ClientApplication.Instance.CurrentPlayer.ItemInventory.AddItem(newItem.TemplateId, newItem.Count, LogEventTypes.ItemChangeReason.NormalGacha);
            }

            this.Items = new List<TemplateWithCount>(Response.Items);
        }
        #endregion
        #endregion

        #region Egg Gacha
        /// <summary>
        /// 点击卡蛋时进行检查
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public ServerClientShared.Definations.GameErrorCode CheckCanEggGacha(string id)
        {
            //检查玩家是否拥有卡蛋，且是否达到解锁条件
            //判断卡蛋是不是存在
            var itemOperator = new ServerClientShared.Core.ItemOperator(this.Client.CurrentPlayer.ItemInventory);
            // Scans every cached egg template; if several share the id, the last match wins.
            var eggTemplates = TemplateManager.Instance.FindTemplateFromCache<PokemonEggTemplate>();
            foreach (var egg in eggTemplates)
            {
                if (egg.PokemonEggId == id)
                {
                    // If no template matches, EggTemplate keeps its previous value (null on first
                    // use) and that value goes to the check below.
                    EggTemplate = egg;
                }
            }
            // The check is for opening one egg.
            ServerClientShared.Definations.GameErrorCode result = itemOperator.CheckCanOpenPokemonEgg(EggTemplate, this.Client.CurrentPlayer.PokemonInventory, 1);
            return result;
        }

        /// <summary>
        /// 向服务器发送卡蛋验证消息
        /// </summary>
        /// <param name="it"></param>
        /// <returns></returns>
        public IEnumerator CoSendEggGachaRequest(Dalnolio.Pokemon.ClientLibrary.Core.Entities.Item it,
                                System.Action<Entities.Pokemon> successCallback,
                                System.Action<GameErrorCode> failCallback)
        {
            // The request is identified by the item's template id only.
            var c = this.StartCoroutine<GameErrorCode>(
                this.Network.Gacha.CoGetEggGachaRequest(it.TemplateId));
            yield return c.ActualCoroutine;
            if (c.ReturnValue == GameErrorCode.Succeed)
            {
                // PokemonEgg holds whatever GetEggGachaData last stored, so success reports the
                // egg result only if that handler ran before the request finished.
                successCallback(PokemonEgg);
            }
            else
            {
                failCallback(c.ReturnValue);
            }
        }
        /// <summary>
        /// 打开卡蛋，增加背包里的卡片
        /// </summary>
        public void OpenPokemonEgg()
        {
            var itemOperator = new ServerClientShared.Core.ItemOperator(this.Client.CurrentPlayer.ItemInventory);
            // Uses the EggTemplate chosen by the most recent CheckCanEggGacha call, opens one egg,
            // then reformats the backpack list to match the changed inventory.
            itemOperator.OpenPokemonEgg(EggTemplate, 1);
            GameManager.Instance.BackpackLogic.FormattingItemList();
        }
        /// <summary>
        /// 获得卡蛋抽卡数据
        /// </summary>
        /// <param name="Response"></param>
        public void GetEggGachaData(OpenPokemonEggResponse Response)
        {
            // Only the first returned card is used. Pokemons is not cleared here, unlike the
            // normal and rare handlers, so the card is appended to earlier results.
            var pok = Entities.Pokemon.FromServer(Response.Pokemons[0]);
            Pokemons.Add(pok);

            ClientApplication.Instance.CurrentPlayer.PokemonInventory.AddPokemon(pok.Id, pok);

            PokemonEgg = pok;
        }
        #endregion

        #region 免费珍稀抽卡(即普通抽中的抽一次)
        /// <summary>
        /// 是否是第一次珍稀抽卡
        /// </summary>
        /// <returns></returns>
        public bool IsFirstRareGacha()
        {
            return this.Client.CurrentPlayer.GachaDataEntity.IsFirstRareGacha;
        }

        /// <summary>
        /// 得到珍稀卡的免费抽取的剩余时间
        /// </summary>
        /// <returns></returns>
        public string GetFreeGachaLeftTime()
        {
            var now = GameManager.Instance.ServerTimerLogic.GetCaculatedServerTime();
            // The free draw becomes available FreeRareGachaWaitSeconds after the last free draw.
            // For example, a last free draw at 10:00 with a wait of 3600 gives 11:00.
            var endTime = Client.CurrentPlayer.GachaDataEntity.LastFreeRareGachaTime.AddSeconds(ServerClientShared.Core.OperatorBase.CoreSetting.FreeRareGachaWaitSeconds);
            if (endTime >= now)
            {
                var left = endTime - now;
                // Days are folded into hours so the display never wraps at 24. A remainder of 1
                // day 3 h 5 m 9 s gives hour = 27 and the string "27:05:09".
                var hour = left.Hours + left.Days * 24;
                // Each part is zero-padded by hand to two digits; hours above 99 show all their
                // digits.
                var hourstr = hour < 10 ? "0" + hour : "" + hour;
                var mistr = left.Minutes < 10 ? "0" + left.Minutes : "" + left.Minutes;
                var secstr = left.Seconds < 10 ? "0" + left.Seconds : "" + left.Seconds;
                var res = string.Format(_("{0}:{1}:{2}"), hourstr, mistr, secstr);
                return res;
            }
            else
            {
                // Once the wait has passed, the string is a fixed zero time.
                return _("00:00:00");
            }
        }

        /// <summary>
        /// 获得珍贵卡的免费抽取的剩余时间
        /// </summary>
        /// <returns></returns>
        public double GetFreeGachaLeftTimeBySeconds()
        {
            var now = GameManager.Instance.ServerTimerLogic.GetCaculatedServerTime();
            var endTime = Client.CurrentPlayer.GachaDataEntity.LastFreeRareGachaTime.AddSeconds(ServerClientShared.Core.OperatorBase.CoreSetting.FreeRareGachaWaitSeconds);
            if (endTime >= now)
            {
                var left = endTime - now;
                // TotalSeconds keeps fractional seconds and includes whole days; once the wait has
                // passed, the result is 0.
                return left.TotalSeconds;
            }
            else
            {
                return 0;
            }
        }
        #endregion
        #region CoSendNormalGachaRequest(int count)

        /// <summary>
        /// 向服务器发送普通抽卡消息
        /// </summary>
        /// <param name="count"></param>
        public IEnumerator CoSendNormalGachaRequest(int count,
                                System.Action<bool, List<Entities.Pokemon>, List<TemplateWithCount>, bool> successCallback,
                                System.Action<GameErrorCode> failCallback)
        {
            // count is narrowed to byte for the request, so only values 0–255 arrive unchanged;
            // the draw paths here handle 1 and 10.
            var c = this.StartCoroutine<GameErrorCode>(
                this.Network.Gacha.CoGetNormalGachaRequest((byte)count));
            yield return c.ActualCoroutine;
            if (c.ReturnValue == GameErrorCode.Succeed)
            {
                // The leading true marks a normal draw; the rare path passes false.
                successCallback(true, Pokemons, Items, NeedGetPokemonFromMail);
            }
            else
            {
                failCallback(c.ReturnValue);
            }
        }

        /// <summary>
        /// 验证是否可以普通抽卡
        /// </summary>
        /// <param name="count"></param>
        public ServerClientShared.Definations.GameErrorCode CheckCanNormalGacha(int count, out bool needCostGameMoney)
        {
            ServerClientShared.Core.GachaOperator gop = null;

            // Precondition: count must be 1 or 10. Any other value leaves gop null, and the
            // CheckCanGacha call then throws NullReferenceException.
            if (count == 1)
                gop = new ServerClientShared.Core.SingleNormalGachaOperator(_player.ItemInventory);
            else if (count == 10)
                gop = new ServerClientShared.Core.MultiNormalGachaOperator(_player.ItemInventory, count);

            return gop.CheckCanGacha(_playerOperator, out needCostGameMoney);
        }
        /// <summary>
        /// 执行普通抽卡
        /// </summary>
        /// <param name="count"></param>
        public void ExcuteNormalGacha(int count)
        {
            // The generated item id is received but not used afterwards.
            ulong generatedItemId = 0;
            ServerClientShared.Core.GachaOperator gop = null;

            // Counts other than 1 or 10 do nothing.
            if (count == 1)
            {
                gop = new ServerClientShared.Core.SingleNormalGachaOperator(_player.ItemInventory);
                gop.Gacha(_playerOperator, out generatedItemId);
            }
            else if (count == 10)
            {
                gop = new ServerClientShared.Core.MultiNormalGachaOperator(_player.ItemInventory, count);
                gop.Gacha(_playerOperator, out generatedItemId);
            }
        }
        #endregion

        #region CoSendRareGachaRequest(int count)

        /// <summary>
        /// 抽珍稀卡
        /// </summary>
        /// <param name="count"></param>
        public IEnumerator CoSendRareGachaRequest(int count,
                                System.Action<bool, List<Entities.Pokemon>, List<TemplateWithCount>, bool> successCallback,
                                System.Action<GameErrorCode> failCallback)
        {
            var c = this.StartCoroutine<GameErrorCode>(
                this.Network.Gacha.CoGetRareGachaRequest((byte)count));
            yield return c.ActualCoroutine;
            if (c.ReturnValue == GameErrorCode.Succeed)
            {
                // Only a single draw clears the first-draw flag; a ten-draw leaves it as it was.
                if (count == 1)
                {
                    //改变是否是第一次抽卡的标识
                    Client.CurrentPlayer.GachaDataEntity.IsFirstRareGacha = false;
                }
                successCallback(false, Pokemons, Items, NeedGetPokemonFromMail);
                // _isFreeRareGachaOne comes from the latest CheckCanRareGacha call, so that check
                // must run before this request for the notification decision to match it.
                if (_isFreeRareGachaOne)
                {
                    double lefts = Game.GachaLogic.GetFreeGachaLeftTimeBySeconds();
                    // The remaining seconds come from server time, but they are added to the
                    // device's local clock to get the notification time.
                    DateTime endGachaDate = DateTime.Now.AddSeconds(lefts);
                    this.Client.PlatformFunctions.AddNotificationPush(NotificationTypes.FreeGacha, _("快来免费抽卡啦!"), endGachaDate.ToTimestamp(), 0);
                }
            }
            else
            {
                failCallback(c.ReturnValue);
            }
        }

        /// <summary>
        /// 验证是否可以珍稀抽卡
        /// 判断标识位
        /// </summary>
        /// <param name="count"></param>
        public ServerClientShared.Definations.GameErrorCode CheckCanRareGacha(int count, out bool decreaseRealMoney)
        {
            ServerClientShared.Core.GachaOperator gop = null;

            if (count == 1)
            {
                // The single rare operator gets the gacha data and the server-adjusted time so
                // that it can decide whether the free draw is available.
                var now = GameManager.Instance.ServerTimerLogic.GetCaculatedServerTime();
                gop = new ServerClientShared.Core.SingleRareGachaOperator(_player.ItemInventory, Client.CurrentPlayer.GachaDataEntity, now);
            }
            else if (count == 10)
                gop = new ServerClientShared.Core.MultiRareGachaOperator(_player.ItemInventory, count);

            // Precondition: count must be 1 or 10. Any other value leaves gop null, and the
            // CheckCanGacha call then throws NullReferenceException.
            ServerClientShared.Definations.GameErrorCode gec = gop.CheckCanGacha(_playerOperator, out decreaseRealMoney);
            // Short-circuit evaluation reaches the cast only when count is 1, which is when gop is
            // a SingleRareGachaOperator. The flag is reset on every other outcome, so a stale free
            // state does not carry into a later request.
            if (gec == GameErrorCode.Succeed && count == 1 && ((ServerClientShared.Core.SingleRareGachaOperator)gop).CanFreeGacha)
                _isFreeRareGachaOne = true;
            else
                _isFreeRareGachaOne = false;

            return gec;
        }
        /// <summary>
        /// 执行珍稀抽卡
        /// </summary>
        /// <param name="count"></param>
        public void ExcuteRareGacha(int count)
        {
            ulong generatedItemId = 0;
            ServerClientShared.Core.GachaOperator gop = null;

            if (count == 1)
            {
                var now = GameManager.Instance.ServerTimerLogic.GetCaculatedServerTime();
                // Built the same way as in CheckCanRareGacha, but with a fresh server time, so the
                // free-draw decision is made again at execution.
                gop = new ServerClientShared.Core.SingleRareGachaOperator(_player.ItemInventory, Client.CurrentPlayer.GachaDataEntity, now);
                gop.Gacha(_playerOperator, out generatedItemId);
            }
            else if (count == 10)
            {
                gop = new ServerClientShared.Core.MultiRareGachaOperator(_player.ItemInventory, count);
                gop.Gacha(_playerOperator, out generatedItemId);
            }
        }
        #endregion

        #region Get Gacha Message
        /// <summary>
        /// 得到抽卡道具的名字
        /// </summary>
        /// <param name="templateId"></param>
        /// <returns></returns>
        public static string GetGachaItemName(string templateId)
        {
            return ServerClientShared.Core.GachaOperator.GetGachaItemName(templateId);
        }
        /// <summary>
        /// 得到抽卡的道具的ICON
        /// </summary>
        /// <param name="templateId"></param>
        /// <returns></returns>
        public static string GetGachaItemIcon(string templateId)
        {
            return ServerClientShared.Core.GachaOperator.GetGachaItemIcon(templateId);
        }
        /// <summary>
        /// 是否显示抽卡的结果
        /// </summary>
        /// <param name="itemTemplateId">道具模板ID，读取RareGachaTemplate</param>
        /// <returns></returns>
        public bool IsGachaItemNeedShow(string itemTemplateId)
        {
            // The template cache is read only once; later changes to the templates are not picked
            // up.
            if (_rareGachaTemplates == null)
            {
                _rareGachaTemplates = new Dictionary<string, RareGachaTemplate>();
                foreach (RareGachaTemplate tem in TemplateManager.Instance.FindTemplateFromCache<RareGachaTemplate>())
                {
                    // When item ids repeat, the first template wins.
                    if (!_rareGachaTemplates.ContainsKey(tem.ItemId))
                        _rareGachaTemplates.Add(tem.ItemId, tem);
                }
            }

            // Items without a rare gacha template are never shown.
            if (!_rareGachaTemplates.ContainsKey(itemTemplateId))
            {
                return false;
            }
            else
                return _rareGachaTemplates[itemTemplateId].IsShow;
        }
        #endregion
    }
}
