/*
 * Returns the player's arena fight records as a byte-counted list of FightWithPlayerEntity, each
 * serialized by PacketUnity, with Pack and Unpack walking the list in the same order.
 */
namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    using System.Collections.Generic;
    using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

    [ResponseBodyFor(CommandCodes.CGetArenaFightRecords)]
    public class GetFightWithPlayerRecordsResponse : ResponseBodyBase
    {
        public GetFightWithPlayerRecordsResponse()
        {
            FightWithPlayerEntities = new List<FightWithPlayerEntity>();
        }

        public List<FightWithPlayerEntity> FightWithPlayerEntities { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            // A fresh list on every unpack keeps records from being appended to an earlier result.
            FightWithPlayerEntities = new List<FightWithPlayerEntity>();
            var count = reader.ReadByte();
            for (var i = 0; i < count; i++)
            {
                FightWithPlayerEntities.Add(PacketUnity.ReadFightWithPlayerEntity(reader));
            }
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            // A null list is sent as an empty one: a zero count byte and nothing after it.
            FightWithPlayerEntities = FightWithPlayerEntities ?? new List<FightWithPlayerEntity>();
            writer.Write((byte)FightWithPlayerEntities.Count);
            foreach (var record in FightWithPlayerEntities)
            {
                PacketUnity.Write(writer, record);
            }
        }
    }
}
