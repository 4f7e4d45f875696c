/*
 * Applies game rules to one pokemon entity and its cached template: skill upgrades, evolution,
 * experience and level gain, effort refresh checks, generate-count purchases, and the stat and
 * fight-point formulas they share. Most actions come as a Can... method that returns a
 * GameErrorCode without changing anything, then a method that spends items, game money or real
 * money, and for skills and evolution a third that applies the result. The spending methods repeat
 * none of the checks, so callers run the check first. After a change to level, effort or template,
 * the six fight attributes are recomputed into _currentAttribute, the new fight point is stored on
 * the entity, and the difference is passed to PlayerOperator.ChangeFightPoint. Evolution replaces
 * the cached template, so later calls see the evolved species.
 */
using System;
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Templates;
using LogEvents = Dalnolio.Pokemon.ServerClientShared.Definations.LogEventTypes;

namespace Dalnolio.Pokemon.ServerClientShared.Core
{
    //be noted that this PokemonOperator is not thread safe
    public class PokemonOperator : OperatorBase
    {
        /// <summary>
        /// The apply methods change this entity in place: skill level, Exp, Level, TemplateId,
        /// effort values, PokemonFightPoint and CanGeneratePokemonCount.
        /// </summary>
        private readonly IPokemonEntity _pokemonEntity;
        /// <summary>
        /// Looked up from the entity's TemplateId in the constructor. It is not readonly because
        /// EvolveOnSuccess swaps in the evolved template, after which every cost, limit and formula
        /// uses the new species.
        /// </summary>
        private PokemonTemplate _pokemonTemplate;
        /// <summary>
        /// Last computed fight attributes. EvolveOnSuccess, ChangeFightPointForEffort and
        /// GetFightPointChangeByLevel write it just before CalculateAddSetPokemonFightPoint reads
        /// it, so it only has meaning once one of those has run.
        /// </summary>
        private PokemonAttribute _currentAttribute;

        /// <summary>
        /// Rejects an entity whose IsClientEntity flag is false before storing anything. Then it
        /// resolves the template once, so later calls skip the cache lookup until evolution
        /// replaces it.
        /// </summary>
        public PokemonOperator(IPokemonEntity pokemonEntity)
        {
            if (!pokemonEntity.IsClientEntity)
                throw new InvalidOperationException("Cannot use shared entities in Client.");
            _pokemonEntity = pokemonEntity;
            _pokemonTemplate = TemplateManager.FindTemplateFromCache<PokemonTemplate>(_pokemonEntity.TemplateId);
        }

        public IPokemonEntity PokemonEntity
        {
            get { return _pokemonEntity; }
        }

        /// <summary>
        /// Comes from the template, so it can change after evolution. keyNum arguments are
        /// zero-based and valid only below this count.
        /// </summary>
        public byte GetSkillSlotCount()
        {
            return _pokemonTemplate.SkillCount;
        }

        #region LevelUpSikll
        /// <summary>
        /// Validation half of a skill upgrade; it changes nothing. Checks run in this order and the
        /// first failure is returned: generate lock, slot exists, level below the skill's MaxLevel,
        /// item stock, game money. A stored level of 0 is treated as 1, so the cost is read from
        /// SkillLevelUps[2]; a stored level of 3 reads SkillLevelUps[4].
        /// </summary>
        public GameErrorCode CanLevelUpSkill(byte keyNum,
            IItemInventoryEntity inventoryEntity,
            PlayerOperator player,
            DateTime serverNow )
        {
            // The lock comes first, so a locked pokemon gets CanNotOperateWhenProtect even if it
            // also has no such slot.
            if (IsLockByGenerate(serverNow))
            {
                return GameErrorCode.CanNotOperateWhenProtect;
            }
            // With 4 slots, keys 0 to 3 pass and key 4 returns NoSkillSlot.
            if (GetSkillSlotCount() <= keyNum)
            {
                return GameErrorCode.NoSkillSlot;
            }
            var skillLevel = _pokemonEntity.SkillLevels[keyNum];
            // An unset slot counts as level 1 here. LevelUpSkillConsume handles the same case by
            // calling UpdateSkillLevel before it reads the level.
            if (skillLevel == 0)
                skillLevel++;
            var skillTemplateString = _pokemonTemplate.GetSkillByNum(keyNum);
            var skillTemplate = TemplateManager.FindTemplateFromCache<PokemonSkillTemplate>(skillTemplateString);
            // Since skillLevel must be below MaxLevel to get past here, nextLevel below is at most
            // MaxLevel. The SkillLevelUps lookup therefore only asks for levels up to MaxLevel.
            if(skillLevel>=skillTemplate.MaxLevel)
            {
                return GameErrorCode.SkillLevelReachMax;
            }
            var nextLevel = (byte)(skillLevel + 1);
            // Costs are keyed by the level being reached, not the current one.
            SkillLevelUp levelUp = skillTemplate.SkillLevelUps[nextLevel];
            var errorCode = inventoryEntity.HasEnoughItem(levelUp.ItemId, levelUp.ItemCount);
            if(errorCode!=GameErrorCode.Success)
            {
                return errorCode;
            }
            return player.HaveEnoughGameMoney(levelUp.ConsumeGameMoney);
        }

