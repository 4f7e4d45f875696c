/*
 * Applies a player's game rules to two entities: it checks and spends the two currencies, adds
 * experience with level-ups, manages the queue of fighting pokemons, tracks daily quick-fight and
 * stage-boss counters, and handles player skills and equipment. Most features come as a pair: a
 * Can... method that validates and returns a GameErrorCode, often with a computed cost, and an
 * action method that changes the entities. Most action methods do not repeat those checks.
 * Attribute changes go through ChangePlayerAttribute, which recomputes PlayerFightPoint through
 * CalculateFightPoint and reports the delta in an out parameter, while queue changes adjust the
 * separate FightPoint total. Daily counters reset lazily: the first check run on a new server day
 * zeroes the count and stamps the date.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Dalnolio.Pokemon.ServerClientShared.Core
{
    public class PlayerOperator : OperatorBase
    {
        /// <summary>
        /// Holds the per-player state changed here: currencies, attributes, the fight pokemon list,
        /// room id, daily counters, skills and equipment.
        /// </summary>
        private readonly IPlayerEntity _playerEntity;
        /// <summary>
        /// Holds the base record read and written here: id, template id, level, experience and the
        /// two totals FightPoint and PlayerFightPoint.
        /// </summary>
        private readonly IBasePlayerEntity _basePlayerEntiy;
        /// <summary>
        /// Supplies the skill level limits and game-money costs used by the skill checks.
        /// </summary>
        private readonly PlayerTemplate _playerTemplate;

        #region base properties

        /// <summary>
        /// Both entities must report IsClientEntity as true, or the constructor throws
        /// InvalidOperationException before any field is assigned.
        /// </summary>
        public PlayerOperator(IPlayerEntity playerEntity, IBasePlayerEntity basePlayerEntiy)
        {
            if (!playerEntity.IsClientEntity)
                throw new InvalidOperationException("Cannot use shared entities in Client.");

            if (!basePlayerEntiy.IsClientEntity)
                throw new InvalidOperationException("Cannot use shared entities in Client.");

            _playerEntity = playerEntity;
            _basePlayerEntiy = basePlayerEntiy;
            // Looks the template up once, by the base entity's template id, so later skill checks
            // reuse it.
            _playerTemplate = TemplateManager.FindTemplateFromCache<PlayerTemplate>(basePlayerEntiy.TemplateId);
        }

        public byte Level
        {
            get { return _basePlayerEntiy.Level; }
        }

        public byte VipLevel
        {
            get { return _basePlayerEntiy.VipLevel; }
        }

        public IPlayerEntity PlayerEntity
        {
            get { return _playerEntity; }
        }

        #endregion

        /// <summary>
        /// A balance equal to the amount passes, so a balance of 20 with a cost of 20 gives
        /// Success.
        /// </summary>
        public GameErrorCode HaveEnoughRealMoney(uint realDelata)
        {
            if (_playerEntity.RealMoney >= realDelata)
                return GameErrorCode.Success;

            return GameErrorCode.NotEnoughRealMoneyConsume;
        }

        /// <summary>
        /// Only realDelata changes the balance. rawDelata, additionalData and billId are only
        /// passed to the change log, which records positive deltas.
        /// </summary>
        public void IncreaseRealMoney(uint realDelata, uint rawDelata,
            LogEventTypes.RealMoneyChangeReasons reason, string additionalData = "", string billId = "")
        {
            _playerEntity.RealMoney += realDelata;
            Logger.LogRealMoneyChange(_basePlayerEntiy.Id, _playerEntity, reason,
                (int) realDelata, (int) rawDelata, additionalData, billId);
        }

        /// <summary>
        /// Clamps at zero instead of failing: a balance of 15 with a spend of 20 ends at 0. The log
        /// and the consume event still report the full -20, so run HaveEnoughRealMoney first when
        /// an exact balance matters.
        /// </summary>
        public void UseRealMoney(uint realDelata, uint rawDelata,
            LogEventTypes.RealMoneyChangeReasons reason, string additionalData = "", string billId = "")
        {
            if (_playerEntity.RealMoney < realDelata)
            {
                _playerEntity.RealMoney = 0;
            }
            else
            {
                _playerEntity.RealMoney -= realDelata;
            }

            Logger.LogRealMoneyChange(_basePlayerEntiy.Id, _playerEntity, reason,
                -(int)realDelata, -(int)rawDelata, additionalData, billId);

            ActivityEventHolder.FireConsumeRealMoneyEvent(_basePlayerEntiy, -(int)realDelata);
        }

        /// <summary>
        /// Same rule as HaveEnoughRealMoney, but for game money, with ulong amounts.
        /// </summary>
        public GameErrorCode HaveEnoughGameMoney(ulong realDelata)
        {
            if (_playerEntity.GameMoney >= realDelata)
                return GameErrorCode.Success;

            return GameErrorCode.NotEnoughGameMoney;
        }

        /// <summary>
        /// Adds realDelata to the balance and logs both deltas as positive longs; rawDelata only
        /// reaches the log.
        /// </summary>
        public void IncreaseGameMoney(ulong realDelata, ulong rawDelata,
            LogEventTypes.GameMoneyChangeReasons reason, string additionalData = "")
        {
            _playerEntity.GameMoney += realDelata;

            Logger.LogGameMoneyChange(_basePlayerEntiy.Id, _playerEntity, reason,
                (long)realDelata, (long)rawDelata, additionalData);
        }

        /// <summary>
        /// Clamps at zero like UseRealMoney. The log takes the negated amounts as long, while the
        /// consume event gets the amount cast to int.
        /// </summary>
        public void UseGameMoney(ulong realDelata, ulong rawDelata,
            LogEventTypes.GameMoneyChangeReasons reason, string additionalData = "")
        {
            if (_playerEntity.GameMoney < realDelata)
            {
                _playerEntity.GameMoney = 0;
            }
            else
            {
                _playerEntity.GameMoney -= realDelata;
            }

            Logger.LogGameMoneyChange(_basePlayerEntiy.Id, _playerEntity, reason,
                    -(long) realDelata, -(long) rawDelata, additionalData);

            ActivityEventHolder.FireConsumeGameMoneyEvent(_basePlayerEntiy, -(int)realDelata);
        }

        /// <summary>
        /// The outputs start at zero, so every early return reports no gain. Example: level 3 with
        /// exp 40, adding 100, where the caps are 80 at level 3 and 120 at level 4. The total of
        /// 140 exceeds 80, leaving 60 at level 4 with exp reset to 0. Then 60 fits under 120, so
        /// exp becomes 60, detaExp is 100 and detaLevel is 1.
        /// </summary>
        public void IncreasePlayerExperince(uint addExperience, out uint detaExp, out byte detaLevel,
            out int changeFightPoint)
        {
            detaExp = 0;
            detaLevel = 0;
            changeFightPoint = 0;

            // A player already at both the maximum level and the maximum experience gains nothing.
            if (PlayerConfig.RearchMaxLevelAndExperince(_basePlayerEntiy.Level, _basePlayerEntiy.Exp))
                return;

            uint orignalAdd = addExperience;
            byte levelOld = _basePlayerEntiy.Level;

            // The incoming amount and the stored experience are merged, and each level's cap is
            // then taken out of this total.
            addExperience += _basePlayerEntiy.Exp;//将新的经验加上当前的经验
            // A uint above int.MaxValue turns negative when cast to int; the assert below returns
            // with all outputs still zero in that case.
            int currentAddExpValue = (int) addExperience;

            if (!Logger.Assert(currentAddExpValue >= 0, String.Format("Exp to add Error {0}/{1}.", orignalAdd, _basePlayerEntiy.Exp)))
                return;
                
            //Process level-up
            while (currentAddExpValue > 0)
            {
                //1.得到当前经验值
                var playerLevelUp = PlayerConfig.GetPlayerLevelUpTemplate(_basePlayerEntiy.Level);
                // The cap comes from the template of the level the player is in before any
                // increment on this pass.
                uint currentLevelMaxExp = playerLevelUp.CurrentLevelMaxExp;

                //2. 用经验值与当前级别的需求经验值进行比较，如果比当前经验值少，进行设置
                if (currentAddExpValue <= currentLevelMaxExp)
                {
                    // A total equal to the cap still fits, so experience can sit exactly at the
                    // cap without levelling up; this sets the final exp and ends the loop.
                    _basePlayerEntiy.Exp = (uint) currentAddExpValue;   //设置当前经验值
                    currentAddExpValue = 0;
                    break;
                }

                //3. 当前经验值比需求的经验值多，则减去当前需求的经验值，从下一个等级开始判断是否升级
                if (!Logger.Assert(currentAddExpValue > 0, "Exp error."))
                    break; //Exp check error.

                int dbg = currentAddExpValue;
                // The part above the cap carries into the next level's check.
                currentAddExpValue -= (int) currentLevelMaxExp;

                if (!Logger.Assert(currentAddExpValue >= 0, "Exp not bigger than level exp?"))
                {
                    _basePlayerEntiy.Exp = (uint) dbg;
                    break;
                }

                //4. 升级啦~
                //4.1 已达到等级上限, 经验值也保持在最高值上
                if (PlayerConfig.RearchMaxLevel(_basePlayerEntiy.Level))
                {
                    // At the level limit, experience is pinned to the cap and the loop ends. The
                    // leftover stays in currentAddExpValue and is later subtracted from detaExp.
                    // Example: cap 500, exp 450, add 100 leaves 50 over, so detaExp is 50.
                    _basePlayerEntiy.Exp = currentLevelMaxExp;
                    break;
                }
                else //4.2 未达到等级上限
                {
                    // Experience restarts at 0 on the new level. The attribute gains come from
                    // playerLevelUp, the template of the level just left, because it was fetched
                    // before the increment.
                    _basePlayerEntiy.Exp = 0;   //经验置0
                    _basePlayerEntiy.Level++;   //提升等级

                    int detaFightPoint;

                    //增加属性 HP，Attack，Defense， SpAtk，SpDef，Speed，
                    ChangePlayerAttribute((int)playerLevelUp.Hp, (int)playerLevelUp.Attack, (int)playerLevelUp.Defense,
                        (int)playerLevelUp.SpAtk, (int)playerLevelUp.SpDef, (int)playerLevelUp.Speed, 0, 0, out detaFightPoint);

                    // Fight point deltas add up, so a gain of several levels reports their sum.
                    changeFightPoint += detaFightPoint;
                    ActivityEventHolder.FireLevelUpPlayerEvent(_basePlayerEntiy);
                }
            }
            // The leftover is clamped so the unsigned subtraction below reports only the
            // experience actually applied.
            if (currentAddExpValue < 0)
                currentAddExpValue = 0;

            detaExp = orignalAdd - (uint) currentAddExpValue;
            // Level is a byte, and the difference is taken from the level before the loop.
            detaLevel = (byte) (_basePlayerEntiy.Level - levelOld);
        }

        /// <summary>
        /// One slot per 5 levels, up to 6: level 12 gives 2, level 4 gives 0, and level 30 or more
        /// gives 6.
        /// </summary>
        public byte GetSlotCountByLevel(byte level)
        {
            if (level >= 30) return 6;

            if (level >= 25) return 5;

            if (level >= 20) return 4;

            if (level >= 15) return 3;

            if (level >= 10) return 2;

            if (level >= 5) return 1;

            return 0;
        }

        /// <summary>
        /// Returns the level that unlocks one slot more than count, the reverse of
        /// GetSlotCountByLevel: count 2 becomes 3, giving 15. Any count of 5 or more gives 30.
        /// </summary>
        public byte GetSlotCountLevelLimited(byte count)
        {
            count ++;
            switch (count)
            {
                case 1: return 5;
                case 2: return 10;
                case 3: return 15;
                case 4: return 20;
                case 5: return 25;
                case 6:
                default: return 30;
            }
        }

        /// <summary>
        /// slot must be a valid index into pokemons. The old pokemon is read before the entity is
        /// updated, and the fight point changes by the difference: new 900 and old 700 give +200.
        /// </summary>
        public void ChangePokemonInAttackQueueInSlot(byte slot, List<IPokemonEntity> pokemons,
            IPokemonEntity newPokemon, out int detaFightPoint)
        {
            IPokemonEntity oldPokemon = pokemons[slot];
            _playerEntity.UpdateFightPokemon(slot, newPokemon.Id);

            ChangeFightPointOrDefensePoint((int)(newPokemon.PokemonFightPoint - oldPokemon.PokemonFightPoint), out detaFightPoint);
        }

        /// <summary>
        /// Has no capacity check of its own; CanAddPokemonIntoAttackQueue is the guard for that.
        /// </summary>
        public void AddPokemonsInCurrentAttackQueue(IPokemonEntity pokemon, out int detaFightPoint)
        {
            _playerEntity.AddFightPokemon(pokemon.Id);
            ChangeFightPointOrDefensePoint((int)pokemon.PokemonFightPoint, out detaFightPoint);
        }

        /// <summary>
        /// The queue is full once its count reaches the slot count for the level. At level 12 there
        /// are 2 slots, so 2 pokemons already block a third.
        /// </summary>
        public GameErrorCode CanAddPokemonIntoAttackQueue()
        {
            if (_playerEntity.FightPokemons.Count >= GetSlotCountByLevel(_basePlayerEntiy.Level))
                return GameErrorCode.CanNotAddPokemonsInFightQueue;

            return GameErrorCode.Success;
        }

        /// <summary>
        /// Only a pokemon in the fight queue changes FightPoint. The defense output is always 0
        /// here.
        /// </summary>
        public void ChangeFightPoint(Guid pokemonId, int fighpointChange, out int detaPlayerFightPoint, 
            out int detaPlayerDefenseFightPoint)
        {
            detaPlayerFightPoint = 0;
            detaPlayerDefenseFightPoint = 0;

            if (_playerEntity.FightPokemons.Contains(pokemonId))    //改变FightPoint
            {
                detaPlayerFightPoint = fighpointChange;
                ChangeFightPoint(fighpointChange);
            }
        }

        /// <summary>
        /// Reports the applied delta unchanged and applies it to FightPoint.
        /// </summary>
        private void ChangeFightPointOrDefensePoint(int fighpointChange, out int detaFightPoint)
        {
            detaFightPoint = fighpointChange;
            ChangeFightPoint(detaFightPoint);
        }

        /// <summary>
        /// The signed delta is added and the result stored as uint: 500 plus -200 gives 300.
        /// </summary>
        private void ChangeFightPoint(int changeFightPoint)
        {
            _basePlayerEntiy.FightPoint = (uint) (changeFightPoint + _basePlayerEntiy.FightPoint);
        }

        /// <summary>
        /// A GenerateRoomId of 0 means no room. The next method uses the same rule, negated.
        /// </summary>
        internal bool HasEnterOrCreateRoom()
        {
            return _playerEntity.GenerateRoomId != 0;
        }

        internal bool CanCreateGenerateRoom()
        {
            return _playerEntity.GenerateRoomId == 0;
        }

        /// <summary>
        /// Also true for roomId 0 when the player is in no room.
        /// </summary>
        internal bool HasEnterTheRoom(UInt64 roomId)
        {
            return _playerEntity.GenerateRoomId == roomId;
        }

        internal Guid GetPlayerId()
        {
            return _basePlayerEntiy.Id;
        }

        /// <summary>
        /// Checks run in this order: level limit, daily reset, VIP daily count, then the real-money
        /// price of the next use.
        /// </summary>
        public GameErrorCode CanQuickFight(VipTemplate vipTemplate, DateTime serverTimeToday)
        {
            if (_basePlayerEntiy.Level < CoreSetting.QuickFightLevelLimited)
                return GameErrorCode.LevelLimitedForQuickFight;
            // Only the date part is compared, so the counter resets once per server day. The reset
            // is written to the entity even when a later check fails.
            serverTimeToday = serverTimeToday.Date;
            if (_playerEntity.LastUseQuickFightTime.Date < serverTimeToday)
            {
                _playerEntity.UseQuickFightCount = 0;
                _playerEntity.LastUseQuickFightTime = serverTimeToday;
            }
            if (_playerEntity.UseQuickFightCount >= vipTemplate.BuyFastFightCount)
            {
                return GameErrorCode.VipLevelLimitedForQuickFight;
            }
            return HaveEnoughRealMoney(QuickFightMoney());
        }

        /// <summary>
        /// The price grows with today's uses and the first use is free: after 3 uses the next costs
        /// 60. The count is not changed here.
        /// </summary>
        public uint QuickFightMoney()
        {
            return (uint)(20 * _playerEntity.UseQuickFightCount);
        }

        /// <summary>
        /// leftCount is computed before any early return, so it is set on every path after the
        /// stage check. Example: with 3 free fights, 5 buyable and 4 fights today, 1 paid fight has
        /// been used and leftCount is 4.
        /// </summary>
        public GameErrorCode CanSweepStageBoss(byte num, VipTemplate vipTemplate, out uint useRealMoney,
            DateTime serverTimeToday, out int leftCount)
        {
            useRealMoney = 0;
            leftCount = 0;
            // The stage must be strictly below MaxStageNum, while CanFightWithStageBoss also
            // accepts num equal to it.
            if (num >= _playerEntity.MaxStageNum)  //通关未检查
                return GameErrorCode.NoWinTheBossOfTheStage;
            serverTimeToday = serverTimeToday.Date;
            if (_playerEntity.FightWithStageBossTime.Date < serverTimeToday)
            {
                _playerEntity.FightWithBossCount = 0;
                _playerEntity.FightWithStageBossTime = serverTimeToday;
            }
            int tempLeftFightCount = _playerEntity.FightWithBossCount - CoreSetting.FreeFightWithBossCount;
            tempLeftFightCount = tempLeftFightCount < 0 ? 0 : tempLeftFightCount;
            leftCount = vipTemplate.BuyFightWithBossCount - tempLeftFightCount;
            // A bought but unused fight is used before free ones and costs nothing at this point.
            if (_playerEntity.UnusedBuyFightWithStageBossCount > 0) //有已经购买但未执行挑战Boss次数
            {
                return GameErrorCode.Success;
            }
            if (_playerEntity.FightWithBossCount < CoreSetting.FreeFightWithBossCount) //有免费挑战次数
            {
                return GameErrorCode.Success;
            }
            else
            {
                // Paid fights used today have reached the VIP allowance, so no more can be bought.
                if (tempLeftFightCount >= vipTemplate.BuyFightWithBossCount) //这天挑战次数已用完
                {
                    return GameErrorCode.HavenoFightCountFightWithBoss;
                }
                else
                {
                    if (_playerEntity.FightWithBossCount >= CoreSetting.FreeFightWithBossCount) //没有免费挑战次数
                    {
                        // One bought fight costs RealMoneyForBuyFightWithBoss, which the caller
                        // gets through useRealMoney and checks against the balance below.
                        useRealMoney =
                            CoreSetting.RealMoneyForBuyFightWithBoss;
                    }
                }
                return HaveEnoughRealMoney(useRealMoney);
            }
        }

        public GameErrorCode CanFightWithStageBoss(byte num)
        {
            if (num > _playerEntity.MaxStageNum)
                return GameErrorCode.NoWinTheBossOfTheStage;

            return GameErrorCode.Success;
        }

        /// <summary>
        /// Returns the free fights left plus the bought unused ones: 3 free with 1 used and 2
        /// unused bought gives 2 + 2 = 4.
        /// </summary>
        public int LeftRefreeCount(DateTime serverTimeToday)
        {
            serverTimeToday = serverTimeToday.Date;
            if (_playerEntity.FightWithStageBossTime.Date < serverTimeToday)
            {
                _playerEntity.FightWithBossCount = 0;
                _playerEntity.FightWithStageBossTime = serverTimeToday;
            }
            int leftFreeFightCount = CoreSetting.FreeFightWithBossCount - _playerEntity.FightWithBossCount;
            leftFreeFightCount = leftFreeFightCount > 0 ? leftFreeFightCount : 0;
            return leftFreeFightCount + _playerEntity.UnusedBuyFightWithStageBossCount;
        }

        /// <summary>
        /// Returns the remaining buyable fights for today, the same figure CanSweepStageBoss gives
        /// as leftCount.
        /// </summary>
        public int LeftBuyFightCount(VipTemplate vipTemplate, DateTime serverTimeToday)
        {
            serverTimeToday = serverTimeToday.Date;
            if (_playerEntity.FightWithStageBossTime.Date < serverTimeToday)
            {
                _playerEntity.FightWithBossCount = 0;
                _playerEntity.FightWithStageBossTime = serverTimeToday;
            }
            int tempLeftFightCount = _playerEntity.FightWithBossCount - CoreSetting.FreeFightWithBossCount;
            tempLeftFightCount = tempLeftFightCount <= 0 ? 0 : tempLeftFightCount;
            return vipTemplate.BuyFightWithBossCount - tempLeftFightCount;
        }

        /// <summary>
        /// Records one fight: a free one first, then a bought unused one, and otherwise a paid one.
        /// No money is charged here.
        /// </summary>
        public void SweepFightWinBoss()
        {
            if (_playerEntity.FightWithBossCount < CoreSetting.FreeFightWithBossCount)
            {
                _playerEntity.FightWithBossCount += 1;
                return;
            }
            if (_playerEntity.UnusedBuyFightWithStageBossCount > 0)
            {
                _playerEntity.UnusedBuyFightWithStageBossCount -= 1;
                return;
            }
            _playerEntity.FightWithBossCount += 1;
            return;
        }

        public bool IsInFight(Guid id)
        {
            return _playerEntity.FightPokemons.Contains(id);
        }

        /// <summary>
        /// The checks run in order: skill not yet known, listed in the template, level reached. The
        /// cost comes from ConsumeGameMoneyOfSkill, whose indexer needs the same key as
        /// LevelLimitOfSkill.
        /// </summary>
        public GameErrorCode CanLearnPlayerSkill(string skillId, out ulong consumeGameMoney)
        {
            consumeGameMoney = 0;
            if (_playerEntity.PlayerSkills.ContainsKey(skillId))
            {
                return GameErrorCode.AlreadyHavePlayerSkill;
            }
            if (!_playerTemplate.LevelLimitOfSkill.ContainsKey(skillId))
            {
                return GameErrorCode.NoSkillId;
            }
            if (_playerTemplate.LevelLimitOfSkill[skillId] > _basePlayerEntiy.Level)
            {
                return GameErrorCode.NoPlayerLevelForLearnPlayerSkill;
            }
            consumeGameMoney = _playerTemplate.ConsumeGameMoneyOfSkill[skillId];
            return HaveEnoughGameMoney(consumeGameMoney);
        }

        /// <summary>
        /// Spends the cost, adds the skill, then recomputes PlayerFightPoint and discards the
        /// delta.
        /// </summary>
        public void LearnPlayerSkill(string skillId, ulong consumeGameMoney)
        {
            UseGameMoney(consumeGameMoney, consumeGameMoney, LogEventTypes.GameMoneyChangeReasons.LearnPlayerSkill);
            _playerEntity.AddOrUpdateSkill(skillId);
            PlayerSkillChange();
        }

        /// <summary>
        /// A skill's level may not reach the player's level or the template's MaxLevel. The cost is
        /// PlayerLevelUpParameter times the current skill level, so parameter 100 at level 3 costs
        /// 300.
        /// </summary>
        public GameErrorCode CanLevelUpPlayerSkill(string skillId, out ulong consumeGameMoney)
        {
            consumeGameMoney = 0;
            if (!_playerEntity.PlayerSkills.ContainsKey(skillId))
            {
                return GameErrorCode.HaveNoPlayerSkill;
            }
            if (!_playerTemplate.LevelLimitOfSkill.ContainsKey(skillId))
            {
                return GameErrorCode.NoSkillId;
            }
            PokemonSkillTemplate template = TemplateManager.FindTemplateFromCache<PokemonSkillTemplate>(skillId);
            if (template == null)
            {
                return GameErrorCode.NotFoundTemplate;
            }
            byte level = _playerEntity.PlayerSkills[skillId];
            if (level >= _basePlayerEntiy.Level)
            {
                return GameErrorCode.NoPlayerLevelForLevelUpPlayerSkill;
            }
            if (level >= template.MaxLevel)
            {
                return GameErrorCode.MaxLevelOfPlayerSkill;
            }
            consumeGameMoney = (ulong)template.PlayerLevelUpParameter * level;
            return HaveEnoughGameMoney(consumeGameMoney);
        }

        /// <summary>
        /// Only spends the money. The skill is raised in LevelUpPlayerSkillOnSuccess, and the fight
        /// point is recomputed by PlayerSkillChange.
        /// </summary>
        public void LevelUpPlayerSkill(ulong consumeGameMoney)
        {
            UseGameMoney(consumeGameMoney, consumeGameMoney, LogEventTypes.GameMoneyChangeReasons.LevelUpPlayerSkill);
        }

        public void LevelUpPlayerSkillOnSuccess(string skillId)
        {
            _playerEntity.AddOrUpdateSkill(skillId);
        }

        /// <summary>
        /// Recomputes PlayerFightPoint from the current attributes and skills and discards the
        /// delta.
        /// </summary>
        public void PlayerSkillChange()
        {
            int changeFightPoint;
            CalculateFightPoint(out changeFightPoint);
        }

        /// <summary>
        /// The inventory must have room for one item, and the part's slot must be occupied.
        /// </summary>
        public GameErrorCode CanRemoveEquipment<T>(IPlayerEquipmentInventoryEntity<T> equipmentInventory, PlayerEquipmentPart part) where T : IPlayerEquipmentEntity
        {
            if(equipmentInventory.IsFull(1))
            return GameErrorCode.EquipmentInventoryFullToEquipmented;

            if (!_playerEntity.ContainsPlayerEquipment(part))
                return GameErrorCode.CanNotFindEquipment;

            return GameErrorCode.Success;
        }

        /// <summary>
        /// The slot is cleared and the item returned to the inventory first. IsEquipped is set
        /// false before EquimentChangeAfter, which makes that method subtract the relic values.
        /// </summary>
        public void RemoveEquipment<T>(IPlayerEquipmentInventoryEntity<T> equipmentInventory, PlayerEquipmentPart part, T removeEquipment, out int detaFightPoint) where T : IPlayerEquipmentEntity
        {
            _playerEntity.DeletePlayerEquipments(part);
            equipmentInventory.AddEquipment(removeEquipment.Id, removeEquipment, LogEventTypes.PlayerEquipmentChangeReason.PlayerEquipmentRemove);
            removeEquipment.IsEquipped = false;

            PokemonAttribute playerEquipmentTotalAttribute = PlayerEquipmentUtility.GetPlayerEquipmentTotalAttribute(removeEquipment);
            ChangePlayerAttribute(-(int)playerEquipmentTotalAttribute.Hp,
                -(int)playerEquipmentTotalAttribute.Attack, -(int)playerEquipmentTotalAttribute.Defense,
                -(int)playerEquipmentTotalAttribute.SpAtk, -(int)playerEquipmentTotalAttribute.SpDef,
                -(int)playerEquipmentTotalAttribute.Speed, -(int)playerEquipmentTotalAttribute.Critical,
                -(int)playerEquipmentTotalAttribute.AvoidCritical, out detaFightPoint);
            EquimentChangeAfter(removeEquipment);
        }

        /// <summary>
        /// Succeeds only when the part's slot is empty and the template's part matches the
        /// requested part.
        /// </summary>
        public GameErrorCode CanAddEquipment<T>(T playerEquipment, PlayerEquipmentPart part) where T : IPlayerEquipmentEntity
        {
            PlayerEquipmentTemplate template =
                TemplateManager.FindTemplateFromCache<PlayerEquipmentTemplate>(playerEquipment.TemplateId);
            if (!_playerEntity.ContainsPlayerEquipment(part))
            {
                if (template.Part == part)
                {
                    return GameErrorCode.Success;
                }
                else
                {
                    return GameErrorCode.PlayerEquipmentPartDifferent;
                }
            }
            return GameErrorCode.CanNotAddInplayerEquipmentSlot;
        }

        /// <summary>
        /// IsEquipped is set to true before EquimentChangeAfter so that the relic values are added.
        /// The item leaves the inventory only after the attributes are applied.
        /// </summary>
        public void AddEquipment<T>(IPlayerEquipmentInventoryEntity<T> equipmentInventory, T playerEquipment, PlayerEquipmentPart part, out int detaFightPoint) where T : IPlayerEquipmentEntity
        {
            _playerEntity.AddOrUpdatePlayerEquipments(part, playerEquipment);
            playerEquipment.IsEquipped = true;
            PokemonAttribute playerEquipmentTotalAttribute = PlayerEquipmentUtility.GetPlayerEquipmentTotalAttribute(playerEquipment);
            ChangePlayerAttribute((int)playerEquipmentTotalAttribute.Hp, (int)playerEquipmentTotalAttribute.Attack,
                (int)playerEquipmentTotalAttribute.Defense, (int)playerEquipmentTotalAttribute.SpAtk,
                (int)playerEquipmentTotalAttribute.SpDef, (int)playerEquipmentTotalAttribute.Speed,
                (int)playerEquipmentTotalAttribute.Critical,
                (int)playerEquipmentTotalAttribute.AvoidCritical, out detaFightPoint);
            equipmentInventory.DeleteEquipment(playerEquipment.Id, LogEventTypes.PlayerEquipmentChangeReason.PlayerEquipmentAdd);
            EquimentChangeAfter(playerEquipment);
        }

        /// <summary>
        /// The slot must be occupied, the part must match, and the item must differ from the one
        /// equipped; the same id gives NoPokemonEquipmentChange.
        /// </summary>
        public GameErrorCode CanChangeEquipment<T>(T playerEquipment, PlayerEquipmentPart part) where T : IPlayerEquipmentEntity
        {
            PlayerEquipmentTemplate template =
                TemplateManager.FindTemplateFromCache<PlayerEquipmentTemplate>(playerEquipment.TemplateId);
            if (_playerEntity.ContainsPlayerEquipment(part))
            {
                if (template.Part == part)
                {
                    if (_playerEntity.GetPlayerEquiment(part) == playerEquipment.Id)
                    {
                        return GameErrorCode.NoPokemonEquipmentChange;
                    }
                    return GameErrorCode.Success;
                }
                else
                {
                    return GameErrorCode.PlayerEquipmentPartDifferent;
                }
            }
            else
            {
                return GameErrorCode.CanNotFindEquipment;
            }
        }

        /// <summary>
        /// Swaps the two items between the inventory and the slot and applies only the attribute
        /// difference: a new Hp of 120 over an old 100 gives +20. Both flags are set before the
        /// relic updates, which remove the old item's relics and add the new one's.
        /// </summary>
        public void ChangeEquipment<T>(IPlayerEquipmentInventoryEntity<T> equipmentInventory, T newPlayerEquipment, T oldPlayerEquipment, PlayerEquipmentPart part, out int detaFightPoint) where T : IPlayerEquipmentEntity
        {
            equipmentInventory.DeleteEquipment(newPlayerEquipment.Id, LogEventTypes.PlayerEquipmentChangeReason.PlayerEquipmentChange);
            _playerEntity.AddOrUpdatePlayerEquipments(part, newPlayerEquipment);

            equipmentInventory.AddEquipment(oldPlayerEquipment.Id, oldPlayerEquipment,
                LogEventTypes.PlayerEquipmentChangeReason.PlayerEquipmentChange);
            oldPlayerEquipment.IsEquipped = false;
            newPlayerEquipment.IsEquipped = true;

            PokemonAttribute oldPokemonAttribute = PlayerEquipmentUtility.GetPlayerEquipmentTotalAttribute(oldPlayerEquipment);
            PokemonAttribute newPokemonAttribute = PlayerEquipmentUtility.GetPlayerEquipmentTotalAttribute(newPlayerEquipment);

            ChangePlayerAttribute((int) (newPokemonAttribute.Hp - oldPokemonAttribute.Hp),
                (int)(newPokemonAttribute.Attack - oldPokemonAttribute.Attack),
                (int)(newPokemonAttribute.Defense - oldPokemonAttribute.Defense),
                (int)(newPokemonAttribute.SpAtk - oldPokemonAttribute.SpAtk),
                (int)(newPokemonAttribute.SpDef - oldPokemonAttribute.SpDef),
                (int)(newPokemonAttribute.Speed - oldPokemonAttribute.Speed),
                (int)(newPokemonAttribute.Critical - oldPokemonAttribute.Critical),
                (int)(newPokemonAttribute.AvoidCritical - oldPokemonAttribute.AvoidCritical),
                 out detaFightPoint);
            EquimentChangeAfter(oldPlayerEquipment);
            EquimentChangeAfter(newPlayerEquipment);
        }

        /// <summary>
        /// The sign depends on IsEquipped, so callers set that flag first. Each relic value is cast
        /// to short before it is applied.
        /// </summary>
        private void EquimentChangeAfter<T>(T playerEquipment) where T : IPlayerEquipmentEntity
        {
            Dictionary<string, RelicAttribute>.ValueCollection values = playerEquipment.RelicAttributes.Values;

            foreach (RelicAttribute attribute in values)
            {
                RelicAttributeTemplate template = TemplateManager.FindTemplateFromCache<RelicAttributeTemplate>(attribute.TemplateId);
                if (playerEquipment.IsEquipped)
                {
                    ChangeEquipmentRelicsState(template.Type, (short)attribute.AttributeValue);
                }
                else
                {
                    ChangeEquipmentRelicsState(template.Type, (short) (-(short) attribute.AttributeValue));
                }
            }
        }

        /// <summary>
        /// Each delta is added to the current value and stored as uint, so Hp 300 with -50 becomes
        /// 250. PlayerFightPoint is then recomputed and its change reported.
        /// </summary>
        public void ChangePlayerAttribute(int detaHp, int detaAttack, int detaDefense, int detaSpAtk, int detaSpDef, int detaSpeed, int detaCritical, int detaAvoidCritical, out int changeFightPoint)
        {
            _playerEntity.SetPlayerAttribute((uint) (_playerEntity.PlayerAttribute.Hp + detaHp),
                (uint) (_playerEntity.PlayerAttribute.Attack + detaAttack),
                (uint) (_playerEntity.PlayerAttribute.Defense + detaDefense),
                (uint) (_playerEntity.PlayerAttribute.SpAtk + detaSpAtk),
                (uint) (_playerEntity.PlayerAttribute.SpDef + detaSpDef),
                (uint) (_playerEntity.PlayerAttribute.Speed + detaSpeed),
                (uint) (_playerEntity.PlayerAttribute.Critical + detaCritical),
                (uint) (_playerEntity.PlayerAttribute.AvoidCritical + detaAvoidCritical));
            CalculateFightPoint(out changeFightPoint);
        }

        /// <summary>
        /// Same as the overload above, but the deltas come from a PokemonAttributeChanges value.
        /// </summary>
        public void ChangePlayerAttribute(PokemonAttributeChanges changes, out int changeFightPoint)
        {
            _playerEntity.SetPlayerAttribute((uint)(_playerEntity.PlayerAttribute.Hp + changes.Hp),
                (uint)(_playerEntity.PlayerAttribute.Attack + changes.Attack),
                (uint)(_playerEntity.PlayerAttribute.Defense + changes.Defense),
                (uint)(_playerEntity.PlayerAttribute.SpAtk + changes.SpAtk),
                (uint)(_playerEntity.PlayerAttribute.SpDef + changes.SpDef),
                (uint)(_playerEntity.PlayerAttribute.Speed + changes.Speed),
                (uint)(_playerEntity.PlayerAttribute.Critical + changes.Critical),
                (uint)(_playerEntity.PlayerAttribute.AvoidCritical + changes.AvoidCritical));
            CalculateFightPoint(out changeFightPoint);
        }

        public void ChangeEquipmentRelicsState(RelicAttributeType type, short detaValue)
        {
            _playerEntity.ChangeRelics(type, detaValue);
        }

        /// <summary>
        /// The delta is the new total minus the old: 1200 to 1350 gives 150. A drop from 1350 to
        /// 1200 wraps as uint and, cast to int, gives -150.
        /// </summary>
        private void CalculateFightPoint(out int changeFightPoint)
        {
            uint oldFightPoint = _basePlayerEntiy.PlayerFightPoint;
            _basePlayerEntiy.PlayerFightPoint = FightPointUtility.CalculatePlayerFightPoint(_playerEntity.PlayerAttribute, _playerEntity.PlayerSkills);
            changeFightPoint = (int)(_basePlayerEntiy.PlayerFightPoint - oldFightPoint);
        }
    }
}
