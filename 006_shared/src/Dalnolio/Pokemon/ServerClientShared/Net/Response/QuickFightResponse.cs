/*
 * Returns the result of a quick fight in a stage. The body holds a multiple-fight record, the
 * player's changes after the fight, the real money spent, the real money remaining, the
 * quick-fight use count and the time of the last quick fight. Both records are written through
 * PacketUnity in that order, and then the plain fields follow.
 */
using System;
using Dalnolio.Pokemon.ServerClientShared.Definations;
using Dalnolio.Pokemon.ServerClientShared.Entities.Entity;

namespace Dalnolio.Pokemon.ServerClientShared.Net.Response
{
    [ResponseBodyFor(CommandCodes.CQuickFightInStage)]
    public class QuickFightResponse : ResponseBodyBase
    {
        public QuickFightResponse()
            : base()
        {
        }

        public MutipleFightRecord MutipleFightRecord { get; set; }

        public PlayerChangesAfterFight PlayerChangesAfterFight { get; set; }

        public UInt32 UseRealMoney { get; set; }

        public UInt32 RealMoney { get; set; }

        public byte UseQuickFightCount { get; set; }

        public DateTime LastUseQuickFightTime { get; set; }

		protected override void UnpackResponseBody(IByteStreamSerializer reader)
		{
            MutipleFightRecord = PacketUnity.ReadMutipleFightRecord(reader);
            PlayerChangesAfterFight = PacketUnity.ReadPlayerChangesAfterFight(reader);
            UseRealMoney = reader.ReadUInt32();
            RealMoney = reader.ReadUInt32();
            UseQuickFightCount = reader.ReadByte();
            // Pairs with writer.Write on the DateTime. The serializer decides the encoding, and
            // both sides must use the same overloads.
            LastUseQuickFightTime = reader.ReadDateTime();
		}

		protected override void PackResponseBody(IByteStreamSerializer writer)
		{
            // Null records are replaced by default instances and stored back on the object, so
            // PacketUnity.Write always gets a record and the body keeps its fixed shape.
            MutipleFightRecord = MutipleFightRecord ?? new MutipleFightRecord();
            PlayerChangesAfterFight = PlayerChangesAfterFight ?? new PlayerChangesAfterFight();
            PacketUnity.Write(writer, MutipleFightRecord);
            PacketUnity.Write(writer, PlayerChangesAfterFight);
            writer.Write(UseRealMoney);
            writer.Write(RealMoney);
            writer.Write(UseQuickFightCount);
            writer.Write(LastUseQuickFightTime);
        }
    }
}
