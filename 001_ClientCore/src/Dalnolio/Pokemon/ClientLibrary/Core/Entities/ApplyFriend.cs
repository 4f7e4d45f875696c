/*
 * Client form of a friend request. Outside code must build one through FromServer, because the
 * constructor is private; it copies the new-request flag and the date, and wraps the requesting
 * player with BasePlayer.FromServer.
 */
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ClientLibrary.Core.Entities
{
    public class ApplyFriend:Friend
    {
        private bool _isNew;

        private ApplyFriend()
            : base()
        { }
        private bool IsNew
        {
            set { _isNew = value; }
        }

        public static ApplyFriend FromServer(ApplyFriendEntity serverEntity)
        {
            return new ApplyFriend
            {
                IsNew = serverEntity.IsNew,
                PlayerEntity = BasePlayer.FromServer(serverEntity.PlayerEntity),
                Date = serverEntity.Date,
            };
        }
    }
}
