/*
 * Rules for entering, fighting, auto-fighting and sweeping the destiny tower against one tower
 * entity. The check methods only read state; SweepDestinyTower writes it. When the last sweep fell
 * on an earlier day, it resets the daily counters, so the first sweep of each day is free and each
 * further sweep costs diamonds that rise with the number already bought. A caller runs
 * CheckCanSweepDestinyTower before SweepDestinyTower, and the sweep works out the charge again
 * from the entity rather than taking the check's flag.
 */
using System;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Dalnolio.Pokemon.ServerClientShared.Core
{
    public class DestinyTowerOperator : OperatorBase
    {
        private readonly IDestinyTowerEntity _entity;

        public DestinyTowerOperator(IDestinyTowerEntity entity)
        {
            if (!entity.IsClientEntity) throw new InvalidOperationException("Cannot use shared entities in Client.");
            _entity = entity;
        }

        /// <summary>
        /// 检查能否进入命运之塔
        /// </summary>
        /// <param name="playerOperator">玩家数据</param>
        /// <returns>是否满足等级需求</returns>
        public static GameErrorCode CheckCanEnterDestinyTower(PlayerOperator playerOperator)
        {
            //玩家等级是否有达到开启条件
            if (playerOperator.Level < CoreSetting.OpenDestinyTowerLevel)
            {
                return GameErrorCode.LevelNotOpenDestinyTower;
            }

            return GameErrorCode.Success;
        }

        /// <summary>
        /// 检查能否挑战命运之塔Boss
        /// </summary>
        /// <param name="playerOperator">玩家数据</param>
        /// <param name="layer">当前战斗的层数</param>
        /// <param name="serverTime">服务器时间</param>
        /// <returns>错误代码(检查玩家等级 CD时间)</returns>
        public GameErrorCode CheckCanFightWithDestinyTowerBoss(PlayerOperator playerOperator, byte layer, DateTime serverTime)
        {
            //玩家等级是否有达到开启条件
            if (playerOperator.Level < CoreSetting.OpenDestinyTowerLevel)
            {
                return GameErrorCode.LevelNotOpenDestinyTower;
            }

            //检查是否在 CD时间中
            if ((serverTime - _entity.LastFightWithBossTime).TotalMinutes < CoreSetting.DestinyTowerCD)
            {
                // Fractional minutes count, so 29.9 minutes since the last boss fight is still
                // inside a 30-minute cooldown.
                return GameErrorCode.InDestinyTowerFightCD;
            }

            return GameErrorCode.Success;
        }

        /// <summary>
        /// 检查是否能自动挑战命运之塔Boss
        /// </summary>
        /// <param name="playerOperator">玩家数据</param>
        /// <returns>错误代码(检查玩家等级 VIP等级 是否已经无法自动挑战)</returns>
        public GameErrorCode CheckCanAutoFightWithDestinyTowerBoss(PlayerOperator playerOperator)
        {
            //玩家等级是否有达到开启条件
            if (playerOperator.Level < CoreSetting.OpenDestinyTowerLevel)
            {
                return GameErrorCode.LevelNotOpenDestinyTower;
            }

            //检查VIP等级
            if (playerOperator.VipLevel < CoreSetting.VipLevelConditionOfAutoFightWithDestinyTowerBoss)
            {
                return GameErrorCode.BuyFlushDestinyTowerCountExceed;
            }

            //检查是否已经是最高层数
            if (_entity.Layer == CoreSetting.MaxDestinyTowerLayer)
            {
                // Only the exact top layer blocks auto-fighting.
                return GameErrorCode.CanNotAutoFightWithLastDestinyTowerBoss;
            }

            return GameErrorCode.Success;
        }

        /// <summary>
        /// 检查能否扫荡命运之塔
        /// </summary>
        /// <param name="playerOperator">玩家数据</param>
        /// <param name="vipTemplate">Vip模板数据</param>
        /// <param name="serverTime">服务器时间</param>
        /// <param name="needBuySweepCount">是否需要购买扫荡次数</param>
        /// <returns>错误代码(检查已通关层数 玩家等级 Vip重置次数 扫荡次数 钻石够不够)</returns>
        public GameErrorCode CheckCanSweepDestinyTower(PlayerOperator playerOperator, VipTemplate vipTemplate, DateTime serverTime, out bool needBuySweepCount)
        {
            needBuySweepCount = false;

            //检查 已通关的层数
            if (_entity.Layer < CoreSetting.SweepDestinyTowerLayerLimit)
            {
                // The layer is tested before the level, so a player failing both gets this error.
                return GameErrorCode.PassLayerNotEnoughToSweepDestinyTower;
            }

            //检查等级
            if (playerOperator.Level < CoreSetting.OpenDestinyTowerLevel)
            {
                return GameErrorCode.LevelNotOpenDestinyTower;
            }

            //检查当天的扫荡次数
            if (_entity.LastSweepTime.Date >= serverTime.Date && _entity.SweepCount > 0)
            {
                //检查当天购买的扫荡次数
                if (_entity.BuySweepCount >= vipTemplate.ResetDestinyTowerCount)
                {
                    // Reached when a sweep already happened today, so the free one is gone and the
                    // bought count is held to the VIP template's limit. A last sweep on an earlier
                    // day skips this branch, even though the counters are only reset by
                    // SweepDestinyTower.
                    return GameErrorCode.BuyFlushDestinyTowerCountExceed;
                }

                //有购买次数,则说明已经不是免费使用
                needBuySweepCount = true;

                // The result is the diamond check for the next bought sweep's price.
                return playerOperator.HaveEnoughRealMoney(RealMoneyOfBuySweepCount);
            }

            return GameErrorCode.Success;
        }

        /// <summary>
        /// 使用扫荡命运之塔
        /// </summary>
        /// <param name="playerOperator">玩家数据</param>
        /// <param name="serverTime">服务器时间</param>
        /// <param name="decreaseRealMoney">减少的钻石数量</param>
        public void SweepDestinyTower(PlayerOperator playerOperator, DateTime serverTime, out uint decreaseRealMoney)
        {
            // Stays 0 when the sweep is the free one of the day.
            decreaseRealMoney = 0;

            //检查当天的扫荡次数
            if (_entity.LastSweepTime.Date < serverTime.Date)
            {
                // On a new day the counters restart, and the stored time is truncated to midnight.
                _entity.SweepCount = 0;
                _entity.LastSweepTime = serverTime.Date;
                _entity.BuySweepCount = 0;
            }
            
            //已有扫荡次数,则需要购买
            if (_entity.SweepCount > 0)
            {
                //扣除购买的钻石
                decreaseRealMoney = RealMoneyOfBuySweepCount;
                // The price is read before BuySweepCount rises, so the first bought sweep of a day
                // costs 150 and the second 300.
                playerOperator.UseRealMoney(decreaseRealMoney, decreaseRealMoney, LogEventTypes.RealMoneyChangeReasons.BuyFlushDestinyTower);

                //购买次数+1
                _entity.BuySweepCount += 1;
            }

            //扫荡次数+1
            _entity.SweepCount += 1;
        }

        /// <summary>
        /// 每次扫荡花的钻石个数
        /// </summary>
        public uint RealMoneyOfBuySweepCount
        {
            get
            { 
                // The price is 150 times one more than the sweeps bought today: 0 bought gives
                // 150, 2 bought gives 450.
                return (_entity.BuySweepCount + 1u) *150;
            }
        }
    }
}