        /// <summary>
        /// Spending half of a skill upgrade; it does no checks, so CanLevelUpSkill must have
        /// returned Success first. It removes the next level's items and game money unconditionally
        /// and hands back the spent item pair and the template's SuccessRate. The caller rolls and
        /// calls LevelUpSkillOnSuccess only on success, so the cost stays spent on a failed roll.
        /// </summary>
        public void LevelUpSkillConsume(byte keyNum,
            IItemInventoryEntity inventoryEntity,
            PlayerOperator player,
            out KeyValuePair<string,int> detaResources,
            out float successRate )
        {
            // For an unset slot, UpdateSkillLevel runs before the level is read again. That keeps
            // the SkillLevelUps entry chosen here in step with the one CanLevelUpSkill checked.
            if (_pokemonEntity.SkillLevels[keyNum] == 0)
            {
                _pokemonEntity.UpdateSkillLevel(keyNum);
            }
            var skillLevel = _pokemonEntity.SkillLevels[keyNum];
            var skillTemplateString = _pokemonTemplate.GetSkillByNum(keyNum);
            var skillTemplate = TemplateManager.FindTemplateFromCache<PokemonSkillTemplate>(skillTemplateString);
            var nextLevel = (byte)(skillLevel + 1);
            SkillLevelUp levelUp = skillTemplate.SkillLevelUps[nextLevel];
            inventoryEntity.ConsumeItem(levelUp.ItemId, levelUp.ItemCount, 
                LogEvents.ItemChangeReason.LevelUpSkill);
            detaResources = new KeyValuePair<string, int>(levelUp.ItemId, levelUp.ItemCount);
            player.UseGameMoney(levelUp.ConsumeGameMoney, levelUp.ConsumeGameMoney,
                LogEvents.GameMoneyChangeReasons.LevelUpSkill, "");
            successRate = levelUp.SuccessRate;
        }

        /// <summary>
        /// Applies a successful roll through UpdateSkillLevel and always reports a gain of one
        /// level. Fight points are not recomputed here.
        /// </summary>
        public void LevelUpSkillOnSuccess(byte key, out byte levelUp)
        {
            _pokemonEntity.UpdateSkillLevel(key);
            levelUp = 1;
        } 
        #endregion

        #region Evolve

        /// <summary>
        /// True when the current template names an evolve target. After an evolution this reads the
        /// new template, so a chain ends at the first template whose EvolveId is empty.
        /// </summary>
        public bool CanEvolveCount()
        {
            return !string.IsNullOrEmpty(_pokemonTemplate.EvolveId);
        }

        /// <summary>
        /// Validation for evolution; it changes nothing and returns the first failure. Order: level
        /// floor, main pokemon owned, exact consume count. Then, for each consumed pokemon: owned,
        /// neither the main one nor listed twice, rarity equal to EvolveConsumePokemonRarity, not
        /// generate-locked, not in FightPokemons. After the loop: the main pokemon's lock, an
        /// evolve target, game money, and each EvolveItems entry.
        /// </summary>
        public GameErrorCode CanEvolve<TPokemon>(PlayerOperator playerOperator,
            List<TPokemon> consumenPokemons,
            IItemInventoryEntity itemInventory,
            IPokemonInventoryEntity<TPokemon> pokemonInventory,
            DateTime serverNow
            ) 
            where TPokemon:IPokemonEntity
        {
            if (_pokemonEntity.Level < CoreSetting.PokemonEvolveLevelLimited)
            {
                return GameErrorCode.EvolveLevelNotReach;
            }
            if (!pokemonInventory.Pokemons.ContainsKey(_pokemonEntity.Id))
            {
                return GameErrorCode.PokemonNotFound;
            }
            // The count must match exactly: with EvolveConsumePokemonCount 2, passing 1 or 3
            // pokemon both fail.
            if(consumenPokemons.Count!=_pokemonTemplate.EvolveConsumePokemonCount)
            {
                return GameErrorCode.PokemonCountNotEnough;
            }
            foreach(var cp in consumenPokemons)
            {
                if (!pokemonInventory.Pokemons.ContainsKey(cp.Id))
                {
                    return GameErrorCode.PokemonNotFound;
                }
                // FindAll counts the list entries that share this id, so a list of [A, A] fails on
                // A's first visit. Offering the main pokemon as fuel fails the same way, and both
                // report PokemonNotFound.
                if (cp.Id.Equals(_pokemonEntity.Id) || consumenPokemons.FindAll(p => p.Id.Equals(cp.Id)).Count > 1)
                {
                    return GameErrorCode.PokemonNotFound;
                }
                var consumenTemplate = TemplateManager.FindTemplateFromCache<PokemonTemplate>(cp.TemplateId);
                if(consumenTemplate.Rarity!=_pokemonTemplate.EvolveConsumePokemonRarity)
                {
                    return GameErrorCode.PokemonRarityError;
                }
                // Uses the static overload because the lock being tested belongs to the consumed
                // pokemon, not to this operator's entity.
                if (IsLockByGenerate(cp,serverNow))
                {
                    return GameErrorCode.CanNotOperateWhenProtect;
                }
                if (playerOperator.PlayerEntity.FightPokemons.Contains(cp.Id))
                {
                    return GameErrorCode.PokemonInFight;
                }
            }
            if (IsLockByGenerate(serverNow))
            {
                return GameErrorCode.CanNotOperateWhenProtect;
            }
            // EvolveId is checked after the checks that cost nothing, so a pokemon with no
            // evolution still reports earlier failures first, such as a level shortfall.
            if(!CanEvolveCount())
            {
                return GameErrorCode.PokemonNoEvolve;
            }
            var errorCode = playerOperator.HaveEnoughGameMoney(_pokemonTemplate.EvolveGameMoney);
            if(errorCode!=GameErrorCode.Success)
            {
                return errorCode;
            }
            // Returns the first item short of its count; an empty EvolveItems list passes.
            foreach(var item in _pokemonTemplate.EvolveItems)
            {
                errorCode = itemInventory.HasEnoughItem(item.TemplateId, item.Count);
                if (errorCode != GameErrorCode.Success)
                    return errorCode;
            }
            return GameErrorCode.Success;
        }

