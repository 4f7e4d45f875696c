/*
 * Prices and sells the player's shop slots and handles the daily diamond-for-coin purchases.
 * Actions are split into Check methods that return a GameErrorCode and separate methods that
 * change state; the changing methods charge without re-checking, so callers run the matching check
 * first. Slot prices come from the static GameMoneyCost and RealMoneyCost, which resolve the
 * slot's ShopTemplate to the item or equipment template it sells. Slot state and daily purchase
 * counters live in the IShopEntity given to the constructor.
 */
using System;

using Dalnolio.Pokemon.ServerClientShared.Core;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Dalnolio.Pokemon.ServerClientShared.Core
{
    public class ShopOperator : OperatorBase
    {
        private IShopEntity _entity;

        /// <summary>
        /// Rejects any entity whose IsClientEntity is false by throwing InvalidOperationException.
        /// </summary>
        public ShopOperator(IShopEntity entity)
        {
            if (!entity.IsClientEntity)
                throw new InvalidOperationException("Cannot use shared entities in Client.");

            _entity = entity;
        }

        /// <summary>
        /// 游戏币 物品的消耗
        /// </summary>
        public static ulong GameMoneyCost(string templateId)
        {
            // Expects templateId to name a cached ShopTemplate; its ItemId is resolved as a
            // Pokemon item first and only then as player equipment.
            ShopTemplate template = TemplateManager.FindTemplateFromCache<ShopTemplate>(templateId);
            PokemonItemTemplate pokemonItemTemplate = 
                TemplateManager.FindTemplateFromCache<PokemonItemTemplate>(template.ItemId);
            if (pokemonItemTemplate != null)
            {
                // Unit price times stack count times discount, rounded up: a price of 30, a count
                // of 3 and a discount of 0.85 give 76.5, which is charged as 77.
                return (ulong)Math.Ceiling(pokemonItemTemplate.BuyGameMoney * template.ItemCount * template.ItemDiscount);
            }
            else
            {
                PlayerEquipmentTemplate playerEquipmentTemplate
                    = TemplateManager.FindTemplateFromCache<PlayerEquipmentTemplate>(template.ItemId);
                if (playerEquipmentTemplate != null)
                {
                    return (ulong)Math.Ceiling(
                        playerEquipmentTemplate.BuyGameMoney * template.ItemCount * template.ItemDiscount);
                }
            }

            // Returned when ItemId matches neither template type; the buy checks treat this as
            // having no coin price.
            return 0;
        }

        /// <summary>
        /// 元宝 物品的消耗
        /// </summary>
        public static uint RealMoneyCost(string templateId)
        {
            // Uses the same lookup order and rounding as GameMoneyCost, but reads the diamond
            // price fields.
            ShopTemplate template = TemplateManager.FindTemplateFromCache<ShopTemplate>(templateId);
            PokemonItemTemplate pokemonItemTemplate = 
                TemplateManager.FindTemplateFromCache<PokemonItemTemplate>(template.ItemId);
            if (pokemonItemTemplate != null)
            {
                return (uint)Math.Ceiling(pokemonItemTemplate.BuyRealMoney * template.ItemCount * template.ItemDiscount);
            }
            else
            {
                PlayerEquipmentTemplate playerEquipmentTemplate
                    = TemplateManager.FindTemplateFromCache<PlayerEquipmentTemplate>(template.ItemId);
                if (playerEquipmentTemplate != null)
                {
                    return (uint)Math.Ceiling(
                        playerEquipmentTemplate.BuyRealMoney * template.ItemCount * template.ItemDiscount);
                }
            }

            return 0;
        }

        /// <summary>
        /// Compares calendar dates only, so a refresh recorded late in the day blocks another until
        /// the server date changes; this method does not update LastRefreshTime itself.
        /// </summary>
        public GameErrorCode CheckCanAutoRefreshShopItems(DateTime serverTime)
        {
            // 判断 是否已经 自动刷新 过了
            if (_entity.LastRefreshTime.Date == serverTime.Date)
                return GameErrorCode.ShopHasAutoRefreshToday;

            return GameErrorCode.Success;
        }

        public uint ManualRefreshShopCost
        {
            get
            {
                // Read from CoreSetting on each access; the check and the charge both use it, so
                // they agree on the price.
                return CoreSetting.ManualRefreshShopCost;
            }
        }

        /// <summary>
        /// 检查 是否可以 手动刷新 商店
        /// </summary>
        public GameErrorCode CheckCanManualRefreshShopItems(PlayerOperator playerOperator, VipTemplate vipTemplate)
        {
            // 判断 vip等级 是否够
            if (!vipTemplate.CanRefreshShop)
                return GameErrorCode.VipCanNotRefreshShop;

            // 判断 是否有足够的 钻石
            return playerOperator.HaveEnoughRealMoney(ManualRefreshShopCost);
        }

        /// <summary>
        /// 手动刷新 商店
        /// 扣除 钻石
        /// </summary>
        public void ManualRefreshShopItems(PlayerOperator playerOperator, out uint decreaseRealMoney)
        {
            // Charges without any check, so call CheckCanManualRefreshShopItems first. Only the
            // diamonds are taken here; the slots are not regenerated by this method.
            decreaseRealMoney = ManualRefreshShopCost;
            playerOperator.UseRealMoney(decreaseRealMoney, decreaseRealMoney,
                LogEventTypes.RealMoneyChangeReasons.RefreshShop, "", "");
        }

        /// <summary>
        /// 检查 是否可以 购买 商店 物品
        /// </summary>
        /// <param name="position">物品的位置</param>
        /// <param name="player">玩家对象</param>
        /// <param name="equipmentInventoryEntity">玩家装备仓库</param>
        public GameErrorCode CheckCanBuyShopItems<TPlayerEquipment>
            (byte position, PlayerOperator player,
            IPlayerEquipmentInventoryEntity<TPlayerEquipment> equipmentInventoryEntity)
            where TPlayerEquipment : IPlayerEquipmentEntity
        {
            // 判断 物品 是否 已经售出
            ShopItemInfo info = _entity.GetShopItem(position);
            // Checks run in a fixed order: sold, template exists, equipment room, prices, coin
            // balance, diamond balance. The first failure is returned.
            if (info.HaveBeenSold)
                return GameErrorCode.ShopItemHaveBeenSold;

            // 检查 是否有这个商店物品
            ShopTemplate shopTemplate = TemplateManager.FindTemplateFromCache<ShopTemplate>(info.TemplateId);
            if (shopTemplate == null)
                return GameErrorCode.ServerNotFoundTemplate;

            // 检查 玩家 装备背包是否满 
            PlayerEquipmentTemplate playerEquipmentTemplate = 
                TemplateManager.FindTemplateFromCache<PlayerEquipmentTemplate>(shopTemplate.ItemId);
            // Only equipment needs inventory room; Pokemon items are not checked against any
            // inventory here.
            if (playerEquipmentTemplate != null)
            {
                if (equipmentInventoryEntity.IsFull(1))
                    return GameErrorCode.PlayerEquipmentInventoryIsFull;
            }

            // 获得 物品的 价格
            ulong buyItemGameMoneyCost = GameMoneyCost(info.TemplateId);
            // Either currency may be zero. A slot is rejected as mis-priced only when both prices
            // are zero, for example when its item resolves to neither template.
            uint buyItemRealMoneyCost = RealMoneyCost(info.TemplateId);

            // 检查 是否具备 购买的 消耗
            if (buyItemGameMoneyCost <= 0 && buyItemRealMoneyCost == 0)
                return GameErrorCode.ShopItemCostsAreWrong;

            // 检查 是否有足够的 游戏币
            GameErrorCode playerGameMoneyError = player.HaveEnoughGameMoney(buyItemGameMoneyCost);
            // A coin shortage is reported before a diamond shortage, so a player short of both
            // sees the coin error.
            if (playerGameMoneyError != GameErrorCode.Success)
                return playerGameMoneyError;

            // 检查 是否有足够的 元宝
            GameErrorCode playerRealMoneyError = player.HaveEnoughRealMoney(buyItemRealMoneyCost);
            if (playerRealMoneyError != GameErrorCode.Success)
                return playerRealMoneyError;

            return GameErrorCode.Success;
        }

        /// <summary>
        /// 检查 是否可以 购买 所有的 商店 物品
        /// </summary>
        /// <param name="player">玩家对象</param>
        /// <param name="equipmentInventoryEntity">玩家装备仓库</param>
        public GameErrorCode CheckCanBuyAllShopItems<TPlayerEquipment>
            (PlayerOperator player, IPlayerEquipmentInventoryEntity<TPlayerEquipment> equipmentInventoryEntity)
            where TPlayerEquipment : IPlayerEquipmentEntity
        {
            // These are running totals across every unsold slot; equipmentCount counts only
            // equipment items, so inventory room is checked for all of them together.
            ulong buyGameMoneyCost = 0;
            uint buyRealMoneyCost = 0;
            byte equipmentCount = 0;

            // Slots are walked in dictionary key order; sold slots are skipped and add nothing to
            // the totals.
            foreach (byte position in _entity.ShopItems.Keys)
            {
                // 判断 物品 是否 已经售出
                ShopItemInfo info = _entity.GetShopItem(position);
                if (info.HaveBeenSold)
                    continue;

                // 获得 相应的 商店模板
                ShopTemplate shopTemplate = 
                    TemplateManager.FindTemplateFromCache<ShopTemplate>(info.TemplateId);
                if (shopTemplate == null)
                    return GameErrorCode.ServerNotFoundTemplate;

                // 检查 玩家 装备背包是否满
                PlayerEquipmentTemplate playerEquipmentTemplate =
                    TemplateManager.FindTemplateFromCache<PlayerEquipmentTemplate>(shopTemplate.ItemId);
                if (playerEquipmentTemplate != null)
                {
                    // With three unsold equipment slots the calls are IsFull(1), IsFull(2) and
                    // IsFull(3), so the last call asks for room for all three at once.
                    equipmentCount++;
                    if (equipmentInventoryEntity.IsFull(equipmentCount))
                        return GameErrorCode.PlayerEquipmentInventoryIsFull;
                }

                // 获得 物品的 价格
                buyGameMoneyCost += GameMoneyCost(info.TemplateId);
                // The zero-price test below uses the running totals, so it can only trip while
                // every unsold slot seen so far prices at zero in both currencies.
                buyRealMoneyCost += RealMoneyCost(info.TemplateId);

                // 检查 是否具备 购买的 消耗
                if (buyGameMoneyCost <= 0 && buyRealMoneyCost == 0)
                    return GameErrorCode.ShopItemCostsAreWrong;
            }

            // 检查 是否有足够的 游戏币
            GameErrorCode playerGameMoneyError = player.HaveEnoughGameMoney(buyGameMoneyCost);
            // Balances are compared against the combined price of all unsold slots, not slot by
            // slot.
            if (playerGameMoneyError != GameErrorCode.Success)
                return playerGameMoneyError;

            // 检查 是否有足够的 元宝
            GameErrorCode playerRealMoneyError = player.HaveEnoughRealMoney(buyRealMoneyCost);
            if (playerRealMoneyError != GameErrorCode.Success)
                return playerRealMoneyError;

            return GameErrorCode.Success;
        }

        /// <summary>
        /// 购买 商店 物品
        /// 扣除相应的 货币
        /// </summary>
        /// <param name="slot">物品的位置</param>
        /// <param name="player">玩家对象</param>
        /// <param name="decreaseGameMoney">扣除的 游戏币</param>
        /// <param name="decreaseRealMoney">扣除的 元宝</param>
        public void BuyShopItems(byte slot, PlayerOperator player, out ulong decreaseGameMoney, out uint decreaseRealMoney)
        {
            // 获得 响应的 物品 包含的 东西
            ShopItemInfo info = _entity.GetShopItem(slot);

            // 获得 物品的 价格
            decreaseGameMoney = GameMoneyCost(info.TemplateId);
            // Prices are recomputed from the templates rather than stored, so they match what the
            // preceding check saw as long as the templates are unchanged.
            decreaseRealMoney = RealMoneyCost(info.TemplateId);

            // 扣除 其中的 钻石 和 游戏币
            player.UseGameMoney(decreaseGameMoney, decreaseGameMoney, LogEventTypes.GameMoneyChangeReasons.BuyShopItem, "");
            player.UseRealMoney(decreaseRealMoney, decreaseRealMoney,
                LogEventTypes.RealMoneyChangeReasons.BuyShopItem, "", "");

            // The slot is marked sold only after both currencies have been charged.
            _entity.UpdateShopItemState(slot, true);
        }

        /// <summary>
        /// 购买 所有 商店内 物品
        /// 扣除相应的 货币
        /// </summary>
        /// <param name="player">玩家对象</param>
        /// <param name="decreaseGameMoney">扣除的 游戏币</param>
        /// <param name="decreaseRealMoney">扣除的 元宝</param>
        public void BuyAllShopItems(
            PlayerOperator player, out ulong decreaseGameMoney, out uint decreaseRealMoney)
        {
            // Performs no checks, so run CheckCanBuyAllShopItems first. Sold slots are skipped, so
            // a second call charges zero.
            decreaseGameMoney = 0;
            decreaseRealMoney = 0;

            foreach (byte position in _entity.ShopItems.Keys)
            {
                // 判断 物品 是否 已经售出
                ShopItemInfo info = _entity.GetShopItem(position);
                if (info.HaveBeenSold)
                    continue;

                // 获得 物品的 价格
                decreaseGameMoney += GameMoneyCost(info.TemplateId);
                decreaseRealMoney += RealMoneyCost(info.TemplateId);

                // Each slot is marked sold as it is priced. The summed total is charged once after
                // the loop, as a single coin charge and a single diamond charge.
                _entity.UpdateShopItemState(position, true);
            }

            // 扣除 其中的 钻石 和 游戏币
            player.UseGameMoney(decreaseGameMoney, decreaseGameMoney, LogEventTypes.GameMoneyChangeReasons.BuyShopItem, "");
            player.UseRealMoney(decreaseRealMoney, decreaseRealMoney,
                LogEventTypes.RealMoneyChangeReasons.BuyShopItem, "", "");

        }

        /// <summary>
        /// Changes the entity as well as checking it, because it resets the daily counter first.
        /// Run it before CostRealMoneyOfBuyGameMoney or LeftCountOfBuyGameMoney so those see
        /// today's count.
        /// </summary>
        public GameErrorCode CheckCanBuyGameMoney(PlayerOperator playerOperator, byte count, 
            VipTemplate vipTemplate, DateTime serverTime)
        {
            // 判断 是否 需要 更换购买游戏币的 次数
            if (_entity.LastBuyGameMoneyTime.Date != serverTime.Date)
            {
                // A stored time on an earlier date resets the count to zero. Example: with 2
                // already bought today, a count of 3 and a VIP limit of 4, the next test refuses
                // because 2 + 3 = 5 > 4. Nothing here advances the count.
                _entity.BuyGameMoneyCount = default(byte);
                _entity.LastBuyGameMoneyTime = serverTime;
            }

            // 判断 今天是否 购买完成
            if (_entity.BuyGameMoneyCount + count > vipTemplate.BuyGameMoneyCount)
                return GameErrorCode.TodayBuyGameMoneyOverVipLevelLimit;

            // 判断 是否足够 钻石 可以购买
            uint cost = CostRealMoneyOfBuyGameMoney(count);
            // The price covers the next count purchases at their escalating tiers, not count times
            // a flat price.
            return playerOperator.HaveEnoughRealMoney(cost);
        }

        public uint CostRealMoneyOfBuyGameMoney(byte count)
        {
            uint totalCost = 0;
            // Purchases are numbered from 1 each day: with 2 already bought and a count of 3,
            // tiers 3, 4 and 5 are priced and summed. A tier with no cached template adds nothing.
            for (int i = _entity.BuyGameMoneyCount + 1; i <= _entity.BuyGameMoneyCount + count; i++)
            {
                string templateId = BuyGameMoneyTemplate.GetTemplateIdByBuyCount((byte)i);
                BuyGameMoneyTemplate template = TemplateManager.FindTemplateFromCache<BuyGameMoneyTemplate>(templateId);
                if (template != null)
                {
                    totalCost += template.RealMoneyCost;
                }
            }

            return totalCost;
        }

        public int LeftCountOfBuyGameMoney(VipTemplate vipTemplate)
        {
            // Uses the stored count as is, and that count only resets inside CheckCanBuyGameMoney;
            // the result is negative if the stored count exceeds the VIP limit.
            return vipTemplate.BuyGameMoneyCount - _entity.BuyGameMoneyCount;
        }
    }
}
