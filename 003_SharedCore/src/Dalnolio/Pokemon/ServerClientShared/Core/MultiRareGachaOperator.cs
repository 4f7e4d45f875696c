/*
 * This is the rare-gacha counterpart of the multi-pull cost logic. Held rare gacha items cover as
 * many of the requested pulls as possible, and each remaining pull is charged in real money at
 * RareGachaItemPrice. The consumed count and the real-money cost are cached per instance on first
 * read, so CheckCanGacha and Gacha on one instance see the same figures.
 */
using System;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;

namespace Dalnolio.Pokemon.ServerClientShared.Core
{
    public class MultiRareGachaOperator : GachaOperator
    {
        IItemInventoryEntity _itemInventory;
        int _count;
        int _consumeCount = -1;
        long _consumeMoney = -1;

        public MultiRareGachaOperator(IItemInventoryEntity itemInventoryEntity, int count)
        {
            #region PreConditions

            if (!itemInventoryEntity.IsClientEntity)
                throw new InvalidOperationException("Cannot use shared entities in Client.");
            #endregion

            _itemInventory = itemInventoryEntity;
            _count = count;
        }

        public override bool HasEnoughGachaItem
        {
            get
            {
                return _itemInventory.HasEnoughItem(CoreSetting.RareGachaItemTemplateId, _count) == GameErrorCode.NoError;
            }

        }

        /// <summary>
        /// needCostRealMoney is assigned first, so it is valid even when the level check or the
        /// balance check fails.
        /// </summary>
        public override GameErrorCode CheckCanGacha(PlayerOperator playerOperator, out bool needCostRealMoney)
        {
            needCostRealMoney = RareGachaCostRealMoney != 0;
            if (playerOperator.Level < CoreSetting.GachaLevelLimited)
            {
                return GameErrorCode.LevelLimited;
            }

            if (playerOperator.HaveEnoughRealMoney(RareGachaCostRealMoney) != GameErrorCode.NoError)
            {
                return GameErrorCode.NotEnoughRealMoney;
            }

            return GameErrorCode.NoError;
        }



        /// <summary>
        /// When HasEnoughGachaItem is false, the whole held stack is used, or 0 when the template
        /// id is not in Items. Only values above 0 are reused, so a zero result is recalculated
        /// every time.
        /// </summary>
        int ConsumeRareGachaItemCount
        {
            get
            {
                if (_consumeCount > 0)
                {
                    return _consumeCount;
                }

                _consumeCount = _count;

                if (!HasEnoughGachaItem)
                {
                    if (_itemInventory.Items.ContainsKey(CoreSetting.RareGachaItemTemplateId))
                    {
                        _consumeCount = _itemInventory.Items[CoreSetting.RareGachaItemTemplateId].Count;
                    }
                    else
                    {
                        _consumeCount = 0;
                    }
                }
                return _consumeCount;
            }
        }

        uint RareGachaCostRealMoney
        {
            get
            {
                if (_consumeMoney >= 0)
                {
                    return (uint)_consumeMoney;
                }

                // Example: 5 pulls with 5 items held cost 0. With 2 items held, 3 pulls are
                // charged at RareGachaItemPrice. The product is cast to uint on return.
                _consumeMoney = (_count - ConsumeRareGachaItemCount) * RareGachaItemPrice;

                return (uint)_consumeMoney;
            }
        }





        /// <summary>
        /// Real money is charged before items are consumed, so the item count is cached from the
        /// pre-pull inventory. The uint cost is widened into the ulong out value.
        /// </summary>
        public override void Gacha(PlayerOperator playerOperator, out ulong decreaseRealMoney)
        {
            playerOperator.UseRealMoney(RareGachaCostRealMoney, RareGachaCostRealMoney, LogEventTypes.RealMoneyChangeReasons.RareGacha);

            decreaseRealMoney = RareGachaCostRealMoney;
            _itemInventory.ConsumeItem(CoreSetting.RareGachaItemTemplateId, ConsumeRareGachaItemCount, LogEventTypes.ItemChangeReason.RareGacha);
        }
    }
}