        /// <summary>
        /// Spending half of evolution with no checks of its own, so CanEvolve must succeed first.
        /// It deletes each consumed pokemon by id, then takes the template's game money and every
        /// EvolveItems entry. It must run before EvolveOnSuccess replaces _pokemonTemplate, because
        /// the costs are read from the pre-evolution template.
        /// </summary>
        public void EvolveUseResource<TPokemon>(PlayerOperator playerOperator,
            IEnumerable<TPokemon> consumenPokemons,
            IItemInventoryEntity itemInventory,
            IPokemonInventoryEntity<TPokemon> pokemonInventory)
            where TPokemon : IPokemonEntity
        {
            foreach(var cp in  consumenPokemons)
            {
                pokemonInventory.DeletePokemon(cp.Id);
            }
            playerOperator.UseGameMoney(_pokemonTemplate.EvolveGameMoney,_pokemonTemplate.EvolveGameMoney,
                LogEvents.GameMoneyChangeReasons.Evolve,"");
            foreach(var item in _pokemonTemplate.EvolveItems)
            {
                itemInventory.ConsumeItem(item.TemplateId, item.Count,LogEvents.ItemChangeReason.Evolve);
            }

        }

        /// <summary>
        /// Applies evolution. The old fight point is captured before the template changes. Then
        /// TemplateId and the cached template switch to EvolveId, attributes are recomputed at the
        /// unchanged level with the new template's values, the new fight point is stored, and the
        /// difference goes to ChangeFightPoint, which fills both out deltas.
        /// </summary>
        public void EvolveOnSuccess(PlayerOperator playerOperator,
            out int detaPlayerFightPoint,
            out int detaPlayerDefenseFightPoint,
            out string evolveId)
        {
            evolveId = _pokemonTemplate.EvolveId;
            var oldFightPoint = _pokemonEntity.PokemonFightPoint;
            _pokemonEntity.TemplateId = evolveId;
            _pokemonTemplate = TemplateManager.FindTemplateFromCache<PokemonTemplate>(evolveId);
            _currentAttribute = this.CalculatePokemonFightAttribute(_pokemonEntity.Level);
            CalculateAddSetPokemonFightPoint();
            // PokemonFightPoint is unsigned. In an unchecked context a drop wraps in the
            // subtraction and the int cast turns it back into a negative delta: 900 - 1000 gives
            // -100.
            playerOperator.ChangeFightPoint( _pokemonEntity.Id, (int)(_pokemonEntity.PokemonFightPoint - oldFightPoint), 
                out detaPlayerFightPoint, out detaPlayerDefenseFightPoint);

        }
        #endregion

        #region IncreaseLevel
        /// <summary>
        /// Validation for feeding experience items; it changes nothing. Order: generate lock, level
        /// cap, the item must grant experience with a positive count, then inventory stock.
        /// </summary>
        public GameErrorCode CanEatExperiencePotion(IBasePlayerEntity player,string templateId,
            IItemInventoryEntity itemInventory,int itemCount,DateTime serverNow)
        {
            if (IsLockByGenerate(serverNow))
            {
                return GameErrorCode.CanNotOperateWhenProtect;
            }
            // The cap is the lower of the player's level and the template's MaxLevel. A level-30
            // player's pokemon with template max 50 is capped at 30, and a pokemon already at the
            // cap is refused even if its Exp bar is not full.
            byte levelLimited = GetLeveLimited(player);
            if (_pokemonEntity.Level >= levelLimited)//check player level limited
            {
                return GameErrorCode.ReachMaxLevel;
            }
            var itemTemplate = TemplateManager.FindTemplateFromCache<PokemonItemTemplate>(templateId);
            // An item with IncreaseExp 0, or a count of zero or less, is rejected with
            // NotIdCardItem.
            if (itemTemplate.IncreaseExp == 0 || itemCount <= 0)
            {
                return GameErrorCode.NotIdCardItem;
            }
            return itemInventory.HasEnoughItem(templateId, itemCount);

        }

        /// <summary>
        /// Shared by CanEatExperiencePotion and IncreaseExperience. EatExperiencePotion computes
        /// the same minimum inline from PlayerOperator.Level.
        /// </summary>
        private byte GetLeveLimited(IBasePlayerEntity playerEntity)
        {
            int levelLimited = Math.Min(playerEntity.Level, _pokemonTemplate.MaxLevel);
            return (byte)levelLimited;
        }

