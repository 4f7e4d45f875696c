/*
 * Answers a friend search with a found flag and, only when the flag is true, the player's base
 * entity and its FriendType as a byte. A not-found body is just the flag.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    using Dalnolio.Pokemon.ServerClientShared.Definations;
    using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

    [ResponseBodyFor(CommandCodes.CSearchFriend)]
    public class GetSearchFriendResponse : ResponseBodyBase
    {
        public GetSearchFriendResponse()
        {
        }

        public bool IsFoundFriend { get; set; }

        /// <summary>
        /// the player found (when IsFoundFriend)
        /// </summary>
        public BasePlayerEntity Player { get; set; }

        /// <summary>
        /// what the player found is to the searcher
        /// </summary>
        public FriendType Type { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            IsFoundFriend = reader.ReadBoolean();
            if (IsFoundFriend)
            {
                Player = PacketUnity.ReadBasePlayerEntity(reader);
                Type = (FriendType)reader.ReadByte();
            }
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            // The flag is forced false when Player is null, so the reader never expects an entity
            // that was not written, and Type is skipped too.
            IsFoundFriend = IsFoundFriend && Player != null;
            writer.Write(IsFoundFriend);
            if (IsFoundFriend)
            {
                // The cast selects the IBasePlayerEntity overload of PacketUnity.Write, the form
                // ReadBasePlayerEntity reads back.
                PacketUnity.Write(writer, (Entities.IBasePlayerEntity)Player);
                writer.Write((byte)Type);
            }
        }
    }
}
