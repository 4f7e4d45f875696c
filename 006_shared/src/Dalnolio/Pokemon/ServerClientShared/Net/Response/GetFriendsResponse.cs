/*
 * Returns the player's friend list as a one-byte count followed by each FriendEntity written by
 * PacketUnity.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    using System.Collections.Generic;
    using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

    [ResponseBodyFor(CommandCodes.CGetFriends)]
    public class GetFriendsResponse : ResponseBodyBase
    {
        /// <summary>
        /// Unpack replaces this with a new list, so a reference taken before unpacking keeps the
        /// old entries.
        /// </summary>
        public List<FriendEntity> Friends;

        public GetFriendsResponse()
        {
            Friends = new List<FriendEntity>();
        }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            Friends = new List<FriendEntity>();
            byte count = reader.ReadByte();
            for (int index = 0; index < count; index++)
            {
                Friends.Add(PacketUnity.ReadFriendEntity(reader));
            }
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            // A null list is sent as zero friends.
            Friends = Friends ?? new List<FriendEntity>();
            // At most 255 friends fit the byte count.
            writer.Write((byte)Friends.Count);
            foreach (var friend in Friends)
            {
                PacketUnity.Write(writer, friend);
            }
        }
    }
}