        /// <summary>
        /// Consumes count items, then feeds IncreaseExp * count experience through the level loop
        /// up to the player/template cap. Items are taken before the cap applies, so
        /// CanEatExperiencePotion should pass first. detaExp is the experience actually absorbed
        /// and detaLevel the levels gained; the fight-point deltas stay 0 unless a level was
        /// gained.
        /// </summary>
        public void EatExperiencePotion(PlayerOperator playerOperator,
            string templateId, IItemInventoryEntity itemInventory,
            out int detaPlayerFightPoint,
            out int detaPlayerDefenseFightPoint,
            out int detaExp, out byte detaLevel,int count=1 )
        {
            detaPlayerFightPoint = 0;
            detaPlayerDefenseFightPoint = 0;
            detaLevel = 0;
            var itemTemplate = TemplateManager.FindTemplateFromCache<PokemonItemTemplate>(templateId);
            itemInventory.ConsumeItem(templateId, count, LogEvents.ItemChangeReason.IncreasePokemonExperience);
            uint totalExp = (uint)(itemTemplate.IncreaseExp*count);
            // Holds what the items granted before the stored Exp is added, so detaExp measures
            // only this call's contribution.
            var totalExpWithStarExp = totalExp;
            totalExp = totalExp + _pokemonEntity.Exp;
            byte oldLevel = _pokemonEntity.Level;
            byte levelLimited = (byte)Math.Min(playerOperator.Level, _pokemonTemplate.MaxLevel);
            // Each pass asks how much the current level needs. Example: level 5 with Exp 10 eats
            // 100, needs 50 then 60, cap 7. The pool of 110 exceeds 50, leaving 60 at level 6 with
            // Exp 0. 60 is not above 60, so Exp becomes 60 and the loop ends. Reaching the
            // requirement exactly fills the bar; only a surplus levels up.
            while (totalExp!=0)
            {
                var levelUpExp = PokemonConfig.GetPokemonLevelUpExperice(_pokemonEntity.Level);
                if(totalExp<=levelUpExp)
                {
                    _pokemonEntity.Exp = totalExp;
                    totalExp = 0;
                    break;
                }
                totalExp -= levelUpExp;
                // At the cap, the bar is pinned full at levelUpExp and the surplus stays in
                // totalExp. Example: at capped level 7 needing 70 with Exp 0, eating 100 leaves
                // Exp 70 with 30 over, so detaExp reports 70.
                if (_pokemonEntity.Level >= levelLimited)
                {
                    _pokemonEntity.Exp = levelUpExp;
                    break;
                }
                _pokemonEntity.Level = (byte)(_pokemonEntity.Level + 1);
                _pokemonEntity.Exp = 0;
            }
            // Fight points are recomputed once for the whole jump, not per level.
            // GetFightPointChangeByLevel also stores the new point on the entity.
            if(_pokemonEntity.Level>oldLevel)
            {
                detaLevel = (byte)(_pokemonEntity.Level - oldLevel);
                playerOperator.ChangeFightPoint( _pokemonEntity.Id, GetFightPointChangeByLevel(oldLevel, _pokemonEntity.Level), 
                    out detaPlayerFightPoint, out detaPlayerDefenseFightPoint);
            }
            // totalExp is 0 unless the cap stopped the loop; in that case the leftover is
            // subtracted from the granted amount.
            detaExp = (int)(totalExpWithStarExp - totalExp);
        }

        /// <summary>
        /// Same levelling loop as EatExperiencePotion, for experience from other sources and with
        /// no items consumed. The cap is read from playerEntity, while the fight-point change is
        /// reported to playerOperator.
        /// </summary>
        public void IncreaseExperience(IBasePlayerEntity playerEntity,uint addExperience,
            PlayerOperator playerOperator,
            out int detaPlayerFightPoint,
            out int detaPlayerDefenseFightPoint,
            out uint detaExp, out byte detaLevel)
        {
            detaPlayerFightPoint = 0;
            detaPlayerDefenseFightPoint = 0;
            detaLevel = 0;
            uint totalExpWithStarExp = addExperience;            
            // The stored Exp is folded in so the loop treats the current bar and the new
            // experience as one pool.
            addExperience = addExperience + _pokemonEntity.Exp;
            
            byte levelLimited = GetLeveLimited(playerEntity);
            byte oldLevel = _pokemonEntity.Level;
            while(addExperience!=0)
            {
                var levelUpExp = PokemonConfig.GetPokemonLevelUpExperice(_pokemonEntity.Level);
                if (addExperience <= levelUpExp)
                {
                    _pokemonEntity.Exp = addExperience;
                    addExperience = 0;
                    break;
                }
                addExperience -= levelUpExp;
                // Same cap rule as EatExperiencePotion: the bar is pinned at levelUpExp and the
                // surplus stays in addExperience, which lowers detaExp.
                if (_pokemonEntity.Level >= levelLimited)
                {
                    _pokemonEntity.Exp = levelUpExp;
                    break;
                }
                _pokemonEntity.Level = (byte)(_pokemonEntity.Level + 1);
                _pokemonEntity.Exp = 0;
            }
            if(_pokemonEntity.Level>oldLevel)
            {
                detaLevel = (byte)(_pokemonEntity.Level - oldLevel);
                playerOperator.ChangeFightPoint( _pokemonEntity.Id,GetFightPointChangeByLevel(oldLevel,_pokemonEntity.Level),
                    out detaPlayerFightPoint, out detaPlayerDefenseFightPoint);
            }
            detaExp = (totalExpWithStarExp - addExperience);
        }
        #endregion

        #region IncreaseAttribute

