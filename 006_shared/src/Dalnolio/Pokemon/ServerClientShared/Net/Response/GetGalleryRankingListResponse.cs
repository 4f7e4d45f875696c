/*
 * Serializes the gallery ranking as a one-byte count followed by each player entity. Both
 * directions go through PacketUnity and use the same order.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    using System.Collections.Generic;
    using Dalnolio.Pokemon.ServerClientShared.Entities;
    using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

    [ResponseBodyFor(CommandCodes.CGetGalleryRankingList)]
    public class GetGalleryRankingListResponse : ResponseBodyBase
    {
        public GetGalleryRankingListResponse()
        {
            Players = new List<BasePlayerEntity>();
        }

        public List<BasePlayerEntity> Players { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            // The count is a single byte, so at most 255 players can follow. Unpack appends to the
            // list the constructor created; it does not replace that list.
            byte countOfTotalPlayer = reader.ReadByte();
            for (int index = 0; index < countOfTotalPlayer; index++)
            {
                Players.Add(PacketUnity.ReadBasePlayerEntity(reader));
            }
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            // Players must hold no more than 255 entries for this byte count to match the entities
            // written after it.
            writer.Write((byte)Players.Count);
            foreach (var each in Players)
            {
                PacketUnity.Write(writer, (IBasePlayerEntity)each);
            }
        }
    }
}
