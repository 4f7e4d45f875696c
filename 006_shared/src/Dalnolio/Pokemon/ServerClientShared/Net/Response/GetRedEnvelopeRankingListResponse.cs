/*
 * Sends a red-envelope ranking list. The wire layout is a one-byte count, then for each entry a
 * 32-bit Count followed by a player entity.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    using System.Collections.Generic;
    using Dalnolio.Pokemon.ServerClientShared.Entities;
    using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

    [ResponseBodyFor(CommandCodes.CGetRedEnvelopeRankingList)]
    public class GetRedEnvelopeRankingListResponse : ResponseBodyBase
    {
        public GetRedEnvelopeRankingListResponse()
        {
            Players = new List<RedEnvelopeEntity>();
        }

        public List<RedEnvelopeEntity> Players { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            byte countOfTotalPlayer = reader.ReadByte();
            for (int index = 0; index < countOfTotalPlayer; index++)
            {
                // C# object initializers run in written order, so Count is read before Player.
                // This matches the count-then-player layout that Pack writes.
                Players.Add(new RedEnvelopeEntity
                {
                    Count = reader.ReadUInt32(),
                    Player = PacketUnity.ReadBasePlayerEntity(reader)
                });
            }
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            // Players must hold at most 255 entries for the byte count to match.
            writer.Write((byte)Players.Count);
            foreach (RedEnvelopeEntity each in Players)
            {
                writer.Write(each.Count);
                // The cast to IBasePlayerEntity selects the interface overload of
                // PacketUnity.Write that ReadBasePlayerEntity reads back.
                PacketUnity.Write(writer, (IBasePlayerEntity)each.Player);
            }
        }
    }
}