        /// <summary>
        /// Counts how many of the six effort stats are still below MaxEffortAttribute, from 0 to 6.
        /// At 0 every stat is full and both refresh checks return AttributeReachMax.
        /// </summary>
        public byte CanRefreshEffortAttributeCount()
        {
            byte restCount = 0;
            if (_pokemonEntity.EffortAttributes.Hp < CoreSetting.MaxEffortAttribute)
                restCount++;
            if (_pokemonEntity.EffortAttributes.Attack < CoreSetting.MaxEffortAttribute)
                restCount++;
            if (_pokemonEntity.EffortAttributes.Defense < CoreSetting.MaxEffortAttribute)
                restCount++;
            if (_pokemonEntity.EffortAttributes.SpAtk < CoreSetting.MaxEffortAttribute)
                restCount++;
            if (_pokemonEntity.EffortAttributes.SpDef < CoreSetting.MaxEffortAttribute)
                restCount++;
            if (_pokemonEntity.EffortAttributes.Speed < CoreSetting.MaxEffortAttribute)
                restCount++;
            return restCount;
        }

        /// <summary>
        /// Validation for a game-money effort refresh, returning the first failure: level floor,
        /// generate lock, at least one stat not full, then money.
        /// </summary>
        public GameErrorCode CanRefreshEffortByGameMoney(PlayerOperator player,DateTime serverNow)
        {
            // The level floor comes before the lock, so a low-level pokemon reports
            // RefreshLevelNotReach even while locked.
            if(_pokemonEntity.Level<CoreSetting.RefreshPokemonEffectLevelLimited)
            {
                return GameErrorCode.RefreshLevelNotReach;
            }
            if (IsLockByGenerate(serverNow))
            {
                return GameErrorCode.CanNotOperateWhenProtect;
            }
            var canRefreshCount = CanRefreshEffortAttributeCount();
            if(canRefreshCount==0)
            {
                return GameErrorCode.AttributeReachMax;
            }
            var errorCode = player.HaveEnoughGameMoney(CoreSetting.GameMoneyForRefreshEffort);
            if(errorCode!=GameErrorCode.Success)
            {
                return errorCode;
            }
            return GameErrorCode.Success;
        }

        /// <summary>
        /// Same checks as the game-money variant plus the VIP permission, and the real-money price
        /// scales with refreshCount. A per-refresh price of 5 with refreshCount 3 checks for 15.
        /// </summary>
        public GameErrorCode CanRefreshEffortByRealMoney(PlayerOperator player,
            VipTemplate vipTemplate,DateTime serverNow,int refreshCount)
        {
            if (_pokemonEntity.Level < CoreSetting.RefreshPokemonEffectLevelLimited)
            {
                return GameErrorCode.RefreshLevelNotReach;
            }
            if(!vipTemplate.RealMoneyRefreshPokemon)
            {
                return GameErrorCode.VipNotAllowRefreshPokemon;
            }
            if (IsLockByGenerate(serverNow))
            {
                return GameErrorCode.CanNotOperateWhenProtect;
            }
            var canRefreshCount = CanRefreshEffortAttributeCount();
            if (canRefreshCount == 0)
            {
                return GameErrorCode.AttributeReachMax;
            }
            uint needRealMoney = (uint)(CoreSetting.RealMoneyForRefreshEffort * refreshCount);
            var errorCode = player.HaveEnoughRealMoney(needRealMoney);
            if (errorCode != GameErrorCode.Success)
            {
                return errorCode;
            }
            return GameErrorCode.Success;
        }
        #endregion

        /// <summary>
        /// Recomputes attributes at the current level from the entity's effort values, stores the
        /// new fight point and reports the difference to the player. ChangeEffort recomputes
        /// nothing, so fight points only reflect new effort once this runs after it.
        /// </summary>
        public void ChangeFightPointForEffort(PlayerOperator playerOperator,
            out int detaPlayerFightPoint,out int detaPlayerDefenseFightPoint)
        {
            uint oldFightPoint = _pokemonEntity.PokemonFightPoint;
            _currentAttribute = this.CalculatePokemonFightAttribute(_pokemonEntity.Level);
            CalculateAddSetPokemonFightPoint();
            playerOperator.ChangeFightPoint(_pokemonEntity.Id, (int)(_pokemonEntity.PokemonFightPoint - oldFightPoint),
                out detaPlayerFightPoint, out detaPlayerDefenseFightPoint);
        }

        /// <summary>
        /// Computes the fight point from _currentAttribute, so callers set that field first. The
        /// template's slot count and the entity's skill levels also feed into the result.
        /// </summary>
        private void CalculateAddSetPokemonFightPoint()
        {
            this._pokemonEntity.PokemonFightPoint = FightPointUtility.CalculatePokemonFightPoint(_currentAttribute.Hp,
                _currentAttribute.Attack, _currentAttribute.Defense, _currentAttribute.SpAtk, _currentAttribute.SpDef, _currentAttribute.Speed,
                this.GetSkillSlotCount(),
                this._pokemonEntity.SkillLevels);
        }

        /// <summary>
        /// Adds each change to its effort stat, clamps every sum through FormatAttribueValue, and
        /// writes all six at once. Fight points stay untouched until ChangeFightPointForEffort
        /// runs.
        /// </summary>
        public void ChangeEffort(PokemonAttributeChanges changes)
        {
            _pokemonEntity.SetEffortAttributes(
                FormatAttribueValue(_pokemonEntity.EffortAttributes.Hp + changes.Hp),
            FormatAttribueValue(_pokemonEntity.EffortAttributes.Attack + changes.Attack),
            FormatAttribueValue(_pokemonEntity.EffortAttributes.Defense + changes.Defense),
            FormatAttribueValue(_pokemonEntity.EffortAttributes.SpAtk + changes.SpAtk),
            FormatAttribueValue(_pokemonEntity.EffortAttributes.SpDef + changes.SpDef),
                FormatAttribueValue(_pokemonEntity.EffortAttributes.Speed + changes.Speed)
                );
        }

