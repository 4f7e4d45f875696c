/*
 * Computes the cost of single gacha pulls for the normal pool, paid in coins, and the rare pool,
 * paid in diamonds. Each pull uses a gacha ticket from the item inventory if one is held and
 * charges currency only when none is; the rare pool also offers a timed free pull that overrides
 * both. CheckCanGacha validates the player's level and balance. Gacha then charges, consumes the
 * ticket and, for the rare pool, restarts the free timer.
 */
using System;

using Dalnolio.Pokemon.ServerClientShared.Core;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Dalnolio.Pokemon.ServerClientShared.Core
{
    public class SingleNormalGachaOperator : GachaOperator
    {
        private IItemInventoryEntity _itemInventory;

        /// <summary>
        /// Throws InvalidOperationException unless the inventory's IsClientEntity is true.
        /// </summary>
        public SingleNormalGachaOperator(IItemInventoryEntity itemInventoryEntity)
        {
            if (!itemInventoryEntity.IsClientEntity)
                throw new InvalidOperationException("Cannot use shared entities in Client.");

            _itemInventory = itemInventoryEntity;
        }

        public override bool HasEnoughGachaItem
        {
            get 
            {
                return _itemInventory.HasEnoughItem(CoreSetting.NormalGachaItemTemplateId, 1) == GameErrorCode.Success;
            }
        }

        public override GameErrorCode CheckCanGacha(PlayerOperator playerOperator, out bool needCostGameMoney)
        {
            // Assigned before any return, so the out value is set even when the level check fails;
            // it is true when the pull will charge coins, meaning no ticket is held and the price
            // is non-zero.
            needCostGameMoney = GachaCost != 0;

            // 检查 是否符合 玩家等级 限制
            if (playerOperator.Level < CoreSetting.GachaLevelLimited)
                return GameErrorCode.PlayerLevelNotReachedGachaLevelLimited;

            // 检查 是否有 足够的 抽卡 物品
            // 抽的应该是没有的
            // 就是没有的时候 才需要 扣除的

            // 检查 是否有足够的 游戏币
            if (playerOperator.HaveEnoughGameMoney(GachaCost) != GameErrorCode.Success)
                return GameErrorCode.PlayerGameMoneyIsNotEnough;

            return GameErrorCode.Success;
        }

        private int ConsumeItemCount { get { return HasEnoughGachaItem ? 1 : 0; } }

        /// <summary>
        /// Re-evaluated on every read, so it switches to the full price as soon as the ticket is
        /// gone.
        /// </summary>
        private ulong GachaCost { get { return HasEnoughGachaItem ? 0 : NormalGachaItemPrice; } }

        public override void Gacha(PlayerOperator playerOperator, out ulong decreaseGameMoney)
        {
            // 扣除 玩家 需要的 游戏币
            playerOperator.UseGameMoney(GachaCost, GachaCost, 
                LogEventTypes.GameMoneyChangeReasons.GachaNormal, "");

            // Read again after charging. It still sees the ticket because the ticket is consumed
            // only afterwards, so the reported amount matches the charged amount.
            decreaseGameMoney = GachaCost;

            // 抽卡 回来之后 在扣除 物品

            // 扣除 玩家 相应的 抽卡物品
            _itemInventory.ConsumeItem(CoreSetting.NormalGachaItemTemplateId,
                ConsumeItemCount, LogEventTypes.ItemChangeReason.NormalGacha);
        }
    }

    public class SingleRareGachaOperator : GachaOperator
    {
        private IItemInventoryEntity _itemInventory;
        private IGachaEntity _gachaEntity;
        /// <summary>
        /// Fixed at construction. Every free-pull test compares against this time, so a long-lived
        /// instance keeps using an old clock.
        /// </summary>
        private DateTime _serverTime;

        public SingleRareGachaOperator(IItemInventoryEntity itemInventoryEntity, IGachaEntity gachaEntity, DateTime serverTime)
        {
            if (!itemInventoryEntity.IsClientEntity)
                throw new InvalidOperationException("Cannot use shared entities in Client.");
            if (!gachaEntity.IsClientEntity)
                throw new InvalidOperationException("Cannot use shared entities in Client.");

            _itemInventory = itemInventoryEntity;
            _gachaEntity = gachaEntity;
            _serverTime = serverTime;
        }

        public override bool HasEnoughGachaItem
        {
            get
            {
                return _itemInventory.HasEnoughItem(CoreSetting.RareGachaItemTemplateId, 1) == GameErrorCode.Success;
            }
        }

        public override GameErrorCode CheckCanGacha(PlayerOperator playerOperator, out bool needCostRealMoney)
        {
            // Set before the level check so it is always assigned; false when a free pull or a
            // ticket covers the cost.
            needCostRealMoney = RareGachaCostRealMoney != 0;

            // 检查 是否符合 玩家等级 限制
            if (playerOperator.Level < CoreSetting.GachaLevelLimited)
                return GameErrorCode.PlayerLevelNotReachedGachaLevelLimited;

            // 检查 是否有 足够的 抽卡 物品
            // 抽的应该是没有的
            // 就是没有的时候 才需要 扣除的

            // 检查 是否有足够的 元宝
            if (playerOperator.HaveEnoughRealMoney(RareGachaCostRealMoney) != GameErrorCode.Success)
                return GameErrorCode.PlayerRealMoneyIsNotEnough;

            return GameErrorCode.Success;
        }

        // 是否可以 免费抽卡
        public bool CanFreeGacha { get { return _gachaEntity.LastFreeRareGachaTime.AddSeconds(CoreSetting.FreeRareGachaWaitSeconds) <= _serverTime; } }

        /// <summary>
        /// The priority is free pull, then ticket, then diamonds. With a wait of 86400 seconds and
        /// the last free pull at 10:00, the next pull is free from 10:00 the following day.
        /// </summary>
        private int ConsumeRareGachaItemCount
        {
            get
            {
                if (CanFreeGacha)
                    return 0;

                return HasEnoughGachaItem ? 1 : 0;
            }
        }

        private uint RareGachaCostRealMoney
        {
            get
            {
                if (CanFreeGacha)
                    return 0;

                return HasEnoughGachaItem ? 0 : RareGachaItemPrice;
            }
        }

        public override void Gacha(PlayerOperator playerOperator, out ulong decreaseRealMoney)
        {
            // 扣除 玩家 需要的 宝石
            playerOperator.UseRealMoney(RareGachaCostRealMoney, RareGachaCostRealMoney,
                LogEventTypes.RealMoneyChangeReasons.GachaRare, "", "");

            decreaseRealMoney = RareGachaCostRealMoney;

            // 抽卡 回来之后 在扣除 物品

            // 扣除 玩家 相应的 抽卡物品
            _itemInventory.ConsumeItem(CoreSetting.RareGachaItemTemplateId,
                ConsumeRareGachaItemCount, LogEventTypes.ItemChangeReason.RareGacha);

            // The free timer restarts only after the charge and the ticket consumption. Both of
            // those consult CanFreeGacha, and restarting the timer first would make them charge a
            // ticket or diamonds for a free pull.
            if (_gachaEntity.LastFreeRareGachaTime.AddSeconds(CoreSetting.FreeRareGachaWaitSeconds) <= _serverTime)
            {
                _gachaEntity.LastFreeRareGachaTime = _serverTime;
            }
        }
    }
}
