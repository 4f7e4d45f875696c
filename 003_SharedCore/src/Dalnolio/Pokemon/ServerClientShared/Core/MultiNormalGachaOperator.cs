/*
 * Works out and applies the cost of a multi-pull normal gacha. Owned normal gacha items pay for as
 * many of the requested pulls as they can, and each remaining pull is charged in game money at
 * NormalGachaItemPrice. The consumed item count and the money cost are computed on first read and
 * cached in the instance, so CheckCanGacha and Gacha on one instance use the same figures.
 */
using System;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;

namespace Dalnolio.Pokemon.ServerClientShared.Core
{
    public class MultiNormalGachaOperator : GachaOperator
    {
        IItemInventoryEntity _itemInventory;
        int _count;
        int _consumeCount = -1;
        long _consumeMoney = -1;

        public MultiNormalGachaOperator(IItemInventoryEntity itemInventoryEntity, int count)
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
                return _itemInventory.HasEnoughItem(CoreSetting.NormalGachaItemTemplateId, _count) == GameErrorCode.NoError;
            }

        }

        /// <summary>
        /// needCostGameMoney is set before any check, so it holds a value on every return. The
        /// level limit is tested before the balance.
        /// </summary>
        public override GameErrorCode CheckCanGacha(PlayerOperator playerOperator, out bool needCostGameMoney)
        {
            needCostGameMoney = NormalGachaCostGameMoney != 0;
            if (playerOperator.Level < CoreSetting.GachaLevelLimited)
            {
                return GameErrorCode.LevelLimited;
            }

            if (playerOperator.HaveEnoughGameMoney(NormalGachaCostGameMoney) != GameErrorCode.NoError)
            {
                return GameErrorCode.NotEnoughGameMoney;
            }

            return GameErrorCode.NoError;
        }



        /// <summary>
        /// This is the number of pulls paid with items. It is all of _count when enough items are
        /// held, otherwise every item held, or 0 when the item is absent. A cached 0 fails the
        /// greater-than-zero test, so it is recomputed on each read.
        /// </summary>
        int ConsumeNormalGachaItemCount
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
                    if (_itemInventory.Items.ContainsKey(CoreSetting.NormalGachaItemTemplateId))
                    {
                        _consumeCount = _itemInventory.Items[CoreSetting.NormalGachaItemTemplateId].Count;
                    }
                    else
                    {
                        _consumeCount = 0;
                    }
                }
                return _consumeCount;
            }
        }

        ulong NormalGachaCostGameMoney
        {
            get
            {
                if (_consumeMoney >= 0)
                {
                    return (ulong)_consumeMoney;
                }

                // Example: a count of 10 with 3 items held gives 3 consumed items and 7 pulls
                // charged at NormalGachaItemPrice.
                _consumeMoney = (_count - ConsumeNormalGachaItemCount) * NormalGachaItemPrice;

                return (ulong)_consumeMoney;
            }
        }





        public override void Gacha(PlayerOperator playerOperator, out ulong decreaseGameMoney)
        {

            // The money cost is read before ConsumeItem, so both cached figures come from the
            // inventory as it was before this pull.
            playerOperator.UseGameMoney(NormalGachaCostGameMoney, NormalGachaCostGameMoney, LogEventTypes.GameMoneyChangeReasons.NormalGacha);

            decreaseGameMoney = NormalGachaCostGameMoney;

            _itemInventory.ConsumeItem(CoreSetting.NormalGachaItemTemplateId, ConsumeNormalGachaItemCount, LogEventTypes.ItemChangeReason.NormalGacha);
        }


    }
}