        /// <summary>
        /// Clamps to 0..MaxEffortAttribute. Taking a long lets a negative sum reach the zero clamp
        /// instead of wrapping as a uint would. Stat 10 with change -25 gives -15, stored as 0; a
        /// sum above the maximum is stored as the maximum.
        /// </summary>
        private uint FormatAttribueValue(long value)
        {
            value = value < 0 ? 0 : value;
            value = value > CoreSetting.MaxEffortAttribute ? CoreSetting.MaxEffortAttribute : value;
            return (uint)value;
        }

        #region Attribute

        /// <summary>
        /// Aptitude for the current template. The private overload applies
        /// CalculatePokemonAttribute to each stat's race, individual and grow values.
        /// </summary>
        public PokemonAptitudeAttribute CalculatePokemonAptitudeAttribute()
        {
            return this.CalculatePokemonAptitudeAttribute(this._pokemonTemplate);
        }
        private PokemonAptitudeAttribute CalculatePokemonAptitudeAttribute(PokemonTemplate pokemonTemplate)
        {
            var result = new PokemonAptitudeAttribute();
            result.Hp = this.CalculatePokemonAttribute(pokemonTemplate.Hp,
                pokemonTemplate.IndividualHp, _pokemonTemplate.GrowHp);
            result.Attack = this.CalculatePokemonAttribute(pokemonTemplate.Attack,
                pokemonTemplate.IndividualAttack, pokemonTemplate.GrowAttack);
            result.Defense = this.CalculatePokemonAttribute(pokemonTemplate.Defense,
                pokemonTemplate.IndividualDefense, pokemonTemplate.GrowDefense);
            result.SpAtk = this.CalculatePokemonAttribute(pokemonTemplate.SpAtk,
                pokemonTemplate.IndividualSpAtk, pokemonTemplate.GrowSpAtk);
            result.SpDef = this.CalculatePokemonAttribute(pokemonTemplate.SpDef,
                pokemonTemplate.IndividualSpDef, pokemonTemplate.GrowSpDef);
            result.Speed = this.CalculatePokemonAttribute(pokemonTemplate.Speed,
                pokemonTemplate.IndividualSpeed, pokemonTemplate.GrowSpeed);
            return result;
        }
        /// <summary>
        /// (race * 2.5 + individual * 2) * rate * 0.0001. Race 100, individual 10, rate 10000 gives
        /// (250 + 20) * 10000 * 0.0001 = 270.
        /// </summary>
        private double CalculatePokemonAttribute(uint raceValue, uint individualValue, uint rateValue)
        {
            return (raceValue * 2.5 + individualValue * 2) * rateValue * 0.0001;
        }

        /// <summary>
        /// UI ceilings come from race values alone, so they ignore this pokemon's level and effort.
        /// </summary>
        public PokemonAttribute CalculatePokemonUiMaxFightAttribute()
        {
            return this.CalculatePokemonUiMaxFightAttribute(this._pokemonTemplate);
        }

        public PokemonAttribute CalculatePokemonUiCurrentFightAttribute()
        {
            return this.CalculatePokemonUiCurrentFightAttribute(this._pokemonTemplate);
        }

        public PokemonAttribute CalculatePokemonUiMaxFightAttribute(PokemonTemplate pokemonTemplate)
        {
            return new PokemonAttribute()
            {
                Hp=CalculateUiMaxFightAttribute(pokemonTemplate.Hp),
                Attack = CalculateUiMaxFightAttribute(pokemonTemplate.Attack),
                Defense = CalculateUiMaxFightAttribute(pokemonTemplate.Defense),
                SpAtk = CalculateUiMaxFightAttribute(pokemonTemplate.SpAtk),
                SpDef = CalculateUiMaxFightAttribute(pokemonTemplate.SpDef),
                Speed = CalculateUiMaxFightAttribute(pokemonTemplate.Speed)
            };
        }
        public PokemonAttribute CalculatePokemonUiCurrentFightAttribute(PokemonTemplate pokemonTemplate )
        {
            return new PokemonAttribute()
            {
                Hp = CalculateUiFightAttribute(pokemonTemplate.Hp, pokemonTemplate.IndividualHp,pokemonTemplate.GrowHp),
                Attack = CalculateUiFightAttribute(pokemonTemplate.Attack, pokemonTemplate.IndividualAttack,pokemonTemplate.GrowAttack),
                Defense = CalculateUiFightAttribute(pokemonTemplate.Defense, pokemonTemplate.IndividualDefense,pokemonTemplate.GrowDefense),
                SpAtk = CalculateUiFightAttribute(pokemonTemplate.SpAtk, pokemonTemplate.IndividualSpAtk,pokemonTemplate.GrowSpAtk),
                SpDef = CalculateUiFightAttribute(pokemonTemplate.SpDef, pokemonTemplate.IndividualSpDef,pokemonTemplate.GrowSpDef),
                Speed = CalculateUiFightAttribute(pokemonTemplate.Speed, pokemonTemplate.IndividualSpeed,pokemonTemplate.GrowSpeed)
            };
        }

        /// <summary>
        /// Race 100 gives (250 + 60) * 200 = 62000. Any fraction from the 2.5 factor is dropped by
        /// the uint cast.
        /// </summary>
        private uint CalculateUiMaxFightAttribute(uint raceValue)
        {
            return (uint)((raceValue * 2.5 + 60) * 200);
        }

