/*
 * Rules for arena challenges between players. A caller first runs the level check, then
 * CheckCanFightWithPlayer, which decides whether today's free fights are used up and a bought
 * fight is needed. Its out flag is then passed to FightWithPlayer. FightWithPlayer either charges
 * real money (diamonds) and raises the bought-fight count, or raises the free-fight count on the
 * wrapped arena entity.
 */
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using System;
using Dalnolio.Pokemon.ServerClientShared.Templates;

namespace Dalnolio.Pokemon.ServerClientShared.Core
{
    public class ArenaOperator : OperatorBase
    {
        private IArenaEntity _arenaEntity;

        public ArenaOperator(IArenaEntity arenaEntity)
        {
            if (!arenaEntity.IsClientEntity) throw new InvalidOperationException("Cannot use shared entities in Client.");
            this._arenaEntity = arenaEntity;
        }

        /// <summary>
        /// Only the player's level is compared with the configured arena opening level; no entity
        /// state is read, so the method is static.
        /// </summary>
        public static GameErrorCode CheckCanEnterArena(PlayerOperator player)
        {
            //玩家的等级是否有达到竞技场开启条件
            if (player.Level < CoreSetting.ArenaOpenConditionLevel)
            {
                return GameErrorCode.LevelNotOpenArena;
            }

            return GameErrorCode.Success;
        }

        //检查玩家能否挑战其它玩家
        public GameErrorCode CheckCanFightWithPlayer(PlayerOperator player, VipTemplate vipTemplate, out bool needCostRealMoney)
        {
            // Cleared first so every early return reports that no charge is due.
            needCostRealMoney = false;

            //检查等级
            if (player.Level < CoreSetting.ArenaOpenConditionLevel)
            {
                return GameErrorCode.LevelNotOpenArena;
            }

            //检查当天的免费挑战次数
            if (_arenaEntity.FightCountOfToday >= CoreSetting.MaxFreeFightWithPlayerCount)
            {
                //检查当天购买的挑战次数
                if (_arenaEntity.BuyFightCountOfToday >= vipTemplate.BuyArenaFightCount)
                {
                    //和 VIP 等级绑定
                    return GameErrorCode.BuyArenaFightCountExceed;
                }

                //检查购买的价格是否够
                uint cost = BuyFightCountCost;
                // Reached only when the free fights are used up and the VIP template still allows
                // another purchase; the price is the configured per-fight cost.
                GameErrorCode costRealMoneyResult = player.HaveEnoughRealMoney(cost);
                if (costRealMoneyResult != GameErrorCode.Success)
                {
                    return costRealMoneyResult;
                }

                // True only when a bought fight is both allowed and affordable.
                needCostRealMoney = true;
            }

            return GameErrorCode.Success;
        }


        /// <summary>
        /// 计算战胜某排名的玩家所能获得的荣誉
        /// </summary>
        /// <param name="rank">玩家的排名</param>
        /// <param name="minuteCount">玩家战斗的时间</param>
        public static uint CalculateHonor(int rank, double minuteCount)
        {            
            // Honor grows with fight minutes and shrinks slowly as rank grows: rank 1 for 10
            // minutes gives 1.6 × 1 × 10 = 16, and the cast to uint drops any fraction.
            return (uint)(1.6 * Math.Pow(rank, -0.028) * minuteCount);
        }

        /// <summary>
        /// 每次挑战花的钻石个数，从服务器配置中读取
        /// </summary>
        public uint BuyFightCountCost
        {
            get { return CoreSetting.BuyFightCountCost; }
        }

        /// <summary>
        /// Applies the choice made by CheckCanFightWithPlayer without checking it again; the out
        /// values report what changed, and each increase is 0 or 1.
        /// </summary>
        public void FightWithPlayer(PlayerOperator player, bool needCostRealMoney, out uint decreseRealMoney, out byte increaseFightCountOfToday, out byte increaseBuyFightCountOfToday)
        {
            decreseRealMoney = 0;
            increaseFightCountOfToday = 0;
            increaseBuyFightCountOfToday = 0;
            if (needCostRealMoney)
            {
                uint cost = BuyFightCountCost;
                // The same cost is passed for both amounts, and the spent total is reported back
                // through decreseRealMoney.
                player.UseRealMoney(cost, cost, LogEventTypes.RealMoneyChangeReasons.SpendOnArena);
                decreseRealMoney += cost;
                _arenaEntity.BuyFightCountOfToday += 1;
                increaseBuyFightCountOfToday = 1;
            }
            else
            {
                _arenaEntity.FightCountOfToday += 1;
                increaseFightCountOfToday = 1;
            }
        }
    }
}
