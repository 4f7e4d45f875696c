/*
 * Carries the result of buying game money: the new game money and real money totals, followed by a
 * byte-counted list of per-purchase records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CBuyGameMoney)]
    public class BuyGameMoneyResponse : ResponseBodyBase
    {
        /// <summary>
        /// A public field rather than a property; the constructor creates it empty and unpacking
        /// appends to it.
        /// </summary>
        public List<BuyGameMoneyRecord> BuyGameMoneyRecords;
        public ulong GameMoney { get; set; }
        public uint RealMoney { get; set; }
        public BuyGameMoneyResponse()
        {
            BuyGameMoneyRecords = new List<BuyGameMoneyRecord>();
        }
        protected override void UnpackResponseBody(IByteStreamSerializer reader)
        {
            GameMoney = reader.ReadUInt64();
            RealMoney = reader.ReadUInt32();
            var records = reader.ReadByte();
            for (int i = 0; i < records; i++)
            {
                // Each record is read as a byte, a 64-bit and a 32-bit value, so the writer below
                // must emit the same three fields in that order.
                var r = new BuyGameMoneyRecord { CriticalCount = reader.ReadByte(), GameMoneyIncrease = reader.ReadUInt64(), RealMoneyDecrease = reader.ReadUInt32() };
                BuyGameMoneyRecords.Add(r);
            }
        }

        protected override void PackResponseBody(IByteStreamSerializer writer)
        {
            writer.Write(GameMoney);
            writer.Write(RealMoney);
            // At most 255 records fit the one-byte count.
            writer.Write((byte)BuyGameMoneyRecords.Count);
            foreach (var record in BuyGameMoneyRecords)
            {
                writer.Write(record.CriticalCount);
                writer.Write(record.GameMoneyIncrease);
                writer.Write(record.RealMoneyDecrease);
            }
        }
    }
}
