/*
 * Holds a friend on the client. The friend's player is converted from the server's entity into a
 * client BasePlayer, and the date is stored alongside it.
 */
using System;
using Dalnolio.Pokemon.ServerClientShared.Entities;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Entities
{
    /// <summary>
    /// 好友(客户端实体)
    /// </summary>
    public class Friend : IFriendEntity<BasePlayer>
    {
        /// <summary>
        /// Protected, so instances are built through FromServer or by a subclass.
        /// </summary>
        protected Friend()
        { }

        /// <summary>
        /// Copies the date as it is and converts the nested player through BasePlayer.FromServer.
        /// </summary>
        public static Friend FromServer(FriendEntity serverEntity)
        {
            return new Friend
            {
                PlayerEntity = BasePlayer.FromServer(serverEntity.PlayerEntity),
                Date = serverEntity.Date,
            };
        }

        public bool IsClientEntity
        {
            get { return true; }
        }

        /// <summary>
        /// 好友玩家
        /// </summary>
        public BasePlayer PlayerEntity { get; set; }

        /// <summary>
        /// 成为好友(或申请)的日期
        /// </summary>
        public DateTime Date { get; set; }
    }
}
