/*
 * Returns the pending friend applications for CGetApplyFriends as a one-byte count followed by
 * each entry, read and written through PacketUnity.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    using System.Collections.Generic;
    using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

    [ResponseBodyFor(CommandCodes.CGetApplyFriends)]
    public class GetApplyFriendsResponse : ResponseBodyBase
    {
        /// <summary>
        /// A public field rather than a property; both the constructor and UnpackResponseBody set
        /// it to a new list.
        /// </summary>
        public List<ApplyFriendEntity> BeAppliedFriends;

        public GetApplyFriendsResponse()
        {
            BeAppliedFriends = new List<ApplyFriendEntity>();
        }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            BeAppliedFriends = new List<ApplyFriendEntity>();
            byte count = reader.ReadByte();
            for (int index = 0; index < count; index++)
            {
                BeAppliedFriends.Add(PacketUnity.ReadApplyFriendEntity(reader));
            }
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            // A null list is replaced by an empty one, so a count of 0 goes out and no entries
            // follow.
            BeAppliedFriends = BeAppliedFriends ?? new List<ApplyFriendEntity>();
            writer.Write((byte)BeAppliedFriends.Count);
            foreach (var friend in BeAppliedFriends)
            {
                PacketUnity.Write(writer, friend);
            }
        }
    }
}
