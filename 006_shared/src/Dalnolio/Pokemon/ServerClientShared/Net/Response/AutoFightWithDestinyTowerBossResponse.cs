/*
 * Carries the outcome of an automatic run over a range of tower layers: the start and end layer,
 * then one block of item strings per layer, then one fight record per layer. Pack and unpack must
 * walk the same layer range in the same order, because no block count is sent; the count follows
 * from EndLayer minus StartLayer.
 */
using System.Collections.Generic;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{

    [ResponseBodyFor(CommandCodes.CAutoFightWithDestinyTowerBoss)]
    public class AutoFightWithDestinyTowerBossResponse : ResponseBodyBase
    {
        public AutoFightWithDestinyTowerBossResponse()
        {
            Items = new Dictionary<byte, List<string>>();
            FightRecords = new Dictionary<byte, Record>();
        }

        public Dictionary<byte, List<string>> Items { get; set; }

        /// <summary>
        /// 战斗记录
        /// </summary>
        public Dictionary<byte, Record> FightRecords { get; set; }

        /// <summary>
        /// 开始层
        /// </summary>
        public byte StartLayer { get; set; }

        /// <summary>
        /// 结束层
        /// </summary>
        public byte EndLayer { get; set; }

        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            StartLayer = reader.ReadByte();
            EndLayer = reader.ReadByte();

            // StartLayer 3 and EndLayer 6 give three blocks, for layers 3, 4 and 5; a repeated
            // layer byte makes Items.Add throw.
            for (var i = StartLayer; i < EndLayer; i++)
            {
                var floor = reader.ReadByte();
                Items.Add(floor, new List<string>());
                for (int j = reader.ReadInt32(), c = 0; c < j; c++)
                {
                    Items[floor].Add(reader.ReadString());
                }
            }

            for (var i = StartLayer; i < EndLayer; i++)
            {
                FightRecords.Add(reader.ReadByte(), PacketUnity.ReadRecord(reader));
            }
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            writer.Write(StartLayer);
            writer.Write(EndLayer);

            for (var i = StartLayer; i < EndLayer; i++)
            {
                writer.Write(i);
                // A layer with no entry gets an empty list added to Items, so packing alters this
                // object and sends a zero count for that layer.
                if (!Items.ContainsKey(i)) { Items.Add(i, new List<string>()); }
                writer.Write(Items[i].Count);
                foreach (var item in Items[i])
                {
                    writer.Write(item);
                }
            }

            for (var i = StartLayer; i < EndLayer; i++)
            {
                writer.Write(i);
                // A missing or null record becomes an empty Record, so every layer in the range
                // still gets a block.
                var record = (FightRecords.ContainsKey(i) ? FightRecords[i] : null) ?? new Record();
                PacketUnity.Write(writer, record);
            }
        }
    }
}
