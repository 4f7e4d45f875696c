/*
 * Reports a destiny tower boss fight: a byte-counted list of item strings, the tower layer,
 * whether it was passed, and the fight record.
 */
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CFightWithDestinyTowerBoss)]
    public class FightWithDestinyTowerBossResponse : ResponseBodyBase
    {
        public FightWithDestinyTowerBossResponse()
        {
            // Items starts as an empty list because Unpack appends to it directly rather than
            // allocating one.
            this.Items = new List<string>();
        }
        
        public List<string> Items { get; set; }
        public byte Layer { get; set; }
        public bool IsPass { get; set; }
        public Record FightRecord { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            // The single-byte count limits the list to 255 strings, and Pack writes the same count
            // before the strings.
            byte itemNum = reader.ReadByte();

            for (int index = 0; index < itemNum; index++)
            {
                this.Items.Add(reader.ReadString());
            }

            this.Layer = reader.ReadByte();

            this.IsPass = reader.ReadBoolean();
            FightRecord = PacketUnity.ReadRecord(reader);
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            writer.Write((byte)this.Items.Count);

            foreach (var item in Items)
            {
                writer.Write(item);
            }

            writer.Write(this.Layer);
            writer.Write(this.IsPass);
            // A null record is replaced by an empty Record so the reader, which always reads one,
            // finds it.
            this.FightRecord = this.FightRecord ?? new Record();
            PacketUnity.Write(writer, FightRecord);
        }
    }
}
