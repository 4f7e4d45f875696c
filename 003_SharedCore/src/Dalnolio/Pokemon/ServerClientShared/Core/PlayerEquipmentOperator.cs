/*
 * Runs player equipment operations over one equipment entity and the template cached for it at
 * construction: enhancement, refreshing random attributes, relic level-up and inheritance,
 * drilling sockets, and inlaying, removing and upgrading jewels. Most operations come as a Check
 * method that returns a GameErrorCode and a matching method that applies the change. The apply
 * methods don't repeat the checks, so the check must run first, and any cost or count it outputs
 * must be passed along. Charges go through PlayerOperator and the item inventory. When the
 * equipment is equipped, attribute and relic changes are also pushed to the player.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Dalnolio.Pokemon.ServerClientShared.Core
{
    /// <summary>
    /// Apart from the entity, the only state an instance holds is the template reference and the
    /// lazily computed inherit cost.
    /// </summary>
    public class PlayerEquipmentOperator: OperatorBase
    {
        private IPlayerEquipmentEntity _entity;
        private PlayerEquipmentTemplate _template;

        /// <summary>
        /// The template is looked up once by the entity's TemplateId. Every instance method then
        /// reads level, rarity, part, max level and increments from this cached template.
        /// </summary>
        public PlayerEquipmentOperator(IPlayerEquipmentEntity entity)
        {
            _entity = entity;
            _template = TemplateManager.FindTemplateFromCache<PlayerEquipmentTemplate>(_entity.TemplateId);
        }
        /// <summary>
        /// Destroys an equipment while refunding what went into it: the enhancement material spent
        /// on every level reached, and one item per inlaid jewel. It then deletes the equipment
        /// from the inventory with the given reason. LevelUpRelic calls it for each equipment it
        /// consumes.
        /// </summary>
        public static void ConsumeEquipment<TEquipment>(IPlayerEquipmentEntity equipment, IItemInventoryEntity itemInventory, IPlayerEquipmentInventoryEntity<TEquipment> equipmentInventory, LogEventTypes.PlayerEquipmentChangeReason reason = default(LogEventTypes.PlayerEquipmentChangeReason))
            where TEquipment : IPlayerEquipmentEntity
        {
            var template = TemplateManager.FindTemplateFromCache<PlayerEquipmentTemplate>(equipment.TemplateId);
            //玩家装备升级返回材料
            if (equipment.EnhanceLevel > 0)
            {
                 // LevelUpInfos[i] is the cost of going from level i to i+1, so a level-3
                 // equipment refunds entries 0, 1 and 2. For example, 5 + 8 + 12 gives 25 items.
                 var itemCount = 0;
                for (byte i = 0; i < equipment.EnhanceLevel; i++)
                {
                    itemCount += template.LevelUpInfos[i].ConsumeMaterial;
                }
                itemInventory.AddItem(CoreSetting.LevelUpEquipmentConsumeMaterialTemplateId, itemCount, LogEventTypes.ItemChangeReason.LevelUpChange);
            }
            //玩家装备镶嵌的宝石
            if (equipment.JewelList.Count > 0)
            {
                foreach (var keyValuePair in equipment.JewelList)
                {
                    // A slot without a jewel has a null or empty item id and is skipped.
                    if (string.IsNullOrEmpty(keyValuePair.Value.JewelItemId) == false)
                    {
                        itemInventory.AddItem(keyValuePair.Value.JewelItemId, 1, LogEventTypes.ItemChangeReason.LevelUpChange);
                    }
                }
            }
            equipmentInventory.DeleteEquipment(equipment.Id, reason);
        }
       
        #region 装备强化
        /// <summary>
        /// Adds a signed delta to the field matching the attribute type, so several changes can be
        /// collected into one object and applied in a single ChangePlayerAttribute call. A negative
        /// delta removes a bonus. Types not in the switch leave attributeChanges unchanged.
        /// </summary>
        public static void  ModifyAttributeChanges(PokemonAttributeChanges attributeChanges, FightAttributeTypes type, int delta)
        {
           switch(type)
            {
                case FightAttributeTypes.Hp:
                    attributeChanges.Hp += delta;
                    break;
                case FightAttributeTypes.Attack:
                    attributeChanges.Attack += delta;
                    break;
                case FightAttributeTypes.Defense:
                    attributeChanges.Defense += delta;
                    break;
                case FightAttributeTypes.SpecialAttack:
                    attributeChanges.SpAtk += delta;
                    break;
                case FightAttributeTypes.SpecialDefense:
                    attributeChanges.SpDef += delta;
                    break;
                case FightAttributeTypes.Speed:
                    attributeChanges.Speed += delta;
                    break;
                case FightAttributeTypes.Critical:
                    attributeChanges.Critical += delta;
                    break;
                case FightAttributeTypes.AvoidCritical:
                    attributeChanges.AvoidCritical += delta;
                    break;
            }
        }

        /// <summary>
        /// Tests in this order, returning the first failure: max level, level info, game money,
        /// enhancement material. LevelUpInfos is indexed by the current EnhanceLevel, so the
        /// MaxLevel guard must come before that lookup.
        /// </summary>
        public GameErrorCode CheckCanLevelUpPlayerEquipment(PlayerOperator playerOperator, IItemInventoryEntity itemInventory)
        {
            if (_entity.EnhanceLevel >= _template.MaxLevel)
            {
                return GameErrorCode.ItemEquipmentExceedMaxLevel;
            }
            var levelUpInfo = _template.LevelUpInfos[_entity.EnhanceLevel];
            if (levelUpInfo == null)
            {
                return GameErrorCode.ItemEquipmentLevelInfoNotFound;
            }
            //判断游戏币是否足够
            var error = playerOperator.HaveEnoughGameMoney(levelUpInfo.ConsumeGameMoney);
            if (error != GameErrorCode.Success)
            {
                return error;
            }
            //判断提升材料是否足够
            error = itemInventory.HasEnoughItem(CoreSetting.LevelUpEquipmentConsumeMaterialTemplateId,
                                               levelUpInfo.ConsumeMaterial);
            if (error != GameErrorCode.Success)
            {
                return error;
            }

            return GameErrorCode.Success;
        }
        //升级玩家装备
        public void LevelUpPlayerEquipment(PlayerOperator playerOperator, IItemInventoryEntity itemInventory, out int deltaFightPoint)
        {
            // Assumes CheckCanLevelUpPlayerEquipment succeeded. deltaFightPoint first holds the
            // change in the equipment's own EnhanceFightPoint; when the equipment is equipped, it
            // is replaced by the value ChangePlayerAttribute outputs.
            deltaFightPoint = 0;
            var attributeChanges = new PokemonAttributeChanges();
            foreach (var fixedAttribute in _entity.FixedAttributes.Values)
            {
                // Each level adds the same step, ceil(base × LevelUpIncreasement), to the enhance
                // value. With base 50 and increment 0.15 that is ceil(7.5) = 8, so an enhance
                // value of 16 becomes 24 and +8 goes into attributeChanges. The sum is cast to
                // ushort.
                var newValue =
                    (ushort)(fixedAttribute.EnhanceAttributeValue + (Math.Ceiling(fixedAttribute.BaseAttributeValue * _template.LevelUpIncreasement)));
                ModifyAttributeChanges(attributeChanges, fixedAttribute.Type, newValue - fixedAttribute.EnhanceAttributeValue);
                _entity.UpdateFixedAttribute(fixedAttribute.Type, fixedAttribute.BaseAttributeValue, newValue);
            }
            // Read before EnhanceLevel is raised, so the cost charged is that of the level being
            // left. This is the same entry the check tested.
            var levelUpInfo = _template.LevelUpInfos[_entity.EnhanceLevel];
            //扣除相应的升级材料和游戏币
            playerOperator.UseGameMoney(levelUpInfo.ConsumeGameMoney, levelUpInfo.ConsumeGameMoney, LogEventTypes.GameMoneyChangeReasons.EquipmentLevelUp, "");
            itemInventory.ConsumeItem(CoreSetting.LevelUpEquipmentConsumeMaterialTemplateId, levelUpInfo.ConsumeMaterial, LogEventTypes.ItemChangeReason.LevelUp);
            //相应的等级提升
            _entity.EnhanceLevel += 1;
            //计算出新的战斗力
            var oldEnhanceFightPoint = _entity.EnhanceFightPoint;
            // Recomputed from the entity only after its fixed attributes and level have been
            // updated.
            _entity.EnhanceFightPoint = PlayerEquipmentUtility.CalculateEnhanceFightPoint(_entity);
            deltaFightPoint = (int)(_entity.EnhanceFightPoint - oldEnhanceFightPoint);
            if (_entity.IsEquipped)
            {
                // Only the fixed-attribute deltas collected above reach the player; an unequipped
                // item changes nothing on the player.
                playerOperator.ChangePlayerAttribute(attributeChanges, out deltaFightPoint);
            }
        }

        //计算固定属性
        public Dictionary<FightAttributeTypes, uint> FixedAttributes()
        {
            // For each fixed attribute type, returns the one-level step ceil(base ×
            // LevelUpIncreasement) that LevelUpPlayerEquipment adds, not the attribute's current
            // total.
            var attributes = new Dictionary<FightAttributeTypes, uint>();
            foreach (var fixedAttribute in _entity.FixedAttributes.Values)
            {
                var newValue = (ushort)(Math.Ceiling(fixedAttribute.BaseAttributeValue * _template.LevelUpIncreasement));
                attributes.Add(fixedAttribute.Type, newValue);
            }
            return attributes;
        }

        #endregion

        #region 刷新装备属性
        //检查是否刷新装备属性
        public GameErrorCode CheckCanRefreshPlayerEquipment(PlayerOperator playerOperator, byte lockedAttributeTag, out int lockedCount)
        {
            // lockedAttributeTag is a bit mask: an attribute counts as locked when every bit of
            // its type value is set in the mask. For example, type 4 with mask 6 (4 & 6 = 4) is
            // locked, while type 1 is not. The count is output so that RefreshPlayerEquipment
            // charges the same amounts.
            lockedCount = 0;
            foreach (var randomAttribute in _entity.RandomAttributes.Values)
            {
                if (((int)randomAttribute.Type & lockedAttributeTag) == (int)randomAttribute.Type)
                {
                    lockedCount += 1;
                }
            }
            // Refuses when every random attribute is locked. An equipment with no random
            // attributes also gets this code, since 0 >= 0.
            if (lockedCount >= _entity.RandomAttributes.Count)
            {
                return GameErrorCode.EquipmentAttributeIsLocked;
            }
            //计算游戏币是否足够
            var error = playerOperator.HaveEnoughGameMoney(RefreshPlayerEquipmentGameMoneyCost(lockedCount));
            if (error != GameErrorCode.Success)
            {
                return error;
            }
            //钻石是否足够
            error = playerOperator.HaveEnoughRealMoney(RefreshPlayerEquipmentRealMoneyCost(lockedCount));
            if (error != GameErrorCode.Success)
            {
                return error;
            }
            return GameErrorCode.Success;
        }
        //计算刷新装备属性的游戏币消耗
        public uint RefreshPlayerEquipmentGameMoneyCost(int lockedAttributeCount)
        {
            // Cost scales with level and the square of rarity, with a higher factor once anything
            // is locked. At level 10 and rarity 3, it is 5×10×9 = 450 with no locks and 8×10×9 =
            // 720 with one or more.
            if (lockedAttributeCount == 0)
            {
                return 5 * _template.Level * (uint)_template.Rarity * (uint)_template.Rarity;
            }
            return 8 * _template.Level * (uint)_template.Rarity * (uint)_template.Rarity;
        }
        //计算刷新装备属性的钻石消耗
        public uint RefreshPlayerEquipmentRealMoneyCost(int lockedAttributeCount)
        {
            // Diamonds grow with the square of the lock count: level 10 with 2 locks costs 10×2×2
            // = 40, and no locks cost nothing.
            return (uint) (_template.Level*lockedAttributeCount*lockedAttributeCount);
        }
        //刷新装备属性
        public void RefreshPlayerEquipment(PlayerOperator playerOperator, int lockedCount)
        {
            // lockedCount must be the count CheckCanRefreshPlayerEquipment produced, so the
            // charges match what was checked. This method only charges both currencies and changes
            // nothing on the entity.
            var gameMoney = RefreshPlayerEquipmentGameMoneyCost(lockedCount);
            playerOperator.UseGameMoney(gameMoney, gameMoney, LogEventTypes.GameMoneyChangeReasons.RefreshEquipmentChange);
            var realMoney = RefreshPlayerEquipmentRealMoneyCost(lockedCount);
            playerOperator.UseRealMoney(realMoney, realMoney, LogEventTypes.RealMoneyChangeReasons.RefreshEquipmentChange);
        }
        #endregion

        #region 装备遗迹
        //检查升级玩家装备遗迹
        public GameErrorCode CheckCanLevelUpRelic<TEquipment>(PlayerOperator playerOperator, List<TEquipment> consumeEquipments, out uint consumeGameMoney)
            where TEquipment : IPlayerEquipmentEntity
        {
            // Totals the game money needed to raise every relic attribute of every consumed
            // equipment one level, using each attribute's current-level LevelInfos entry, and
            // outputs it for LevelUpRelic. It returns an error at once for a relic at max level,
            // the equipment itself, an equipped item, or an item with no relics; consumeGameMoney
            // then holds only a partial sum.
            consumeGameMoney = 0;
            foreach (var consumeEquipment in consumeEquipments)
            {
                foreach (var relicAttribute in consumeEquipment.RelicAttributes.Values)
                {
                    var template = TemplateManager.FindTemplateFromCache<RelicAttributeTemplate>(relicAttribute.TemplateId);
                    // Tested before the LevelInfos lookup, so that table is never read at max
                    // level.
                    if (relicAttribute.Level == template.MaxLevel)
                    {
                        return GameErrorCode.EquipmentRelicAttributeIsMaxLevel;
                    }
                    consumeGameMoney += template.LevelInfos[relicAttribute.Level].RelicLevelUpConsumeGameMoney;
                }
                //用来消耗的装备是自己
                if (consumeEquipment.Id == _entity.Id)
                {
                    return GameErrorCode.EquipmentCannotLevelUpByOneself;
                }
                //用来消耗的装备已经装备
                if (consumeEquipment.IsEquipped)
                {
                    return GameErrorCode.EquipmentIsEquipped;
                }
                // Equipment without relic attributes can't be consumed here, and it gets the same
                // code as the self case.
                if (consumeEquipment.RelicAttributes.Count == 0)
                {
                    return GameErrorCode.EquipmentCannotLevelUpByOneself;
                }
            }
            var error = playerOperator.HaveEnoughGameMoney(consumeGameMoney);
            if (error != GameErrorCode.Success)
            {
                return error;
            }
            return GameErrorCode.Success;
        }

        //计算遗迹升到下一级所需的经验
        public uint GetNeedRelicExpToNextLevel()
        {
            // All relic attributes level together, so the need is their sum: attributes needing 30
            // and 20 give 50. A result of 0 means no further level, either because some attribute
            // is at MaxLevel or because there are no relic attributes. LevelUpRelic stops on 0.
            var needExpValue = (uint)0;

            foreach (var relicAttribute in _entity.RelicAttributes.Values)
            {
                var template = TemplateManager.FindTemplateFromCache<RelicAttributeTemplate>(relicAttribute.TemplateId);
                if (relicAttribute.Level == template.MaxLevel)
                {
                    return 0;
                }
                needExpValue += template.LevelInfos[relicAttribute.Level].LevelUpConsumeExp;
            }
            return needExpValue;
        }


        public uint GetNeedRelicGameMoney<TEquipment>(List<TEquipment> consumeEquipments)where TEquipment : IPlayerEquipmentEntity
        {
            // Gives the same total as CheckCanLevelUpRelic without its other checks, but returns 0
            // instead of an error as soon as any relic attribute is at max level.
            var needGameMoneyValue = (uint)0;
            foreach (var consumeEquipment in consumeEquipments)
            {
                foreach (var relicAttribute in consumeEquipment.RelicAttributes.Values)
                {
                    var template = TemplateManager.FindTemplateFromCache<RelicAttributeTemplate>(relicAttribute.TemplateId);
                    if (relicAttribute.Level == template.MaxLevel)
                    {
                        return 0;
                    }
                    needGameMoneyValue += template.LevelInfos[relicAttribute.Level].RelicLevelUpConsumeGameMoney;
                }
            }
            return needGameMoneyValue;
        }

        //升级玩家装备遗迹
        public void LevelUpRelic<TEquipment>(PlayerOperator playerOperator, IEnumerable<TEquipment> consumeEquipments, IPlayerEquipmentInventoryEntity<TEquipment> equipmentInventory, IItemInventoryEntity itemInventory,uint consumeGameMoney)
            where TEquipment : IPlayerEquipmentEntity
        {
            // Assumes CheckCanLevelUpRelic succeeded and that consumeGameMoney is its output. Each
            // consumed equipment gives one exp per relic attribute plus the exp it had absorbed,
            // then is destroyed through ConsumeEquipment, which refunds its materials and jewels.
            var needExpValue = (uint)0;
            foreach (var consumeEquipment in consumeEquipments)
            {
                needExpValue += (uint)consumeEquipment.RelicAttributes.Count; //每一个遗迹提供一个经验值
                needExpValue += consumeEquipment.ProvideRelicExp; //及其提供的遗迹值
                ConsumeEquipment(consumeEquipment, itemInventory, equipmentInventory,LogEventTypes.PlayerEquipmentChangeReason.LevelUpRelicConsume);
            }
            _entity.RelicExp += needExpValue;
            // The gained exp is also added to ProvideRelicExp, so consuming this equipment later
            // passes its accumulated exp on.
            _entity.ProvideRelicExp += needExpValue;
            var needExp = GetNeedRelicExpToNextLevel();
            // Levels up as many times as the exp allows and keeps the remainder: RelicExp 70 with
            // needs of 50 then 60 gives one level and leaves 20. The needExp != 0 test ends the
            // loop at max level or without relics, where 0 <= RelicExp would otherwise always
            // hold.
            while (needExp <= _entity.RelicExp && needExp != 0)
            {
                //遗迹属性升级
                foreach (var relicAttribute in _entity.RelicAttributes.Values)
                {
                    var template = TemplateManager.FindTemplateFromCache<RelicAttributeTemplate>(relicAttribute.TemplateId);
                    // Each relic attribute rises one level and gains the template's
                    // LevelUpIncrement. When the equipment is equipped, the same increment is
                    // added to the player's state for that relic type.
                    _entity.UpdateRelicAttribute(relicAttribute.TemplateId,
                                                 (byte) (relicAttribute.Level + 1),
                                                 (ushort) (relicAttribute.AttributeValue + +template.LevelUpIncrement));
                    if (_entity.IsEquipped)
                    {
                        playerOperator.ChangeEquipmentRelicsState(template.Type, (short)template.LevelUpIncrement);
                    }
                }
                _entity.RelicExp -= needExp;
                needExp = GetNeedRelicExpToNextLevel();
            }
            // Charged once, after all consuming and leveling, with the amount the caller passed
            // rather than a recomputed one.
            playerOperator.UseGameMoney(consumeGameMoney, consumeGameMoney, LogEventTypes.GameMoneyChangeReasons.RelicLevelUp);
        }
        //检查继承玩家装备遗迹
        public GameErrorCode CheckCanInheritRelic(PlayerOperator playerOperator, IPlayerEquipmentEntity toEquipment)
        {
            // The source must have at least one relic attribute, the target must have none, and
            // both templates must share the same Part. The game money checked is InheritRelicCost.
            if (_entity.RelicAttributes.Count == 0)
            {
                return GameErrorCode.EquipmentIsNotExistRelicAttribute;
            }
            if (toEquipment.RelicAttributes.Count > 0)
            {
                return GameErrorCode.EquipmentToInheritExistRelicAttribute;
            }
            var template = TemplateManager.FindTemplateFromCache<PlayerEquipmentTemplate>(toEquipment.TemplateId);
            if (_template.Part != template.Part)
            {
                return GameErrorCode.EquipmentInheritRelicMustAtSamePos;
            }

            return playerOperator.HaveEnoughGameMoney(InheritRelicCost);
        }

        /// <summary>
        /// Cache for InheritRelicCost, where 0 means not yet computed. A real total of 0 is
        /// therefore recomputed on each read.
        /// </summary>
        private uint _inheritRelicCost = 0;
        public uint InheritRelicCost
        {
            get
            {
                // On first use, sums RelicInheritConsumeGameMoney for each relic attribute at its
                // current level. The value is then kept for the lifetime of this operator, so it
                // reflects the relic levels seen at that first read.
                if (_inheritRelicCost == 0)
                {
                    foreach (var relicAttribute in _entity.RelicAttributes.Values)
                    {
                        var template = TemplateManager.FindTemplateFromCache<RelicAttributeTemplate>(relicAttribute.TemplateId);
                        _inheritRelicCost += template.LevelInfos[relicAttribute.Level].RelicInheritConsumeGameMoney;
                    }
                }
                return _inheritRelicCost;
            }
        }
        //遗迹继承
        public void InheritRelic(PlayerOperator playerOperator, IPlayerEquipmentEntity toEquipment)
        {
            // Charged before the relics are moved and cleared, while InheritRelicCost can still be
            // computed from the source's relic attributes.
            playerOperator.UseGameMoney(InheritRelicCost, InheritRelicCost, LogEventTypes.GameMoneyChangeReasons.RelicInherit);
            var relicAttributes = _entity.RelicAttributes.Values;
            foreach (var relicAttribute in relicAttributes)
            {
                // Level and value carry over unchanged. The player's relic state loses the value
                // if the source is equipped and gains it if the target is, so with both equipped
                // the net change is zero.
                toEquipment.AddRelicAttribute(relicAttribute.TemplateId, relicAttribute.Level, relicAttribute.AttributeValue);
                //计算遗迹属性对训练师状态的影响
                var template = TemplateManager.FindTemplateFromCache<RelicAttributeTemplate>(relicAttribute.TemplateId);
                if (_entity.IsEquipped)
                    playerOperator.ChangeEquipmentRelicsState(template.Type, (short) -relicAttribute.AttributeValue);
                if (toEquipment.IsEquipped)
                    playerOperator.ChangeEquipmentRelicsState(template.Type, (short) relicAttribute.AttributeValue);
            }
            // Cleared only after the loop, because relicAttributes enumerates this same
            // collection.
            _entity.ClearRelicAttributes();
        }
        #endregion

        #region 装备宝石
        //钻孔
        public GameErrorCode CheckCanDrillPlayerEquipment(PlayerOperator playerOperator, byte position, IItemInventoryEntity itemInventory, out uint realMoneyCost)
        {
            // realMoneyCost stays 0 unless the drilling item is missing. It is then set to that
            // item's price, and the diamond balance is checked instead.
            realMoneyCost = 0;
            if (_entity.JewelList[position].IsOpened)
            {
                return GameErrorCode.EquipmentJewelPositionAlreadyOpend;
            }
            //判断游戏币
            var gameMoneyPrice = GetDrillGameMoneyCost(position);
            var error = playerOperator.HaveEnoughGameMoney(gameMoneyPrice);
            if (error != GameErrorCode.Success)
            {
                return error;
            }
            //判断钻头
            var drillItemId = GetDrillItemId(position);
            if (drillItemId != string.Empty)
            {
                error = itemInventory.HasEnoughItem(drillItemId, 1);
                if (error != GameErrorCode.Success)
                {
                    realMoneyCost = GetDrillItemPrice(position);
                    return playerOperator.HaveEnoughRealMoney(realMoneyCost);
                }
            }
            return GameErrorCode.Success;
        }

        public ulong GetDrillGameMoneyCost(byte position)
        {
            return GetDrillGameMoneyCost(_template, position);
        }
        public static ulong GetDrillGameMoneyCost(PlayerEquipmentTemplate template, byte position)
        {
            if (position == 0)
            {
                // For example, level 10 and rarity 3 cost 20×10×3×3 = 1800.
                return 20*template.Level*template.Rarity*template.Rarity;
            }
            return 0;
        }
        //静态方法，获得钻孔所消耗的道具Id
        public static string GetDrillItemId(byte position)
        {
            // Positions outside 1 to 3 return an empty id, which CheckCanDrillPlayerEquipment
            // treats as needing no item.
            switch (position)
            {
                case 1:
                    return "item0157";
                case 2:
                    return "item0158";
                case 3:
                    return "item0159";
                default:
                    return "";
            }
        }

        public static byte GetDrillItemPrice(byte position)
        {
            // The diamond price paid in place of the position's drilling item, read from
            // CoreSetting. Positions without an item return 0.
            switch (position)
            {
                case 1:
                    return CoreSetting.CopperHammerPrice;
                case 2:
                    return CoreSetting.SilverHammerPrice;
                case 3:
                    return CoreSetting.GoldenHammerPrice;
                default:
                    return 0;
            }
        }
        //钻孔
        public void DrillPlayerEquipment(PlayerOperator playerOperator, byte position, IItemInventoryEntity itemInventory)
        {
            // Assumes CheckCanDrillPlayerEquipment succeeded. Opens the slot and charges game
            // money, then uses the drilling item if the inventory holds one and charges its
            // diamond price otherwise, the same choice the check made.
            var gameMoneyCost = GetDrillGameMoneyCost(position);
            _entity.Drill(position);
            playerOperator.UseGameMoney(gameMoneyCost, gameMoneyCost, LogEventTypes.GameMoneyChangeReasons.EquipmentDrill);
            var drillItemId = GetDrillItemId(position);
            var error = itemInventory.HasEnoughItem(drillItemId, 1);
            if (error == GameErrorCode.Success)
            {
                itemInventory.ConsumeItem(drillItemId, 1, LogEventTypes.ItemChangeReason.Drill);
            }
            else
            {
                var costRealMoney = GetDrillItemPrice(position);
                playerOperator.UseRealMoney(costRealMoney, costRealMoney, LogEventTypes.RealMoneyChangeReasons.BuyDrillProduct);
            }
        }
        //宝珠镶嵌
        //检查
        public GameErrorCode CheckCanInlayJewel(string jewelItemId, byte position,  IItemInventoryEntity itemInventory)
        {
            // Resolves the jewel through its item template to a JewelTemplate. It rejects a jewel
            // whose Type matches any jewel already inlaid, so an equipment holds at most one jewel
            // of each type. Only after that are the target slot (opened and empty) and the
            // inventory checked.
            var itemTemplate = TemplateManager.FindTemplateFromCache<PokemonItemTemplate>(jewelItemId);
            var template = TemplateManager.FindTemplateFromCache<JewelTemplate>(itemTemplate.JewelId);
            //已经镶嵌了相同类型的宝石
            foreach(var jewelInfo in _entity.JewelList.Values)
            {
                if (string.IsNullOrEmpty(jewelInfo.JewelItemId) == false)
                {
                    var oldItemTemplate = TemplateManager.FindTemplateFromCache<PokemonItemTemplate>(jewelInfo.JewelItemId);
                    var oldTemplate = TemplateManager.FindTemplateFromCache<JewelTemplate>(oldItemTemplate.JewelId);
                    if (template.Type == oldTemplate.Type)
                    {
                        return GameErrorCode.EquipmentAlreadyExistLessJewelType;
                    }
                }
            }
            if (_entity.JewelList[position].IsOpened == false)
            {
                return GameErrorCode.EquipmentJewelPostionNotOpen;
            }
            if (string.IsNullOrEmpty(_entity.JewelList[position].JewelItemId) == false)
            {
                return GameErrorCode.EquipmentThereAlreadyInlayJewel;
            }
            return itemInventory.HasEnoughItem(jewelItemId, 1);
        }
        //镶嵌
        public void InlayJewel(PlayerOperator playerOperator, string jewelItemId, byte position, IItemInventoryEntity itemInventory)
        {
            // Assumes CheckCanInlayJewel succeeded. The equipment's EnhanceFightPoint is
            // recomputed either way, but the jewel's attributes reach the player only while it is
            // equipped.
            _entity.InlayJewel(position, jewelItemId);
            itemInventory.ConsumeItem(jewelItemId, 1, LogEventTypes.ItemChangeReason.Inlay);
            //重新计算强化属性
            _entity.EnhanceFightPoint = PlayerEquipmentUtility.CalculateEnhanceFightPoint(_entity);
            if (_entity.IsEquipped)
            {
                OnModifyJewel(playerOperator, jewelItemId, true);
            }
        }

        /// <summary>
        /// Converts a jewel's attribute table into one PokemonAttributeChanges, positive when
        /// inlaying and negative when removing, and applies it to the player. The fight point
        /// output of ChangePlayerAttribute is discarded.
        /// </summary>
        private static void OnModifyJewel(PlayerOperator playerOperator, string jewelItemId, bool isInlay)
        {
            var itemTemplate = TemplateManager.FindTemplateFromCache<PokemonItemTemplate>(jewelItemId);
            var template = TemplateManager.FindTemplateFromCache<JewelTemplate>(itemTemplate.JewelId);
            var attributeChanges = new PokemonAttributeChanges();
            foreach (var keyValue in template.AttributeDictionary)
            {
                ModifyAttributeChanges(attributeChanges, keyValue.Key, isInlay ? (int)keyValue.Value : -(int)keyValue.Value);
            }
            int temp;
            playerOperator.ChangePlayerAttribute(attributeChanges, out temp);
        }

        //宝珠拆除
        //检查
        public GameErrorCode CheckCanDigoutJewel(List<byte> positions)
        {
            // An empty selection is an error, and every chosen position must hold a jewel.
            if (positions.Count == 0)
            {
                return GameErrorCode.JewelNotSelect;
            }
            foreach (var position in positions)
            {
                if (string.IsNullOrEmpty(_entity.JewelList[position].JewelItemId))
                {
                    return GameErrorCode.EquipmentThereAreNoJewel;
                }
            }
            return GameErrorCode.Success;
        }
       
        //拆除
        public void DigoutJewel(PlayerOperator playerOperator, IEnumerable<byte> positions, IItemInventoryEntity itemInventory)
        {
            foreach (var position in positions)
            {
                // The jewel goes back to the inventory, and its attributes come off the player,
                // before DigoutJewel clears the slot, because both read the item id from it.
                // EnhanceFightPoint is recomputed once, after all positions are handled.
                itemInventory.AddItem(_entity.JewelList[position].JewelItemId, 1, LogEventTypes.ItemChangeReason.Digout);
                if (_entity.IsEquipped)
                {
                    OnModifyJewel(playerOperator, _entity.JewelList[position].JewelItemId, false);
                }
                _entity.DigoutJewel(position);
            }
            _entity.EnhanceFightPoint = PlayerEquipmentUtility.CalculateEnhanceFightPoint(_entity);
        }
        //宝珠升级
        //检查
        public GameErrorCode CheckCanLevelUpEquippedJewel(PlayerOperator playerOperator,  IItemInventoryEntity itemInventory, byte position)
        {
            // A jewel whose template has no LevelUpTargetItemId is at its top level. Otherwise
            // only game money and the upgrade item count are checked; no success chance is decided
            // here.
            if (string.IsNullOrEmpty(_entity.JewelList[position].JewelItemId))
            {
                return GameErrorCode.EquipmentThereAreNoJewel;
            }
            var jewelItemId = _entity.JewelList[position].JewelItemId;
            var itemTemplate = TemplateManager.FindTemplateFromCache<PokemonItemTemplate>(jewelItemId);
            var jewelTemplate = TemplateManager.FindTemplateFromCache<JewelTemplate>(itemTemplate.JewelId);
            if (string.IsNullOrEmpty(jewelTemplate.LevelUpTargetItemId))
            {
                return GameErrorCode.EquipmentJewelIsTopLevel;
            }
            var consumeGameMoney = jewelTemplate.LevelUpConsumeGameMoney;
            var error = playerOperator.HaveEnoughGameMoney(consumeGameMoney);
            if (error != GameErrorCode.Success)
            {
                return error;
            }
            error = itemInventory.HasEnoughItem(jewelTemplate.LevelUpConsumeItemId, jewelTemplate.LevelUpConsumeItemCount);
            return error;
        }
        //升级
        public void LevelUpEquippedJewel(PlayerOperator playerOperator, IItemInventoryEntity itemInventory, byte position, bool isSuccess)
        {
            // Assumes CheckCanLevelUpEquippedJewel succeeded, and isSuccess comes from the caller.
            // The upgrade item and game money are spent whether or not the attempt succeeds.
            var jewelItemId = _entity.JewelList[position].JewelItemId;
            var itemTemplate = TemplateManager.FindTemplateFromCache<PokemonItemTemplate>(jewelItemId);
            var jewelTemplate = TemplateManager.FindTemplateFromCache<JewelTemplate>(itemTemplate.JewelId);
            itemInventory.ConsumeItem(jewelTemplate.LevelUpConsumeItemId, jewelTemplate.LevelUpConsumeItemCount, LogEventTypes.ItemChangeReason.Levelup);
            playerOperator.UseGameMoney(jewelTemplate.LevelUpConsumeGameMoney, jewelTemplate.LevelUpConsumeGameMoney, LogEventTypes.GameMoneyChangeReasons.EquipmentJewelLevelUp);
            if (isSuccess)//成功，拆下原宝珠并镶嵌升级后的宝珠
            {
                
                // On success, the old jewel is removed and the target jewel is inlaid in the same
                // slot. When equipped, the player's attributes are swapped by subtracting the old
                // jewel's and adding the new one's. The old jewel is not returned to the
                // inventory.
                _entity.DigoutJewel(position);
                if (_entity.IsEquipped)
                {
                    OnModifyJewel(playerOperator, jewelTemplate.ItemId, false);
                }
                _entity.InlayJewel(position, jewelTemplate.LevelUpTargetItemId);
                if (_entity.IsEquipped)
                {
                    OnModifyJewel(playerOperator, jewelTemplate.LevelUpTargetItemId, true);
                }
                // A success resets the inventory-wide luck point to 0 and recomputes the fight
                // point.
                itemInventory.LevelUpJewelLuckPoint = 0;
                _entity.EnhanceFightPoint = PlayerEquipmentUtility.CalculateEnhanceFightPoint(_entity);
            }
            else
            {
                // A failure only adds the jewel's LevelUpFailureLuckPoint to that shared luck
                // point; the slot keeps the old jewel.
                itemInventory.LevelUpJewelLuckPoint +=jewelTemplate.LevelUpFailureLuckPoint;
            }
        }
        #endregion
    }
}