        /// <summary>
        /// Same form as CalculatePokemonAttribute without the 0.0001 factor, so it is 10000 times
        /// larger before truncation. Race 100, individual 10, rate 10000 gives 2700000.
        /// </summary>
        private uint CalculateUiFightAttribute(uint raceValue,uint individualValue,uint rateValue)
        {
            return (uint)((raceValue * 2.5 + individualValue * 2) * rateValue);
        }

        //calculate the value for level up
        private uint CalculateHpFightAttribute(uint raceValue,uint individualValue,uint effortValue,
            uint level, uint rateValue)
        {
            // HP adds 170 + 17 * level where the other stats add a flat 85, and effort weighs more
            // as level rises through (level * 0.01 + 0.02). Race 100, individual 10, effort 0,
            // level 10, rate 100: (200 + 50) * 10 * 0.17 = 425, plus 170 + 170 gives 765. Effort
            // 100 adds 12 inside, giving 785 after truncation.
            return (uint)(0.01 * rateValue * (((raceValue*2 + individualValue * 5 + effortValue * (level * 0.01 + 0.02))*level*0.17)+170+17*level));
        }
        //calculate the value for level up
        private uint CalculateFightAttribute(uint raceValue, uint individualValue, uint effortValue,
            uint level, uint rateValue)
        {
            // The same inputs at level 10 with effort 0 give 425 + 85 = 510. Because of the 0.01
            // factor, rate 100 leaves the value unchanged and rate 200 doubles it.
            return (uint)(0.01 * rateValue * (((raceValue * 2 + individualValue * 5 + effortValue * (level * 0.01 + 0.02)) * level * 0.17) + 85));
        }

        /// <summary>
        /// Returns 0 when no level was gained. Otherwise it recomputes _currentAttribute at
        /// toLevel, stores the new fight point on the entity and returns new minus old. fromLevel
        /// only serves the comparison, since the old point is read from the entity.
        /// </summary>
        private int GetFightPointChangeByLevel(uint fromLevel, uint toLevel)
        {
            if (toLevel <= fromLevel)
            {
                return 0;
            }
            var oldFightPoint = _pokemonEntity.PokemonFightPoint;
            _currentAttribute = this.CalculatePokemonFightAttribute(toLevel);
            CalculateAddSetPokemonFightPoint();

            return (int)(_pokemonEntity.PokemonFightPoint - oldFightPoint);
        }
        //for get players' pokemons attribute in detail info
        public PokemonAttribute CalculatePokemonFightAttribute(uint level)
        {
            return this.CalculatePokemonFightAttribute(this._pokemonTemplate,level);
        }
        /// <summary>
        /// Combines a given template's race, individual and grow values with this entity's stored
        /// effort. After EvolveOnSuccess swaps _pokemonTemplate, the new species' values meet the
        /// pokemon's unchanged effort here.
        /// </summary>
        public PokemonAttribute CalculatePokemonFightAttribute(PokemonTemplate pokemonTemplate,uint level)
        {
            return new PokemonAttribute()
            {
                Hp=CalculateHpFightAttribute(pokemonTemplate.Hp, pokemonTemplate.IndividualHp, this._pokemonEntity.EffortAttributes.Hp, level, pokemonTemplate.GrowHp),
                Attack =CalculateFightAttribute(pokemonTemplate.Attack,
                    pokemonTemplate.IndividualAttack, this._pokemonEntity.EffortAttributes.Attack, 
                    level, pokemonTemplate.GrowAttack),
                Defense = CalculateFightAttribute(pokemonTemplate.Defense, pokemonTemplate.IndividualDefense,
                    this._pokemonEntity.EffortAttributes.Defense, 
                    level, pokemonTemplate.GrowDefense),
                SpAtk = CalculateFightAttribute(pokemonTemplate.SpAtk, pokemonTemplate.IndividualSpAtk,
                    this._pokemonEntity.EffortAttributes.SpAtk, level, pokemonTemplate.GrowSpAtk),
                SpDef = CalculateFightAttribute(pokemonTemplate.SpDef, pokemonTemplate.IndividualSpDef,
                    this._pokemonEntity.EffortAttributes.SpDef, level, pokemonTemplate.GrowSpDef),
                Speed = CalculateFightAttribute(pokemonTemplate.Speed, pokemonTemplate.IndividualSpeed,
                    this._pokemonEntity.EffortAttributes.Speed, level, pokemonTemplate.GrowSpeed)
            };
        }

        /// <summary>
        /// Takes the caller's effort values instead of the entity's, so a candidate effort set can
        /// be evaluated without changing the entity.
        /// </summary>
        public PokemonAttribute CalculatePokemonFightAttribute(uint level,PokemonAttribute effort)
        {
            return new PokemonAttribute()
            {
                Hp = CalculateHpFightAttribute(this._pokemonTemplate.Hp,
                    this._pokemonTemplate.IndividualHp, effort.Hp, level, this._pokemonTemplate.GrowHp),
                Attack = CalculateFightAttribute(this._pokemonTemplate.Attack,
                    this._pokemonTemplate.IndividualAttack, effort.Attack, level, this._pokemonTemplate.GrowAttack),
                Defense = CalculateFightAttribute(this._pokemonTemplate.Defense,
                    this._pokemonTemplate.IndividualDefense, effort.Defense, level, this._pokemonTemplate.GrowDefense),
                SpAtk = CalculateFightAttribute(this._pokemonTemplate.SpAtk,
                    this._pokemonTemplate.IndividualSpAtk, effort.SpAtk, level, this._pokemonTemplate.GrowSpAtk),
                SpDef = CalculateFightAttribute(this._pokemonTemplate.SpDef,
                    this._pokemonTemplate.IndividualSpDef, effort.SpDef, level, this._pokemonTemplate.GrowSpDef),
                Speed = CalculateFightAttribute(this._pokemonTemplate.Speed,
                    this._pokemonTemplate.IndividualSpeed, effort.Speed, level, this._pokemonTemplate.GrowSpeed)
            };
        }

