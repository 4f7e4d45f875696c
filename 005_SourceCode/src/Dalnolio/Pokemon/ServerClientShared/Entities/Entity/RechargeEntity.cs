/*
 * Holds a player's recharge data: order id to amount, a base real-money count, and a list of
 * bought VIP box ids. Both collections start empty, whether the object comes from the public
 * constructor or from CreateForNet.
 */
using System.Collections.Generic;

namespace Dalnolio.Pokemon.ServerClientShared.Entities.Entity
{
    public class RechargeEntity : IRechargeEntity
    {
        /// <summary>
        /// Nothing in the class assigns this field, so IsClientEntity reads false.
        /// </summary>
        private bool _isClientEntity;
        public RechargeEntity()
        {
            OrderDetails = new Dictionary<string, ushort>();
            BuyVipBoxList = new List<string>();
        }
        /// <summary>
        /// String：订单id
        /// ushort：充值金额
        /// </summary>
        public Dictionary<string, ushort> OrderDetails { get; set; }

        /// <summary>
        /// This value is unsigned, so it cannot go negative.
        /// </summary>
        public uint BaseRealMoneyCount { get; set; }

        public List<string> BuyVipBoxList { get; set; }

        /// <summary>
        /// Gives the same result as calling the public constructor directly.
        /// </summary>
        public static RechargeEntity CreateForNet()
        {
            RechargeEntity entity = new RechargeEntity();
            return entity;
        }


        public bool IsClientEntity
        {
            get { return _isClientEntity; }
        }
    }
}
