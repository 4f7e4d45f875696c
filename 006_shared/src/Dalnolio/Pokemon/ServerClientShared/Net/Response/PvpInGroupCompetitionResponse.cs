/*
 * Returns the outcome of a group-competition fight. The same body layout serves both the normal
 * fight command and the revenge command. It holds the fight record, the real money spent, the real
 * money remaining, the points gained, the player's points and the enemy's points. The three point
 * fields are signed 32-bit values.
 */
using System;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;
using Dalnolio.Pokemon.ServerClientShared.Definations;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CPvpInGroupCompetition, CommandCodes.CRevengeInCroupCompetition)]
    public class PvpInGroupCompetitionResponse : ResponseBodyBase
    {
        public PvpInGroupCompetitionResponse()
            : base()
        {
        }

        public Record FightRecord { get; set; }

        public UInt32 UseRealMoney { get; set; }

        public UInt32 RealMoney { get; set; }

        public int GetPoint { get; set; }

        public int Point { get; set; }

        public int EnemyPoint { get; set; }

		protected override void UnpackResponseBody(IByteStreamSerializer reader)
		{
            FightRecord = PacketUnity.ReadRecord(reader);
            UseRealMoney = reader.ReadUInt32();
            RealMoney = reader.ReadUInt32();
            GetPoint = reader.ReadInt32();
            Point = reader.ReadInt32();
            EnemyPoint = reader.ReadInt32();
		}

		protected override void PackResponseBody(IByteStreamSerializer writer)
		{
            // A missing record is replaced by an empty Record, and that value is stored back on
            // the property, so the fight record is always written. The assignment also leaves the
            // object changed after packing.
            FightRecord = FightRecord ?? new Record();
            PacketUnity.Write(writer, FightRecord);
            writer.Write(UseRealMoney);
            writer.Write(RealMoney);
            writer.Write(GetPoint);
            writer.Write(Point);
            writer.Write(EnemyPoint);
        }
    }
}
