/*
 * Collects status changes to report to a player. These include flags for world generation, a newly
 * caught pokemon and being kicked offline; counts of unread mail and pending friend requests;
 * items gained by id; and changes to experience, real money, game money and VIP level. The money
 * and VIP fields are signed, so losses can be carried, while PlayerAddExp is unsigned.
 */
using System;
using System.Collections.Generic;

namespace Dalnolio.Pokemon.ServerClientShared.Entities.Entity
{
    public class StatusEntity : IStatusEntity
    {
        /// <summary>
        /// Both collections are created here, so a fresh instance reports no items and no orders
        /// rather than null.
        /// </summary>
        private StatusEntity()
        {
            ItemWithCount = new Dictionary<string, int>();
            NotExchangedOrders = new List<string>();
        }

        /// <summary>
        /// GameGenerateRoomController是否改变，表示是否有玩家生成世界
        /// </summary>
        public bool GenerateRoomChange { get; set; }

        /// <summary>
        /// 玩家从野外抓到新的精灵
        /// </summary>
        public bool NewPokemonFromGenerateRoom { get; set; }

        /// <summary>
        /// 新的未读信件的数目
        /// </summary>
        public uint NewIndividualMailCount { get; set; }

        /// <summary>
        /// 等待审核的好友请求数目
        /// </summary>
        public uint NewFriendRequestCount { get; set; }

        /// <summary>
        /// 是否被踢下线
        /// </summary>
        public bool IsKickOff { get; set; }

        /// <summary>
        /// This is a list of string ids that starts empty.
        /// </summary>
        public List<String> NotExchangedOrders { get; set; }

        /// <summary>
        /// 获得物品， string代表itemID，int代表物品数量
        /// </summary>
        public Dictionary<string, int> ItemWithCount { get; set; }

        /// <summary>
        /// 玩家增加的经验
        /// </summary>
        public uint PlayerAddExp { get; set; }

        /// <summary>
        /// 玩家真实钻石数量的变化
        /// </summary>
        public Int32 ChangePlayerRealMoney { get; set; }

        /// <summary>
        /// 玩家游戏币的数量变化
        /// </summary>
        public Int64 ChangePlayerGameMoney { get; set; }

        /// <summary>
        /// vip等级变化
        /// </summary>
        public Int16 VipLevelChange { get; set; }


        /// <summary>
        /// Returns a snapshot with every flag false, every count zero and both collections empty.
        /// </summary>
        public static StatusEntity CreateForNet()
        {
            return new StatusEntity();
        }
    }
}
