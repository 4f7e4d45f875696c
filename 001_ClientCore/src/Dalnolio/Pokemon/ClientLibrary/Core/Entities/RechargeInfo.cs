/*
 * Client view of the player's recharge record. Every property reads and writes the wrapped
 * RechargeEntity, and this class holds no data of its own.
 */
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Entities
{
    /// <summary>
    /// 充值信息（客户端实体）
    /// </summary>
    public class RechargeInfo : IEntity, IRechargeEntity
    {
        private RechargeEntity _sharedEntity;

        private RechargeInfo()
        { }

        public static RechargeInfo FromServer(RechargeEntity serverEntity)
        {
            // A null server entity is replaced by a fresh one from CreateForNet, so the
            // pass-through properties never dereference a null field.
            return new RechargeInfo() { _sharedEntity = serverEntity ?? RechargeEntity.CreateForNet() };
        }

        public bool IsClientEntity
        {
            get { return true; }
        }

        /// <summary>
        /// 已完成订单 [订单id - 充值金额]
        /// </summary>
        public Dictionary<string, ushort> OrderDetails
        {
            get { return _sharedEntity.OrderDetails; }
            set { _sharedEntity.OrderDetails = value; }
        }

        /// <summary>
        /// 累计充值钻石数
        /// </summary>
        public uint BaseRealMoneyCount
        {
            // This is a uint, so the total cannot go negative; the setter replaces the value
            // outright rather than adding to it.
            get { return _sharedEntity.BaseRealMoneyCount; }
            set { _sharedEntity.BaseRealMoneyCount = value; }
        }

        /// <summary>
        /// 已购vip宝箱
        /// </summary>
        public List<string> BuyVipBoxList
        {
            get { return _sharedEntity.BuyVipBoxList; }
            set { _sharedEntity.BuyVipBoxList = value; }
        }
    }
}
