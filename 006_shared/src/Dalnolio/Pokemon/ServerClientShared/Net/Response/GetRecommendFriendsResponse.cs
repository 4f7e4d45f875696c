/*
 * Carries recommended friend entities as a one-byte count followed by each entity through
 * PacketUnity.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    using System.Collections.Generic;
    using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

    [ResponseBodyFor(CommandCodes.CGetRecommendFriends)]
    public class GetRecommendFriendsResponse : ResponseBodyBase
    {
        /// <summary>
        /// A public field rather than a property; the constructor starts it as an empty list.
        /// </summary>
        public List<FriendEntity> Friends;

        public GetRecommendFriendsResponse()
        {
            Friends = new List<FriendEntity>();
        }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            // Unpack replaces the list with a new one, so reading into a reused instance keeps
            // nothing from an earlier read.
            Friends = new List<FriendEntity>();
            byte count = reader.ReadByte();
            for (int index = 0; index < count; index++)
            {
                var friend = PacketUnity.ReadFriendEntity(reader);
                Friends.Add(friend);
            }
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            // Friends must hold at most 255 entries for this byte count to match the entities that
            // follow.
            writer.Write((byte)Friends.Count);
            foreach (var friend in Friends)
            {
                PacketUnity.Write(writer, friend);
            }
        }
    }
}
