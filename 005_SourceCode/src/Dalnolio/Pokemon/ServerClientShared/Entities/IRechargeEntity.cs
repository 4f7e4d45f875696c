using System.Collections.Generic;

namespace Dalnolio.Pokemon.ServerClientShared.Entities
{
    /// <summary>
    /// 充值信息类接口
    /// </summary>
    public interface IRechargeEntity : IEntity
    {
        /// <summary>
        /// 已完成订单信息
        /// </summary>
        Dictionary<string,ushort> OrderDetails { get; set; }

        /// <summary>
        /// 累计充值钻石数
        /// </summary>
        uint BaseRealMoneyCount { get; set; }

        /// <summary>
        /// 已购vip宝箱列表
        /// </summary>
        List<string> BuyVipBoxList { get; set; }

    }
}
