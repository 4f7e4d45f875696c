/*
 * Checks, prices and applies a batch swap of player equipment. Each info pairs an unequipped new
 * piece with the piece now worn in the same part, or with null for an empty part.
 * CheckCanChangeEquipment checks that the slots match and that the player can afford the swap.
 * CalculateChangeEquipmentCost counts the same costs but reports them as amounts and a list of
 * hammer items. ChangeEquipment performs the swap and runs none of these checks itself. While it
 * runs, each per-piece helper adds its stat delta into the shared _attributeChanges field, which
 * is applied to the player once at the end.
 */
using System;
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Dalnolio.Pokemon.ServerClientShared.Core
{
    public class FastChangePlayerEquipmentOperator<TPlayerEquipment> : OperatorBase
        where TPlayerEquipment : IPlayerEquipmentEntity
    {
        private PlayerOperator _playerOperator;
        private List<FastChangePlayerEquipmentInfo<TPlayerEquipment>> _playerEquipmentInfos;
        /// <summary>
        /// Created once in the constructor and only ever added to, so it sums the deltas of every
        /// info for the single apply at the end of ChangeEquipment.
        /// </summary>
        private PokemonAttributeChanges _attributeChanges;

        public FastChangePlayerEquipmentOperator(PlayerOperator playerOperator,
            List<FastChangePlayerEquipmentInfo<TPlayerEquipment>> playerEquipmentInfos)
        {
            _playerOperator = playerOperator;
            // The list is kept by reference, so later changes to it by the caller are seen here.
            _playerEquipmentInfos = playerEquipmentInfos;
            _attributeChanges = new PokemonAttributeChanges();
        }

        /// <summary>
        /// Returns the first slot error found, in info order, before any cost is checked. Otherwise
        /// it checks game money for drilling slot 0 and then real money for hammers the inventory
        /// lacks.
        /// </summary>
        public GameErrorCode CheckCanChangeEquipment(IItemInventoryEntity itemInventory)
        {
            int copperCount = 0;
            int silverCount = 0;
            int goldCount = 0;
            ulong gameMoneyCost = 0;

            foreach (var _info in _playerEquipmentInfos)
            {
                // A new piece that is already worn cannot be put on again.
                if (_info.NewPlayerEquipment.IsEquipped)
                {
                    return GameErrorCode.PlayerEquipmentIsEquipped;
                }

                var newEquipmentTemplate = TemplateManager.FindTemplateFromCache<PlayerEquipmentTemplate>
                    (_info.NewPlayerEquipment.TemplateId);

                // Guid.Empty from the player entity is read here as nothing worn in that part.
                var currentEquipmentId = _playerOperator.PlayerEntity.GetPlayerEquiment(newEquipmentTemplate.Part);
                // A null old piece means equipping into an empty part. This is allowed only when
                // the part really is empty, and such infos add no jewel cost.
                if (_info.OldPlayerEquipment == null)
                {
                    if (currentEquipmentId == Guid.Empty)
                    {
                        continue;
                    }

                    return GameErrorCode.PlayerEquipmentIdConflict;
                }

                // The old piece must be exactly the one the player wears in the new piece's part.
                if (currentEquipmentId != _info.OldPlayerEquipment.Id)
                {
                    return GameErrorCode.PlayerEquipmentTypeConflict;
                }
                // The old piece's worn flag must agree with the player's part slot.
                if (_info.OldPlayerEquipment.IsEquipped == false)
                {
                    return GameErrorCode.PlayerEquipmentIsNotEquipped;
                }


                var oldEquipmentTemplate =
                    TemplateManager.FindTemplateFromCache<PlayerEquipmentTemplate>(_info.OldPlayerEquipment.TemplateId);
                // Both pieces' templates must name the same part.
                if (newEquipmentTemplate.Part != oldEquipmentTemplate.Part)
                {
                    return GameErrorCode.PlayerEquipmentTypeConflict;
                }

                // Without jewel transfer no slot needs drilling, so this info adds no cost.
                if (!_info.IsSwapJewel)
                {
                    continue;
                }

                // A slot costs something only when the old piece has a jewel there and the new
                // piece's slot is not yet opened. Slot 0 costs game money, and slots 1 to 3 each
                // need one copper, silver or gold hammer. Example: old jewels in slots 0 and 2,
                // with only slot 0 open on the new piece, gives one silver hammer and no game
                // money.
                for (byte i = 0; i < (byte) EquipmentJewelType.MaxCount; i++)
                {
                    if (String.IsNullOrEmpty(_info.OldPlayerEquipment.JewelList[i].JewelItemId))
                    {
                        continue;
                    }
                    if (_info.NewPlayerEquipment.JewelList[i].IsOpened)
                    {
                        continue;
                    }
                    switch (i)
                    {
                        case 0:
                            gameMoneyCost += PlayerEquipmentOperator.GetDrillGameMoneyCost(newEquipmentTemplate, i);
                            break;
                        case 1:
                            copperCount++;
                            break;
                        case 2:
                            silverCount++;
                            break;
                        case 3:
                            goldCount++;
                            break;
                    }
                }
            }

            // Game money is checked first, so a shortfall there is reported even if real money
            // would also fall short.
            GameErrorCode result = _playerOperator.HaveEnoughGameMoney(gameMoneyCost);
            if (result != GameErrorCode.Success)
                return result;

            //检查真钻
            int realMoneyCost = 0;
            string itemId;
            // Hammers already held are used first, and only the shortfall is priced in real money.
            // Example: three copper hammers needed and one held gives 2 × CopperHammerPrice.
            if (copperCount > 0)
            {
                itemId = PlayerEquipmentOperator.GetDrillItemId((byte) EquipmentJewelType.Copper);
                result = itemInventory.HasEnoughItem(itemId, copperCount);
                if (result != GameErrorCode.Success)
                {
                    realMoneyCost +=
                        CoreSetting.CopperHammerPrice*(copperCount - itemInventory.GetItemCount(itemId));
                }
            }
            if (silverCount > 0)
            {
                itemId = PlayerEquipmentOperator.GetDrillItemId((byte) EquipmentJewelType.Silver);
                result = itemInventory.HasEnoughItem(itemId, silverCount);
                if (result != GameErrorCode.Success)
                {
                    realMoneyCost +=
                        CoreSetting.SilverHammerPrice*(silverCount - itemInventory.GetItemCount(itemId));
                }
            }
            if (goldCount > 0)
            {
                itemId = PlayerEquipmentOperator.GetDrillItemId((byte) EquipmentJewelType.Gold);
                result = itemInventory.HasEnoughItem(itemId, goldCount);
                if (result != GameErrorCode.Success)
                {
                    realMoneyCost += CoreSetting.GoldenHammerPrice*(goldCount - itemInventory.GetItemCount(itemId));
                }
            }
            // The final result is the real-money check, which also runs when the real-money cost
            // is zero.
            result = _playerOperator.HaveEnoughRealMoney((uint) realMoneyCost);
            return result;
        }

        /// <summary>
        /// 计算换装花费
        /// </summary>
        /// <param name="itemInventory"></param>
        /// <param name="gameMoneyCost"></param>
        /// <param name="realMoneyCost"></param>
        /// <param name="itemCost"></param>
        public void CalculateChangeEquipmentCost(IItemInventoryEntity itemInventory, out ulong gameMoneyCost, out uint realMoneyCost,
            out List<TemplateWithCount> itemCost)
        {
            int copperCount = 0;
            int silverCount = 0;
            int goldCount = 0;
            realMoneyCost = 0;
            gameMoneyCost = 0;
            itemCost = new List<TemplateWithCount>();

            // Counts slots the same way CheckCanChangeEquipment does, but without its validation.
            // Infos with no old piece or no jewel transfer add nothing.
            foreach (var _info in _playerEquipmentInfos)
            {
                if (_info.OldPlayerEquipment == null)
                {
                    continue;
                }
                if (!_info.IsSwapJewel)
                {
                    continue;
                }
                var newEquipmentTemplate =
                    TemplateManager.FindTemplateFromCache<PlayerEquipmentTemplate>(_info.NewPlayerEquipment.TemplateId);

                for (byte i = 0; i < (byte) EquipmentJewelType.MaxCount; i++)
                {
                    if (String.IsNullOrEmpty(_info.OldPlayerEquipment.JewelList[i].JewelItemId))
                    {
                        continue;
                    }
                    if (_info.NewPlayerEquipment.JewelList[i].IsOpened)
                    {
                        continue;
                    }
                    switch (i)
                    {
                        case 0:
                            gameMoneyCost += PlayerEquipmentOperator.GetDrillGameMoneyCost(newEquipmentTemplate, i);
                            break;
                        case 1:
                            copperCount++;
                            break;
                        case 2:
                            silverCount++;
                            break;
                        case 3:
                            goldCount++;
                            break;
                    }
                }
            }

            GameErrorCode result = GameErrorCode.Success;
            string itemId;
            if (copperCount > 0)
            {
                itemId = PlayerEquipmentOperator.GetDrillItemId((byte) EquipmentJewelType.Copper);
                result = itemInventory.HasEnoughItem(itemId, copperCount);
                // The full hammer count is listed as item cost even when the inventory holds
                // fewer. The missing part is also priced in real money just below.
                itemCost.Add(new TemplateWithCount {TemplateId = itemId, Count = copperCount});
                if (result != GameErrorCode.Success)
                {
                    int hasItem = itemInventory.GetItemCount(itemId);
                    // Example: silver count 2 with one held adds SilverHammerPrice × 1, cast to
                    // uint.
                    realMoneyCost += (uint) (CoreSetting.CopperHammerPrice*(copperCount - hasItem));
                }
            }

            if (silverCount > 0)
            {
                itemId = PlayerEquipmentOperator.GetDrillItemId((byte) EquipmentJewelType.Silver);
                result = itemInventory.HasEnoughItem(itemId, silverCount);
                itemCost.Add(new TemplateWithCount {TemplateId = itemId, Count = silverCount});
                if (result != GameErrorCode.Success)
                {
                    int hasItem = itemInventory.GetItemCount(itemId);
                    realMoneyCost += (uint) (CoreSetting.SilverHammerPrice*(silverCount - hasItem));
                }
            }

            if (goldCount > 0)
            {
                itemId = PlayerEquipmentOperator.GetDrillItemId((byte) EquipmentJewelType.Gold);
                result = itemInventory.HasEnoughItem(itemId, goldCount);
                itemCost.Add(new TemplateWithCount {TemplateId = itemId, Count = goldCount});
                if (result != GameErrorCode.Success)
                {
                    int hasItem = itemInventory.GetItemCount(itemId);
                    realMoneyCost += (uint) (CoreSetting.GoldenHammerPrice*(goldCount - hasItem));
                }
            }
        }

        /// <summary>
        /// Processes infos in order. For each one, the equipment moves first, then relic effects,
        /// and then either the jewels move to the new piece or, without transfer, only the jewel
        /// stat deltas are recorded.
        /// </summary>
        public void ChangeEquipment(
            IPlayerEquipmentInventoryEntity<TPlayerEquipment> equipmentInventory,
            IItemInventoryEntity itemInventory,
            out int deltaFightPoint)
        {
            foreach (var _info in _playerEquipmentInfos)
            {
                SwapPlayerEquipment(equipmentInventory, _info.NewPlayerEquipment, _info.OldPlayerEquipment);
                // Relic effects are swapped for every info, whatever the jewel choice.
                SwapPlayerRelics(_info.NewPlayerEquipment, _info.OldPlayerEquipment);
                if (_info.IsSwapJewel)
                {
                    SwapJewel(itemInventory, _info.NewPlayerEquipment, _info.OldPlayerEquipment);
                }
                else
                {
                    SwapJewelAttributes(_info.NewPlayerEquipment, _info.OldPlayerEquipment);
                }
            }
            // Applied once after all infos, so deltaFightPoint covers the whole batch.
            _playerOperator.ChangePlayerAttribute(_attributeChanges, out deltaFightPoint);
        }

        private void SwapPlayerEquipment(IPlayerEquipmentInventoryEntity<TPlayerEquipment> equipmentInventory,
            TPlayerEquipment _newEquipment, TPlayerEquipment _oldEquipment)
        {
            // The new piece leaves the equipment bag before it is worn, while the old one, if any,
            // goes back into the bag flagged as unequipped.
            equipmentInventory.DeleteEquipment(_newEquipment.Id, LogEventTypes.PlayerEquipmentChangeReason.FastReplace);

            var newEquipmentTemplate = TemplateManager.FindTemplateFromCache<PlayerEquipmentTemplate>
                (_newEquipment.TemplateId);
            var equipmentPart = newEquipmentTemplate.Part;

            _playerOperator.PlayerEntity.AddOrUpdatePlayerEquipments(equipmentPart, _newEquipment);
            _newEquipment.IsEquipped = true;

            var oldAttribute = new PokemonAttribute();
            if (_oldEquipment != null)
            {
                equipmentInventory.AddEquipment(_oldEquipment.Id, _oldEquipment,
                    LogEventTypes.PlayerEquipmentChangeReason.FastReplace);
                _oldEquipment.IsEquipped = false;
                oldAttribute = PlayerEquipmentUtility.GetPlayerEquipmentAttribute(_oldEquipment);
            }

            var newAttribute = PlayerEquipmentUtility.GetPlayerEquipmentAttribute(_newEquipment);

            // With no old piece, oldAttribute stays a fresh PokemonAttribute, and the new piece's
            // full attribute is added.
            _attributeChanges += new PokemonAttributeChanges(newAttribute - oldAttribute);
        }

        /// <summary>
        /// Adds each relic value of the new piece to the player's relic totals by relic template
        /// type, then subtracts the old piece's values. All values are narrowed to short.
        /// </summary>
        private void SwapPlayerRelics(TPlayerEquipment _newEquipment, TPlayerEquipment _oldEquipment)
        {
            var attributes = _newEquipment.RelicAttributes.Values;
            foreach (RelicAttribute _attr in attributes)
            {
                var relicAttr = _attr;
                var relicTemplate = TemplateManager.FindTemplateFromCache<RelicAttributeTemplate>
                    (relicAttr.TemplateId);
                _playerOperator.PlayerEntity.ChangeRelics(relicTemplate.Type,
                    (short) relicAttr.AttributeValue);
            }

            //减去旧的路西恩之证效果
            if (_oldEquipment == null)
            {
                return;
            }

            attributes = _oldEquipment.RelicAttributes.Values;
            foreach (RelicAttribute _attr in attributes)
            {
                var relicAttr = _attr;
                var relicTemplate = TemplateManager.FindTemplateFromCache<RelicAttributeTemplate>
                    (relicAttr.TemplateId);
                _playerOperator.PlayerEntity.ChangeRelics(relicTemplate.Type,
                    (short) (-((short) relicAttr.AttributeValue)));
            }
        }

        /// <summary>
        /// Works slot by slot. Any jewel already on the new piece goes back to the item inventory.
        /// If the old piece has a jewel in that slot, an unopened slot on the new piece is drilled
        /// first: one hammer comes from the inventory, or its real-money price is charged if none
        /// is held, plus any game-money cost. Then the old jewel moves across.
        /// </summary>
        private void SwapJewel(IItemInventoryEntity itemInventory, TPlayerEquipment _newEquipment,
            TPlayerEquipment _oldEquipment)
        {
            for (byte i = 0; i < (byte) EquipmentJewelType.MaxCount; i++)
            {
                //装备上的宝石
                if (!String.IsNullOrEmpty(_newEquipment.JewelList[i].JewelItemId))
                {
                    itemInventory.AddItem(_newEquipment.JewelList[i].JewelItemId, 1,
                        LogEventTypes.ItemChangeReason.FastReplaceEquipment);
                    _newEquipment.JewelList[i].JewelItemId = string.Empty;
                }

                // With no old piece, the new piece only has its jewels removed.
                if (_oldEquipment == null)
                {
                    continue;
                }
                if (String.IsNullOrEmpty(_oldEquipment.JewelList[i].JewelItemId))
                {
                    continue;
                }
                if (!_newEquipment.JewelList[i].IsOpened)
                {
                    //使用铁锤没开孔，扣铁锤
                    string hammerId = PlayerEquipmentOperator.GetDrillItemId(i);
                    // Only slots with a hammer item id are charged a hammer or its price.
                    if (!String.IsNullOrEmpty(hammerId))
                    {

                        //检查itemInventory
                        if (itemInventory.HasEnoughItem(hammerId, 1) == GameErrorCode.Success)
                        {
                            itemInventory.ConsumeItem(hammerId, 1,
                                LogEventTypes.ItemChangeReason.DrillConsume);
                        }
                        else
                        {
                            //没有铁锤，扣钱
                            byte price = PlayerEquipmentOperator.GetDrillItemPrice(i);

                            _playerOperator.UseRealMoney(price, price,
                                LogEventTypes.RealMoneyChangeReasons.FastReplaceDrillMoneyCost, "", "");
                        }
                    }
                    PlayerEquipmentTemplate newEquipmentTemplate =
                        TemplateManager.FindTemplateFromCache<PlayerEquipmentTemplate>(_newEquipment.TemplateId);
                    ulong deltaGameMoney = PlayerEquipmentOperator.GetDrillGameMoneyCost(newEquipmentTemplate, i);
                    // A zero game-money cost skips the charge.
                    if (deltaGameMoney != 0)
                    {
                        _playerOperator.UseGameMoney(deltaGameMoney, deltaGameMoney,
                            LogEventTypes.GameMoneyChangeReasons.FastReplaceDrillMoneyCost, "");
                    }
                    _newEquipment.JewelList[i].IsOpened = true;
                }

                //替换stone
                _newEquipment.JewelList[i].JewelItemId = _oldEquipment.JewelList[i].JewelItemId;
                _oldEquipment.JewelList[i].JewelItemId = string.Empty;
            }
        }

        /// <summary>
        /// Used when jewels stay on their own pieces. For each slot, it adds the new piece's jewel
        /// attributes and subtracts the old piece's into _attributeChanges, finding the jewel
        /// through the item template's JewelId.
        /// </summary>
        private void SwapJewelAttributes(TPlayerEquipment _newEquipment, TPlayerEquipment _oldEquipment)
        {
            for (byte index = 0; index < (byte) EquipmentJewelType.MaxCount; index++)
            {
                if (!String.IsNullOrEmpty(_newEquipment.JewelList[index].JewelItemId))
                {
                    var jewelItemTemplate =
                        TemplateManager.FindTemplateFromCache<PokemonItemTemplate>(
                            _newEquipment.JewelList[index].JewelItemId);
                    var jewelTemplate = TemplateManager.FindTemplateFromCache<JewelTemplate>(jewelItemTemplate.JewelId);
                    foreach (var _attr in jewelTemplate.AttributeDictionary)
                    {
                        var jewelAttribute = _attr;
                        PlayerEquipmentOperator.ModifyAttributeChanges(_attributeChanges,
                            jewelAttribute.Key, (int) jewelAttribute.Value);
                    }
                }

                if (_oldEquipment == null)
                {
                    continue;
                }
                if (String.IsNullOrEmpty(_oldEquipment.JewelList[index].JewelItemId))
                {
                    continue;
                }
                {
                    var jewelItemTemplate =
                        TemplateManager.FindTemplateFromCache<PokemonItemTemplate>(
                            _oldEquipment.JewelList[index].JewelItemId);
                    var jewelTemplate = TemplateManager.FindTemplateFromCache<JewelTemplate>(jewelItemTemplate.JewelId);
                    foreach (var _attr in jewelTemplate.AttributeDictionary)
                    {
                        var jewelAttribute = _attr;
                        PlayerEquipmentOperator.ModifyAttributeChanges(_attributeChanges,
                            jewelAttribute.Key, -((int) jewelAttribute.Value));
                    }
                }
            }
        }
    }
}
