using System.Collections.Generic;

namespace Dalnolio.Pokemon.ServerClientShared.Entities
{
    /// <summary>
    /// 玩家状态信息类接口
    /// </summary>
    public interface IStatusEntity
    {
        /// <summary>
        /// 生成宝可梦房间状态是否改变
        /// </summary>
        bool GenerateRoomChange { get; set; }

        /// <summary>
        /// 生成的宝可梦是否未被取
        /// </summary>
        bool NewPokemonFromGenerateRoom { get; set; }

        /// <summary>
        /// 未读邮件总数
        /// </summary>
        uint NewIndividualMailCount { get; set; }

        /// <summary>
        /// 好友邀请个数
        /// </summary>
        uint NewFriendRequestCount { get; set; }

        /// <summary>
        /// 是否被迫下线
        /// </summary>
        bool IsKickOff { get; set; }

        /// <summary>
        /// 运营商未处理完的订单信息
        /// </summary>
        List<string> NotExchangedOrders { get; set; }

        /// <summary>
        /// 得到物品列表
        /// </summary>
        Dictionary<string,int> ItemWithCount { get; set; }

        /// <summary>
        /// 玩家属性(玩家属性且不存库)
        /// 获得经验
        /// </summary>
        uint PlayerAddExp { get; set; }

        /// <summary>
        /// 现金变化值
        /// </summary>
        int ChangePlayerRealMoney { get; set; }

        /// <summary>
        /// 游戏币变化量
        /// </summary>
        long ChangePlayerGameMoney { get; set; }

        /// <summary>
        /// vip等级变化量
        /// </summary>
        short VipLevelChange { get; set; }

    }
}
