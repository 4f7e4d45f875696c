/*
 * Sends a top-level ArenaRank plus players stored by each player's own ArenaRank. The wire layout
 * is a 32-bit rank, a one-byte count, then each player entity.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    using System.Collections.Generic;
    using Dalnolio.Pokemon.ServerClientShared.Entities;
    using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

    [ResponseBodyFor(CommandCodes.CGetPlayerRankingList)]
    public class GetPlayerRankingListResponse : ResponseBodyBase
    {
        public GetPlayerRankingListResponse()
        {
            Players = new Dictionary<int, BasePlayerEntity>();
        }

        public Dictionary<int, BasePlayerEntity> Players { get; set; }

        public int ArenaRank { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            ArenaRank = reader.ReadInt32();
            var count = reader.ReadByte();
            for (int index = 0; index < count; index++)
            {
                var basePlayer = PacketUnity.ReadBasePlayerEntity(reader);
                // The key comes from the entity's ArenaRank, not from the stream. Entities ranked
                // 1, 2 and 3 land under keys 1, 2 and 3; two players with the same rank make Add
                // throw.
                Players.Add(basePlayer.ArenaRank, basePlayer);
            }
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            writer.Write(ArenaRank);
            writer.Write((byte)Players.Count);
            // Only the values are written, in the dictionary's enumeration order. Keys are rebuilt
            // on read from each entity's ArenaRank.
            foreach (var each in Players)
            {
                PacketUnity.Write(writer, (IBasePlayerEntity)each.Value);
            }
        }
    }
}
