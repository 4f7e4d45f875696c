/*
 * Manages a player's equipment inventory: expanding the bag, selling, checking fusion, refreshing
 * the forge template, and forging with fusion points or with honor. Each CheckCan method returns
 * the first failing GameErrorCode, and the matching action methods change state without repeating
 * those checks. The current bag-expansion step is looked up through the static TemplateManager
 * from EquipmentBagExpandId at construction. It is looked up again after every expansion via
 * NextId.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Dalnolio.Pokemon.ServerClientShared.Core
{
    public class PlayerEquipmentInventoryOperator<T> : OperatorBase where T : IPlayerEquipmentEntity
    {
        IPlayerEquipmentInventoryEntity<T> _equipmentInventory;
        /// <summary>
        /// This is the next expansion step. It is null when the cache has no template for the
        /// stored expansion id, which CheckCanExpandPlayerEquipmentBag treats as the top limit.
        /// </summary>
        EquipmentBagExpandTemplate _bagExpandTemplate;
        public PlayerEquipmentInventoryOperator(IPlayerEquipmentInventoryEntity<T> equipmentInventory)
        {
            if (!equipmentInventory.IsClientEntity)
                throw new InvalidOperationException("Cannot use shared entities in Client.");

            _equipmentInventory = equipmentInventory;

            _bagExpandTemplate = TemplateManager.FindTemplateFromCache<EquipmentBagExpandTemplate>(_equipmentInventory.EquipmentBagExpandId);


        }

        /// <summary>
        /// 检查玩家的装备仓库是否可以扩展
        /// </summary>
        /// <returns>返回所有不满足条件的返回码，一旦返回码不是NoError，则代表不满足条件</returns>
        public GameErrorCode CheckCanExpandPlayerEquipmentBag(PlayerOperator playerOperator)
        {
            // The null test comes before reading ExpandEquipmentBagCost, which dereferences the
            // template and would throw on null.
            if (_bagExpandTemplate == null)
            {
                return GameErrorCode.PlayerEquipmentBagExpandTopLimited;
            }

            GameErrorCode result = playerOperator.HaveEnoughRealMoney(ExpandEquipmentBagCost);

            if (result != GameErrorCode.NoError)
            {
                return result;
            }

            return GameErrorCode.NoError;
        }


        public uint ExpandEquipmentBagCost
        {
            get { return _bagExpandTemplate.ConsumeRealMoney; }

        }

        public ushort ExpandEquipmentBagTopLimit
        {
            get { return _bagExpandTemplate.BagTopLimit; }
        }



        /// <summary>
        /// Example: with 50 cells and a template BagTopLimit of 60, increaseBagTopLimit is 10 and
        /// the bag is set to 60. The expansion id then advances to NextId.
        /// </summary>
        public void ExpandPlayerEquipmentBag(PlayerOperator playerOperator, out uint decreaseRealMoney, out int increaseBagTopLimit)
        {
            increaseBagTopLimit = _bagExpandTemplate.BagTopLimit - _equipmentInventory.EquipmentBagCellCount;
            _equipmentInventory.EquipmentBagCellCount = _bagExpandTemplate.BagTopLimit;
            _equipmentInventory.EquipmentBagExpandId = _bagExpandTemplate.NextId;
            playerOperator.UseRealMoney(ExpandEquipmentBagCost, ExpandEquipmentBagCost, LogEventTypes.RealMoneyChangeReasons.ExpandEquipmentBag);

            // The cost is taken from the template before the reload below, so it reports this
            // step's price rather than the next step's.
            decreaseRealMoney = _bagExpandTemplate.ConsumeRealMoney;

            _bagExpandTemplate = TemplateManager.FindTemplateFromCache<EquipmentBagExpandTemplate>(_equipmentInventory.EquipmentBagExpandId);
        }


        /// <summary>
        /// 检查是否可以出售装备
        /// </summary>
        /// <returns>返回所有不满足条件的返回码，一旦返回码不是NoError，则代表不满足条件</returns>
        public GameErrorCode CheckCanSellPlayerEquipments(IEnumerable<T> equipments)
        {
            // Stops at the first equipment missing from the inventory by Id or marked equipped. An
            // empty sequence yields NoError.
            foreach (var equipment in equipments)
            {
                if (!_equipmentInventory.Equipments.ContainsKey(equipment.Id))
                {
                    return GameErrorCode.PlayerEquipmentNotExist;
                }
                if (equipment.IsEquipped)
                {
                    return GameErrorCode.PlayerEquipmentEquipped;
                }
            }

            return GameErrorCode.NoError;
        }


        /// <summary>
        /// 出售装备
        /// </summary>
        public void SellPlayerEquipments(PlayerOperator playerOperator, IEnumerable<T> equipments, IItemInventoryEntity itemInventory, out ulong increaseGameMoney)
        {
            // Starts at 0, so an empty sequence reports no income. Otherwise each item's
            // SellGameMoney is added as it is credited.
            increaseGameMoney = 0;

            foreach (var equipment in equipments)
            {
                PlayerEquipmentOperator.ConsumeEquipment(equipment, itemInventory, _equipmentInventory, LogEventTypes.PlayerEquipmentChangeReason.SellPlayerEquipment);


                // The template is looked up by the sold item's TemplateId after ConsumeEquipment,
                // using the equipment object passed in.
                var equipmentTemplate = TemplateManager.FindTemplateFromCache<PlayerEquipmentTemplate>(equipment.TemplateId);

                var incrementGameMoney = equipmentTemplate.SellGameMoney;

                playerOperator.IncreaseGameMoney(incrementGameMoney, incrementGameMoney, LogEventTypes.GameMoneyChangeReasons.SellPlayerEquipment);
                increaseGameMoney += incrementGameMoney;
            }

        }




        /// <summary>
        /// 检查是否可以进行装备融合
        /// </summary>
        /// <returns>返回所有不满足条件的返回码，一旦返回码不是NoError，则代表不满足条件</returns>
        public GameErrorCode CheckCanFusionPlayerEquipment(IEnumerable<T> equipments)
        {
            // Equipment is rejected if it is equipped or if its RelicAttributes collection is not
            // empty, and the first such item decides the code.
            foreach (var equipment in equipments)
            {
                if (equipment.IsEquipped)
                {
                    return GameErrorCode.FusionEquipmentIsEquipped;
                }
                if (equipment.RelicAttributes.Count > 0)
                {
                    return GameErrorCode.FusionEquipmentIsRelic;
                }
            }

            return GameErrorCode.NoError;
        }




        /// <summary>
        /// 检查是否可以重新随机锻造模板
        /// </summary>
        /// <param name="realMoneyCost">消耗的钻石</param>
        /// <returns>返回所有不满足条件的返回码，一旦返回码不是NoError，则代表不满足条件</returns>
        public GameErrorCode CheckCanRefreshForgePlayerEquipmentTemplate(
            PlayerOperator playerOperator,
            VipTemplate vipTemplate,
            out uint realMoneyCost)
        {
            // The cost is 0 while RefreshForgeTemplateCount is below the VIP template's
            // ForgePlayerEquipmentCount, so those refreshes are free.
            realMoneyCost = 0;
            if (_equipmentInventory.RefreshForgeTemplateCount < vipTemplate.ForgePlayerEquipmentCount)
            {
            }
            else
            {
                // Each paid refresh costs one more unit of
                // RefreshForgePlayerEquipmentTemplateCost. Example: with 3 free refreshes, a count
                // of 3 costs 20, and a count of 5 costs 60.
                realMoneyCost = (uint)(RefreshForgePlayerEquipmentTemplateCost * (_equipmentInventory.RefreshForgeTemplateCount - vipTemplate.ForgePlayerEquipmentCount + 1));

                var result = playerOperator.HaveEnoughRealMoney(realMoneyCost);

                return result;
            }
            return GameErrorCode.NoError;
        }


        public uint RefreshForgePlayerEquipmentTemplateCost { get { return 20; } }
        /// <summary>
        /// 刷新模板
        /// </summary>
        public void RefreshForgePlayerEquipmentTemplate(PlayerOperator playerOperator, uint realMoneyCost)
        {
            // Money is spent only when the cost from CheckCanRefreshForgePlayerEquipmentTemplate
            // is non-zero.
            if (realMoneyCost != 0)
            {
                playerOperator.UseRealMoney(realMoneyCost, realMoneyCost, LogEventTypes.RealMoneyChangeReasons.RefreshPlayerEquipmentTemplate);
            }

            // The counter rises even on free refreshes, which moves the player toward and through
            // the paid tiers.
            _equipmentInventory.RefreshForgeTemplateCount++;


        }


        /// <summary>
        /// 检查是否可以进行装备锻造
        /// </summary>
        /// <returns>返回所有不满足条件的返回码，一旦返回码不是NoError，则代表不满足条件</returns>
        public GameErrorCode CheckCanForgePlayerEquipment()
        {
            // The fusion-point cost comes from the template named by the inventory's
            // ForgeTemplateId.
            var forgeTemplate = TemplateManager.FindTemplateFromCache<PlayerEquipmentTemplate>(_equipmentInventory.ForgeTemplateId);

            if (_equipmentInventory.FusionPoint < forgeTemplate.NormalForgeConsumeFusionPoint)
            {
                return GameErrorCode.NotEnoughFusionPoint;
            }

            return GameErrorCode.NoError;
        }


        /// <summary>
        /// 只消耗融合值
        /// </summary>
        public void ForgePlayerEquipment()
        {
            // This repeats the lookup from CheckCanForgePlayerEquipment, so the amount deducted
            // matches the amount checked while ForgeTemplateId is unchanged.
            var forgeTemplate = TemplateManager.FindTemplateFromCache<PlayerEquipmentTemplate>(_equipmentInventory.ForgeTemplateId);

            _equipmentInventory.FusionPoint -= forgeTemplate.NormalForgeConsumeFusionPoint;
        }

        public GameErrorCode CheckCanHonorForgePlayerEquipment(
            IArenaEntity arena,
            string templateId,
            PlayerEquipmentForgeTemplate forgeTemplate)
        {
            // A template id outside the forge template's HonorForgeTemplateIds list is reported as
            // LevelLimited. Fusion points are checked next, then honor.
            if (!forgeTemplate.HonorForgeTemplateIds.Contains(templateId))
            {
                return GameErrorCode.LevelLimited;
            }

            var honorForgeTemplate =
                TemplateManager.FindTemplateFromCache<PlayerEquipmentTemplate>(templateId);

            if (!(_equipmentInventory.FusionPoint >= honorForgeTemplate.HonorForgeConsumeFusionPoint))
            {
                return GameErrorCode.NotEnoughFusionPoint;
            }

            if (!(arena.Honor >= honorForgeTemplate.HonorForgeConsumeHonorPoint))
            {
                return GameErrorCode.NotEnoughHonor;
            }
            return GameErrorCode.NoError;
        }

        /// <summary>
        /// Both fusion points and arena honor are deducted by the amounts that
        /// CheckCanHonorForgePlayerEquipment compared against.
        /// </summary>
        public void HonorForgePlayerEquipment(IArenaEntity arena, string templateId)
        {
            var honorForgeTemplate =
                TemplateManager.FindTemplateFromCache<PlayerEquipmentTemplate>(templateId);

            _equipmentInventory.FusionPoint -= honorForgeTemplate.HonorForgeConsumeFusionPoint;

            arena.Honor -= honorForgeTemplate.HonorForgeConsumeHonorPoint;
        }
    }
}