        /// <summary>
        /// Besides returning the point for the given attribute, this overwrites the entity's
        /// PokemonFightPoint with it.
        /// </summary>
        public uint GetFightPoint(PokemonAttribute attribute)
        {

            return this._pokemonEntity.PokemonFightPoint = FightPointUtility.CalculatePokemonFightPoint(attribute.Hp, attribute.Attack,
                attribute.Defense, attribute.SpAtk, attribute.SpDef, attribute.Speed,this.GetSkillSlotCount(),
                this._pokemonEntity.SkillLevels);
        }

        #endregion

        internal bool IsMale()
        {
            return _pokemonEntity.IsMale;
        }

        internal bool NeedEquipment()
        {
            return _pokemonEntity.IsMale;
        }
        
        internal bool IsVariant()
        {
            return _pokemonEntity.Variant;
        }

        /// <summary>
        /// Locked when the IsLock flag is set or while the pokemon is still in its post-generation
        /// rest window. Most actions then return CanNotOperateWhenProtect.
        /// </summary>
        internal bool IsLockByGenerate(DateTime serverNow)
        {
            return _pokemonEntity.IsLock || InProtectTime(serverNow);
        }

        /// <summary>
        /// Only non-male pokemon get the rest window. They stay locked while GeneratePokemonTime
        /// plus RestTimeInHours is still after serverNow: with a 24-hour window, one generated at
        /// 08:00 unlocks at 08:00 the next day.
        /// </summary>
        private bool InProtectTime(DateTime serverNow)
        {
            return (!_pokemonEntity.IsMale) && (_pokemonEntity.GeneratePokemonTime.AddHours(CoreSetting.RestTimeInHours) >
                serverNow);
        }

        /// <summary>
        /// Static twin of the instance check, for pokemon without an operator of their own, such as
        /// the fuel pokemon in CanEvolve.
        /// </summary>
        internal static bool IsLockByGenerate(IPokemonEntity pokemon,DateTime serverNow)
        {
            return pokemon.IsLock || InProtectTime(pokemon, serverNow);
        }

        private static bool InProtectTime(IPokemonEntity pokemon,DateTime serverNow)
        {
            return (!pokemon.IsMale) && (pokemon.GeneratePokemonTime.AddHours(CoreSetting.RestTimeInHours) >
                serverNow);
        }

        /// <summary>
        /// True while CanGeneratePokemonCount is above GeneratePokemonCount.
        /// </summary>
        internal bool HasEnoughGenerateCount()
        {
            return _pokemonEntity.CanGeneratePokemonCount > _pokemonEntity.GeneratePokemonCount;
        }

        /// <summary>
        /// Checks the level requirement of the template for the current CanGeneratePokemonCount,
        /// not the next one.
        /// </summary>
        internal GameErrorCode RearchGenerateLevel()
        {
            var currentCanCount = _pokemonEntity.CanGeneratePokemonCount;
            var currentCanLevel = GenerateCountConfig.GetGenerateCountTemplate(currentCanCount);
            if (currentCanLevel.LevelLimited > _pokemonEntity.Level)
            {
                return GameErrorCode.GenerateLevelNotReach;
            }
            return GameErrorCode.Success;
        }

        /// <summary>
        /// Looks up the template for one more than the current count, so count 2 checks the
        /// template for 3. No template means the maximum was reached. Otherwise the level
        /// requirement and the real-money price apply, and the price comes back through
        /// useRealMoney for BuyGenerateCount.
        /// </summary>
        internal GameErrorCode CanBuyGenerateCount(PlayerOperator playerOperator,out uint useRealMoney)
        {
            useRealMoney = 0;
            var currentCanCount = (byte)(_pokemonEntity.CanGeneratePokemonCount+1);
            var currentCanLevel = GenerateCountConfig.GetGenerateCountTemplate(currentCanCount);
            if(currentCanLevel==null)
                return GameErrorCode.ReachMaxGenerateCount;
            if(currentCanLevel.LevelLimited>_pokemonEntity.Level)
            {
                return GameErrorCode.GenerateCountLevelLimited;
            }
            useRealMoney=currentCanLevel.ConsumeRealMoney;            
            return playerOperator.HaveEnoughRealMoney(currentCanLevel.ConsumeRealMoney);
        }

        /// <summary>
        /// Charges the amount CanBuyGenerateCount reported and raises CanGeneratePokemonCount by
        /// one. It checks nothing, so it relies on that call having returned Success.
        /// </summary>
        public void BuyGenerateCount(PlayerOperator playerOperator,uint useRealMoney)
        {
            playerOperator.UseRealMoney(useRealMoney, useRealMoney, LogEvents.RealMoneyChangeReasons.BuyGenerateCount, "","");
            this._pokemonEntity.CanGeneratePokemonCount++;
        }
    }
}
