/*
 * Rules for the arena shop, whose prices and manual refreshes are paid in honor taken from an
 * arena entity passed to each call. Automatic refreshes follow three configured hours a day,
 * compared with the shop entity's last refresh time. Manual refreshes get dearer as the shop's
 * manual refresh count rises. Buying a slot deducts the template's price times count and marks
 * that slot.
 */
using System;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Dalnolio.Pokemon.ServerClientShared.Core
{
    public class ArenaShopOperator : OperatorBase
    {
        private IArenaShopEntity _entity;

        public ArenaShopOperator(IArenaShopEntity entity)
        {
            if (!entity.IsClientEntity) throw new InvalidOperationException("Cannot use shared entities in Client.");
            _entity = entity;
        }

        /// <summary>
        /// 查找道具的竞技场荣誉值
        /// </summary>
        public static uint HonorCost(string templateId)
        {
            ArenaShopTemplate t = TemplateManager.FindTemplateFromCache<ArenaShopTemplate>(templateId);
            // Total honor for one slot is unit price times item count; for example, price 20 and
            // count 3 give 60.
            return t.ItemPrice * t.ItemCount;
        }

        #region 商店自动刷新

        public GameErrorCode CheckCanAutoRefreshShopItems(DateTime serverTime)
        {
            DateTime nextRefreshShopTime = NextRefreshShopTime(serverTime);
            // Succeeds only once the next slot after the last refresh is strictly earlier than
            // serverTime; at the exact slot time it still reports a wait.
            if (nextRefreshShopTime >= serverTime)
                return GameErrorCode.NeedWaitToNextRefreshShopTime;
            return GameErrorCode.Success;
        }

        /// <summary>
        /// Gives the first of the three configured refresh hours after the last refresh, comparing
        /// only the hour. If the hours were 9, 15 and 21, a refresh at 15:40 today would yield
        /// 21:00 today.
        /// </summary>
        public DateTime NextRefreshShopTime(DateTime serverTime)
        {
            // 处理商店刷新
            if (_entity.LastRefreshTime.Date == serverTime.Date)
            {
                if (_entity.LastRefreshTime.Hour < CoreSetting.RefreshArenaShopHours[0])
                    return serverTime.Date.AddHours(CoreSetting.RefreshArenaShopHours[0]);
                if (_entity.LastRefreshTime.Hour < CoreSetting.RefreshArenaShopHours[1])
                    return serverTime.Date.AddHours(CoreSetting.RefreshArenaShopHours[1]);
                if (_entity.LastRefreshTime.Hour < CoreSetting.RefreshArenaShopHours[2])
                    return serverTime.Date.AddHours(CoreSetting.RefreshArenaShopHours[2]);
                return serverTime.Date.AddDays(1).AddHours(CoreSetting.RefreshArenaShopHours[0]);
            }
            else if (_entity.LastRefreshTime.Date == serverTime.Date.AddDays(-1) &&
                      _entity.LastRefreshTime.Hour >= CoreSetting.RefreshArenaShopHours[2])
            {
                // The last refresh was yesterday at or after the final slot, so the next one is
                // today's first slot.
                return serverTime.Date.AddHours(CoreSetting.RefreshArenaShopHours[0]);
            }
            // Any older refresh, or one yesterday before the final slot, yields yesterday's final
            // slot, which is already past, so an automatic refresh is allowed.
            return serverTime.Date.AddDays(-1).AddHours(CoreSetting.RefreshArenaShopHours[2]);
        }
        #endregion

        #region 手动刷新竞技场商店

        public uint ManualRefreshShopCost
        {
            get
            {
                // Equals 25(n+1)² + 100 for n manual refreshes so far: 125, then 200, then 325.
                return (uint)(25 * Math.Pow(_entity.ManualRefreshShopItemsCount, 2) + 50 * _entity.ManualRefreshShopItemsCount + 125);
            }
        }

        public GameErrorCode CheckCanManualRefreshShopItems(IArenaEntity arenaEntity)
        {
            if (arenaEntity.Honor < ManualRefreshShopCost)
                return GameErrorCode.NotEnoughArenaHonorToRefreshShopItems;
            return GameErrorCode.Success;
        }

        public void ManualRefreshShopItems(IArenaEntity arenaEntity, out uint decreaseHonor)
        {
            decreaseHonor = ManualRefreshShopCost;
            arenaEntity.Honor -= decreaseHonor;
            // Raising the count makes the next manual refresh dearer; nothing in this class resets
            // it.
            _entity.ManualRefreshShopItemsCount += 1;
        }
        #endregion

        #region 购买竞技场商店道具

        public GameErrorCode CheckCanBuyArenaShopItems(byte position, IArenaEntity arenaEntity)
        {
            ArenaShopItemInfo shopItemInfo = _entity.GetShopItem(position);
            ArenaShopTemplate shopTemplate = TemplateManager.FindTemplateFromCache<ArenaShopTemplate>(shopItemInfo.TemplateId);
            if (shopTemplate == null)
            {
                return GameErrorCode.ArenaShopItemNotFound;
            }
            uint  price = HonorCost(shopItemInfo.TemplateId);
            if (arenaEntity.Honor < price)
            {
                return GameErrorCode.NotEnoughArenaHonorToBuyItems;
            }
            return GameErrorCode.Success;
        }

        public void BuyArenaShopItems(byte position, IArenaEntity arenaEntity, out uint decreaseHonor)
        {
            ArenaShopItemInfo shopItemInfo = _entity.GetShopItem(position);
            decreaseHonor = HonorCost(shopItemInfo.TemplateId);
            arenaEntity.Honor -= decreaseHonor;
            // Marks the slot as bought; the honor and template checks are not repeated here.
            _entity.UpdateShopItemState(position, true);
        }
        #endregion
    }
}
